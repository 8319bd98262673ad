/*
 * Represents one note, stored per E-Rezept id and position in the Notizen table, and gives static
 * ADO.NET access to that table. Every database method opens its own connection from DBWork and
 * runs one parameterized, prepared command. Each logs and rethrows any exception and closes and
 * disposes the connection in finally. Save is the write path: it deletes any existing row for the
 * id and position and then inserts a new one, so a note is replaced rather than updated. Reads
 * build Notiz objects through the constructor, either one by id and position or all of them for
 * one apoIK.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class Notiz
    {
        public string eRezeptId { get; set; }
        public int position { get; set; }
        public int apoIK { get; set; }
        public string zustandText { get; set; }
        public string notiz { get; set; }

        public Notiz(string eRezeptId, int position, int apoIK, string zustandText, string notiz)
        {
            this.eRezeptId = eRezeptId;
            this.position = position;
            this.apoIK = apoIK;
            this.zustandText = zustandText;
            this.notiz = notiz;
        }

        /// <summary>
        /// Removes the row matching this instance's current eRezeptId and position fields. The
        /// other fields play no part in the match.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM Notizen WHERE ERezeptId = @eRezeptId AND Position = @position";
                // Prepare requires an explicit non-zero size for variable-length parameters, so
                // the VarChar size must stay set.
                cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@position", SqlDbType.Int);

                cmd.Parameters["@eRezeptId"].Value = eRezeptId;
                cmd.Parameters["@position"].Value = position;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // conn is still null when getting the connection failed, hence the check. A failed
                // Open still leaves a connection object that must be disposed.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Static counterpart of the instance Delete, for callers that know only the key. Deleting
        /// a key that has no row is not an error; ExecuteNonQuery simply affects zero rows.
        /// </summary>
        public static void Delete(string eRezeptId, int position)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM Notizen WHERE ERezeptId = @eRezeptId AND Position = @position";
                cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@position", SqlDbType.Int);

                cmd.Parameters["@eRezeptId"].Value = eRezeptId;
                cmd.Parameters["@position"].Value = position;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Exception bei Methode: Delete()", ex);
                throw;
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

        /// <summary>
        /// Adds one row. The INSERT names no columns, so the value order must match the table's
        /// column order: id, position, ApoIK, ZustandText, Notiz, then the server timestamp from
        /// getDate(). Nothing here guards against an existing row for the same key; going through
        /// Save deletes that row first.
        /// </summary>
        public static void Insert(string eRezeptId, int position, int apoIK, string zustandText, string notiz)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Allows the command up to 240 seconds before it times out, instead of the
                // 30-second SqlCommand default.
                cmd.CommandTimeout = 240;

                cmd.CommandText = "INSERT INTO Notizen VALUES (@ERezeptId, @Position, @ApoIK, @ZustandText, @Notiz, getDate())";
                cmd.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Position", SqlDbType.Int);
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@ZustandText", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@Notiz", SqlDbType.VarChar, 2000);

                cmd.Parameters["@ERezeptId"].Value = eRezeptId;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                // Texts are cut to one character below the declared parameter size. For example, a
                // 70-character state text keeps its first 63 characters, and a 2500-character note
                // keeps its first 1999. A null text throws NullReferenceException here, which the
                // catch below logs and rethrows.
                cmd.Parameters["@ZustandText"].Value = zustandText.Length > 63 ? zustandText.Substring(0, 63) : zustandText;
                cmd.Parameters["@Notiz"].Value = notiz.Length > 1999 ? notiz.Substring(0, 1999) : notiz;
                cmd.Parameters["@position"].Value = position;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("Notiz", "Fehler beim INSERT Notiz.", e);
                throw;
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

        /// <summary>
        /// Delete and Insert each open their own connection and share no transaction. If Insert
        /// fails after Delete has succeeded, the old note is gone and nothing replaces it. An
        /// exception from either step is logged twice: once by the failing method and once here.
        /// </summary>
        public static void Save(string eRezeptId, int position, int apoIK, string zustandText, string notiz)
        {
            try
            {
                Notiz.Delete(eRezeptId, position);
                Notiz.Insert(eRezeptId, position, apoIK, zustandText, notiz);
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Fehler beim Speichern der Notiz zu einer E-Rezept-Id.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Counts the matching rows and reports whether there is at least one. ExecuteScalar
        /// returns the single COUNT value, and Convert.ToInt32 turns it into an int.
        /// </summary>
        public static bool IsNotizExistingFor(string eRezeptId, int position)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM Notizen WHERE ERezeptId = @ERezeptId AND Position = @position";
                cmd.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Position", SqlDbType.Int);

                cmd.Parameters["@ERezeptId"].Value = eRezeptId;
                cmd.Parameters["@Position"].Value = position;

                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Fehler bei Methode IsNotizExistingFor() für E-RezeptId:  " + eRezeptId, ex);
                throw;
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

        /// <summary>
        /// Returns null when no row matches. If several rows share the key, only the first is read.
        /// ApoIK comes from the table, while id and position come from the arguments.
        /// </summary>
        public static Notiz GetNotizTextFor(string eRezeptId, int position)
        {
            Notiz notiz = null;
            SqlConnection conn = null;
            SqlDataReader rdr = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT ApoIK, ZustandText, Notiz FROM Notizen WHERE ERezeptId = @ERezeptId AND Position = @position";
                cmd.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Position", SqlDbType.Int);
                cmd.Parameters["@ERezeptId"].Value = eRezeptId;
                cmd.Parameters["@Position"].Value = position;
                cmd.Prepare();
                rdr = cmd.ExecuteReader();

                int apoIKPos = rdr.GetOrdinal("ApoIK");
                int zustandTextPos = rdr.GetOrdinal("ZustandText");
                int notizPos = rdr.GetOrdinal("Notiz");

                if (rdr.Read())
                {
                    // GetInt32 and GetString throw on a database NULL, so ApoIK, ZustandText and
                    // Notiz must be non-null in the row.
                    notiz = new Notiz(eRezeptId, position, rdr.GetInt32(apoIKPos), rdr.GetString(zustandTextPos), rdr.GetString(notizPos));
                }
                return notiz;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Fehler bei Methode IsNotizExistingFor() für E-RezeptId:  " + eRezeptId, ex);
                throw;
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

        /// <summary>
        /// Returns every note of one apoIK, in whatever order the server delivers, since the query
        /// has no ORDER BY. An apoIK without notes yields an empty list, not null.
        /// </summary>
        public static List<Notiz> GetAlleNotizenFor(int apoIK)
        {
            List<Notiz> notizList = new List<Notiz>();
            SqlConnection conn = null;
            SqlDataReader rdr = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT ERezeptId, Position, ZustandText, Notiz FROM Notizen WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                rdr = cmd.ExecuteReader();

                int ERezeptIdPos = rdr.GetOrdinal("ERezeptId");
                int PositionPos = rdr.GetOrdinal("Position");
                int zustandTextPos = rdr.GetOrdinal("ZustandText");
                int notizPos = rdr.GetOrdinal("Notiz");

                while (rdr.Read())
                {
                    // apoIK is taken from the argument rather than the row; the value is the same
                    // because the query filters on it.
                    Notiz notiz = new Notiz(rdr.GetString(ERezeptIdPos), rdr.GetInt32(PositionPos), apoIK, rdr.GetString(zustandTextPos), rdr.GetString(notizPos));
                    notizList.Add(notiz);
                }
                return notizList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Fehler bei Methode GetAlleNotizenFor() für Apotheken-Ik:  " + apoIK, ex);
                throw;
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

        /// <summary>
        /// Lists each distinct ZustandText used in this apoIK's notes, sorted ascending by the
        /// server's collation. An apoIK without notes yields an empty list.
        /// </summary>
        public static List<String> GetAlleDistinctenCustomZustaende(int apoIK)
        {
            List<String> customStateList = new List<string>();
            SqlConnection conn = null;
            SqlDataReader rdr = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT DISTINCT ZustandText FROM Notizen WHERE ApoIK = @apoIK ORDER BY ZustandText ASC";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                rdr = cmd.ExecuteReader();

                int ZustandTextPos = rdr.GetOrdinal("ZustandText");

                while (rdr.Read())
                {
                    customStateList.Add(rdr.GetString(ZustandTextPos));
                }
                return customStateList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Notiz", "Fehler bei Methode GetAlleDistinctenCustomZustaende() für Apotheken-Ik:  " + apoIK, ex);
                throw;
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
