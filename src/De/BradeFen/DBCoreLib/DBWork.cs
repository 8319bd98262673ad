using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using De.BradeFen.DBCoreLib.Exceptions;


namespace De.BradeFen.DBCoreLib
{
    /// <summary>
    /// Zentrale Stelle für den Zugriff auf die MS-SQL-Server Datenbanken (Kataloge) der aktuellen DB-Instanz.
    /// Jede getConnectionForCatalogXXX() Methode liefert eine neue, noch NICHT geöffnete SqlConnection;
    /// öffnen, schließen und freigeben ist Sache des Aufrufers.
    /// Server und Instanz werden beim Anmelden per MultiInstance umgeschaltet (siehe Benutzer).
    /// </summary>
    public static class DBWork
    {
        /// <summary>
        /// Name der Standard DB-Instanz (siehe MultiInstance.getAlle())
        /// </summary>
        private const string STANDARD_DB_INSTANCE_NAME = "APOCDNEXTGEN";

        /// <summary>
        /// Liegt diese Datei im Programmverzeichnis, meldet sich der Client mit dem darin stehenden SQL-Server Login an
        /// statt mit der Windows-Anmeldung (Integrated Security). Einem solchen Login fehlen in der Regel die Rechte
        /// zum Löschen von Datenbanken, deshalb bleiben leere APO/IMG-Schemata dann stehen (siehe Abrechnungsjahr).
        /// Aufbau (Klartext): 1. Zeile Login-Name, 2. Zeile Passwort.
        /// </summary>
        private const string CREDENTIAL_DATEI = "Credentials.dat";

        /// <summary>
        /// Zeit in Sekunden für einen Block eines SQL-Scriptes (wie Importe.doExecuteSQLScript)
        /// </summary>
        private const int SCRIPT_TIMEOUT_IN_SEC = 5 * 60;

        // Standard: die lokale Instanz auf diesem Rechner
        private static string dbServerName = Environment.MachineName;
        private static string dbInstanceName = STANDARD_DB_INSTANCE_NAME;
        private static string dbInstanceDescription = "";


        #region Server / Instanz

        public static string getDBServerName()
        {
            return dbServerName;
        }

        public static void setDBServerName(string serverName)
        {
            dbServerName = serverName;
        }

        public static string getDBInstanceName()
        {
            return dbInstanceName;
        }

        public static void setDBInstanceName(string instanceName)
        {
            dbInstanceName = instanceName;
        }

        /// <summary>
        /// Beschreibung der gewählten MultiInstance, nur zur Information
        /// </summary>
        public static void setDBInstanceDescription(string beschreibung)
        {
            dbInstanceDescription = beschreibung;
        }

        public static bool IsCredentialDateiExisting()
        {
            return File.Exists(getCredentialDateiPfad());
        }

