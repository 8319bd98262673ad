/*
 * Writes prescription rows to the FlatRezepte table in the apoabgleich database, changes them and
 * deletes them. It also reads the pharmacy key records whose ApoIK occurs in that table. An
 * instance wraps one FlatRezept together with its Auftrag, and its insert or delete acts on that
 * record's ImageId. The static methods need only an ImageId. Each method opens its own connection,
 * runs one parameterised command, logs and rethrows any failure, and closes the connection in
 * finally, so no two calls share a connection or a transaction.
 */
using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class FlatRezeptSQL
    {
        private FlatRezept fr;
        private Auftrag auftrag;
        private string auftragsBezeichungUndApoName;

        /// <summary>
        /// Reads auftrag.Id at once, so a null auftrag fails here rather than later in insert.
        /// </summary>
        public FlatRezeptSQL(FlatRezept flatRezept, Auftrag auftrag, string apoName)
        {
            this.fr = flatRezept;
            this.auftrag = auftrag;

            // Example: Id 12345 gives the prefix "12345 - " of 8 characters, so only the first 32
            // characters of apoName survive the cut below.
            string auftragUndApoName = auftrag.Id.ToString() + " - " + apoName;
            auftragsBezeichungUndApoName = (auftragUndApoName.Length > 40) ? auftragUndApoName.Substring(0, 40) : auftragUndApoName;
        }

        public FlatRezept getFlatRezept()
        {
            return this.fr;
        }


        /// <summary>
        /// Removes every FlatRezepte row with the given ImageId without needing an instance; no
        /// matching row is not an error, it just deletes nothing.
        /// </summary>
        public static void Delete(long imageId)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                // The ImageId goes in as a typed parameter and is never concatenated into the SQL
                // text.
                cmd.CommandText = "DELETE FROM apoabgleich..FlatRezepte WHERE ImageId = @imageId";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@imageId"].Value = imageId;

                // Prepare needs each parameter's type set first, which is why the type is given
                // when the parameter is added.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ecc)
            {
                // Logs under the plain class-name string because a static method has no instance
                // to pass, unlike the instance delete.
                Log.getInstance().error("FlatRezeptSQL", "Exception bei Methode: delete():\n\n" + ecc.ToString());
                // The bare throw keeps the original stack trace, and the finally block below still
                // runs.
                throw;
            }
            finally
            {
                // Closing in finally releases the connection whether the command succeeded or
                // threw; conn stays null only if getting the connection failed.
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Same DELETE as the static Delete, keyed on the ImageId of the wrapped FlatRezept.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "DELETE FROM apoabgleich..FlatRezepte WHERE ImageId = @imageId";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@imageId"].Value = fr.imageId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ecc)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ecc.ToString());
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Adds one FlatRezepte row built from the wrapped FlatRezept and Auftrag; a row whose
        /// ImageId already exists is not checked for here, so any duplicate handling rests with the
        /// database.
        /// </summary>
        public void insert()
        {
            // Lower bound for dates: any earlier date, including DateTime.MinValue, is written as
            // this value instead, since SmallDateTime cannot hold dates before 1900-01-01.
            DateTime datumFM19000101 = new DateTime(1900, 1, 1);

            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240; //240 sec timeout (4mins)
                // The INSERT has no column list, so the VALUES order must match the column order
                // of the table exactly; a column added or moved in the table breaks or shifts this
                // insert. The last column is set by the server with getDate().
                cmd.CommandText =
                    "INSERT INTO apoabgleich..FlatRezepte " +
                    "VALUES " +
                    "(@ImageId, @AuftragsId, @JJMM, @ApoIK, @AuftragUndApoName, @PlausiKategorie, @GesamtZuzahlung, @GesamtBrutto, @KassenIK, @VersichertenNr, @Geburtsdatum, @Ausstellungsdatum, @Abgabedatum, @AbgabedatumYYYYMMDD, @BetriebsstaettenNr, @ArztNr, @IsGebuehrenpflichtig, @IsGebuehrenfrei, @IsNoctu, @IsKZArbeitsunfall, @IsBVG, @IsHilfsmittel, @IsImpfstoff, @IsSprStB, @IsBegruendungspflicht, @PZN1, @PZN2, @PZN3, @PZN4, @PZN5, @PZN6, @PZN7, @Packungen1, @Packungen2, @Packungen3, @Packungen4, @Packungen5, @Packungen6, @Packungen7, @TaxeAusgewiesen1, @TaxeAusgewiesen2, @TaxeAusgewiesen3, @TaxeAusgewiesen4, @TaxeAusgewiesen5, @TaxeAusgewiesen6, @TaxeAusgewiesen7, @IsAutIdem1, @IsAutIdem2, @IsAutIdem3, @IsPackungsStatistikRelevant1, @IsPackungsStatistikRelevant2, @IsPackungsStatistikRelevant3, @IsPackungsStatistikRelevant4, @IsPackungsStatistikRelevant5, @IsPackungsStatistikRelevant6, @IsPackungsStatistikRelevant7, @IsAuswertungsRelevant1, @IsAuswertungsRelevant2, @IsAuswertungsRelevant3, @IsAuswertungsRelevant4, @IsAuswertungsRelevant5, @IsAuswertungsRelevant6, @IsAuswertungsRelevant7, @Muster16ID, @Sendedatum, getDate() )";

                // Sizes matter: VarChar parameters carry their length (40, 12, 9), and Prepare
                // sends these declared types and sizes to the server.
                cmd.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@AuftragsId", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@JJMM", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@AuftragUndApoName", System.Data.SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@PlausiKategorie", System.Data.SqlDbType.TinyInt);
                cmd.Parameters.Add("@GesamtZuzahlung", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@GesamtBrutto", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@KassenIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@VersichertenNr", System.Data.SqlDbType.VarChar, 12);
                cmd.Parameters.Add("@Geburtsdatum", System.Data.SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Ausstellungsdatum", System.Data.SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Abgabedatum", System.Data.SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@AbgabedatumYYYYMMDD", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@BetriebsstaettenNr", System.Data.SqlDbType.VarChar, 9);
                cmd.Parameters.Add("@ArztNr", System.Data.SqlDbType.VarChar, 9);
                cmd.Parameters.Add("@IsGebuehrenpflichtig", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsGebuehrenfrei", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsNoctu", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsKZArbeitsunfall", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsBVG", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsHilfsmittel", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsImpfstoff", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsSprStB", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsBegruendungspflicht", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@PZN1", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN2", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN3", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN4", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN5", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN6", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@PZN7", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@Packungen1", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen2", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen3", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen4", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen5", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen6", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@Packungen7", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@TaxeAusgewiesen1", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen2", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen3", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen4", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen5", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen6", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@TaxeAusgewiesen7", System.Data.SqlDbType.Money);
                cmd.Parameters.Add("@IsAutIdem1", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAutIdem2", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAutIdem3", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant1", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant2", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant3", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant4", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant5", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant6", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsPackungsStatistikRelevant7", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant1", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant2", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant3", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant4", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant5", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant6", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsAuswertungsRelevant7", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@Muster16ID", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@Sendedatum", System.Data.SqlDbType.DateTime);

                cmd.Parameters["@ImageId"].Value = fr.imageId;
                cmd.Parameters["@AuftragsId"].Value = auftrag.Id;
                // JJMM comes from the Auftrag, not from the prescription, so every row of one
                // Auftrag shares this value.
                cmd.Parameters["@JJMM"].Value = auftrag.getJJMM();
                cmd.Parameters["@ApoIK"].Value = fr.apoIK9Stellig;
                cmd.Parameters["@AuftragUndApoName"].Value = auftragsBezeichungUndApoName;
                cmd.Parameters["@PlausiKategorie"].Value = fr.plausiKategorieId;
                // Totals and the taxe values come from the *AsEuro getters and are sent as Money.
                cmd.Parameters["@GesamtZuzahlung"].Value = fr.getZuzahlungAsEuro();
                cmd.Parameters["@GesamtBrutto"].Value = fr.getGesamtBruttoAsEuro();
                cmd.Parameters["@KassenIK"].Value = fr.kassenIK;
                // A null insurance number is stored as an empty string, the same rule the
                // single-field Update applies.
                cmd.Parameters["@VersichertenNr"].Value = fr.versichertenNr != null ? fr.versichertenNr : "";

                //FM und 0:0 gehen nicht!!!!!
                if (DateTime.Compare(fr.getGeburtsdatumAsDate(), datumFM19000101) < 0)
                    cmd.Parameters["@Geburtsdatum"].Value = datumFM19000101;
                else
                    cmd.Parameters["@Geburtsdatum"].Value = fr.getGeburtsdatumAsDate();
                // Same clamp as the birth date: an issue date before the lower bound is stored as
                // that bound.
                if (DateTime.Compare(fr.getAusstelldatumAsDate(), datumFM19000101) < 0)
                    cmd.Parameters["@Ausstellungsdatum"].Value = datumFM19000101;
                else
                    cmd.Parameters["@Ausstellungsdatum"].Value = fr.getAusstelldatumAsDate();

                // The delivery date is stored twice, as a date and as an int; both are clamped
                // together so the two stay consistent.
                if (DateTime.Compare(fr.getAbgabedatumAsDate(), datumFM19000101) < 0)
                {
                    cmd.Parameters["@Abgabedatum"].Value = datumFM19000101;
                    // Example: DateTime.MinValue as delivery date gives Abgabedatum 1900-01-01 and
                    // AbgabedatumYYYYMMDD 19000101.
                    cmd.Parameters["@AbgabedatumYYYYMMDD"].Value = 19000101;
                }
                else
                {
                    cmd.Parameters["@Abgabedatum"].Value = fr.getAbgabedatumAsDate();
                    // Otherwise the int form comes from the FlatRezept's own getter, not from the
                    // clamped date.
                    cmd.Parameters["@AbgabedatumYYYYMMDD"].Value = fr.getAbgabedatumAsYYYYMMDD();
                }

                // Unlike VersichertenNr, these two strings are not replaced when null.
                cmd.Parameters["@BetriebsstaettenNr"].Value = fr.betriebsstaettenNr;
                cmd.Parameters["@ArztNr"].Value = fr.arztNrNeu;
                cmd.Parameters["@IsGebuehrenpflichtig"].Value = fr.isGebuehrenpflichtig;
                cmd.Parameters["@IsGebuehrenfrei"].Value = fr.isGebuehrenfrei;
                cmd.Parameters["@IsNoctu"].Value = fr.isNoctu;
                cmd.Parameters["@IsKZArbeitsunfall"].Value = fr.isArbeitsunfall;
                // Some flags are read from fields, others from methods of FlatRezept, but each one
                // maps to one Bit column.
                cmd.Parameters["@IsBVG"].Value = fr.IsBVG();
                cmd.Parameters["@IsHilfsmittel"].Value = fr.isHilfsmittel();
                cmd.Parameters["@IsImpfstoff"].Value = fr.isImpfstoff();
                cmd.Parameters["@IsSprStB"].Value = fr.IsSprStB();
                cmd.Parameters["@IsBegruendungspflicht"].Value = fr.isBegruendungsplichtig;
                // Seven positional slots: PZN n, Packungen n and TaxeAusgewiesen n for the same n
                // go together.
                cmd.Parameters["@PZN1"].Value = fr.pzn1;
                cmd.Parameters["@PZN2"].Value = fr.pzn2;
                cmd.Parameters["@PZN3"].Value = fr.pzn3;
                cmd.Parameters["@PZN4"].Value = fr.pzn4;
                cmd.Parameters["@PZN5"].Value = fr.pzn5;
                cmd.Parameters["@PZN6"].Value = fr.pzn6;
                cmd.Parameters["@PZN7"].Value = fr.pzn7;
                // The Packungen columns are filled from the faktor fields of FlatRezept.
                cmd.Parameters["@Packungen1"].Value = fr.faktor1;
                cmd.Parameters["@Packungen2"].Value = fr.faktor2;
                cmd.Parameters["@Packungen3"].Value = fr.faktor3;
                cmd.Parameters["@Packungen4"].Value = fr.faktor4;
                cmd.Parameters["@Packungen5"].Value = fr.faktor5;
                cmd.Parameters["@Packungen6"].Value = fr.faktor6;
                cmd.Parameters["@Packungen7"].Value = fr.faktor7;
                cmd.Parameters["@TaxeAusgewiesen1"].Value = fr.getTaxe1AsEuro();
                cmd.Parameters["@TaxeAusgewiesen2"].Value = fr.getTaxe2AsEuro();
                cmd.Parameters["@TaxeAusgewiesen3"].Value = fr.getTaxe3AsEuro();
                cmd.Parameters["@TaxeAusgewiesen4"].Value = fr.getTaxe4AsEuro();
                cmd.Parameters["@TaxeAusgewiesen5"].Value = fr.getTaxe5AsEuro();
                cmd.Parameters["@TaxeAusgewiesen6"].Value = fr.getTaxe6AsEuro();
                cmd.Parameters["@TaxeAusgewiesen7"].Value = fr.getTaxe7AsEuro();
                // Only three aut-idem flags exist, against seven PZN slots.
                cmd.Parameters["@IsAutIdem1"].Value = fr.isAutIdem1;
                cmd.Parameters["@IsAutIdem2"].Value = fr.isAutIdem2;
                cmd.Parameters["@IsAutIdem3"].Value = fr.isAutIdem3;
                // Every new row starts with all seven statistics flags set to true, whatever the
                // FlatRezept holds.
                cmd.Parameters["@IsPackungsStatistikRelevant1"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant2"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant3"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant4"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant5"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant6"].Value = true;
                cmd.Parameters["@IsPackungsStatistikRelevant7"].Value = true;
                // The seven evaluation flags are likewise always inserted as true.
                cmd.Parameters["@IsAuswertungsRelevant1"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant2"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant3"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant4"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant5"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant6"].Value = true;
                cmd.Parameters["@IsAuswertungsRelevant7"].Value = true;
                // Sendedatum and Muster16ID are bound last, yet they still reach the right columns
                // because parameters are matched by name, not by the order they are set in.
                cmd.Parameters["@Sendedatum"].Value = auftrag.SendeDatum;
                cmd.Parameters["@Muster16ID"].Value = fr.muster16Id;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ecc)
            {
                // Passes the exception object to the logger instead of its text, unlike the other
                // methods in this class.
                Log.getInstance().error(this, "Fehler beim INSERT apoabgleich..FlatRezepte.", ecc);
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }
        
        /// <summary>
        /// Returns the key records of every pharmacy that has at least one FlatRezepte row; with no
        /// such rows it returns an empty list.
        /// </summary>
        public static List<PrivatePublicOnlineKey> getListOfApothekenPPOKsWithApoabgleichAuftrag()
        {
            List<PrivatePublicOnlineKey> ppoks = new List<PrivatePublicOnlineKey>();

            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try
            {
                // Uses the STAMM catalog connection, while the query itself names both databases
                // in full.
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                // The DISTINCT subquery keeps several rows of one pharmacy from repeating its
                // keys, but a pharmacy with several key rows still appears once per key row.
                cmd.CommandText =
                    "SELECT ppok.* " +
                    "FROM stamm..PrivatePublicOnlineKeys ppok " +
                    "JOIN (SELECT Distinct ApoIK FROM apoabgleich..FlatRezepte) fr ON fr.ApoIK = ppok.ApoIK";
          
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // Column positions are looked up once by name, so the loop below does not depend
                // on the column order that ppok.* returns.
                int apoIKIndex = reader.GetOrdinal("ApoIK");
                int gueltigAbIndex = reader.GetOrdinal("GueltigAb");
                int puKIndex = reader.GetOrdinal("PuK");
                int prKIndex = reader.GetOrdinal("PrK");
                int apoNameIndex = reader.GetOrdinal("ApoName");
                int pinIndex = reader.GetOrdinal("Pin");
                int keyInfoIndex = reader.GetOrdinal("KeyInfo");
                
                // GetString and GetInt32 throw on a NULL column, and such a row ends the whole
                // call through the catch below.
                while (reader.Read())
                {
                    PrivatePublicOnlineKey ppok = new PrivatePublicOnlineKey(
                        reader.GetInt32(apoIKIndex),
                        reader.GetInt32(gueltigAbIndex),
                        reader.GetString(puKIndex),
                        reader.GetString(prKIndex),
                        reader.GetString(apoNameIndex),
                        reader.GetString(pinIndex),
                        reader.GetInt32(keyInfoIndex)
                    );
                    ppoks.Add(ppok);
                }
                // The return happens inside try, yet the finally block still closes the reader and
                // the connection before the caller gets the list.
                return ppoks;
            }
            catch (System.Exception ecc)
            {
                Log.getInstance().error("PrivatePublicOnlineKey", "Exception bei Methode getListOfApothekenPPOKsWithApoabgleichAuftrag()\n" + ecc.ToString());
                // Any failure, including one from a single row, is rethrown as
                // PrivatePublicOnlineKeyException carrying the original exception's text in its
                // message.
                throw new PrivatePublicOnlineKeyException("Exception bei Methode getListOfApothekenPPOKsWithApoabgleichAuftrag()\n" + ecc.ToString());
            }
            finally
            {
                // The reader is closed before the connection because it was opened on that
                // connection.
                if (reader != null) { reader.Close(); }
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Sets Muster16Id to the given transaction number and rewrites both forms of the delivery
        /// date for one ImageId.
        /// </summary>
        public static void Update(long imageId, int transaktionsNr, DateTime abgabedatum)
        {
            DateTime datumFM19000101 = new DateTime(1900, 1, 1);
            // Computed for every input, but used only when the date is on or after the lower
            // bound.
            int abgabedatumYYYYMMDD = Tools.getDateYYYYMMTT(abgabedatum);

            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                // Only these three columns change; all other columns of the row keep their values.
                cmd.CommandText = @"UPDATE apoabgleich..FlatRezepte SET            Muster16Id          = @muster16Id         , Abgabedatum         = @abgabedatum         , AbgabedatumYYYYMMDD = @abgabedatumYYYYMMDD  WHERE ImageId = @imageId";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@muster16Id", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Abgabedatum", System.Data.SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@AbgabedatumYYYYMMDD", System.Data.SqlDbType.Int);

                cmd.Parameters["@imageId"].Value = imageId;
                cmd.Parameters["@muster16Id"].Value = transaktionsNr;
                // Same clamp as in insert: an earlier date, for example DateTime.MinValue, is
                // stored as 1900-01-01 with 19000101 as its int form.
                if (DateTime.Compare(abgabedatum, datumFM19000101) < 0)
                {
                    cmd.Parameters["@abgabedatum"].Value = datumFM19000101;
                    cmd.Parameters["@abgabedatumYYYYMMDD"].Value = 19000101;
                }
                else 
                {
                    cmd.Parameters["@abgabedatum"].Value = abgabedatum;
                    cmd.Parameters["@abgabedatumYYYYMMDD"].Value = abgabedatumYYYYMMDD;
                }

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ecc)
            {
                Log.getInstance().error("FlatRezeptSQL", "Exception bei Methode: FlatRezeptSQL.Update() Transaktions-Nr. und Abgabedatum:\n\n" + ecc.ToString());
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Overwrites only the insurance number. As in insert, a null versNr is replaced by an
        /// empty string here.
        /// </summary>
        public static void Update(long imageId, string versNr)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                // Rows with another ImageId are left unchanged, and an ImageId with no row makes
                // this a no-op.
                cmd.CommandText = @"UPDATE apoabgleich..FlatRezepte SET  VersichertenNr = @versichertenNr WHERE ImageId = @imageId";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@versichertenNr", System.Data.SqlDbType.VarChar, 12);

                cmd.Parameters["@imageId"].Value = imageId;
                cmd.Parameters["@versichertenNr"].Value = versNr != null ? versNr : "";

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ecc)
            {
                // Logs and rethrows, so the caller sees the original exception.
                Log.getInstance().error("FlatRezeptSQL", "Exception bei Methode: FlatRezeptSQL.Update() VersNr.:\n\n" + ecc.ToString());
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }



    }
}
