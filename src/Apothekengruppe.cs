/*
 * Maps rows of the ApoGrp table (group number, name, remark, active flag, ApoIK) onto
 * Apothekengruppe objects, and rows of ApoGrpZuord (group number to ApoIK) onto member lists.
 * Every database method opens its own connection from DBWork.getConnectionForCatalogSTAMM and
 * closes and disposes it in finally, so no connection or transaction is shared between calls. A
 * group whose ApoIK is 0 counts as a real group; any other ApoIK marks a pseudo group bound to
 * that one pharmacy. Static finders build objects from query rows, and instance methods write back
 * with apoGrNr as the key. The two Do methods walk all groups to refresh pseudo group names and to
 * prune members and empty groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class Apothekengruppe
    {
        /// <summary>
        /// Key for every write and member query of this object; readonly, so a loaded object always
        /// addresses the same ApoGrp and ApoGrpZuord rows.
        /// </summary>
        private readonly int apoGrNr;
        private string apoGruppenname;
        private string bemerkung;
        private bool isAktiv;
        /// <summary>
        /// 0 marks a real group; any other value is the IK of the single pharmacy a pseudo group
        /// stands for.
        /// </summary>
        private int apoIK;
        /// <summary>
        /// Held only in memory: neither Insert nor Update writes it, so a reloaded group starts
        /// with false.
        /// </summary>
        private bool isSelectedInAuswahl;
        /// <summary>
        /// Snapshot of the members taken once in the constructor;
        /// areAllApothekenMitgliederVorhanden reads this snapshot, while the ApothekenMitglieder
        /// property reloads from the database.
        /// </summary>
        private Apotheke[] apothekenGruppenMitglieder;

        public Apothekengruppe(int apoGrNr, string apoGruppenname, string bemerkung, bool isAktiv, int apoIK)
        {
            this.apoGrNr = apoGrNr;
            this.apoGruppenname = apoGruppenname;
            this.bemerkung = bemerkung;
            this.isAktiv = isAktiv;
            this.apoIK = apoIK;
            // Construction hits the database: one ApoGrpZuord query plus one Apotheke lookup per
            // member, so every group built by the finders costs these round trips and needs a
            // reachable STAMM catalog.
            this.apothekenGruppenMitglieder = this.getApothekenMitglieder();
        }

        #region GettersAndSetters

        public override string ToString()
        {
            // Lists and combo boxes that call ToString show the group name.
            return this.apoGruppenname;
        }

        public int ApoIK
        {
            get { return apoIK; }
        }

        /// <summary>
        /// Selection state for a selection UI; changing it does not mark the object for saving.
        /// </summary>
        public bool IsSelectedInAuswahl
        {
            get { return isSelectedInAuswahl; }
            set { isSelectedInAuswahl = value; }
        }

        public int ApoGrNr
        {
            get { return apoGrNr; }
        }

        /// <summary>
        /// Setters here change memory only; Update() must be called to persist name, remark or
        /// active flag.
        /// </summary>
        public string ApoGruppenname
        {
            get { return apoGruppenname; }
            set { apoGruppenname = value; }
        }

        public string Bemerkung
        {
            get { return bemerkung; }
            set { bemerkung = value;}
        }

        public bool IsAktiv
        {
            get { return isAktiv; }
            set { isAktiv = value; }
        }

        /// <summary>
        /// Invalidiert bei jedem Aufruf die interne Apotheken-Mitglieder-Liste
        /// 
        /// Zwecke z.Z.:
        /// 
        /// Die Methode wird beim Anzeigen in der Direktabrechung benutzt, da hier die IsDirektabrechnung-Flags immer
        /// aktuell sein müssen!
        /// </summary>
        public Apotheke[] ApothekenMitglieder
        {
            get
            {
                // Runs the member query again on every read instead of returning the constructor
                // snapshot, so flags on the returned Apotheke objects reflect the current database
                // state.
                return this.getApothekenMitglieder();
            }
        }

        #endregion

        #region Statics

        /// <summary>
        ///  Es dürfen keine doppelten Namen für Apothekengruppen angelegt sein!
        /// </summary>
        /// <param name="apoGruppenname"></param>
        /// <returns></returns>
        public static Apothekengruppe getApothekengruppeByName(string apoGruppenname)
        {
            // Declared outside try so finally can close whatever was opened before a failure.
            SqlConnection conn = null;
            SqlDataReader dataReader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // 240 seconds; the same timeout is used by every command in this class.
                cmd.CommandTimeout = 240;

                cmd.CommandText = "SELECT * FROM ApoGrp WHERE Gruppenname = @apoGruppenname";
                
                cmd.Parameters.Add("@apoGruppenname", SqlDbType.VarChar, 200);
                cmd.Parameters["@apoGruppenname"].Value = apoGruppenname;
                
                cmd.Prepare();

                dataReader= cmd.ExecuteReader();

                // Ordinals are looked up before Read, so a missing column throws even when no row
                // matches.
                int col_apoGrNr = dataReader.GetOrdinal("ApoGrNr");
                int col_apoGruppenname = dataReader.GetOrdinal("Gruppenname");
                int col_bemerkung = dataReader.GetOrdinal("Bemerkung");
                int col_isAktiv = dataReader.GetOrdinal("IsAktiv");
                int col_apoIK = dataReader.GetOrdinal("ApoIK");
                
                // Only the first row is read; if several groups share the name, which one is
                // returned depends on the server, since the query has no ORDER BY. GetString
                // throws on a NULL Gruppenname or Bemerkung.
                if (dataReader.Read()) // muesste immer der Fall sein
                {
                    return new Apothekengruppe(dataReader.GetInt32(col_apoGrNr),
                                                                          dataReader.GetString(col_apoGruppenname),
                                                                          dataReader.GetString(col_bemerkung),
                                                                          dataReader.GetBoolean(col_isAktiv),
                                                                          dataReader.GetInt32(col_apoIK));
                }
                else
                { // sollte eigentlich nie vorkommen
                    // No match raises ApothekengruppeNotFoundException instead of returning null;
                    // the finally block still closes reader and connection.
                    throw new ApothekengruppeNotFoundException(
                        "Die Apothekengruppe mit dem Namen: " + apoGruppenname + " konnte NICHT gefunden werden.");
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    // The reader is closed before its connection.
                    dataReader.Close();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static Apothekengruppe createNewUserApothekengruppeInDerDatenbank(string apoGruppenname, string bemerkung,
                                                                                 bool isAktiv, int apoIK)
        {
            // The number is computed first, then the constructor loads members for that new number
            // (normally none), then Insert writes the row; number lookup and insert use separate
            // connections.
            Apothekengruppe newApothekengruppe = new Apothekengruppe(getNextFree_User_ApoGrNrFromDB(), apoGruppenname,
                                                                     bemerkung, isAktiv, apoIK);
            newApothekengruppe.Insert();
            return newApothekengruppe;
        }

        #endregion

        #region Methods

        public bool isEchteGruppe()
        {
            // Exact complement of isPseudoGruppe: only ApoIK 0 counts as real.
            return this.apoIK == 0;
        }

        public bool isPseudoGruppe()
        {
            return this.apoIK != 0;
        }

        /// <summary>
        /// read Apothekeninklusive Filiale zu den ApoIk's in stamm..ApoGrpZuord
        /// 
        /// aber nur von "echten Gruppen"
        /// </summary>
        /// <returns></returns>
        public Apotheke[] getApothekenMitglieder()
        {
            // Same content and order as getApothekenMitgliederAsList, copied into an array.
            return this.getApothekenMitgliederAsList().ToArray();
        }

        public List<Apotheke> getApothekenMitgliederAsList()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Fully qualified table name; ascending ApoIK fixes the order of the returned
                // members.
                cmd.CommandText = "SELECT ApoIK FROM stamm..ApoGrpZuord WHERE ApoGrNr = @apoGrNr ORDER BY ApoIK ASC";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Prepare();

                SqlDataReader dataReader = cmd.ExecuteReader();

                int col_ApoIK = dataReader.GetOrdinal("ApoIK");

                List<Apotheke> apothekenListe = new List<Apotheke>();

                // With no membership rows an empty list is returned, never null.
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        int currentApoIK = dataReader.GetInt32(col_ApoIK);
                        try
                        {
                            // One lookup per IK; any exception for an IK drops it silently, so
                            // this list can be shorter than getAnzahlMitglieder reports.
                            Apotheke apotheke = Apotheke.getAktuellestenApothekenDatensatzForApoIK(currentApoIK);
                            apothekenListe.Add(apotheke);
                        }
                        catch (Exception e)
                        {
                            // nicht gefundene ApoIK's einfach ignorieren
                            // Wir machen es uns mal hier recht einfach, wenn IK in der Apothekengruppe
                            // eingetragen ist, aber kein Apothekenstammdatensatz vorhadnen ist ...
                        }
                    }
                }
                return apothekenListe;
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
        /// read Apothekeninklusive Filiale zu den ApoIk's in stamm..ApoGrpZuord
        /// Aber nur von "echten Gruppen" 
        /// D.h. Pseudogruppen ergeben hier immer das ApoIK als Wert
        /// </summary>
        /// <returns></returns>
        public int[] getApoIKApothekenMitglieder()
        {
            // Returns the raw IKs from ApoGrpZuord without resolving them to Apotheke records, so
            // IKs lacking master data are kept; DoKonsolidierung relies on that to find such IKs.
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                cmd.CommandText = "SELECT ApoIK FROM stamm..ApoGrpZuord WHERE ApoGrNr = @apoGrNr ORDER BY ApoIK ASC";
                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Prepare();
                SqlDataReader dataReader = cmd.ExecuteReader();

                int col_ApoIK = dataReader.GetOrdinal("ApoIK");
                System.Collections.ArrayList apothekenListe = new System.Collections.ArrayList();

                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        int currentApoIK = dataReader.GetInt32(col_ApoIK);
                        apothekenListe.Add(currentApoIK);
                    }
                }
                // Copies the boxed ints into a typed int[]; no rows give an empty array.
                return (int[])(apothekenListe.ToArray(typeof(int)));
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

        #endregion

        #region StaticMethods


        /// <summary>
        /// Gibt alle erfassten Apothekengruppen zurueck
        /// 
        /// </summary>
        /// <param name="isInklusivePseudoGruppen"></param>
        /// <returns></returns>
        public static Apothekengruppe[] getAlleApothekenGruppen(bool isInklusivePseudoGruppen){
            // Passes false as the active filter, so active and inactive groups are returned.
            return getAlleApothekenGruppen(false, isInklusivePseudoGruppen);
        }

        /// <summary>
        /// Gibt alle NUR aktiven Apothekengruppen zurueck
        /// </summary>
        /// <returns></returns>
        public static Apothekengruppe[] getAlleAktivenApothekenGruppen()
        {
            // Active only, pseudo groups included.
            return getAlleApothekenGruppen(true, true);
        }

        private static Apothekengruppe[] getAlleApothekenGruppen(bool isNurAktiveApothekenGruppen, bool isInklusivePseudoGruppen)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Filters are fixed string fragments, not parameters. Example: (true, false)
                // builds "WHERE IsAktiv  = 1 AND ApoIK  = 0"; (false, true) builds "IsAktiv  IN
                // (0, 1) AND ApoIK  >= 0", which still leaves out rows with a negative ApoIK.
                string apothekenAktivesFilter = isNurAktiveApothekenGruppen ? " = 1" : " IN (0, 1)";
                string pseudoGruppenFilter = isInklusivePseudoGruppen ? " >= 0" : " = 0";

                // Sorted by name, then ApoIK, so groups with equal names appear in ApoIK order.
                cmd.CommandText = "SELECT * FROM ApoGrp WHERE IsAktiv " + apothekenAktivesFilter + " AND ApoIK " + pseudoGruppenFilter + " ORDER BY Gruppenname ASC, ApoIK ASC";
                cmd.Prepare();

                SqlDataReader dataReader = cmd.ExecuteReader();
                
                int col_apoGrNr = dataReader.GetOrdinal("ApoGrNr");
                int col_apoGruppenname = dataReader.GetOrdinal("Gruppenname");
                int col_bemerkung = dataReader.GetOrdinal("Bemerkung");
                int col_isAktiv = dataReader.GetOrdinal("IsAktiv");
                int col_apo_ik = dataReader.GetOrdinal("ApoIK");

                System.Collections.ArrayList apoGrps = new System.Collections.ArrayList();

                while (dataReader.Read())
                {
                    // Each constructor runs its own member queries on separate connections while
                    // this reader stays open.
                    Apothekengruppe currentApothekengruppe = new Apothekengruppe(
                                                                        dataReader.GetInt32(col_apoGrNr),
                                                                        dataReader.GetString(col_apoGruppenname),
                                                                        dataReader.GetString(col_bemerkung),
                                                                        dataReader.GetBoolean(col_isAktiv),
                                                                        dataReader.GetInt32(col_apo_ik));
                    apoGrps.Add(currentApothekengruppe);
                }
                // ArrayList copied into a typed array; no rows give an empty array.
                return (Apothekengruppe[])(apoGrps.ToArray(typeof(Apothekengruppe)));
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


        public static Apothekengruppe getPseudoApothekenGruppeForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            // Stays null when no row matches, so callers must handle a null result.
            Apothekengruppe apothekengruppe = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Passing 0 matches real groups, so the first real group found is returned instead
                // of null.
                cmd.CommandText = "SELECT * FROM ApoGrp WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();

                SqlDataReader dataReader = cmd.ExecuteReader();

                int col_apoGrNr = dataReader.GetOrdinal("ApoGrNr");
                int col_apoGruppenname = dataReader.GetOrdinal("Gruppenname");
                int col_bemerkung = dataReader.GetOrdinal("Bemerkung");
                int col_isAktiv = dataReader.GetOrdinal("IsAktiv");
                int col_apo_ik = dataReader.GetOrdinal("ApoIK");

                // laeuft max. 1 x durch while-Schleife, da Pseudogruppe fix je Apotheke
                if (dataReader.Read())
                {
                    // Only the first matching row is used; any further rows for the same IK are
                    // ignored.
                    apothekengruppe = new Apothekengruppe(dataReader.GetInt32(col_apoGrNr), dataReader.GetString(col_apoGruppenname),
                                                                 dataReader.GetString(col_bemerkung), dataReader.GetBoolean(col_isAktiv),
                                                                 dataReader.GetInt32(col_apo_ik)
                                                                 );
                }
                return apothekengruppe;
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
        /// ermittelt die Apotheken - Pseudo - Gruppe, d.h. ApoGrNr, Grppenname, ApoIk
        /// </summary>
        /// <param name="apotheke"></param>
        /// <returns></returns>
        public static Apothekengruppe getPseudoApothekenGruppeForApotheke(Apotheke apotheke)
        {
            // Delegates by the pharmacy's IK; a null apotheke throws NullReferenceException before
            // any query.
            return getPseudoApothekenGruppeForApoIK(apotheke.ApoIK);
        }

        /// <summary>
        /// liest MAX(ApoGrNr) + 1 
        /// 
        /// FROM stamm..ApoGrp
        /// </summary>
        /// <returns></returns>
        public static int getNextFree_System_ApoGrNrFromDB()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // IsNull covers the empty table: no rows give 1; with a highest number of 57 the
                // result is 58.
                cmd.CommandText = "SELECT IsNull((MAX(ApoGrNr) + 1), 1) AS ApoGrNr FROM  ApoGrp";
                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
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
        /// liest MAX(ApoGrNr) FROM ApoGrp > MIN( 100001 )
        /// </summary>
        /// <returns></returns>
        public static int getNextFree_User_ApoGrNrFromDB()
        {
            int nextFree_User_ApoGrNr = getNextFree_System_ApoGrNrFromDB();

            // Numbers below 100001 are kept for system groups. Example: highest 250 gives 251,
            // raised to 100001; highest 100500 gives 100501 unchanged.
            if (nextFree_User_ApoGrNr < 100001)
            {
                nextFree_User_ApoGrNr = 100001;
            }
            return nextFree_User_ApoGrNr;
        }

        #endregion

        #region DB-Methods

        public void Delete()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Both deletes run in one transaction; if either throws, Commit is never reached
                // and neither delete is committed.
                SqlTransaction trans = conn.BeginTransaction();
                cmd.Transaction = trans;


                // -) aus Hauptgruppe loeschen
                cmd.CommandText = "DELETE FROM ApoGrp WHERE ApoGrNr = @apoGrNr";
                // The ApoGrp row is removed first, then the membership rows, both keyed by this
                // object's apoGrNr.
                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                // -) aus ApoGrup-Zuordnungstabelle entfernen
                cmd.CommandText = "DELETE FROM ApoGrpZuord WHERE ApoGrNr = @apoGrNr";
                // Parameters are cleared before re-adding, because adding @apoGrNr a second time
                // to the same command would duplicate the name.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                trans.Commit();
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

        // 1) insert in ApoGrp
        public void Insert()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Positional VALUES: ApoGrp's columns must be in the order ApoGrNr, Gruppenname,
                // Bemerkung, IsAktiv, ApoIK.
                cmd.CommandText = "INSERT INTO ApoGrp VALUES (@apoGrNr, @gruppenname, @bemerkung, @isAktiv, @apoIK)";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters.Add("@gruppenname", SqlDbType.VarChar, 200);
                cmd.Parameters.Add("@bemerkung", SqlDbType.VarChar, 200);
                cmd.Parameters.Add("@isAktiv", SqlDbType.Bit);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Parameters["@gruppenname"].Value = this.apoGruppenname;
                cmd.Parameters["@bemerkung"].Value = this.bemerkung;
                // The bool goes into a Bit parameter, stored as 1 or 0, which the IsAktiv filters
                // in getAlleApothekenGruppen compare against.
                cmd.Parameters["@isAktiv"].Value = this.isAktiv;
                cmd.Parameters["@apoIK"].Value = this.apoIK;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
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

        public void Update()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Every field except the key is overwritten; if no row has this ApoGrNr, zero rows
                // change and no error is raised.
                cmd.CommandText = "UPDATE ApoGrp "
                                + "  SET         Gruppenname = @gruppenname "
                                + "      , Bemerkung   = @bemerkung "
                                + "      , IsAktiv     = @isAktiv "
                                + "      , ApoIK       = @apoIK "
                                + "WHERE        ApoGrNr     = @apoGrNr";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters.Add("@gruppenname", SqlDbType.VarChar, 200);
                cmd.Parameters.Add("@bemerkung", SqlDbType.VarChar, 200);
                cmd.Parameters.Add("@isAktiv", SqlDbType.Bit);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Parameters["@gruppenname"].Value = this.apoGruppenname;
                cmd.Parameters["@bemerkung"].Value = this.bemerkung;
                cmd.Parameters["@isAktiv"].Value = this.isAktiv;
                cmd.Parameters["@apoIK"].Value = this.apoIK;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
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


        // 2) insert in ApoGrpZuord
        public void addApothekenMitglied(Apotheke apotheke)
        {
            // Delegates with the pharmacy's IK.
            addApothekenMitglied(apotheke.ApoIK);
        }

        public void addApothekenMitglied(int apoIK)
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Positional insert into ApoGrpZuord (ApoGrNr, ApoIK); there is no check whether
                // the IK is already a member.
                cmd.CommandText = "INSERT INTO ApoGrpZuord VALUES (@apoGrNr, @apoIK)";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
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

        public void removeApothekeMitglied(Apotheke apotheke)
        {
            // Delegates with the pharmacy's IK.
            removeApothekenMitglied(apotheke.ApoIK);
        }

        public void removeAlleApothekengruppenMitglieder()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Removes every membership row but keeps the ApoGrp row itself, unlike Delete.
                cmd.CommandText = "DELETE FROM ApoGrpZuord WHERE ApoGrNr = @apoGrNr";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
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


        public void removeApothekenMitglied(int apoIK)
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Removes just this group/IK pair; if it does not exist nothing changes and no
                // error is raised.
                cmd.CommandText = "DELETE FROM ApoGrpZuord WHERE ApoGrNr = @apoGrNr AND ApoIK = @apoIK";

                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoGrNr"].Value = this.apoGrNr;
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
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

        public int getAnzahlMitglieder()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // Counts raw membership rows, including IKs without master data, so it can exceed
                // the length of ApothekenMitglieder.
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..ApoGrpZuord WHERE ApoGrNr = @apoGrNr";
                cmd.Parameters.Add("@apoGrNr", SqlDbType.Int);
                cmd.Parameters["@apoGrNr"].Value = this.ApoGrNr;
                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                // Logs the full exception, then rethrows with throw; so the original stack trace
                // is kept.
                Log.getInstance().error(this, "Exception bei Methode: getAnzahlMitglieder()" + "\n" + "\n" + e.ToString());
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

        #endregion

        public static bool isPseudoGruppeExisting(int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                cmd.CommandText = "SELECT COUNT(*) As Anzahl FROM ApoGrp WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                // True only for exactly one row: 0 rows or 2 and more rows both give false.
                return (Convert.ToInt32(cmd.ExecuteScalar()) == 1);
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

        public static void DoApoGruppennamenAktualisierungForPseudogruppen()
        {
            // true includes pseudo groups, and the private overload is called with false for the
            // active filter, so inactive groups are processed too.
            Apothekengruppe[] apothekengruppen = getAlleApothekenGruppen(true);
            foreach (Apothekengruppe apothekengruppe in apothekengruppen)
            {
                // Real groups (ApoIK 0) are left alone; only pseudo groups are renamed.
                if (!apothekengruppe.isEchteGruppe())
                {
                    // nun alle Apos in der Pseudogruppe auf dem aktuellen Stand aktualsieren
                    ApoKonfig.initialisiereApoIK(apothekengruppe.ApoIK);

                    // damit wird auch immer der letzte Name aktualsiert !
                    if (ApoKonfig.isNoStammdatenUpdateLikeApoName)
                    {
                        // The flag is read after the init call for this group's IK; when set, this
                        // group keeps its name and the loop moves on.
                        Log.getInstance().info("Apothekengruppe", "KEIN Update des 'Apothekennamens' der Pseudogruppen (wurde deaktiviert)!");
                        continue;
                    }

                    try
                    {
                        Apotheke apotheke = Apotheke.getAktuellestenApothekenDatensatzForApoIK(apothekengruppe.ApoIK);
                        // Takes the name from the latest master record for the IK and writes it
                        // back at once with Update.
                        apothekengruppe.ApoGruppenname = apotheke.ApoName;
                        // A missing IK or any other failure leaves this group unchanged and
                        // continues with the next one.
                        apothekengruppe.Update();
                    }
                    catch (ApothekenIKNotFoundException ae)
                    {
                        // Wir ignorieren diesen Fall einfach ...
                    }
                    catch (Exception e)
                    {
                        // nicht gefundene ApoIK's einfach ignorieren
                        // Wir machen es uns mal hier recht einfach, wenn IK in der Apothekengruppe
                        // eingetragen ist, aber kein Apothekenstammdatensatz vorhadnen ist ...
                    }
                }
            }

        }

        public static void DoKonsolidierung()
        {
            // die wirklich vorhandenen Apotheken (mit Datum) holen
            Apotheke[] apotheken = Apotheke.getDistincteApotheken();
            // nun die Gruppen holen
            Apothekengruppe[] apothekengruppen = getAlleApothekenGruppen(true);
            // Loads all groups, active and inactive, including pseudo groups.
            foreach (Apothekengruppe apothekengruppe in apothekengruppen)
            {
                // die Mitglieder holen
                int[] apoIKs = apothekengruppe.getApoIKApothekenMitglieder();
                // Example: a group with IKs 10 and 20 when only 10 is among the distinct
                // pharmacies: 20 is removed unless it is online, and the group stays with one
                // member.
                foreach (int apoIK in apoIKs)
                {
                    bool isApothekeExistiert = false;
                    // nun nach dem Mitlgied in der Apo - table suchen
                    for (int i = 0; i < apotheken.Length; i++)
                    {
                        if (apotheken[i].ApoIK == apoIK)
                        {
                            isApothekeExistiert = true;
                            break;
                        }
                    }

                    if (isApothekeExistiert == false)
                    { // dann alle gefundenen in der Gruppe entfernen
                        // ggf. PVS (Aufhoeren mit PE-Export ist auch ein ensolcher!)
                        if (!PrivatePublicOnlineKey.IsApothekeOnline(apoIK))
                        {
                            // Only IKs missing from the pharmacy list and not online are removed.
                            apothekengruppe.removeApothekenMitglied(apoIK);
                        }
                    }
                }

                // Counted after pruning, so groups that had no membership rows at all, including
                // pseudo groups without ApoGrpZuord rows, are deleted here too. The member
                // snapshot of the group objects is not refreshed.
                if (apothekengruppe.getAnzahlMitglieder() < 1)
                { // hat die Gruppe keine Apo mehr, auch die Gruppe entfernen
                    apothekengruppe.Delete();
                }
            }
        }

        public bool areAllApothekenMitgliederVorhanden(List<Apotheke> apothekenListe)
        {
            // Uses the snapshot taken at construction, not a fresh query; an empty snapshot
            // returns true for any list.
            foreach (Apotheke apotheke in apothekenGruppenMitglieder)
            {
                if (!apothekenListe.Contains(apotheke))
                {
                    return false;
                }
            }
            return true;
        }

        public bool areAllApothekenMitgliederOnline()
        {
            // Uses the property, so the members are reloaded before the online check.
            return PrivatePublicOnlineKey.AreAllApothekenOnline(ApothekenMitglieder);    
        }

        #region OverridesAndInterfaceImplementations

        public override bool Equals(object obj)
        {
            // The type must match exactly, so an instance of a subclass is never equal to a plain
            // Apothekengruppe.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            Apothekengruppe comparedApothekengruppe = (Apothekengruppe)obj;
            // Equal only when number and name both match; a null name on this object throws.
            return (this.ApoGrNr == comparedApothekengruppe.ApoGrNr
                    && this.ApoGruppenname.Equals(comparedApothekengruppe.ApoGruppenname));
        }

        public override int GetHashCode()
        {
            // Built from the same two values as Equals, so equal objects hash alike. Example: 12
            // and "Nord" hash the string "12Nord".
            return (this.ApoGrNr.ToString() + this.ApoGruppenname).GetHashCode();
        }
        public int CompareTo(object obj)
        {
            // Compares by name only, so two groups with the same name compare as 0 even when
            // Equals is false; an argument of another type throws InvalidCastException.
            return this.ApoGruppenname.CompareTo(((Apothekengruppe)obj).ApoGruppenname);
        }

        #endregion
    }


}
