/*
 * Shared base for the imported online tables: subclasses set tableName and count the inserted
 * rows, and the members here name and drop that table in the TMPDB catalog.
 */
using System;
using DevExpress.Xpo;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    public abstract class OnlineDaten
    {
        public const string CATALOGNAME = "TMPDB";

        protected const string PLATZHALTER = "###TMP###";

        protected int anzahlDatensaetze;

        protected string tableName;

        protected string[] csvDaten;

        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        public string getTableName()
        {
            return tableName;
        }

        public string getCatalogTableName()
        {
            // The empty schema between the dots lets SQL Server use the default schema, for
            // example TMPDB..T_POS_123.
            return CATALOGNAME + ".." + tableName;
        }

        public void dropTable ()
        {
            De.BradeFen.DBCoreLib.DBWork.doDropTable(CATALOGNAME, tableName);
        }

        public Int32 AnzahlDatensaetze
        {
            get { return this.anzahlDatensaetze; }
        }

        public string TableName
        {
            get { return this.tableName; }
        }
    }
}
