/*
 * Records in STAMM..Neuigkeiten which version numbers have already been shown. SetVersionShown
 * stores a number once, and WasVersionShown checks for it. Both build the table name from the
 * constants and open their own connection. Neither catches exceptions, so failures reach the
 * caller.
 */
using System;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;


namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable

    public static class Neuigkeiten
    {
        public const String TABLENAME = "Neuigkeiten";
        public const String CATALOGNAME = "STAMM";

        public static String getCatalogName()
        {
            return CATALOGNAME;
        }

        public static String getTabellenName()
        {
            return TABLENAME;
        }

        /// <summary>
        /// Uses the catalog..table form, which SQL Server resolves with the default schema, giving
        /// STAMM..Neuigkeiten.
        /// </summary>
        public static String getCatalogTabellenName()
        {
            return CATALOGNAME + ".." + TABLENAME;
        }

        /**
         * Liefert, ob die gewünschte Versonsnr bereit angezeigt wurde.
         **/
        public static Boolean WasVersionShown(int versionNr)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "SELECT COUNT(*) As Anzahl FROM " + Neuigkeiten.getCatalogTabellenName() + " "
                                 + " WHERE VersionNr = @versionNr";

                comm.Parameters.Add("@versionNr", System.Data.SqlDbType.Int);
                comm.Parameters["@versionNr"].Value = versionNr;

                comm.Prepare();
                int cnt = Convert.ToInt32(comm.ExecuteScalar());

                // True only for exactly one row. SetVersionShown adds a number only when it is
                // absent, so rows written through it keep the count at one.
                return (cnt == 1);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static void SetVersionShown(int versionNr)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // The existence check and the insert run as one batch in a single command, so
                // calling again with the same number adds no second row.
                comm.CommandText = "IF NOT EXISTS (SELECT * FROM " + Neuigkeiten.getCatalogTabellenName() + " WHERE VersionNr = @versionNr)";
                comm.CommandText += "   INSERT INTO " + Neuigkeiten.getCatalogTabellenName() + " VALUES (@versionNr)";

                comm.Parameters.Add("@versionNr", System.Data.SqlDbType.Int);
                comm.Parameters["@versionNr"].Value = versionNr;

                comm.Prepare();
                comm.ExecuteNonQuery();
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

    }
}
