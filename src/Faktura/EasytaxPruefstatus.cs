using De.BradeFen.DBCoreLib;
using System;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Faktura
{
    /// <summary>
    /// Repräsentiert einen Prüfstatus von EasyTax für einen bestimmten Abgabebeleg.
    /// 
    /// "EasyTax" ist ein optionales Tool zur Prüfung der Abgabebelege bei Verwendung von Easy-Faktura
    /// 
    /// Der Prüfstats ist nur für Easy-Faktura-Abgabebelege anwendbar. Easy-Faktura-Abgabebelege können eindeutig identifiziert werden, wenn folgende Informationen bekannt sind:
    ///  - ApoIK des Abrechners
    ///  - TransaktionsNr des Easy-Faktura-Belegs
    ///  - Datum der Belegabgabe form bwz nach gf-invoice
    /// 
    /// Ein Prüfstatus ist deshalb nur genau dann vorhanden, wenn die drei oben genannten Informationen vorliegen.
    /// 
    /// </summary>
    public class EasytaxPruefstatus
    {
        /// <summary>
        /// ApoIK des Abrechners
        /// </summary>
        private int apoIK;

        /// <summary>
        /// Esay-Faktura Transaktionsnummer
        /// </summary>
        private int transaktionsNr;

        /// <summary>
        /// Datum der Belegabgabe im Format bzw. nach gf-invoice
        /// </summary>
        private DateTime abgabedatum;

        /// <summary>
        /// Der Prüfstatus selbst
        /// </summary>
        private Status pruefstatus;

        /// <summary>
        /// Username des Abrechners in EasyFaktura/gf-foliant
        /// </summary>
        private string username;

        /// <summary>
        /// Datum der letzten Änderung des Prüfstatus
        /// </summary>
        private DateTime lastChangeDate;

        /// <summary>
        /// Datum des Anlegens des Prüfstatus
        /// </summary>
        private DateTime createDate;

        #region getter/setter //-----------------------------------------------

        public int ApoIK
        {
            get { return apoIK; }
            set { this.apoIK = value; }
        }

        public int TransaktionsNr
        {
            get { return transaktionsNr; }
            set { this.transaktionsNr = value; }
        }

        public DateTime Abgabedatum
        {
            get { return abgabedatum; }
            set { this.abgabedatum = value; }
        }

        public Status Pruefstatus
        {
            get { return pruefstatus; }
            set { this.pruefstatus = value; }
        }

        public string Username
        {
            get { return username; }
            set { this.username = value; }
        }

        public DateTime LastChangeDate
        {
            get { return lastChangeDate; }
            set { this.lastChangeDate = value; }
        }

        public DateTime CreateDate
        {
            get { return createDate; }
            set { this.createDate = value; }
        }

        #endregion //----------------------------------------------------------

        /// <summary>
        /// Möglich Prüfstatus
        /// </summary>
        public enum Status
        {
            Offen = 0,
            InKlaerung = 1,
            NichZuKlaeren = 2,
            Erledigt = 3,
            Abgerechnet = 4
        }

        /// <summary>
        /// Ctor mit Attributen
        /// </summary>
        /// <param name="apoIK">ApoIK des Abrechners</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        /// <param name="pruefstatus">Der Prüfstatus selbst</param>
        /// <param name="username">Username des Abrechners in EasyFaktura/gf-invoice bwz. Foliant</param>
        /// <param name="lastChangeDate">Datum des letzten Ändern des Prüfstatus</param>
        /// <param name="createDate">Datum des Anlegens des Prüfstatus</param>
        public EasytaxPruefstatus(int apoIK, int transaktionsNr, DateTime abgabedatum, Status pruefstatus,
            string username, DateTime lastChangeDate, DateTime createDate)
        {
            this.apoIK = apoIK;
            this.transaktionsNr = transaktionsNr;
            this.abgabedatum = abgabedatum;
            this.pruefstatus = pruefstatus;
            this.username = username;
            this.lastChangeDate = lastChangeDate;
            this.createDate = createDate;
        }

        /// <summary>
        /// Setzt den Prüfstatus neu
        /// 
        /// Wurde für den Prüfstatus-übergebenen Belegidentifier ein Prüfstatus gefunden,
        /// wird dieser upgedatet, ansonsten wird ein neuer Prüfstatus-Datensatz angelegt.
        /// </summary>
        /// <param name="status">Der Prüfstatus selbst</param>
        /// <param name="apoIK">ApoIk der Apotheke die die Belege abgegeben hat</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        public static void SetPruefstatus(Status status, int apoIK, int transaktionsNr, DateTime abgabedatum)
        {
            // Check and write run on separate connections with no transaction between them, so two
            // concurrent callers for the same receipt can both take the insert path.
            if (IsPruefstatusAvailableFor(apoIK, transaktionsNr, abgabedatum))
            {
                Update(status, apoIK, transaktionsNr, abgabedatum);
            }
            else
            {
                // A receipt is identified only by ApoIK, TransaktionsNr and Abgabedatum together.
                // All three must match the values later passed to Update and GetPruefstatusFor.
                Insert(status, apoIK, transaktionsNr, abgabedatum);
            }
        }

        /// <summary>
        /// Neues Prüfstatus-Objekt anlegen
        /// </summary>
        /// <param name="status">Der Prüfstatus selbst</param>
        /// <param name="apoIK">ApoIk der Apotheke die die Belege abgegeben hat</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        private static void Insert(Status status, int apoIK, int transaktionsNr, DateTime abgabedatum)
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 120;
                // The INSERT has no column list, so the values go in table column order: ApoIK,
                // TransaktionsNr, Abgabedatum, Pruefstatus, Username, then two server timestamps.
                // Reordering or adding table columns changes what lands where.
                command.CommandText = "INSERT INTO EasytaxPruefstatus " +
                                      "VALUES (@ApoIK, @TransaktionsNr, @Abgabedatum, @Pruefstatus, @Username, getDate(), getDate())";
                command.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@TransaktionsNr", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Abgabedatum", System.Data.SqlDbType.DateTime);
                command.Parameters.Add("@Pruefstatus", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Username", System.Data.SqlDbType.VarChar, 32);

                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@TransaktionsNr"].Value = transaktionsNr;
                command.Parameters["@Abgabedatum"].Value = abgabedatum;
                // The status is stored as its enum integer, so the numeric values of Status must
                // stay stable once rows exist.
                command.Parameters["@Pruefstatus"].Value = (int)status;
                // The user is always taken from the current configuration, never from the caller.
                // The parameter is declared as VarChar 32.
                command.Parameters["@Username"].Value = Konfiguration.getBenutzer().BenutzerName;

                command.Prepare();

                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so callers of SetPruefstatus still see the
                // failure.
                Log.getInstance().error("EasytaxPruefstatus", "Fehler beim INSERT stamm..EasytaxPruefstatus.", ex);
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
        /// Prüfstatus-Objekt updaten
        /// </summary>
        /// <param name="status">Der Prüfstatus selbst</param>
        /// <param name="apoIK">ApoIk der Apotheke die die Belege abgegeben hat</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        private static void Update(Status status, int apoIK, int transaktionsNr, DateTime abgabedatum)
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 120;
                // Only status, user and LastChangeDate change. CreateDate and the identifying key
                // are left as they are.
                command.CommandText = "UPDATE EasytaxPruefstatus SET Username = @Username, Pruefstatus = @Pruefstatus, LastChangeDate = getDate() " +
                                      "WHERE ApoIK = @ApoIK AND TransaktionsNr = @TransaktionsNr AND Abgabedatum = @Abgabedatum";
                command.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@TransaktionsNr", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Abgabedatum", System.Data.SqlDbType.DateTime);
                command.Parameters.Add("@Pruefstatus", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Username", System.Data.SqlDbType.VarChar, 32);

                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@TransaktionsNr"].Value = transaktionsNr;
                command.Parameters["@Abgabedatum"].Value = abgabedatum;
                command.Parameters["@Pruefstatus"].Value = (int)status;
                command.Parameters["@Username"].Value = Konfiguration.getBenutzer().BenutzerName;

                command.Prepare();

                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("EasytaxPruefstatus", "Fehler beim UPDATE stamm..EasytaxPruefstatus.", ex);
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
        /// Liefert true, wenn für die übergebenen Belegidentifikation (ApoIK, TransaktionsNr, Abgabedatum) 
        /// ein Prüfstatus vorliegt ansonsten false
        /// </summary>
        /// <param name="apoIK">ApoIk der Apotheke die die Belege abgegeben hat</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        /// <returns>true, wenn für die übergebenen Belegidentifikation (ApoIK, TransaktionsNr, Abgabedatum) 
        /// ein Prüfstatus vorliegt ansonsten false</returns>
        public static bool IsPruefstatusAvailableFor(int apoIK, int transaktionsNr, DateTime abgabedatum )
        {
            // This runs a full SELECT and builds an object just to test for existence, so every
            // SetPruefstatus call opens two connections.
            return (GetPruefstatusFor(apoIK, transaktionsNr, abgabedatum) != null);
        }

        /// <summary>
        /// Liefert den, für die übergebenen Belegidentifikation (ApoIK, TransaktionsNr, Abgabedatum) vorliegenden Prüfstatus oder null
        /// wenn kein Prüfstatus für den Beleg vorliegt.
        /// </summary>
        /// <param name="apoIK">ApoIk der Apotheke die die Belege abgegeben hat</param>
        /// <param name="transaktionsNr">EasyFaktura Transaktionsnummer</param>
        /// <param name="abgabedatum">Datum der Belegabgabe</param>
        /// <returns>den, für die übergebenen Belegidentifikation (ApoIK, TransaktionsNr, Abgabedatum) vorliegenden Prüfstatus 
        /// oder null wenn kein Prüfstatus für den Beleg vorliegt.</returns>
        public static EasytaxPruefstatus GetPruefstatusFor(int apoIK, int transaktionsNr, DateTime abgabedatum)
        {
            SqlConnection conn = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 120;
                command.CommandText = "SELECT * FROM EasytaxPruefstatus WHERE ApoIK = @ApoIK AND TransaktionsNr = @TransaktionsNr AND Abgabedatum = @Abgabedatum";

                command.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@TransaktionsNr", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Abgabedatum", System.Data.SqlDbType.DateTime);

                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@TransaktionsNr"].Value = transaktionsNr;
                command.Parameters["@Abgabedatum"].Value = abgabedatum;

                command.Prepare();

                // Ordinals are resolved before Read. They come from the result schema, so they
                // also work when no row matches.
                reader = command.ExecuteReader();

                int iPruefstatus = reader.GetOrdinal("Pruefstatus");
                int iUsername = reader.GetOrdinal("Username");
                int iLastChangeDate = reader.GetOrdinal("LastChangeDate");
                int iCreateDate = reader.GetOrdinal("CreateDate");

                EasytaxPruefstatus prfstatus = null;

                // Only the first matching row is read. If the key were duplicated, the other rows
                // would be ignored.
                if (reader.Read())
                {
                    // The stored integer is cast unchecked, so values outside the enum pass
                    // through and show as "unbekannt" in GetPruefstatusAsText.
                    Status status = (Status)reader.GetInt32(iPruefstatus);
                    // GetString throws on a database NULL in Username.
                    string username = reader.GetString(iUsername);
                    DateTime lastChangeDate = reader.GetDateTime(iLastChangeDate);
                    DateTime createDate = reader.GetDateTime(iCreateDate);

                    prfstatus = new EasytaxPruefstatus(apoIK, transaktionsNr, abgabedatum, status, username, lastChangeDate, createDate);
                }

                // Null means no status row exists for this receipt. IsPruefstatusAvailableFor
                // relies on this.
                return prfstatus;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("EasytaxPruefstatus", "Fehler bei GetPruefstatusFor() stamm..EasytaxPruefstatus.", ex);
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Liefert den übergebenen Status als deutsches String
        /// </summary>
        /// <param name="pruefstatus">Prüfstatus</param>
        /// <returns>Status als deutsches String</returns>
        public static string GetPruefstatusAsText(EasytaxPruefstatus.Status pruefstatus)
        {
            switch (pruefstatus)
            {
                case EasytaxPruefstatus.Status.Abgerechnet:
                    return "Abgerechnet";

                case EasytaxPruefstatus.Status.Erledigt:
                    return "Erledigt";

                case EasytaxPruefstatus.Status.InKlaerung:
                    return "In Klärung";

                case EasytaxPruefstatus.Status.NichZuKlaeren:
                    return "Nicht zu klären";

                case EasytaxPruefstatus.Status.Offen:
                    return "Offen";
            }

            // Reached for any integer not defined in Status, for example one cast from the
            // database.
            return "unbekannt";
        }
    }
}
