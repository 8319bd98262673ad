/*
 * Holds one retax case as a flat record that XmlSerializer can write and read under the root
 * RetaxV5, and maps that record to rows of the stamm..Retax table. Delete, update and the
 * existence check key rows by JJJJMM together with TA1. Loading can also go by VorgangsId, or can
 * fetch whole lists that are filtered by a WHERE fragment and ordered by JJJJMM. Each database
 * method opens its own connection from DBWork, logs any exception and rethrows it, and closes the
 * connection in finally. The other helpers turn stored cent amounts and month codes into display
 * values, and pack an objection subject and letter into einspruchText between two marker strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml.Serialization;
using De.BradeFen.DBCoreLib;
using static De.BradeFen.CommonLib.Objects.Online.Retax.RetaxV5;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    /// <summary>
    /// XmlSerializer maps each public field to the element named in its XmlElement attribute. The
    /// private lastChange has no attribute and is not public, so it is left out of the XML and is
    /// lost on a serialize and deserialize round trip.
    /// </summary>
    [XmlRoot("RetaxV5")]
    public class RetaxV5
    {
        /// <summary>
        /// getTypeOfRetaxAsText returns this label when typeOfRetax equals
        /// TypeOfRetax.APOTHEKE_SELBST.
        /// </summary>
        public const string TypeByApotheke = "Apotheke";
        /// <summary>
        /// getTypeOfRetaxAsText returns this label for every other typeOfRetax value.
        /// </summary>
        public const string TypeOfDordadexAvn = "DORDADEX/AVN";

        /// <summary>
        /// This field is read back with GetInt32 and bound as SqlDbType.Int in insert, update and
        /// FromVorgangsId, so stored values have to fit in an int even though the field is a long.
        /// </summary>
        [XmlElement("vorgangsId")] public long vorgangsId;

        [XmlElement("apoIK")] public int apoIK;

        /// <summary>
        /// Year and month as six digits, for example 202403. Together with ta1 it is the row key
        /// that delete, update, updateOnParts, isExistingJJJJMMandTA1 and FromJJJJMMandTA1 use, so
        /// changing it on a loaded object moves those calls to a different row.
        /// </summary>
        [XmlElement("jjjjmm")] public int jjjjmm;

        [XmlElement("ta1")] public int ta1;

        [XmlElement("pic")] public int pic;

        [XmlElement("belegNummer")] public long belegNummer;

        [XmlElement("kostentraegerIK")] public int kostentraegerIK;

        [XmlElement("kostentraegerName")] public string kostentraegerName;

        /// <summary>
        /// Amount in cents. getRueckforderungsBetragKasseAsDouble divides it by 100, so 12345 is
        /// shown as 123.45.
        /// </summary>
        [XmlElement("rueckforderungsbetragKasse")]
        public int rueckforderungsbetragKasse;

        /// <summary>
        /// Amount in cents, converted for display by getAkzeptierterBetragApothekeAsDouble in the
        /// same way as the refund amount.
        /// </summary>
        [XmlElement("akzeptierterBetragApo")] public int akzeptierterBetragApo;

        [XmlElement("kategorie")] public string kategorie;

        [XmlElement("memoText")] public string memoText;

        /// <summary>
        /// When isEinspruch is set, the parse helpers expect FLAG_START, the subject, FLAG_END and
        /// then the letter as Base64, in that order, as written by setAnschreibenTextPlusBetreff.
        /// </summary>
        [XmlElement("einspruchText")] public string einspruchText;

        /// <summary>
        /// insert ignores this field and writes the current Unix time in seconds from Tools. The
        /// field only holds the stored value after the row has been loaded again.
        /// </summary>
        [XmlElement("angelegtAm")] public long angelegtAm;

        [XmlElement("isChecked")] public bool isChecked;

        [XmlElement("checkedAm")] public long checkedAm;

        [XmlElement("isTransmited")] public bool isTransmited;

        [XmlElement("isDeleted")] public bool isDeleted;

        [XmlElement("isEinspruch")] public bool isEinspruch;

        /// <summary>
        /// IsRetaxVomEqualsOrBefore reads this as Unix seconds through
        /// Tools.getDateTimeFromUnixFromSekunden.
        /// </summary>
        [XmlElement("retaxVom")] public long retaxVom;

        [XmlElement("einspruchVom")] public long einspruchVom;

        /// <summary>
        /// The first nine characters are parsed as a number by getPruefZentrumsId, and
        /// getPruefZentrumsName returns the rest.
        /// </summary>
        [XmlElement("pruefZentrumName")] public string pruefZentrumName;

        [XmlElement("strasse")] public string strasse;

        [XmlElement("plz")] public string plz;

        [XmlElement("ort")] public string ort;

        [XmlElement("stapelId")] public long stapelId;

        /// <summary>
        /// Set only by the private constructor from the LastChange column. Objects built with the
        /// public constructors keep DateTime.MinValue here, and insert, update and updateOnParts
        /// let the database write getDate() instead of this value.
        /// </summary>
        private DateTime lastChange;

        [XmlElement("userNameErledigt")] public string userNameErledigt;

        [XmlElement("optionalTextPruefzentrum")]
        public string optionalTextPruefzentrum;

        [XmlElement("optionalBetreff")] public string optionalBetreff;

        [XmlElement("gutschriftStatus")] public string gutschriftStatus;

        [XmlElement("einspruchStatus")] public string einspruchStatus;

        /// <summary>
        /// Booking amount in cents, shown through getBuchungsBetragAsDouble.
        /// </summary>
        [XmlElement("buchungsBetrag")] public int buchungsBetrag;

        /// <summary>
        /// Four-digit year and month without the century, for example 2403. The two date helpers
        /// add 200000 to get 202403.
        /// </summary>
        [XmlElement("buchungAmJJMM")] public short buchungAmJJMM;

        [XmlElement("retaxGrund")] public string retaxGrund;

        [XmlElement("retaxStatus")] public string retaxStatus;

        [XmlElement("sachbearbeiter")] public string sachbearbeiter;

        /// <summary>
        /// Holds the int value of the nested TypeOfRetax enum. insert writes it, but update and
        /// updateOnParts leave the column unchanged.
        /// </summary>
        [XmlElement("typeOfRetax")] public int typeOfRetax;

        /// <summary>
        /// Getter used because the field itself is private and is not serialized.
        /// </summary>
        public DateTime getLastChange()
        {
            return lastChange;
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances while it
        /// deserializes.
        /// </summary>
        public RetaxV5()
        {
        }

        /// <summary>
        /// Builds a new case for insert, with the identifying data only. vorgangsId, the amounts
        /// and the flags keep their defaults of zero and false.
        /// </summary>
        public RetaxV5(int apoIK, int jjjjmm, int ta1, int pic, long belegNummer, int kostentraegerIK,
            string kostentraegerName, long stapelId)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            this.ta1 = ta1;
            this.pic = pic;
            this.belegNummer = belegNummer;
            this.kostentraegerIK = kostentraegerIK;
            this.kostentraegerName = kostentraegerName;
            this.stapelId = stapelId;
            // insert binds kategorie and memoText as they are, without the empty-string fallback
            // it uses for most other strings, so they start as empty strings instead of null.
            kategorie = "";
            memoText = "";
            // New cases default to the pharmacy type, which getTypeOfRetaxAsText shows as
            // TypeByApotheke.
            typeOfRetax = (int)TypeOfRetax.APOTHEKE_SELBST;
        }

        /// <summary>
        /// Konstruktor.
        /// 
        /// private, weil wielleicht nicht alles in der Datenbank wirklich gepflegt wird ...
        /// </summary>
        private RetaxV5(long vorgangsId, int apoIK, int jjjjmm, int ta1, int pic, long belegNummer,
            int kostentraegerIK, string kostentraegerName, int rueckforderungsbetragKasse, int akzeptierterBetragApo,
            string kategorie, string memoText, string einspruchText, long angelegtAm, bool isChecked, long checkedAm,
            bool isTransmited, bool isDeleted, bool isEinspruch, long retaxVom, long einspruchVom,
            string pruefZentrumName, string strasse, string plz, string ort, long stapelId, DateTime lastChange,
            string userNameErledigt, string optionalTextPruefzentrum, string optionalBetreff,
            string gutschriftStatus, string einspruchStatus, int buchungsBetrag, short buchungAmJJMM,
            string retaxGrund, string retaxStatus, string sachbearbeiter, int typeOfRetax)
        {
            // Only the three static loaders call this constructor, and they pass one value for
            // every column of a single row, including lastChange, which no public member can set.
            this.vorgangsId = vorgangsId;
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            this.ta1 = ta1;
            this.pic = pic;
            this.belegNummer = belegNummer;
            this.kostentraegerIK = kostentraegerIK;
            this.kostentraegerName = kostentraegerName;
            this.rueckforderungsbetragKasse = rueckforderungsbetragKasse;
            this.akzeptierterBetragApo = akzeptierterBetragApo;
            this.kategorie = kategorie;
            this.memoText = memoText;
            this.einspruchText = einspruchText;
            this.angelegtAm = angelegtAm;
            this.isChecked = isChecked;
            this.checkedAm = checkedAm;
            this.isTransmited = isTransmited;
            this.isDeleted = isDeleted;
            this.isEinspruch = isEinspruch;
            this.retaxVom = retaxVom;
            this.einspruchVom = einspruchVom;
            this.pruefZentrumName = pruefZentrumName;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.stapelId = stapelId;
            this.lastChange = lastChange;
            this.userNameErledigt = userNameErledigt;
            this.optionalTextPruefzentrum = optionalTextPruefzentrum;
            this.optionalBetreff = optionalBetreff;
            this.gutschriftStatus = gutschriftStatus;
            this.einspruchStatus = einspruchStatus;
            this.buchungsBetrag = buchungsBetrag;
            this.buchungAmJJMM = buchungAmJJMM;
            this.retaxGrund = retaxGrund;
            this.retaxStatus = retaxStatus;
            this.sachbearbeiter = sachbearbeiter;
            this.typeOfRetax = typeOfRetax;
        }

        /**
         * löscht den RetaxVorgang
         */
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Removes every row with this TA1 and JJJJMM, not only the row with this object's
                // vorgangsId. The object itself keeps its field values afterwards.
                cmd.CommandText = "DELETE FROM stamm..Retax WHERE TA1 = @ta1 AND JJJJMM = @jjjjmm";

                cmd.Parameters.Add("@ta1", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);


                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;

                // The parameters are declared with their types before Prepare, and Prepare then
                // runs once before the single ExecuteNonQuery.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Logs with this instance as the source and rethrows with the original stack, so
                // callers still see the failure.
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the connection is closed and disposed
                // however the method ends.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /**
         * schaut, ob es die zum JJJJMM und TA1 geleichlautende RetaxDaten schon gibt ...
         */
        public static bool isExistingJJJJMMandTA1(int jjjjmm, int ta1)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Counts the matching rows in SQL, so only a single scalar comes back and no row
                // data is transferred.
                cmd.CommandText = "SELECT count(*) AS Anzahl FROM stamm..Retax WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";

                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters.Add("@ta1", SqlDbType.Int);

                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;

                cmd.Prepare();

                // Returns true only when exactly one row matches. Zero rows give false, and so do
                // two or more rows with the same JJJJMM and TA1. ExecuteScalar returns the count
                // column of the first row.
                return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
            }
            catch (Exception ex)
            {
                // Logs under the plain source name "Retax", because a static method has no
                // instance to pass.
                Log.getInstance()
                    .error("Retax", "Exception bei Methode: isExistingJJJJMMandTA1():\n\n" + ex.ToString());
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

        /**
         * holt aus der Datenbank den Retax-Vorgang zu JJJJMM und TA1, oder null
         */
        public static RetaxV5 FromJJJJMMandTA1(int jjjjmm, int ta1)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            RetaxV5 retaxV5 = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // SELECT * returns every column, and the ordinals below pick them out by name, so
                // the column order of the table does not matter here.
                cmd.CommandText = "SELECT * FROM stamm..Retax WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";
                cmd.Prepare();

                // The parameters are added after Prepare and receive their values before
                // ExecuteReader runs, which is the point where they are sent.
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters.Add("@ta1", SqlDbType.Int);

                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;

                reader = cmd.ExecuteReader();

                // GetOrdinal works on the schema of the result, so these lookups also succeed when
                // no row matches. A renamed or missing column throws IndexOutOfRangeException here
                // before any row is read.
                int vorgangsId = reader.GetOrdinal("vorgangsId");
                int pic = reader.GetOrdinal("PIC");
                int apoIK = reader.GetOrdinal("apoIK");
                int belegNummer = reader.GetOrdinal("BelegNummer");
                int kostentraegerIK = reader.GetOrdinal("KostentraegerIK");
                int kostentraegerName = reader.GetOrdinal("KostentraegerName");
                int kategorie = reader.GetOrdinal("Kategorie");
                int memoText = reader.GetOrdinal("MemoText");
                int einspruchText = reader.GetOrdinal("EinspruchText");
                int rueckforderungsbetragKasse = reader.GetOrdinal("RueckforderungsbetragKasse");
                int akzeptierterBetragApo = reader.GetOrdinal("AkzeptierterBetragApo");
                int angelegtAm = reader.GetOrdinal("AngelegtAm");
                int isChecked = reader.GetOrdinal("IsChecked");
                int checkedAm = reader.GetOrdinal("checkedAm");
                int isTransmited = reader.GetOrdinal("IsTransmited");
                int isDeleted = reader.GetOrdinal("IsDeleted");
                int isEinspruch = reader.GetOrdinal("IsEinspruch");
                int retaxVom = reader.GetOrdinal("RetaxVom");
                int einspruchVom = reader.GetOrdinal("EinspruchVom");
                int pruefZentrumName = reader.GetOrdinal("PruefZentrumName");
                int strasse = reader.GetOrdinal("Strasse");
                int plz = reader.GetOrdinal("PLZ");
                int ort = reader.GetOrdinal("Ort");
                int stapelId = reader.GetOrdinal("StapelId");
                int lastChange = reader.GetOrdinal("LastChange");
                int userNameErledigt = reader.GetOrdinal("UserNameErledigt");
                int optionalTextPruefzentrum = reader.GetOrdinal("OptionalTextPruefzentrum");
                int optionalBetreff = reader.GetOrdinal("OptionalBetreff");
                int gutschriftStatus = reader.GetOrdinal("GutschriftStatus");
                int einspruchStatus = reader.GetOrdinal("EinspruchStatus");
                int buchungsBetrag = reader.GetOrdinal("BuchungsBetrag");
                int buchungAmJJMM = reader.GetOrdinal("BuchungAmJJMM");
                int retaxGrund = reader.GetOrdinal("RetaxGrund");
                int retaxStatus = reader.GetOrdinal("RetaxStatus");
                int sachbearbeiter = reader.GetOrdinal("Sachbearbeiter");
                int typeOfRetax = reader.GetOrdinal("TypeOfRetax");


                // Only the first matching row is read. Any further rows with the same key are
                // ignored, and retaxV5 stays null when nothing matches.
                if (reader.Read())
                {
                    // jjjjmm and ta1 come from the arguments, not from the row. Every typed getter
                    // throws on a DBNull value, so each of these columns must be filled for the
                    // load to work.
                    retaxV5 = new RetaxV5(
                        reader.GetInt32(vorgangsId), reader.GetInt32(apoIK),
                        jjjjmm, ta1,
                        reader.GetInt32(pic), reader.GetInt64(belegNummer),
                        reader.GetInt32(kostentraegerIK), reader.GetString(kostentraegerName),
                        reader.GetInt32(rueckforderungsbetragKasse), reader.GetInt32(akzeptierterBetragApo),
                        reader.GetString(kategorie), reader.GetString(memoText),
                        reader.GetString(einspruchText), reader.GetInt64(angelegtAm),
                        reader.GetBoolean(isChecked), reader.GetInt64(checkedAm),
                        reader.GetBoolean(isTransmited), reader.GetBoolean(isDeleted),
                        reader.GetBoolean(isEinspruch), reader.GetInt64(retaxVom), reader.GetInt64(einspruchVom),
                        reader.GetString(pruefZentrumName), reader.GetString(strasse), reader.GetString(plz),
                        reader.GetString(ort), reader.GetInt64(stapelId), reader.GetDateTime(lastChange),
                        reader.GetString(userNameErledigt),
                        reader.GetString(optionalTextPruefzentrum),
                        reader.GetString(optionalBetreff),
                        reader.GetString(gutschriftStatus),
                        reader.GetString(einspruchStatus),
                        reader.GetInt32(buchungsBetrag),
                        reader.GetInt16(buchungAmJJMM),
                        reader.GetString(retaxGrund),
                        reader.GetString(retaxStatus),
                        reader.GetString(sachbearbeiter),
                        reader.GetInt32(typeOfRetax)
                    );
                }

                // Returns null when no row was read. Callers have to check for that before they
                // use the result.
                return retaxV5;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("RetaxV5", "Exception bei Methode: FromJJJJMMandTA1():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before the connection, because it depends on the open
                // connection while it is alive.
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


        /**
        * holt aus der Datenbank den Retax-Vorgang zur VorgangsId, oder null
        */
        public static RetaxV5 FromVorgangsId(long vorgangsId)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            RetaxV5 retaxV5 = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT * FROM stamm..Retax WHERE VorgangsId = @vorgangsId";
                cmd.Prepare();

                // The long argument is sent through an Int parameter, so the lookup works for ids
                // inside the int range.
                cmd.Parameters.Add("@vorgangsId", SqlDbType.Int);

                cmd.Parameters["@vorgangsId"].Value = vorgangsId;

                reader = cmd.ExecuteReader();

                int jjjjmm = reader.GetOrdinal("JJJJMM");
                int ta1 = reader.GetOrdinal("TA1");
                int pic = reader.GetOrdinal("PIC");
                int apoIK = reader.GetOrdinal("apoIK");
                int belegNummer = reader.GetOrdinal("BelegNummer");
                int kostentraegerIK = reader.GetOrdinal("KostentraegerIK");
                int kostentraegerName = reader.GetOrdinal("KostentraegerName");
                int kategorie = reader.GetOrdinal("Kategorie");
                // The MemoText column is read into the memoText field, even though the local
                // variable has a different name.
                int retaxBegruendung = reader.GetOrdinal("MemoText");
                int einspruchTextBrief = reader.GetOrdinal("EinspruchText");
                int rueckforderungsbetragKasse = reader.GetOrdinal("RueckforderungsbetragKasse");
                int akzeptierterBetragApo = reader.GetOrdinal("AkzeptierterBetragApo");
                int angelegtAm = reader.GetOrdinal("AngelegtAm");
                int isChecked = reader.GetOrdinal("IsChecked");
                int checkedAm = reader.GetOrdinal("checkedAm");
                int isTransmited = reader.GetOrdinal("IsTransmited");
                int isDeleted = reader.GetOrdinal("IsDeleted");
                int isEinspruch = reader.GetOrdinal("IsEinspruch");
                int retaxVom = reader.GetOrdinal("RetaxVom");
                int einspruchVom = reader.GetOrdinal("EinspruchVom");
                int pruefZentrumName = reader.GetOrdinal("PruefZentrumName");
                // Strasse, PLZ and Ort are read here and fill the strasse, plz and ort fields of
                // the case.
                int pruefZentrumStrasse = reader.GetOrdinal("Strasse");
                int pruefZentrumPlz = reader.GetOrdinal("PLZ");
                int pruefZentrumOrt = reader.GetOrdinal("Ort");
                int stapelId = reader.GetOrdinal("StapelId");
                int lastChange = reader.GetOrdinal("LastChange");
                int userNameErledigt = reader.GetOrdinal("UserNameErledigt");
                int optionalTextPruefzentrum = reader.GetOrdinal("OptionalTextPruefzentrum");
                int optionalBetreff = reader.GetOrdinal("OptionalBetreff");
                int gutschriftStatus = reader.GetOrdinal("GutschriftStatus");
                int einspruchStatus = reader.GetOrdinal("EinspruchStatus");
                int buchungsBetrag = reader.GetOrdinal("BuchungsBetrag");
                int buchungAmJJMM = reader.GetOrdinal("BuchungAmJJMM");
                int retaxGrund = reader.GetOrdinal("RetaxGrund");
                int retaxStatus = reader.GetOrdinal("RetaxStatus");
                int sachbearbeiter = reader.GetOrdinal("Sachbearbeiter");
                int typeOfRetax = reader.GetOrdinal("TypeOfRetax");

                // At most one row is turned into an object. The method returns null when the id
                // does not exist.
                if (reader.Read())
                {
                    // vorgangsId is passed on from the argument, and the remaining fields come
                    // from the row in the same order that the private constructor expects.
                    retaxV5 = new RetaxV5(
                        vorgangsId, reader.GetInt32(apoIK), reader.GetInt32(jjjjmm), reader.GetInt32(ta1),
                        reader.GetInt32(pic), reader.GetInt64(belegNummer),
                        reader.GetInt32(kostentraegerIK), reader.GetString(kostentraegerName),
                        reader.GetInt32(rueckforderungsbetragKasse), reader.GetInt32(akzeptierterBetragApo),
                        reader.GetString(kategorie), reader.GetString(retaxBegruendung),
                        reader.GetString(einspruchTextBrief), reader.GetInt64(angelegtAm),
                        reader.GetBoolean(isChecked), reader.GetInt64(checkedAm),
                        reader.GetBoolean(isTransmited), reader.GetBoolean(isDeleted),
                        reader.GetBoolean(isEinspruch), reader.GetInt64(retaxVom), reader.GetInt64(einspruchVom),
                        reader.GetString(pruefZentrumName), reader.GetString(pruefZentrumStrasse),
                        reader.GetString(pruefZentrumPlz),
                        reader.GetString(pruefZentrumOrt), reader.GetInt64(stapelId), reader.GetDateTime(lastChange),
                        reader.GetString(userNameErledigt),
                        reader.GetString(optionalTextPruefzentrum),
                        reader.GetString(optionalBetreff),
                        reader.GetString(gutschriftStatus),
                        reader.GetString(einspruchStatus),
                        reader.GetInt32(buchungsBetrag),
                        reader.GetInt16(buchungAmJJMM),
                        reader.GetString(retaxGrund),
                        reader.GetString(retaxStatus),
                        reader.GetString(sachbearbeiter),
                        reader.GetInt32(typeOfRetax)
                    );
                }

                return retaxV5;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("RetaxV5", "Exception bei Methode: FromVorgangsId():\n\n" + ex.ToString());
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
        /// Internal shortcut for the isEinspruch flag. getBetreff and the two letter getters also
        /// use this flag as their guard.
        /// </summary>
        internal bool HasEinspruch()
        {
            return isEinspruch;
        }

        /**
        * gibt das JJJJMM eines RetaxV5s in JJMM umgerechnet zurück
        */
        public int getAbrechnungsMonatJJMM()
        {
            if (jjjjmm == 0) return 0; // vermeide das -200.000 dann, wenn jjjjmm == 0

            // Drops the century part of the month code. For example, 202403 - 200000 gives 2403,
            // which is the same form that buchungAmJJMM uses.
            return jjjjmm - 200000;
        }

        public const string MODUS_RETAX_SEND_VERSION_5 = "sendV5";

        public const string MODUS_RETAX_RECEIVE_VERSION_5 = "receiveV5";

        public const string MODUS_RETAX_GET_REKLA_PDF = "getReklaPdf";

        public const string MODUS_RETAX_GET_OPEN_REKLAMATIONEN = "getOpenReklamationen";

        public const string MODUS_RETAX_CONFIRM_RECEIPT_REKLAMATIONEN = "confirmReceiptReklamationen";


        /// <summary>
        /// An empty filter string leaves only "SELECT * FROM stamm..Retax  ORDER BY JJJJMM", so
        /// every row in the table is returned.
        /// </summary>
        public static List<RetaxV5> GetAlleRetaxVorgaenge()
        {
            return GetAlleRetaxVorgaenge("");
        }


        /// <summary>
        /// Returns the cases for the pharmacy identifiers in the given keys. An empty list gives an
        /// empty result without any query.
        /// </summary>
        public static List<RetaxV5> GetAlleRetaxVorgaengeForBerechtigtePPOKs(
            List<PrivatePublicOnlineKey> listOfBerechtigtePPOKs)
        {
            // Returning early is needed because an empty list would only append ")" and would send
            // invalid SQL to the server.
            if (listOfBerechtigtePPOKs.Count == 0)
            {
                return new List<RetaxV5>();
            }

            StringBuilder sqlWhereBedingungIKs = new StringBuilder();

            // Builds the IN list from the ApoIK of each key. For example, keys with ApoIK 100 and
            // 200 give " WHERE ApoIK IN (100, 200)". The values are joined into the SQL text and
            // are not bound as parameters.
            foreach (PrivatePublicOnlineKey ppok in listOfBerechtigtePPOKs)
            {
                if (sqlWhereBedingungIKs.Length == 0)
                {
                    // The first key opens the clause, and every later key only adds a comma and
                    // its value. That is why the length check decides which branch runs.
                    sqlWhereBedingungIKs.Append(" WHERE ApoIK IN (" + ppok.ApoIK);
                }
                else
                {
                    sqlWhereBedingungIKs.Append(", " + ppok.ApoIK);
                }
            }

            // Closes the IN list that the first key opened. This only runs when at least one key
            // was appended, because the early return handles the empty list.
            sqlWhereBedingungIKs.Append(")");

            return GetAlleRetaxVorgaenge(sqlWhereBedingungIKs.ToString());
        }


        /// <summary>
        /// Returns cases whose IsTransmited column is 0. updateOnPartsWithTransmissionForced writes
        /// exactly that value, so it puts a case back into this list.
        /// </summary>
        public static List<RetaxV5> GetAlleRetaxVorgaengeNotTransmited()
        {
            return GetAlleRetaxVorgaenge(" WHERE IsTransmited = 0 ");
        }


        /// <summary>
        /// Shared loader for all the list methods. The argument is a WHERE fragment, including its
        /// leading WHERE, that is pasted between the table name and ORDER BY JJJJMM.
        /// </summary>
        private static List<RetaxV5> GetAlleRetaxVorgaenge(string sqlWhereBedingung)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            List<RetaxV5> listOfJjjjmmTa1 = new List<RetaxV5>();
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // The fragment is joined into the SQL text as is. A caller must pass either an
                // empty string or a complete clause that starts with a space.
                cmd.CommandText = "SELECT * FROM stamm..Retax " + sqlWhereBedingung + " ORDER BY JJJJMM";
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                // All ordinals are resolved once, before the loop, so each row only does indexed
                // reads.
                int vorgangsId = reader.GetOrdinal("VorgangsId");
                int jjjjmm = reader.GetOrdinal("JJJJMM");
                int ta1 = reader.GetOrdinal("TA1");
                int pic = reader.GetOrdinal("PIC");
                int apoIK = reader.GetOrdinal("apoIK");
                int belegNummer = reader.GetOrdinal("BelegNummer");
                int kostentraegerIK = reader.GetOrdinal("KostentraegerIK");
                int kostentraegerName = reader.GetOrdinal("KostentraegerName");
                int kategorie = reader.GetOrdinal("Kategorie");
                int retaxBegruendung = reader.GetOrdinal("MemoText");
                int einspruchTextBrief = reader.GetOrdinal("EinspruchText");
                int rueckforderungsbetragKasse = reader.GetOrdinal("RueckforderungsbetragKasse");
                int akzeptierterBetragApo = reader.GetOrdinal("AkzeptierterBetragApo");
                int angelegtAm = reader.GetOrdinal("AngelegtAm");
                int isChecked = reader.GetOrdinal("IsChecked");
                int checkedAm = reader.GetOrdinal("checkedAm");
                int isTransmited = reader.GetOrdinal("IsTransmited");
                int isDeleted = reader.GetOrdinal("IsDeleted");
                int isEinspruch = reader.GetOrdinal("IsEinspruch");
                int retaxVom = reader.GetOrdinal("RetaxVom");
                int einspruchVom = reader.GetOrdinal("EinspruchVom");
                int pruefZentrumName = reader.GetOrdinal("PruefZentrumName");
                int pruefZentrumStrasse = reader.GetOrdinal("Strasse");
                int pruefZentrumPlz = reader.GetOrdinal("PLZ");
                int pruefZentrumOrt = reader.GetOrdinal("Ort");
                int stapelId = reader.GetOrdinal("StapelId");
                int lastChange = reader.GetOrdinal("LastChange");
                int userNameErledigt = reader.GetOrdinal("UserNameErledigt");
                int optionalTextPruefzentrum = reader.GetOrdinal("OptionalTextPruefzentrum");
                int optionalBetreff = reader.GetOrdinal("OptionalBetreff");
                int gutschriftStatus = reader.GetOrdinal("GutschriftStatus");
                int einspruchStatus = reader.GetOrdinal("EinspruchStatus");
                int buchungsBetrag = reader.GetOrdinal("BuchungsBetrag");
                int buchungAmJJMM = reader.GetOrdinal("BuchungAmJJMM");
                int retaxGrund = reader.GetOrdinal("RetaxGrund");
                int retaxStatus = reader.GetOrdinal("RetaxStatus");
                int sachbearbeiter = reader.GetOrdinal("Sachbearbeiter");
                int typeOfRetax = reader.GetOrdinal("TypeOfRetax");

                // Reads every row in the order of the sort. Each row creates a new object and adds
                // it to the list.
                while (reader.Read())
                {
                    RetaxV5 retaxV5 = new RetaxV5(
                        reader.GetInt32(vorgangsId), reader.GetInt32(apoIK),
                        reader.GetInt32(jjjjmm), reader.GetInt32(ta1),
                        reader.GetInt32(pic), reader.GetInt64(belegNummer),
                        reader.GetInt32(kostentraegerIK), reader.GetString(kostentraegerName),
                        reader.GetInt32(rueckforderungsbetragKasse), reader.GetInt32(akzeptierterBetragApo),
                        reader.GetString(kategorie), reader.GetString(retaxBegruendung),
                        reader.GetString(einspruchTextBrief), reader.GetInt64(angelegtAm),
                        reader.GetBoolean(isChecked), reader.GetInt64(checkedAm),
                        reader.GetBoolean(isTransmited), reader.GetBoolean(isDeleted), reader.GetBoolean(isEinspruch),
                        reader.GetInt64(retaxVom), reader.GetInt64(einspruchVom),
                        reader.GetString(pruefZentrumName), reader.GetString(pruefZentrumStrasse),
                        reader.GetString(pruefZentrumPlz),
                        reader.GetString(pruefZentrumOrt), reader.GetInt64(stapelId), reader.GetDateTime(lastChange),
                        reader.GetString(userNameErledigt),
                        reader.GetString(optionalTextPruefzentrum),
                        reader.GetString(optionalBetreff),
                        reader.GetString(gutschriftStatus),
                        reader.GetString(einspruchStatus),
                        reader.GetInt32(buchungsBetrag),
                        reader.GetInt16(buchungAmJJMM),
                        reader.GetString(retaxGrund),
                        reader.GetString(retaxStatus),
                        reader.GetString(sachbearbeiter),
                        reader.GetInt32(typeOfRetax)
                    );

                    // Duplicates are kept. Two rows with the same belegNummer would compare equal
                    // through Equals, but both are still added.
                    listOfJjjjmmTa1.Add(retaxV5);
                }

                // Returns an empty list, not null, when no row matches.
                return listOfJjjjmmTa1;
            }
            catch (Exception ex)
            {
                Log.getInstance()
                    .error("RetaxV5", "Exception bei Methode: GetAlleRetaxVorgaenge():\n\n" + ex.ToString());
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

        /**
         * updated die uebergebenen Retax-Daten
         */
        public void update()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // LastChange is set by the server's getDate(), not from the lastChange field. No
                // error is raised when no row matches, and the statement then changes nothing.
                cmd.CommandText =
                    "UPDATE stamm..Retax " +
                    "SET" +
                    "          VorgangsId                 = @vorgangsId " +
                    "       , Kategorie                  = @kategorie " +
                    "       , MemoText                   = @memoText " +
                    "       , EinspruchText              = @einspruchText " +
                    "       , RueckforderungsbetragKasse = @rueckforderungsbetragKasse " +
                    "       , AkzeptierterBetragApo      = @akzeptierterBetragApo " +
                    "       , IsChecked                  = @isChecked " +
                    "       , CheckedAm                  = @checkedAm " +
                    "       , IsTransmited               = @isTransmited " +
                    "       , IsDeleted                  = @isDeleted " +
                    "       , IsEinspruch                = @isEinspruch " +
                    "       , RetaxVom                   = @retaxVom " +
                    "       , EinspruchVom               = @einspruchVom " +
                    "       , PruefZentrumName           = @pruefZentrumName " +
                    "       , Strasse                    = @strasse " +
                    "       , PLZ                        = @plz " +
                    "       , Ort                        = @ort " +
                    "       , LastChange                 = getDate() " +
                    "       , UserNameErledigt           = @UserNameErledigt " +
                    "       , OptionalTextPruefzentrum   = @OptionalTextPruefzentrum " +
                    "       , OptionalBetreff            = @OptionalBetreff " +
                    "       , GutschriftStatus           = @GutschriftStatus " +
                    "       , EinspruchStatus            = @EinspruchStatus " +
                    "       , BuchungsBetrag             = @BuchungsBetrag " +
                    "       , BuchungAmJJMM              = @BuchungAmJJMM " +
                    "       , RetaxGrund                 = @RetaxGrund " +
                    "       , RetaxStatus                = @RetaxStatus " +
                    "       , Sachbearbeiter             = @Sachbearbeiter " +
                    "WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";

                // The key parameters are declared first. Their order in the collection does not
                // matter, because SqlClient binds parameters by name.
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters.Add("@ta1", SqlDbType.Int);

                cmd.Parameters.Add("@vorgangsId", SqlDbType.Int);
                cmd.Parameters.Add("@kategorie", SqlDbType.VarChar, 100);
                cmd.Parameters.Add("@memoText", SqlDbType.VarChar, 1024);
                // A size of -1 declares a VarChar(max) parameter, so einspruchText, which carries
                // the Base64 letter, is not cut to a fixed length.
                cmd.Parameters.Add("@einspruchText", SqlDbType.VarChar, -1);
                cmd.Parameters.Add("@rueckforderungsbetragKasse", SqlDbType.Int);
                cmd.Parameters.Add("@akzeptierterBetragApo", SqlDbType.Int);
                cmd.Parameters.Add("@isChecked", SqlDbType.Bit);
                cmd.Parameters.Add("@checkedAm", SqlDbType.BigInt);
                cmd.Parameters.Add("@isTransmited", SqlDbType.Bit);
                cmd.Parameters.Add("@isDeleted", SqlDbType.Bit);
                cmd.Parameters.Add("@isEinspruch", SqlDbType.Bit);
                cmd.Parameters.Add("@retaxVom", SqlDbType.BigInt);
                cmd.Parameters.Add("@einspruchVom", SqlDbType.BigInt);
                cmd.Parameters.Add("@pruefZentrumName", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@strasse", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@plz", SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@ort", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@UserNameErledigt", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@OptionalTextPruefzentrum", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@OptionalBetreff", SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@GutschriftStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@EinspruchStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@BuchungsBetrag", SqlDbType.Int);
                cmd.Parameters.Add("@BuchungAmJJMM", SqlDbType.SmallInt);
                cmd.Parameters.Add("@RetaxGrund", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@RetaxStatus", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@Sachbearbeiter", SqlDbType.VarChar, 64);

                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;

                // vorgangsId is written as a plain column. Update can therefore also set or change
                // the id of the row that the key JJJJMM plus TA1 finds.
                cmd.Parameters["@vorgangsId"].Value = vorgangsId;
                cmd.Parameters["@kategorie"].Value = kategorie;
                cmd.Parameters["@memoText"].Value = memoText;
                cmd.Parameters["@einspruchText"].Value = einspruchText;
                cmd.Parameters["@rueckforderungsbetragKasse"].Value = rueckforderungsbetragKasse;
                cmd.Parameters["@akzeptierterBetragApo"].Value = akzeptierterBetragApo;
                cmd.Parameters["@isChecked"].Value = isChecked;
                cmd.Parameters["@checkedAm"].Value = checkedAm;
                cmd.Parameters["@isTransmited"].Value = isTransmited;
                cmd.Parameters["@isDeleted"].Value = isDeleted;
                cmd.Parameters["@isEinspruch"].Value = isEinspruch;
                cmd.Parameters["@retaxVom"].Value = retaxVom;
                cmd.Parameters["@einspruchVom"].Value = einspruchVom;
                cmd.Parameters["@pruefZentrumName"].Value = pruefZentrumName;
                cmd.Parameters["@strasse"].Value = strasse;
                cmd.Parameters["@plz"].Value = plz;
                cmd.Parameters["@ort"].Value = ort;
                // Null strings from this point on are sent as empty strings, so the columns never
                // receive NULL from this method. The loaders read the same columns with GetString.
                cmd.Parameters["@UserNameErledigt"].Value = userNameErledigt ?? "";
                cmd.Parameters["@OptionalTextPruefzentrum"].Value = optionalTextPruefzentrum ?? "";
                cmd.Parameters["@OptionalBetreff"].Value = optionalBetreff ?? "";
                cmd.Parameters["@GutschriftStatus"].Value = gutschriftStatus ?? "";
                cmd.Parameters["@EinspruchStatus"].Value = einspruchStatus ?? "";
                cmd.Parameters["@BuchungsBetrag"].Value = buchungsBetrag;
                cmd.Parameters["@BuchungAmJJMM"].Value = buchungAmJJMM;
                cmd.Parameters["@RetaxGrund"].Value = retaxGrund ?? "";
                cmd.Parameters["@RetaxStatus"].Value = retaxStatus ?? "";
                cmd.Parameters["@Sachbearbeiter"].Value = sachbearbeiter ?? "";

                // Prepare needs the sizes of the variable-length parameters, which is why every
                // VarChar parameter above is declared with a length.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance()
                    .error(this, "Exception bei Methode: UPDATE stamm..Retax():\n\n" + ex.ToString());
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

        /**
         * Fügt einen neuen / leeren Datensatz für DatumTa1 in die Retax-Tabelle hinzu ...
         */
        public void insert()
        {
            Log.getInstance().info(this, "stamm..RetaxV5 - Insert Into DB ...");
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Allows up to 240 seconds for the statement, where the library default is 30
                // seconds.
                cmd.CommandTimeout = 240;

                // Insert
                cmd.CommandText =
                    "INSERT INTO stamm..Retax VALUES (@vorgangsId, @jjjjmm, @ta1, @pic, @belegNummer, @apoIK,  "
                    + "@kostentraegerIK, @kostentraegerName, @kategorie, @memoText, @einspruchText, "
                    +
                    "@rueckforderungsbetragKasse, @akzeptierterBetragApo, @angelegtAm, @isChecked, @checkedAm, @isTransmited, @isDeleted, @isEinspruch,  "
                    +
                    "@retaxVom, @einspruchVom, @pruefZentrumName, @strasse, @plz, @ort, @stapelId, getDate(), "
                    + " @UserNameErledigt, @OptionalTextPruefzentrum, @OptionalBetreff, "
                    +
                    " @GutschriftStatus, @EinspruchStatus, @BuchungsBetrag, @BuchungAmJJMM, @RetaxGrund, @RetaxStatus, @Sachbearbeiter, @TypeOfRetax)";

                // The VALUES list names no columns, so the parameters bind by the table's column
                // order. That order must be vorgangsId, JJJJMM, TA1, PIC, BelegNummer, apoIK and
                // onward, exactly as listed in the statement, with getDate() in the LastChange
                // position.
                cmd.Parameters.Add("@vorgangsId", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters.Add("@ta1", SqlDbType.Int);
                cmd.Parameters.Add("@pic", SqlDbType.Int);
                cmd.Parameters.Add("@belegNummer", SqlDbType.BigInt);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@kostentraegerIK", SqlDbType.Int);
                cmd.Parameters.Add("@kostentraegerName", SqlDbType.VarChar, 100);
                cmd.Parameters.Add("@kategorie", SqlDbType.VarChar, 100);
                cmd.Parameters.Add("@memoText", SqlDbType.VarChar, 1024);
                cmd.Parameters.Add("@einspruchText", SqlDbType.VarChar, -1);
                cmd.Parameters.Add("@rueckforderungsbetragKasse", SqlDbType.Int);
                cmd.Parameters.Add("@akzeptierterBetragApo", SqlDbType.Int);
                cmd.Parameters.Add("@angelegtAm", SqlDbType.BigInt);
                cmd.Parameters.Add("@isChecked", SqlDbType.Bit);
                cmd.Parameters.Add("@checkedAm", SqlDbType.BigInt);
                cmd.Parameters.Add("@isTransmited", SqlDbType.Bit);
                cmd.Parameters.Add("@isDeleted", SqlDbType.Bit);
                cmd.Parameters.Add("@isEinspruch", SqlDbType.Bit);
                cmd.Parameters.Add("@retaxVom", SqlDbType.BigInt);
                cmd.Parameters.Add("@einspruchVom", SqlDbType.BigInt);
                cmd.Parameters.Add("@pruefZentrumName", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@strasse", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@plz", SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@ort", SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@stapelId", SqlDbType.BigInt);
                cmd.Parameters.Add("@UserNameErledigt", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@OptionalTextPruefzentrum", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@OptionalBetreff", SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@GutschriftStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@EinspruchStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@BuchungsBetrag", SqlDbType.Int);
                cmd.Parameters.Add("@BuchungAmJJMM", SqlDbType.SmallInt);
                cmd.Parameters.Add("@RetaxGrund", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@RetaxStatus", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@Sachbearbeiter", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@TypeOfRetax", SqlDbType.Int);

                cmd.Parameters["@vorgangsId"].Value = vorgangsId;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Parameters["@pic"].Value = pic;
                cmd.Parameters["@belegNummer"].Value = belegNummer;
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@kostentraegerIK"].Value = kostentraegerIK;
                cmd.Parameters["@kostentraegerName"].Value = kostentraegerName;
                cmd.Parameters["@kategorie"].Value = kategorie;
                cmd.Parameters["@memoText"].Value = memoText;
                // Null strings for einspruchText, the address and the status fields become empty
                // strings. kostentraegerName, kategorie and memoText are bound exactly as they
                // are.
                cmd.Parameters["@einspruchText"].Value = einspruchText ?? "";
                cmd.Parameters["@rueckforderungsbetragKasse"].Value = rueckforderungsbetragKasse;
                cmd.Parameters["@akzeptierterBetragApo"].Value = akzeptierterBetragApo;
                // The creation time is always taken at insert time, in Unix seconds from Tools,
                // whatever the angelegtAm field holds.
                cmd.Parameters["@angelegtAm"].Value = Tools.getUnixTimeInSekundenForNow();
                cmd.Parameters["@isChecked"].Value = isChecked;
                cmd.Parameters["@checkedAm"].Value = checkedAm;
                cmd.Parameters["@isTransmited"].Value = isTransmited;
                cmd.Parameters["@isDeleted"].Value = isDeleted;
                cmd.Parameters["@isEinspruch"].Value = isEinspruch;
                cmd.Parameters["@retaxVom"].Value = retaxVom;
                cmd.Parameters["@einspruchVom"].Value = einspruchVom;
                cmd.Parameters["@pruefZentrumName"].Value = pruefZentrumName ?? "";
                cmd.Parameters["@strasse"].Value = strasse ?? "";
                cmd.Parameters["@plz"].Value = plz ?? "";
                cmd.Parameters["@ort"].Value = ort ?? "";
                cmd.Parameters["@stapelId"].Value = stapelId;
                cmd.Parameters["@UserNameErledigt"].Value = userNameErledigt ?? "";
                cmd.Parameters["@OptionalTextPruefzentrum"].Value = optionalTextPruefzentrum ?? "";
                cmd.Parameters["@OptionalBetreff"].Value = optionalBetreff ?? "";
                cmd.Parameters["@GutschriftStatus"].Value = gutschriftStatus ?? "";
                cmd.Parameters["@EinspruchStatus"].Value = einspruchStatus ?? "";
                cmd.Parameters["@BuchungsBetrag"].Value = buchungsBetrag;
                cmd.Parameters["@BuchungAmJJMM"].Value = buchungAmJJMM;
                cmd.Parameters["@RetaxGrund"].Value = retaxGrund ?? "";
                cmd.Parameters["@RetaxStatus"].Value = retaxStatus ?? "";
                cmd.Parameters["@Sachbearbeiter"].Value = sachbearbeiter ?? "";
                // TypeOfRetax is written only here. Neither update method changes it later.
                cmd.Parameters["@TypeOfRetax"].Value = typeOfRetax;

                cmd.Prepare();

                cmd.ExecuteNonQuery();

                // This is logged only after ExecuteNonQuery returns without throwing.
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception ex)
            {
                // This overload passes the exception object itself to the logger instead of
                // concatenating ex.ToString(), as the other methods do.
                Log.getInstance()
                    .error(this, "Fehler beim INSERT stamm..Retax.", ex);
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
        /// Writes the status subset of the columns and keeps the isTransmited value as it is.
        /// </summary>
        public void updateOnParts()
        {
            updateOnParts(false);
        }

        /// <summary>
        /// Writes the status subset of the columns and always stores IsTransmited as false,
        /// whatever the field holds.
        /// </summary>
        public void updateOnPartsWithTransmissionForced()
        {
            updateOnParts(true);
        }

        /// <summary>
        /// Updates only the status and booking columns of the row that matches this JJJJMM and TA1.
        /// The texts, amounts, address and dates of the case stay as they are stored.
        /// </summary>
        private void updateOnParts(bool isTransmissionForced)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText =
                    "UPDATE stamm..Retax " +
                    "SET" +
                    "          VorgangsId                 = @vorgangsId " +
                    "       , IsTransmited               = @isTransmited " +
                    "       , IsDeleted                  = @isDeleted " +
                    "       , IsChecked                  = @isChecked " +
                    "       , CheckedAm                  = @checkedAm " +
                    "       , LastChange                 = getDate()  " +
                    "       , UserNameErledigt           = @UserNameErledigt " +
                    "       , GutschriftStatus           = @GutschriftStatus " +
                    "       , EinspruchStatus            = @EinspruchStatus " +
                    "       , BuchungsBetrag             = @BuchungsBetrag " +
                    "       , BuchungAmJJMM              = @BuchungAmJJMM " +
                    "       , RetaxGrund                 = @RetaxGrund " +
                    "       , RetaxStatus                = @RetaxStatus " +
                    "       , Sachbearbeiter             = @Sachbearbeiter " +
                    "WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";

                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters.Add("@ta1", SqlDbType.Int);

                cmd.Parameters.Add("@vorgangsId", SqlDbType.Int);
                cmd.Parameters.Add("@isChecked", SqlDbType.Bit);
                cmd.Parameters.Add("@checkedAm", SqlDbType.BigInt);
                cmd.Parameters.Add("@isTransmited", SqlDbType.Bit);
                cmd.Parameters.Add("@isDeleted", SqlDbType.Bit);
                cmd.Parameters.Add("@UserNameErledigt", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@GutschriftStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@EinspruchStatus", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@BuchungsBetrag", SqlDbType.Int);
                cmd.Parameters.Add("@BuchungAmJJMM", SqlDbType.SmallInt);
                cmd.Parameters.Add("@RetaxGrund", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@RetaxStatus", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@Sachbearbeiter", SqlDbType.VarChar, 64);

                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;

                cmd.Parameters["@vorgangsId"].Value = vorgangsId;
                cmd.Parameters["@isChecked"].Value = isChecked;
                cmd.Parameters["@checkedAm"].Value = checkedAm;
                // A forced call always writes false. An unforced call writes the field: with
                // isTransmited true and isTransmissionForced false the result is true, and any
                // forced call gives false. The in-memory field itself is not changed.
                cmd.Parameters["@isTransmited"].Value = !isTransmissionForced && isTransmited;
                cmd.Parameters["@isDeleted"].Value = isDeleted;
                cmd.Parameters["@UserNameErledigt"].Value = userNameErledigt ?? "";
                cmd.Parameters["@GutschriftStatus"].Value = gutschriftStatus ?? "";
                cmd.Parameters["@EinspruchStatus"].Value = einspruchStatus ?? "";
                cmd.Parameters["@BuchungsBetrag"].Value = buchungsBetrag;
                cmd.Parameters["@BuchungAmJJMM"].Value = buchungAmJJMM;
                cmd.Parameters["@RetaxGrund"].Value = retaxGrund ?? "";
                cmd.Parameters["@RetaxStatus"].Value = retaxStatus ?? "";
                cmd.Parameters["@Sachbearbeiter"].Value = sachbearbeiter ?? "";

                cmd.Prepare();
                // As in update, a key that matches no row changes nothing and raises no error.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance()
                    .error(this, "Exception bei Methode: updateOnParts stamm..Retax():\n\n" + ex.ToString());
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
        /// Formats the month code with a dash, so 202403 becomes "2024-03".
        /// </summary>
        public string getJJJJsMM()
        {
            // Takes the first four and then the next two digits of the number's text. A value with
            // fewer than six digits, such as 0, makes Substring throw ArgumentOutOfRangeException.
            return jjjjmm.ToString().Substring(0, 4) + "-" + jjjjmm.ToString().Substring(4, 2);
        }

        /// <summary>
        /// Converts cents to the currency unit. The zero branch returns the same 0.0 that the
        /// division would give.
        /// </summary>
        public double getRueckforderungsBetragKasseAsDouble()
        {
            if (rueckforderungsbetragKasse == 0)
            {
                return 0.0;
            }

            // The conversion to double happens before the division, so the division is not an
            // integer division. For example, 12345 becomes 123.45, not 123.
            return Convert.ToDouble(rueckforderungsbetragKasse) / 100;
        }

        /// <summary>
        /// Same cent conversion as for the refund amount, here applied to the accepted amount.
        /// </summary>
        public double getAkzeptierterBetragApothekeAsDouble()
        {
            if (akzeptierterBetragApo == 0)
            {
                return 0.0;
            }

            return Convert.ToDouble(akzeptierterBetragApo) / 100;
        }

        /// <summary>
        /// Same cent conversion, here applied to the booking amount.
        /// </summary>
        public double getBuchungsBetragAsDouble()
        {
            if (buchungsBetrag == 0)
            {
                return 0.0;
            }

            return Convert.ToDouble(buchungsBetrag) / 100;
        }

        /// <summary>
        /// Turns the short month back into six digits before formatting. For example, 2403 becomes
        /// the string "202403", which is passed to Tools.
        /// </summary>
        public string getBuchungAmAsJJJJ_MM()
        {
            return Tools.getJJJJ_MMForJJJJMM((200000 + buchungAmJJMM).ToString());
        }

        /// <summary>
        /// Builds the same six-digit string as getBuchungAmAsJJJJ_MM, with 2403 becoming "202403",
        /// and has Tools turn it into a month and short year text.
        /// </summary>
        public string getBuchungAmMonatShortJahr()
        {
            return Tools.getMonatShortJahrTextForJJJJMM((200000 + buchungAmJJMM).ToString());
        }


        /// <summary>
        /// Two cases are equal when they have the same runtime type and the same belegNummer. All
        /// other fields, the key JJJJMM plus TA1 included, are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return this.belegNummer == ((RetaxV5)obj).belegNummer;
        }

        /// <summary>
        /// The hash is based on belegNummer alone, so objects that Equals treats as equal get the
        /// same hash code in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            return (belegNummer.ToString() ?? "").GetHashCode();
        }


        /// <summary>
        /// These two markers separate the subject from the Base64 letter inside einspruchText.
        /// </summary>
        private const string FLAG_START = "#$%#";
        private const string FLAG_END = "#%$#";

        /// <summary>
        /// Returns the subject stored between the markers. When isEinspruch is false it returns an
        /// empty string and does not look at einspruchText.
        /// </summary>
        public string getBetreff()
        {
            if (!isEinspruch)
            {
                return "";
            }

            // Both markers must be present, with the start marker before the end marker. If they
            // are not, IndexOf returns -1 and the Substring call below throws.
            int indexOf1 = einspruchText.IndexOf(FLAG_START);
            int indexOf2 = einspruchText.IndexOf(FLAG_END);

            int indexSubstringStart = indexOf1 + FLAG_START.Length;

            // Worked example: "#$%#Einspruch#%$#A" has the start marker at 0 and the end marker at
            // 13. The substring starts at 0 + 4 = 4 and is 13 - 4 = 9 characters long, which gives
            // "Einspruch".
            return einspruchText.Substring(indexSubstringStart, indexOf2 - indexSubstringStart);
        }

        /// <summary>
        /// Returns the letter as decoded bytes when isEinspruch is set, and null otherwise.
        /// </summary>
        public byte[] getAnschreibenAsRTFByteArray()
        {
            if (!isEinspruch)
            {
                return null;
            }

            int indexOf2 = einspruchText.IndexOf(FLAG_END);

            int indexSubstringStart = indexOf2 + FLAG_END.Length;

            // Everything after the end marker must be valid Base64. Otherwise
            // Convert.FromBase64String throws FormatException.
            return Convert.FromBase64String(einspruchText.Substring(indexSubstringStart));
        }

        /// <summary>
        /// Returns the same tail as getAnschreibenAsRTFByteArray, left undecoded, or an empty
        /// string when isEinspruch is false.
        /// </summary>
        public string getAnschreibenAsBase64()
        {
            if (!isEinspruch)
            {
                return "";
            }

            int indexOf2 = einspruchText.IndexOf(FLAG_END);

            int indexSubstringStart = indexOf2 + FLAG_END.Length;

            // Using the example "#$%#Einspruch#%$#A", the end marker sits at 13, the tail starts
            // at 13 + 4 = 17, and "A" is returned.
            return einspruchText.Substring(indexSubstringStart);
        }

        /// <summary>
        /// Builds einspruchText in the layout that the three getters parse. It neither sets
        /// isEinspruch nor saves anything, so the getters return the parts only once the flag is
        /// true, and the text is only stored after a later update.
        /// </summary>
        public void setAnschreibenTextPlusBetreff(string anschreiben, string betreff)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(FLAG_START);
            sb.Append(betreff);
            sb.Append(FLAG_END);
            sb.Append(anschreiben);

            einspruchText = sb.ToString();
        }

        /// <summary>
        /// Any value other than APOTHEKE_SELBST, not only DORDADEX_AVN, is shown as TypeOfDordadexAvn.
        /// </summary>
        public string getTypeOfRetaxAsText()
        {
            if (typeOfRetax != (int)TypeOfRetax.APOTHEKE_SELBST)
            {
                return TypeOfDordadexAvn;
            }

            return TypeByApotheke;
        }

        /// <summary>
        /// Returns the name part of the combined field, which is everything after the first nine
        /// characters. Null or shorter text gives an empty string.
        /// </summary>
        public string getPruefZentrumsName()
        {
            if (pruefZentrumName == null || pruefZentrumName.Length < 9)
            {
                return "";
            }

            // For example, "123456789Name" gives "Name". A text of exactly nine characters gives
            // an empty string.
            return pruefZentrumName.Substring(9);
        }

        /// <summary>
        /// Parses the first nine characters of the combined field as the numeric id, and returns 0
        /// when the text is null or shorter.
        /// </summary>
        public int getPruefZentrumsId()
        {
            if (pruefZentrumName == null || pruefZentrumName.Length < 9)
            {
                return 0;
            }

            // For example, "123456789Name" gives 123456789. Non-digit characters in the first nine
            // make Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(pruefZentrumName.Substring(0, 9));
        }


        /// <summary>
        /// Lists every serialized field in declaration order, including the full einspruchText with
        /// its Base64 tail. lastChange is not listed.
        /// </summary>
        public override string ToString()
        {
            return "RetaxV5 [vorgangsId=" + vorgangsId + ", apoIK=" + apoIK + ", jjjjmm=" + jjjjmm + ", ta1=" + ta1 +
                   ", pic=" + pic + ", belegNummer=" +
                   belegNummer + ", kostentraegerIK=" + kostentraegerIK + ", kostentraegerName=" + kostentraegerName +
                   ", rueckforderungsbetragKasse=" +
                   rueckforderungsbetragKasse + ", akzeptierterBetragApo=" + akzeptierterBetragApo + ", kategorie=" +
                   kategorie + ", memoText=" + memoText + ", einspruchText=" +
                   einspruchText + ", angelegtAm=" + angelegtAm + ", isChecked=" + isChecked + ", checkedAm=" +
                   checkedAm + ", isTransmited=" +
                   isTransmited + ", isDeleted=" + isDeleted + ", isEinspruch=" + isEinspruch + ", retaxVom=" +
                   retaxVom + ", einspruchVom=" + einspruchVom +
                   ", pruefZentrumName=" + pruefZentrumName + ", strasse=" + strasse + ", plz=" + plz + ", ort=" + ort +
                   ", stapelId=" +
                   stapelId + ", userNameErledigt=" + userNameErledigt + ", optionalTextPruefzentrum=" +
                   optionalTextPruefzentrum + ", optionalBetreff=" +
                   optionalBetreff + ", gutschriftStatus=" + gutschriftStatus + ", einspruchStatus=" +
                   einspruchStatus + ", buchungsBetrag=" +
                   buchungsBetrag + ", buchungAmJJMM=" + buchungAmJJMM + ", retaxGrund=" + retaxGrund +
                   ", retaxStatus=" + retaxStatus + ", sachbearbeiter=" +
                   sachbearbeiter +
                   ", typeOfRetax=" + typeOfRetax + "]";
        }

        /// <summary>
        /// Compares calendar days only. A retaxVom later on the same day as vergleichsDatum still
        /// counts as equal, so the method returns true.
        /// </summary>
        internal bool IsRetaxVomEqualsOrBefore(DateTime vergleichsDatum)
        {
            return Tools.getDateTimeFromUnixFromSekunden(retaxVom).Date <= vergleichsDatum.Date;
        }

        /// <summary>
        /// Values stored in the typeOfRetax field. Any value other than APOTHEKE_SELBST is shown
        /// with the DORDADEX/AVN label.
        /// </summary>
        public enum TypeOfRetax
        {
            APOTHEKE_SELBST = 0,
            DORDADEX_AVN = 1
        }
    }
}
