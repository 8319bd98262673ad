/*
 * Maps rows of the Stamm..Betriebsstaetten table to read-only objects and offers static methods to
 * read, insert, update, delete and export them; each database method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM and closes it in its finally block. It also keeps
 * process-wide static state: three autocomplete lists for name, street and place, built lazily by
 * one query, and a dictionary of short records keyed by BetriebsNr, which
 * fillBetriebsstaettenCache loads and updateBetriebsstaettenCache keeps current after edits.
 * Record locking uses the BearbeitetAm/BearbeitetVon columns as a stamp: isLockRecordFirst checks
 * and claims a row, isLockRecordContinue renews the claim and isUnLockRecord writes a stamp back.
 * Exceptions are logged and rethrown, while a write that changes no row shows a warning box and
 * returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// An instance has only getters, so its values are fixed once the constructor has run; to save
    /// changed data, a caller builds a new instance and calls doInsertBetriebsstaetten or
    /// doUpdateBetriebsstaetten on it.
    /// </summary>
    public class Betriebsstaetten
    {
        /// <summary>
        /// Line separator used by getStempel to join the lines of the address block.
        /// </summary>
        private const string NL = "\n";

        /// <summary>
        /// Passed as a byte to doInsertUpdateBetriebsstaetten; the constant values 1 and 2 fit a
        /// byte, so the implicit conversion compiles and the switch cases there match them.
        /// </summary>
        public const int MODE_INSERT = 1;
        public const int MODE_UPDATE = 2;

        private string betriebsNr;
        private string bezeichnung;
        private string strasse;
        private string plz;
        private string ort;
        private string telefon;
        private string fax;
        private string eMail;
        private string bemerkung;
        /// <summary>
        /// AngelegtAm and BearbeitetAm values at or before SqlDateTime.MinValue (1753-01-01) are
        /// written to the database as NULL, so default(DateTime) stands for "no date" on the way
        /// in.
        /// </summary>
        private DateTime angelegtAm;
        private int angelegtVon;
        private DateTime bearbeitetAm;
        /// <summary>
        /// BearbeitetAm and BearbeitetVon also serve as the lock stamp that isLockRecordFirst,
        /// isLockRecordContinue and isUnLockRecord read and write.
        /// </summary>
        private int bearbeitetVon;

        /// <summary>
        /// Shared by every caller of the getters below; null means not loaded yet, and
        /// fillAutoCompleteDaten creates all three together.
        /// </summary>
        private static AutoCompleteStringCollection autoCompleteBezeichnung = null;
        private static AutoCompleteStringCollection autoCompleteStrasse = null;
        private static AutoCompleteStringCollection autoCompleteOrt = null;

        /// <summary>
        /// Set to true only after fillBetriebsstaettenCache has read every row without error; it is
        /// public and writable, so code outside this class can also change it.
        /// </summary>
        public static bool isBetriebsstaettenCacheFilled = false;

        /// <summary>
        /// Keyed by BetriebsNr; filled by fillBetriebsstaettenCache and patched in place by
        /// updateBetriebsstaettenCache, so it reflects the table only as far as callers report
        /// their changes.
        /// </summary>
        public static Dictionary<string, BetriebsstaettenSatz> betriebsstaettenCacheDIC = new Dictionary<string, BetriebsstaettenSatz>();
        /// <summary>
        /// Short cache record with settable properties, so updateBetriebsstaettenCache can change
        /// an entry without replacing it in the dictionary.
        /// </summary>
        public class BetriebsstaettenSatz 
        {
            public BetriebsstaettenSatz(string betriebsNr, string bezeichnung, string strasse, string plz, string ort)
            {
                this.BetriebsNr = betriebsNr;
                this.Bezeichnung = bezeichnung;
                this.Strasse = strasse;
                this.Plz = plz;
                this.Ort = ort;
            }

            public string BetriebsNr { get; set; }
            public string Bezeichnung { get; set; }
            public string Strasse { get; set; }
            public string Plz { get; set; }
            public string Ort { get; set; }
        }

        /// <summary>
        /// Stores all thirteen values as given; nothing is checked or trimmed here, so null strings
        /// pass through unchanged.
        /// </summary>
        public Betriebsstaetten(string betriebsNr, string bezeichnung, string strasse, string plz, string ort, string telefon, string fax,
                                    string eMail, string bemerkung, DateTime angelegtAm, int angelegtVon, DateTime bearbeitetAm, int bearbeitetVon)
        {
            this.betriebsNr = betriebsNr;
            this.bezeichnung = bezeichnung;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.telefon = telefon;
            this.fax = fax;
            this.eMail = eMail;
            this.bemerkung = bemerkung;
            this.angelegtAm = angelegtAm;
            this.angelegtVon = angelegtVon;
            this.bearbeitetAm = bearbeitetAm;
            this.bearbeitetVon = bearbeitetVon;
        }

        public string BetriebsNr { get { return betriebsNr; } }
        public string Bezeichnung { get { return bezeichnung; } }
        public string Strasse { get { return strasse; } }
        public string Plz { get { return plz; } }
        public string Ort { get { return ort; } }
        public string Telefon { get { return telefon; } }
        public string Fax { get { return fax; } }
        public string EMail { get { return eMail; } }
        public string Bemerkung { get { return bemerkung; } }
        public DateTime AngelegtAm { get { return angelegtAm; } }
        public int AngelegtVon { get { return angelegtVon; } }
        public DateTime BearbeitetAm { get { return bearbeitetAm; } }
        public int BearbeitetVon { get { return bearbeitetVon; } }

        /// <summary>
        /// Only bezeichnung is trimmed, ort is appended as stored; bezeichnung must not be null,
        /// since Trim is called on it.
        /// </summary>
        public override string ToString()
        {
            // 1. Bezeichnung (Pflichtfeld)
            // 2. Ort (Optional: ein ", " noch mit davor)
           return bezeichnung.Trim() + Tools.IIFString(string.IsNullOrEmpty(ort), "", ", " + ort);
        }

        /// <summary>
        /// Builds a multi-line address stamp: name, street, "Plz Ort" and "Tel. ..." if a phone
        /// number exists. Plz and Ort are joined and trimmed together, so an empty Plz leaves just
        /// the place; the final Trim drops trailing separators, e.g. an empty phone yields
        /// "Name\nStreet\n12345 Town" without a closing newline. An empty street still leaves an
        /// empty middle line. Telefon must not be null because its Length is read.
        /// </summary>
        public string getStempel()
        {
            return (Bezeichnung.Trim() + NL +
                       Strasse + NL +
                       (Plz + " " + Ort).Trim() + NL +
                       (Telefon.Length > 0 ? "Tel. " + Telefon : "")).Trim();
        }

        /// <summary>
        /// The three getters share one loader; whichever is called first triggers the query that
        /// fills all three lists, and later calls return the stored collections without touching
        /// the database.
        /// </summary>
        public static AutoCompleteStringCollection getAutoCompleteBezeichnung() 
        {
            // Checks only its own field, but fillAutoCompleteDaten rebuilds all three lists, so a
            // call here also replaces the street and place collections.
            if (autoCompleteBezeichnung == null) 
            {
                fillAutoCompleteDaten();
            }

            return autoCompleteBezeichnung;
        }

        public static AutoCompleteStringCollection getAutoCompleteStrasse() 
        {
            if (autoCompleteStrasse == null) 
            {
                fillAutoCompleteDaten();
            }

            return autoCompleteStrasse;
        }

        public static AutoCompleteStringCollection getAutoCompleteOrt() 
        {
            if (autoCompleteOrt == null) 
            {
                fillAutoCompleteDaten();
            }

            return autoCompleteOrt;
        }

        /// <summary>
        /// Reads name, street and place of every row and builds three duplicate-free autocomplete
        /// lists; streets are shortened to the part before the house number. Empty values are
        /// skipped. The lists are replaced on each call, not merged.
        /// </summary>
        private static void fillAutoCompleteDaten()
        {
            SqlConnection sqlConn = null;
            SqlDataReader dr = null;
            bool bezeichnungDuplikat, strasseDuplikat, ortDuplikat;
            string bezeichnung, strasse, ort;
            int i;

            // The old collections are emptied before new ones are assigned, so a control still
            // holding the previous instance sees an empty list instead of stale entries.
            if (autoCompleteBezeichnung != null)
            {
                autoCompleteBezeichnung.Clear();
            }
            if (autoCompleteStrasse != null) 
            {
                autoCompleteStrasse.Clear();
            }
            if (autoCompleteOrt != null) 
            {
                autoCompleteOrt.Clear();
            }            
            autoCompleteBezeichnung = new AutoCompleteStringCollection();
            autoCompleteStrasse = new AutoCompleteStringCollection();
            autoCompleteOrt = new AutoCompleteStringCollection();            

            try
            {
                // The connection is created before the try-block's query so that the finally block
                // can close it whenever it was obtained.
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();

                sqlcmd.CommandText = "SELECT\n" +
                                     "   Bezeichnung\n" +
                                     " , Strasse\n" +
                                     " , Plz\n" +
                                     " , Ort\n" +
                                     "FROM\n" +
                                     "   Stamm..Betriebsstaetten";

                dr = sqlcmd.ExecuteReader();

                while (dr.Read())
                {
                    bezeichnung = Tools.getStringField(dr, "Bezeichnung");
                    strasse = Tools.getStringField(dr, "Strasse");
                    ort = Tools.getStringField(dr, "Ort");

                    // Hausnummer von Strasse abtrennen
                    i = strasse.LastIndexOf(' ');
                    // i > 0 keeps a value whose only space is at position 0 from being cut to an
                    // empty string; -1 (no space) leaves the text unchanged.
                    if (i > 0)
                    {
                        strasse = strasse.Substring(0, i);
                    }

                    // Sicher stellen, dass Hausnummer von
                    // Strasse abgetrennt wurde.
                    bool testIsnumeric = false;
                    // Removes trailing characters as long as Tools.IsNumeric accepts the last one,
                    // trimming after each step, e.g. "Hauptstr. 12" gives "Hauptstr. 1" and then
                    // "Hauptstr.", and "Ring12" (no space) gives "Ring".
                    do
                    {
                        if(strasse.Length > 0 && Tools.IsNumeric(strasse.Substring(strasse.Length - 1, 1)))
                        {
                            strasse = strasse.Remove(strasse.Length - 1).Trim();
                            testIsnumeric = true;
                        }
                        else
                        {
                            testIsnumeric = false;
                        }
                    } while (testIsnumeric);


                    // Collection mit Bezeichnungen aufbauen
                    if (bezeichnung.Length > 0)
                    {
                        // Duplicates are found by a linear scan with exact, case-sensitive string
                        // equality, so "Ort" and "ort" both end up in the list and the cost grows
                        // with the square of the number of distinct values.
                        bezeichnungDuplikat = false;
                        foreach (string item in autoCompleteBezeichnung)
                        {
                            if (item == bezeichnung)
                            {
                                bezeichnungDuplikat = true;
                                break;
                            }
                        }
                        if (!bezeichnungDuplikat)
                        {
                            autoCompleteBezeichnung.Add(bezeichnung);
                        }
                    }


                    // Collection mit Strassen aufbauen
                    if (strasse.Length > 0 )
                    {
                        // Same exact-match duplicate check for the shortened street name; streets
                        // that differ only in their house number collapse into one entry here.
                        strasseDuplikat = false;
                        foreach (string item in autoCompleteStrasse)
                        {
                            if (item == strasse)
                            {
                                strasseDuplikat = true;
                                break;
                            }
                        }
                        if (!strasseDuplikat)
                        {
                            autoCompleteStrasse.Add(strasse);
                        }
                    }


                    // Collection mit Orten aufbauen
                    if (ort.Length > 0)
                    {
                        // Same duplicate check for places; Ort is not shortened or trimmed before
                        // comparison.
                        ortDuplikat = false;
                        foreach (string item in autoCompleteOrt)
                        {
                            if (item == ort)
                            {
                                ortDuplikat = true;
                                break;
                            }
                        }
                        if (!ortDuplikat)
                        {
                            autoCompleteOrt.Add(ort);
                        }
                    }
                }
                // Returning from inside try still runs the finally block, which closes reader and
                // connection.
                return;
			}
			catch (Exception e)
			{
				// The three collections were assigned before the try block, so after a failure
				// they stay non-null and partly filled, and the getters return them later without
				// retrying the query.
				Log.getInstance().error("Betriebsstätte", "Exception bei Methode: fillAutoCompleteDaten():" + "\n" + "\n" + e.ToString());
				throw;
			}
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
        }


        /// <summary>
        /// Adds one record's name, street and place to the autocomplete lists if they are not
        /// already there; it does nothing before the lists have been loaded, using
        /// autoCompleteBezeichnung as the marker since all three are created together. Unlike
        /// fillAutoCompleteDaten it adds the street as stored, without removing the house number.
        /// </summary>
        private static void updateAutoCompleteDaten(Betriebsstaetten betriebsstaetten)
        {
            if (autoCompleteBezeichnung == null) 
            {
                return;
            }

            // Collection mit Bezeichnungen aktualisieren
            if (betriebsstaetten.Bezeichnung.Length > 0 &&
                !autoCompleteBezeichnung.Contains(betriebsstaetten.Bezeichnung))
            {
                autoCompleteBezeichnung.Add(betriebsstaetten.Bezeichnung);
            }

            // Collection mit Strassen aufbauen
            if (betriebsstaetten.Strasse.Length > 0 &&
                !autoCompleteStrasse.Contains(betriebsstaetten.Strasse))
            {
                autoCompleteStrasse.Add(betriebsstaetten.Strasse);
            }

            // Collection mit Orten aufbauen
            if (betriebsstaetten.Ort.Length > 0 &&
                !autoCompleteOrt.Contains(betriebsstaetten.Ort))
            {
                autoCompleteOrt.Add(betriebsstaetten.Ort);
            }
        }


        /// <summary>
        /// Reloads the BetriebsNr-keyed dictionary from the whole table with name, street, postcode
        /// and place of each row.
        /// </summary>
        public static void fillBetriebsstaettenCache() 
        {
            SqlConnection sqlConn = null;
            SqlDataReader dr = null;

            // Clearing and resetting the flag first means that while the load runs, or after it
            // fails, isBetriebsstaettenCacheFilled is false.
            betriebsstaettenCacheDIC.Clear();
            isBetriebsstaettenCacheFilled = false;

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();

                sqlcmd.CommandText = "SELECT\n" +
                                     "   BS.BetriebsNr\n" +
                                     " , BS.Bezeichnung\n" +
                                     " , BS.Strasse\n" +
                                     " , BS.Plz\n" +
                                     " , BS.Ort\n" +
                                     "FROM\n" +
                                     "   Stamm..Betriebsstaetten BS";

                dr = sqlcmd.ExecuteReader();

                while (dr.Read())
                {
                    string betriebsNr = Tools.getStringField(dr, "BetriebsNr");

                    BetriebsstaettenSatz bs = new BetriebsstaettenSatz(betriebsNr,
                                                                Tools.getStringField(dr, "Bezeichnung"),
                                                                Tools.getStringField(dr, "Strasse"),
                                                                Tools.getStringField(dr, "Plz"),
                                                                Tools.getStringField(dr, "Ort"));

                    // Dictionary.Add throws ArgumentException on a BetriebsNr that is already
                    // present; the catch below logs and rethrows, leaving the flag false and the
                    // dictionary holding only the rows read so far.
                    betriebsstaettenCacheDIC.Add(betriebsNr, bs);
                }

                // Setting dr to null after closing it keeps the finally block from closing the
                // reader a second time.
                dr.Close();
                dr = null;
                isBetriebsstaettenCacheFilled = true;
            }
            catch (Exception e)
            {
                Log.getInstance().error("fillBetriebsstaettenCache", "Fehler beim Ermitteln der gecachten Betriebsstaettendaten", e);
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
        }


        /// <summary>
        /// Patches the cache after a record was saved: betriebsNr is the number the entry was
        /// stored under, aktBetriebsNr the number it has now. When the numbers differ, the old key
        /// is removed; then, if a new number and a record are given, an existing entry is updated
        /// in place or a new one is added.
        /// </summary>
        public static void updateBetriebsstaettenCache(string betriebsNr, string aktBetriebsNr, Betriebsstaetten betriebsstaetten)
        {
            // BetriebsNr aktualisieren (Key im Dictionary)
            if (betriebsNr != aktBetriebsNr) 
            {
                // Removing a key that is not present is a no-op for Dictionary.Remove, so this is
                // harmless for numbers that were never cached.
                betriebsstaettenCacheDIC.Remove(betriebsNr);                
            }

            // With an empty new number or a null record only the removal above takes effect, e.g.
            // ("A1", "", null) just drops "A1" from the cache.
            if (string.IsNullOrEmpty(aktBetriebsNr) || betriebsstaetten == null) 
            {
                return;
            }

            // SatzDaten aktualisieren im Dictionary
            BetriebsstaettenSatz bsSatz = null;
            // The lookup uses betriebsNr; after a number change that key was just removed, so the
            // else branch runs. Example: ("A1", "B2", rec) removes "A1", finds nothing, and adds a
            // new entry under "B2"; ("A1", "A1", rec) finds "A1" and overwrites its four fields.
            if (betriebsstaettenCacheDIC.TryGetValue(betriebsNr, out bsSatz))
            {
                bsSatz.Bezeichnung = betriebsstaetten.Bezeichnung;
                bsSatz.Strasse = betriebsstaetten.Strasse;
                bsSatz.Plz = betriebsstaetten.Plz;
                bsSatz.Ort = betriebsstaetten.Ort;
            }
            else
            {
                // Unbekannte BetriebsNr
                bsSatz = new BetriebsstaettenSatz(aktBetriebsNr, betriebsstaetten.Bezeichnung, betriebsstaetten.Strasse, betriebsstaetten.Plz, betriebsstaetten.Ort);
                // Any exception from Add, such as the key already existing, is caught and ignored,
                // so in that case the existing entry keeps its old values.
                try
                {
                    betriebsstaettenCacheDIC.Add(aktBetriebsNr, bsSatz);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Looks only at the in-memory dictionary, regardless of isBetriebsstaettenCacheFilled; a
        /// null betriebsNr makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static bool isCachedBetriebsNrExists(string betriebsNr)
        {
            return betriebsstaettenCacheDIC.ContainsKey(betriebsNr);
        }

        /// <summary>
        /// Loads the full record with the given number, or returns null when no row matches; if
        /// several rows matched, only the first read is used.
        /// </summary>
        public static Betriebsstaetten getBetriebsstaettenForNr(string betriebsNr)
        {
            SqlConnection sqlConn = null;
            SqlCommand sqlcmd = null;
            Betriebsstaetten betriebsstaettenRec = null;
            SqlDataReader dr = null;


            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();

                sqlcmd.CommandText = "SELECT * FROM Stamm..Betriebsstaetten WHERE BetriebsNr = @BetriebsNr";
                sqlcmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;
                sqlcmd.Prepare();
                dr = sqlcmd.ExecuteReader();

                // Checking HasRows before Read leaves betriebsstaettenRec null when nothing
                // matched, which is what the caller gets back.
                if (dr.HasRows)
                {
                    dr.Read();
                    betriebsstaettenRec = getBetriebsstaettenFromSdr(dr);
                }
                return betriebsstaettenRec;
            }
			catch (Exception e)
			{
				Log.getInstance().error("Betriebsstaetten", "Exception bei Parameter: '" + betriebsNr + "' Methode: getBetriebsstaettenForNr():" + "\n" + "\n" + e.ToString());
				throw;
			}
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every row of the table as a full Betriebsstaetten object, in the order the server
        /// returns them.
        /// </summary>
        public static Betriebsstaetten[] getAllBetriebsstaettenAsObject()
		{
			SqlConnection sqlConn = null;
			SqlDataReader dr = null;

			try
			{
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlcmd = sqlConn.CreateCommand();
				sqlConn.Open();

                sqlcmd.CommandText = "SELECT * FROM Stamm..Betriebsstaetten";
				sqlcmd.Prepare();
				dr = sqlcmd.ExecuteReader();

				ArrayList betriebsstaettenAL = new ArrayList();

				while (dr.Read())
                {
                    Betriebsstaetten betriebsstaetten = getBetriebsstaettenFromSdr(dr);
                    betriebsstaettenAL.Add(betriebsstaetten);
                }

                // ArrayList.ToArray with the element type yields a typed array; an empty table
                // gives an empty array, not null.
                return (Betriebsstaetten[])betriebsstaettenAL.ToArray(typeof(Betriebsstaetten));
            }
			catch (Exception e)
			{
                Log.getInstance().error("Betriebsstaetten", "Fehler beim Ermitteln der Betriebsstaetten", e);
				throw;
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
				} 
				if (sqlConn != null)
				{
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}

        /// <summary>
        /// Maps the current row of the reader to a new object by column name; the reader must
        /// already be positioned on a row, and the query must return all thirteen columns read
        /// here.
        /// </summary>
        private static Betriebsstaetten getBetriebsstaettenFromSdr(SqlDataReader sdr)
        {
            return new Betriebsstaetten(Tools.getStringField(sdr, "BetriebsNr"),
                                        Tools.getStringField(sdr, "Bezeichnung"),
                                        Tools.getStringField(sdr, "Strasse"),
                                        Tools.getStringField(sdr, "Plz"),
                                        Tools.getStringField(sdr, "Ort"),
                                        Tools.getStringField(sdr, "Telefon"),
                                        Tools.getStringField(sdr, "Fax"),
                                        Tools.getStringField(sdr, "EMail"),
                                        Tools.getStringField(sdr, "Bemerkung"),
                                        Tools.getDateTimeField(sdr, "AngelegtAm"),
                                        Tools.getIntField(sdr, "AngelegtVon"),
                                        Tools.getDateTimeField(sdr, "BearbeitetAm"),
                                        Tools.getIntField(sdr, "BearbeitetVon")
                                        );
        }


		/// <summary>
		/// Deletes the row with the given number and reports true when at least one row was
		/// removed, false when none matched; the caches above are not touched.
		/// </summary>
		public static bool doDeleteBetriebsstaetten(string betriebsNr)
		{
			SqlConnection sqlConn = null;
			bool success = false;

			try
			{
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
				sqlConn.Open();

                sqlcmd.CommandText = "DELETE FROM Stamm..Betriebsstaetten WHERE BetriebsNr = @BetriebsNr";
                sqlcmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;
                sqlcmd.Prepare();
                // ExecuteNonQuery returns the number of affected rows, so deleting a number that
                // does not exist yields false without an exception.
                success = sqlcmd.ExecuteNonQuery() > 0;
			}
			catch (Exception e)
			{
				Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: doDeleteBetriebsstaetten():" + "\n" + "\n" + e.ToString());
				throw;
			}
			finally
			{
				if (sqlConn != null)
				{
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}

			return success;
		}


		/// <summary>
		/// Empties the whole table; returns false when the table was already empty because no row
		/// was affected.
		/// </summary>
		public static bool doDeleteAllBetriebsstaetten()
		{
			SqlConnection sqlConn = null;
			bool success = false;

			try
			{
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlcmd = sqlConn.CreateCommand();
				sqlConn.Open();

				sqlcmd.CommandText = "DELETE FROM Stamm..Betriebsstaetten";
				success = sqlcmd.ExecuteNonQuery() > 0;
			}
			catch (Exception e)
			{
				Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: doDeleteAllBetriebsstaetten():" + "\n" + "\n" + e.ToString());
				throw;
			}
			finally
			{
				if (sqlConn != null)
				{
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}

			return success;
		}


        /// <summary>
        /// Writes this instance as a new row; a BetriebsNr that already exists makes the INSERT
        /// fail at the database, which is logged and rethrown.
        /// </summary>
        public Boolean doInsertBetriebsstaetten()
        {
            return doInsertUpdateBetriebsstaetten(MODE_INSERT);
        }

        /// <summary>
        /// Writes this instance over the row with the same BetriebsNr; returns false and shows a
        /// warning when no such row exists.
        /// </summary>
        public Boolean doUpdateBetriebsstaetten()
        {
            return doInsertUpdateBetriebsstaetten(MODE_UPDATE);
        }

        /// <summary>
        /// Shared by insert and update: picks the SQL text by mode, creates the typed parameters
        /// via getSqlCommandParameter and fills them from this instance's properties. Returns true
        /// when at least one row was affected; otherwise a warning box is shown and false returned.
        /// </summary>
        private Boolean doInsertUpdateBetriebsstaetten(byte insertUpdate)
        {
            string cmd = "";
            SqlConnection sqlConn = null;

            SqlDateTime sqldtNull;
            bool success = false;

            // Any mode other than 1 or 2 leaves cmd empty, and ExecuteNonQuery on an empty command
            // text throws InvalidOperationException, which is logged and rethrown.
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    cmd = "INSERT INTO stamm..Betriebsstaetten " +
                                "(BetriebsNr, Bezeichnung, Strasse, Plz, Ort, Telefon, Fax, EMAil, Bemerkung, " +
                                "AngelegtAm, AngelegtVon, BearbeitetAm, BearbeitetVon) " +
                            "Values " +
                                "(@BetriebsNr, @Bezeichnung, @Strasse, @Plz, @Ort, @Telefon, @Fax, @EMAil, @Bemerkung, " +
                                "@AngelegtAm, @AngelegtVon, @BearbeitetAm, @BearbeitetVon)";
                    break;
                case MODE_UPDATE:
                    // The row is matched by the instance's own BetriebsNr and the same value is
                    // written back, so this statement cannot change a record's number.
                    cmd = "UPDATE stamm..Betriebsstaetten SET "
                            + "BetriebsNr = @BetriebsNr, "
                            + "Bezeichnung = @Bezeichnung, "
                            + "Strasse = @Strasse, "
                            + "Plz = @Plz, "
                            + "Ort = @Ort, "
                            + "Telefon = @Telefon, "
                            + "Fax = @Fax, "
                            + "EMail = @EMail, "
                            + "Bemerkung = @Bemerkung, "
                            + "AngelegtAm = @AngelegtAm, "
                            + "AngelegtVon = @AngelegtVon, "
                            + "BearbeitetAm = @BearbeitetAm, "
                            + "BearbeitetVon = @BearbeitetVon "
                            + "WHERE BetriebsNr = @BetriebsNr";
                    break;
            }

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                sqlConn.Open();
                SqlCommand sqlcmd = new SqlCommand(cmd, sqlConn);
                // Parameters are created first and then filled by name, so every name used in the
                // statements must exist in getSqlCommandParameter.
                getSqlCommandParameter(ref sqlcmd);

                sqldtNull = SqlDateTime.Null;

                sqlcmd.Parameters["@BetriebsNr"].Value = BetriebsNr;
                sqlcmd.Parameters["@Bezeichnung"].Value = Bezeichnung;
                sqlcmd.Parameters["@Strasse"].Value = Strasse;
                sqlcmd.Parameters["@Plz"].Value = Plz;
                sqlcmd.Parameters["@Ort"].Value = Ort;
                sqlcmd.Parameters["@Telefon"].Value = Telefon;
                sqlcmd.Parameters["@Fax"].Value = Fax;
                sqlcmd.Parameters["@EMail"].Value = EMail;
                sqlcmd.Parameters["@Bemerkung"].Value = Bemerkung;

                // A DateTime earlier than the SQL datetime range, such as default(DateTime) in
                // year 1, cannot be stored, so it is sent as NULL instead.
                if (AngelegtAm <= SqlDateTime.MinValue.Value)
                {
                    sqlcmd.Parameters["@AngelegtAm"].Value = sqldtNull;
                }
                else
                {
                    sqlcmd.Parameters["@AngelegtAm"].Value = AngelegtAm;
                }
                sqlcmd.Parameters["@AngelegtVon"].Value = AngelegtVon;
                if (BearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = sqldtNull;
                }
                else
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = BearbeitetAm;
                }
                sqlcmd.Parameters["@BearbeitetVon"].Value = BearbeitetVon;

                // Zero affected rows happens, for example, when an UPDATE targets a number missing
                // from the table; the user then gets a warning box instead of an exception.
                if (sqlcmd.ExecuteNonQuery() > 0)
                {
                    success = true;
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "Betriebsstaetten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateBetriebsstaetten():" + "\n" + "\n" + e.ToString());
                throw;
            }
            finally
            {
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Adds the thirteen typed parameters for insert and update, with the declared string
        /// lengths (e.g. 9 for BetriebsNr, 200 for Bemerkung); values are assigned by the caller
        /// afterwards.
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));
            sqlCmd.Parameters.Add(new SqlParameter("@Bezeichnung", SqlDbType.NVarChar, 30));
            sqlCmd.Parameters.Add(new SqlParameter("@Strasse", SqlDbType.NVarChar, 40));
            sqlCmd.Parameters.Add(new SqlParameter("@Plz", SqlDbType.NVarChar, 10));
            sqlCmd.Parameters.Add(new SqlParameter("@Ort", SqlDbType.NVarChar, 40));
            sqlCmd.Parameters.Add(new SqlParameter("@Telefon", SqlDbType.NVarChar, 30));
            sqlCmd.Parameters.Add(new SqlParameter("@Fax", SqlDbType.NVarChar, 30));
            sqlCmd.Parameters.Add(new SqlParameter("@EMail", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtVon", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
        }

        /// <summary>
        /// Asks the database, not the dictionary cache, whether a row with this number exists; true
        /// as soon as the reader reports any row.
        /// </summary>
        public static Boolean isBetriebsNrExists(string betriebsNr)
        {
            SqlConnection sqlConn = null;
            SqlDataReader dr = null;
            bool success = false;

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();

                sqlcmd.CommandText = "SELECT * FROM stamm..Betriebsstaetten WHERE BetriebsNr = @BetriebsNr";
                sqlcmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;
                sqlcmd.Prepare();
                dr = sqlcmd.ExecuteReader();

                success = dr.HasRows;

            }
            catch (Exception e)
            {
                Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: isBetriebsNrExists():" + "\n" + "\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Renews an existing lock by writing the caller's id and the given time plus one minute
        /// into the row, without checking who holds the stamp now. Returns false and shows a
        /// warning only when no row has this number.
        /// </summary>
        public static Boolean isLockRecordContinue(string betriebsNr, DateTime bearbeitetAm, int bearbeitetVon)
        {
            SqlConnection sqlConn = null;
            SqlDateTime sqldtNull;
            SqlDataReader dr = null;
            bool success = false;

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();
                // The stamp written lies one minute ahead, e.g. 10:00 is stored as 10:01;
                // isLockRecordFirst treats a stamp not older than its caller's time as "in use".
                bearbeitetAm = bearbeitetAm.AddMinutes(1);

                sqlcmd.CommandText = "UPDATE stamm..Betriebsstaetten " +
                                     "SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                                     "WHERE BetriebsNr =@BetriebsNr";

                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                sqlcmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));

                sqldtNull = SqlDateTime.Null;
                // Even after adding a minute, a default DateTime stays below the SQL range and is
                // sent as NULL.
                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = sqldtNull;
                }
                else
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }

                sqlcmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                if (sqlcmd.ExecuteNonQuery() > 0)
                {
                    success = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "Betriebsstaetten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e)
            {
                Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: isLockRecordContinue():" + "\n" + "\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Tries to claim a row for editing. It first reads the row's current stamp into the ref
        /// parameters, refuses with a warning when that stamp is not earlier than bearbeitetAm, and
        /// otherwise writes bearbeitetAm plus one minute and the caller's id. The conditional
        /// UPDATE repeats the check on the server, so a stamp written by someone else in between
        /// makes it affect no row.
        /// </summary>
        public static Boolean isLockRecordFirst(string betriebsNr, DateTime bearbeitetAm, int bearbeitetVon, ref DateTime bearbeitetAmVorLock, ref int bearbeitetVonVorLock)
        {
            string cmd = "";
            string cmdSelect = "";
            SqlConnection sqlConn = null;
            SqlDateTime sqldtNull;
            SqlDataReader dr = null;
            bool success = false;

            cmdSelect = "SELECT * FROM stamm..Betriebsstaetten WHERE BetriebsNr =@BetriebsNr";

            // Since @BearbeitetAm is the time plus one minute, DATEADD(minute, -1, ...) gives back
            // the caller's original time; e.g. with 10:00 the row is claimed only if its stamp is
            // NULL or before 10:00, and it is then set to 10:01.
            cmd = "UPDATE stamm..Betriebsstaetten " +
                  "SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                  "WHERE BetriebsNr = @BetriebsNr " +
                  "AND (BearbeitetAm IS NULL OR BearbeitetAm < DATEADD(minute, -1, @BearbeitetAm))";

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlcmd = sqlConn.CreateCommand();
                sqlConn.Open();

                sqlcmd.CommandText = cmdSelect;
                sqlcmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                // The values read here are handed back through the ref parameters, so the caller
                // learns the stamp as it was before the lock.
                dr = sqlcmd.ExecuteReader();
                if (dr.Read())
                {
                    bearbeitetAmVorLock = Tools.getDateTimeField(dr, "BearbeitetAm");
                    bearbeitetVonVorLock = Tools.getIntField(dr, "BearbeitetVon");
                }
                else
                {
                    // For an unknown number the ref values become SqlDateTime.MinValue and 0; the
                    // check below then passes, but the UPDATE finds no row and false is returned.
                    bearbeitetAmVorLock = SqlDateTime.MinValue.Value;
                    bearbeitetVonVorLock = 0;
                }
                if (dr != null)
                {
                    dr.Close();
                    dr = null;
                }

                // Example: caller time 10:00 and stored stamp 10:01 from another lock gives "in
                // use" and false; stored 09:58 passes on to the UPDATE.
                if (bearbeitetAmVorLock >= bearbeitetAm)
                {
                    MessageBox.Show("Datensatz ist im Zugriff. " + bearbeitetAmVorLock.ToString(), "Betriebsstaetten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return success;
                }

                // Moves the stamp one minute ahead, matching isLockRecordContinue, so the lock
                // counts as held for that minute.
                bearbeitetAm = bearbeitetAm.AddMinutes(1);

                sqlcmd = new SqlCommand(cmd, sqlConn);
                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                sqlcmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));

                sqldtNull = SqlDateTime.Null;
                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = sqldtNull;
                }
                else
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }

                sqlcmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                sqlcmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                if (sqlcmd.ExecuteNonQuery() > 0)
                {
                    success = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "Betriebsstaetten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
			catch (Exception e)
			{
				Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: isLockRecord():" + "\n" + "\n" + e.ToString());
				throw;
			}
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Writes the given stamp and user id back to the row unchanged, without the extra minute;
        /// passing the pair that isLockRecordFirst reported in its ref parameters restores the
        /// stamp from before the lock. A minimum date is stored as NULL.
        /// </summary>
        public static Boolean isUnLockRecord(string betriebsNr, DateTime bearbeitetAm, int bearbeitetVon)
        {
            string cmd = "";
            SqlConnection sqlConn = null;
            SqlDateTime sqldtNull;
            SqlDataReader dr = null;
            SqlCommand sqlcmd = null;
            bool success = false;

            cmd = "UPDATE stamm..Betriebsstaetten " +
                  "SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                  "WHERE BetriebsNr = @BetriebsNr";

            try
            {
                sqlConn = DBWork.getConnectionForCatalogSTAMM();
                sqlConn.Open();

                sqlcmd = new SqlCommand(cmd, sqlConn);
                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                sqlcmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                sqlcmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));

                sqldtNull = SqlDateTime.Null;
                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = sqldtNull;
                }
                else
                {
                    sqlcmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }

                sqlcmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                // A null number is sent as DBNull; "= NULL" matches no row in SQL, so the call
                // then shows the warning and returns false.
                sqlcmd.Parameters["@BetriebsNr"].Value = (object)betriebsNr ?? DBNull.Value;

                if (sqlcmd.ExecuteNonQuery() > 0)
                {
                    success = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht entsperrt werden.", "Betriebsstaetten", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
			catch (Exception e)
			{
				Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: isUnLockRecord():" + "\n" + "\n" + e.ToString());
				throw;
			}
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }

            return success;
        }

		/// <summary>
		/// Exports the whole table to a CSV file at a fixed path on drive C, replacing any existing
		/// file.
		/// </summary>
		public static void writeBetriebsstaettenToCSV()
		{
			SqlConnection sqlConn = null;
			SqlDataReader dr = null;

			try
			{
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlcmd = sqlConn.CreateCommand();
				sqlConn.Open();

                // The adapter receives the already opened connection; Fill leaves an open
                // connection open, and the finally block closes it.
                SqlDataAdapter sqlda = new SqlDataAdapter("SELECT * FROM Stamm..Betriebsstaetten", sqlConn);
                DataSet ds = new DataSet();
                sqlda.Fill(ds, "Betriebsstaetten");

                DataTable dt = ds.Tables[0];

                // append is false, so an earlier export is overwritten; Encoding.Default is the
                // system's ANSI code page, not UTF-8.
                StreamWriter strmWriter = new StreamWriter(@"C:\Betriebsstaetten.CSV", false, System.Text.Encoding.Default);
                CSVWriter.WriteToStream(strmWriter, dt, true, true);
                strmWriter.Flush();
                strmWriter.Close();
			}
			catch (Exception e)
			{
                Log.getInstance().error("Betriebsstaetten", "Exception bei Methode: writeBetriebsstaettenToCSV():" + "\n" + "\n" + e.ToString());
				throw;
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
				}
				if (sqlConn != null)
				{
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}
    }
}
