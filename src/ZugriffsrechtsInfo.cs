/*
 * Holds one user's or user group's access rights for a single function number, including the list
 * of Apothekengruppe numbers the function may run for, and writes such rights back to the
 * database. The user and group constructors load that list from RechteBenutzerGrp joined with
 * RechteBenutzerGrp4ApoGrp, but only when isExecuting is true. For a user, every group returned by
 * Benutzergruppe.getAlleBenutzerGruppenEinesBenutzers is read in turn, so the results of all
 * groups are merged into one list without duplicates. The check methods treat an empty list as no
 * restriction, provided executing is allowed. The static Update replaces one group's rows in both
 * tables inside a transaction, and Konsolidierung deletes rows whose IsExec is 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class ZugriffsrechtsInfo
    {
        private readonly int funcNr;
        /// <summary>
        /// Set to the user's number by the user constructors and to -1 by the group constructors;
        /// within this class only ToString reads it.
        /// </summary>
        private readonly int benutzerNr;
        /// <summary>
        /// Set to -1 by the user constructor and to the group's number by the group constructors;
        /// like benutzerNr, it is only read by ToString.
        /// </summary>
        private readonly int benutzergruppenNr;

        /// <summary>
        /// The only flag that can change after construction, through IsExecutingAllowed; every
        /// check method requires it to be true.
        /// </summary>
        private bool isExecuting;
        /// <summary>
        /// Every public constructor passes true for this and the three flags below, so these four
        /// flags are true on each instance.
        /// </summary>
        private readonly bool isReading;
        private readonly bool isWriting;
        private readonly bool isPrinting;
        private readonly bool isExporting;

        /// <summary>
        /// An empty list means every group is allowed to isApothekengruppeAllowed and
        /// areAllApothekengruppenAllowed. The loaders add each number at most once, but
        /// addAllowedApothekengruppe does not check for duplicates.
        /// </summary>
        private List<int> allowedApothekenGrpNrListe = new List<int>();


        // ###########################################################################################


        private ZugriffsrechtsInfo(int funcNr, bool isExecuting, bool isReading, bool isWriting, bool isPrinting, bool isExporting)
        {
            // Only isExecuting varies between callers; each public constructor chains here with
            // read, write, print and export all set to true.
            this.funcNr = funcNr;
            this.isExecuting = isExecuting;
            this.isReading = isReading;
            this.isWriting = isWriting;
            this.isPrinting = isPrinting;
            this.isExporting = isExporting;
        }


        /// <summary>
        /// benutzer must not be null, because its BenutzerNr is read while the arguments for the
        /// chained constructor are built.
        /// </summary>
        public ZugriffsrechtsInfo(int funcNr, Benutzer benutzer, bool isExecuting) :
            this(funcNr, benutzer.BenutzerNr, isExecuting)
        {
        }


        public ZugriffsrechtsInfo(int funcNr, int benutzerNr, bool isExecuting) :
            this(funcNr, isExecuting, true, true, true, true)
        {
            this.benutzergruppenNr = -1;
            this.benutzerNr = benutzerNr;

            // If executing is not allowed, the database is not queried and the list stays empty;
            // the check methods still return false because they also require IsExecutingAllowed.
            if (isExecuting)
            {
                this.initialisiereAllowedApothekenGruppenForBenutzerNr(benutzerNr);
            }
        }


        public ZugriffsrechtsInfo(int funcNr, bool isExecuting, Benutzergruppe benutzergruppe) :
            this(funcNr, isExecuting, true, true, true, true)
        {
            this.benutzerNr = -1;
            this.benutzergruppenNr = benutzergruppe.BenutzerGrpNr;

            // Same rule as the user constructor: the list is loaded only when executing is
            // allowed.
            if (isExecuting)
            {
                this.initialisiereAllowedApothekenGruppenForBenutzergruppe(benutzergruppe);
            }
        }


        public ZugriffsrechtsInfo(int funcNr, bool isExecuting, int benutzergruppenNr) :
            this(funcNr, isExecuting, true, true, true, true)
        {
            this.benutzerNr = -1;
            this.benutzergruppenNr = benutzergruppenNr;

            if (isExecuting)
            {
                this.initialisiereAllowedApothekenGruppenForBenutzergruppenNr(benutzergruppenNr);
            }
        }


        /// <summary>
        /// The given list is kept by reference, not copied, so later changes by the caller show up
        /// in this object. benutzerNr and benutzergruppenNr stay at 0.
        /// </summary>
        public ZugriffsrechtsInfo(int funcNr, bool isExecuting, List<int> allowedApothekengruppenNrnListe) :
            this(funcNr, isExecuting, true, true, true, true)
        {
            this.allowedApothekenGrpNrListe = allowedApothekengruppenNrnListe;
        }


        // --------------------------------------------------------------------


        public int FuncNr
        {
            get { return this.funcNr; }
        }

        public bool IsAllAllowed
        {
            // Since the other four flags are always true, this effectively equals isExecuting.
            get { return this.isExecuting && this.isReading && this.isWriting && this.isPrinting && this.isExporting; }
        }

        public bool IsExecutingAllowed
        {
            get { return this.isExecuting; }
            // Changing the flag later neither reloads nor clears the Apothekengruppe list.
            set { this.isExecuting = value; }
        }

        public bool IsReadAllowed
        {
            get { return this.isReading; }
        }

        public bool IsWritingAllowed
        {
            get { return this.isWriting; }
        }

        public bool IsPrintingAllowed
        {
            get { return this.isPrinting; }
        }

        public bool IsExportingAllowed
        {
            get { return this.isExporting; }
        }


        public int[] AllowedApothekengruppenNrn
        {
            // Returns a new array each time, so changes to it do not affect this object, unlike
            // the list property below.
            get { return allowedApothekenGrpNrListe.ToArray(); }
        }

        public List<int> AllowedApothekengruppenNrnListe
        {
            // Returns the live list, so callers who change it change this object's rights
            // directly.
            get { return allowedApothekenGrpNrListe; }
        }


        // ###########################################################################################


        public void printInfo()
        {
            Console.WriteLine("FuncNr: " + this.FuncNr.ToString() +
                              "  IsExec: " + this.IsExecutingAllowed.ToString() +
                              "  IsAllAllowed: " + this.IsAllAllowed.ToString() +
                              "   AllowedApothekengruppenNrn: " + this.getAllowedApothekengruppenNrnAsString());
        }

        private string getAllowedApothekengruppenNrnAsString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (int apoGrNr in this.AllowedApothekengruppenNrnListe)
            {
                // The separator goes before every element except the first; for the list [3, 7]
                // the result is "3, 7", and an empty list gives "".
                if (sb.Length == 0)
                {
                    sb.Append(apoGrNr.ToString());
                }
                else
                {
                    sb.Append(", " + apoGrNr.ToString());
                }
            }

            return sb.ToString();
        }

        public void addAllowedApothekengruppe(Apothekengruppe apothekengruppe)
        {
            // No duplicate check is made here. Because List.Remove removes only the first match, a
            // number added twice stays allowed after a single removeAllowedApothekengruppe call.
            this.allowedApothekenGrpNrListe.Add(apothekengruppe.ApoGrNr);
        }


        public bool removeAllowedApothekengruppe(Apothekengruppe apothekengruppe)
        {
            // Returns whether an entry was found and removed.
            if (this.allowedApothekenGrpNrListe.Contains(apothekengruppe.ApoGrNr))
            {
                this.allowedApothekenGrpNrListe.Remove(apothekengruppe.ApoGrNr);
                return true;
            }

            return false;
        }


        public bool areAllApothekengruppenAllowed()
        {
            // True only for the unrestricted case. A list that the loader filled with every active
            // group number is not empty, so the result is false even though each group is allowed.
            return (this.allowedApothekenGrpNrListe.Count == 0) && this.IsExecutingAllowed;
        }


        public bool isApothekengruppeAllowed(Apothekengruppe apothekengruppe)
        {
            // With the list [3, 7] and executing allowed, group 7 gives true and group 5 gives
            // false; with an empty list, every group gives true.
            return this.IsExecutingAllowed && (this.allowedApothekenGrpNrListe.Contains(apothekengruppe.ApoGrNr) || this.allowedApothekenGrpNrListe.Count == 0);
        }


        private void initialisiereAllowedApothekenGruppenForBenutzerNr(int benutzerNr)
        {
            // Each group the user belongs to is loaded one after another into the same list, so
            // the user ends up with the union of the groups' allowed Apothekengruppen.
            Benutzergruppe[] benutzergruppen = Benutzergruppe.getAlleBenutzerGruppenEinesBenutzers(benutzerNr, true);

            foreach (Benutzergruppe bgr in benutzergruppen)
            {
                this.initialisiereAllowedApothekenGruppenForBenutzergruppe(bgr);
            }
        }


        private void initialisiereAllowedApothekenGruppenForBenutzergruppe(Benutzergruppe benutzergruppe)
        {
            this.initialisiereAllowedApothekenGruppenForBenutzergruppenNr(benutzergruppe.BenutzerGrpNr);
        }


        private void initialisiereAllowedApothekenGruppenForBenutzergruppenNr(int benutzergruppenNr)
        {
            // Fetched before the query and used only when the 999999999 marker row appears, to
            // expand it into every active group number.
            Apothekengruppe[] alleApoGruppen = Apothekengruppe.getAlleAktivenApothekenGruppen();

            // -----------------------------------------

            SqlConnection conn = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // CommandTimeout is in seconds.
                cmd.CommandTimeout = 240;

                // The LEFT OUTER JOIN returns one row per RechteBenutzerGrp4ApoGrp entry for this
                // group and function. If the RechteBenutzerGrp row has no such entries, a single
                // row comes back with ApoGrpNr replaced by 999999999, which the loop below reads
                // as "all active groups". If there is no RechteBenutzerGrp row, nothing comes
                // back.
                cmd.CommandText = "SELECT " +
                                     "         IsNull(A.ApoGrpNr, " + 999999999 + ") AS ApoGrpNr " +
                                     "       , B.IsExec " +
                                     "   FROM " +
                                     "        RechteBenutzerGrp B LEFT OUTER JOIN RechteBenutzerGrp4ApoGrp A " +
                                     "      ON " +
                                     "            A.BenutzerGrpNr = B.BenutzerGrpNr " +
                                     "        AND A.FuncNr        = B.FuncNr " +
                                     " WHERE " +
                                     "        B.BenutzerGrpNr = @benutzerGrpNr " +
                                     "    AND B.FuncNr = @funcNr";

                cmd.Parameters.Add("@funcNr", SqlDbType.Int);
                cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
                cmd.Parameters["@funcNr"].Value = this.funcNr;
                cmd.Parameters["@benutzerGrpNr"].Value = benutzergruppenNr;

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                int indexApoGrpNr = reader.GetOrdinal("ApoGrpNr");
                int indexIsExec = reader.GetOrdinal("IsExec");

                // No rows means this group contributes nothing, and entries already added from
                // other groups are left as they are.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        int apoGrpNr = reader.GetInt32(indexApoGrpNr);
                        bool isExec = reader.GetBoolean(indexIsExec);

                        // A row with IsExec false ends reading for this group only; any numbers
                        // added from earlier rows or groups stay in the list.
                        if (isExec == false)
                        {
                            break;
                        }
                        else
                        {
                            // 999999999 can only come from the IsNull in the query, that is, a
                            // group with no RechteBenutzerGrp4ApoGrp entries for this function.
                            if (apoGrpNr == 999999999)
                            {
                                // alle Apothekengruppen zugelassen
                                foreach (Apothekengruppe ag in alleApoGruppen)
                                {
                                    if (!this.allowedApothekenGrpNrListe.Contains(ag.ApoGrNr))
                                    {
                                        this.allowedApothekenGrpNrListe.Add(ag.ApoGrNr);
                                    }
                                }

                                // All active groups are now in the list, so the remaining rows
                                // cannot add anything new.
                                break;
                            }
                            else
                            {
                                if (!this.allowedApothekenGrpNrListe.Contains(apoGrpNr))
                                {
                                    this.allowedApothekenGrpNrListe.Add(apoGrpNr);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Logs the error and rethrows it. The finally block still closes the reader and
                // connection, and the caller's constructor fails.
                Log.getInstance().error(this, "Exception bei Methode: initialisiereAllowedApothekenGruppenForBenutzergruppenNr():\n\n" + e1.ToString());

                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        /// <summary>
        /// Replaces the rights of one user group for one function. It sets or creates the
        /// RechteBenutzerGrp row, deletes that group's RechteBenutzerGrp4ApoGrp rows, then inserts
        /// one row for each given name that matches an active Apothekengruppe. All steps share one
        /// transaction.
        /// </summary>
        public static void Update(int funcNr, int benutzerGruppenNr, bool isAllowedExecuting, string[] allowedApothekengruppenNamen)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlTransaction transaction = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                // Everything in this method runs inside this transaction, so a failure in any step
                // leaves both tables as they were.
                transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;

                // -----------------------------------------------------

                cmd.CommandText = "UPDATE RechteBenutzerGrp SET IsExec = @isAllowedExecuting " +
                                  "WHERE FuncNr = @funcNr AND BenutzerGrpNr = @benutzerGruppenNr";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@isAllowedExecuting", SqlDbType.Bit);
                cmd.Parameters.Add("@funcNr", SqlDbType.Int);
                cmd.Parameters.Add("@benutzerGruppenNr", SqlDbType.Int);

                cmd.Parameters["@isAllowedExecuting"].Value = isAllowedExecuting;
                cmd.Parameters["@funcNr"].Value = funcNr;
                cmd.Parameters["@benutzerGruppenNr"].Value = benutzerGruppenNr;
                cmd.Prepare();

                // A RechteBenutzerGrp row is inserted only when no row was updated and executing
                // is being granted. Revoking rights for a group that has no row therefore writes
                // nothing.
                if ((cmd.ExecuteNonQuery() < 1) && isAllowedExecuting)
                {
                    // This INSERT has no column list, so it depends on the table's column order.
                    // FuncNr and BenutzerGrpNr come first, and the flag fills all five remaining
                    // values.
                    cmd.CommandText = "INSERT INTO RechteBenutzerGrp "               +
                                      "VALUES (@funcNr, @benutzerGruppenNr, "        +
                                      "        @isAllowedExecuting, "                +
                                      "        @isAllowedExecuting, "                +
                                      "        @isAllowedExecuting, "                +
                                      "        @isAllowedExecuting, "                +
                                      "        @isAllowedExecuting" + ")";
                    // Clear drops the UPDATE parameters, so every parameter of the INSERT must be
                    // added again before calling Prepare.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@funcNr", SqlDbType.Int);
                    cmd.Parameters.Add("@benutzerGruppenNr", SqlDbType.Int);
                    cmd.Parameters.Add("@isAllowedExecuting", SqlDbType.Bit);

                    cmd.Parameters["@funcNr"].Value = funcNr;
                    cmd.Parameters["@benutzerGruppenNr"].Value = benutzerGruppenNr;
                    cmd.Parameters["@isAllowedExecuting"].Value = isAllowedExecuting;
                    cmd.Prepare();

                    cmd.ExecuteNonQuery();
                }

                // -----------------------------------------------------

                cmd.CommandText = "DELETE FROM RechteBenutzerGrp4ApoGrp " +
                                  "WHERE FuncNr = @funcNr AND BenutzerGrpNr = @benutzerGruppenNr";
                // Existing entries are always deleted first, so the call replaces the list rather
                // than merging into it. If no names are inserted afterwards, the loader sees the
                // 999999999 fallback and allows all active groups.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@funcNr", SqlDbType.Int);
                cmd.Parameters.Add("@benutzerGruppenNr", SqlDbType.Int);

                cmd.Parameters["@funcNr"].Value = funcNr;
                cmd.Parameters["@benutzerGruppenNr"].Value = benutzerGruppenNr;
                cmd.Prepare();

                cmd.ExecuteNonQuery();

                // Entries are written only when executing is granted. A null names array leaves no
                // entries, which the loader reads as all active groups.
                if (isAllowedExecuting && allowedApothekengruppenNamen != null)
                {
                    Apothekengruppe[] alleApoGruppen = Apothekengruppe.getAlleAktivenApothekenGruppen();
                    cmd.CommandText = "";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@funcNr", SqlDbType.Int).Value = funcNr;
                    cmd.Parameters.Add("@benutzerGruppenNr", SqlDbType.Int).Value = benutzerGruppenNr;
                    // Each matched name gets its own numbered parameter. For names matching groups
                    // 4 and 9, the text holds two INSERTs that use @apoGrNr0 = 4 and @apoGrNr1 =
                    // 9.
                    int apoGrParamIndex = 0;

                    foreach (String apoGrName in allowedApothekengruppenNamen)
                    {
                        foreach (Apothekengruppe apoGr in alleApoGruppen)
                        {
                            // string.Equals(string) compares case-sensitively. A name that matches
                            // no active group is skipped silently, and a name shared by several
                            // groups inserts one row for each of them.
                            if (apoGr.ApoGruppenname.Equals(apoGrName))
                            {
                                string apoGrParamName = "@apoGrNr" + apoGrParamIndex.ToString();
                                apoGrParamIndex++;

                                cmd.CommandText += "INSERT INTO RechteBenutzerGrp4ApoGrp VALUES " +
                                                    "(" +
                                                         "@funcNr, " +
                                                         "@benutzerGruppenNr, " +
                                                         apoGrParamName +
                                                    ")";
                                cmd.Parameters.Add(apoGrParamName, SqlDbType.Int).Value = apoGr.ApoGrNr;
                            }
                        }
                    }

                    // All the INSERTs run as one batch. If no name matched, the command text stays
                    // empty and nothing is run.
                    if (cmd.CommandText.Length > 0)
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                // If an exception reaches the catch block, Commit is never called. Disposing the
                // uncommitted transaction in the finally block rolls it back.
                transaction.Commit();
            }
            catch (Exception e1)
            {
                Log.getInstance().error("ZugriffsrechteInfo", "Exception bei Methode: Update():\n\n" + e1.ToString());

                throw;
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        /// <summary>
        /// Deletes every RechteBenutzerGrp row with IsExec = 0 in one statement and leaves
        /// RechteBenutzerGrp4ApoGrp untouched. For the loader this changes nothing: it stopped at
        /// such a row before and now finds no row, and in both cases the group adds no numbers.
        /// </summary>
        public static void Konsolidierung()
        {
            Log.getInstance().debug("ZugriffsrechteInfo", "Executing Methode Konsolidierung() ...");

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;

                cmd.CommandText = "DELETE FROM RechteBenutzerGrp WHERE IsExec = 0";
                cmd.ExecuteNonQuery();

                Log.getInstance().debug("ZugriffsrechteInfo", "Konsolidierung erfolgreich!");
            }
            catch (Exception e1)
            {
                Log.getInstance().error("ZugriffsrechteInfo", "Exception bei Methode: Konsolidierung():\n\n" + e1.ToString());

                throw;
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        // ###########################################################################################


        public override String ToString()
        {
            // Only the function, user and group numbers and the read and execute flags are shown;
            // the Apothekengruppe list appears only in printInfo.
            return "FuncNr: " + this.funcNr.ToString() +
                   ",  benutzerNr: " + this.benutzerNr.ToString() +
                   ",  benutzergruppenNr: " + this.benutzergruppenNr.ToString() +
                   ", isReading: " + this.isReading.ToString() +
                   ", isExecuting: " + this.isExecuting.ToString();
        }
    }
}
