/*
 * Finds E-Rezept ids that have a row in ERezeptStatus but none in ERezeptData, either for one
 * month or across all months of an apoIK. Months are passed as jjjjmm but stored as JJMM, so the
 * methods convert by subtracting or adding 200000. Results come back in ERezeptIdsJJJJMM objects,
 * one per month.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ERezeptIdResource
    {
        /// <summary>
        /// Example: jjjjmm 202405 becomes jjmm 2405 for the query, while the returned object keeps
        /// 202405. The NOT IN subquery is limited to the same month and apoIK, so detail data
        /// stored under another month does not hide an id.
        /// </summary>
        public static ERezeptIdsJJJJMM GetERezeptIdsJJJJMMWithMissingDetailDataFor(int jjjjmm, int apoIK)
        {
            try
            {
                int jjmm = jjjjmm - 200000;

                List<ERezeptId> listOfERezeptIds = new List<ERezeptId>();
                ERezeptIdsJJJJMM eRezeptIdsJJJJMM = new ERezeptIdsJJJJMM(jjjjmm);

                string sqlString = "SELECT ERezeptId FROM ERezeptStatus WHERE JJMM = @jjmm AND ApoIK = @apoIK " +
                    " AND ERezeptId NOT IN (SELECT ERezeptId FROM ERezeptData WHERE JJMM = @jjmm AND ApoIK = @apoIK)";

                SqlConnection conn = DBWork.getConnectionForCatalogEREZEPT();
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = sqlString;
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Prepare();

                SqlDataReader reader = cmd.ExecuteReader();

                int iERezeptId = reader.GetOrdinal("ERezeptId");

                while (reader.Read())
                {
                    // GetString needs ERezeptId to be a non-null string column; a NULL throws and
                    // ends in the catch block.
                    ERezeptId entity = new ERezeptId(reader.GetString(iERezeptId));
                    listOfERezeptIds.Add(entity);
                }
                reader.Close();
                conn.Close();
                eRezeptIdsJJJJMM.ListOfERezeptIds = listOfERezeptIds;
                return eRezeptIdsJJJJMM;
            }
            catch (Exception ex)
            {
                String message = String.Format("Exception beim Ermitteln der E-Rezept-Ids für ApoIK: {0} JJJJMM: {1}", apoIK, jjjjmm);
                Log.getInstance().error("ERezeptIdResource", message, ex);
                throw ex;
            }
        }


        /// <summary>
        /// Groups the ids by month, in the order each month is first read; the result is empty when
        /// nothing is missing.
        /// </summary>
        public static List<ERezeptIdsJJJJMM> GetListOfERezeptIdsJJJJMM(int apoIK)
        {
            List<ERezeptIdsJJJJMM> listOfERezeptIdsJJJJMM = new List<ERezeptIdsJJJJMM>();
            try
            {
                // The CASE keeps JJMM 0 as 0 instead of turning it into 200000, while 2405 becomes
                // 202405. Here the subquery ignores the month, so an id with detail data under any
                // month is excluded.
                string sqlString = "SELECT ERezeptId, CASE WHEN JJMM = 0 THEN 0 ELSE (JJMM + 200000) END AS JJJJMM " +
                    "FROM ERezeptStatus WHERE ApoIK = @apoIK " +
                    " AND ERezeptId NOT IN (SELECT ERezeptId FROM ERezeptData WHERE ApoIK = @apoIK)";

                SqlConnection conn = DBWork.getConnectionForCatalogEREZEPT();
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = sqlString;
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();

                SqlDataReader reader = cmd.ExecuteReader();

                int iERezeptId = reader.GetOrdinal("ERezeptId");
                int iJJJJMM = reader.GetOrdinal("JJJJMM");

                while (reader.Read())
                {
                    int myJJJJMM = reader.GetInt32(iJJJJMM);
                    ERezeptId eRezeptId = new ERezeptId(reader.GetString(iERezeptId));

                    // A linear search over the groups built so far. A new group's ListOfERezeptIds
                    // is filled directly, so its constructor must leave that list non-null.
                    var found = listOfERezeptIdsJJJJMM.FirstOrDefault(entity => entity.Jjjjmm == myJJJJMM);
                    if (found == null)
                    {
                        found = new ERezeptIdsJJJJMM(myJJJJMM);
                        listOfERezeptIdsJJJJMM.Add(found);
                    }
                    found.ListOfERezeptIds.Add(eRezeptId);
                }
                reader.Close();
                conn.Close();
                return listOfERezeptIdsJJJJMM;
            }
            catch (Exception ex)
            {
                String message = String.Format("Exception beim Ermitteln der E-Rezept-Ids für ApoIK: {0}", apoIK);
                Log.getInstance().error("ERezeptIdResource", message, ex);
                throw ex;
            }
        }
    }
}
