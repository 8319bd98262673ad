/*
 * Lists, for a pharmacy name, the billing months in JJJJMM form held on the server, with a flag
 * for months whose data must be fetched online. Both static methods look up the pharmacy's IK
 * through Apotheke.getIKForApothekenName. They fill a DataSet through a SqlDataAdapter on an open
 * STAMM connection and map each row to a datenBestaende instance, newest month first.
 * thisGetDatenbestaende falls back to the months stored in Apotheken when its join finds nothing.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects {

    /*
     *  diese Tabelle dient zum Vermerken welcher Monat sich auf dem
     *  Server befindet bzw. online abgerufen werden muss.
    */

    /// <summary>
    /// Zum Speichern der aktuellen Abrechnungsmonate auf dem Server
    /// innerhalb einer Sitzung des XAD Clienten.
    /// </summary>
    public class datenBestaende {
        /// <summary>
        /// Billing month as JJJJMM, pharmacy name and IK, and whether the month must be fetched
        /// online. The public setters allow changes after construction.
        /// </summary>
        public int jahrmonat { get; set; }
        public bool onlineAbruf { get; set; }
        public string apoName { get; set; }
        public int apoIK { get; set; }
        private List<datenBestaende> datenCollection=new List<datenBestaende>();
        public datenBestaende(int jahrmonat, string apoName, int apoIK, bool onlineAbruf) {
            this.jahrmonat = jahrmonat;
            this.onlineAbruf = onlineAbruf;
            this.apoName = apoName;
            this.apoIK = apoIK;
            
        }

        /// <summary>
        /// Leaves the numbers at 0, the name null and the flag false.
        /// </summary>
        public datenBestaende() { }

        /// <summary>
        /// thisGetPdf Datenliste der am Server zur Verfügung stehenden Datenbestände
        /// Felder AbrMonat = JJJJMM, Online Abruf = IsOnlineData
        /// </summary>
        /// <param name="apoName">Der Apothekenname</param> 
        /// <returns>Datenbestände in einer Liste von datenBestaende</returns>
        public static  List<datenBestaende> thisGetPdf( string apoName) {
            List<datenBestaende> datenBestand = new List<datenBestaende>();
            DataSet dsDatenbestand = new DataSet();

            int apoIK= Apotheke.getIKForApothekenName( apoName);

            SqlConnection dbConn = null;
            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();
                // Joins PDFAbr with Apotheken on IK and the given name, so months from every
                // Apotheken row with that name appear, each combination once, newest first.
                cmd.CommandText = @"SELECT distinct p.ApoIK, JJJJMM, IsOnlineData, ApoName
                                    FROM PDFAbr p inner join Apotheken a  
                                        on(p.ApoIK=a.ApoIK AND a.ApoName = @aponame)  
                                    ORDER BY JJJJMM desc";

                cmd.Parameters.Add("@aponame", SqlDbType.VarChar, 40);
                cmd.Parameters["@aponame"].Value = apoName;
                

                // The connection is already open, so Fill uses it and leaves it open; finally
                // closes it.
                SqlDataAdapter daPDFAbr = new SqlDataAdapter(cmd); 
                daPDFAbr.Fill(dsDatenbestand, "PDFAbr");
                DataTable dataPDFAbr = dsDatenbestand.Tables[0];

                datenBestand.Clear();
                foreach (DataRow dataRow in dsDatenbestand.Tables["PDFAbr"].Rows) 
                {
                    // The direct casts need ApoIK and JJJJMM as int and IsOnlineData as bit; a
                    // NULL in any of them throws InvalidCastException.
                    datenBestand.Add( new datenBestaende((int) dataRow["JJJJMM"], dataRow["ApoName"].ToString(), (int)dataRow["ApoIK"], (bool)dataRow["IsOnlineData"]));
                }

            } catch (DbException) {
                throw;
            } finally {
                dsDatenbestand.Dispose();

                if (dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose(); dbConn = null;
                }
            }

            return datenBestand;

        }



        /// <summary>
        /// thisGet Datenliste der am Server zur Verfügung stehenden Datenbestände 
        /// Felder AbrMonat = JJJJMM, Online Abruf = IsOnlineData
        /// </summary>
        /// <param name="apoName">Der Apothekenname</param> 
        /// <returns>Datenbestände in einer Liste von datenBestaende</returns>
        public static List<datenBestaende> thisGetDatenbestaende(string apoName) {
            List<datenBestaende> datenBestand = new List<datenBestaende>();
            DataSet dsDatenbestand = new DataSet();

            int apoIK = Apotheke.getIKForApothekenName(apoName);

            SqlConnection dbConn = null;
            SqlConnection dbConn2 = null;
            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();
                // Unlike thisGetPdf, the join also requires JJJJMM to equal the pharmacy's
                // AbrechnungsMonat, so only months recorded in Apotheken appear.
                cmd.CommandText = @"SELECT distinct a.ApoIK, JJJJMM, IsOnlineData, ApoName
                                    FROM Apotheken a inner join PDFAbr p  
                                        on ( p.ApoIK = a.ApoIK AND JJJJMM=AbrechnungsMonat AND a.ApoName = @apoName )
                                    ORDER BY JJJJMM desc";

                cmd.Parameters.Add("@aponame", SqlDbType.VarChar, 40);
                cmd.Parameters["@aponame"].Value = apoName;

                SqlDataAdapter daPDFAbr = new SqlDataAdapter(cmd);
                daPDFAbr.Fill(dsDatenbestand, "PDFAbr");
                // When the join finds nothing, the months come from Apotheken by IK instead. They
                // are filled into the still-empty PDFAbr table and returned at once.
                if (dsDatenbestand.Tables[0].Rows.Count < 1) {
                    SqlCommand cmdAlt = dbConn.CreateCommand();
                    // Renaming AbrechnungsMonat to JJJJMM lets the loop read the same column name
                    // as the main path.
                    cmdAlt.CommandText = "SELECT distinct ApoIK, AbrechnungsMonat as JJJJMM FROM Apotheken WHERE ApoIK = @apoIK order by AbrechnungsMonat desc";
                    cmdAlt.Parameters.Add("@apoIK", SqlDbType.Int);
                    cmdAlt.Parameters["@apoIK"].Value = apoIK;
                    SqlDataAdapter daPDFAbrAlt = new SqlDataAdapter(cmdAlt);
                    daPDFAbrAlt.Fill(dsDatenbestand, "PDFAbr");
                    DataTable dataPDFAbr = dsDatenbestand.Tables[0]; 

                    datenBestand.Clear();
                    foreach (DataRow dataRow in dsDatenbestand.Tables["PDFAbr"].Rows) {
                        // Fallback entries have an empty name and are never marked online.
                        datenBestand.Add(new datenBestaende((int)dataRow["JJJJMM"], "", (int)dataRow["ApoIK"], false));
                    }

                    return datenBestand;
                }


                DataTable dataPDFAbr2 = dsDatenbestand.Tables[0];

                datenBestand.Clear();
                foreach (DataRow dataRow in dsDatenbestand.Tables["PDFAbr"].Rows) {
                    datenBestand.Add(new datenBestaende((int)dataRow["JJJJMM"], dataRow["ApoName"].ToString(), (int)dataRow["ApoIK"], (bool)dataRow["IsOnlineData"]));
                }

            } catch (DbException) {
                // Only DbException is caught and rethrown, and other exceptions propagate as well.
                // In both cases finally disposes the DataSet and closes the connection.
                throw;
            } finally {
                dsDatenbestand.Dispose();

                if (dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose(); dbConn = null;
                }
                if (dbConn2 != null) {
                    dbConn2.Close();
                    dbConn2.Dispose(); dbConn2 = null;
                }
            }

            return datenBestand;

        }
    }
}
