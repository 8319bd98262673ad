using System;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Die Wiedereinreicher (erneut eingereichte Rezepte) je Jahres-Datenbank APOjjjj: Tabelle
    /// WiederEinreicher mit JJMM, ApoIK und PIC; die Zuzahlungsquittung lässt diese Rezepte aus.
    /// </summary>
    public class WiederEinreicherdaten
    {
        private const string NEWLINE = "\n";
        public const string TABLENAME = "WiederEinreicher";

        /// <summary>
        /// Creates the table in every APOjjjj catalog on the server that does not have it yet.
        /// </summary>
        public static void CreateTableForAllKownCatalogs()
        {
            foreach (string catalogName in DBWork.getAllDatabasesAPO2XXX())
            {
                if (DBWork.isTableExistingInCatalog(TABLENAME, catalogName))
                    continue;

                try
                {
                    Log.getInstance().info(TABLENAME, "Erzeuge neue Tabelle " + catalogName + ".." + TABLENAME + " ...");
                    DBWork.executeSQLScript(getCreateTableScript(), catalogName);
                    Log.getInstance().info(TABLENAME, catalogName + ".." + TABLENAME + " erfolgreich erzeugt!");
                }
                catch (Exception ex)
                {
                    Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der neue Tabelle " + catalogName + ".." + TABLENAME + "\n\n" + ex.ToString());
                    throw;
                }
            }
        }

        private static string getCreateTableScript()
        {
            return
                "CREATE TABLE " + TABLENAME + " (" + NEWLINE +
                "    JJMM    SMALLINT NOT NULL" + NEWLINE +
                "  , ApoIK   INT      NOT NULL" + NEWLINE +
                "  , PIC     BIGINT   NOT NULL" + NEWLINE +
                ")" + NEWLINE +
                "GO";
        }
    }
}
