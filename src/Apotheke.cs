/*
 * Models one pharmacy's master-data record for a single billing month and holds the static data
 * access for the STAMM catalog table Apotheken and its related tables. Each static query opens its
 * own connection from DBWork, runs one parameterised or fixed SQL statement, turns the rows into
 * Apotheke objects, IK lists or Periode lists, and closes reader and connection in finally. Most
 * lookups by IK funnel into getAktuellestenApothekenDatensatzForApoIK, which picks the row with
 * the highest billing month and keeps it in a process-wide static dictionary until
 * clearDicOfAktuellsteApoData is called. Instances can write themselves back with InsertApotheke,
 * delete their month row, or rebuild themselves from a colon-separated text block. The delete
 * paths also remove group rows once no month is left for an IK and the online-key check is
 * negative.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Text;
using Log = De.BradeFen.CommonLib.Log;

using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{

    /// <summary>
    /// Beschreibt ein Apothekendatensatz.
    /// </summary>
    //---------------------------------------------------------------------------------
    public class Apotheke
    //---------------------------------------------------------------------------------	
    {

        /// <summary>
        /// Key of the record together with abrechnungsMonatJJJJMM, mandant and interneNr; these
        /// four fields are exactly the ones GetHashCode combines, while Equals compares every
        /// field.
        /// </summary>
        private readonly int apoIK;
        /// <summary>
        /// Billing month as a six-digit integer JJJJMM; the value 0 marks a placeholder record
        /// built from an online key pair (see IsDummy), and AbrechnungsJahrJJJJ derives the year
        /// from it.
        /// </summary>
        private readonly int abrechnungsMonatJJJJMM;
        private readonly string mandant;
        private readonly string interneNr;
        private readonly string inhaber;
        /// <summary>
        /// The only field that is not readonly, because ApoName has a setter; instances handed out
        /// from the static cache are shared, so a change through the setter is seen by every later
        /// caller that gets the same cached object.
        /// </summary>
        private string apoName;
        private readonly string strasse;
        private readonly string plz;
        private readonly string ort;
        private readonly string nation;
        private readonly byte bundeslandId;
        /// <summary>
        /// Comes from getBundlandNameForId in the first constructor and from the joined
        /// Bundeslaender table in the second; InsertApotheke does not write it, so it is never
        /// persisted.
        /// </summary>
        private readonly string bundeslandName;

        private readonly bool isHauptApo;
        /// <summary>
        /// IK of the main pharmacy; the placeholder record from an online key sets it to the
        /// record's own IK.
        /// </summary>
        private readonly Int32 hauptApoIK;
        private readonly bool isFilialApo;

        private readonly bool isApotheke;
        private readonly bool isKrankenhausApo;
        private readonly bool isSanitaetshaus;
        private readonly bool isVersandApo;
        private readonly bool isUmschreiber;

        /// <summary>
        /// Comma-separated list of branch IKs; getFilialApotheken splits it on ',' and parses each
        /// part as Int32, and HasFilialen only looks at its length.
        /// </summary>
        private readonly string filialen;
        /// <summary>
        /// Each instance fetches the shared logger when it is created; the static methods call
        /// Log.getInstance() directly instead, because they have no instance.
        /// </summary>
        private Log log = Log.getInstance();

        #region Konstanten der Bundesländer
        /// <summary>
        /// Byte codes stored in the TinyInt column Bundesland_Id; getBundlandNameForId maps each of
        /// them to a display name, and any value outside 0 to 16 falls to its default branch.
        /// </summary>
        public const byte BUNDESLAND_UNBEKANNT = 0;
        public const byte BUNDESLAND_NIEDERSACHSEN = 1;
        public const byte BUNDESLAND_SCHLESWIG_HOLSTEIN = 2;
        public const byte BUNDESLAND_NORDRHEIN_WESTFALEN = 3;
        public const byte BUNDESLAND_MELVERIA = 4;
        public const byte BUNDESLAND_HAMBURG = 5;
        public const byte BUNDESLAND_HESSEN = 6;
        public const byte BUNDESLAND_BERLIN = 7;
        public const byte BUNDESLAND_RHEINLAND_PFALZ = 8;
        public const byte BUNDESLAND_SAARLAND = 9;
        public const byte BUNDESLAND_BADEN_WÜRTTEMBERG = 10;
        public const byte BUNDESLAND_BAYERN = 11;
        public const byte BUNDESLAND_MECKLENBURG_VORPOMMERN = 12;
        public const byte BUNDESLAND_BRANDENBURG = 13;
        public const byte BUNDESLAND_SACHSEN_ANHALT = 14;
        public const byte BUNDESLAND_THUERINGEN = 15;
        public const byte BUNDESLAND_SACHSEN = 16;
        #endregion

        //---------------------------------------------------------------------------------
        public Apotheke( int apoIK
                        , int abrechnungsMonatJJJJMM
                        , string mandant
                        , string interneNr
                        , string inhaber
                        , string apoName
                        , string strasse
                        , string plz
                        , string ort
                        , string nation
                        , byte bundeslandId
                        , bool isHauptApo
                        , Int32 hauptApoIK
                        , bool isFilialApo
                        , bool isApotheke
                        , bool isKrankenhausApo
                        , bool isSanitaetshaus
                        , bool isVersandApo
                        , bool isUmschreiber
                        , string filialen)
        //---------------------------------------------------------------------------------	
        {
            // Constructor used when no joined state name is available (text parser and online-key
            // placeholder); it derives bundeslandName itself from the id.
            this.apoIK = apoIK;
            this.abrechnungsMonatJJJJMM = abrechnungsMonatJJJJMM;
            this.mandant = mandant;
            this.interneNr = interneNr;
            this.inhaber = inhaber;
            this.apoName = apoName;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.nation = nation;
            this.bundeslandId = bundeslandId; // 0 = Unbek./2 = Schleswig-Holstein/4 = Melveria/5 = Hamburg/1 = Niedersachsen
            // Works during construction because getBundlandNameForId reads only its argument and
            // none of the fields set on the following lines.
            this.bundeslandName = getBundlandNameForId(bundeslandId);

            this.isHauptApo = isHauptApo;
            this.hauptApoIK = hauptApoIK;
            this.isFilialApo = isFilialApo;


            this.isApotheke = isApotheke;
            this.isKrankenhausApo = isKrankenhausApo;
            this.isSanitaetshaus = isSanitaetshaus;
            this.isVersandApo = isVersandApo;
            this.isUmschreiber = isUmschreiber;

            this.filialen = filialen;
        }


        //---------------------------------------------------------------------------------
        public Apotheke(int apoIK
                        , int abrechnungsMonatJJJJMM
                        , string mandant
                        , string interneNr
                        , string inhaber
                        , string apoName
                        , string strasse
                        , string plz
                        , string ort
                        , string nation
                        , byte bundeslandId
                        , string bundeslandName
                        , bool isHauptApo
                        , Int32 hauptApoIK
                        , bool isFilialApo
                        , bool isApotheke
                        , bool isKrankenhausApo
                        , bool isSanitaetshaus
                        , bool isVersandApo
                        , bool isUmschreiber
                        , string filialen)
        //---------------------------------------------------------------------------------	
        {
            // Constructor used for rows read from the database, where the state name comes from
            // the Bundeslaender join; it does not check that the name matches bundeslandId.
            this.apoIK = apoIK;
            this.abrechnungsMonatJJJJMM = abrechnungsMonatJJJJMM;
            this.mandant = mandant;
            this.interneNr = interneNr;
            this.inhaber = inhaber;
            this.apoName = apoName;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.nation = nation;
            this.bundeslandId = bundeslandId;
            this.bundeslandName = bundeslandName;

            this.isHauptApo = isHauptApo;
            this.hauptApoIK = hauptApoIK;
            this.isFilialApo = isFilialApo;

            this.isApotheke = isApotheke;
            this.isKrankenhausApo = isKrankenhausApo;
            this.isSanitaetshaus = isSanitaetshaus;
            this.isVersandApo = isVersandApo;
            this.isUmschreiber = isUmschreiber;

            this.filialen = filialen;
        }

        //---------------------------------------------------------------------------------	
        public Int32 ApoIK
        //---------------------------------------------------------------------------------	
        {
            get { return apoIK; }
        }

        //---------------------------------------------------------------------------------	
        public Int32 AbrechnungsMonatJJJJMM
        //---------------------------------------------------------------------------------	
        {
            get { return abrechnungsMonatJJJJMM; }
        }

        //---------------------------------------------------------------------------------
        public Int32 AbrechnungsJahrJJJJ
        //---------------------------------------------------------------------------------
        {
            // Integer division drops the two month digits, so a value of 123412 yields 1234; a
            // placeholder record with month 0 yields year 0.
            get { return abrechnungsMonatJJJJMM / 100; }
        }

        //---------------------------------------------------------------------------------	
        public string Mandant
        //---------------------------------------------------------------------------------
        {
            get { return mandant; }
        }

        //---------------------------------------------------------------------------------
        public string InterneNr
        //---------------------------------------------------------------------------------
        {
            get { return interneNr; }
        }

        //---------------------------------------------------------------------------------
        public string ApoName
        //---------------------------------------------------------------------------------
        {
            get { return apoName; }
            // Changes only this object in memory; the database keeps the old name until another
            // method writes it.
            set { apoName = value; }
        }

        //---------------------------------------------------------------------------------
        public string Inhaber
        //---------------------------------------------------------------------------------
        {
            get { return inhaber; }
        }

        //---------------------------------------------------------------------------------	
        public string Strasse
        //---------------------------------------------------------------------------------
        {
            get { return strasse; }
        }

        //---------------------------------------------------------------------------------	
        public string Plz
        //---------------------------------------------------------------------------------
        {
            get { return plz; }
        }

        //---------------------------------------------------------------------------------	
        public string Ort
        //---------------------------------------------------------------------------------
        {
            get { return ort; }
        }
        //---------------------------------------------------------------------------------	
        public string Nation
        //---------------------------------------------------------------------------------
        {
            get { return nation; }
        }

        //---------------------------------------------------------------------------------	
        public string BundeslandName
        //---------------------------------------------------------------------------------
        {
            get { return bundeslandName; }
        }

        //---------------------------------------------------------------------------------	
        public int BundeslandId
        //---------------------------------------------------------------------------------
        {
            // Exposes the stored byte widened to int, so callers compare it against the byte
            // constants without a cast.
            get { return bundeslandId; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsHauptApo
        //---------------------------------------------------------------------------------	
        {
            get { return isHauptApo; }
        }

        //---------------------------------------------------------------------------------
        public Int32 HauptApoIK
        //---------------------------------------------------------------------------------	
        {
            get { return hauptApoIK; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsFilialApo
        //---------------------------------------------------------------------------------	
        {
            get { return isFilialApo; }
        }

        #region relavante Apothekenformen
        //---------------------------------------------------------------------------------	
        public bool IsApotheke
        //---------------------------------------------------------------------------------	
        {
            get { return isApotheke; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsKrankenhausApo
        //---------------------------------------------------------------------------------	
        {
            get { return isKrankenhausApo; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsSanitaetshaus
        //---------------------------------------------------------------------------------	
        {
            get { return isSanitaetshaus; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsUmschreiber
        //---------------------------------------------------------------------------------	
        {
            get { return isUmschreiber; }
        }
        #endregion

        //---------------------------------------------------------------------------------	
        public string Filialen
        //---------------------------------------------------------------------------------	
        {
            get { return filialen; }
        }

        //---------------------------------------------------------------------------------	
        public bool HasFilialen
        //---------------------------------------------------------------------------------	
        {
            // True only for strings longer than eight characters, so an empty list or the parser
            // default "unbek." counts as no branches, while one nine-digit IK such as "123456789"
            // already counts; a null value throws NullReferenceException here.
            get { return filialen.Length > 8; }
        }

        //---------------------------------------------------------------------------------	
        public bool IsDummy
        //---------------------------------------------------------------------------------
        {
            // Zero is the month given to the placeholder record that
            // getApothekenDatensaetzeForApoIK builds from an online key pair when the table has no
            // row for the IK.
            get { return abrechnungsMonatJJJJMM == 0; }
        }

        //---------------------------------------------------------------------------------
        public override string ToString()
        //---------------------------------------------------------------------------------
        {
            // Returns only the name, so list controls or logs that call ToString show the pharmacy
            // name without IK or month.
            return apoName;
        }

        //---------------------------------------------------------------------------------
        public string getRegionCode()
        //---------------------------------------------------------------------------------
        {
            try
            {
                // Builds the first two postcode characters, a dash and the numeric state id, e.g.
                // Plz "12345" with id 7 gives "12-7".
                return this.plz.Substring(0, 2) + "-" + this.bundeslandId;
            }
            catch
            {
                // Reached when the postcode is shorter than two characters or null, so an empty
                // Plz with id 0 gives "00-0".
                return "00-" + this.bundeslandId;
            }
        }

        //---------------------------------------------------------------------------------
        public string getBundlandNameForId(byte bundeslandId)
        //---------------------------------------------------------------------------------
        {
            // Maps the byte codes from the constant region to German display names; the constants
            // are compile-time values, so they can be used as case labels.
            switch (bundeslandId)
            {
                case BUNDESLAND_BADEN_WÜRTTEMBERG:
                    return "Baden-Württemberg";
                case BUNDESLAND_BAYERN:
                    return "Bayern";
                case BUNDESLAND_BERLIN:
                    return "Berlin";
                case BUNDESLAND_BRANDENBURG:
                    return "Brandenburg";
                case BUNDESLAND_MELVERIA:
                    return "Melveria";
                case BUNDESLAND_HAMBURG:
                    return "Hamburg";
                case BUNDESLAND_HESSEN:
                    return "Hessen";
                case BUNDESLAND_MECKLENBURG_VORPOMMERN:
                    return "Mecklenburg-Vorpommern";
                case BUNDESLAND_NIEDERSACHSEN:
                    return "Niedersachsen";
                case BUNDESLAND_NORDRHEIN_WESTFALEN:
                    return "Nordrhein-Westfalen";
                case BUNDESLAND_RHEINLAND_PFALZ:
                    return "Rheinland-Pfalz";
                case BUNDESLAND_SAARLAND:
                    return "Saarland";
                case BUNDESLAND_SACHSEN:
                    return "Sachsen";
                case BUNDESLAND_SACHSEN_ANHALT:
                    return "Sachsen-Anhalt";
                case BUNDESLAND_SCHLESWIG_HOLSTEIN:
                    return "Schleswig-Holstein";
                case BUNDESLAND_THUERINGEN:
                    return "Thüringen";
                case BUNDESLAND_UNBEKANNT:
                    return "unbekannt";
                // Any byte above 16 ends here, which keeps it distinct from code 0, whose name is
                // "unbekannt".
                default:
                    return "unbekanntes Bundesland";
            }
        }

        #region statische Methoden für Ermittlung der Apo-Stammdaten
        //---------------------------------------------------------------------------------
        public static bool IsHauptApothekeInJJJJMM(Apotheke apotheke, int jjjjmm)
        //---------------------------------------------------------------------------------
        {
            // Only the IK of the passed object is used, not its own flags or month; a null
            // argument throws NullReferenceException before any query runs.
            return isHauptApothekeInJJJJMM(apotheke.ApoIK, jjjjmm);
        }

        /// <summary>
        /// Prüft, ob die Apotheke im gegebenen Abrechnungsmonat als Hauptapotheke (keine Filiale) geführt wird.
        /// </summary>
        /// <param name="apothekenIK">Eine Apotheken-IK</param>
        /// <param name="jjjjmm">Ein Abrechnungsmonat in Form JJJJMM</param>
        /// <returns>Wenn true, dann ist die Apotheke in diesem Monat eine Hauptapotheke</returns>
        //---------------------------------------------------------------------------------
        public static bool isHauptApothekeInJJJJMM(int apothekenIK, int jjjjmm)
        //---------------------------------------------------------------------------------
        {
            // Declared outside try so finally can close it; it stays null if DBWork throws, which
            // is why finally checks for null.
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für die Connection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                // Timeout in seconds for this command; the default for SqlCommand is 30 seconds.
                hauptCommand.CommandTimeout = 240;

                // Counts rows whose isFilialApo column is 0 for this IK and month; the IsHauptApo
                // column is not consulted, so "main pharmacy" here means "not flagged as branch".
                hauptCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..Apotheken WHERE ApoIK = @apothekenIK AND AbrechnungsMonat = @jjjjmm AND isFilialApo = 0";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apothekenIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apothekenIK"].Value = apothekenIK;
                hauptCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                // The parameters are typed and sized before Prepare, which SQL Server needs to
                // prepare a statement with parameters.
                hauptCommand.Prepare();

                // COUNT(*) comes back as a boxed int; any count above zero means at least one
                // non-branch row exists for that month.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler bei Methode: isHauptApotheke(" + apothekenIK + ", " + jjjjmm + ")", e);
                // The bare throw keeps the original stack trace after the error has been logged.
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        //---------------------------------------------------------------------------------
        public static List<Apotheke> getHauptApothekenForJJJJMM(int jjjjmm)
        //---------------------------------------------------------------------------------
        {
            // The month filter only selects which IKs are returned; each entry is the newest
            // record of that IK across all months, so its own month and flags can differ from the
            // month asked for.
            List<Apotheke> hauptApotheken = new List<Apotheke>();
            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für die Connection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken nur für diesen JJJJMM
                hauptCommand.CommandText = "SELECT DISTINCT(ApoIK) FROM stamm..Apotheken WHERE isFilialApo = 0 AND AbrechnungsMonat = @jjjjmm";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIkOrdinal = rdr.GetOrdinal("ApoIK");

                // Go through reader and copy column fields 
                ArrayList hauptapoIKs = new ArrayList();

                // The reader stays open while the foreach below resolves the IKs, and each
                // resolution opens its own connection, so two connections are in use at once
                // during that loop.
                while (rdr.Read())
                {
                    int apoIK = rdr.GetInt32(apoIkOrdinal);
                    hauptapoIKs.Add(apoIK);
                }

                foreach (object obj in hauptapoIKs)
                {
                    // An IK without rows makes this throw ApothekenIKNotFoundException, which ends
                    // the whole list through the catch below.
                    Apotheke apotheke = getAktuellestenApothekenDatensatzForApoIK((int)obj);
                    hauptApotheken.Add(apotheke);
                }

                return hauptApotheken;
            }
            catch (Exception e)
            {
                // Logged and rethrown unchanged, so callers still see the specific exception type.
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Apotheken-IKs", e);
                throw;
            }
            finally
            {
                // The reader is closed before its connection; closing the connection first would
                // leave the reader unusable but still open.
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public static List<Apotheke> getHauptApotheken()
        //---------------------------------------------------------------------------------
        {
            // Same flow as getHauptApothekenForJJJJMM without the month filter: an IK qualifies if
            // any of its rows, in any month, has isFilialApo = 0, and the newest record is
            // returned for it.
            List<Apotheke> hauptApotheken = new List<Apotheke>();
            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für die Connection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die neuesten Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT(ApoIK) FROM stamm..Apotheken WHERE isFilialApo = 0";

                // Prepare command for repeated execution 
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIkOrdinal = rdr.GetOrdinal("ApoIK");

                // Go through reader and copy column fields 
                ArrayList hauptapoIKs = new ArrayList();

                // No ORDER BY is used, so the order of the returned list follows whatever order
                // the server delivers.
                while (rdr.Read())
                {
                    int apoIK = rdr.GetInt32(apoIkOrdinal);
                    hauptapoIKs.Add(apoIK);
                }

                foreach (object obj in hauptapoIKs)
                {
                    // Resolution uses the static cache, so repeated calls in one process cost one
                    // query per IK only until the cache holds that IK.
                    Apotheke apotheke = getAktuellestenApothekenDatensatzForApoIK((int)obj);
                    hauptApotheken.Add(apotheke);
                }

                return hauptApotheken;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Apotheken-IKs", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------	
        public static List<Apotheke> getAlleApotheken()
        //---------------------------------------------------------------------------------	
        {
            // Collects every IK in the table, resolves each to its newest record and sorts the
            // result by name.
            List<Apotheke> apotheken = new List<Apotheke>();
            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für die Connection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die neuesten Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT(ApoIK) FROM stamm..Apotheken";

                // Prepare command for repeated execution 
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIkOrdinal = rdr.GetOrdinal("ApoIK");

                // Go through reader and copy column fields 
                ArrayList apoIKs = new ArrayList();

                while (rdr.Read())
                {
                    int apoIK = rdr.GetInt32(apoIkOrdinal);
                    apoIKs.Add(apoIK);
                }

                foreach (object obj in apoIKs)
                {
                    Apotheke apotheke = getAktuellestenApothekenDatensatzForApoIK((int)obj);
                    apotheken.Add(apotheke);
                }

                // String.Compare uses the current culture, so umlauts sort by German rules under a
                // German culture; a null name sorts before any non-null name.
                apotheken.Sort(delegate(Apotheke x, Apotheke y)
                {
                    return String.Compare(x.apoName, y.apoName);
                }); 

                return apotheken;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Apotheken-IKs", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public static ArrayList getAlleApothekenIKs()
        //---------------------------------------------------------------------------------
        {
            // Returns boxed ints in an ArrayList; callers such as getDistincteApotheken unbox each
            // element with (int).
            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für die Connection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die neuesten Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT ApoIK AS ApoIK FROM stamm..Apotheken";

                // Prepare command for repeated execution 
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIKOrdinal = rdr.GetOrdinal("ApoIK");


                // Go through reader and copy column fields 
                ArrayList apoIKs = new ArrayList();
                while (rdr.Read())
                {
                    int apoIK = rdr.GetInt32(apoIKOrdinal);
                    apoIKs.Add(apoIK);
                }

                // An empty table returns an empty list rather than throwing.
                return apoIKs;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Apotheken-IKs", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } //Ende try-catch-finally 
        }

        /// <summary>
        /// Process-wide cache from IK to its newest record, shared by all callers and all threads;
        /// entries are added only by getAktuellestenApothekenDatensatzForApoIK and removed only by
        /// clearDicOfAktuellsteApoData.
        /// </summary>
        private static Dictionary<int, Apotheke> dicOfAktuellsteApoData = new Dictionary<int,Apotheke>();

        //---------------------------------------------------------------------------------
        public static Apotheke getAktuellestenApothekenDatensatzForApoIK(int apoIK)
        //---------------------------------------------------------------------------------
        {
            // Passes false, so an IK without table rows may fall back to the online-key
            // placeholder record.
            return getAktuellestenApothekenDatensatzForApoIK(apoIK, false);
        }


        /// <summary>
        /// Liefert den aktuellsten Apothekendatensatz für die gegebene ApoIK.
        /// </summary>
        /// <param name="apoIK">Eine Apotheken-IK</param>
        /// <returns>Ein Apotheken-Objekt</returns>
        //---------------------------------------------------------------------------------
        public static Apotheke getAktuellestenApothekenDatensatzForApoIK(int apoIK, bool isOnlyAusAbrechStammdaten)
        //---------------------------------------------------------------------------------
        {
            // Wenn die dicOfAktuellsteApoData gefüllt wurde, dann diese nutzen
            if (dicOfAktuellsteApoData.Count > 0)
            {
                // The cache is consulted before any query, and the isOnlyAusAbrechStammdaten flag
                // plays no part here, so a cached record is returned whatever the flag says.
                Apotheke apo = null;
                // On a miss TryGetValue leaves apo null, which sends control on to the database
                // lookup.
                dicOfAktuellsteApoData.TryGetValue(apoIK, out apo);
                if (apo != null)
                    return apo;
            }


            // With isOnlyAusAbrechStammdaten false this can also return the one-element
            // placeholder array built from the online key pair.
            Apotheke[] alleApoDaten = getApothekenDatensaetzeForApoIK(apoIK, isOnlyAusAbrechStammdaten);

            // Reached when the flag is true and the table has no rows for the IK, since the other
            // path throws NoDataFoundException earlier.
            if (alleApoDaten.Length < 1)
            {
                throw new ApothekenIKNotFoundException("Für das Apotheken-IK: " + apoIK + " konnte KEIN Datensatz gefunden werden.");
            }

            // Starts with the first row and replaces it with any later row of higher month; e.g.
            // rows with months 3, 8, 5 give 8, and only the step to 8 writes the cache, so an IK
            // whose first row is already the newest is not cached by this call.
            Apotheke aktuellstesApotheken = alleApoDaten[0];
            foreach (Apotheke apo in alleApoDaten)
            {
                if (apo.AbrechnungsMonatJJJJMM > aktuellstesApotheken.AbrechnungsMonatJJJJMM)
                {
                    aktuellstesApotheken = apo;
					// Removing first lets Add succeed when an older candidate for the same IK was
					// stored earlier in this loop or by an earlier call.
					if (dicOfAktuellsteApoData.ContainsKey(apoIK))
                    {
                        dicOfAktuellsteApoData.Remove(apoIK);
                    }
                    dicOfAktuellsteApoData.Add(apoIK, apo);
                }
            }
            // Rows with equal months keep the one met first, since the comparison uses strictly
            // greater.
            return aktuellstesApotheken;
        }

        //---------------------------------------------------------------------------------
        public static bool isAbrechnungsMonatJJJJMMExistsForApoIK(int apoIK, int abrechnungsMonat)
        //---------------------------------------------------------------------------------
        {
            // Declared outside try so finally can dispose reader and connection even when the
            // query fails.
            SqlConnection connection = null;
            SqlDataReader hauptReader = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                connection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = connection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken nur für diese Apotheke 
                hauptCommand.CommandText = " SELECT "
                            + "         ApoIK "
                            + "   FROM "
                            + "        Apotheken "
                            + "  WHERE "
                            + "        ApoIK = @apoIK AND "
                            + "        AbrechnungsMonat = @AbrechnungsMonat";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apoIK"].Value = apoIK;
                hauptCommand.Parameters.Add("@abrechnungsMonat", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@abrechnungsMonat"].Value = abrechnungsMonat;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                hauptReader = hauptCommand.ExecuteReader();

                // HasRows is true as soon as one row matches IK and month; the rows themselves are
                // not read.
                return hauptReader.HasRows;
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Existenz des Abrechnungsmonats für ApoIK:  " + apoIK, e);
                throw;
            }
            finally
            {
                if (hauptReader != null)
                {
                    hauptReader.Close();
                    hauptReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            } 
        }

        /// <summary>
        /// Liefert mögliche möglichen Apothekendatensätze für die gegebene ApoIK.
        /// </summary>
        /// <param name="apoIK">Eine Apotheken-IK</param>
        /// <returns>Ein Apotheken-Objekt</returns>
        //---------------------------------------------------------------------------------
        public static Apotheke[] getApothekenDatensaetzeForApoIK(int apoIK)
        //---------------------------------------------------------------------------------
        {
            // Passes false, so the online-key fallback applies when the table has no row for the
            // IK.
            return getApothekenDatensaetzeForApoIK(apoIK, false);
        }

        /// <summary>
        /// Liefert mögliche möglichen Apothekendatensätze für die gegebene ApoIK.
        /// </summary>
        /// <param name="apoIK">Eine Apotheken-IK</param>
        /// <returns>Ein Apotheken-Objekt</returns>
        //---------------------------------------------------------------------------------
        public static Apotheke[] getApothekenDatensaetzeForApoIK(int apoIK, bool isOnlyAusAbrechStammdaten)
        //---------------------------------------------------------------------------------
        {

            // Returns every month row of the IK with the state name from a left join on
            // Bundeslaender, in server order; the caller picks the newest.
            SqlConnection hauptConnection = null;
            SqlDataReader hauptReader = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken nur für diese Apotheke 
                hauptCommand.CommandText = " SELECT "
                            + "         A.*"
                            + "        , B.Bundesland"
                            + "    FROM "
                            + "        Apotheken A LEFT OUTER JOIN Bundeslaender B "
                            + "    ON "
                            + "        A.Bundesland_Id = B.Bundesland_Id"
                            + "  WHERE "
                            + "        ApoIK = @apoIK ";


                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apoIK"].Value = apoIK;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                hauptReader = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIkOrdinal = hauptReader.GetOrdinal("ApoIK");
                // Ordinals are looked up once by column name before the loop; GetOrdinal throws
                // IndexOutOfRangeException if the table lacks one of these columns.
                int abrechnungsMonatJJJJMMOrdinal = hauptReader.GetOrdinal("AbrechnungsMonat");
                int mandantOrdinal = hauptReader.GetOrdinal("Mandant");
                int interneNrOrdinal = hauptReader.GetOrdinal("InterneNr");
                int inhaberOrdinal = hauptReader.GetOrdinal("Inhaber");
                int apoNameOrdinal = hauptReader.GetOrdinal("ApoName");
                int strasseOrdinal = hauptReader.GetOrdinal("Strasse");
                int plzOrdinal = hauptReader.GetOrdinal("Plz");
                int ortOrdinal = hauptReader.GetOrdinal("Ort");
                int nationOrdinal = hauptReader.GetOrdinal("Nation");
                int bundeslandIdOrdinal = hauptReader.GetOrdinal("Bundesland_Id");
                int bundeslandOrdinal = hauptReader.GetOrdinal("Bundesland");

                int isHauptApoOrdinal = hauptReader.GetOrdinal("IsHauptApo");
                int hauptApoIKOrdinal = hauptReader.GetOrdinal("HauptApoIK");
                int isFilialApoOrdinal = hauptReader.GetOrdinal("IsFilialApo");

                int isApothekeOrdinal = hauptReader.GetOrdinal("IsApotheke");
                int isKrankenhausApoOrdinal = hauptReader.GetOrdinal("IsKrankenhausApo");
                int isSanitaetshausOrdinal = hauptReader.GetOrdinal("IsSanitaetshaus");
                int isVersandApoOrdinal = hauptReader.GetOrdinal("IsVersandApo");
                int isUmschreiberOrdinal = hauptReader.GetOrdinal("IsUmschreiber");

                int filialenOrdinal = hauptReader.GetOrdinal("Filialen");

                // Go through reader and copy column fields 
                ArrayList apothekenInformationen = new ArrayList();
                while (hauptReader.Read())
                {
                    // The typed getters throw SqlNullValueException on a NULL column value, so
                    // every mapped column, including the joined Bundesland, needs a value in each
                    // row.
                    Apotheke apotheke = new Apotheke(hauptReader.GetInt32(apoIkOrdinal)
                                                    , hauptReader.GetInt32(abrechnungsMonatJJJJMMOrdinal)
                                                    , hauptReader.GetString(mandantOrdinal)
                                                    , hauptReader.GetString(interneNrOrdinal)
                                                    , hauptReader.GetString(inhaberOrdinal)
                                                    , hauptReader.GetString(apoNameOrdinal)
                                                    , hauptReader.GetString(strasseOrdinal)
                                                    , hauptReader.GetString(plzOrdinal)
                                                    , hauptReader.GetString(ortOrdinal)
                                                    , hauptReader.GetString(nationOrdinal)
                                                    , hauptReader.GetByte(bundeslandIdOrdinal)
                                                    , hauptReader.GetString(bundeslandOrdinal)
                                                    , hauptReader.GetBoolean(isHauptApoOrdinal)
                                                    , hauptReader.GetInt32(hauptApoIKOrdinal)
                                                    , hauptReader.GetBoolean(isFilialApoOrdinal)

                                                    , hauptReader.GetBoolean(isApothekeOrdinal)
                                                    , hauptReader.GetBoolean(isKrankenhausApoOrdinal)
                                                    , hauptReader.GetBoolean(isSanitaetshausOrdinal)
                                                    , hauptReader.GetBoolean(isVersandApoOrdinal)
                                                    , hauptReader.GetBoolean(isUmschreiberOrdinal)

                                                    , hauptReader.GetString(filialenOrdinal));

                    apothekenInformationen.Add(apotheke);
                }

                // The fallback is skipped when the caller asked only for billing master data,
                // leaving an empty array for the caller to handle.
                if (apothekenInformationen.Count < 1 && !isOnlyAusAbrechStammdaten)
                {
                    // In offline-only mode no online key pair is consulted, so a missing IK ends
                    // here.
                    if (GlobalKonfiguration.IsOfflineOnly)
                    {
                        throw new NoDataFoundException("Für das Apotheken-IK: " + apoIK + " konnten keine Daten gefunden werden.");
                    }
                    else
                    {
                        try
                        {
                            // The key pair for the IK is read from the database; its ApoName
                            // becomes the only real value of the placeholder.
                            PrivatePublicOnlineKey onlineKey = PrivatePublicOnlineKey.getKeyPairFromDB(apoIK);

                            // Placeholder record: month 0 (IsDummy), "Unbek." texts, empty
                            // address, state 0, flagged as main pharmacy with itself as main IK
                            // and an empty branch list.
                            Apotheke apotheke = new Apotheke(apoIK
                                    , 0
                                    , "Unbek."
                                    , "0"
                                    , "Unbek."
                                    , onlineKey.ApoName
                                    , ""
                                    , ""
                                    , ""
                                    , ""
                                    , 0
                                    , true
                                    , apoIK
                                    , false
                                    , false
                                    , false
                                    , false
                                    , false
                                    , false
                                    , "");
                            apothekenInformationen.Add(apotheke);
                        }
                        catch (Exception)
                        {
                            // Any failure of the key lookup is replaced by NoDataFoundException,
                            // so the cause is not passed on to the caller.
                            throw new NoDataFoundException("Für das Apotheken-IK: " + apoIK + " konnten keine Daten gefunden werden.");
                        }
                    }
                }

                // ToArray with the element type yields a real Apotheke[] that the cast accepts; an
                // ArrayList of mixed types would throw InvalidCastException here.
                return (Apotheke[])apothekenInformationen.ToArray(typeof(Apotheke));
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                throw e;
            }
            finally
            {
                // Unlike the other queries, this method does not log failures; the exception goes
                // to the caller unlogged.
                if (hauptReader != null)
                {
                    hauptReader.Close();
                    hauptReader.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public static bool hasApoIKAbrechnungsdaten(int apoIK)
        //---------------------------------------------------------------------------------
        {
            // Any row count above zero counts as having billing data.
            return (getAnzahlAbrechnungsMonateForApoIK(apoIK) > 0);
        }

        // Wie viele Daten sind in den STAMM-Tabellen nach einem Löschen des letzten Jahres übrig?
        //---------------------------------------------------------------------------------
        public static int getAnzahlAbrechnungsMonateForApoIK(int apoIK)
        //---------------------------------------------------------------------------------
        {
            SqlConnection connection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                connection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = connection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken nur für diese Apotheke 
                hauptCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM Apotheken WHERE ApoIK = @apoIK";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apoIK"].Value = apoIK;
                hauptCommand.Prepare();

                // Counts rows, not distinct months, so an IK with two rows in one month (e.g.
                // different Mandant values) counts as two.
                return Convert.ToInt32(hauptCommand.ExecuteScalar());
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Anzahl an Abrechnungsmonaten für ApoIK:  " + apoIK, e);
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
        }

        //---------------------------------------------------------------------------------	
        public void delete()
        //---------------------------------------------------------------------------------	
        {
            // Deletes by IK and month only, so every row of that month for the IK goes, whatever
            // its Mandant or InterneNr.
            DeleteFromDB(apoIK, abrechnungsMonatJJJJMM);
        }

        //---------------------------------------------------------------------------------
        public static void DeleteFromDB(int apoIK, int jjjjmm)
        //---------------------------------------------------------------------------------	
        {
            // Logged before the connection opens, so the log shows the attempt even when the
            // connection fails.
            Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " für Abrechnungsmonat: " + jjjjmm + " aus stamm..Apotheken");

            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                // The command is created before Open, which SqlClient allows; it is only executed
                // after the connection is open.
                command = connection.CreateCommand();
                //Öffnen 
                connection.Open();

                // Table qualified with stamm.. so the statement hits the master-data catalog
                // regardless of the connection's default database.
                command.CommandText = "DELETE FROM stamm..Apotheken "
                                    + " WHERE ApoIK = @apoIK AND AbrechnungsMonat = @abrechnungsMonatJJJJMM";

                // Prepare command for repeated execution 
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@abrechnungsMonatJJJJMM", System.Data.SqlDbType.Int);
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@abrechnungsMonatJJJJMM"].Value = jjjjmm;
                command.Prepare();

                // Zero affected rows is not an error; the group cleanup below still runs its
                // check.
                int rowsAffected = command.ExecuteNonQuery();

                Log.getInstance().info("Apotheke", "Löschen erfolgreich für " + rowsAffected + " Datensätze.");

                // hasApoIKAbrechnungsdaten opens a second connection and sees the delete above,
                // which is already committed because no transaction is used; the group rows are
                // removed only when no month row remains and IsApothekeOnline returns false.
                if (!hasApoIKAbrechnungsdaten(apoIK) && !PrivatePublicOnlineKey.IsApothekeOnline(apoIK))
                {
                    // apoabgleich: Keine Abrechnungsdaten vorhanden, dann muß auch die Zuordnung apoIK --> Online-KeyPair gelöscht werden
                    // ansonsten entstehen Problem beim Zugriff auf Offline-Daten
                    Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " aus stamm..ApoGrpZuord");
                    // The mapping rows are removed before the ApoGrp rows; both statements reuse
                    // the same command object and open connection.
                    command.CommandText = "DELETE FROM stamm..ApoGrpZuord "
                                        + " WHERE ApoIK = @apoIK";

                    // Prepare command for repeated execution 
                    command.Parameters.Clear();
                    // Parameters.Clear above drops the month parameter of the earlier statement,
                    // so the command carries only the @apoIK the new text names.
                    command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    command.Parameters["@apoIK"].Value = apoIK;
                    command.Prepare();

                    rowsAffected = command.ExecuteNonQuery();

                    Log.getInstance().info("Apotheke", "Das ApoIK: " + apoIK + " wurde aus 'ApoGrpZuord' gelöscht! Anzahl gelöschte Datensätze: " + rowsAffected);

                    // apoabgleich: Keine Abrechnungsdaten vorhanden, dann muß auch die Online-KeyPair gelöscht werden
                    Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " aus stamm..ApoGrp");
                    // Second cleanup step, run only after the mapping delete has succeeded; a
                    // failure here leaves the earlier deletes in place because each statement
                    // commits on its own.
                    command.CommandText = "DELETE FROM stamm..ApoGrp "
                                        + " WHERE ApoIK = @apoIK";

                    // Prepare command for repeated execution 
                    command.Parameters.Clear();
                    command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    command.Parameters["@apoIK"].Value = apoIK;
                    command.Prepare();

                    rowsAffected = command.ExecuteNonQuery();

                    Log.getInstance().info("Apotheke", "Das ApoIK: " + apoIK + " wurde aus 'ApoGrp' gelöscht! Anzahl gelöschte Datensätze: " + rowsAffected);
                }
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Löschen des Apotheken-IKs:  " + apoIK + " für Abrechnungsmonat: " + jjjjmm, e);
                // Logged with IK and month, then rethrown with the original stack trace.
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
        }

        //---------------------------------------------------------------------------------
        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        //---------------------------------------------------------------------------------	
        {
            // Same flow as DeleteFromDB, but removes all months of one year for the IK before the
            // group cleanup check.
            Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " für Abrechnungsjahr: " + jjjj + " aus stamm..Apotheken");

            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                //Öffnen 
                connection.Open();

                // Integer division on the int column selects the whole year, e.g. @YYYY 1234
                // matches months 123401 to 123412.
                command.CommandText = "DELETE FROM stamm..Apotheken "
                                    + " WHERE ApoIK = @apoIK AND (AbrechnungsMonat / 100) = @YYYY";

                // Prepare command for repeated execution 
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@YYYY", System.Data.SqlDbType.Int);
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@YYYY"].Value = jjjj;
                command.Prepare();

                int rowsAffected = command.ExecuteNonQuery();
                Log.getInstance().info("Apotheke", "Löschen erfolgreich für " + rowsAffected + " Datensätze.");

                // Same cleanup rule as in DeleteFromDB: only when the year delete left no month
                // row and the online check is negative.
                if (!hasApoIKAbrechnungsdaten(apoIK) && !PrivatePublicOnlineKey.IsApothekeOnline(apoIK))
                {
                    // apoabgleich: Keine Abrechnungsdaten vorhanden, dann muß auch die Zuordnung apoIK --> Online-KeyPair gelöscht werden
                    // ansonsten entstehen Problem beim Zugriff auf Offline-Daten
                    Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " aus stamm..ApoGrpZuord");
                    command.CommandText = "DELETE FROM stamm..ApoGrpZuord "
                                        + " WHERE ApoIK = @apoIK";

                    // Prepare command for repeated execution 
                    command.Parameters.Clear();
                    command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    command.Parameters["@apoIK"].Value = apoIK;
                    command.Prepare();

                    rowsAffected = command.ExecuteNonQuery();

                    Log.getInstance().info("Apotheke", "Das ApoIK: " + apoIK + " wurde aus 'ApoGrpZuord' gelöscht! Anzahl gelöschte Datensätze: " + rowsAffected);


                    // apoabgleich: Keine Abrechnungsdaten vorhanden, dann muß auch die Online-KeyPair gelöscht werden
                    Log.getInstance().info("Apotheke", "Versuche das Löschen der Apotheke: " + apoIK + " aus stamm..ApoGrp");
                    command.CommandText = "DELETE FROM stamm..ApoGrp "
                                        + " WHERE ApoIK = @apoIK";

                    // Prepare command for repeated execution 
                    command.Parameters.Clear();
                    command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    command.Parameters["@apoIK"].Value = apoIK;
                    command.Prepare();

                    rowsAffected = command.ExecuteNonQuery();

                    Log.getInstance().info("Apotheke", "Das ApoIK: " + apoIK + " wurde aus 'ApoGrp' gelöscht! Anzahl gelöschte Datensätze: " + rowsAffected);
                }
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Löschen des Apotheken-IKs:  " + apoIK + " für Abrechnungsjahr: " + jjjj, e);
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
        }

        //---------------------------------------------------------------------------------	
        public void Print()
        //---------------------------------------------------------------------------------	
        {
            // Writes IK, name, owner and street to standard output; nothing else is shown.
            Console.WriteLine(apoIK + "  - " + apoName + " - " + inhaber + " - " + strasse);
        }

        //---------------------------------------------------------------------------------	
        public void InsertApotheke()
        //---------------------------------------------------------------------------------	
        {
            // The instance logger receives this as its source object, while the error path below
            // passes the string "Apotheke".
            log.info(this, "Versuche das Hinzufügen der Apotheke: " + apoIK + " für Abrechnungsmonat: " + abrechnungsMonatJJJJMM + " zu stamm..Apotheke");
            SqlConnection connection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                connection.Open();

                //Command für connection erstellen. 
                SqlCommand command = connection.CreateCommand();
                command.CommandTimeout = 240;

                // The VALUES list has no column names, so the order of the 20 parameters must
                // match the column order of the Apotheken table exactly.
                command.CommandText = "INSERT INTO Apotheken VALUES ("
                                        + "@apoIK, "
                                        + "@abrechnungsMonatJJJJMM, "
                                        + "@mandant, "
                                        + "@interneNr, "
                                        + "@inhaber, "
                                        + "@apoName, "
                                        + "@strasse, "
                                        + "@plz, "
                                        + "@ort,"
                                        + "@nation,"
                                        + "@bundesland_Id,"
                                        + "@isHauptApo,"
                                        + "@hauptApoIK,"
                                        + "@isFilialApo,"
                                        + "@isApotheke,"
                                        + "@isKrankenhausApo,"
                                        + "@isSanitaetshaus,"
                                        + "@isVersandApo,"
                                        + "@isUmschreiber,"
                                        + "@filialen)";

                // Prepare command for repeated execution 
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                // Text sizes here (10, 5, 40, 3, 250) are the lengths this insert declares for the
                // varchar columns.
                command.Parameters.Add("@abrechnungsMonatJJJJMM", System.Data.SqlDbType.Int);
                command.Parameters.Add("@mandant", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@interneNr", System.Data.SqlDbType.VarChar, 5);
                command.Parameters.Add("@inhaber", System.Data.SqlDbType.VarChar, 40);
                command.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 40);
                command.Parameters.Add("@strasse", System.Data.SqlDbType.VarChar, 40);
                command.Parameters.Add("@plz", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@ort", System.Data.SqlDbType.VarChar, 40);
                command.Parameters.Add("@nation", System.Data.SqlDbType.VarChar, 3);
                command.Parameters.Add("@bundesland_Id", System.Data.SqlDbType.TinyInt);
                command.Parameters.Add("@isHauptApo", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@hauptApoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@isFilialApo", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isApotheke", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isKrankenhausApo", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isSanitaetshaus", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isVersandApo", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isUmschreiber", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@filialen", System.Data.SqlDbType.VarChar, 250);

                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@abrechnungsMonatJJJJMM"].Value = abrechnungsMonatJJJJMM;
                command.Parameters["@mandant"].Value = mandant;
                command.Parameters["@interneNr"].Value = interneNr;
                command.Parameters["@inhaber"].Value = inhaber;
                command.Parameters["@apoName"].Value = apoName;
                command.Parameters["@strasse"].Value = strasse;
                command.Parameters["@plz"].Value = plz;
                command.Parameters["@ort"].Value = ort;
                command.Parameters["@nation"].Value = nation;
                // The state is stored only as TinyInt id; the name is rebuilt from the join or
                // from the switch when records are read again.
                command.Parameters["@bundesland_Id"].Value = bundeslandId;
                command.Parameters["@isHauptApo"].Value = isHauptApo;
                command.Parameters["@hauptApoIK"].Value = hauptApoIK;
                command.Parameters["@isFilialApo"].Value = isFilialApo;
                command.Parameters["@isApotheke"].Value = isApotheke;
                command.Parameters["@isKrankenhausApo"].Value = isKrankenhausApo;
                command.Parameters["@isSanitaetshaus"].Value = isSanitaetshaus;
                command.Parameters["@isVersandApo"].Value = isVersandApo;
                command.Parameters["@isUmschreiber"].Value = isUmschreiber;
                command.Parameters["@filialen"].Value = filialen;

                command.Prepare();
                // The static cache is not touched, so a cached newest record for this IK stays as
                // it was after the insert.
                command.ExecuteNonQuery();

                log.info(this, "Hinzufügen erfolgreich!");
            }
            catch (Exception e)
            {
                log.error("Apotheke", "Fehler beim Insert des Apotheken-IKs:  " + apoIK + " für Abrechnungsmonat: " + abrechnungsMonatJJJJMM, e);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            } //Ende try-catch-finally 
        }

        //---------------------------------------------------------------------------------
        public static Apotheke getApothekenDatensatzFromByteData(byte[] infoCipByteData)
        //---------------------------------------------------------------------------------
        {
            // Encoding.Default is the system ANSI code page on .NET Framework, so umlauts come out
            // right only if the sender used the same code page.
            string apoInfoString = Encoding.Default.GetString(infoCipByteData);

            // Splitting on '\n' alone leaves a trailing '\r' on CRLF lines; the Trim on each value
            // removes it.
            string[] apoInfoLines = apoInfoString.Split('\n');

            // Defaults hold only until the matching line is found; since all 20 keys must be
            // present, a returned record has no default left.
            int apoIK = 0;
            int jjjjmm = 0;
            string mandant = "unbek.";
            string interneNr = "unbek.";
            string inhaber = "unbek.";
            string apoName = "unbek.";
            string strasse = "unbek.";
            string plz = "unbek.";
            string ort = "unbek.";
            string nation = "--";
            byte bundeslandId = 0;
            bool isHauptApo = false;
            Int32 hauptApoIK = 0;
            bool isFilialApo = false;

            bool isApotheke = false;
            bool isKrankenhausApo = false;
            bool isSanitaetshaus = false;
            bool isVersandApo = false;
            bool isUmschreiber = false;

            string filialen = "unbek.";

            // Counts matched lines, not distinct keys, so a repeated key raises the count and a
            // missing key lowers it.
            int felder = 0;
            foreach (string apoZeile in apoInfoLines)
            {
                if (apoZeile.StartsWith("JJJJMM:"))
                {
                    // Split(':')[1] takes only the text between the first and second colon, so a
                    // value that itself contains a colon is cut off; a non-numeric value throws
                    // FormatException.
                    jjjjmm = Convert.ToInt32(apoZeile.Split(':')[1].Trim());
                    felder += 1;
                }
                if (apoZeile.StartsWith("ApoIK:"))
                {
                    apoIK = Convert.ToInt32(apoZeile.Split(':')[1].Trim());
                    felder += 1;
                }
                if (apoZeile.StartsWith("InterneNr:"))
                {
                    interneNr = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("SubMandant:"))
                {
                    mandant = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }

                if (apoZeile.StartsWith("isHauptApotheke:"))
                {
                    // Only the exact lowercase text "true" sets the flag; "True" or "1" give
                    // false.
                    isHauptApo = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isFilialApotheke:"))
                {
                    isFilialApo = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isApotheke:"))
                {
                    isApotheke = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isKrankenhausApotheke:"))
                {
                    isKrankenhausApo = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isSanitaetshaus:"))
                {
                    isSanitaetshaus = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isVersandApotheke:"))
                {
                    isVersandApo = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }
                if (apoZeile.StartsWith("isUmschreiber:"))
                {
                    isUmschreiber = apoZeile.Split(':')[1].Trim().Equals("true");
                    felder += 1;
                }

                if (apoZeile.StartsWith("ApoName:"))
                {
                    apoName = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("Inhaber:"))
                {
                    inhaber = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("Strasse:"))
                {
                    strasse = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("Plz:"))
                {
                    plz = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("Ort:"))
                {
                    ort = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
                if (apoZeile.StartsWith("Bundesland_Id:"))
                {
                    // Convert.ToByte throws OverflowException for values above 255 and
                    // FormatException for non-numbers.
                    bundeslandId = Convert.ToByte(apoZeile.Split(':')[1].Trim());
                    felder += 1;
                }
                if (apoZeile.StartsWith("HauptApoIK:"))
                {
                    hauptApoIK = Convert.ToInt32(apoZeile.Split(':')[1].Trim());
                    felder += 1;
                }
                if (apoZeile.StartsWith("Nation:"))
                {
                    nation = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }

                // The key contains parentheses and a hyphen; StartsWith compares them literally.
                if (apoZeile.StartsWith("Filial-Apotheke(n):"))
                {
                    filialen = apoZeile.Split(':')[1].Trim();
                    felder += 1;
                }
            }

            //Fehlerbehandlung 
            if (felder != 20)
            {
                // Example: a block with all keys but Nation gives felder 19 and fails here; a
                // block with ApoName twice and no Inhaber gives 20 and passes.
                throw new ApothekenInfoException("Es wurden " + felder + " Felder erkannt, es müssen aber " + (20) + " Felder sein!");
            }

            // Uses the first constructor, so the state name is derived from Bundesland_Id rather
            // than read from the text.
            return new Apotheke(apoIK
                                , jjjjmm
                                , mandant
                                , interneNr
                                , inhaber
                                , apoName
                                , strasse
                                , plz
                                , ort
                                , nation
                                , bundeslandId
                                , isHauptApo
                                , hauptApoIK
                                , isFilialApo
                                , isApotheke
                                , isKrankenhausApo
                                , isSanitaetshaus
                                , isVersandApo
                                , isUmschreiber
                                , filialen);
        }

        /// <summary>
        /// Ermittelt zu einer Apotheken-IK den aktuellsten Apotheken-Namen. Die Abfrage unterstützt auch IKs die NIEMALS gefakt worden sind,
        /// dh die nicht im Apotheken-Stamm verzeichnet sind. In diesem Fall wird der Name aus dem Online-Schlüsselpaar der Apotheke ermittelt.
        /// </summary>
        /// <param name="ApothekenIK">Eine Apotheken-IK</param>
        /// <returns>Aus der i.d.R. Datenbank der Apotheken-Name</returns>
        //---------------------------------------------------------------------------------
        public static string getApothekenName(int ApothekenIK)
        //---------------------------------------------------------------------------------
        {
            // Goes through the cache and the online-key fallback, so an IK without table rows can
            // still yield the name stored with its key pair.
            return getAktuellestenApothekenDatensatzForApoIK(ApothekenIK).apoName;
        }

        //---------------------------------------------------------------------------------
        public static string[] getDistincteApothekenNamen()
        //---------------------------------------------------------------------------------
        {
            // The names come back in the name order that getDistincteApotheken produces.
            Apotheke[] apos = getDistincteApotheken();

            ArrayList apoNamen = new ArrayList();
            foreach (Apotheke apo in apos)
            {
                apoNamen.Add(apo.ApoName);
            }

            return (string[])apoNamen.ToArray(typeof(string));
        }

        //---------------------------------------------------------------------------------
        public static Apotheke[] getDistincteApotheken()
        //---------------------------------------------------------------------------------
        {
            // One query for the IK list, then one lookup per IK that the cache does not hold yet.
            ArrayList allApoIKs = Apotheke.getAlleApothekenIKs();

            ArrayList apos = new ArrayList();
            foreach (object obj in allApoIKs)
            {
                Apotheke apo = getAktuellestenApothekenDatensatzForApoIK((int)obj);
                apos.Add(apo);
            }

            Apotheke[] aktApos = (Apotheke[])apos.ToArray(typeof(Apotheke));

            // Same culture-sensitive ordering as in getAlleApotheken.
            Array.Sort(aktApos, delegate(Apotheke x, Apotheke y) { return String.Compare(x.apoName, y.apoName); }); 
            return aktApos;
        }

        //---------------------------------------------------------------------------------
        public static Apotheke[] getFilialApotheken(int hauptApoIK)
        //---------------------------------------------------------------------------------
        {
            // An IK missing from the table can still resolve to the placeholder, whose empty
            // Filialen splits into one empty string that Convert.ToInt32 rejects with
            // FormatException.
            List<string> filialenApoIKsAsString = new List<string>(getAktuellestenApothekenDatensatzForApoIK(hauptApoIK).Filialen.Split(','));

            ArrayList apos = new ArrayList();
            foreach (string apoIK in filialenApoIKsAsString)
            {
                // Convert.ToInt32 accepts surrounding spaces, so a list like "123, 456" parses;
                // each branch resolves to its own newest record.
                Apotheke apo = getAktuellestenApothekenDatensatzForApoIK(Convert.ToInt32(apoIK));
                apos.Add(apo);
            }

            return (Apotheke[])apos.ToArray(typeof(Apotheke));
        }

        //---------------------------------------------------------------------------------
        public static String[] getAlleVorliegendenAbrechnungsMonateAsJahrPlusMonatAsText()
        //---------------------------------------------------------------------------------
        {
            // Order follows the newest-first order of
            // getAlleVorliegendenAbrechnungsMonateAsJJJJMM.
            String[] resultStringJJJJMM = getAlleVorliegendenAbrechnungsMonateAsJJJJMM();

            ArrayList monate = new ArrayList();
            foreach (String monatJJJJMM in resultStringJJJJMM)
            {
                monate.Add(Tools.getJahrPlusMonatAsTextForJJJJMM(monatJJJJMM));
            }

            return (String[])monate.ToArray(typeof(String));
        }

        /// <summary>
        /// Ruft alle vorliegenden Abrechnungsmonate im Format 'JJJJMM' ab.
        /// </summary>
        /// <returns>Eine Liste mit Zeitpunkten</returns>
        //---------------------------------------------------------------------------------
        public static List<Periode> getAlleVorliegendenAbrechnungsMonate()
        //---------------------------------------------------------------------------------
        {
            List<Periode> perioden = new List<Periode>();
            foreach (string monatJJJJMM in getAlleVorliegendenAbrechnungsMonateAsJJJJMM())
            {
                // The strings were made from ints, so the conversion back cannot fail for values
                // produced by that method.
                perioden.Add(new Periode(Convert.ToInt32(monatJJJJMM)));
            }
            return perioden;
        }

        //---------------------------------------------------------------------------------
        public static String[] getAlleVorliegendenAbrechnungsMonateAsJJJJMM()
        //---------------------------------------------------------------------------------
        {
            // Debug entry only; the query below reads distinct months of all IKs.
            Log.getInstance().debug("Apotheke", "Ermittle vorliegende Abrechnungsmonate ...");

            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT AbrechnungsMonat FROM Apotheken ORDER BY AbrechnungsMonat DESC";

                // Prepare command for repeated execution 
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int abrechnungsMonatOrdinal = rdr.GetOrdinal("AbrechnungsMonat");

                // Go through reader and copy column fields 
                ArrayList resultString = new ArrayList();

                // Months are turned into strings by appending "", keeping the newest-first order
                // of the ORDER BY.
                while (rdr.Read())
                {
                    resultString.Add(rdr.GetInt32(abrechnungsMonatOrdinal) + "");
                }

                // An empty table is reported as NoDataFoundException, which the catch logs and
                // rethrows.
                if (resultString.Count < 1)
                {
                    throw new NoDataFoundException("Es konnten KEINE Abrechnungsmonate ermittelt werden.");
                }

                return (String[])resultString.ToArray(typeof(String));
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln aller vorliegenden Abrechnungsmonate!", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public static List<Periode> getAlleVorliegendenAbrechnungsMonateForApoIK(int apoIK)
        //---------------------------------------------------------------------------------
        {
            // Unlike the all-IK variant, an IK without rows yields an empty list instead of an
            // exception.
            Log.getInstance().debug("Apotheke", "Ermittle vorliegende Abrechnungsmonate für ApoIK: " + apoIK + "...");

            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            List<Periode> resultPeriode = new List<Periode>();
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT AbrechnungsMonat FROM Apotheken WHERE ApoIK = @apoIK ORDER BY AbrechnungsMonat DESC";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apoIK"].Value = apoIK;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int abrechnungsMonatOrdinal = rdr.GetOrdinal("AbrechnungsMonat");

                // Rows arrive newest first because of the ORDER BY in the query.
                while (rdr.Read())
                {
                    resultPeriode.Add(new Periode(rdr.GetInt32(abrechnungsMonatOrdinal)));
                }

                return resultPeriode;
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln aller vorliegenden Abrechnungsmonate für ApoIK: " + apoIK, e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public static List<int> getAlleVorliegendenAbrechnungsJJJJForApoIK(int apoIK)
        //---------------------------------------------------------------------------------
        {
            // Returns the distinct years in which the IK has rows, newest first.
            Log.getInstance().debug("Apotheke", "Ermittle vorliegende Jahre als JJJJ in dem die Apotheke: " + apoIK + " abgerechnet hat ...");

            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            List<int> resultInts = new List<int>();
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT (AbrechnungsMonat / 100) AS JJJJ FROM Apotheken WHERE ApoIK = @apoIK ORDER BY JJJJ DESC";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                hauptCommand.Parameters["@apoIK"].Value = apoIK;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int abrechnungsJJJJ = rdr.GetOrdinal("JJJJ");

                // The SQL divides the int column by 100, so JJJJ is already the year and reads as
                // Int32.
                while (rdr.Read())
                {
                    resultInts.Add(rdr.GetInt32(abrechnungsJJJJ));
                }

                return resultInts;
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln aller vorliegende Jahre als JJJJ in dem die Apotheke: " + apoIK + " abgerechnet hat.", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        /// <summary>
        /// Ermittelt die Apotheken-IK anhand eines Apotheken-Namens.
        /// </summary>
        /// <param name="apothekenName">Der Apotheken-Name</param>
        /// <returns>Die Apotheken-IK</returns>
        //---------------------------------------------------------------------------------
        public static int getIKForApothekenName(string apothekenName)
        //---------------------------------------------------------------------------------
        {
            // Stays 0 when no row carries the name, so callers get 0 instead of an exception.
            int resultApotheke = 0;

            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT ApoIK AS ApoIK FROM stamm..Apotheken WHERE ApoName = @apoName Order By AbrechnungsMonat DESC";

                // Prepare command for repeated execution 
                hauptCommand.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 40);
                // The match is on the whole name as given; the parameter is declared varchar(40)
                // like the column.
                hauptCommand.Parameters["@apoName"].Value = apothekenName;
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIKOrdinal = rdr.GetOrdinal("ApoIK");

                // Only the first row is read; with the descending ORDER BY that is the IK of the
                // newest month carrying this name.
                if (rdr.Read())
                {
                    resultApotheke = rdr.GetInt32(apoIKOrdinal);
                }

                return resultApotheke;
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln des Apotheken-IKs für Apothekenname: '" + apothekenName + "'", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------	
        public bool hasRezeptdaten()
        //---------------------------------------------------------------------------------	
        {
            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                //Connection mit der Read-Only-Datenbank aufnehmen. Um die Geschwindigkeit zu optimieren!! 
                connection = DBWork.getConnectionForCatalogAPO(this.AbrechnungsJahrJJJJ);
                // The catalog depends on the record's billing year, so a placeholder record with
                // month 0 asks for year 0.
                command = connection.CreateCommand();
                //Öffnen 
                connection.Open();
                // Counts prescription rows for the IK over the whole year catalog, not only this
                // record's month.
                command.CommandText = "SELECT COUNT(*) As Anzahl FROM Rezeptdaten WHERE ApoIK = @apoIK";

                // Prepare command for repeated execution 
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                command.Parameters["@apoIK"].Value = this.ApoIK;
                command.Prepare();
                // Any count above zero means prescription data exists.
                return (Convert.ToInt32(command.ExecuteScalar()) > 0);
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Rezeptdaten für ApoIK: " + this.ApoIK, e);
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
        }

        //---------------------------------------------------------------------------------	
        public static void DoKonsolidierung()
        //---------------------------------------------------------------------------------	
        {
            // Each record without prescription data is deleted through delete(), which can also
            // remove group data once the last month of an IK is gone. A record whose check fails
            // stops the consolidation.
            Apotheke[] allApoData = getDistincteApotheken();

            // getDistincteApotheken resolves each IK through the cache, so the outer loop sees one
            // newest record per IK.
            foreach (Apotheke apoData in allApoData)
            {
                // Reads the rows of the IK directly, not from the cache, so every month row is
                // checked.
                Apotheke[] apos = Apotheke.getApothekenDatensaetzeForApoIK(apoData.ApoIK);
                foreach (Apotheke apo in apos)
                {
                    // Each month row is checked against the catalog of its own year; rows without
                    // prescriptions are deleted one by one, and the cache keeps entries for
                    // deleted rows until clearDicOfAktuellsteApoData runs.
                    if (!apo.hasRezeptdaten())
                        apo.delete();
                }
            }
        }

        //---------------------------------------------------------------------------------
        public static Apotheke[] getApothekenDesAktuellstenMonats()
        //---------------------------------------------------------------------------------
        {
            // Returns all rows of the highest month in the table, mapped the same way as in
            // getApothekenDatensaetzeForApoIK.
            SqlConnection hauptConnection = null;
            SqlDataReader rdr = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = " SELECT "
                                            + "         A.*"
                                            + "        , B.Bundesland"
                                            + "    FROM "
                                            + "        Apotheken A LEFT OUTER JOIN Bundeslaender B "
                                            + "    ON "
                                            + "        A.Bundesland_Id = B.Bundesland_Id"
                                            + "  WHERE "
                                            + "        AbrechnungsMonat = (SELECT max(AbrechnungsMonat) FROM stamm..Apotheken)";


                // Prepare is called although the statement has no parameters; the subquery picks
                // the maximum month over the whole table.
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                rdr = hauptCommand.ExecuteReader();

                // column ordinals     
                int apoIkOrdinal = rdr.GetOrdinal("ApoIK");
                int abrechnungsMonatJJJJMMOrdinal = rdr.GetOrdinal("AbrechnungsMonat");
                int mandantOrdinal = rdr.GetOrdinal("Mandant");
                int interneNrOrdinal = rdr.GetOrdinal("InterneNr");
                int inhaberOrdinal = rdr.GetOrdinal("Inhaber");
                int apoNameOrdinal = rdr.GetOrdinal("ApoName");
                int strasseOrdinal = rdr.GetOrdinal("Strasse");
                int plzOrdinal = rdr.GetOrdinal("Plz");
                int ortOrdinal = rdr.GetOrdinal("Ort");
                int nationOrdinal = rdr.GetOrdinal("Nation");
                int bundeslandIdOrdinal = rdr.GetOrdinal("Bundesland_Id");
                int bundeslandOrdinal = rdr.GetOrdinal("Bundesland");

                int isHauptApoOrdinal = rdr.GetOrdinal("IsHauptApo");
                int hauptApoIKOrdinal = rdr.GetOrdinal("HauptApoIK");
                int isFilialApoOrdinal = rdr.GetOrdinal("IsFilialApo");

                int isApothekeOrdinal = rdr.GetOrdinal("IsApotheke");
                int isKrankenhausApoOrdinal = rdr.GetOrdinal("IsKrankenhausApo");
                int isSanitaetshausOrdinal = rdr.GetOrdinal("IsSanitaetshaus");
                int isVersandApoOrdinal = rdr.GetOrdinal("IsVersandApo");
                int isUmschreiberOrdinal = rdr.GetOrdinal("IsUmschreiber");

                int filialenOrdinal = rdr.GetOrdinal("Filialen");

                // Go through reader and copy column fields 
                ArrayList apothekenInformationen = new ArrayList();

                while (rdr.Read())
                {
                    Apotheke apotheke = new Apotheke(rdr.GetInt32(apoIkOrdinal)
                                                    , rdr.GetInt32(abrechnungsMonatJJJJMMOrdinal)
                                                    , rdr.GetString(mandantOrdinal)
                                                    , rdr.GetString(interneNrOrdinal)
                                                    , rdr.GetString(inhaberOrdinal)
                                                    , rdr.GetString(apoNameOrdinal)
                                                    , rdr.GetString(strasseOrdinal)
                                                    , rdr.GetString(plzOrdinal)
                                                    , rdr.GetString(ortOrdinal)
                                                    , rdr.GetString(nationOrdinal)
                                                    , rdr.GetByte(bundeslandIdOrdinal)
                                                    , rdr.GetString(bundeslandOrdinal)
                                                    , rdr.GetBoolean(isHauptApoOrdinal)
                                                    , rdr.GetInt32(hauptApoIKOrdinal)
                                                    , rdr.GetBoolean(isFilialApoOrdinal)

                                                    , rdr.GetBoolean(isApothekeOrdinal)
                                                    , rdr.GetBoolean(isKrankenhausApoOrdinal)
                                                    , rdr.GetBoolean(isSanitaetshausOrdinal)
                                                    , rdr.GetBoolean(isVersandApoOrdinal)
                                                    , rdr.GetBoolean(isUmschreiberOrdinal)

                                                    , rdr.GetString(filialenOrdinal));

                    apothekenInformationen.Add(apotheke);
                }

                // An empty result, e.g. an empty table, is reported as NoDataFoundException.
                if (apothekenInformationen.Count < 1)
                {
                    throw new NoDataFoundException("Es konnten keine Daten gefunden werden.");
                }

                return (Apotheke[])apothekenInformationen.ToArray(typeof(Apotheke));
            }
            catch (Exception e)
            {
                // Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Apotheken des aktuellsten Abrechnungsmonats!!", e);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public void doUpdateAlleApothekenNamen2Newest()
        //---------------------------------------------------------------------------------
        {
            // Instance method: the IK and InterneNr of this object select the rows to update.
            log.info(this, "Versuche das Update newest Apothekenname ...");

            SqlConnection connection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                connection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                connection.Open();

                //Command für connection erstellen. 
                SqlCommand command = connection.CreateCommand();
                command.CommandTimeout = 240;


                // Sets the name of every row with this IK and InterneNr to the name found in the
                // newest month of that same pair; SQL Server rejects the subquery if that month
                // holds more than one matching row.
                command.CommandText = "UPDATE Apotheken "
                                    + "    SET Aponame = "
                                    + "           (SELECT"
                                    + "                    ApoName"
                                    + "                FROM"
                                    + "                    Apotheken b"
                                    + "                WHERE"
                                    + "                    AbrechnungsMonat = " 
                                    + "                    (SELECT"
                                    + "                            max(AbrechnungsMonat)"
                                    + "                        FROM"
                                    + "                            Apotheken c"
                                    + "                        WHERE"
                                    + "                            c.ApoIK = @apoIK"
                                    + "                        AND"
                                    + "                            c.InterneNr = @interneNr"
                                    + "                         )"
                                    + "              AND"
                                    + "                    b.ApoIK = @apoIK"
                                    + "              AND"
                                    + "                    b.InterneNr = @interneNr"
                                    + "              )"
                                    + " WHERE ApoIK = @apoIK AND InterneNr = @interneNr";

                // Prepare command for repeated execution 
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@interneNr", System.Data.SqlDbType.VarChar, 5);

                // Only these two fields are sent; the object's own apoName and the cache are not
                // changed by the update.
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@interneNr"].Value = interneNr;

                command.Prepare();
                // rowsAffected counts all rows of the pair, including those whose name was already
                // the newest.
                int rowsAffected = command.ExecuteNonQuery();

                log.info(this, "Update to newest erfolgreich! Rows: " + rowsAffected);
            }
            catch (Exception e)
            {
                log.error(this, "Fehler beim Update newest Apothekennamen des Apotheken-IKs:  " + apoIK + " für i-Nr: " + interneNr, e);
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
        }

        //---------------------------------------------------------------------------------
        public override bool Equals(object obj)
        //---------------------------------------------------------------------------------
        {
            //Wenn das Argument null ist, oder die Typen nicht übereinstimmen, sind die Objekte ungleich.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // The type check above guarantees this cast succeeds.
            Apotheke other = ((Apotheke)obj);
            // String fields are compared with Equals on the left value, so a null in this object's
            // text fields throws NullReferenceException.
            return //Überprüft jedes Attribute.
                this.apoIK == other.apoIK
                && this.AbrechnungsMonatJJJJMM == other.AbrechnungsMonatJJJJMM 
                && this.Mandant.Equals(other.Mandant)
                && this.InterneNr.Equals(other.InterneNr)
                && this.Inhaber.Equals(other.Inhaber)
                && this.ApoName.Equals(other.ApoName)
                && this.Strasse.Equals(other.Strasse)
                && this.Plz.Equals(other.Plz)
                && this.Ort.Equals(other.Ort)
                && this.Nation.Equals(other.Nation)
                && this.bundeslandId.Equals(other.bundeslandId)
                && this.BundeslandName.Equals(other.BundeslandName)
                && this.isHauptApo.Equals(other.isHauptApo)
                && this.hauptApoIK.Equals(other.hauptApoIK)
                && this.isFilialApo.Equals(other.isFilialApo)

                && this.isApotheke.Equals(other.isApotheke)
                && this.isKrankenhausApo.Equals(other.isKrankenhausApo)
                && this.isSanitaetshaus.Equals(other.isSanitaetshaus)
                && this.isVersandApo.Equals(other.isVersandApo)
                && this.isUmschreiber.Equals(other.isUmschreiber)
                && this.Filialen.Equals(other.Filialen);
        }

        /// <summary>
        /// Ermittelt die faken Mandanten, i.d.R. die Stammdaten-Quelle.
        /// </summary>
        /// <returns>Eine Liste mit Stammdaten-Quellen</returns>
        //---------------------------------------------------------------------------------
        public static List<Mandant> getDistincteMandanten()
        //---------------------------------------------------------------------------------
        {
            // Reads the distinct Mandant values of the Apotheken table and wraps each in a Mandant
            // object.
            SqlConnection hauptConnection = null;
            SqlDataReader hauptReader = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 240;

                // Holt die Stammdaten aus der Tabelle Apotheken 
                hauptCommand.CommandText = "SELECT DISTINCT Mandant AS Mandant FROM Apotheken";

                // Prepare command for repeated execution 
                hauptCommand.Prepare();

                // Call Execute reader to get query results 
                hauptReader = hauptCommand.ExecuteReader();

                // column ordinals     
                int mandantOrdinal = hauptReader.GetOrdinal("Mandant");

                // Go through reader and copy column fields 
                List<Mandant> mandanten = new List<Mandant>();
                while (hauptReader.Read())
                {
                    // GetString throws on a NULL Mandant, so every row needs a value.
                    mandanten.Add(new Mandant(hauptReader.GetString(mandantOrdinal)));
                }

                // An empty table is reported as NoDataFoundException rather than an empty list.
                if (mandanten.Count < 1)
                {
                    throw new NoDataFoundException("Es konnten keine Daten gefunden werden.");
                }

                return mandanten;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Distincten Mandanten!", e);
                throw;
            }
            finally
            {
                if (hauptReader != null)
                {
                    hauptReader.Close();
                    hauptReader.Dispose();
                }
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            } 
        }

        //---------------------------------------------------------------------------------
        public override int GetHashCode()
        //---------------------------------------------------------------------------------
        {
            // Combines only the four key fields as one string; records that are equal under Equals
            // share these fields and so share the hash.
            return (apoIK.ToString() +
                    abrechnungsMonatJJJJMM.ToString() +
                    mandant +
                    interneNr).GetHashCode();
        }

        //---------------------------------------------------------------------------------
        public bool isDemoApotheke()
        //---------------------------------------------------------------------------------
        {
            // Checks only this record's IK against the fixed list below.
            return isDemoApothekenIK(apoIK);
        }

        //---------------------------------------------------------------------------------
        public static bool isDemoApothekenIK(int apothekenIK)
        //---------------------------------------------------------------------------------	
        {
            // Compares against four fixed IK literals in code, without any database access.
            return (apothekenIK == 301234561) || (apothekenIK == 301234562) || (apothekenIK == 301234563) || (apothekenIK == 301234564);
        }

        /// <summary>
        /// Prüft nach, ob die als DEMO-Apotheken definierten Apotheken vorhanden sind.
        /// </summary>
        /// <returns>Wenn true, dann sind die DEMO-Apotheken vorhanden</returns>
        //---------------------------------------------------------------------------------
        public static bool IsDemoApothekeVorhanden()
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle Apotheken
                hauptCommand.CommandText = "SELECT count(*) AS Anzahl FROM Apotheken WHERE ApoIK IN (301234561, 301234562)";

                // The SQL lists only 301234561 and 301234562, two of the four literals that
                // isDemoApothekenIK checks, and looks in Apotheken, not in the key table.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der DEMO-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        /// <summary>Prüft nach, ob die als apoabgleich-Testerservice definierten Apotheken und die demo-Apotheke vorhanden sind.
        ///   Dieser Methode wird zentral für die Prüfung bzgl kommerzieller Export (Nachprüf-Apotheken) verwendet.</summary>
        /// <returns>Wenn true, (mindestens einem) der Apotheken-IKs für apoabgleich oder DEMO-Zugriff vorhanden sind</returns>
        //---------------------------------------------------------------------------------
        public static bool AreDemoApothekenOrMesseApothekeAvailable()
        //---------------------------------------------------------------------------------
        {
            // Checks the online key table, not the master data, for the four listed IKs.
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle PrivatePublicOnlineKeys
                hauptCommand.CommandText = "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK IN " +
                                                                                                                      "(303100245, " +
                                                                                                                       "301234561, " +
                                                                                                                       "301234562, " +
                                                                                                                       "302404843)";
                // True if at least one of the listed IKs has a key row.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der apoabgleich Betatest-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        /// <summary>Prüft nach, ob die als apoabgleich-Nutzer für CSV-Bestandsabgleich identifizierten Apotheken vorhanden sind </summary>
        /// <returns>Wenn true, mindestens eine registrierten Apotheken-IKs für apoabgleich CSV-Export vorhanden ist</returns>
        //---------------------------------------------------------------------------------
        public static bool AreCSVBestandsabgleichApothekeAvailable()
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle PrivatePublicOnlineKeys
                hauptCommand.CommandText =   "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK IN (303100245,  301234561,  301234562,   302600135,   301304919,   301310893,     301314820,   301500951,     301508517,    301509175)";

                // Same check as above against a longer fixed IK list; one matching key row is
                // enough.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der apoabgleich Betatest-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }


        /// <summary>Prüft nach, ob die als apoabgleich-Testerservice definierten Apotheken vorhanden sind.</summary>
        /// <returns>Wenn true, mindestens eine registrierten Apotheken-IKs für apoabgleich vorhanden ist</returns>
        //---------------------------------------------------------------------------------
        public static bool AreBestandsabgleichTesterAvailable()
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle PrivatePublicOnlineKeys
                hauptCommand.CommandText =   "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK IN (303100245,  301234561,  301234562,   302600135,   301310893,     303730873,     303731976,    301302461,    301312054,    301313590,     302603081,    308202820,    308203694,    301509244,    304504096,     303712962,     301305738,    301307752,    301312862,    301312873,  301309549,  301316332, 302101017,  303200883,   302603651,   303516646,   301306864,   301507151,   302403864,   302404364,   302404079,   302401884,   304209624,  303732170,  303702700,   301202961,   301200435)";

                // Same check against a further fixed list; the result is true as soon as any
                // listed IK has a key row.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der apoabgleich Betatest-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        /// <summary>Prüft nach, ob die als apoabgleich-Testerservice definierten Apotheken vorhanden sind. </summary>
        /// <returns>Wenn true, mindestens eine registrierten Apotheken-IKs für apoabgleich vorhanden ist</returns>
        //---------------------------------------------------------------------------------
        public static bool AreDauerverordnungsBetaTesterAvailable()
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle PrivatePublicOnlineKeys
                hauptCommand.CommandText = "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK IN " +
                                                                                                                      "(303100245, " +
                                                                                                                       "301234561, " +
                                                                                                                       "301234562, " +
                                                                                                                       "300301890, " +
                                                                                                                       "309500798, " +
                                                                                                                       "300201218, " +
                                                                                                                       "300400388)";
                // Same pattern: true if any of the seven listed IKs has a key row.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der Dauerverordnungs TEST-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        /// <summary>Prüft die Existenz einer Apotheke "Stadt-Apotheke" im Apotheken-Stammdaten-Stamm</summary>
        /// <returns>Wenn vorhanden, dann 'wahr'</returns>
        //---------------------------------------------------------------------------------
        public static bool IsStadtApothekeAvailable()
        //---------------------------------------------------------------------------------
        {
            // The name is matched exactly as written, through the shared name check below.
            return IsApothekenNameAvailable("Stadt-Apotheke");
        }

        /// <summary>Prüft die Existenz einer Apotheke "Land-Apotheke" im Apotheken-Stammdaten-Stamm</summary>
        /// <returns>Wenn vorhanden, dann 'wahr'</returns>
        //---------------------------------------------------------------------------------
        public static bool IsLandApothekeAvailable()
        //---------------------------------------------------------------------------------
        {
            return IsApothekenNameAvailable("Land-Apotheke");
        }

        /// <summary>wird verwendet von  IsStadtApothekeAvailable() IsLandApothekeAvailable()</summary>
        /// <param name="apoName">ApoName des Datensatzes</param>
        //---------------------------------------------------------------------------------
        private static bool IsApothekenNameAvailable(string apoName)
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle Apotheken
                hauptCommand.CommandText = "SELECT count(*) AS Anzahl FROM stamm..Apotheken WHERE ApoName = @apoName";
                hauptCommand.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 40);
                // A null name is sent as DBNull, and under the default ANSI_NULLS setting "= NULL"
                // matches no row, so the result is false.
                hauptCommand.Parameters["@apoName"].Value = (object)apoName ?? DBNull.Value;

                // Counts matching rows over all months; one row is enough.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler bei Methode: IsApothekenNameAvailable()!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }

        //---------------------------------------------------------------------------------
        public static void clearDicOfAktuellsteApoData()
        //---------------------------------------------------------------------------------
        {
            // Empties the shared cache, so the next lookup of every IK goes back to the database.
            dicOfAktuellsteApoData.Clear();
        }


        /// <summary>Prüft nach, ob die Apotheken vorhanden sind, die definiert sind zur Behebung von Exception-Fehlern bzgl NullPointer</summary>
        /// <returns>Wenn true, (mindestens einem) der Apotheken-IKs für EasyTax-Nutzung vorhanden sind</returns>
        //---------------------------------------------------------------------------------
        public static bool AreEasytaxRezeptKontrolleTesterAvailable()
        //---------------------------------------------------------------------------------
        {
            SqlConnection hauptConnection = null;
            try
            {
                //Connection mit der Datenbank aufnehmen. 
                hauptConnection = DBWork.getConnectionForCatalogSTAMM();
                //Öffnen 
                hauptConnection.Open();
                //Command für hauptConnection erstellen. 
                SqlCommand hauptCommand = hauptConnection.CreateCommand();
                hauptCommand.CommandTimeout = 60;

                // Holt die Stammdaten aus der Tabelle PrivatePublicOnlineKeys
                hauptCommand.CommandText = "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK IN " +
                                                                                                   "(260641312, " +  // Nullpointer, Grund: PPK-String ohne Modulus von easytax, easytax-Apo 1 
                                                                                                    "261201540)";     // Nullpointer, Grund: ApoIK ist NICHT in Tabelle stamm..ApoGrp gelistet, easytax-Apo 2
                // True if either of the two listed IKs has a key row; the inline notes give the
                // reason each IK is listed.
                return Convert.ToInt32(hauptCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                //Fehlerbehandlung 
                Log.getInstance().error("Apotheke", "Fehler beim Ermitteln der easytax Rezeptkontrolle Betatest-Apotheken!", e);
                throw;
            }
            finally
            {
                if (hauptConnection != null)
                {
                    hauptConnection.Close();
                    hauptConnection.Dispose();
                }
            }
        }
        #endregion
    } //class
}
