/*
 * Maps rows of the Kassen table in the STAMM catalog to Kassen objects whose state can only be
 * read, and offers static lookup, existence, delete, table-creation and bulk-load operations, plus
 * insert and update on an instance. Each lookup, existence, insert, update and delete method gets
 * its own connection from DBWork.getConnectionForCatalogSTAMM and runs one parameterized command.
 * It closes the reader and the connection in a finally block, and it logs every exception and
 * rethrows it. Two static dictionaries cache lookups by KassenIK and by KostentraegerIK. They are
 * filled only by the Cached methods and emptied only by the clear methods, which FillTableKassen
 * calls before it reloads the table from a zipped text file.
 */
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// One instance holds one row of the Kassen table, and all thirteen columns are set once
    /// through the constructor. The public surface has only getters, so a changed record needs a
    /// new instance before DoUpdateKassen is called.
    /// </summary>
    public class Kassen
    {

        /// <summary>
        /// Short table name, used as the log source by the static methods and returned by
        /// getTabellenName.
        /// </summary>
        public const string TABLENAME = "Kassen";
        /// <summary>
        /// Catalog name passed to DBWork.executeSQLScript by CreateTable and FillTableKassen, and
        /// returned by getCatalogName.
        /// </summary>
        public const string CATALOGNAME = "STAMM";

        /**** Tabellen Felder ****/
        /*
			[KassenIK] [int] NOT NULL,
            [KostentraegerIK] [int] NOT NULL,
            [KassenArt] [tinyint] NOT NULL,
            [KurzBez] [nvarchar](3) NULL,
            [KassenName] [nvarchar](60) NULL,
            [Strasse] [nvarchar](34) NULL,
            [Plz] [nvarchar](10) NULL,
            [Ort] [nvarchar](30) NULL,
            [Telefon] [nvarchar](20) NULL,
            [Fax] [nvarchar](20) NULL,
            [FusionsIK] [int] NOT NULL,
            [JJMM] [int] NOT NULL,
            [IsValid] [bit] NOT NULL,
            CONSTRAINT [PK_Kassen] PRIMARY KEY CLUSTERED 
		 */

        private static string TableKassen = "Stamm..Kassen";

        /// <summary>
        /// The Field constants are put into the SQL text and also used as parameter names with a
        /// leading "@" and as reader column names. Renaming one changes all three uses at once.
        /// Strasse, Plz, Ort and the remaining columns are written as literals in each statement
        /// instead.
        /// </summary>
        private static string FieldKassenIK = "KassenIK";
        private static string FieldKostentraegerIK = "KostentraegerIK";
        private static string FieldKassenArt = "KassenArt";
        private static string FieldKassenName = "KassenName"; 
        private static string FieldKurzBez = "KurzBez"; 

        /* Cache Handling */
        private static Dictionary<int, Kassen> kassenIKCacheDIC = new Dictionary<int, Kassen>();
        /// <summary>
        /// Both caches are static and shared by every caller, and they keep their entries for the
        /// life of the process. Insert, update and delete do not touch them, so a cached record
        /// keeps the values it had when it was first read until the matching clear method runs.
        /// </summary>
        private static Dictionary<int, Kassen> kostentraegerIKCacheDIC = new Dictionary<int, Kassen>();

        /** end Tabellen Felder **/


        private const int MODE_INSERT = 1;
        /// <summary>
        /// Mode values passed to doInsertUpdateKassen to choose between the INSERT and UPDATE
        /// statement.
        /// </summary>
        private const int MODE_UPDATE = 2;

        private int kassenIK;
        private int kostentraegerIK;
        private byte kassenArt;
        /// <summary>
        /// The string fields start as empty strings, but the constructor always assigns them, so
        /// these defaults never survive into a constructed instance.
        /// </summary>
        private string kurzBez = "";
        private string kassenName = "";
        private string strasse = "";
        private string plz = "";
        private string ort = "";
        private string telefon = "";
        private string fax = "";
        private int fusionsIK;
        private int jjmm;
        private bool isValid;

        /// <summary>
        /// Stores each argument unchanged, with no checks. The three lookup methods call it with
        /// values read column by column through the Tools.get*Field helpers, in the same order as
        /// the parameters.
        /// </summary>
        public Kassen(int kassenIK, int kostentraegerIK, byte kassenArt, string kurzBez, string kassenName, string strasse, string plz, string ort, string telefon, string fax, int fusionsIK, int jjmm, bool isValid)
        {
            this.kassenIK = kassenIK;
            this.kostentraegerIK = kostentraegerIK;
            this.kassenArt = kassenArt;
            this.kurzBez = kurzBez;
            this.kassenName = kassenName;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.telefon = telefon;
            this.fax = fax;
            this.fusionsIK = fusionsIK;
            this.jjmm = jjmm;
            this.isValid = isValid;
        }

        public int KassenIK
        {
            get { return kassenIK; }
        }

        public int KostentraegerIK
        {
            get { return kostentraegerIK; }
        }

        public byte KassenArt
        {
            get { return kassenArt; }
        }

        public string KassenName
        {
            get { return kassenName; }
        }

        public string KurzBez
        {
            get { return kurzBez; }
        }

        public string Strasse
        {
            get { return strasse; }
        }

        public string Plz
        {
            get { return plz; }
        }

        public string Ort
        {
            get { return ort; }
        }

        public string Telefon
        {
            get { return telefon; }
        }

        public string Fax
        {
            get { return fax; }
        }

        public int FusionsIK
        {
            get { return fusionsIK; }
        }

        public int Jjmm
        {
            get { return jjmm; }
        }

        public bool IsValid
        {
            get { return isValid; }
        }

        /// <summary>
        /// Builds a display text from the trimmed KassenName, an Ort part chosen by IIFString
        /// depending on whether ort is null or empty, and the KostentraegerIK rather than the
        /// KassenIK. For example, name "X " with Ort "Y" and KostentraegerIK 101234567 gives "X, Y
        /// - IK: 101234567".
        /// </summary>
        public override string ToString()
        {
            return KassenName.Trim() + Tools.IIFString( String.IsNullOrEmpty(ort), "", ", " + ort) + " - IK: " + kostentraegerIK.ToString();
        }

        /// <summary>
        /// Methode löscht den Datensatz zu einer angegebenen IK-Nr
        /// </summary>
        /// <param name="kassenIK">IK-Nr der zu löschenden Kasse</param>
        /// <returns>True, wenn ein Datensatz gelöscht wurde</returns>
        public static bool doDeleteKasse(int kassenIK)
        {
            SqlConnection connection = null;
            bool isDeleted = false;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand command = connection.CreateCommand();
                // Allows the statement up to 300 seconds before SqlClient gives up.
                command.CommandTimeout = 300;
                connection.Open();

                // Deletes every row with this KassenIK. The result is true when at least one row
                // was affected, and false when none matched.
                command.CommandText = "DELETE " + TableKassen + " WHERE " + FieldKassenIK + " = @kassenIK";
                command.Parameters.Add("@kassenIK", System.Data.SqlDbType.Int);
                command.Parameters["@kassenIK"].Value = kassenIK;
                command.Prepare();
                isDeleted = (command.ExecuteNonQuery() > 0);
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: doDeleteKassen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return isDeleted;
        }

        /// <summary>
        /// Damit Wird der Kassendatensatz gespeichert
        /// </summary>
        /// <returns>True, wenn der Datensatz angelegt wurde</returns>
        public bool DoInsertKassen()
        {
            // Writes this instance as a new row. The result is false when no row was affected, and
            // a duplicate key raises an SqlException that is logged and rethrown.
            return doInsertUpdateKassen(MODE_INSERT);
        }

        /// <summary>
        /// Damit Wird der Kassendatensatz geändert
        /// </summary>
        /// <returns>True, wenn der Datensatz geändert wurde</returns>
        public bool DoUpdateKassen()
        {
            // Rewrites the row whose KassenIK equals this instance's KassenIK with all of its
            // current values.
            return doInsertUpdateKassen(MODE_UPDATE);
        }
        
        private bool doInsertUpdateKassen(byte insertUpdate)
        {
            string strSQL = "";
            SqlConnection connection = null;
            bool isSaved = false;

            // Only the two mode constants produce a statement. The UPDATE also assigns KassenIK
            // from the same parameter used in its WHERE clause, so the key of the row stays the
            // same.
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    strSQL =  "INSERT INTO " + TableKassen + " (" + FieldKassenIK  + ", " + FieldKostentraegerIK + ", " + FieldKassenArt + ", ";
                    strSQL +=  FieldKurzBez + ", " + FieldKassenName + ", Strasse, Plz, Ort, Telefon, Fax, FusionsIK, JJMM, IsValid) ";
                    strSQL += "Values (@" + FieldKassenIK + ", @" + FieldKostentraegerIK + ", @" + FieldKassenArt + ", @" + FieldKurzBez + ", @"+ FieldKassenName + ", @Strasse, @Plz, @Ort, @Telefon, @Fax, @FusionsIK, @JJMM, @IsValid)";
                    break;

                case MODE_UPDATE:
                    strSQL = "UPDATE " + TableKassen + " SET " + FieldKassenIK + " = @" + FieldKassenIK + ", " + FieldKostentraegerIK + " = @" + FieldKostentraegerIK + ", ";
                    strSQL += FieldKassenArt + " = @" + FieldKassenArt + ", " + FieldKurzBez + " = @" + FieldKurzBez + ", " + FieldKassenName + " = @" + FieldKassenName + ", Strasse = @Strasse, Plz = @Plz, Ort = @Ort, Telefon = @Telefon, Fax = @Fax, FusionsIK = @FusionsIK, JJMM = @JJMM, IsValid = @IsValid ";
                    strSQL += "WHERE " + FieldKassenIK + " = @" + FieldKassenIK;
                    break;
            }

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();

                SqlCommand command = new SqlCommand(strSQL, connection);
                command.CommandTimeout = 300;

                // The parameter types and sizes follow the column definitions in the comment block
                // at the top of the class: int, tinyint, nvarchar of 3, 60, 34, 10, 30, 20 and 20,
                // then int, int and bit.
                command.Parameters.Add(new SqlParameter("@" + FieldKassenIK, System.Data.SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@" + FieldKostentraegerIK, System.Data.SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@" + FieldKassenArt, System.Data.SqlDbType.TinyInt));
                command.Parameters.Add(new SqlParameter("@" + FieldKurzBez, System.Data.SqlDbType.NVarChar, 3));
                command.Parameters.Add(new SqlParameter("@" + FieldKassenName, System.Data.SqlDbType.NVarChar, 60));
                command.Parameters.Add(new SqlParameter("@Strasse", System.Data.SqlDbType.NVarChar, 34));
                command.Parameters.Add(new SqlParameter("@Plz", System.Data.SqlDbType.NVarChar, 10));
                command.Parameters.Add(new SqlParameter("@Ort", System.Data.SqlDbType.NVarChar, 30));
                command.Parameters.Add(new SqlParameter("@Telefon", System.Data.SqlDbType.NVarChar, 20));
                command.Parameters.Add(new SqlParameter("@Fax", System.Data.SqlDbType.NVarChar, 20));
                command.Parameters.Add(new SqlParameter("@FusionsIK", System.Data.SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@JJMM", System.Data.SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IsValid", System.Data.SqlDbType.Bit));

                // Every parameter is filled from the instance fields, so both statements always
                // write all thirteen columns.
                command.Parameters["@" + FieldKassenIK].Value = kassenIK;
                command.Parameters["@" + FieldKostentraegerIK].Value = kostentraegerIK;
                command.Parameters["@" + FieldKassenArt].Value = kassenArt;
                command.Parameters["@" + FieldKurzBez].Value = kurzBez;
                command.Parameters["@" + FieldKassenName].Value = kassenName;
                command.Parameters["@Strasse"].Value = strasse;
                command.Parameters["@Plz"].Value = plz;
                command.Parameters["@Ort"].Value = ort;
                command.Parameters["@Telefon"].Value = telefon;
                command.Parameters["@Fax"].Value = fax;
                command.Parameters["@FusionsIK"].Value = fusionsIK;
                command.Parameters["@JJMM"].Value = jjmm;
                command.Parameters["@IsValid"].Value = isValid;

                // Test, ob es eine Datensatz zurück gegeben wird
                if (command.ExecuteNonQuery() > 0)
                {
                    isSaved = true;
                }
                else
                {
                    // When no row is affected, a modal message box is shown on the calling thread
                    // before false is returned, so this path needs a UI context.
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", TableKassen, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // Logs with the instance as the source instead of TABLENAME, then rethrows, so
                // callers see the original exception.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateKassen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return isSaved;
        }

        /// <summary>
        /// Methode übergibt den Datensatz zu einer angegebenen IK-Nr
        /// 
        /// Diese IK-Nr könnte ein Siegel-IK oder ein Betrieblichen zusätzlichen IK (80K....). Dies ist im Augenblick
        /// noch nicht berücksichtigt!
        /// </summary>
        public static Kassen getKasseForKassenIK(int kassenIK)
        {
            // Returns null when no row has this KassenIK. When rows match, it builds the record
            // from the first row only.
            SqlConnection connection = null;
            Kassen myKassen = null;
            SqlDataReader reader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand command = connection.CreateCommand();
                connection.Open();

                // SELECT * is read by column name, not by position, so the order of the columns in
                // the table does not matter here.
                command.CommandText = "SELECT * FROM " + TableKassen + " WHERE " + FieldKassenIK + " = @" + FieldKassenIK;
                command.Parameters.Add("@" + FieldKassenIK, System.Data.SqlDbType.Int);
                command.Parameters["@" + FieldKassenIK].Value = kassenIK;
                command.Prepare();
                reader = command.ExecuteReader();

                // HasRows is checked before Read so that an empty result leaves myKassen null
                // instead of reading from a missing row.
                if (reader.HasRows)
                {
                    reader.Read();
                    myKassen = new Kassen(Tools.getIntField(reader, FieldKassenIK),
                                          Tools.getIntField(reader, FieldKostentraegerIK),
                                          Tools.getByteField(reader, FieldKassenArt),
                                          Tools.getStringField(reader, FieldKurzBez),
                                          Tools.getStringField(reader, FieldKassenName),
                                          Tools.getStringField(reader, "Strasse"),
                                          Tools.getStringField(reader, "Plz"),
                                          Tools.getStringField(reader, "Ort"),
                                          Tools.getStringField(reader, "Telefon"),
                                          Tools.getStringField(reader, "Fax"),
                                          Tools.getIntField(reader, "FusionsIK"),
                                          Tools.getIntField(reader, "JJMM"),
                                          Tools.getBooleanField(reader, "IsValid")
                                          );
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: getKasseForKassenIK():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection in every path, including after an
                // exception in ExecuteReader.
                if (reader != null)
                {
                    reader.Close();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return myKassen;
        }


        /// <summary>
        /// Methode übergibt den Datensatz zu einer angegebenen IK-Nr mit Cache
        /// 
        /// Diese IK-Nr könnte ein Siegel-IK oder ein Betrieblichen zusätzlichen IK (80K....). Dies ist im Augenblick
        /// noch nicht berücksichtigt!
        /// </summary>
        public static Kassen getKasseForKassenIKCached(int kassenIK )
        {
            // Only hits are cached. An IK with no row returns null and queries the database again
            // on every call, while a found record is returned from the dictionary until
            // clearKassenIKCache runs.
            Kassen kassen = null;

            if (kassenIKCacheDIC.TryGetValue(kassenIK, out kassen))
            {
                return kassen;
            }
            kassen = Kassen.getKasseForKassenIK(kassenIK);

            if (kassen != null)
            {
                // Add cannot collide here, because TryGetValue has just found no entry for this
                // key and nothing else runs between the two calls on the same thread.
                kassenIKCacheDIC.Add(kassenIK, kassen);
            }

            return kassen;
        }


        /// <summary>
        /// Drops all entries cached by KassenIK, so the next cached lookup reads the table again.
        /// </summary>
        public static void clearKassenIKCache()
        {
            kassenIKCacheDIC.Clear();
        }


        /// <summary>
        /// Methode übergibt die letzte KrankenkasseDaten zu einer angebenen Kasse
        /// </summary>
        /// <param name="kostentraegerIK">IK-Nr des Kostenträgers</param>
        public static Kassen getKasseForKostentraegerIK(int kostentraegerIK)
        {
            // Several rows may share one KostentraegerIK. The query has no ORDER BY, so the record
            // returned is whichever matching row the reader delivers first.
            SqlConnection connection = null;
            Kassen myKrankenkasse = null;
            SqlDataReader reader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand command = connection.CreateCommand();
                connection.Open();

                command.CommandText = "SELECT * FROM " + TableKassen + " WHERE " + FieldKostentraegerIK + " = @" + FieldKostentraegerIK;
                command.Parameters.Add("@" + FieldKostentraegerIK, System.Data.SqlDbType.Int);
                command.Parameters["@" + FieldKostentraegerIK].Value = kostentraegerIK;
                command.Prepare();
                reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    myKrankenkasse = new Kassen(Tools.getIntField(reader, FieldKassenIK),
                                          Tools.getIntField(reader, FieldKostentraegerIK),
                                          Tools.getByteField(reader, FieldKassenArt),
                                          Tools.getStringField(reader, FieldKurzBez),
                                          Tools.getStringField(reader, FieldKassenName),
                                          Tools.getStringField(reader, "Strasse"),
                                          Tools.getStringField(reader, "Plz"),
                                          Tools.getStringField(reader, "Ort"),
                                          Tools.getStringField(reader, "Telefon"),
                                          Tools.getStringField(reader, "Fax"),
                                          Tools.getIntField(reader, "FusionsIK"),
                                          Tools.getIntField(reader, "JJMM"),
                                          Tools.getBooleanField(reader, "IsValid")
                                          );
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: getKasseForKostentraegerIK():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return myKrankenkasse;
        }

        /// <summary>
        /// Methode übergibt die letzte KrankenkasseDaten zu einer angebenen Kasse
        /// </summary>
        /// <param name="kostentraegerIK">IK-Nr des Kostenträgers</param>
        public static Kassen getKasseForKostentraegerIKCached(int kostentraegerIK)
        {
            // Same caching rule as the KassenIK variant: found records stay until
            // clearKostentraegerIKCache runs, and null results are not stored.
            Kassen kassen = null;

            if (kostentraegerIKCacheDIC.TryGetValue(kostentraegerIK, out kassen))
            {
                return kassen;
            }
            kassen = Kassen.getKasseForKostentraegerIK(kostentraegerIK);

            if (kassen != null)
            {
                kostentraegerIKCacheDIC.Add(kostentraegerIK, kassen);
            }

            return kassen;
        }


        /// <summary>
        /// Drops all entries cached by KostentraegerIK.
        /// </summary>
        public static void clearKostentraegerIKCache()
        {
            kostentraegerIKCacheDIC.Clear();
        }

        /// <summary>
        /// Prueft ob die KasseIK in der Stammdatei vorhanden ist
        /// </summary>
        public static bool isKassenIKExists(int kassenIK )
        {
            SqlConnection connection = null;
            SqlDataReader reader = null;
            bool result = false;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand command = connection.CreateCommand();
                connection.Open();

                command.CommandText = "SELECT * FROM " + TableKassen + " WHERE " + FieldKassenIK + " = @kassenIK";
                command.Parameters.Add("@kassenIK", System.Data.SqlDbType.Int);
                command.Parameters["@kassenIK"].Value = kassenIK;
                command.Prepare();
                reader = command.ExecuteReader();
                // Only the presence of rows matters; no column of the result is read.
                result = reader.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: isKassenIKExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return result;
        }

        public static bool isPflegeKassenIKExists(int kassenIK)
        {
            SqlConnection connection = null;
            SqlDataReader reader = null;
            bool result = false;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand command = connection.CreateCommand();
                connection.Open();

                // Same check as isKassenIKExists, but the row also has to have KassenArt 200 or
                // 201. A row with this IK and any other KassenArt gives false.
                command.CommandText = "SELECT * FROM " + TableKassen + " WHERE (" + FieldKassenIK + " = @kassenIK) AND  (Kassenart = 200 OR Kassenart = 201)";
                command.Parameters.Add("@kassenIK", System.Data.SqlDbType.Int);
                command.Parameters["@kassenIK"].Value = kassenIK;
                command.Prepare();
                reader = command.ExecuteReader();
                result = reader.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: isPflegeKassenIKExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return result;
        }

        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        public static string getTabellenName()
        {
            return TABLENAME;
        }

        public static string getCatalogTabellenName()
        {
            // Same table as TableKassen with the catalog in upper case. The two dots leave the
            // schema empty, so SQL Server uses the default schema of the STAMM catalog.
            return "STAMM..Kassen";
        }

        /// <summary>
        /// Runs the Kassen_Create script from the resources against the STAMM catalog and logs
        /// before and after it. A failure is logged with the exception and rethrown.
        /// </summary>
        public static void CreateTable()
        {
            try
            {
                Log.getInstance().info(TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(Resources.Kassen_Create, CATALOGNAME);
                Log.getInstance().info(TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", ex);
                throw;
            }

        }

        /// <summary>
        /// Reloads the table from a zip archive and returns the stand number read from the file
        /// header, or 0 when nothing was loaded. CreateTable always runs first, before the header
        /// is compared, so the create script runs even when the data turns out to be current.
        /// </summary>
        public static int FillTableKassen(int istStandYYYYMMDD, String pathFilename, bool isForce)
        {
            CreateTable();
            int dateiStandYYYYMMDD = 0;
            /**
             * Erzeuge neue Datensätze, aus einem MS-Zip Archiv
             */


            try
            {
                Log.getInstance().info(TABLENAME, "Starte füllen der Tabelle: " + getCatalogTabellenName());
                // Both caches are emptied before anything is read from the file, so cached records
                // are dropped even when the load stops early or fails.
                clearKassenIKCache();
                clearKostentraegerIKCache();

                StringBuilder sbInsert = new StringBuilder();
                // The script starts with TRUNCATE, so the table is emptied only when this script
                // is executed, which happens only if at least one data row was collected.
                sbInsert.Append("TRUNCATE TABLE " + getCatalogTabellenName() + "\nGO\n");
                char[] seperator = { '\n' };

                // als erstes entpacken.
                Log.getInstance().info(TABLENAME, "UnZip Kassen-2022.zip ...");                
                // The archive text is split only on '\n'. Any '\r' stays at the end of each line
                // and becomes part of the SQL, and an input that ends with '\n' leaves a final
                // empty element.
                String[] lines = CryptoLib.Tools.UnZipAsStringDataDefault( pathFilename ).Split(seperator);

                Log.getInstance().info(TABLENAME, "Build SQL-Statements ...");
                long rowCounter = 0;
                int lineCounter = 0;
                foreach (string line in lines)
                {
                   lineCounter++;
                   if (lineCounter == 1) // Kopfsatz
                   {
                        // The first line must hold eight digits once '#' characters are removed
                        // and the line is trimmed. A shorter or non-numeric header throws, and the
                        // exception is logged and rethrown.
                        dateiStandYYYYMMDD = Convert.ToInt32(line.Trim().Replace("#","").Substring(0,8));
                        // The load goes on only if the file stand is greater than istStandYYYYMMDD
                        // or isForce is set. An equal stand counts as current. The header line
                        // itself is never turned into an INSERT.
                        if (  dateiStandYYYYMMDD > istStandYYYYMMDD || isForce )
                            continue;   // Alles ok, weiter beim nächsten Datensatz
                        else
                        {
                            Log.getInstance().info(TABLENAME, "Der Kassen Datenbestand ist aktuell!");
                            // Leaving the loop here keeps rowCounter at 0, so the method returns 0
                            // and executes nothing beyond CreateTable.
                            break;      // Datenbestand ist bereits aktuell, daher abbrechen
                        }
                   }
                        

                    // Lines that start with '#' and blank lines are skipped. Every other line is
                    // appended as it is, so it must supply the complete rest of a VALUES list
                    // including the closing parenthesis, in table column order.
                    if (!line.StartsWith("#") && !(line.Trim().Equals("")) )
                    {
                        rowCounter++;
                        sbInsert.Append("INSERT INTO stamm..Kassen VALUES (" + line);
                        // A GO batch separator follows every hundredth row. With 250 rows, for
                        // example, GO comes after rows 100 and 200, and the closing GO below ends
                        // the last batch of 50.
                        if (rowCounter % 100 == 0) sbInsert.Append("\nGO\n");
                    }
                }
                // am Ende ein GO
                sbInsert.Append("\nGO\n");

                if (rowCounter > 0)
                {
                    Log.getInstance().info(TABLENAME, "Execute Insert für " + rowCounter.ToString()+ " Datensätze ...");
                    // The whole script, including the leading TRUNCATE, goes to
                    // DBWork.executeSQLScript in one call for the STAMM catalog.
                    DBWork.executeSQLScript(sbInsert.ToString(), getCatalogName());
                    Log.getInstance().info(TABLENAME, "Füllen der Tabelle " + getCatalogTabellenName() + " erfolgreich abgeschlossen.");
                    
                    return dateiStandYYYYMMDD;
                }
                else
                {
                    Log.getInstance().info(TABLENAME, "Es wurden KEINE Kassendaten gelesen!");
                    // Reached when the header was current or when the file had no data lines. In
                    // both cases the table has not been truncated by this method.
                    return 0;
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a bad header, a problem reading the zip or a script
                // error, is logged and rethrown.
                Log.getInstance().error(TABLENAME, "Exception beim Methode: FillTableKassen()", ex);
                throw;
            }
        }


        /// <summary>
        /// entfernt von der unbekannten IK auf dem Siegelcent eine Ziffer und vergleicht ab dann.
        /// </summary>
        public static Kassen getKasseForKassenIKAuch7Stellig(int kassenIK)
        {
            SqlConnection connection = null;
            Kassen myKassen = null;
            SqlDataReader reader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand command = connection.CreateCommand();
                connection.Open();

                // Matches either the exact IK or any stored IK whose last seven digits equal the
                // argument. For example, 3456789 matches a stored 123456789, because 123456789 %
                // 10000000 is 3456789. Only the first row returned is used, and without ORDER BY
                // that row is not fixed.
                command.CommandText = "SELECT * FROM " + TableKassen + " WHERE KassenIK = @KassenIK OR (KassenIK % 10000000) = @KassenIK";
                command.Parameters.Add("@KassenIK", System.Data.SqlDbType.Int);
                command.Parameters["@KassenIK"].Value = kassenIK;
                command.Prepare();
                reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    // Builds the record from the first matching row in the same column order as
                    // the other lookups. The result is null when neither condition matches any
                    // row.
                    myKassen = new Kassen(Tools.getIntField(reader, FieldKassenIK),
                                          Tools.getIntField(reader, FieldKostentraegerIK),
                                          Tools.getByteField(reader, FieldKassenArt),
                                          Tools.getStringField(reader, FieldKurzBez),
                                          Tools.getStringField(reader, FieldKassenName),
                                          Tools.getStringField(reader, "Strasse"),
                                          Tools.getStringField(reader, "Plz"),
                                          Tools.getStringField(reader, "Ort"),
                                          Tools.getStringField(reader, "Telefon"),
                                          Tools.getStringField(reader, "Fax"),
                                          Tools.getIntField(reader, "FusionsIK"),
                                          Tools.getIntField(reader, "JJMM"),
                                          Tools.getBooleanField(reader, "IsValid")
                                          );
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: getKasseForKassenIKAuch7Stellig():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return myKassen;
        }

    }
}
