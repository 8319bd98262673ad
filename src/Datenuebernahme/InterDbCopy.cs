/*
 * Copies the result of a query on one connection into a table on another, row by row, with no
 * processing of the values in between. CopyTable opens both connections, reads the source rows,
 * builds one parameterized INSERT from the reader's column schema and reuses that command for
 * every row. Rows that fail to insert are counted and logged, and the loop moves on to the next
 * row. An optional progress callback, registered with SetProgressReportDelegate before CopyTable
 * runs, receives counts since its previous report. GetCountForSelectFromDB counts a query's rows
 * by wrapping it in a subquery, and it closes and disposes the connection it is given.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Datenuebernahme
{
    /// <summary>
    /// Die kopiert Daten direkt von Datenbank auf die andere, ohne Daten in .Net zu verarbeiten
    /// </summary>
    public class InterDbCopy
    {
        private Log log = Log.getInstance();
        /// <summary>
        /// Successful inserts between two progress reports; with the default 500, reports fire
        /// after rows 500, 1000, 1500 and so on, and only when a delegate is set.
        /// </summary>
        private int batchSize = 500;
        /// <summary>
        /// Rows inserted in the current or last CopyTable run; CopyTable resets it to 0 at its
        /// start.
        /// </summary>
        private int rowCounter = 0;
        /// <summary>
        /// Rows that failed in the current or last CopyTable run; CopyTable also resets it to 0 at
        /// its start.
        /// </summary>
        private int errorCounter = 0;
        /// <summary>
        /// Cleared before each source row, so after the loop it holds the message only if the final
        /// row failed, or the stack trace if the whole copy aborted.
        /// </summary>
        private string errorString = string.Empty;
        public string ErrorString
        {
            get { return errorString; }
            set { errorString = value; }
        }
        public int BatchSize
        {
            get { return batchSize; }
            set { batchSize = value; }
        }
        public int RowCounter
        {
            get { return rowCounter; }
            set { rowCounter = value; }
        }
        public int ErrorCounter
        {
            get { return errorCounter; }
            set { errorCounter = value; }
        }

        /// <summary>
        /// Receives the instance plus rows and errors counted since the previous report, not
        /// running totals.
        /// </summary>
        public delegate void ProgressReportDelegate(InterDbCopy interDbCopy, int rowCounter, int errorCounter);
        private ProgressReportDelegate progressReportDelegate;
        public void SetProgressReportDelegate(ProgressReportDelegate @delegate)
        {
            this.progressReportDelegate = @delegate;
        }


        /// <summary>
        /// Returns 0 both for an empty result and for any failure, because exceptions are only
        /// logged; the given connection is closed and disposed in every case, so the caller cannot
        /// reuse it.
        /// </summary>
        public int GetCountForSelectFromDB(IDbConnection sourceConnection, string sourceSQL)
        {
            int result = 0;

            try
            {
                sourceConnection.Open();

                using (IDbCommand countCmd = sourceConnection.CreateCommand())
                {
                    // Example: "SELECT a FROM t" becomes "SELECT COUNT(*) from (SELECT a FROM t)
                    // c"; the alias c is needed because SQL Server requires derived tables to be
                    // named.
                    countCmd.CommandText = string.Format("SELECT COUNT(*) from ({0}) c", sourceSQL);
                    // The unboxing cast needs the scalar to be an Int32; any other type throws
                    // InvalidCastException, which the catch turns into a result of 0.
                    result = (int)countCmd.ExecuteScalar();
                }
                    
            }
            catch (Exception exp)
            {
                log.error(this, exp.StackTrace.ToString());
            }
            finally
            {
                sourceConnection.Close();
                sourceConnection.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Both connections must be closed on entry, since Open is called on each. Per-row failures
        /// are counted rather than thrown, and other failures are logged and reported, so this
        /// method does not throw for them.
        /// </summary>
        public void CopyTable(IDbConnection sourceConnection, IDbConnection destinationConnection, string sourceSQL, string destinationTableName)
        {
            rowCounter = 0;
            int lastCount = 0;
            errorCounter = 0;
            int lastErrorCounter = 0;

            IDbCommand selectCmd = sourceConnection.CreateCommand();
            selectCmd.CommandText = sourceSQL;

            try
            {
                sourceConnection.Open();
                destinationConnection.Open();

                IDataReader selectedReader = selectCmd.ExecuteReader();

                // The schema table has one row per result column; its ColumnName and DataType
                // values drive the parameter setup below.
                DataTable metaDataTable = selectedReader.GetSchemaTable();

                IDbCommand insertCmd = destinationConnection.CreateCommand();


                // Collects "@Col1,@Col2,..." once; the same text serves as the values list and,
                // with @ removed, as the column list.
                StringBuilder selectColumnName = new StringBuilder();

                // Add all params
                foreach (DataRow row in metaDataTable.Rows)
                {
                    if (selectColumnName.Length > 0)
                    {
                        selectColumnName.Append(",");
                    }

                    // A column named Id yields the parameter @Id, and SourceColumn keeps the plain
                    // name for the per-row lookup in the reader.
                    string paramName = "@" + row["ColumnName"].ToString();
                    selectColumnName.Append(paramName);

                    IDbDataParameter param = insertCmd.CreateParameter();
                    param.ParameterName = paramName;
                    param.SourceColumn = row["ColumnName"].ToString();

                    

                    // Only DateTime columns get an explicit DbType; for every other column the
                    // provider infers the type from the value assigned per row.
                    if (row["DataType"] as Type == typeof(System.DateTime))
                    {
                        param.DbType = DbType.DateTime;
                    }

                
                    insertCmd.Parameters.Add(param);

                   

                }


                // Example: table Dest with columns Id and Name gives "insert into Dest ( Id,Name )
                // values ( @Id,@Name )".
                insertCmd.CommandText = string.Format("insert into {0} ( {1} ) values ( {2} )", destinationTableName, selectColumnName.ToString().Replace("@", string.Empty), selectColumnName);


                while (selectedReader.Read())
                {
                    errorString = string.Empty;

                    try
                    {

                        // The parameters are refilled in place for each row, so the command text
                        // and parameter collection are built only once.
                        foreach (IDbDataParameter param in insertCmd.Parameters)
                        {
                            // Values are copied as read, so DBNull from the source reaches the
                            // insert unchanged.
                            object result = selectedReader[param.SourceColumn]; 
                            param.Value = result;
                        }

                        insertCmd.ExecuteNonQuery();

                        rowCounter++;

                  

                        if (progressReportDelegate != null)
                        {
                            // With batchSize 500, row 500 triggers a report of (500, 0) and moves
                            // lastCount to 500.
                            if (this.rowCounter % this.batchSize == 0)
                            {
                                progressReportDelegate(this, rowCounter - lastCount, errorCounter - lastErrorCounter);
                                   lastCount = this.rowCounter;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                         // A failed row does not stop the loop; reading continues with the next
                         // source row.
                         log.error(this, exp.Message.ToString());
                         errorString = exp.Message.ToString();

                        errorCounter++;

                        if (progressReportDelegate != null)
                        {
                            // This report does not move lastCount, so the rows it mentions are
                            // counted again in the next batch report.
                            progressReportDelegate(this, rowCounter - lastCount, errorCounter - lastErrorCounter);
                        }

                        // Resetting the error mark right after reporting makes each error report
                        // carry exactly one error.
                        lastErrorCounter = errorCounter;
                    }


                }

               

                // Reports the remainder; for 1234 rows and batchSize 500 the final call passes
                // (234, 0).
                if (progressReportDelegate != null)
                {
                  progressReportDelegate(this, rowCounter - lastCount, errorCounter - lastErrorCounter);
                }
                        
                       
               
            }
            catch (Exception exp)
            {

                // Reached when opening, reading the schema or reading rows fails; rows inserted
                // before that point stay in the destination.
                log.error(this, exp.StackTrace.ToString());
                errorString = exp.StackTrace.ToString();

                if (progressReportDelegate != null)
                {
                    progressReportDelegate(this, rowCounter - lastCount, errorCounter - lastErrorCounter);
                }
           
            }
            finally
            {
                // Runs on success and failure alike; unlike GetCountForSelectFromDB, the
                // connections are only closed here, not disposed.
                destinationConnection.Close();
                sourceConnection.Close();

            }

        }
    }
}
