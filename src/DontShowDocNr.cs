/*
 * Records which document numbers a given user no longer wants to see, as pairs of user number and
 * document number. The pairs are stored in table DontShowDocNr of catalog STAMM and mirrored in a
 * static list shared by all callers. IsDontShow fills the list from the database when it is empty
 * or when forced, then searches it in memory. saveToDB adds the instance to the list, makes sure
 * the table exists, and inserts the pair inside a transaction if it is missing. Reset empties the
 * whole list and deletes one user's rows.
 */
using System.Collections.Generic;
using System;
using System.Data;
using de.bradefen.commonlib.Properties;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects {

    /// <summary>
    /// Speichert die Formularnummern die nicht mehr angezeigt werden sollen.
    /// </summary>
    public class DontShowDocNr {

        /// <summary>
        /// Enthält die Nummern der nicht mehr anzuzeigetenden Formularnummern.
        /// </summary>
        private static List<DontShowDocNr> dontShowDocNrList=new List<DontShowDocNr>();
        /// <summary>
        /// The pair that identifies an entry; IsDontShow compares both fields.
        /// </summary>
        private int benutzerNr;
        private int docNr;

        public const string TABLENAME = "DontShowDocNr";
        public const string CATALOGNAME = "STAMM";
        public static string getCatalogName() { return CATALOGNAME; }
        public static string getTabellenName() { return TABLENAME; }
        /// <summary>
        /// Joins catalog and table with a double dot, giving STAMM..DontShowDocNr, which
        /// CreateTable uses in its log messages.
        /// </summary>
        public static string getCatalogTabellenName() { return CATALOGNAME + ".." + TABLENAME; }


        /// <summary>
        /// Dieser Konstruktor ist dafür da das Objekt manuell zu erzeugen, d.h. die Felder müssen manuell gesetzt werden und
        /// im Anschluss aufruf von saveToDB()
        /// </summary>
        public DontShowDocNr(int benutzerNr, int docNr) {
            this.benutzerNr = benutzerNr;
            this.docNr = docNr;
        }

        /// <summary>
        /// Prüft, ob die Nummer für den Benutzer nicht mehr angezeigt werden soll.
        /// </summary>
        public static bool IsDontShow(int benutzerNr,int docNr) {
            // Uses the cached list and loads it only when it is empty.
            return IsDontShow(benutzerNr,docNr, false);
        }
        /// <summary>
        /// Prüft, ob die Nummer für den Benutzer nicht mehr angezeigt werden soll.
        /// Mit force wird die Liste vorher neu geladen.
        /// </summary>
        public static bool IsDontShow(int benutzerNr,int docNr, bool force) {
            // loadListe appends database rows to whatever the list already holds. While the table
            // has no rows the list stays empty, so every call reloads from the database.
            if(dontShowDocNrList.Count < 1 | force) {
                loadListe();
            }

            foreach(DontShowDocNr dsdn in dontShowDocNrList) {
                if(dsdn.benutzerNr == benutzerNr && dsdn.docNr == docNr) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Dieser Methode speichert die Instanz der Klasse in die DB.
        /// </summary>
        public void saveToDB() {

            // The instance joins the in-memory list before anything is written, so IsDontShow
            // reports it at once, even if the database write below throws.
            dontShowDocNrList.Add(this);

            // Runs on every save: it creates catalog STAMM if it is missing and then executes the
            // creation script from the resources.
            DontShowDocNr.CreateTable();
            //das Datenbankobjekt
            SqlConnection dbConn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbConn.CreateCommand();

                dbConn.Open();

                // The count and the insert share one transaction. A command on a connection with a
                // pending local transaction must have that transaction assigned, or SqlClient
                // refuses to execute it.
                SqlTransaction trans = dbConn.BeginTransaction();
                cmd.Transaction = trans;
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM DontShowDocNr WHERE BenutzerNr = @BenutzerNr AND DocNr = @DocNr";
                cmd.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@DocNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@BenutzerNr"].Value = benutzerNr;
                cmd.Parameters["@DocNr"].Value = docNr;

                cmd.Prepare();

                reader = cmd.ExecuteReader();
               
                int ordAnzahl = reader.GetOrdinal("Anzahl");
                // COUNT(*) always returns exactly one row, so Read is called once without checking
                // its result.
                reader.Read();
                int anzahl = reader.GetInt32(ordAnzahl);
                // The reader must be closed before the same connection runs the insert, because
                // without multiple active result sets a connection allows only one open reader.
                reader.Close();
                

                // Inserting only when the count is zero keeps at most one row per user and
                // document. The INSERT without a column list relies on the table having these two
                // columns in this order.
                if(anzahl == 0) {
                    cmd.CommandText = @"INSERT INTO DontShowDocNr VALUES(@BenutzerNr,@DocNr)";
                    // The parameter collection is rebuilt for the insert text, with the same
                    // values as for the count.
                    cmd.Parameters.Clear();

                    cmd.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                    cmd.Parameters.Add("@DocNr", System.Data.SqlDbType.Int);
                    cmd.Parameters["@BenutzerNr"].Value = benutzerNr;
                    cmd.Parameters["@DocNr"].Value = docNr;

                    cmd.Prepare();
                   
                    cmd.ExecuteNonQuery();
                }

                trans.Commit();
                
            } catch(Exception e) {
                Log.getInstance().error(this,"Exception bei Methode: saveInDB():\n\n"+e.ToString());
                throw;
            } finally {
                if(reader != null) {
                    reader.Close();
                    reader.Dispose();
                }
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose(); dbConn = null;
                }
            }

        }

        /// <summary>
        /// Diese Methode läd die Liste der aktuellen löschbaren Nummern in die Liste dontShowDocNrList
        /// </summary>
        private static void loadListe() {
            DataSet dsDontShow = new DataSet();
            SqlConnection dbConn = null;

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();

                // The connection is passed closed, so Fill opens it for the query and closes it
                // again.
                SqlDataAdapter daDontShow = new SqlDataAdapter("SELECT * FROM DontShowDocNr",dbConn);
                daDontShow.Fill(dsDontShow,DontShowDocNr.TABLENAME);

                foreach(DataRow dataRow in dsDontShow.Tables[DontShowDocNr.TABLENAME].Rows) {
                    // The direct casts need non-null int columns; a NULL would throw
                    // InvalidCastException.
                    int benutzerNr = (int)dataRow["BenutzerNr"];
                    int docNr = (int)dataRow["DocNr"];

                    DontShowDocNr dont = new DontShowDocNr(benutzerNr, docNr);
                    DontShowDocNr.dontShowDocNrList.Add(dont);
                }

            } catch(Exception) {
                throw;
            } finally {
                dsDontShow.Dispose();
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose(); dbConn = null;
                }
            }
        }

        /// <summary>
        /// Prüft ob die Tabelle in der DB existiert und legt sie ggf. an.
        /// </summary>
        private static void CreateTable() {

            try {

                if(!DBWork.isDatabaseCatalogExisting(DontShowDocNr.CATALOGNAME)) {
                    DBWork.CreateDatabase(DontShowDocNr.CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
                }

                Log.getInstance().info(DontShowDocNr.TABLENAME, "Erzeuge neue Tabelle " + DontShowDocNr.getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(Resources.DontShowDocNr_Create, DontShowDocNr.CATALOGNAME);
                Log.getInstance().info(DontShowDocNr.TABLENAME, DontShowDocNr.getCatalogTabellenName() + " erfolgreich erzeugt!");

            } catch(Exception e) {

                Log.getInstance().error(DontShowDocNr.TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + DontShowDocNr.getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }

        /// <summary>
        /// Löscht alle Dokumente die der Benutzer nicht mehr angezeigt haben will.
        /// </summary>
        /// <param name="benutzer">Der Benutzer</param> 
        public static void Reset(Benutzer benutzer) {

            // Clears the cache for all users, not only this one, so the next IsDontShow reloads
            // everything from the database.
            dontShowDocNrList.Clear();

            //das Datenbankobjekt
            SqlConnection dbConn = null;
            SqlCommand cmd = null;        

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbConn.CreateCommand();

                dbConn.Open();

                // Only this user's rows are deleted, while the cache of every user was cleared
                // above.
                cmd.CommandText = "DELETE FROM stamm..DontShowDocNr WHERE BenutzerNr = @benutzerNr";
                cmd.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@benutzerNr"].Value = benutzer.BenutzerNr;

                cmd.Prepare();

                cmd.ExecuteNonQuery();                

            } catch(Exception) {
                throw;
            } finally {
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose(); dbConn = null;
                }
            }
        }
    }
}
