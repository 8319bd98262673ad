/*
 * Holds one electronic prescription record per object, serializes it to XML with its dates written
 * as formatted strings, and stores such records in SQL Server tables named ERezeptCore, with one
 * database per year named "EREZEPT" plus the four-digit year. Insert writes single records and
 * BulkInsertToDatabase writes batches, and both need the yearly table that
 * CreateTableERezeptCoreFor makes. CreateOrReplaceViewForERezeptCore rebuilds a view in the
 * database "EREZEPT" that unions up to three yearly tables. GetListOfERezepteWithDubletten reads
 * that view and returns (id, month) pairs in the form the list overload of Delete takes. Every
 * database method opens its own connection, logs and rethrows any exception, and closes the
 * connection in finally.
 */
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    /// <summary>
    /// Equals and GetHashCode identify a record by eRezeptId alone. The public properties map onto
    /// the ERezeptCore columns written by Insert and ConvertToDataTable, except listOfMeldungen,
    /// which neither of them writes.
    /// </summary>
    public class ERezeptCore
    {
        public string eRezeptId { get; set; }
        public int apoIK { get; set; }
        /// <summary>
        /// Tools.getJJJJFromJJMM turns this value into the year that selects the EREZEPTyyyy
        /// database in Insert and both Delete overloads, while BulkInsertToDatabase takes the year
        /// from its caller instead.
        /// </summary>
        public int jjmm { get; set; }
        public int pic { get; set; }
        /// <summary>
        /// Serialized to XML with the record but not stored in the table; ToString prints only its
        /// count, or NULL when it is null.
        /// </summary>
        public List<Meldung> listOfMeldungen { get; set; }
        /// <summary>
        /// Insert sends this value and statusId as SMALLINT, and ConvertToDataTable puts them in
        /// Int16 columns, so both must fit in the Int16 range.
        /// </summary>
        public int zustandId { get; set; }
        public int statusId { get; set; }
        /// <summary>
        /// Each DateTime field is excluded from XML and is serialized instead through the matching
        /// string property below, under the same element name.
        /// </summary>
        [XmlIgnore]
        public DateTime quittungsDatum { get; set; }
        [XmlIgnore]
        public DateTime signierungsDatum { get; set; }
        [XmlIgnore]
        public DateTime einreichungsDatum { get; set; }
        public string versichertenNr { get; set; }
        [XmlIgnore]
        public DateTime geburtsdatum { get; set; }
        public string arztNr { get; set; }
        public string betriebsstaettenNr { get; set; }
        [XmlIgnore]
        public DateTime ausstellungsDatum { get; set; }
        /// <summary>
        /// The four amount fields are longs, sent as BIGINT by Insert and placed in Int64 columns
        /// for the bulk copy.
        /// </summary>
        public long mehrkosten { get; set; }
        public long kostenVersicherter { get; set; }
        public long eigenbeteiligung { get; set; }
        public long zuzahlung { get; set; }

        /// <summary>
        /// The date-only form drops the time part, so 2024-03-05 14:30 serializes as 2024-03-05 and
        /// reads back as midnight; the setter parses with DateTime.Parse under the current culture.
        /// </summary>
        [XmlElement("ausstellungsDatum")]
        public string AusstellungsDatumAsString
        {
            get { return this.ausstellungsDatum.ToString("yyyy-MM-dd"); }
            set { this.ausstellungsDatum = DateTime.Parse(value); }
        }

        [XmlElement("geburtsdatum")]
        public string GeburtsdatumAsString
        {
            get { return this.geburtsdatum.ToString("yyyy-MM-dd"); }
            set { this.geburtsdatum = DateTime.Parse(value); }
        }

        /// <summary>
        /// The timestamp form keeps whole seconds in 24-hour time but drops fractions, so
        /// 14:30:15.750 is written as 14:30:15 and reads back without the .750.
        /// </summary>
        [XmlElement("quittungsDatum")]
        public string QuittungsDatumAsString
        {
            get { return this.quittungsDatum.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { this.quittungsDatum = DateTime.Parse(value); }
        }

        [XmlElement("signierungsDatum")]
        public string SignierungsDatumAsString
        {
            get { return this.signierungsDatum.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { this.signierungsDatum = DateTime.Parse(value); }
        }

        [XmlElement("einreichungsDatum")]
        public string EinreichungsDatumAsString
        {
            get { return this.einreichungsDatum.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { this.einreichungsDatum = DateTime.Parse(value); }
        }

        // =============================================================================
        // METHODS
        // =============================================================================
        #region methods
        public override string ToString()
        {
            // Debug text only: the Meldungen list shows as a count, and the dates use the current
            // culture's default DateTime format rather than the XML formats above.
            return "ERezeptCore [" +
                    "eRezeptId="   + eRezeptId           + ", " +
                    "apoIK="       + apoIK               + ", " +
                    "jjmm="        + jjmm                + ", " +
                    "zustandId="   + zustandId           + ", " +
                    "statusId="    + statusId            + ", " +
                    "pic="         + pic                 + ", " +
                    "listOfMeldungen=" + (listOfMeldungen == null ? "NULL" : listOfMeldungen.Count.ToString()) + ", " +
                    "quittungsDatum=" + quittungsDatum.ToString() + ", " +
                    "signierungsDatum=" + signierungsDatum.ToString() + ", " +
                    "einreichungsDatum=" + einreichungsDatum.ToString() + ", " +
                    "versichertenNr="                   + versichertenNr   + ", " +
                    "geburtsdatum="                     + geburtsdatum.ToString() + ", " +
                    "arztNr="                           + arztNr           + ", " +
                    "betriebsstaettenNr="               + betriebsstaettenNr + ", " +
                    "ausstellungsDatum=" + ausstellungsDatum.ToString() + ", " +
                    "zuzahlung=" + zuzahlung.ToString() + ", " +
                    "mehrkosten=" + mehrkosten.ToString() + ", " +
                    "eigenbeteiligung=" + eigenbeteiligung.ToString() + ", " +
                    "kostenVersicherter=" + kostenVersicherter.ToString() + "]";
        }


        /// <summary>
        /// Two records with the same id count as equal even when jjmm or apoIK differ, so a set or
        /// Distinct keeps only one of the month duplicates that GetListOfERezepteWithDubletten
        /// reports; two null ids are also equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ERezeptCore other = obj as ERezeptCore;
            return other != null && this.eRezeptId == other.eRezeptId;
        }


        public override int GetHashCode()
        {
            // Matches Equals by hashing the id alone; a null id hashes to 0, so the result is the
            // constant itself.
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(this.eRezeptId);
        }
        #endregion




        // =============================================================================
        // STATIC
        // =============================================================================
        #region static
        public static void Delete(int apoIk, int jjmm)
        {
            // Removes every ERezeptCore row for one apoIK and one jjmm from that year's database;
            // unlike the list overload, it leaves the EPositionsdaten and PerseusMeldungen tables
            // untouched.
            Log.getInstance().info("ERezeptCore", "Lösche ERezeptCore für JJMM: " + jjmm + " - ApoIK: " + apoIk);

            SqlConnection sqlCon = null;
            SqlCommand sqlCmd = null;
            try
            {
                // The year derived from jjmm picks the catalog, so a jjmm that maps to 2024 opens
                // EREZEPT2024 and only that database is searched.
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                sqlCon = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalog("EREZEPT" + jjjj);

                sqlCmd = sqlCon.CreateCommand();

                sqlCon.Open();


                sqlCmd.CommandText = "DELETE FROM ERezeptCore WHERE jjmm = @jjmm AND apoIK = @apoIk";

                sqlCmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
                sqlCmd.Parameters["@jjmm"].Value = jjmm;
                sqlCmd.Parameters.Add("@apoIk", System.Data.SqlDbType.Int);
                sqlCmd.Parameters["@apoIk"].Value = apoIk;

                // Prepare needs every parameter typed, which is why each one is added with an
                // explicit SqlDbType before its value is set.
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ERezeptCore", "Exception bei Methode: Delete() für ApoIk:" + apoIk + " und JJMM: " + jjmm, ex);
                // A bare throw keeps the original stack trace, so the caller sees the SQL error
                // after it has been logged.
                throw;
            }
            finally
            {
                if (sqlCon != null)
                {
                    sqlCon.Close();
                    sqlCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Each entry gets its own connection, and its three DELETEs run as one batch without a
        /// transaction. An exception stops the loop, leaving earlier entries deleted and later ones
        /// untouched. An empty list does nothing, and a null list throws at the foreach.
        /// </summary>
        public static void Delete(List<ERezeptIdJJMM> listOfERezeptIdsWithJJMM2Delete)
        {
            foreach (ERezeptIdJJMM erezeptIdWithJJMM2Delete in listOfERezeptIdsWithJJMM2Delete)
            {
                Log.getInstance().debug("ERezeptCore", "Lösche Dubletten ERezeptCore für ERezeptId: " + erezeptIdWithJJMM2Delete.eRezeptId + " JJMM: " + erezeptIdWithJJMM2Delete.jjmm);

                SqlConnection sqlCon = null;
                SqlCommand sqlCmd = null;
                try
                {
                    int jjjj = Tools.getJJJJFromJJMM(erezeptIdWithJJMM2Delete.jjmm);
                    sqlCon = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalog("EREZEPT" + jjjj);

                    sqlCmd = sqlCon.CreateCommand();

                    sqlCon.Open();


                    // The batch clears the record and its rows in the two related tables, only for
                    // this id and month, so rows of the same id in other months stay.
                    sqlCmd.CommandText =  "DELETE FROM ERezeptCore      WHERE ERezeptId = @eRezeptId AND jjmm = @jjmm\n";
                    sqlCmd.CommandText += "DELETE FROM EPositionsdaten  WHERE ERezeptId = @eRezeptId AND jjmm = @jjmm\n";
                    sqlCmd.CommandText += "DELETE FROM PerseusMeldungen WHERE ERezeptId = @eRezeptId AND jjmm = @jjmm";

                    // The VarChar length of 22 matches the @ERezeptId parameter in Insert.
                    sqlCmd.Parameters.Add("@eRezeptId", System.Data.SqlDbType.VarChar, 22);
                    sqlCmd.Parameters["@eRezeptId"].Value = erezeptIdWithJJMM2Delete.eRezeptId;
                    sqlCmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
                    sqlCmd.Parameters["@jjmm"].Value = erezeptIdWithJJMM2Delete.jjmm;
                    sqlCmd.Prepare();
                    sqlCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("ERezeptCore", "Exception bei Methode: Delete() für ERezeptId:" + erezeptIdWithJJMM2Delete.eRezeptId + " und JJMM: " + erezeptIdWithJJMM2Delete.jjmm, ex);
                    throw;
                }
                finally
                {
                    if (sqlCon != null)
                    {
                        sqlCon.Close();
                        sqlCon.Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// Builds the in-memory table that SqlBulkCopy writes. With no ColumnMappings, SqlBulkCopy
        /// matches columns by position, not by name, so the column order here (not names such as
        /// GeburtsdatumDatum) must follow the ERezeptCore table, in the same order as the VALUES
        /// list in Insert.
        /// </summary>
        private static System.Data.DataTable ConvertToDataTable(List<ERezeptCore> listOfERezeptCore)
        {
            System.Data.DataTable dtERezeptCore = new System.Data.DataTable();
            dtERezeptCore.Columns.Add("ERezeptId",             typeof(String));
            dtERezeptCore.Columns.Add("JJMM",                  typeof(Int32));
            dtERezeptCore.Columns.Add("ApoIK",                 typeof(Int32));
            dtERezeptCore.Columns.Add("PIC",                   typeof(Int32));
            // Rows.Add converts the int ids to these Int16 columns and throws for values outside
            // the Int16 range.
            dtERezeptCore.Columns.Add("ZustandId",             typeof(Int16));
            dtERezeptCore.Columns.Add("StatusId",              typeof(Int16));
            dtERezeptCore.Columns.Add("QuittungsDatum",        typeof(DateTime));
            dtERezeptCore.Columns.Add("SignierungsDatum",      typeof(DateTime));
            dtERezeptCore.Columns.Add("EinreichungsDatum",     typeof(DateTime));
            dtERezeptCore.Columns.Add("AusstellungsDatum",     typeof(DateTime));
            dtERezeptCore.Columns.Add("GeburtsdatumDatum",     typeof(DateTime));
            dtERezeptCore.Columns.Add("VersichertenNr",        typeof(String));
            dtERezeptCore.Columns.Add("ArztNr",                typeof(String));
            dtERezeptCore.Columns.Add("BetriebsstaettenNr",    typeof(String));
            dtERezeptCore.Columns.Add("CreateDate",            typeof(DateTime));
            dtERezeptCore.Columns.Add("Eigenbeteiligung",      typeof(Int64));
            dtERezeptCore.Columns.Add("KostenVersicherter",    typeof(Int64));
            dtERezeptCore.Columns.Add("Mehrkosten",            typeof(Int64));
            dtERezeptCore.Columns.Add("Zuzahlung",             typeof(Int64));

            // Takes one timestamp from DBWork for the whole batch, so every row gets the same
            // CreateDate; Insert uses the server's getDate() instead.
            DateTime createDate = DBWork.getDateTimeNow();
            foreach (ERezeptCore eRezeptCore in listOfERezeptCore)
            {
                // Values are positional and must follow the Columns.Add order above.
                dtERezeptCore.Rows.Add(eRezeptCore.eRezeptId,
                                       eRezeptCore.jjmm,
                                       eRezeptCore.apoIK,
                                       eRezeptCore.pic,
                                       eRezeptCore.zustandId,
                                       eRezeptCore.statusId,
                                       eRezeptCore.quittungsDatum,
                                       eRezeptCore.signierungsDatum,
                                       eRezeptCore.einreichungsDatum,
                                       eRezeptCore.ausstellungsDatum,
                                       eRezeptCore.geburtsdatum,
                                       eRezeptCore.versichertenNr,
                                       eRezeptCore.arztNr,
                                       eRezeptCore.betriebsstaettenNr,
                                       createDate,
                                       eRezeptCore.eigenbeteiligung,
                                       eRezeptCore.kostenVersicherter,
                                       eRezeptCore.mehrkosten,
                                       eRezeptCore.zuzahlung);
            }

            return dtERezeptCore;
        }


        /// <summary>
        /// Writes every row into EREZEPT plus jjjj as given, without checking each row's jjmm
        /// against jjjj, so the caller has to pass a list of a single year. An empty list still
        /// opens a connection and writes zero rows.
        /// </summary>
        public static void BulkInsertToDatabase(List<ERezeptCore> listOfERezeptCore, int jjjj)
        {
            System.Data.DataTable dtERezeptCore = ConvertToDataTable(listOfERezeptCore);

            SqlConnection sqlCon = null;
            try
            {
                sqlCon = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                sqlCon.Open();

                // The bulk copier uses default options and no transaction, which sends all rows in
                // a single batch.
                SqlBulkCopy sbcErezeptCore = new SqlBulkCopy(sqlCon);
                sbcErezeptCore.DestinationTableName = "ERezeptCore";

                sbcErezeptCore.WriteToServer(dtERezeptCore);
                
                // Reports the row count of the DataTable built above, which equals the number of
                // records passed in.
                Log.getInstance().info("ERezeptCore", "Es wurden " + dtERezeptCore.Rows.Count + " ERezeptCore Datensätze eingefügt.");
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ERezeptCore", "Exception bei Methode: BulkInsertToDatabase():\n\n" + ex);
                throw;
            }
            finally
            {
                if (sqlCon != null)
                {
                    sqlCon.Close();
                    sqlCon.Dispose();
                }
            }

        }


        /// <summary>
        /// Inserts this record alone into the yearly database derived from its jjmm; the server
        /// fills CreateDate through getDate().
        /// </summary>
        public void Insert()
        {
            SqlConnection sqlCon = null;

            try
            {
                sqlCon = DBWork.getConnectionForCatalog("EREZEPT" + Tools.getJJJJFromJJMM(this.jjmm));

                sqlCon.Open();
                SqlCommand sqlCmd = sqlCon.CreateCommand();
                // The timeout is 240 seconds, in place of the 30-second default.
                sqlCmd.CommandTimeout = 240;

                // The statement has no column list, so values bind by position and their order
                // must match the table's columns, with getDate() in the CreateDate position.
                sqlCmd.CommandText  = "INSERT INTO ERezeptCore VALUES (";
                sqlCmd.CommandText += "@ERezeptId, @JJMM, @ApoIK, @PIC, @ZustandId, @StatusId, @QuittungsDatum, @SignierungsDatum, @EinreichungsDatum, @Ausstellungsdatum, @Geburtsdatum, @VersichertenNr, @ArztNr, @BetriebsstaettenNr, getDate(), ";
                sqlCmd.CommandText += "@Eigenbeteiligung, @KostenVersicherter, @Mehrkosten, @Zuzahlung)";

                // The lengths 22, 12 and 9 bound the varchar parameters; Prepare needs a size for
                // variable-length types.
                sqlCmd.Parameters.Add("@ERezeptId",           System.Data.SqlDbType.VarChar, 22);
                sqlCmd.Parameters.Add("@JJMM",                System.Data.SqlDbType.Int);
                sqlCmd.Parameters.Add("@ApoIK",               System.Data.SqlDbType.Int);
                sqlCmd.Parameters.Add("@PIC",                 System.Data.SqlDbType.Int);
                sqlCmd.Parameters.Add("@ZustandId",           System.Data.SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@StatusId",            System.Data.SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@QuittungsDatum",      System.Data.SqlDbType.DateTime);
                sqlCmd.Parameters.Add("@SignierungsDatum",    System.Data.SqlDbType.DateTime);
                sqlCmd.Parameters.Add("@EinreichungsDatum",   System.Data.SqlDbType.DateTime);
                sqlCmd.Parameters.Add("@Ausstellungsdatum",   System.Data.SqlDbType.DateTime);
                sqlCmd.Parameters.Add("@Geburtsdatum",        System.Data.SqlDbType.DateTime);
                sqlCmd.Parameters.Add("@VersichertenNr",      System.Data.SqlDbType.VarChar, 12);
                sqlCmd.Parameters.Add("@ArztNr",              System.Data.SqlDbType.VarChar, 9);
                sqlCmd.Parameters.Add("@BetriebsstaettenNr",  System.Data.SqlDbType.VarChar, 9);
                sqlCmd.Parameters.Add("@Eigenbeteiligung",    System.Data.SqlDbType.BigInt);
                sqlCmd.Parameters.Add("@KostenVersicherter",  System.Data.SqlDbType.BigInt);
                sqlCmd.Parameters.Add("@Mehrkosten",          System.Data.SqlDbType.BigInt);
                sqlCmd.Parameters.Add("@Zuzahlung",           System.Data.SqlDbType.BigInt);

                sqlCmd.Parameters["@ERezeptId"].Value           = eRezeptId;
                sqlCmd.Parameters["@JJMM"].Value                = jjmm;
                sqlCmd.Parameters["@ApoIK"].Value               = apoIK;
                sqlCmd.Parameters["@Pic"].Value                 = pic;
                sqlCmd.Parameters["@ZustandId"].Value           = zustandId;
                sqlCmd.Parameters["@StatusId"].Value            = statusId;
                sqlCmd.Parameters["@QuittungsDatum"].Value      = quittungsDatum;
                sqlCmd.Parameters["@SignierungsDatum"].Value    = signierungsDatum;
                sqlCmd.Parameters["@EinreichungsDatum"].Value   = einreichungsDatum;
                sqlCmd.Parameters["@Ausstellungsdatum"].Value   = ausstellungsDatum;
                sqlCmd.Parameters["@Geburtsdatum"].Value        = geburtsdatum;
                sqlCmd.Parameters["@VersichertenNr"].Value      = versichertenNr;
                sqlCmd.Parameters["@ArztNr"].Value              = arztNr;
                sqlCmd.Parameters["@BetriebsstaettenNr"].Value  = betriebsstaettenNr;
                sqlCmd.Parameters["@Eigenbeteiligung"].Value    = eigenbeteiligung;
                sqlCmd.Parameters["@KostenVersicherter"].Value  = kostenVersicherter;
                sqlCmd.Parameters["@Mehrkosten"].Value          = mehrkosten;
                sqlCmd.Parameters["@Zuzahlung"].Value           = zuzahlung;



                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();

            }
            catch (Exception sqlEx)
            {
                // This logs with the instance as its source, while the static methods pass the
                // class name as a string.
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..ERezeptCore.", sqlEx);
                throw;
            }
            finally
            {
                if (sqlCon != null)
                {
                    sqlCon.Close();
                    sqlCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Makes sure the database EREZEPT plus jjjj exists, creating it with the sort-order
        /// statement from GlobalKonfiguration when it is missing. It then runs the
        /// Create_ERezeptCore resource script inside that database, so jjjj 2024 works on
        /// EREZEPT2024.
        /// </summary>
        public static void CreateTableERezeptCoreFor(int jjjj)
        {
            SqlConnection sqlConECD = null;
            try
            {
                // 1. EREZEPTyyyy Datenbank bzw. Catalog prüfen
                string databaseCatalog = "EREZEPT" + jjjj.ToString();
                if (!DBWork.isDatabaseCatalogExisting(databaseCatalog))
                {
                    DBWork.CreateDatabase(databaseCatalog, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(databaseCatalog));
                }


                // 2. Tabelle: ERezeptCore in EREZEPTyyyy anlegen
                sqlConECD = DBWork.getConnectionForCatalog(databaseCatalog);

                sqlConECD.Open();

                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Create_ERezeptCore, sqlConECD);
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("ERezeptCore", "Exception beim Erzeugen der Tabelle: ERezeptCore", e);
                throw;
            }
            finally
            {
                if (sqlConECD != null)
                {
                    sqlConECD.Close();
                    sqlConECD.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Drops the view first, then rebuilds it from at most three yearly databases, taken in the
        /// order getAllDatabasesEREZEPTYYYY returns them. It calls CreateTableERezeptCoreFor for
        /// each one so that every SELECT finds its table. With EREZEPT2024 and EREZEPT2023 the
        /// script reads: CREATE View ERezeptCore AS ( SELECT * FROM EREZEPT2024..ERezeptCore UNION
        /// SELECT * FROM EREZEPT2023..ERezeptCore ) GO.
        /// </summary>
        public static void CreateOrReplaceViewForERezeptCore()
        {
            string database = "EREZEPT";
            SqlConnection sqlConECD = null;

            try
            {
                //Lösche die View ERezeptCore - anschließend wird From Grund auf neu erzeugt
                DBWork.DropView(database, nameof(ERezeptCore));

                StringBuilder sbSelectStmt = new StringBuilder();
                sbSelectStmt.AppendLine("CREATE View ERezeptCore AS (");

                List<string> ColectionofYYYY = DBWork.getAllDatabasesEREZEPTYYYY();

                int nr2Consider = 0;
                foreach (string dbYYYY in ColectionofYYYY)
                {
                    nr2Consider++;
                    // UNION is placed before every SELECT except the first; a plain UNION also
                    // drops rows that are identical in all columns across the yearly tables.
                    if (nr2Consider > 1)
                    {
                        sbSelectStmt.AppendLine("UNION");
                    }

                    // SELECT * ties the view to each yearly table's column set. The year for the
                    // table call below is the last four characters of the name, so EREZEPT2023
                    // gives 2023.
                    sbSelectStmt.AppendLine("SELECT * FROM " + dbYYYY + "..ERezeptCore");

                    //Erzeuge ERezeptCore für jede Datenbank EREZEPTYYYY
                    CreateTableERezeptCoreFor(Convert.ToInt32(dbYYYY.Substring(dbYYYY.Length - 4)));

                    // The loop stops after the third database, so any further yearly databases are
                    // left out of the view.
                    if (nr2Consider == 3)
                    {
                        //spätestens nach 3 Jahren reicht es 
                        break;
                    }
                }

                // With no yearly database the method returns right after the drop and leaves
                // EREZEPT without this view.
                if (nr2Consider == 0)
                {
                    //POST: es sind zurzeit keine Tabellen im Format EREZEPTYYYY - ERezeptCore vorhanden
                    return;
                }
                sbSelectStmt.AppendLine(")");
                sbSelectStmt.AppendLine("GO");

                // The view is created in the plain EREZEPT catalog, which is the one
                // GetListOfERezepteWithDubletten queries.
                sqlConECD = DBWork.getConnectionForCatalog(database);

                sqlConECD.Open();

                DBWork.executeSQLScript(sbSelectStmt.ToString(), sqlConECD);
            }
            catch (Exception e)
            {
                Log.getInstance().error("ERezeptCore", "Exception beim Erzeugen der View: EREZEPT..ERezeptCore", e);
                throw;
            }
            finally
            {
                if (sqlConECD != null)
                {
                    sqlConECD.Close();
                    sqlConECD.Dispose();
                }
            }

        }


        /// <summary>
        /// Finds ids that occur more than once in the combined view. For each id, every month older
        /// than the newest is returned once as an entry to delete. Example: rows for id X with JJMM 2403,
        /// 2402 and 2401 return (X,2402) and (X,2401), and 2403 is kept.
        /// </summary>
        public static List<ERezeptIdJJMM> GetListOfERezepteWithDubletten()
        {
            List<ERezeptIdJJMM> listOfERezepteWithDubletten = new List<ERezeptIdJJMM>();

            SqlConnection sqlCon = null;
            SqlCommand sqlCmd = null;
            SqlDataReader sqlDR = null;
            try
            {
                sqlCon = DBWork.getConnectionForCatalog("EREZEPT");
                sqlCmd = sqlCon.CreateCommand();

                sqlCon.Open();


                // Sorting by id and then by JJMM descending keeps each id's rows together with the
                // newest month first, which the loop below relies on. Ids that occur only once are
                // filtered out by the subquery.
                sqlCmd.CommandText = "SELECT ERezeptId, JJMM FROM ERezeptCore WHERE ERezeptId IN (SELECT ERezeptId FROM ERezeptCore Group By ERezeptId Having count(*) > 1) ORDER BY ERezeptId ASC, JJMM DESC";

                sqlCmd.Prepare();
                sqlDR = sqlCmd.ExecuteReader();

                // Ordinals are looked up once so the loop reads by index instead of matching names
                // on every row.
                int ordERezeptId = sqlDR.GetOrdinal("ERezeptId");
                int ordJJMM = sqlDR.GetOrdinal("JJMM");

                string lastERezeptId = "";
                int lastJJMM = 0;
                while (sqlDR.Read())
                {
                    string eRezeptId = sqlDR.GetString(ordERezeptId);
                    // The next branch only has to compare with the previous row, because the sort
                    // puts all rows of one id next to each other.
                    int jjmm = sqlDR.GetInt32(ordJJMM);

                    // First row of an id is the newest month and is kept. Every later row with the
                    // same id in an older month is treated as a duplicate, listed once per month.
                    if (!eRezeptId.Equals(lastERezeptId))
                    {
                        //neuer Key
                        lastERezeptId = eRezeptId;
                        lastJJMM = jjmm;
                    }
                    else if (jjmm != lastJJMM)
                    {
                        //dubletten in einem EREZEPTCore
                        ERezeptIdJJMM c = new ERezeptIdJJMM(eRezeptId, jjmm);
                        listOfERezepteWithDubletten.Add(c);
                        lastJJMM = jjmm;
                    }
                }

                // The list may hold several entries per id, one per older month, and each entry
                // has the shape the list overload of Delete takes.
                return listOfERezepteWithDubletten;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ERezeptCore", "Exception bei Methode: GetListOfERezepteWithDubletten()", ex);
                throw;
            }
            finally
            {
                // The reader is closed before the connection it reads from.
                if (sqlDR != null)
                {
                    sqlDR.Close();
                    sqlDR.Dispose();
                }

                if (sqlCon != null)
                {
                    sqlCon.Close();
                    sqlCon.Dispose();
                }
            }
        }

        #endregion
    }

}
