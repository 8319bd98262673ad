/*
 * Holds one Beleg record of the Belegerfassung catalog and moves it between memory and the Belege
 * table. An instance is filled from a DataRow, whose amount columns are multiplied by 100 into
 * cents, or from explicit values whose amounts are already cents. SaveToDB inserts it and
 * DeleteFromLocalDB removes it by BelegID. Two static methods work on the table without an
 * instance: UpdateAbgerechnet marks a row as settled, and the ApoIK query rebuilds instances
 * through the full constructor. Every database method opens its own connection from DBWork, logs
 * and rethrows any exception, and closes the connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Belegerfassung
{
    /// <summary>
    /// DER Beleg
    /// 
    /// Entspricht Prozessbeschreibung V1 mit Ablaufdokument
    /// </summary>
    public class Beleg
    {
        //--- Beleg-Status Werte
        public enum Stati
        {
            /// <summary>
            /// These numbers are what the int Status property and column hold, and
            /// UpdateAbgerechnet writes the literal 3, which is abgerechnet here, so renumbering
            /// the members would change the meaning of stored rows.
            /// </summary>
            neu = 0,
            zuSenden = 1,
            gesendet = 2,
            abgerechnet = 3,
            ausgezahlt = 4,
        };

        /// <summary>
        /// SaveToDB takes the format as a plain int and stores it in the TypeOfFormat column, and
        /// Belege.GetDataView filters on it, so the numeric enum values themselves are what end up
        /// in the table.
        /// </summary>
        public enum TypeOfFormat
        {
            TOF_202102 = 202102,
            TOF_202204 = 202204,
        };

        /// <summary>
        /// Every Stati member has an entry, so a lookup can only fail for an int cast to Stati
        /// outside 0 to 4.
        /// </summary>
        readonly Dictionary<Stati, string> statusMap = new Dictionary<Stati, string>()
        {
            { Stati.neu, "neu" },
            { Stati.zuSenden, "zu senden" },
            { Stati.gesendet, "gesendet" },
            { Stati.abgerechnet,"abgerechnet" },
            { Stati.ausgezahlt, "ausgezahlt"}
        };
        /// <summary>
        /// Status is an int, so callers cast it, e.g. GetStatusText((Stati)beleg.Status); a value
        /// such as 7 finds no key and the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public string GetStatusText(Stati status)
        {
            return statusMap[status];
        }

        #region Properties ------------------------------

        /// <summary>
        /// Key used by DeleteFromLocalDB and UpdateAbgerechnet; SaveToDB sends it as an explicit
        /// value in the INSERT, so it has to be set before saving.
        /// </summary>
        public int BelegID
        {
            get;
            set;
        }

        public int Belegart
        {
            get;
            set;
        }

        public int ApoIK
        {
            get;
            set;
        }

        /// <summary>
        /// in Form von JJJJMM
        /// </summary>
        public int FuerMonat
        {
            get;
            set;
        }

        public int Anzahl1
        {
            get;
            set;
        }

        /// <summary>
        /// Amount in cents: the DataRow constructor turns a row value of 12.34 into 1234, while
        /// SaveToDB and the ApoIK query pass the stored int through unchanged.
        /// </summary>
        public int Gesamtbetrag1InCent
        {
            get;
            set;
        }

        public int Anzahl2
        {
            get;
            set;
        }

        public int Gesamtbetrag2InCent
        {
            get;
            set;
        }

        /// <summary>
        /// SaveToDB sends this without a MinValue check, so it must hold a date the SQL DateTime
        /// type accepts, and the ApoIK query expects its column to be non-NULL.
        /// </summary>
        public DateTime HinweisGelesen
        {
            get;
            set;
        }

        /// <summary>
        /// Zeit, zu der die GENESIS-Abrechnung stattgefunden hat
        /// </summary>
        public DateTime Abgerechnet
        {
            get;
            set;
        }

        /// <summary>
        /// Zeit, zu der die Eigenanteile ausgezahlt wurden: Wird von APO nicht befüllt, die Zentrale kennt die Auszahlung bei "Ueberweisung Zuzahlungsanteil laut GENESIS" nicht. Der Eigenanteil ist nirgends in der DB separat gespeichert.
        /// </summary>
        public DateTime Ausgezahlt
        {
            get;
            set;
        }
        public DateTime GesendetAm
        {
            get;
            set;
        }
        /// <summary>
        /// Holds a Stati value as a plain int, so nothing stops an int outside the enum from being
        /// stored and saved.
        /// </summary>
        public int Status
        {
            get;
            set;
        }
        public string Workstation
        {
            get;
            set;
        }
        public string UserName
        {
            get;
            set;
        }
        public DateTime CreateDate
        {
            get;
            set;
        }
        public int Anzahl3
        {
            get;
            set;
        }
        /// <summary>
        /// Like the other Betrag properties this holds cents; Anzahl3 and Anzahl4 map to the
        /// columns Anzahl3Laien and Anzahl4UeberSelbst.
        /// </summary>
        public int Betrag3Laien
        {
            get;
            set;
        }
        public int Anzahl4
        {
            get;
            set;
        }
        public int Betrag4UeberSelbst
        {
            get;
            set;
        }
        public int Anzahl5ManuelleGenesZert
        {
            get;
            set;
        }
        public int Betrag5ManuelleGenesZert
        {
            get;
            set;
        }
        public int Anzahl6AutoGenesZert
        {
            get;
            set;
        }
        public int Betrag6AutoGenesZert
        {
            get;
            set;
        }

        /// <summary>
        /// Anzahl16 to Anzahl27 are plain counts with columns of the same names, read and written
        /// one to one by both filling constructors and by SaveToDB.
        /// </summary>
        public int Anzahl16
        {
            get;
            set;
        }

        public int Anzahl17
        {
            get;
            set;
        }

        public int Anzahl18
        {
            get;
            set;
        }

        public int Anzahl19
        {
            get;
            set;
        }

        public int Anzahl20
        {
            get;
            set;
        }

        public int Anzahl21
        {
            get;
            set;
        }

        public int Anzahl22
        {
            get;
            set;
        }

        public int Anzahl23
        {
            get;
            set;
        }

        public int Anzahl24
        {
            get;
            set;
        }

        public int Anzahl25
        {
            get;
            set;
        }

        public int Anzahl26
        {
            get;
            set;
        }

        public int Anzahl27
        {
            get;
            set;
        }

        #endregion

        #region Constructors
        public Beleg()
        {
        }


        /// <summary>
        /// Fills the object field by field; a null row leaves every property at its default. Each
        /// value goes through ToString and TryParse, so DBNull (whose text is empty) or an
        /// unparsable value leaves that property unset instead of throwing. Workstation, UserName
        /// and Ausgezahlt are not read here and stay null or DateTime.MinValue. A column missing
        /// from the row's table makes the indexer throw.
        /// </summary>
        public Beleg(DataRow row)
        {
            if (row != null)
            {
                int tmp;
                // tmp is reused for every int column, but a property is only assigned when the
                // parse for its own column succeeds, so a value from an earlier column never
                // carries over.
                if (int.TryParse(row["BelegID"].ToString(), out tmp))
                    BelegID = tmp;
                if (int.TryParse(row["Belegart"].ToString(), out tmp))
                    Belegart = tmp;
                if (int.TryParse(row["ApoIK"].ToString(), out tmp))
                    ApoIK = tmp;
                if (int.TryParse(row["FuerMonat"].ToString(), out tmp))
                    FuerMonat = tmp;
                if (int.TryParse(row["Anzahl1"].ToString(), out tmp))
                    Anzahl1 = tmp;
                // The row value is scaled to cents: 12.345 becomes 1234.5, and Math.Round rounds
                // half to even, giving 1234. The decimal-to-int cast throws OverflowException for
                // values above int.MaxValue / 100.
                if (decimal.TryParse(row["Gesamtbetrag1"].ToString(), out var tmpDecimal))
                    Gesamtbetrag1InCent = (int)Math.Round(tmpDecimal * 100);
                if (int.TryParse(row["Anzahl2"].ToString(), out tmp))
                    Anzahl2 = tmp;
                if (decimal.TryParse(row["Gesamtbetrag2"].ToString(), out tmpDecimal))
                    Gesamtbetrag2InCent = (int)Math.Round(tmpDecimal * 100);
                // The row value is turned into text and parsed back in the current culture on both
                // sides, so the round trip matches; an empty or NULL value leaves the property at
                // DateTime.MinValue.
                if (DateTime.TryParse(row["Abgerechnet"].ToString(), out var tmpDateTime))
                    Abgerechnet = tmpDateTime;
                if (DateTime.TryParse(row["GesendetAm"].ToString(), out tmpDateTime))
                    GesendetAm = tmpDateTime;
                if (int.TryParse(row["Status"].ToString(), out tmp))
                    Status = tmp;
                if (DateTime.TryParse(row["HinweisGelesen"].ToString(), out tmpDateTime))
                    HinweisGelesen = tmpDateTime;
                if (DateTime.TryParse(row["CreateDate"].ToString(), out tmpDateTime))
                    CreateDate = tmpDateTime;
                // The row columns carry longer names (Anzahl3Laien, Anzahl4UeberSelbst) than the
                // properties Anzahl3 and Anzahl4 they fill.
                if (int.TryParse(row["Anzahl3Laien"].ToString(), out tmp))
                    Anzahl3 = tmp;
                if (decimal.TryParse(row["Betrag3Laien"].ToString(), out tmpDecimal))
                    Betrag3Laien = (int)Math.Round(tmpDecimal * 100);
                if (int.TryParse(row["Anzahl4UeberSelbst"].ToString(), out tmp))
                    Anzahl4 = tmp;
                if (decimal.TryParse(row["Betrag4UeberSelbst"].ToString(), out tmpDecimal))
                    Betrag4UeberSelbst = (int)Math.Round(tmpDecimal * 100);
                if (int.TryParse(row["Anzahl5ManuelleGenesZert"].ToString(), out tmp))
                    Anzahl5ManuelleGenesZert = tmp;
                if (decimal.TryParse(row["Betrag5ManuelleGenesZert"].ToString(), out tmpDecimal))
                    Betrag5ManuelleGenesZert = (int)Math.Round(tmpDecimal * 100);
                if (int.TryParse(row["Anzahl6AutoGenesZert"].ToString(), out tmp))
                    Anzahl6AutoGenesZert = tmp;
                if (decimal.TryParse(row["Betrag6AutoGenesZert"].ToString(), out tmpDecimal))
                    Betrag6AutoGenesZert = (int)Math.Round(tmpDecimal * 100);
                if (int.TryParse(row["Anzahl16"].ToString(), out tmp))
                    Anzahl16 = tmp;
                if (int.TryParse(row["Anzahl17"].ToString(), out tmp))
                    Anzahl17 = tmp;
                if (int.TryParse(row["Anzahl18"].ToString(), out tmp))
                    Anzahl18 = tmp;
                if (int.TryParse(row["Anzahl19"].ToString(), out tmp))
                    Anzahl19 = tmp;
                if (int.TryParse(row["Anzahl20"].ToString(), out tmp))
                    Anzahl20 = tmp;
                if (int.TryParse(row["Anzahl21"].ToString(), out tmp))
                    Anzahl21 = tmp;
                if (int.TryParse(row["Anzahl22"].ToString(), out tmp))
                    Anzahl22 = tmp;
                if (int.TryParse(row["Anzahl23"].ToString(), out tmp))
                    Anzahl23 = tmp;
                if (int.TryParse(row["Anzahl24"].ToString(), out tmp))
                    Anzahl24 = tmp;
                if (int.TryParse(row["Anzahl25"].ToString(), out tmp))
                    Anzahl25 = tmp;
                if (int.TryParse(row["Anzahl26"].ToString(), out tmp))
                    Anzahl26 = tmp;
                if (int.TryParse(row["Anzahl27"].ToString(), out tmp))
                    Anzahl27 = tmp;
            }
        }

        /// <summary>
        /// Assigns every property one to one with no conversion, so amounts must already be cents,
        /// which is how the ApoIK query passes the stored int columns. DateTime.MinValue for
        /// abgerechnet or ausgezahlt stands for an empty value and is written back as NULL by
        /// SaveToDB.
        /// </summary>
        public Beleg(
            int belegID,
            int belegart,
            int apoIk,
            int fuerMonat,
            int anzahl1,
            int gesamtbetrag1,
            int anzahl2,
            int gesamtbetrag2,
            DateTime hinweisGelesen,
            DateTime abgerechnet,
            DateTime ausgezahlt,
            DateTime gesendetAm,
            int status,
            string workstation,
            string userName,
            DateTime createDate,
            int Anzahl3Laien,
            int Betrag3Laien,
            int Anzahl4UeberSelbst,
            int Betrag4UeberSelbst,
            int Anzahl5ManuelleGenesZert,
            int Betrag5ManuelleGenesZert,
            int Anzahl6AutoGenesZert,
            int Betrag6AutoGenesZert,
            int anzahl16,
            int anzahl17,
            int anzahl18,
            int anzahl19,
            int anzahl20,
            int anzahl21,
            int anzahl22,
            int anzahl23,
            int anzahl24,
            int anzahl25,
            int anzahl26,
            int anzahl27
         )
        {
            BelegID = belegID;
            Belegart = belegart;
            ApoIK = apoIk;
            FuerMonat = fuerMonat;
            Anzahl1 = anzahl1;
            Gesamtbetrag1InCent = gesamtbetrag1;
            Anzahl2 = anzahl2;
            Gesamtbetrag2InCent = gesamtbetrag2;
            HinweisGelesen = hinweisGelesen;
            Abgerechnet = abgerechnet;
            Ausgezahlt = ausgezahlt;
            GesendetAm = gesendetAm;
            Status = status;
            Workstation = workstation;
            UserName = userName;
            CreateDate = createDate;
            // Parameters named like properties (Betrag3Laien, Anzahl5ManuelleGenesZert and so on)
            // hide them, so this. is needed on those lines; without it the parameter would be
            // assigned to itself and the property would stay 0.
            Anzahl3 = Anzahl3Laien;
            this.Betrag3Laien = Betrag3Laien;
            Anzahl4 = Anzahl4UeberSelbst;
            this.Betrag4UeberSelbst = Betrag4UeberSelbst;
            this.Anzahl5ManuelleGenesZert = Anzahl5ManuelleGenesZert;
            this.Betrag5ManuelleGenesZert = Betrag5ManuelleGenesZert;
            this.Anzahl6AutoGenesZert = Anzahl6AutoGenesZert;
            this.Betrag6AutoGenesZert = Betrag6AutoGenesZert;
            Anzahl16 = anzahl16;
            Anzahl17 = anzahl17;
            Anzahl18 = anzahl18;
            Anzahl19 = anzahl19;
            Anzahl20 = anzahl20;
            Anzahl21 = anzahl21;
            Anzahl22 = anzahl22;
            Anzahl23 = anzahl23;
            Anzahl24 = anzahl24;
            Anzahl25 = anzahl25;
            Anzahl26 = anzahl26;
            Anzahl27 = anzahl27;
        }
        #endregion ----------------------------------------

        #region public methods

        /// <summary>
        /// Inserts this object as one new row and stores the given format tag in TypeOfFormat. The
        /// insert runs in its own transaction, committed only after ExecuteNonQuery succeeds; if
        /// anything throws, the exception is logged and rethrown, and closing the connection in
        /// finally ends the uncommitted transaction.
        /// </summary>
        public void SaveToDB(int typeOfFormat)
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                // The connection from DBWork is opened only after the command is created from it,
                // which works because the command runs later.
                connection = DBWork.getConnectionForCatalogBELEGERFASSUNG();
                command = connection.CreateCommand();
                connection.Open();
                // The transaction has to be set on the command, since SqlClient refuses to run a
                // command on a connection with a pending local transaction when its Transaction
                // property is left unset.
                SqlTransaction transaction = connection.BeginTransaction();
                command.Transaction = transaction;
                // VALUES has no column list, so the placeholders must follow the table's column
                // order exactly; TypeOfFormat sits between Betrag6AutoGenesZert and Anzahl16, and
                // adding or moving a column in the table or here shifts every later value.
                command.CommandText =
                    "INSERT INTO Belegerfassung..Belege VALUES " +
                    "(@BelegID, @Belegart, @ApoIK, @FuerMonat, @Anzahl1, @Gesamtbetrag1, @Anzahl2, @Gesamtbetrag2, @HinweisGelesen, @Abgerechnet, @Ausgezahlt, @GesendetAm, @Status, @Workstation, @UserName, @CreateDate, @Anzahl3Laien, @Betrag3Laien, @Anzahl4UeberSelbst, @Betrag4UeberSelbst, @Anzahl5ManuelleGenesZert, @Betrag5ManuelleGenesZert, @Anzahl6AutoGenesZert, @Betrag6AutoGenesZert, @TypeOfFormat,  " +
                    "@Anzahl16, @Anzahl17, @Anzahl18, @Anzahl19, @Anzahl20, @Anzahl21, @Anzahl22, @Anzahl23, @Anzahl24, @Anzahl25, @Anzahl26, @Anzahl27)";
                // Parameters are bound by name, so the order of these Add calls need not match the
                // VALUES list; amounts go in as Int because the columns hold cents.
                command.Parameters.Add("@BelegID", SqlDbType.Int);
                command.Parameters.Add("@Belegart", SqlDbType.Int);
                command.Parameters.Add("@ApoIK", SqlDbType.Int);
                command.Parameters.Add("@FuerMonat", SqlDbType.Int);
                command.Parameters.Add("@Anzahl1", SqlDbType.Int);
                command.Parameters.Add("@Gesamtbetrag1", SqlDbType.Int);
                command.Parameters.Add("@Anzahl2", SqlDbType.Int);
                command.Parameters.Add("@Gesamtbetrag2", SqlDbType.Int);
                command.Parameters.Add("@Anzahl3Laien", SqlDbType.Int);
                command.Parameters.Add("@Betrag3Laien", SqlDbType.Int);
                command.Parameters.Add("@Anzahl4UeberSelbst", SqlDbType.Int);
                command.Parameters.Add("@Betrag4UeberSelbst", SqlDbType.Int);
                command.Parameters.Add("@Anzahl5ManuelleGenesZert", SqlDbType.Int);
                command.Parameters.Add("@Betrag5ManuelleGenesZert", SqlDbType.Int);
                command.Parameters.Add("@Anzahl6AutoGenesZert", SqlDbType.Int);
                command.Parameters.Add("@Betrag6AutoGenesZert", SqlDbType.Int);
                command.Parameters.Add("@TypeOfFormat", SqlDbType.Int);
                command.Parameters.Add("@Anzahl16", SqlDbType.Int);
                command.Parameters.Add("@Anzahl17", SqlDbType.Int);
                command.Parameters.Add("@Anzahl18", SqlDbType.Int);
                command.Parameters.Add("@Anzahl19", SqlDbType.Int);
                command.Parameters.Add("@Anzahl20", SqlDbType.Int);
                command.Parameters.Add("@Anzahl21", SqlDbType.Int);
                command.Parameters.Add("@Anzahl22", SqlDbType.Int);
                command.Parameters.Add("@Anzahl23", SqlDbType.Int);
                command.Parameters.Add("@Anzahl24", SqlDbType.Int);
                command.Parameters.Add("@Anzahl25", SqlDbType.Int);
                command.Parameters.Add("@Anzahl26", SqlDbType.Int);
                command.Parameters.Add("@Anzahl27", SqlDbType.Int);

                // HinweisGelesen is sent as is: DateTime.MinValue lies outside the SQL DateTime
                // range and fails when the command runs, and IsNullable does not turn it into
                // NULL.
                SqlParameter parameter = new SqlParameter("@HinweisGelesen", HinweisGelesen);
                parameter.IsNullable = true;
                parameter.Direction = ParameterDirection.Input;
                parameter.SqlDbType = SqlDbType.DateTime;
                command.Parameters.Add(parameter);

                // MinValue marks an empty settlement time and is mapped to DBNull, the reverse of
                // how the ApoIK query turns a NULL column into MinValue; the (object) cast gives
                // both branches of the conditional one type.
                parameter = new SqlParameter("@Abgerechnet", Abgerechnet == DateTime.MinValue ? (object)DBNull.Value : Abgerechnet);
                parameter.IsNullable = true;
                parameter.Direction = ParameterDirection.Input;
                parameter.SqlDbType = SqlDbType.DateTime;
                command.Parameters.Add(parameter);

                parameter = new SqlParameter("@Ausgezahlt", Ausgezahlt == DateTime.MinValue ? (object)DBNull.Value : Ausgezahlt);
                parameter.IsNullable = true;
                parameter.Direction = ParameterDirection.Input;
                parameter.SqlDbType = SqlDbType.DateTime;
                command.Parameters.Add(parameter);


                // Like HinweisGelesen, GesendetAm is passed without a MinValue check.
                parameter = new SqlParameter("@GesendetAm", GesendetAm);
                parameter.IsNullable = true;
                parameter.Direction = ParameterDirection.Input;
                parameter.SqlDbType = SqlDbType.DateTime;
                command.Parameters.Add(parameter);

                command.Parameters.Add("@Status", SqlDbType.Int);
                // Prepare needs an explicit size for variable-length types, hence 32; a longer
                // string is cut to that size by the parameter.
                command.Parameters.Add("@Workstation", SqlDbType.VarChar, 32);
                command.Parameters.Add("@UserName", SqlDbType.VarChar, 32);
                command.Parameters.Add("@CreateDate", SqlDbType.DateTime);

                // Values are set by name once all parameters exist; the four date parameters
                // already got theirs in their constructors.
                command.Parameters["@BelegID"].Value = BelegID;
                command.Parameters["@Belegart"].Value = Belegart;
                command.Parameters["@ApoIK"].Value = ApoIK;
                command.Parameters["@FuerMonat"].Value = FuerMonat;
                command.Parameters["@Anzahl1"].Value = Anzahl1;
                command.Parameters["@Gesamtbetrag1"].Value = Gesamtbetrag1InCent;
                command.Parameters["@Anzahl2"].Value = Anzahl2;
                command.Parameters["@Gesamtbetrag2"].Value = Gesamtbetrag2InCent;

                command.Parameters["@Status"].Value = Status;
                command.Parameters["@Workstation"].Value = Workstation;
                command.Parameters["@UserName"].Value = UserName;
                command.Parameters["@CreateDate"].Value = CreateDate;
                command.Parameters["@Anzahl3Laien"].Value = Anzahl3;
                command.Parameters["@Betrag3Laien"].Value = Betrag3Laien;
                command.Parameters["@Anzahl4UeberSelbst"].Value = Anzahl4;
                command.Parameters["@Betrag4UeberSelbst"].Value = Betrag4UeberSelbst;
                command.Parameters["@Anzahl5ManuelleGenesZert"].Value = Anzahl5ManuelleGenesZert;
                command.Parameters["@Betrag5ManuelleGenesZert"].Value = Betrag5ManuelleGenesZert;
                command.Parameters["@Anzahl6AutoGenesZert"].Value = Anzahl6AutoGenesZert;
                command.Parameters["@Betrag6AutoGenesZert"].Value = Betrag6AutoGenesZert;
                // The format comes from the argument, not from a property, so the object does not
                // remember which format it was saved with.
                command.Parameters["@TypeOfFormat"].Value = typeOfFormat;
                command.Parameters["@Anzahl16"].Value = Anzahl16;
                command.Parameters["@Anzahl17"].Value = Anzahl17;
                command.Parameters["@Anzahl18"].Value = Anzahl18;
                command.Parameters["@Anzahl19"].Value = Anzahl19;
                command.Parameters["@Anzahl20"].Value = Anzahl20;
                command.Parameters["@Anzahl21"].Value = Anzahl21;
                command.Parameters["@Anzahl22"].Value = Anzahl22;
                command.Parameters["@Anzahl23"].Value = Anzahl23;
                command.Parameters["@Anzahl24"].Value = Anzahl24;
                command.Parameters["@Anzahl25"].Value = Anzahl25;
                command.Parameters["@Anzahl26"].Value = Anzahl26;
                command.Parameters["@Anzahl27"].Value = Anzahl27;

                // Prepare compiles the statement on the open connection before it runs once; the
                // affected row count is not checked.
                command.Prepare();
                command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // After logging, the bare throw passes the original exception and stack trace on
                // to the caller.
                Log.getInstance().error(this, "Exception bei Methode: PersistInLocalDB():\n\n" +
                    ex.ToString());
                throw;
            }
            finally
            {
                // connection is null only if DBWork failed; otherwise Close and Dispose run
                // whether or not the insert succeeded.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes the row whose BelegID equals this object's BelegID inside its own committed
        /// transaction; no other field is used. A missing row deletes nothing and raises no error,
        /// since the affected count is not checked.
        /// </summary>
        public void DeleteFromLocalDB()
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                // This entry is written before the connection opens, so it appears even when the
                // delete fails.
                Log.getInstance().info(this, "Die Beleg-Id: " + BelegID+ " wird aus der lokalen Datenbank gelöscht ...");

                connection = DBWork.getConnectionForCatalogBELEGERFASSUNG();
                command = connection.CreateCommand();
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                command.Transaction = transaction;
                command.CommandText = "DELETE FROM BELEGERFASSUNG..Belege WHERE BelegID = @BelegID";
                command.Parameters.Add("@BelegID", SqlDbType.Int);
                command.Parameters["@BelegID"].Value = BelegID;
                command.Prepare();
                command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Beleg", "Exception bei Methode: DeleteFromLocalDB():\n\n" +
                    ex.ToString());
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
        /// wird nur gefstellt, weil es noch einen LEGACY-Datensatz gibt, der nicht abgerechnet ist
        /// </summary>
        public static void UpdateAbgerechnet(int belegId, DateTime abgerechnet)
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                // Works on a row by ID without an instance; no explicit transaction is used, so
                // the single UPDATE commits on its own.
                connection = DBWork.getConnectionForCatalogBELEGERFASSUNG();
                command = connection.CreateCommand();
                connection.Open();
                // Status 3 equals Stati.abgerechnet; time and status change in one statement so
                // they stay consistent. A belegId with no row updates nothing and does not throw.
                command.CommandText = "UPDATE BELEGERFASSUNG..Belege SET Abgerechnet = @Abgerechnet, Status = 3 WHERE BelegID = @BelegID";
                command.Parameters.Add("@Abgerechnet", SqlDbType.DateTime);
                command.Parameters.Add("@BelegID", SqlDbType.Int);
                command.Parameters["@Abgerechnet"].Value = abgerechnet;
                command.Parameters["@BelegID"].Value = belegId;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Beleg", "Exception bei Methode: UpdateAbgerechnet()", ex);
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
        /// gibt alle ANTI-GEN_MV-Belege zurück, die nicht abgerechnet wurden, weil man die nicht in einer Abrechnung haben möchte
        /// </summary>
        public static List<Beleg> GetAlleAntiGenBelegeMVDieNichtAbgerechnetSindForApoIK(int apoIK)
        {
            // The list is filled completely before it is returned; an ApoIK with no matching rows
            // yields an empty list, not null.
            List<Beleg> belege = new List<Beleg>();
            SqlConnection connection = null;
            SqlDataReader reader = null;
            try
            {
                connection = DBWork.getConnectionForCatalogBELEGERFASSUNG();
                SqlCommand command = connection.CreateCommand();
                // Gives the query 240 seconds instead of the default command timeout.
                command.CommandTimeout = 240;
                connection.Open();
                // Selects rows of one ApoIK that count as unsettled: Abgerechnet is NULL or
                // earlier than the fixed cutoff, which Convert style 103 reads day first. SELECT *
                // keeps working when columns are reordered because values are fetched by name via
                // GetOrdinal below.
                command.CommandText =
                    "SELECT * FROM Belegerfassung..Belege WHERE ApoIK = @ApoIK AND (Abgerechnet IS NULL OR Abgerechnet < Convert(DATETIME, '1/1/2021', 103) )";
                command.Parameters.Add("@ApoIK", SqlDbType.Int);
                command.Parameters["@ApoIK"].Value = apoIK;
                command.Prepare();
                reader = command.ExecuteReader();
                // Ordinals are looked up once by name and reused for every row; a column missing
                // from the result makes GetOrdinal throw IndexOutOfRangeException before any row
                // is read.
                int ix_BelegID = reader.GetOrdinal("BelegID");
                int ix_Belegart = reader.GetOrdinal("Belegart");
                int ix_FuerMonat = reader.GetOrdinal("FuerMonat");
                int ix_Anzahl1 = reader.GetOrdinal("Anzahl1");
                int ix_Gesamtbetrag1 = reader.GetOrdinal("Gesamtbetrag1");
                int ix_Anzahl2 = reader.GetOrdinal("Anzahl2");
                int ix_Gesamtbetrag2 = reader.GetOrdinal("Gesamtbetrag2");
                int ix_HinweisGelesen = reader.GetOrdinal("HinweisGelesen");
                int ix_Abgerechnet = reader.GetOrdinal("Abgerechnet");
                int ix_Ausgezahlt = reader.GetOrdinal("Ausgezahlt");
                int ix_GesendetAm = reader.GetOrdinal("GesendetAm");
                int ix_Status = reader.GetOrdinal("Status");
                int ix_Workstation = reader.GetOrdinal("Workstation");
                int ix_UserName = reader.GetOrdinal("UserName");
                int ix_CreateDate = reader.GetOrdinal("CreateDate");
                int ix_Anzahl3Laien = reader.GetOrdinal("Anzahl3Laien");
                int ix_Betrag3Laien = reader.GetOrdinal("Betrag3Laien");
                int ix_Anzahl4UeberSelbst = reader.GetOrdinal("Anzahl4UeberSelbst");
                int ix_Betrag4UeberSelbst = reader.GetOrdinal("Betrag4UeberSelbst");
                int ix_Anzahl5ManuelleGenesZert = reader.GetOrdinal("Anzahl5ManuelleGenesZert");
                int ix_Betrag5ManuelleGenesZert = reader.GetOrdinal("Betrag5ManuelleGenesZert");
                int ix_Anzahl6AutoGenesZert = reader.GetOrdinal("Anzahl6AutoGenesZert");
                int ix_Betrag6AutoGenesZert = reader.GetOrdinal("Betrag6AutoGenesZert");
                int ix_Anzahl16 = reader.GetOrdinal("Anzahl16");
                int ix_Anzahl17 = reader.GetOrdinal("Anzahl17");
                int ix_Anzahl18 = reader.GetOrdinal("Anzahl18");
                int ix_Anzahl19 = reader.GetOrdinal("Anzahl19");
                int ix_Anzahl20 = reader.GetOrdinal("Anzahl20");
                int ix_Anzahl21 = reader.GetOrdinal("Anzahl21");
                int ix_Anzahl22 = reader.GetOrdinal("Anzahl22");
                int ix_Anzahl23 = reader.GetOrdinal("Anzahl23");
                int ix_Anzahl24 = reader.GetOrdinal("Anzahl24");
                int ix_Anzahl25 = reader.GetOrdinal("Anzahl25");
                int ix_Anzahl26 = reader.GetOrdinal("Anzahl26");
                int ix_Anzahl27 = reader.GetOrdinal("Anzahl27");

                while (reader.Read())
                {
                    // Amount columns are read with GetInt32 and handed over as cents unchanged.
                    // Only Abgerechnet and Ausgezahlt are checked for NULL and become
                    // DateTime.MinValue; a NULL in any other column makes its typed getter throw
                    // and ends the whole call. ApoIK comes from the argument, which the WHERE
                    // clause makes equal to the column.
                    Beleg beleg = new Beleg(
                        reader.GetInt32(ix_BelegID),
                        reader.GetInt32(ix_Belegart),
                        apoIK,
                        reader.GetInt32(ix_FuerMonat),
                        reader.GetInt32(ix_Anzahl1),
                        reader.GetInt32(ix_Gesamtbetrag1),
                        reader.GetInt32(ix_Anzahl2),
                        reader.GetInt32(ix_Gesamtbetrag2),
                        reader.GetDateTime(ix_HinweisGelesen),
                        reader.IsDBNull(ix_Abgerechnet) ? DateTime.MinValue : reader.GetDateTime(ix_Abgerechnet),
                        reader.IsDBNull(ix_Ausgezahlt) ? DateTime.MinValue : reader.GetDateTime(ix_Ausgezahlt),
                        reader.GetDateTime(ix_GesendetAm),
                        reader.GetInt32(ix_Status),
                        reader.GetString(ix_Workstation),
                        reader.GetString(ix_UserName),
                        reader.GetDateTime(ix_CreateDate),
                        reader.GetInt32(ix_Anzahl3Laien),
                        reader.GetInt32(ix_Betrag3Laien),
                        reader.GetInt32(ix_Anzahl4UeberSelbst),
                        reader.GetInt32(ix_Betrag4UeberSelbst),
                        reader.GetInt32(ix_Anzahl5ManuelleGenesZert),
                        reader.GetInt32(ix_Betrag5ManuelleGenesZert),
                        reader.GetInt32(ix_Anzahl6AutoGenesZert),
                        reader.GetInt32(ix_Betrag6AutoGenesZert),
                        reader.GetInt32(ix_Anzahl16),
                        reader.GetInt32(ix_Anzahl17),
                        reader.GetInt32(ix_Anzahl18),
                        reader.GetInt32(ix_Anzahl19),
                        reader.GetInt32(ix_Anzahl20),
                        reader.GetInt32(ix_Anzahl21),
                        reader.GetInt32(ix_Anzahl22),
                        reader.GetInt32(ix_Anzahl23),
                        reader.GetInt32(ix_Anzahl24),
                        reader.GetInt32(ix_Anzahl25),
                        reader.GetInt32(ix_Anzahl26),
                        reader.GetInt32(ix_Anzahl27));

                    belege.Add(beleg);
                }
                // Returning inside try still runs finally, so reader and connection are closed
                // after the list is handed back.
                return belege;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Beleg", "Exception bei Methode: GetAlleAntiGenBelegeMVDieNichtAbgerechnetSindForApoIK()", ex);
                throw;
            }
            finally
            {
                // The reader is closed before its connection; it is still null if the command
                // failed before ExecuteReader.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        #endregion ---------------------------------------
    }
}
