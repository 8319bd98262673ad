/*
 * Represents one row of stamm..AkteBezeichnungen, a subject text with its numeric id, and lists,
 * adds and removes such rows. The text constructor cuts its input to 32 characters, which matches
 * the VarChar(32) parameter of insert, and leaves the id at 0. The id constructor is used for rows
 * read back from the table. Each database method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM, runs one prepared command, logs and rethrows any exception,
 * and closes the connection in finally. insert does not read back any id the database assigns, so
 * delete on a freshly inserted object still uses id 0.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// Klasse kapselt die Tabelle stamm.apoarchiv.AkteBezeichnungen.
    /// </summary>
    public class AkteBezeichnungen
    {
        #region Variablendeklarationen

        /// <summary>
        /// Stays 0 for objects made with the text constructor; delete uses this value as the row
        /// key.
        /// </summary>
        private int bezeichnungId = 0;
        private string bezeichnung = "";

        #endregion // Variablendeklarationen

        #region Konstruktors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="bezeichnung">Beschreibung der gespeicherten Akte (Betreff).</param>
        public AkteBezeichnungen(String bezeichnung)
        {
            // Throws NullReferenceException when bezeichnung is null. Example: a 40-character text
            // keeps only its first 32 characters, while a text of 32 characters or fewer is stored
            // unchanged.
            if (bezeichnung.Length > 32) 
            {
                this.bezeichnung = bezeichnung.Substring(0,32);
            } 
            else 
            {
                this.bezeichnung = bezeichnung;
            }
        }

        /// <summary>
        /// Konstruktor mit Id.
        /// </summary>
        /// <param name="bezeichnungId">bezeichnungId</param>
        /// <param name="bezeichnung">Beschreibung der gespeicherten Akte (Betreff).</param>
        public AkteBezeichnungen(int bezeichnungId, String bezeichnung)
        {
            // Used for rows read from the table; the text is kept exactly as stored, without the
            // 32-character cut.
            this.bezeichnungId = bezeichnungId;
            this.bezeichnung = bezeichnung;
        }
        
        #endregion // Konstruktors

        #region Methoden

        /// <summary>
        /// Get als String (betrifft die Bezeichnung).
        /// </summary>
        /// <returns>Bezeichnung (Betreff).</returns>
        public override string ToString()
        {
            // Returns the bare subject text, so anything that formats the object as a string shows
            // only the subject, not the id.
            return bezeichnung;
        }
        
        /// <summary>
        /// Get der Bezeichnung (Betreff).
        /// </summary>
        /// <returns>Bezeichnung (Betreff).</returns>
        public string getBezeichnung()
        {
            return bezeichnung;
        }

        /// <summary>
        /// Löscht die Daten aus den DB-Tabellen.
        /// </summary>
        public void delete()
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Removes every row with this id. For an object still carrying id 0 the statement
                // targets BezeichnungId 0. A missing row is not reported, because the affected-row
                // count from ExecuteNonQuery is ignored.
                cmd.CommandText = "DELETE FROM stamm..AkteBezeichnungen WHERE BezeichnungId = @bezeichnungId";

                cmd.Parameters.Add("@bezeichnungId", System.Data.SqlDbType.Int);

                cmd.Parameters["@bezeichnungId"].Value = bezeichnungId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
                // The plain throw rethrows the original exception with its stack trace after
                // logging, so callers still see the failure.
                throw;
            }
            finally
            {
                // con stays null when getting the connection failed, so this check keeps finally
                // from raising a second exception.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Ruft alle gespeicherten Bezeichnungen (Betreffe) im System ab.
        /// </summary>
        /// <returns>Liste mit Bezeichnungen (Betreffe).</returns>
        public static List<AkteBezeichnungen> GetAlleAkteBezeichnungen()
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            List<AkteBezeichnungen> ret = new List<AkteBezeichnungen>();

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Sorted by text in the database; an empty table yields an empty list rather than
                // null.
                cmd.CommandText = "SELECT * FROM stamm..AkteBezeichnungen ORDER BY Bezeichnung";

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // Column positions are resolved once before the loop, so each row is then read by
                // index.
                int colBezeichnungId = reader.GetOrdinal("BezeichnungId");
                int colBezeichnung = reader.GetOrdinal("Bezeichnung");

                while (reader.Read())
                {
                    // GetString throws if a Bezeichnung cell holds NULL, which aborts the whole
                    // read through the catch block.
                    AkteBezeichnungen aktebezeichnung = new AkteBezeichnungen(reader.GetInt32(colBezeichnungId), reader.GetString(colBezeichnung));
                    ret.Add(aktebezeichnung);
                }

                return ret;
            }
            catch (Exception e)
            {
                // A static method has no instance, so the class name is passed as the log source
                // instead of this.
                Log.getInstance().error("AkteBezeichnungen", "Exception bei Methode: GetAlleAkteBezeichnungen():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection; the return inside try still passes
                // through this block.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Fügt einen neuen Eintrag in die Tabelle 'stamm..AkteBezeichnungen' ein.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..AkteBezeichnungen - Insert Into DB ...");

            SqlConnection con = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                con.Open();

                // Insert into datanbase
                SqlCommand cmd = con.CreateCommand();
                // Gives the insert up to 240 seconds before SqlClient gives up, instead of the
                // 30-second default.
                cmd.CommandTimeout = 240;

                // Only the text is supplied. Any id the database assigns to the new row is not
                // read back, so bezeichnungId keeps its previous value.
                cmd.CommandText = "INSERT INTO stamm..AkteBezeichnungen VALUES (@bezeichnung)";

                // Length 32 matches the cut made by the text constructor.
                cmd.Parameters.Add("@bezeichnung", System.Data.SqlDbType.VarChar, 32);

                cmd.Parameters["@bezeichnung"].Value = bezeichnung;

                cmd.Prepare();
                cmd.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");

            } 
            catch (Exception e) 
            {
                Log.getInstance().error("AkteBezeichnungen", "Fehler beim INSERT stamm..AkteBezeichnung.", e);
                throw;
            }
            finally 
            {
                if (con != null) 
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        #endregion // Methoden
    }
}
