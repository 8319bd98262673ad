/*
 * Holds per-pharmacy settings, keyed by an ApoIK number, in public static fields that the rest of
 * the program reads directly. getInstance and initialisiereApoIK first reset the settings to
 * GlobalKonfiguration values and built-in literals. They then load the FeldName, FeldWert and
 * FeldTyp rows for that ApoIK from the ApoKonfig table of the STAMM catalog and copy each value by
 * reflection into the public static field of the same name. The two save methods go the other way,
 * turning fields back into ApoKonfigParam rows. Rows and fields are matched only by field name and
 * by the type strings bool, decimal, int, long and string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;

using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib
{
    /// <summary>
    /// A single instance is kept in apoKonfig; the settings themselves are static, so the instance
    /// mainly anchors initialisation and the precondition checked by the save methods.
    /// </summary>
    public class ApoKonfig
    {
        /// <summary>
        /// Stays null until the first getInstance; while it is null, both save methods throw
        /// instead of writing.
        /// </summary>
        private static ApoKonfig apoKonfig = null;

        /// <summary>
        /// Rows from the last readApoKonfig call, shared by every caller; the list is cleared at
        /// the start of each read, so after a failed read it holds only the rows read before the
        /// error.
        /// </summary>
        private static List<ApoKonfigParam> listOfApoKonfigParams = new List<ApoKonfigParam>();

        /// <summary>
        /// Private, so the reflection loops over public static fields never load or save it; 0
        /// means no pharmacy is selected and blocks saving.
        /// </summary>
        private static int apoIK = 0;

        /// <summary>
        /// Arztverordnungsprüfung ist bei Prüfungsauswahl 0 oder 2 aktiv
        /// </summary>
        public static Boolean IsEnabledArztverordnungspruefung()
        {
            // Selection 0 enables only this check, 1 only the plausibility check, and 2 both; any
            // other value, such as 3, turns both off.
            return ApoabgleichPruefungsauswahl == 2 || ApoabgleichPruefungsauswahl == 0;
        }// IsEnabledArztverordnungspruefung

        /// <summary>
        /// Plausiprüfung ist bei Prüfungsauswahl 1 oder 2 aktiv
        /// </summary>
        public static Boolean IsEnabledPlausipruefung()
        {
            return ApoabgleichPruefungsauswahl == 2 || ApoabgleichPruefungsauswahl == 1;
        }// IsEnabledPlausipruefung

        /// <summary>
        /// Private, so instances come only through getInstance, which keeps the single shared one.
        /// </summary>
        private ApoKonfig(int apoIK)
        {
            initialisiereKonfiguration(apoIK);
        }// ApoKonfig



        /// <summary>
        /// Konfigurationparameter für ApoIK aus der Datenbank lesen
        /// </summary>
        /// <param name="apoIK"></param>
        /// <returns>die Instanz der ApoKonfig</returns>
        public static ApoKonfig getInstance(int apoIK)
        {
            // The first call builds the instance and later calls re-run initialisation on the same
            // object, so each call with another ApoIK replaces the static settings for the whole
            // program.
            if (apoKonfig == null)
            {
                apoKonfig = new ApoKonfig(apoIK);
            }
            else
            {
                apoKonfig.initialisiereKonfiguration(apoIK);
            }
            return apoKonfig;
        }// getInstance


        /// <summary>
        /// wichtige ApoaIK-Specifische Konfigurationen setzen
        /// </summary>
        /// <param name="apoIK">Aktuelle ApoIK</param>
        /// <returns>die Instanz der ApoKonfig</returns>
        public static ApoKonfig initialisiereApoIK(int apoIK)
        {
            try
            {
                // If the very first construction throws, apoKonfig was never assigned and null is
                // returned after logging; if a later re-initialisation throws, the existing
                // instance comes back in whatever state was reached.
                return getInstance(apoIK);
            }
            catch (Exception ex)
            {
                Log.getInstance().error(nameof(ApoKonfig), "ApoKonfig.initialisiereApoIK(" + apoIK.ToString() + ") fehlgeschlagen!", ex);
            }
            return apoKonfig;
        } // initialisiereApoIK


        /// <summary>
        /// Macht beim FIVE RxSendImage() evtl. Aufträge für Gesundheitsredaktion und Fotodruck-Auftrag
        /// </summary>
        /// <param name="apoIK">Apotheken-IK, um das es geht</param>
        /// <returns></returns>
        public static Boolean getStateGenerateAuftraegeFromFiveRxSendImage(int apoIK)
        {
            // Queries the table directly instead of using the loaded fields, so it answers for any
            // ApoIK, not only the current one; a row counts only if FeldWert is the text True,
            // which is what save writes for a true bool because bool.ToString() yields True.
            SqlConnection sqlConnection = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlConnection.Open();
                SqlCommand sqlcommand = sqlConnection.CreateCommand();
                sqlcommand.CommandText = "SELECT COUNT(*) AS Anzahl " +
                                         "FROM stamm..ApoKonfig " +
                                         "WHERE ApoIK = @apoIK " +
                                         "AND FeldName = 'isGenerateAuftraegeFromFiveRxSendImage' " +
                                         "AND FeldWert = 'True'";
                // The ApoIK goes in as a typed parameter instead of being concatenated into the
                // SQL text.
                sqlcommand.Parameters.Add("@apoIK", global::System.Data.SqlDbType.Int);
                sqlcommand.Parameters["@apoIK"].Value = apoIK;
                sqlcommand.Prepare();
                // COUNT(*) comes back as a number; any count above zero, duplicates included,
                // means the setting is on.
                int anzahl = Convert.ToInt32(sqlcommand.ExecuteScalar());
                return anzahl > 0;
            }
            catch (Exception ex)
            {
                // Unlike readApoKonfig, which swallows errors, this method logs and rethrows, so
                // callers have to handle database failures.
                Log.getInstance().error("Auftrag", "Fehler bei Methode getStateGenerateAuftraegeFromFiveRxSendImage() für ApoIK:  " + apoIK.ToString(), ex);
                throw;
            }
            finally
            {
                // The connection is closed and disposed whether the query succeeded or threw.
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }//getStateGenerateAuftraegeFromFiveRxSendImage


        /// <summary>
        /// Instance method that writes the static apoIK, so it changes what getApoIK, readApoKonfig
        /// and both save methods use afterwards.
        /// </summary>
        private void setApoIK(int value)
        {
            apoIK = value;
        }// setApoIK

        /// <summary>
        /// ApoIK der aktiellen Konfiguration
        /// </summary>
        public static int getApoIK()
        {
            return apoIK;
        }// getApoIK


        /// <summary>
        /// Aktueller ist nur diese Funktion für die statische Konfiguration sichtbar
        /// </summary>
        /// <param name="apoIK"></param>
        /// <returns>Anzahl der gelesenen Parameter oder 0 im Fehlerfall</returns>
        private int initialisiereKonfiguration(int apoIK)
        {
            // For ApoIK 0 nothing is reset or read; the fields and the parameter list stay as they
            // were, and the count returned is that of the previous load.
            if (apoIK != 0)
            {
                // ohne Konfigurationssatz werden Globale Konfigurationswerte benutzt
                // -> Defaultwerte werden später nur überschrieben, wenn Konfiguration gelesen wurde.
                setApoIK(apoIK);
                // Defaults go in first, so a field with no row for this ApoIK ends at its global
                // value instead of keeping the previous pharmacy's value; for example, switching
                // from an IK that set jpgQuality to 80 to one without that row brings it back to
                // 50.
                setGlobalKonfigurationsAsInit();
                readApoKonfig();
                // An empty list, whether from no rows or a failed read, leaves the fields at their
                // defaults, and 0 is returned.
                if (listOfApoKonfigParams.Count > 0)
                {
                    setFieldsWithKonfigurationsParameterValues();
                }
                else
                {
                    setGlobalKonfigurationsAsInit();
                }
            }

            return listOfApoKonfigParams.Count;
        }// initialisiereKonfiguration


        /// <summary>
        /// alle Parameter für eine ApoIK aus der Datenbank holen.
        /// </summary>
        private void readApoKonfig()
        {
            // Clearing first keeps rows of an earlier ApoIK from being matched against this one.
            listOfApoKonfigParams.Clear();

            SqlConnection sqlConnection = null;
            SqlDataReader sqlDataReader = null;

            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                // The timeout is 240 seconds; the table name has no catalog prefix, so it resolves
                // in the catalog that the STAMM connection points to.
                sqlCommand.CommandTimeout = 240;
                sqlCommand.CommandText = "SELECT FeldName, FeldWert, FeldTyp FROM ApoKonfig WHERE ApoIK = @apoIK";
                sqlCommand.Parameters.Add("@apoIK", global::System.Data.SqlDbType.Int);
                sqlCommand.Parameters["@apoIK"].Value = apoIK;
                sqlCommand.Prepare();
                sqlDataReader = sqlCommand.ExecuteReader();

                // Looking the ordinals up once avoids a lookup by column name for every row.
                int feldName = sqlDataReader.GetOrdinal("FeldName");
                int feldWert = sqlDataReader.GetOrdinal("FeldWert");
                int feldTyp = sqlDataReader.GetOrdinal("FeldTyp");

                while (sqlDataReader.Read())
                {
                    // GetString needs non-NULL text in all three columns; a NULL throws, ends the
                    // loop, and the rows read so far stay in the list.
                    ApoKonfigParam param = new ApoKonfigParam(apoIK, 
                        sqlDataReader.GetString(feldName), 
                        sqlDataReader.GetString(feldWert), 
                        sqlDataReader.GetString(feldTyp));
                    listOfApoKonfigParams.Add(param);
                }

            }
            catch(Exception e)
            {
                // The error is logged and swallowed, so initialisiereKonfiguration sees a short or
                // empty list and keeps defaults for everything missing.
                Log.getInstance().error(this, "Fehler beim Einlesen der ApoKonfig!", e);
            }
            finally
            {
                if (sqlDataReader != null) { sqlDataReader.Close(); }
                if (sqlConnection != null) 
                { 
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }// readApoKonfig


        /// <summary>
        /// setzt die Felder der Instanz anhand der Daten aus der Datenbank
        /// </summary>
        private void setFieldsWithKonfigurationsParameterValues()
        {
            // Walks the public static fields of this class, which are the settings; private
            // statics such as apoIK and the list are excluded by these flags.
            Type type = typeof(ApoKonfig);

            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;

            foreach (FieldInfo field in type.GetFields(flags))
            {
                String fieldName = field.Name;

                try
                {
                    // A field without a matching row throws UnkownKonfigurationsParameterName,
                    // which the catch turns into a skip, so the field keeps its default.
                    ApoKonfigParam param = getApoKonfigParamForParameterName(fieldName);

                    // FeldTyp is compared case-insensitively and picks the conversion; if the
                    // converted value does not fit the field's declared type, such as an int for a
                    // Boolean field, SetValue throws and the field is skipped.
                    if (param.FeldTyp.ToLower().Equals("bool"))
                    {
                        // Only the text true in any letter case gives true, so True and TRUE count
                        // while 1 or yes give false; the target object passed to SetValue is
                        // ignored for static fields.
                        field.SetValue(this, param.FeldWert.ToLower().Equals("true"));
                    }
                    else if (param.FeldTyp.ToLower().Equals("decimal"))
                    {
                        field.SetValue(this, Convert.ToDecimal(param.FeldWert));
                    }
                    else if (param.FeldTyp.ToLower().Equals("int"))
                    {
                        // Convert.ToInt32 throws on text such as abc or on numbers outside the int
                        // range; the general catch swallows that and the default stays.
                        field.SetValue(this, Convert.ToInt32(param.FeldWert));
                    }
                    else if (param.FeldTyp.ToLower().Equals("long"))
                    {
                        field.SetValue(this, Convert.ToInt64(param.FeldWert));
                    }
                    else if (param.FeldTyp.ToLower().Equals("string"))
                    {
                        field.SetValue(this, param.FeldWert);
                    }
                    else
                    {
                        // A FeldTyp outside the five known names shows one message box for each
                        // affected field and leaves that field unchanged.
                        MessageBox.Show("ApoKonfigParam '" + fieldName + "' konnte NICHT gesetzt werden - fehlende Typenauswertung", "ApoKonfig");
                    }
                }
                catch (UnkownKonfigurationsParameterName)
                {
                    // gilt, wenn parameter nicht vorhanden => ApoIK_Konfiguration ist NICHT verfügbar
                    continue;
                }
                catch (Exception)
                {
                    // parameter nicht gesetzt
                    continue;
                }
            }//foreach
        }// setFieldsWithKonfigurationsParameterValues
        


        /// <summary>
        /// den ApoKonfigurationsparameter aus der Liste der Parameter herausholen, der den gleichen Namen hat
        /// wie das Instanzfeld.
        /// </summary>
        /// <param name="parameterName">Parametername wie das Instanzfeld</param>
        /// <returns>ApoKonfigurationsparameter</returns>
        private ApoKonfigParam getApoKonfigParamForParameterName(String parameterName)
        {
            // Linear search with case-sensitive Equals, so a row named jpgquality does not match
            // jpgQuality; with duplicate rows, the first one read wins.
            foreach (ApoKonfigParam param in listOfApoKonfigParams)
            {
                if (param.FeldName.Equals(parameterName))
                {
                    return param;
                }
            }
            throw new UnkownKonfigurationsParameterName("Unbekannter ApoKonfig Parameter Name: " + parameterName);
        }// getApoKonfigurationsparameterForParameterName


        /// <summary>
        /// einzelnen Konfigurationsparameter sichern. Das Feld mit dem Namen feldName
        /// wird mit dem Inhalt des gleichnamigen Instanzfeldes erneut angelegt
        /// </summary>
        public static void save(String feldName)
        {
            // Saving needs an initialised instance and a nonzero ApoIK, because every row is
            // written under apoIK.
            if (apoKonfig == null || apoIK == 0)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die ApoKonfig wurde noch nicht für ein ApoIK instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }
            Type type = typeof(ApoKonfig);

            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;

            foreach (FieldInfo field in type.GetFields(flags))
            {
                String fieldName = field.Name;
                // Exact, case-sensitive match; a name that matches no public static field saves
                // nothing and raises no error.
                if (feldName.Equals(fieldName))
                {
                    try
                    {
                        // The stored text is the field's ToString(), such as True or False for
                        // bools and 50 for jpgQuality, which is the form the loader parses back; a
                        // string field holding null throws here.
                        String fieldValue = field.GetValue(null).ToString();
                        // The type strings written here are the lowercase names the loader
                        // compares against, which keeps a save followed by a load consistent.
                        if (field.FieldType == typeof(bool))
                        {
                            ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "bool");
                            param.save();
                        }
                        else if (field.FieldType == typeof(decimal))
                        {
                            ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "decimal");
                            param.save();
                        }
                        else if (field.FieldType == typeof(int))
                        {
                            ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "int");
                            param.save();
                        }
                        else if (field.FieldType == typeof(long))
                        {
                            ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "long");
                            param.save();
                        }
                        else if (field.FieldType == typeof(string))
                        {
                            ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "string");
                            param.save();
                        }
                        else
                        {
                            MessageBox.Show("ApoKonfigParam '" + fieldName + "' konnte NICHT gespeichert werden - fehlende Typenspeicherung", "ApoKonfig");
                        }
                    }
                    catch (UnkownKonfigurationsParameterName ex)
                    {
                        // Only this exception type is caught; any other exception leaves the
                        // method and reaches the caller.
                        Log.getInstance().error("Konfiguration", "KonfigurationsParameter '" + fieldName + "' konnte NICHT gespeichert werden", ex);
                    }
                } // if
            }//foreach
        }// save


        /// <summary>
        /// Konfiguration sichern. Es werden alle Felder überschrieben,
        /// mit dem Inhalt der gleichnamigen Instanzfelder erneut angelegt
        /// </summary>
        public static void save()
        {
            // Same precondition as save(feldName): an instance must exist and apoIK must not be 0.
            if (apoKonfig == null || apoIK == 0)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die ApoKonfig wurde noch nicht für ein ApoIK instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }
            Type type = typeof(ApoKonfig);

            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;

            // Writes one row for each public static field; an exception other than
            // UnkownKonfigurationsParameterName stops the loop, so the earlier fields are saved
            // and the later ones are not.
            foreach (FieldInfo field in type.GetFields(flags))
            {
                String fieldName = field.Name;
                try
                {
                    String fieldValue = field.GetValue(null).ToString();
                    if (field.FieldType == typeof(bool))
                    {
                        ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "bool");
                        param.save();
                    }
                    else if (field.FieldType == typeof(decimal))
                    {
                        ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "decimal");
                        param.save();
                    }
                    else if (field.FieldType == typeof(int))
                    {
                        ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "int");
                        param.save();
                    }
                    else if (field.FieldType == typeof(long))
                    {
                        ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "long");
                        param.save();
                    }
                    else if (field.FieldType == typeof(string))
                    {
                        ApoKonfigParam param = new ApoKonfigParam(apoIK, fieldName, fieldValue, "string");
                        param.save();
                    }
                    else
                    {
                        MessageBox.Show("ApoKonfigParam '" + fieldName + "' konnte NICHT gespeichert werden - fehlende Typenspeicherung", "ApoKonfig");
                    }
                }
                catch (UnkownKonfigurationsParameterName ex)
                {
                    Log.getInstance().error("Konfiguration", "KonfigurationsParameter '" + fieldName + "' konnte NICHT gespeichert werden", ex);
                }
            }//foreach
        }// save


        /// <summary>
        /// setzt die Initial-Werte der ApoKonfiguration
        /// </summary>
        public void setGlobalKonfigurationsAsInit()
        {
            // The literal defaults here repeat the field initializers, so a changed default must
            // be changed in both places to act the same at startup and on each re-initialisation;
            // the initializers read GlobalKonfiguration once, when the class is first used, while
            // this method reads it again on every call.
            ScannerDir = GlobalKonfiguration.scannerDir;
            ScannerDirApoArchiv = GlobalKonfiguration.scannerDirApoarchiv;
            ScannerDirApoSoft = GlobalKonfiguration.scannerDirApoSoft;
            IsApoabgleichTestAnfrage = GlobalKonfiguration.isApoabgleichPlusTestAnfrage;
            ApoabgleichPruefungsauswahl = GlobalKonfiguration.apoabgleichPruefungsauswahl;
            IsBlinkenBeiNichtAbrechnungsfaehig = GlobalKonfiguration.isBlinkenBeiNichtAbrechnungsfaehig;
            IsWarnOnDataChangeWithoutAdHocCheck = GlobalKonfiguration.isWarnOnDataChangeWithoutAdHocCheck;
            IsAnfuegenAnListeVorne = GlobalKonfiguration.isAnfuegenAnListeVorne;
            IsFollowAbabgleichTopf = GlobalKonfiguration.isFollowAbabgleichTopf;
            IsKassenNr10Vorbelegen = GlobalKonfiguration.isKassenNr10Vorbelegen;

            GesamtBruttoInCentSchwellwertGruenBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertGruenBeiApoabgleich;
            GesamtBruttoInCentSchwellwertGelbBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertGelbBeiApoabgleich;
            GesamtBruttoInCentSchwellwertRotBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertRotBeiApoabgleich;
            GesamtBruttoInCentSchwellwertArztverord = GlobalKonfiguration.gesamtBruttoInCentSchwellwertArztverord;

            IsBenutzerGesamtBruttoAnzeigen = GlobalKonfiguration.isBenutzerGesamtBruttoAnzeigen;
            IsBenutzerZuzahlungAnzeigen = GlobalKonfiguration.isBenutzerZuzahlungAnzeigen;
            IsAdminGesamtBruttoAnzeigen = GlobalKonfiguration.isAdminGesamtBruttoAnzeigen;
            IsAdminZuzahlungAnzeigen = GlobalKonfiguration.isAdminZuzahlungAnzeigen;

            IndexOfRezeptanzahlAnzeigen = GlobalKonfiguration.indexOfRezeptanzahlAnzeigen;
            IndexOfScannerModel = GlobalKonfiguration.indexOfScannerModel;
            IndexOfKassennamenAnzeige = GlobalKonfiguration.indexOfKassennamenAnzeige;
            IsHinweisAufRestHimi = GlobalKonfiguration.isHinweisAufRestHimi;
            IndexOfScanArt = GlobalKonfiguration.indexOfScanArt;

            // M16
            M16GrenzwertRot = GlobalKonfiguration.defaultGrenzwertRot;
            M16ToleranzDesGrauwerts = GlobalKonfiguration.defaultToleranzDesGrauwerts;
            M16Spreizung = GlobalKonfiguration.defaultSpreizung;
            // BTM
            BtmGrenzwertRot = GlobalKonfiguration.btmGrenzwertRot;
            BtmGrauGrenzwert = GlobalKonfiguration.btmGrauGrenzwert;
            BtmGrauToleranz = GlobalKonfiguration.btmGrauToleranz;

            M16RotSchwellwert = GlobalKonfiguration.isMuster16RotSchwellwert;
            BTMRotSchwellwert = GlobalKonfiguration.isBTMRotSchwellwert;

            IsRohbotApoabgleich = GlobalKonfiguration.isRohbotApoabgleich;
            // From here on the defaults are literals instead of GlobalKonfiguration values.
            IsArtikelnamenOnlineAbrufen = true;
            apoabgleichFilterGrenzBetragInCent = 50000;
            indexArtOfArztVerordPruefung = 1;
            isReiterOhneFiveRxAnzeigen = false;
            isMitAnsichtWaWiFiveRxStarten = false;
            isArztReihenfolgeWieGescannt = true;

            isKeepAsJPG = true;
            isShowJPGFirst = true;
            jpgQuality = 50;
            isShowHinweisJPGScannen = true;
            indexOfBTMAlgo = 0;
            indexOfM16Algo = 0;
            isSicheresLoeschenDeaktiviert = false;
            isDoppelseitigesScannenAktiv = false;
            isPreviewDatumUnterschriftsCheck = true;
            anzahlSWPixelSignaturSchwellwert = 200L;
            anzahlSWPixelDatumSchwellwert = 200L;
            isPrivateRezepteAktiv = false;
            isPrivatRezepteAutoErkennung = false;
            isOnPKVArztverordnungspruefungStarten = true;

            // Muster 16 Blaugrenzwert
            grenzwertBlue = 178;
            cutoffBlue = 59;
            grauToleranzBlue = 29;
            cutoffOtherBlue = 157;
            grenzwertGreen = 178;
            cutoffGreen = 59;
            grauToleranzGreen = 29;
            cutoffOtherGreen = 157;

            isBetraegeInCent = false;

            isGenerateAuftraegeFromFiveRxSendImage = false;


            isNoStammdatenUpdateLikeApoName = false;

            // PKV
            PkvScannerDir = "";

            //Abgleich Zeile Arztverordnung
            isArztVerordZeileAbgleichViaPZN = true;
            isArztVerordZeileAllowSubsitutionPZN = true;
            isArztVerordZeileAbgleichViaProduktname = true;
            isArztVerordZeileAllowSubsitutionProduktname = true;
            isDontAskForSwitchToEasyControl = false;

            // Preisanker-Checker
            isPreisankerCheckerAktiviert = true;

            // EasyFaktura
            fakturaScannerDir = "C:\\easyfaktura";
            fakturaAnzahlUmschlaege = 30;
            fakturaLieferAdrAponame = "";
            fakturaLieferAdrZusatz = "";
            fakturaLieferAdrStrasse = "";
            fakturaLieferAdrPLZ = "";
            fakturaLieferAdrOrt = "";
            fakturaLastOrder = "";

            // Eigene AuftragsDBs in MandantenDBs
            anzahlTageAuftraegeSichtbarFuerBenutzer = 70;

            // P105 neuer Pflichtparameter: P105ApothekenTelefonnummer
            p105ApothekenTelefonnummer = "";

            // Verarbeitung der CSV von AP
            CSVExportARZCheckAposoftDir = "";
        }// setGlobalKonfigurationsAsInit


        #region Allgemeine Konfigparameter

        /// <summary>
        /// Every public static field here is a setting that is loaded from and saved to a row whose
        /// FeldName equals the field name; a renamed field therefore loses its stored rows, and a
        /// new field needs one of the types bool, decimal, int, long or string.
        /// </summary>
        public static String ScannerDir = GlobalKonfiguration.scannerDir;
        public static String ScannerDirApoArchiv = GlobalKonfiguration.scannerDirApoarchiv;
        public static String ScannerDirApoSoft = GlobalKonfiguration.scannerDirApoSoft;
        public static Boolean IsApoabgleichTestAnfrage = GlobalKonfiguration.isApoabgleichPlusTestAnfrage;
        /// <summary>
        /// Read by IsEnabledArztverordnungspruefung and IsEnabledPlausipruefung, which distinguish
        /// the values 0, 1 and 2.
        /// </summary>
        public static int ApoabgleichPruefungsauswahl = GlobalKonfiguration.apoabgleichPruefungsauswahl;
        public static Boolean IsBlinkenBeiNichtAbrechnungsfaehig = GlobalKonfiguration.isBlinkenBeiNichtAbrechnungsfaehig;
        public static Boolean IsWarnOnDataChangeWithoutAdHocCheck = GlobalKonfiguration.isWarnOnDataChangeWithoutAdHocCheck;

        /// <summary>
        /// Aufträge werden vorne in die Liste angefügt
        /// </summary>
        public static Boolean IsAnfuegenAnListeVorne = GlobalKonfiguration.isAnfuegenAnListeVorne;

        /// <summary>
        /// wenn true wird der scanner beim Scanvorgang den Abgleichstopf selbständig stets auf das ent-/gescannte Dokument verweisen lassen
        /// </summary>
        public static Boolean IsFollowAbabgleichTopf = GlobalKonfiguration.isFollowAbabgleichTopf;

        /// <summary>
        /// Pharmafax-Feld "Kassen-Nr." wird bei neuem Auftrag mit "10" vorbelegt
        /// </summary>
        public static Boolean IsKassenNr10Vorbelegen = GlobalKonfiguration.isKassenNr10Vorbelegen;

        public static int GesamtBruttoInCentSchwellwertGruenBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertGruenBeiApoabgleich;
        public static int GesamtBruttoInCentSchwellwertGelbBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertGelbBeiApoabgleich;
        public static int GesamtBruttoInCentSchwellwertRotBeiApoabgleich = GlobalKonfiguration.gesamtBruttoInCentSchwellwertRotBeiApoabgleich;
        public static int GesamtBruttoInCentSchwellwertArztverord = GlobalKonfiguration.gesamtBruttoInCentSchwellwertArztverord;

        public static Boolean IsBenutzerGesamtBruttoAnzeigen = GlobalKonfiguration.isBenutzerGesamtBruttoAnzeigen;
        public static Boolean IsBenutzerZuzahlungAnzeigen = GlobalKonfiguration.isBenutzerZuzahlungAnzeigen;
        public static Boolean IsAdminGesamtBruttoAnzeigen = GlobalKonfiguration.isAdminGesamtBruttoAnzeigen;
        public static Boolean IsAdminZuzahlungAnzeigen = GlobalKonfiguration.isAdminZuzahlungAnzeigen;

        public static int IndexOfRezeptanzahlAnzeigen = GlobalKonfiguration.indexOfRezeptanzahlAnzeigen;
        public static int IndexOfScannerModel = GlobalKonfiguration.indexOfScannerModel;
        public static int IndexOfKassennamenAnzeige = GlobalKonfiguration.indexOfKassennamenAnzeige;
        public static Boolean IsHinweisAufRestHimi = GlobalKonfiguration.isHinweisAufRestHimi;
        public static int IndexOfScanArt = GlobalKonfiguration.indexOfScanArt;

        // M16
        public static int M16GrenzwertRot = GlobalKonfiguration.defaultGrenzwertRot;
        public static int M16ToleranzDesGrauwerts = GlobalKonfiguration.defaultToleranzDesGrauwerts;
        public static int M16Spreizung = GlobalKonfiguration.defaultSpreizung;
        // BTM
        public static int BtmGrenzwertRot = GlobalKonfiguration.btmGrenzwertRot;
        public static int BtmGrauGrenzwert = GlobalKonfiguration.btmGrauGrenzwert;
        public static int BtmGrauToleranz = GlobalKonfiguration.btmGrauToleranz;

        public static int M16RotSchwellwert = GlobalKonfiguration.isMuster16RotSchwellwert;
        public static int BTMRotSchwellwert = GlobalKonfiguration.isBTMRotSchwellwert;

        public static Boolean IsRohbotApoabgleich = GlobalKonfiguration.isRohbotApoabgleich;
        /// <summary>
        /// Fixed default that does not come from GlobalKonfiguration; setGlobalKonfigurationsAsInit
        /// resets it to the same 50000.
        /// </summary>
        public static int apoabgleichFilterGrenzBetragInCent = 50000;
        public static int indexArtOfArztVerordPruefung = 1;
        public static Boolean isReiterOhneFiveRxAnzeigen = false;
        public static Boolean isMitAnsichtWaWiFiveRxStarten = false;
        public static Boolean isArztReihenfolgeWieGescannt = true;
        public static Boolean isKeepAsJPG = true;
        public static Boolean isShowJPGFirst = true;
        public static int jpgQuality = 50;
        public static Boolean isShowHinweisJPGScannen = true;
        public static Boolean IsArtikelnamenOnlineAbrufen = true;
        public static int indexOfBTMAlgo = 0;
        public static int indexOfM16Algo = 0;
        public static Boolean isSicheresLoeschenDeaktiviert = false;
        public static Boolean isDoppelseitigesScannenAktiv = false;
        public static Boolean isPreviewDatumUnterschriftsCheck = true;
        /// <summary>
        /// save writes these two with FeldTyp long, and the loader converts long rows with
        /// Convert.ToInt64.
        /// </summary>
        public static long anzahlSWPixelSignaturSchwellwert = 200L;
        public static long anzahlSWPixelDatumSchwellwert = 200L;

        /// <summary>
        /// Private Rezepte auf dem scanner aktiveren.
        /// </summary>
        public static Boolean isPrivateRezepteAktiv = false;

        /// <summary>
        /// Autoerkennung von Privat-Rezepten aktivieren. (Apoabgleich wird dann beim Scannen gestartet und ggfs. abgebrochen,
        /// wenn ein privates Rezept erkannt wird).
        /// </summary>
        public static Boolean isPrivatRezepteAutoErkennung = false;

        /// <summary>
        /// Wenn bei PKV-Verordnung eine Gesamtbrutto vorhanden ist, wird diese auch überprüft.
        /// </summary>
        public static Boolean isOnPKVArztverordnungspruefungStarten = true;

        // Muster 16 Blaugrenzwert
        public static int grenzwertBlue = 178;
        public static int cutoffBlue = 59;
        public static int grauToleranzBlue = 29;
        public static int cutoffOtherBlue = 157;
        public static int grenzwertGreen = 178;
        public static int cutoffGreen = 59;
        public static int grauToleranzGreen = 29;
        public static int cutoffOtherGreen = 157;

        public static Boolean isBetraegeInCent = false;

        /// <summary>
        /// Loaded like the other flags, while getStateGenerateAuftraegeFromFiveRxSendImage reads
        /// the same setting straight from the table for any ApoIK.
        /// </summary>
        public static Boolean isGenerateAuftraegeFromFiveRxSendImage = false;

        public static Boolean isNoStammdatenUpdateLikeApoName = false;

        // PKV
        public static string PkvScannerDir = "";

        #endregion


        /// <summary>
        ///  Default true.
        /// </summary>
        public static Boolean isArztVerordZeileAbgleichViaPZN = true;

        /// <summary>
        /// Wenn isArztVerordZeileAbgleichViaPZN aktiv ist, kann hier angegeben werden, ob Rabatt-Arzneimittel mit anderer pzn akzeptiert werden sollen. 
        /// Default: true -> Rabatt-Arzneimittel mit anderer pzn werden akzeptiert.
        /// </summary>
        public static Boolean isArztVerordZeileAllowSubsitutionPZN = true;

        /// <summary>
        /// Default true.
        /// </summary>
        public static Boolean isArztVerordZeileAbgleichViaProduktname = true;

        /// <summary>
        /// Wenn isArztVerordZeileAbgleichViaProduktname aktiv ist, kann hier angegeben werden, 
        /// ob Rabatt-Arzneimittel auch mit anderem Produktnamen akzeptiert werden sollen.
        /// Default: true -> Rabatt-Arzneimittel mit anderem Produktnamen werden akzeptiert.
        /// </summary>
        public static Boolean isArztVerordZeileAllowSubsitutionProduktname = true;

        /// <summary>
        /// Default false.
        /// Es soll direkt auf die easy Control umgeschaltet werden, ohne vorher nachzufragen.
        /// </summary>
        public static Boolean isDontAskForSwitchToEasyControl = false;
        

        /// <summary>
        /// Preisanker-Checker: aktiviert
        /// </summary>
        public static Boolean isPreisankerCheckerAktiviert = true;

        #region EasyFaktura
        /// <summary>
        /// The doubled backslash is the C# escape for one backslash.
        /// </summary>
        public static string fakturaScannerDir = "C:\\easyfaktura";
        public static int fakturaAnzahlUmschlaege = 30;
        public static string fakturaLieferAdrAponame = "";
        public static string fakturaLieferAdrZusatz = "";
        public static string fakturaLieferAdrStrasse = "";
        public static string fakturaLieferAdrPLZ = "";
        public static string fakturaLieferAdrOrt = "";
        public static string fakturaLastOrder = "";
        #endregion

        // Eigene AuftragsDBs in MandantenDBs
        public static int anzahlTageAuftraegeSichtbarFuerBenutzer = 70;

        // P105 neuer Pflichtparameter: P105ApothekenTelefonnummer
        public static string p105ApothekenTelefonnummer = "";

        // Verarbeitung der CSV von AP wenn Dok-Pfade von AP und ApoSoft unterschiediche sind
        public static string CSVExportARZCheckAposoftDir = "";
    }
}