        private static string getCredentialDateiPfad()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CREDENTIAL_DATEI);
        }

        #endregion


        #region Connections

        /// <summary>
        /// Liefert eine neue (nicht geöffnete) Connection auf den Katalog der aktuellen Instanz: Server\Instanz
        /// </summary>
        public static SqlConnection getConnectionForCatalog(string catalogName)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.DataSource = dbServerName + "\\" + dbInstanceName;
            csb.InitialCatalog = catalogName;

            if (IsCredentialDateiExisting())
            {
                string[] zeilen = File.ReadAllLines(getCredentialDateiPfad());
                csb.UserID = zeilen[0].Trim();
                csb.Password = zeilen.Length > 1 ? zeilen[1].Trim() : "";
            }
            else
            {
                csb.IntegratedSecurity = true;
            }
            return new SqlConnection(csb.ConnectionString);
        }

        public static SqlConnection getConnectionForCatalogSTAMM() { return getConnectionForCatalog("STAMM"); }
        public static SqlConnection getConnectionForCatalogMISC() { return getConnectionForCatalog("MISC"); }
        public static SqlConnection getConnectionForCatalogKUMUL() { return getConnectionForCatalog("KUMUL"); }
        public static SqlConnection getConnectionForCatalogTMPDB() { return getConnectionForCatalog("TMPDB"); }
        public static SqlConnection getConnectionForCatalogBENCH() { return getConnectionForCatalog("BENCH"); }
        public static SqlConnection getConnectionForCatalogPFLHIMI() { return getConnectionForCatalog("PFLHIMI"); }
        public static SqlConnection getConnectionForCatalogARZNEI() { return getConnectionForCatalog("ARZNEI"); }
        public static SqlConnection getConnectionForCatalogEREZEPT() { return getConnectionForCatalog("EREZEPT"); }
        public static SqlConnection getConnectionForCatalogAPOABGLEICH() { return getConnectionForCatalog("APOABGLEICH"); }
        public static SqlConnection getConnectionForCatalogFAKTURA() { return getConnectionForCatalog("FAKTURA"); }
        public static SqlConnection getConnectionForCatalogBELEGERFASSUNG() { return getConnectionForCatalog("BELEGERFASSUNG"); }
        public static SqlConnection getConnectionForCatalogMASTER() { return getConnectionForCatalog("master"); }

        /// <summary>
        /// Rezeptdaten des Abrechnungsjahres: APOjjjj
        /// </summary>
        public static SqlConnection getConnectionForCatalogAPO(int jjjj) { return getConnectionForCatalog("APO" + jjjj); }

        /// <summary>
        /// Images des Abrechnungsjahres: IMGjjjj
        /// </summary>
        public static SqlConnection getConnectionForCatalogIMG(int jjjj) { return getConnectionForCatalog("IMG" + jjjj); }

        #endregion


        #region SQL ausführen

        /// <summary>
        /// Führt ein SQL-Script im Katalog aus (eigene Connection).
        /// </summary>
        public static void executeSQLScript(string sqlScript, string catalogName)
        {
            SqlConnection conn = null;
            try
            {
                conn = getConnectionForCatalog(catalogName);
                conn.Open();
            }
            catch (Exception ex)
            {
                if (conn != null) conn.Dispose();
                throw new MSSQLException("Exception beim Verbinden zur Datenbank: " + catalogName + "\n\n" + ex.ToString());
            }

            try
            {
                executeSQLScript(sqlScript, conn);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Führt ein SQL-Script über die (geöffnete) Connection aus. Das Script wird an den Zeilen, die nur aus GO
        /// bestehen, in Blöcke zerlegt; jeder Block ist ein Kommando. Die Connection bleibt offen.
        /// </summary>
        public static void executeSQLScript(string sqlScript, SqlConnection conn)
        {
            int blockNr = 0;
            string statement = "";
            try
            {
                StringBuilder sbSQLBlock = new StringBuilder();
                foreach (string zeile in sqlScript.Split('\n'))
                {
                    if (zeile.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        statement = sbSQLBlock.ToString();
                        sbSQLBlock = new StringBuilder();
                        blockNr++;
                        executeSQLBlock(conn, statement);
                    }
                    else
                    {
                        sbSQLBlock.AppendLine(zeile.TrimEnd('\r'));
                    }
                }
                // Rest nach dem letzten GO
                statement = sbSQLBlock.ToString();
                blockNr++;
                executeSQLBlock(conn, statement);
            }
            catch (Exception ex)
            {
                throw new ExecSQLScriptException("Exception beim Ausführen des SQL-Scriptes\nSQL-Block Nr: " + blockNr.ToString() + ".  Statement:\n"
                                                 + statement + "\n\nEXCEPTION-TRACE:\n" + ex.ToString());
            }
        }

        private static void executeSQLBlock(SqlConnection conn, string sqlBlock)
        {
            if (sqlBlock.Trim().Length == 0)
            {
                return;
            }
            executeSQLStm(conn, sqlBlock);
        }

        /// <summary>
        /// Führt ein einzelnes Statement (ohne GO) über die geöffnete Connection aus.
        /// </summary>
        public static void executeSQLStm(SqlConnection conn, string sqlStm)
        {
            using (SqlCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = SCRIPT_TIMEOUT_IN_SEC;
                cmd.CommandText = sqlStm;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Führt eine Abfrage mit (Name, Wert)-Parametern im Katalog aus und liefert den ersten Wert.
        /// </summary>
        private static object executeScalar(string catalogName, string sql, params string[] nameWertPaare)
        {
            using (SqlConnection conn = getConnectionForCatalog(catalogName))
            using (SqlCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = sql;
                for (int i = 0; i < nameWertPaare.Length; i += 2)
                {
                    cmd.Parameters.AddWithValue(nameWertPaare[i], nameWertPaare[i + 1]);
                }
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Namen von Katalogen / Objekten können keine Parameter sein: in [ ] setzen, ] verdoppeln.
        /// </summary>
        private static string quoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        #endregion


        #region Kataloge, Tabellen, Views

        public static bool isDatabaseCatalogExisting(string catalogName)
        {
            return Convert.ToInt32(executeScalar("master",
                "SELECT COUNT(*) FROM sys.databases WHERE name = @name", "@name", catalogName)) > 0;
        }

        /// <summary>
        /// true auch für Views, da INFORMATION_SCHEMA.TABLES beide führt (Kumulierung prüft so ihre Views).
        /// </summary>
        public static bool isTableExistingInCatalog(string tableName, string catalogName)
        {
            return Convert.ToInt32(executeScalar(catalogName,
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @table", "@table", tableName)) > 0;
        }

        public static bool isViewExistingInCatalog(string viewName, string catalogName)
        {
            return Convert.ToInt32(executeScalar(catalogName,
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = @view", "@view", viewName)) > 0;
        }

        public static bool isColumnInTableExistingForCatalog(string columnName, string tableName, string catalogName)
        {
            return Convert.ToInt32(executeScalar(catalogName,
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table AND COLUMN_NAME = @column",
                "@table", tableName, "@column", columnName)) > 0;
        }

        /// <summary>
        /// Legt den Katalog an und führt danach das ALTER-Statement der Datenbanksortierung aus
        /// (GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung, Script mit GO, ggf. leer).
        /// </summary>
        public static void CreateDatabase(string catalogName, string alterStatement)
        {
            using (SqlConnection conn = getConnectionForCatalogMASTER())
            {
                conn.Open();
                executeSQLStm(conn, "CREATE DATABASE " + quoteName(catalogName));
                executeSQLScript(alterStatement ?? "", conn);
            }
        }

        /// <summary>
        /// Löscht den Katalog. Die Connection-Pools werden vorher geleert, damit keine eigene (gepoolte)
        /// Verbindung auf den Katalog das Löschen verhindert.
        /// </summary>
        public static void DropDatabaseCatalog(string catalogName)
        {
            SqlConnection.ClearAllPools();
            using (SqlConnection conn = getConnectionForCatalogMASTER())
            {
                conn.Open();
                executeSQLStm(conn, "DROP DATABASE " + quoteName(catalogName));
            }
        }

        /// <summary>
        /// Löscht die View, falls vorhanden.
        /// </summary>
        public static void DropView(string catalogName, string viewName)
        {
            executeScalar(catalogName,
                "IF OBJECT_ID(QUOTENAME(@view), 'V') IS NOT NULL DROP VIEW " + quoteName(viewName), "@view", viewName);
        }

        /// <summary>
        /// Löscht die Tabelle, falls vorhanden.
        /// </summary>
        public static void doDropTable(string catalogName, string tableName)
        {
            executeScalar(catalogName,
                "IF OBJECT_ID(QUOTENAME(@table), 'U') IS NOT NULL DROP TABLE " + quoteName(tableName), "@table", tableName);
        }

        /// <summary>
        /// Namen aller Kataloge, die auf das LIKE-Muster passen, sortiert
        /// </summary>
        private static List<string> getAllDatabasesLike(string muster, bool isAbsteigend)
        {
            List<string> lst = new List<string>();
            using (SqlConnection conn = getConnectionForCatalogMASTER())
            using (SqlCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = "SELECT name FROM sys.databases WHERE name LIKE @muster ORDER BY name" + (isAbsteigend ? " DESC" : "");
                cmd.Parameters.AddWithValue("@muster", muster);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        lst.Add(reader.GetString(0));
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Alle Jahres-Kataloge der Rezeptdaten: APO2008, APO2009, ...
        /// </summary>
        public static List<string> getAllDatabasesAPO2XXX()
        {
            return getAllDatabasesLike("APO2[0-9][0-9][0-9]", false);
        }

        /// <summary>
        /// Alle Jahres-Kataloge der E-Rezepte, das neueste Jahr zuerst (die Views nehmen nur die ersten 3 Jahre)
        /// </summary>
        public static List<string> getAllDatabasesEREZEPTYYYY()
        {
            return getAllDatabasesLike("EREZEPT[0-9][0-9][0-9][0-9]", true);
        }

        /// <summary>
        /// Alle Archiv-Kataloge (apoarchiv AkteData): ARC0001, ...
        /// </summary>
        public static string[] getAllDatabasesARCXXXX()
        {
            return getAllDatabasesLike("ARC[0-9][0-9][0-9][0-9]", false).ToArray();
        }

        /// <summary>
        /// Größe der Datendateien (ohne Log) des Kataloges in MB; diese zählt für die Grenze der Express-Edition.
        /// </summary>
        public static decimal SizeOfCatalogInMB(string catalogName)
        {
            return Convert.ToDecimal(executeScalar(catalogName,
                "SELECT CAST(SUM(CAST(size AS bigint)) * 8 / 1024.0 AS decimal(18,2)) FROM sys.database_files WHERE type = 0"));
        }

        #endregion


        #region Sonstiges

        /// <summary>
        /// Aktuelle Zeit des Datenbank-Servers, damit alle Clients mit derselben Uhr arbeiten.
        /// </summary>
        public static DateTime getDateTimeNow()
        {
            return Convert.ToDateTime(executeScalar("master", "SELECT GETDATE()"));
        }

        public static string CreateGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// true bei Verletzung eines PRIMARY KEY / UNIQUE Constraints (2627) oder eindeutigen Index (2601).
        /// </summary>
        public static bool isDoppelterSchluesselException(SqlException sqlException)
        {
            return sqlException.Number == 2627 || sqlException.Number == 2601;
        }

        #endregion
    }
}
