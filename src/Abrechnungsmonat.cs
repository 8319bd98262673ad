/*
 * Removes one month of stored data for one pharmacy IK, optionally the image data and optionally
 * the remaining record types, and reports whether any pharmacy data exists at all. The month
 * arrives as a single jjjjmm integer, and a schema name is built from jjjjmm / 100. That schema is
 * registered with Konsolidierung, each table family is then deleted through its own class, and
 * finally the schema is dropped if its emptiness check passes and no credential file is present.
 * Some callees receive jjjjmm itself and others receive jjjjmm minus 200000. Progress is logged,
 * and any exception is logged and rethrown.
 */
using System;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities;

namespace De.BradeFen.CommonLib.Objects
{
    public class Abrechnungsmonat
    {

        //
        // löscht einen Abrechnungsmonat
        //
        public static void DeleteAbrechnungsmonatFromDB(int apoIK, int jjjjmm, bool isDeleteImages, bool isDeleteRezeptdaten)
        {

            // The two flags are independent, so with both false only the reset near the end runs.
            // Nothing in this method undoes earlier steps if a later one throws.
            try
            {
                Log.getInstance().debug("Abrechnungsmonat", "Versuche Abrechnungsmonat: " +
                    jjjjmm.ToString() + "  für ApoIK: " + apoIK.ToString() + " zu LÖSCHEN " +
                    "(isDeleteImages= " + isDeleteImages.ToString() +
                    "   isDeleteRezeptdaten=" + isDeleteRezeptdaten.ToString() + ") ...");

                // Bilddaten löschen
                if (isDeleteImages)
                {
                    //
                    // IMG Schema name
                    string imgSchemaName = "IMG" + (jjjjmm / 100).ToString();

                    // Integer division drops the month, so jjjjmm 202403 gives IMG2024, and the
                    // name is registered before any deletion.
                    Konsolidierung.getInstance().AddSchemaName(imgSchemaName);

                    Log.getInstance().debug("Abrechnungsmonat", "Lösche Images ...");

                    TiffImage.DeleteAbrechnungsMonatFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Images fertig!");

                    // Versuche, ggf. eine evtl. noch vorhandene IMG-Datenbank zu löschen,
                    // falls diese keine Daten mehr enthält ...
                    if (DBWork.isDatabaseCatalogExisting(imgSchemaName))
                    {
                        // The emptiness check runs after this month's images were deleted above,
                        // so those rows no longer count against it.
                        if (TiffImage.isEmpty(imgSchemaName))
                        {
                            Log.getInstance().debug("Abrechnungsmonat", "Versuche Datenbank Schema" + imgSchemaName + " zu löschen ...");

                            // When the credential file exists the drop is skipped and only logged,
                            // and the catalog stays in place.
                            if (DBWork.IsCredentialDateiExisting())
                            {
                                Log.getInstance().debug("Abrechnungsmonat", "Datenbank Schema" + imgSchemaName + " kann NICHT geloescht werden, da Credentials.dat vorliegt ...");
                            }
                            else
                            {
                                // The catalog name carries no IK, so the drop affects that schema
                                // for every pharmacy and is reached only after the emptiness
                                // check.
                                DBWork.DropDatabaseCatalog(imgSchemaName);
                            }

                            Log.getInstance().debug("Abrechnungsmonat", "Datenbank Schema" + imgSchemaName + " ERFOLGREICH gelöscht!");
                        }
                    }
                }


                // Rezeptdaten löschen
                if (isDeleteRezeptdaten)
                {
                    // APO Schema name
                    string apoSchemaName = "APO" + (jjjjmm / 100).ToString();

                    // For example 202403 gives APO2024, which is registered with Konsolidierung in
                    // the same way as the image schema.
                    Konsolidierung.getInstance().AddSchemaName(apoSchemaName);

                    // Rezeptdaten, Positionsdaten, ImportAbrDaten, ImportInfoDaten,
                    // ApoKorrekturdaten and Kumulierung receive jjjjmm minus 200000, so 202403
                    // becomes 2403. The other deleters receive 202403 unchanged, so keep each
                    // call's form when editing or adding steps.
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche Rezeptdaten ...");

                    // AR_YYYYMM löschen
                    Rezeptdaten.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche Positionsdaten ...");

                    // PS_YYYYMM löschen
                    Positionsdaten.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche PDFAbrechnung ...");

                    // PD_YYYYMM  löschen
                    PDFAbrechnung.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche VerrechneteZahlungenAbrechnung ...");

                    // VZ_YYYYMM  löschen
                    VerrechneteZahlungenAbrechnung.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche PflegeAbrechnung ...");

                    // PF_YYYYMM  löschen
                    PflegeAbrechnung.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche PDFDauerverordnung ...");

                    // PD_DAUERV_YYYYMM  löschen
                    PDFDauerverordnung.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche ApoPlanerdaten ...");

                    // AP_YYYYMM  löschen
                    ApoPlanerdaten.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche ImportAbr ...");

                    // ID_A_YYYYMM löschen
                    ImportAbrDaten.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche ImportInfo ...");

                    // ID_Y_YYYYMM löschen
                    ImportInfoDaten.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche ApoKorrektur ...");

                    ApoKorrekturdaten.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche Kumulierungen ...");

                    // KR_YYYYMM löschen
                    Kumulierung.DeleteFromDB(apoIK, jjjjmm - 200000);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Lösche Apothekenstammdaten ...");

                    // Apothekenstammdaten löschen
                    Apotheke.DeleteFromDB(apoIK, jjjjmm);

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");
                    Log.getInstance().debug("Abrechnungsmonat", "Apothekengruppe.DoKonsolidierung() ...");

                    // Konsolidierung der Liste Apothekengruppen durchführen, falls dies noch nicht gemacht wurde
                    Apothekengruppe.DoKonsolidierung();

                    Log.getInstance().debug("Abrechnungsmonat", "Fertig!");

                    // Versuche, ggf. eine evtl. noch vorhandene AR-Datenbank zu löschen,
                    // falls diese keine Daten mehr enthält ...
                    if (DBWork.isDatabaseCatalogExisting(apoSchemaName))
                    {
                        // Whether the APO schema is empty is judged by Rezeptdaten.isEmpty alone,
                        // after all the deletions above.
                        if (Rezeptdaten.isEmpty(apoSchemaName))
                        {
                            Log.getInstance().debug("Abrechnungsmonat", "Versuche Datenbank Schema" + apoSchemaName + " zu löschen ...");

                            if (DBWork.IsCredentialDateiExisting())
                            {
                                Log.getInstance().debug("Abrechnungsmonat", "Datenbank Schema" + apoSchemaName + " kann NICHT geloescht werden, da Credentials.dat vorliegt ...");
                            }
                            else
                            {
                                DBWork.DropDatabaseCatalog(apoSchemaName);
                            }

                            Log.getInstance().debug("Abrechnungsmonat", "Datenbank Schema" + apoSchemaName + " ERFOLGREICH gelöscht!");
                        }
                    }
                }

                // Runs after all deletions on every call that gets this far, whatever the flags.
                Apotheke.clearDicOfAktuellsteApoData();

                Log.getInstance().debug("Abrechnungsmonat", "Abrechnungsmonat: " +
                    jjjjmm.ToString() + "  für ApoIK: " + apoIK.ToString() + " ERFOLGREICH gelöscht!");

            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it with throw; so the caller gets the original
                // exception and stack trace, and the success message above is not written.
                Log.getInstance().debug("Abrechnungsmonat", "Exception:\n", ex);
                throw;
            }

        }

        // prüft, ob Daten vorhanden sind
        public static bool isAvailable()
        {

            // The class keeps no state, so the answer comes entirely from
            // Apotheke.getAlleApothekenIKs: true when its collection holds at least one IK.
            return Apotheke.getAlleApothekenIKs().Count > 0;

        }
    }
}
