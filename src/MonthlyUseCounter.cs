/*
 * Counts uses per function number in memory and writes them to the MonthlyUsed table, one row per
 * JJJJMM and FuncNr with an IsSend flag. add raises the count in dic, and Save pushes only the
 * growth since the last Save, with saved acting as the high-water mark. Each write first checks
 * IsExisting, then either adds to the existing row with Update or creates it with Insert. The
 * month key comes from Tools.getDateNowYYYYMM, once, when the class is initialised. Read helpers
 * return one month's stored counts and the earlier months whose rows still have IsSend = 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable

    public static class MonthlyUseCounter
    {
        /// <summary>
        /// Running total of uses per function number since the class was loaded. Save does not
        /// reset it, so it keeps growing for the life of the process.
        /// </summary>
        private static Dictionary<int, int> dic = new Dictionary<int, int>();
        /// <summary>
        /// Maps function number to the count already written by Save.
        /// </summary>
        private static Dictionary<int, int> saved = new Dictionary<int, int>();
        /// <summary>
        /// Evaluated once at type initialisation and never reassigned, so every Save in one process
        /// uses the same month key.
        /// </summary>
        private static int currentJJJJMM = System.Convert.ToInt32(Tools.getDateNowYYYYMM());
        
        /// <summary>
        /// Increments the count for funcNr, starting at 1 for a number not seen yet. The
        /// read-remove-add sequence gives the same result as dic[funcNr]++. Example: three calls
        /// with 5 leave dic[5] = 3.
        /// </summary>
        public static void add(int funcNr)
        {
            if (dic.ContainsKey(funcNr))
            {
                int currCount;
                dic.TryGetValue(funcNr, out currCount);
                dic.Remove(funcNr);

                currCount++;

                dic.Add(funcNr, currCount);
            }
            else
            {
                dic.Add(funcNr, 1);
            }
        }

        /// <summary>
        /// Produces one line per function, e.g. "FuncNr: 5  Cnt: 3", in dictionary enumeration
        /// order. The values are the in-memory totals, not the stored ones, and an empty counter
        /// yields an empty string.
        /// </summary>
        public static String getInfo()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<int, int> pair in dic)
            {
                sb.AppendLine("FuncNr: " + pair.Key.ToString() + "  Cnt: " + pair.Value.ToString());
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes every in-memory count to the database; only the uses counted since the previous
        /// Save are added through Update.
        /// </summary>
        public static void Save()
        {
                foreach (KeyValuePair<int, int> pair in dic)
                {
                    int savedCount;
                    // A function missing from saved gives savedCount 0, so its first Save writes
                    // the whole count. Example: dic[5] = 7 with saved[5] = 4 writes 3 uses and
                    // raises saved[5] to 7; a second Save with no new add then writes nothing.
                    saved.TryGetValue(pair.Key, out savedCount);
                    if (pair.Value > savedCount)
                    {
                        Save(currentJJJJMM, pair.Key, pair.Value - savedCount);
                    }
                    // The mark is raised even when the write above failed, because Insert and
                    // Update log errors and return normally. Those uses are therefore not written
                    // again by later Saves.
                    saved[pair.Key] = pair.Value;
                }
        }

        /// <summary>
        /// Looks the row up first so that the stored total grows by useCount: an existing row gets
        /// UseCount + useCount, and a new row starts at useCount.
        /// </summary>
        private static void Save(int jjjjmm, int funcNr, int useCount)
        {
            if (IsExisting(currentJJJJMM, funcNr))
            {
                Update(currentJJJJMM, funcNr, useCount);
            }
            else
            {
                Insert(currentJJJJMM, funcNr, useCount);
            }
        }

        private static void Insert(int jjjjmm, int funcNr, int useCount)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // No column list is given, so the four values must follow the table's column
                // order. The literal 0 is the starting value of the fourth column.
                comm.CommandText = "INSERT INTO MonthlyUsed VALUES (@jjjjmm, @funcNr, @useCount, 0)";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@useCount", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;
                comm.Parameters["@funcNr"].Value = funcNr;
                comm.Parameters["@useCount"].Value = useCount;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                // Failures are logged and swallowed, so Save and its callers cannot tell a failed
                // write from a successful one.
                Log.getInstance().error("MonthlyUseCounter", "Exception beim Insert.", e);
                return;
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

        private static void Update(int jjjjmm, int funcNr, int useCount)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // Adds to the stored count instead of replacing it, which is why Save passes only
                // the difference since the last Save. Passing the full total would count earlier
                // uses twice.
                comm.CommandText = "UPDATE MonthlyUsed SET UseCount = (UseCount + @useCount) WHERE JJJJMM = @jjjjmm AND FuncNr = @funcNr";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@useCount", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;
                comm.Parameters["@funcNr"].Value = funcNr;
                comm.Parameters["@useCount"].Value = useCount;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception beim Update.", e);
                return;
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
        /// Sets IsSend for every function row of the month at once. Rows with the flag set to true
        /// no longer match the IsSend = 0 filter in getNotSendBefore.
        /// </summary>
        private static void UpdateIsSend(int jjjjmm, bool isSend)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "UPDATE MonthlyUsed SET IsSend = @isSend WHERE JJJJMM = @jjjjmm";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@isSend", System.Data.SqlDbType.Bit);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;
                comm.Parameters["@isSend"].Value = isSend;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception beim Update IsSend.", e);
                return;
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
        /// True when at least one row exists for the month and function.
        /// </summary>
        private static bool IsExisting(int jjjjmm, int funcNr)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // The COUNT(*) result is turned into a bool. A lookup error is logged and reported
                // as false, which sends Save down the Insert path.
                comm.CommandText = "SELECT COUNT(*) AS Anzahl FROM MonthlyUsed WHERE JJJJMM = @jjjjmm AND FuncNr = @funcNr";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;
                comm.Parameters["@funcNr"].Value = funcNr;

                comm.Prepare();
                int cnt = Convert.ToInt32(comm.ExecuteScalar());

                return (cnt >= 1);
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception bei isExisting - JJJJMM: "+jjjjmm.ToString()+"  FuncNr: "+funcNr.ToString(), e);
                return false;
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
        /// Returns true only when the month has exactly one row in total, across all function
        /// numbers. Example: a month with rows for functions 5 and 8 counts 2 and yields false, and
        /// an empty month also yields false.
        /// </summary>
        private static bool IsExisting(int jjjjmm)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "SELECT COUNT(*) AS Anzahl FROM MonthlyUsed WHERE JJJJMM = @jjjjmm";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;

                comm.Prepare();
                int cnt = Convert.ToInt32(comm.ExecuteScalar());

                return (cnt == 1);
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception bei isExisting - JJJJMM: " + jjjjmm.ToString(), e);
                return false;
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
        /// Removes every function row of the given month, then logs and rethrows any failure so the
        /// caller sees it. dic and saved are left untouched, so a later Save for the same month
        /// writes only uses added after that point.
        /// </summary>
        public static void Delete(int jjjjmm)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM MonthlyUsed WHERE JJJJMM = @jjjjmm";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception bei Methode: Delete():\n\n" + e.ToString());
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

        public static Dictionary<String, Anzahl> getDictionaryOfFuncNrAnzahl(int jjjjmm)
        {
            // This local dictionary hides the static dic inside the method; the result comes only
            // from the database, not from in-memory counts.
            Dictionary<String, Anzahl> dic = new Dictionary<String, Anzahl>();

            SqlConnection conn = null;
            SqlDataReader dr = null;
            SqlCommand comm = null;
            
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // FuncNr is converted to varchar in SQL so it can be read with GetString and used
                // as a string key; function 5 becomes key "5".
                comm.CommandText = "SELECT Convert(varchar, FuncNr) AS FuncNr, UseCount FROM MonthlyUsed WHERE JJJJMM = @jjjjmm";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = jjjjmm;

                comm.Prepare();
                dr = comm.ExecuteReader();

                int ordFuncNr = dr.GetOrdinal("FuncNr");
                int ordUseCount = dr.GetOrdinal("UseCount");

                while (dr.Read())
                {
                    // Dictionary.Add throws on a repeated FuncNr, and the catch then logs and
                    // returns the entries gathered so far. Read errors likewise yield a partial or
                    // empty dictionary instead of an exception.
                    dic.Add(dr.GetString(ordFuncNr), new Anzahl(dr.GetInt32(ordUseCount)));
                }

                return dic;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception bei Methode getDictionaryOfFuncNrAnzahl() - JJJJMM: " + jjjjmm.ToString(), e);
                return dic;
            }
            finally
            {
                if (dr != null)
                    dr.Close();

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /**
         * Liefert eine Liste von JJJJMM, die vor der akt. JJJJMM lagen und deren IsSend-Wert als false vorliegt.
         *  
         * Somit fallen alle bereits gesendeten Monats-Felder raus.
         * 
         * @param int currentJJJJMM, current year/month ... == akt. Monat
         */
        public static List<JJJJMM> getNotSendBefore (int currentJJJJMM)
        {
            List<JJJJMM> lst = new List<JJJJMM>();
            SqlConnection conn = null;
            SqlDataReader dr = null;
            SqlCommand comm = null;
            
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // Selects months strictly before the given one that still have a row with IsSend =
                // 0, each listed once and oldest first. The parameter hides the static
                // currentJJJJMM, so callers pass the month themselves.
                comm.CommandText = "SELECT DISTINCT JJJJMM AS JJJJMM FROM MonthlyUsed WHERE JJJJMM < @jjjjmm AND IsSend = 0 ORDER BY JJJJMM ASC";
                comm.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                comm.Parameters["@jjjjmm"].Value = currentJJJJMM;

                comm.Prepare();
                dr = comm.ExecuteReader();

                int ordJJJJMM = dr.GetOrdinal("JJJJMM");

                while (dr.Read())
                {
                    // Each month value is wrapped in a JJJJMM object. On error, the list holds the
                    // months read up to that point.
                    lst.Add(new JJJJMM(dr.GetInt32(ordJJJJMM)));
                }

                return lst;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MonthlyUseCounter", "Exception bei Methode getNotSendBefore() - JJJJMM: " + currentJJJJMM.ToString(), e);
                return lst;
            }
            finally
            {
                if (dr != null)
                    dr.Close();

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


    }
}
