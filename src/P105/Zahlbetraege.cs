/*
 * Holds one row of the Zahlbetraege table and moves it to and from SQL Server. A row holds goods
 * values, patient shares and payment amounts, each split into PG51 and PG54, plus two flags. A row
 * is identified by AntragNr plus LfdNr, and Equals, GetHashCode, IsExisting, update and Delete all
 * key on that pair. A caller fills the properties and calls save, which asks IsExisting and then
 * runs update or insert. Two static queries rebuild lists of earlier rows. Every method that talks
 * to the database opens its own connection, logs any exception and rethrows it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.P105
{
    /// <summary>
    /// Plain data holder with static finders; instances carry no connection or change tracking, so
    /// nothing reaches the database until save is called.
    /// </summary>
    public class Zahlbetraege
    {
        /// <summary>
        /// First half of the row key; together with lfdNr it decides equality, hashing, and which
        /// row update, IsExisting and Delete address.
        /// </summary>
        private int antragNr;
        public int AntragNr
        {
            get { return antragNr; }
            set { antragNr = value; }
        }
        /// <summary>
        /// Second half of the row key; the first history query selects only rows whose LfdNr is
        /// strictly below a given value.
        /// </summary>
        private int lfdNr;
        public int LfdNr
        {
            get { return lfdNr; }
            set { lfdNr = value; }
        }
        /// <summary>
        /// Kept as an int and bound as SqlDbType.Int, so the first history query compares it by
        /// exact integer equality.
        /// </summary>
        private int versorgungsMonatJJJJMM;
        public int VersorgungsMonatJJJJMM
        {
            get { return versorgungsMonatJJJJMM; }
            set { versorgungsMonatJJJJMM = value; }
        }
        private double warenwertPG51;
        public double WarenwertPG51
        {
            get { return warenwertPG51; }
            set { warenwertPG51 = value; }
        }
        private double warenwertPG54;
        public double WarenwertPG54
        {
            get { return warenwertPG54; }
            set { warenwertPG54 = value; }
        }
        private double eigenanteilPatientPG51;
        public double EigenanteilPatientPG51
        {
            get { return eigenanteilPatientPG51; }
            set { eigenanteilPatientPG51 = value; }
        }
        private double eigenanteilPatientPG54;
        public double EigenanteilPatientPG54
        {
            get { return eigenanteilPatientPG54; }
            set { eigenanteilPatientPG54 = value; }
        }
        private double zahlbetragKassePG51;
        public double ZahlbetragKassePG51
        {
            get { return zahlbetragKassePG51; }
            set { zahlbetragKassePG51 = value; }
        }
        private double zahlbetragKassePG54;
        public double ZahlbetragKassePG54
        {
            get { return zahlbetragKassePG54; }
            set { zahlbetragKassePG54 = value; }
        }
        private double zahlbetragBeihilfePG51;
        public double ZahlbetragBeihilfePG51
        {
            get { return zahlbetragBeihilfePG51; }
            set { zahlbetragBeihilfePG51 = value; }
        }
        private double zahlbetragBeihilfePG54;
        public double ZahlbetragBeihilfePG54
        {
            get { return zahlbetragBeihilfePG54; }
            set { zahlbetragBeihilfePG54 = value; }
        }
        /// <summary>
        /// Written to and read from the column ZahlbetragPatientPG51, not a column carrying the
        /// AnApo part of the name.
        /// </summary>
        private double zahlbetragPatientAnApoPG51;
        public double ZahlbetragPatientAnApoPG51
        {
            get { return zahlbetragPatientAnApoPG51; }
            set { zahlbetragPatientAnApoPG51 = value; }
        }
        /// <summary>
        /// Mapped to the column ZahlbetragPatientPG54, the same way as the PG51 counterpart.
        /// </summary>
        private double zahlbetragPatientAnApoPG54;
        public double ZahlbetragPatientAnApoPG54
        {
            get { return zahlbetragPatientAnApoPG54; }
            set { zahlbetragPatientAnApoPG54 = value; }
        }
        /// <summary>
        /// Only PG51 has an exemption flag; there is no PG54 counterpart in the class or in the
        /// SQL.
        /// </summary>
        private bool isBefreitPG51;
        public bool IsBefreitPG51
        {
            get { return isBefreitPG51; }
            set { isBefreitPG51 = value; }
        }
        private bool isBeihilfeberechtigt;
        public bool IsBeihilfeberechtigt
        {
            get { return isBeihilfeberechtigt; }
            set { isBeihilfeberechtigt = value; }
        }

        /// <summary>
        /// Leaves every number at 0, every flag false and the key 0/0, so a caller must set
        /// AntragNr and LfdNr before save.
        /// </summary>
        public Zahlbetraege()
        {

        }

        /// <summary>
        /// Argument order is key and month, goods values, patient shares, Kasse, Beihilfe, then
        /// patient-to-Apo amounts and the two flags; the readers below pass columns in exactly this
        /// order, so any reordering must be mirrored there.
        /// </summary>
        public Zahlbetraege(int antragNr, int lfdNr, int versorgungsMonatJJJJMM, double warenwertPG51, double warenwertPG54,
                            double eigenanteilPatientPG51, double eigenanteilPatientPG54,
                            double zahlbetragKassePG51, double zahlbetragKassePG54,
                            double zahlbetragBeihilfePG51, double zahlbetragBeihilfePG54,
                            double zahlbetragPatientAnApoPG51, double zahlbetragPatientAnApoPG54,
                            bool isBefreitPG51, bool isBeihilfeberechtigt)
        {
            this.antragNr = antragNr;
            this.lfdNr = lfdNr;
            this.versorgungsMonatJJJJMM = versorgungsMonatJJJJMM;
            this.warenwertPG51 = warenwertPG51;
            this.warenwertPG54 = warenwertPG54;
            this.eigenanteilPatientPG51 = eigenanteilPatientPG51;
            this.eigenanteilPatientPG54 = eigenanteilPatientPG54;
            this.zahlbetragKassePG51 = zahlbetragKassePG51;
            this.zahlbetragKassePG54 = zahlbetragKassePG54;
            this.zahlbetragBeihilfePG51 = zahlbetragBeihilfePG51;
            this.zahlbetragBeihilfePG54 = zahlbetragBeihilfePG54;
            this.zahlbetragPatientAnApoPG51 = zahlbetragPatientAnApoPG51;
            this.zahlbetragPatientAnApoPG54 = zahlbetragPatientAnApoPG54;
            this.isBefreitPG51 = isBefreitPG51;
            this.isBeihilfeberechtigt = isBeihilfeberechtigt;
        }

        /// <summary>
        /// Two instances are equal when both key fields match, even if every amount differs; a null
        /// or an object of another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Zahlbetraege antr = obj as Zahlbetraege;
            return antr != null &&
                   this.antragNr == antr.antragNr &&
                   this.lfdNr == antr.lfdNr;
        }


        /// <summary>
        /// Mixes only the two key fields so the hash stays consistent with Equals. It folds each
        /// field as hash = hash * -1521134295 + field, starting from -1453150003. For AntragNr 5
        /// and LfdNr 2 this is (seed * m + 5) * m + 2, with m = -1521134295. The products overflow
        /// and wrap silently in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1453150003;
            hashCode = hashCode * -1521134295 + this.antragNr.GetHashCode();
            hashCode = hashCode * -1521134295 + this.lfdNr.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Returns the earlier rows of one Antrag within one month, those with LfdNr strictly below
        /// kleinerLfdNr, in ascending LfdNr. For kleinerLfdNr 3 it yields the rows with LfdNr 1 and
        /// 2, and for kleinerLfdNr 1 or lower it yields an empty list. When nothing matches, the
        /// result is an empty list, never null.
        /// </summary>
        public static List<Zahlbetraege> GetHistoryListForAntragNrByVersorungsmonat(int antragNr, int versorgungsMonatJJJJMM, int kleinerLfdNr)
        {
            List<Zahlbetraege> zahlBetragList = new List<Zahlbetraege>();

            SqlConnection connection = null;
            SqlCommand cmd = null;
            SqlDataReader dataReader = null;

            try
            {
                // Opens a fresh connection per call; the finally block below closes it whether the
                // query succeeds or throws.
                connection = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = connection.CreateCommand();

                connection.Open();
                cmd.CommandText = "SELECT * " +
                                    "FROM Zahlbetraege " +
                                    "WHERE AntragNr            = @AntragNr " +
                                    "AND VersorgungsMonatJJJJMM = @VersorgungsMonatJJJJMM " +
                                    "AND LfdNr < @LfdNr " +
                                    "ORDER BY LfdNr ASC";

                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Parameters.Add("@VersorgungsMonatJJJJMM", System.Data.SqlDbType.Int);
                cmd.Parameters["@VersorgungsMonatJJJJMM"].Value = versorgungsMonatJJJJMM;

                cmd.Parameters.Add("@LfdNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@LfdNr"].Value = kleinerLfdNr;

                // Prepare needs every parameter typed beforehand, which is why each Add names an
                // SqlDbType.
                cmd.Prepare();

                dataReader = cmd.ExecuteReader();

                // Ordinals are resolved once before the loop, so a renamed or missing column fails
                // here with an exception, before any row is read.
                int antragNrCol = dataReader.GetOrdinal("AntragNr");
                int lfdNrCol = dataReader.GetOrdinal("LfdNr");
                int versorgungsMonatCol = dataReader.GetOrdinal("VersorgungsMonatJJJJMM");
                int warenwertPG51Col = dataReader.GetOrdinal("WarenwertPG51");
                int warenwertPG54Col = dataReader.GetOrdinal("WarenwertPG54");
                int eigenanteilPatientPG51Col = dataReader.GetOrdinal("EigenanteilPatientPG51");
                int eigenanteilPatientPG54Col = dataReader.GetOrdinal("EigenanteilPatientPG54");
                int zahlbetragPatientPG51Col = dataReader.GetOrdinal("ZahlbetragPatientPG51");
                int zahlbetragPatientPG54Col = dataReader.GetOrdinal("ZahlbetragPatientPG54");
                int zahlbetragKassePG51Col = dataReader.GetOrdinal("ZahlbetragKassePG51");
                int zahlbetragKassePG54Col = dataReader.GetOrdinal("ZahlbetragKassePG54");
                int zahlbetragBeihilfePG51Col = dataReader.GetOrdinal("ZahlbetragBeihilfePG51");
                int zahlbetragBeihilfePG54Col = dataReader.GetOrdinal("ZahlbetragBeihilfePG54");
                int isBefreitPG51Col = dataReader.GetOrdinal("IsBefreitPG51");
                int isBeihilfeberechtigtCol = dataReader.GetOrdinal("IsBeihilfeberechtigt");

                // GetInt32 and GetDouble throw on a NULL column value, and such an exception is
                // logged and rethrown by the catch below. The flags instead go through
                // SqlBoolean.IsTrue, which turns a NULL into false.
                while (dataReader.Read())
                {
                    // Argument order follows the constructor: the Kasse and Beihilfe columns come
                    // before the ZahlbetragPatient columns, which land in the PatientAnApo fields.
                    Zahlbetraege zb = new Zahlbetraege(dataReader.GetInt32(antragNrCol),
                                                        dataReader.GetInt32(lfdNrCol),
                                                        dataReader.GetInt32(versorgungsMonatCol),
                                                        dataReader.GetDouble(warenwertPG51Col),
                                                        dataReader.GetDouble(warenwertPG54Col),
                                                        dataReader.GetDouble(eigenanteilPatientPG51Col),
                                                        dataReader.GetDouble(eigenanteilPatientPG54Col),
                                                        dataReader.GetDouble(zahlbetragKassePG51Col),
                                                        dataReader.GetDouble(zahlbetragKassePG54Col),
                                                        dataReader.GetDouble(zahlbetragBeihilfePG51Col),
                                                        dataReader.GetDouble(zahlbetragBeihilfePG54Col),
                                                        dataReader.GetDouble(zahlbetragPatientPG51Col),
                                                        dataReader.GetDouble(zahlbetragPatientPG54Col),
                                                        dataReader.GetSqlBoolean(isBefreitPG51Col).IsTrue,
                                                        dataReader.GetSqlBoolean(isBeihilfeberechtigtCol).IsTrue);
                    zahlBetragList.Add(zb);
                }

                return zahlBetragList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Zahlbetraege", "Exception bei Methode: GetListForAntragNrByVersorungsmonat():\n\n" + ex.ToString());
                // A bare throw keeps the original stack trace for the caller after logging.
                throw;
            }
            finally
            {
                // The reader is closed before the connection it reads from; each is checked for
                // null because an exception may occur before it was assigned.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

      

        /// <summary>
        /// Collects the rows of other Anträge of the same insured person at the same pharmacy and
        /// month whose AntragNr is below the given one. Results come ordered by AntragNr, then
        /// LfdNr. Unlike the overload above, the month is matched as a string against
        /// HIMIAntragKopf, not against the row's own VersorgungsMonatJJJJMM.
        /// </summary>
        public static List<Zahlbetraege> GetHistoryListForAntragNrByVersorungsmonat(string versorgungsMonatYYYYpMM, string versNr, int antragNr, int apoIK)
        {
            List<Zahlbetraege> zahlBetragList = new List<Zahlbetraege>();

            SqlConnection connection = null;
            SqlCommand cmd = null;
            SqlDataReader dataReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = connection.CreateCommand();

                connection.Open();
                // The subquery picks the qualifying AntragNr values from HIMIAntragKopf, and every
                // Zahlbetraege row of those Anträge is returned, whatever its LfdNr or own month
                // column.
                cmd.CommandText = "SELECT * FROM Zahlbetraege " +
                    "WHERE AntragNr IN (SELECT DISTINCT AntragNr FROM HIMIAntragKopf WHERE VersNr = @VersNr AND VersorgungsMonat = @VersorgungsMonatYYYYpMM " +
                    "AND AntragNr    < @AntragNr AND ApoIK = @ApoIK) ORDER BY AntragNr ASC, LfdNr ASC";

                // VersNr is bound as VarChar of length 12; the size matters for Prepare, which
                // requires a declared length for variable-length types.
                cmd.Parameters.Add("@VersNr", System.Data.SqlDbType.VarChar, 12);
                cmd.Parameters["@VersNr"].Value = versNr;

                // The month string is bound as VarChar of length 7 and compared as text, so its
                // format must match the HIMIAntragKopf column exactly.
                cmd.Parameters.Add("@VersorgungsMonatYYYYpMM", System.Data.SqlDbType.VarChar, 7);
                cmd.Parameters["@VersorgungsMonatYYYYpMM"].Value = versorgungsMonatYYYYpMM;

                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@ApoIK"].Value = apoIK;

                cmd.Prepare();

                dataReader = cmd.ExecuteReader();

                // Same ordinal lookup and mapping as the first overload; a change to the table's
                // columns has to be made in both places.
                int antragNrCol = dataReader.GetOrdinal("AntragNr");
                int lfdNrCol = dataReader.GetOrdinal("LfdNr");
                int versorgungsMonatCol = dataReader.GetOrdinal("VersorgungsMonatJJJJMM");
                int warenwertPG51Col = dataReader.GetOrdinal("WarenwertPG51");
                int warenwertPG54Col = dataReader.GetOrdinal("WarenwertPG54");
                int eigenanteilPatientPG51Col = dataReader.GetOrdinal("EigenanteilPatientPG51");
                int eigenanteilPatientPG54Col = dataReader.GetOrdinal("EigenanteilPatientPG54");
                int zahlbetragPatientPG51Col = dataReader.GetOrdinal("ZahlbetragPatientPG51");
                int zahlbetragPatientPG54Col = dataReader.GetOrdinal("ZahlbetragPatientPG54");
                int zahlbetragKassePG51Col = dataReader.GetOrdinal("ZahlbetragKassePG51");
                int zahlbetragKassePG54Col = dataReader.GetOrdinal("ZahlbetragKassePG54");
                int zahlbetragBeihilfePG51Col = dataReader.GetOrdinal("ZahlbetragBeihilfePG51");
                int zahlbetragBeihilfePG54Col = dataReader.GetOrdinal("ZahlbetragBeihilfePG54");
                int isBefreitPG51Col = dataReader.GetOrdinal("IsBefreitPG51");
                int isBeihilfeberechtigtCol = dataReader.GetOrdinal("IsBeihilfeberechtigt");

                while (dataReader.Read())
                {
                    Zahlbetraege zb = new Zahlbetraege(dataReader.GetInt32(antragNrCol),
                                                        dataReader.GetInt32(lfdNrCol),
                                                        dataReader.GetInt32(versorgungsMonatCol),
                                                        dataReader.GetDouble(warenwertPG51Col),
                                                        dataReader.GetDouble(warenwertPG54Col),
                                                        dataReader.GetDouble(eigenanteilPatientPG51Col),
                                                        dataReader.GetDouble(eigenanteilPatientPG54Col),
                                                        dataReader.GetDouble(zahlbetragKassePG51Col),
                                                        dataReader.GetDouble(zahlbetragKassePG54Col),
                                                        dataReader.GetDouble(zahlbetragBeihilfePG51Col),
                                                        dataReader.GetDouble(zahlbetragBeihilfePG54Col),
                                                        dataReader.GetDouble(zahlbetragPatientPG51Col),
                                                        dataReader.GetDouble(zahlbetragPatientPG54Col),
                                                        dataReader.GetSqlBoolean(isBefreitPG51Col).IsTrue,
                                                        dataReader.GetSqlBoolean(isBeihilfeberechtigtCol).IsTrue);
                    zahlBetragList.Add(zb);
                }

                return zahlBetragList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Zahlbetraege", "Exception bei Methode: GetListForAntragNrByVersorungsmonat():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Same cleanup order as above: the reader first, then the connection.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds this instance as a new row; reached from save only when IsExisting found no row
        /// with the same key.
        /// </summary>
        private void insert()
        {
          
            // Logged before any database work, so the key appears in the log even if opening the
            // connection fails.
            Log.getInstance().debug(this, "Speichern der Zahlbetraege Antrag-Nr.: " + this.antragNr.ToString() + "  Lfd-Nr.: " + lfdNr.ToString() + " in der DB ...");

            SqlConnection connection = null;

            try
            {
                connection = DBWork.getConnectionForCatalogPFLHIMI();

                connection.Open();
                SqlCommand cmd = connection.CreateCommand();
                // Allows 240 seconds for the insert; the other commands here keep the default
                // timeout.
                cmd.CommandTimeout = 240;

                // VALUES has no column list, so this relies on the table's column order matching
                // this list exactly. That order is key, month, goods values, patient shares,
                // patient, Kasse and Beihilfe amounts, the flags and two timestamps. Both trailing
                // getDate() calls set the two date columns to the server time of the insert.
                cmd.CommandText = "INSERT INTO Zahlbetraege VALUES " +
                                    "(@AntragNr, " +
                                    "@LfdNr, " +
                                    "@VersorgungsMonatJJJJMM, " +
                                    "@WarenwertPG51, " +
                                    "@WarenwertPG54, " +
                                    "@EigenanteilPatientPG51, " +
                                    "@EigenanteilPatientPG54, " +
                                    "@ZahlbetragPatientPG51, " +
                                    "@ZahlbetragPatientPG54, " +
                                    "@ZahlbetragKassePG51, " +
                                    "@ZahlbetragKassePG54, " +
                                    "@ZahlbetragBeihilfePG51, " +
                                    "@ZahlbetragBeihilfePG54, " +
                                    "@IsBefreitPG51, " +
                                    "@IsBeihilfeberechtigt, " +
                                    "getDate(), " +
                                    "getDate())";

                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@VersorgungsMonatJJJJMM", System.Data.SqlDbType.Int);

                // The amounts are sent as decimal(19,2) although the fields are double, so the
                // server receives a two-place decimal value.
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@WarenwertPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@WarenwertPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@EigenanteilPatientPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@EigenanteilPatientPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragPatientPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragPatientPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragKassePG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragKassePG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragBeihilfePG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragBeihilfePG54"));

                cmd.Parameters.Add("@IsBefreitPG51", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsBeihilfeberechtigt", System.Data.SqlDbType.Bit);

                // Values are assigned only after all parameters exist, because the lookup by name
                // would fail for a parameter not yet added.
                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;
                cmd.Parameters["@VersorgungsMonatJJJJMM"].Value = versorgungsMonatJJJJMM;
                cmd.Parameters["@WarenwertPG51"].Value = warenwertPG51;
                cmd.Parameters["@WarenwertPG54"].Value = warenwertPG54;
                cmd.Parameters["@EigenanteilPatientPG51"].Value = eigenanteilPatientPG51;
                cmd.Parameters["@EigenanteilPatientPG54"].Value = eigenanteilPatientPG54;
                // The patient-to-Apo fields feed the ZahlbetragPatient parameters, matching the
                // column names used when reading.
                cmd.Parameters["@ZahlbetragPatientPG51"].Value = zahlbetragPatientAnApoPG51;
                cmd.Parameters["@ZahlbetragPatientPG54"].Value = zahlbetragPatientAnApoPG54;
                cmd.Parameters["@ZahlbetragKassePG51"].Value = zahlbetragKassePG51;
                cmd.Parameters["@ZahlbetragKassePG54"].Value = zahlbetragKassePG54;
                cmd.Parameters["@ZahlbetragBeihilfePG51"].Value = zahlbetragBeihilfePG51;
                cmd.Parameters["@ZahlbetragBeihilfePG54"].Value = zahlbetragBeihilfePG54;
                // Flags are sent as 1 or 0 into Bit parameters.
                cmd.Parameters["@IsBefreitPG51"].Value = (isBefreitPG51 == true) ? 1 : 0;
                cmd.Parameters["@IsBeihilfeberechtigt"].Value = (isBeihilfeberechtigt == true) ? 1 : 0;

                cmd.Prepare();

                cmd.ExecuteNonQuery();

                // Logged only after ExecuteNonQuery returns without an exception.
                Log.getInstance().debug(this, "Insert erfolgreich!");
            }
            catch(Exception ex)
            {
                Log.getInstance().error(this, "Fehler beim INSERT Zahlbetraege", ex);
                throw;
            }
            finally
            {
                if(connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds an unvalued Decimal parameter with precision 19 and scale 2; insert and update
        /// share it so both write amounts with the same declared type.
        /// </summary>
        private SqlParameter GetSqlParameterForDecimal19_2(string fieldname)
        {
            SqlParameter paramDecimal = new SqlParameter(fieldname, System.Data.SqlDbType.Decimal);
            // Scale and Precision must be set explicitly for a Decimal parameter to be prepared
            // with a fixed type.
            paramDecimal.Scale = 2;
            paramDecimal.Precision = 19;

            return paramDecimal;
        }

        /// <summary>
        /// Overwrites every amount and both flags of the row with this key and stamps
        /// LastChangeDate with the server time. AntragNr, LfdNr and the month column are not
        /// changed, and any stored creation date is left as it is.
        /// </summary>
        private void update()
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                connection = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = connection.CreateCommand();

                connection.Open();
                // The WHERE clause uses only the key, so at most the one row that IsExisting
                // counted is affected.
                cmd.CommandText = "UPDATE Zahlbetraege SET " +
                                    "WarenwertPG51          = @WarenwertPG51, " +
                                    "WarenwertPG54          = @WarenwertPG54, " +
                                    "EigenanteilPatientPG51 = @EigenanteilPatientPG51, " +
                                    "EigenanteilPatientPG54 = @EigenanteilPatientPG54, " +
                                    "ZahlbetragPatientPG51  = @ZahlbetragPatientPG51, " +
                                    "ZahlbetragPatientPG54  = @ZahlbetragPatientPG54, " +
                                    "ZahlbetragKassePG51    = @ZahlbetragKassePG51, " +
                                    "ZahlbetragKassePG54    = @ZahlbetragKassePG54, " +
                                    "ZahlbetragBeihilfePG51 = @ZahlbetragBeihilfePG51, " +
                                    "ZahlbetragBeihilfePG54 = @ZahlbetragBeihilfePG54, " +
                                    "IsBefreitPG51          = @IsBefreitPG51, " +
                                    "IsBeihilfeberechtigt   = @IsBeihilfeberechtigt, " +
                                    "LastChangeDate         = getDate() " +
                                "WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";
                // The month parameter is added and valued, but the SET list above does not use it,
                // so the stored month stays as inserted.
                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@VersorgungsMonatJJJJMM", System.Data.SqlDbType.Int);

                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@WarenwertPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@WarenwertPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@EigenanteilPatientPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@EigenanteilPatientPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragPatientPG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragPatientPG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragKassePG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragKassePG54"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragBeihilfePG51"));
                cmd.Parameters.Add(GetSqlParameterForDecimal19_2("@ZahlbetragBeihilfePG54"));

                cmd.Parameters.Add("@IsBefreitPG51", System.Data.SqlDbType.Bit);
                cmd.Parameters.Add("@IsBeihilfeberechtigt", System.Data.SqlDbType.Bit);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;
                cmd.Parameters["@VersorgungsMonatJJJJMM"].Value = versorgungsMonatJJJJMM;
                cmd.Parameters["@WarenwertPG51"].Value = warenwertPG51;
                cmd.Parameters["@WarenwertPG54"].Value = warenwertPG54;
                cmd.Parameters["@EigenanteilPatientPG51"].Value = eigenanteilPatientPG51;
                cmd.Parameters["@EigenanteilPatientPG54"].Value = eigenanteilPatientPG54;
                cmd.Parameters["@ZahlbetragPatientPG51"].Value = zahlbetragPatientAnApoPG51;
                cmd.Parameters["@ZahlbetragPatientPG54"].Value = zahlbetragPatientAnApoPG54;
                cmd.Parameters["@ZahlbetragKassePG51"].Value = zahlbetragKassePG51;
                cmd.Parameters["@ZahlbetragKassePG54"].Value = zahlbetragKassePG54;
                cmd.Parameters["@ZahlbetragBeihilfePG51"].Value = zahlbetragBeihilfePG51;
                cmd.Parameters["@ZahlbetragBeihilfePG54"].Value = zahlbetragBeihilfePG54;
                cmd.Parameters["@IsBefreitPG51"].Value = (isBefreitPG51 == true) ? 1 : 0;
                cmd.Parameters["@IsBeihilfeberechtigt"].Value = (isBeihilfeberechtigt == true) ? 1 : 0;

                cmd.Prepare();

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: update() Zahlbetraege():\n\n" + ex.ToString());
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

        /// <summary>
        /// Counts rows with this key; any count above zero returns true.
        /// </summary>
        public static bool IsExisting(int antragNr, int lfdNr)
        {
            bool isExisting = false;

            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                connection = DBWork.getConnectionForCatalogPFLHIMI();
                connection.Open();
                cmd = connection.CreateCommand();

                cmd.CommandText = "SELECT COUNT(*) AS Anzahl " +
                                  "FROM Zahlbetraege " +
                                  "WHERE AntragNr = @AntragNr " +
                                  "AND   LfdNr    = @LfdNr";

                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Parameters.Add("@LfdNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                cmd.Prepare();

                // COUNT(*) always returns exactly one row, so ExecuteScalar is never empty here.
                // Convert.ToInt32 turns the returned integer into the int compared against zero.
                isExisting = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Zahlbetraege", "Fehler bei Methode IsExisting() Antrag-Nr: " + antragNr.ToString() + " Lfd-Nr.: " + lfdNr.ToString(), ex);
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
            // Reached only when no exception was thrown, because the catch rethrows.
            return isExisting;
        }

        /// <summary>
        /// Chooses between update and insert by a separate COUNT query on its own connection. A key
        /// already present is overwritten, and a new key is inserted with both date columns set.
        /// </summary>
        public void save()
        {
            if (IsExisting(this.antragNr, this.lfdNr))
                this.update();
            else
                this.insert();
        }

        /// <summary>
        /// Adds 17 typed but unvalued parameters to a caller-supplied command; the caller must set
        /// every Value before executing it. Amounts and the month are declared Float here, unlike
        /// the Decimal and Int types used by insert and update. This method also adds CreateDate
        /// and LastChangeDate, which insert and update fill with getDate() on the server instead.
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@LfdNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@VersorgungsMonatJJJJMM", SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@WarenwertPG51", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@WarenwertPG54", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@EigenanteilPatientPG51", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@EigenanteilPatientPG54", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragPatientPG51", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragPatientPG54", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragKassePG51", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragKassePG54", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragBeihilfePG51", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ZahlbetragBeihilfePG54", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@IsBefreitPG51", System.Data.SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@IsBeihilfeberechtigt", System.Data.SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@CreateDate", System.Data.SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@LastChangeDate", System.Data.SqlDbType.DateTime));
        }

        /// <summary>
        /// Removes the row with this key and returns true if at least one row was deleted; a key
        /// with no row returns false without an exception.
        /// </summary>
        public static bool Delete(int antragNr, int ldfNr)
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                // Connects through the MISC catalog, which is why the statement names the table
                // with its full database and schema, [PFLHIMI].[dbo].
                connection = DBWork.getConnectionForCatalogMISC();
                cmd = connection.CreateCommand();

                connection.Open();
                cmd.CommandText = "DELETE FROM [PFLHIMI].[dbo].[Zahlbetraege]"
                                + " WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";
                cmd.Parameters.Add("@AntragNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Parameters.Add("@LfdNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@LfdNr"].Value = ldfNr;

                cmd.Prepare();

                // ExecuteNonQuery returns the number of affected rows, so the result is true for
                // one or more deleted rows and false for none.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Zahlbetraege", "Exception bei Methode: Delete():\n\n" + ex.ToString());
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
    }
}
