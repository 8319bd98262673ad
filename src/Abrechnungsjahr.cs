/*
 * Deletes one billing year jjjj for a pharmacy IK from the database in two optional parts. The
 * images part uses schema "IMG"+jjjj and the prescription-data part uses schema "APO"+jjjj. Each
 * part first registers its schema name with Konsolidierung. It then deletes that IK's rows through
 * the entity classes' static delete methods, and drops the schema only when it exists, is reported
 * empty and no credentials file is present. After both parts, the Apotheke cache of latest
 * pharmacy data is cleared.
 */
using De.BradeFen.CommonLib.Objects;
using System;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
    public class Abrechnungsjahr
    {
        private const String TAG = "Abrechnungsjahr";

        /// <summary>
        /// With both flags false, only the Apotheke cache is cleared and the log lines are written.
        /// Any exception is logged and rethrown. Deletions that ran before the failure stay done,
        /// because the method has no rollback of its own.
        /// </summary>
        public static void DeleteAbrechnungsJahrFromDB(int apoIK, int jjjj, bool isDeleteImages, bool isDeleteRezeptdaten)
        {
            try
            {
                Log.getInstance().debug(TAG, "Versuche Abrechnungsjahr: " + jjjj + "  für ApoIK: " + apoIK + " zu LÖSCHEN (isDeleteImages= " + isDeleteImages + "   isDeleteRezeptdaten=" + isDeleteRezeptdaten + ") ...");

                if (isDeleteImages)
                {
                    // For example, jjjj = 2021 gives the schema name "IMG2021".
                    String SCHEMAIMG = "IMG" + jjjj;
                    // The schema name is handed to Konsolidierung before any rows are deleted.
                    Konsolidierung.getInstance().AddSchemaName(SCHEMAIMG);

                    Log.getInstance().debug(TAG, "Lösche Images ...");
                    TiffImage.DeleteAbrechnungsJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Images fertig!");

                    // schema löschen
                    if (DBWork.isDatabaseCatalogExisting(SCHEMAIMG))
                    {
                        // Deleting this IK's images does not by itself remove the schema; it is
                        // dropped only when TiffImage.isEmpty reports no remaining content.
                        if (TiffImage.isEmpty(SCHEMAIMG))
                        {
                            Log.getInstance().debug(TAG, "Versuche Datenbank Schema" + SCHEMAIMG + " zu löschen ...");

                            // If the credentials file exists, the drop is skipped and only a log
                            // line is written.
                            if (DBWork.IsCredentialDateiExisting())
                            {
                                Log.getInstance().debug(TAG, "Datenbank Schema" + SCHEMAIMG + " kann NICHT geloescht werden, da Credentials.dat vorliegt ...");
                            }
                            else
                            {
                                DBWork.DropDatabaseCatalog(SCHEMAIMG);
                            }

                            Log.getInstance().debug(TAG, "Datenbank Schema" + SCHEMAIMG + " ERFOLGREICH gelöscht!");
                        }

                    }

                }// isDeleteImages





                if (isDeleteRezeptdaten)
                {
                    // With jjjj = 2021 this is "APO2021", the schema whose emptiness is later
                    // judged by Rezeptdaten.isEmpty.
                    String SCHEMAAPO = "APO" + jjjj;
                    Konsolidierung.getInstance().AddSchemaName(SCHEMAAPO);

                    

                    Log.getInstance().debug(TAG, "Lösche Rezeptdaten ...");
                    // The per-entity deletions run one after another in this fixed order, and each
                    // is logged before and after it runs, so the log shows which one was reached
                    // when an exception occurs.
                    Rezeptdaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche Positionsdaten ...");
                    Positionsdaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche PDFAbrechnung ...");
                    PDFAbrechnung.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche VerrechneteZahlungenAbrechnung ...");
                    VerrechneteZahlungenAbrechnung.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche PflegeAbrechnung ...");
                    PflegeAbrechnung.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche PDFDauerverordnung ...");
                    PDFDauerverordnung.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche ApoPlanerdaten ...");
                    ApoPlanerdaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche ImportAbr ...");
                    ImportAbrDaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche ImportInfo ...");
                    ImportInfoDaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche ApoKorrektur ...");
                    ApoKorrekturdaten.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche Kumulierungen ...");
                    Kumulierung.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Lösche Apothekenstammdaten ...");
                    Apotheke.DeleteJahrFromDB(apoIK, jjjj);
                    Log.getInstance().debug(TAG, "Fertig!");

                    Log.getInstance().debug(TAG, "Apothekengruppe.DoKonsolidierung() ...");
                    // Group consolidation runs after the pharmacy master data for the year has
                    // been deleted, so it works on the reduced data.
                    Apothekengruppe.DoKonsolidierung();
                    Log.getInstance().debug(TAG, "Fertig!");




                    // schema löschen
                    if (DBWork.isDatabaseCatalogExisting(SCHEMAAPO))
                    {
                        // Whether the APO schema may be dropped depends only on
                        // Rezeptdaten.isEmpty, even though many other tables were cleared above.
                        if (Rezeptdaten.isEmpty(SCHEMAAPO))
                        {
                            Log.getInstance().debug(TAG, "Versuche Datenbank Schema" + SCHEMAAPO + " zu löschen ...");
                            if (DBWork.IsCredentialDateiExisting())
                            {
                                Log.getInstance().debug(TAG, "Datenbank Schema" + SCHEMAAPO + " kann NICHT geloescht werden, da Credentials.dat vorliegt ...");
                            }
                            else
                            {
                                DBWork.DropDatabaseCatalog(SCHEMAAPO);
                            }
                            Log.getInstance().debug(TAG, "Datenbank Schema" + SCHEMAAPO + " ERFOLGREICH gelöscht!");
                        }

                    }
                }// isDeleteRezeptdaten

                // This runs whatever the flags were, so cached pharmacy data is cleared even when
                // nothing was deleted.
                Apotheke.clearDicOfAktuellsteApoData();

                Log.getInstance().debug(TAG, "Abrechnungsjahr: " + jjjj + "  für ApoIK: " + apoIK + " ERFOLGREICH gelöscht!");

            }
            catch (Exception e)
            {
                Log.getInstance().debug(TAG, "Exception:\n", e);
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }

        }


}
}
