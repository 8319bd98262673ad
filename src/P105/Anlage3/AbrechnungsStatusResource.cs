/*
 * Reads the Anlage-3 records in HIMIAntragKopf that still await settlement, writes settlement
 * results back one record at a time, and looks up the text for a status id in Verarbeitungsstatus.
 * The read yields DTOs holding only guid and apoIK; the update expects ta1, grund,
 * abgerechnetInYYMM and idAbrechnungsStatus to be filled in on those DTOs before it runs. Every
 * method opens its own connection from DBWork.getConnectionForCatalogPFLHIMI and closes it in
 * finally, and exceptions are logged and turned into a return value rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    /**
     * Verarbeitet den Ergebnisdatensatz des Abrechnungsstatus
     */
    public class AbrechnungsstatusResource
    {
        /// <summary>
        /// Ermittelt alle Anlage-3 Vorgänge, die noch NICHT abgerechnet sind. 
        /// </summary>
        /// <returns>Liste aller Anlage-3 Vorgänge, die noch NICHT abgerechnet sind. Kann auch leer sein!!</returns>
        public static List<P105Anlage3AbrechnungsStatusDTO> getListOfNochNichtAbgrechneteAnlage3Belege()
        {
            // Created before the try so that a list is returned even when the query fails; after
            // an exception it holds the rows read up to that point, possibly none.
            List<P105Anlage3AbrechnungsStatusDTO> listOfVorgaenge = new List<P105Anlage3AbrechnungsStatusDTO>();
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            SqlDataReader sqlReader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                // Selects rows of type 3 whose Abrechnungsstatus is anything but 3 and whose ApoIK
                // is set; the IS NOT NULL filter matters because GetInt32 below throws on a NULL
                // value.
                sqlCommand.CommandText = "SELECT GUID, ApoIK FROM HIMIAntragKopf WHERE TypeOfAnlage = 3 AND Abrechnungsstatus NOT IN (3) AND ApoIK IS NOT NULL";
                sqlCommand.Prepare();
                sqlReader = sqlCommand.ExecuteReader();
                // Column ordinals are looked up once before the loop instead of on each row.
                int guidOrdinal = sqlReader.GetOrdinal("GUID");
                int apoIKOrdinal = sqlReader.GetOrdinal("ApoIK");
                while (sqlReader.Read())
                {
                    P105Anlage3AbrechnungsStatusDTO vorgangDTO = new P105Anlage3AbrechnungsStatusDTO();
                    vorgangDTO.guid = sqlReader.GetString(guidOrdinal);
                    vorgangDTO.apoIK = sqlReader.GetInt32(apoIKOrdinal);
                    listOfVorgaenge.Add(vorgangDTO);
                }
            }
            catch (Exception ex)
            {
                // benoetigt fuer Fehleranalyse
                Log.getInstance().error(typeof(AbrechnungsstatusResource).Name, "Exception bei Methode: getListOfNochNichtAbgrechneteAnlage3Belege():" + "\n\n", ex);
            }
            finally
            {
                if (sqlReader != null)
                {
                    // The reader is closed before the connection it reads from.
                    sqlReader.Close();
                    sqlReader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return listOfVorgaenge;
        }

        /// <summary>
        /// Aktualisiert in der P105 Datenbank die Anlage-3 Vorgaenge mit dem Abrechnungsstatus
        /// </summary>
        /// <param name="listOfAbrechnungsstatusResult">Die Liste der Abrechnungsinformationen</param>
        /// <returns>true, wenn alle erfolgreich aktualisiert werden konnten oder false, wenn mindestens ein Vorgang nicht aktualisiert werden konnte</returns>
        public static bool AktualisiereAbrechnungsStatusDerAnlage3BelegeInDerP105Datenbank(List<P105Anlage3AbrechnungsStatusDTO> listOfAbrechnungsstatusResult) 
        {
            // Successes and failures are counted separately so both totals can be logged; an empty
            // list leaves both at 0 and the method returns true.
            int counter_OK = 0;
            int counter_NOT_UPDATED = 0;
            foreach(P105Anlage3AbrechnungsStatusDTO dto in listOfAbrechnungsstatusResult)
            {
               // Each DTO is updated on its own connection with no surrounding transaction, so one
               // failure neither stops the loop nor undoes updates already done. For example, 5
               // DTOs with 4 matching rows log 4 and 1 and return false.
               if (AktualisiereAbrechnungsStatusForAnlage3BelegInDerP105Datenbank(dto)) 
               {
                   counter_OK++;
               }
               else
               {
                    // wird beim Erstabruf haeufiger vorkommen
                   counter_NOT_UPDATED++;
               }
            }
            Log.getInstance().info(typeof(AbrechnungsstatusResource).Name, counter_OK.ToString() + " Anlage-3 Belege erfolgreich aktualisiert.");
            Log.getInstance().info(typeof(AbrechnungsstatusResource).Name, counter_NOT_UPDATED.ToString() + " Anlage-3 Belege konnten NICHT aktualisiert werden.");
            return (counter_NOT_UPDATED == 0);
        }

        /// <summary>
        /// Versucht den Abrechnungsstatus im Dialog2 für den gewählten Vorgang/Beleg zu aktualisieren.
        /// </summary>
        /// <param name="dto">Das Dialog2 ANlage-3 DTO Objekt</param>
        /// <returns>true, wenn alles fehlerfrei verlaufen ist</returns>
        private static bool AktualisiereAbrechnungsStatusForAnlage3BelegInDerP105Datenbank(P105Anlage3AbrechnungsStatusDTO dto)
        {
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                // The row must match both GUID and ApoIK, so a DTO whose apoIK differs from the
                // stored one updates nothing.
                sqlCommand.CommandText = "UPDATE HIMIAntragKopf SET TA1 = @ta1, Grund = @grund, AbgerechnetInYYMM = @abgerechnetInYYMM, AbrechnungsStatus = @abrechnungsStatus WHERE GUID = @guid AND ApoIK = @apoIK";
                sqlCommand.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                // The declared sizes bound the text values: 36 characters for the GUID and 512 for
                // grund.
                sqlCommand.Parameters.Add("@guid", System.Data.SqlDbType.VarChar, 36);
                sqlCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@abgerechnetInYYMM", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@abrechnungsStatus", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@grund", System.Data.SqlDbType.VarChar, 512);
                sqlCommand.Parameters["@ta1"].Value = dto.ta1;
                sqlCommand.Parameters["@guid"].Value = dto.guid;
                sqlCommand.Parameters["@apoIK"].Value = dto.apoIK;
                sqlCommand.Parameters["@abgerechnetInYYMM"].Value = dto.abgerechnetInYYMM;
                sqlCommand.Parameters["@abrechnungsStatus"].Value = dto.idAbrechnungsStatus;
                // A null or empty grund is written as an empty string, so the parameter never
                // receives a null value.
                sqlCommand.Parameters["@grund"].Value = String.IsNullOrEmpty(dto.grund) ? "" : dto.grund;
                sqlCommand.Prepare();
                // Success means exactly one affected row; zero rows, as when the GUID and ApoIK
                // pair is not found, or more than one row both yield false.
                return sqlCommand.ExecuteNonQuery() == 1;
            }
            catch (Exception ex)
            {
                // benoetigt fuer Fehleranalyse
                Log.getInstance().error(typeof(AbrechnungsstatusResource).Name, "Exception bei Methode: " + nameof(AktualisiereAbrechnungsStatusForAnlage3BelegInDerP105Datenbank) + "():" + "\n\n", ex);
                // An exception is logged and reported as a failed update, which the caller counts
                // as not updated.
                return false;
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
        /// Ermittelt zur Id der Abrechnungsstatus den entsprechenden Text
        /// </summary>
        /// <param name="id">Die Abrechnungsstatus Id</param>
        /// <returns>Liefert den Text zum Abrechnungsstatus aus der Tabelle Verarbeitungsstatus</returns>
        public static string GetAbrechnungsStatusTextForId(int id)
        {
            // Returns the stored text, or "Unbekannt: " followed by the id when no row exists or
            // the query fails. For id 7 with no row the result is "Unbekannt: 7", so callers
            // cannot tell a missing id from an error.
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            SqlDataReader sqlReader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                sqlCommand.CommandText = "SELECT abrechnungsstatus FROM Verarbeitungsstatus WHERE id = @id";
                sqlCommand.Parameters.Add("@id", System.Data.SqlDbType.Int);
                sqlCommand.Parameters["@id"].Value = id;
                sqlCommand.Prepare();
                sqlReader = sqlCommand.ExecuteReader();
                int ordinal_abrechnungsstatus = sqlReader.GetOrdinal("abrechnungsstatus");
                // Only the first matching row is read; any further rows with the same id are
                // ignored.
                if (sqlReader.Read())
                {
                    // A NULL text in the column makes GetString throw, which lands in the catch
                    // and yields the "Unbekannt" string.
                    return sqlReader.GetString(ordinal_abrechnungsstatus);
                }
                else
                {
                    return "Unbekannt: " + id;
                }
            }
            catch (Exception ex)
            {
                // benoetigt fuer Fehleranalyse
                Log.getInstance().error(typeof(AbrechnungsstatusResource).Name, "Exception bei Methode: " + nameof(GetAbrechnungsStatusTextForId) + "():" + "\n\n", ex);
                return "Unbekannt: " + id;
            }
            finally
            {
                if (sqlReader != null)
                {
                    sqlReader.Close();
                    sqlReader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
