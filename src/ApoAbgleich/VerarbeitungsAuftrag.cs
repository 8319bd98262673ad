/*
 * Carries one processing order's counters and status between XML and the database, and writes them
 * back to the apoabgleich..Auftraege table. An instance is filled by XmlSerializer or by the long
 * constructor. Then update or updateWithoutUnkownM16 copies its fields into the row whose
 * AuftragsId matches auftragsId. Both writers open their own connection from DBWork on each call,
 * translate the status field into a local status, log and rethrow any failure, and close the
 * connection in a finally block. typeOfService only decides the results of isFiveRxSendImage and
 * isPKV; neither writer stores it.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    [XmlRoot("VerarbeitungsAuftrag")]
    public class VerarbeitungsAuftrag
    {
        /// <summary>
        /// Public fields are named by XmlElement so XmlSerializer maps them one-to-one. The get/set
        /// methods below read and write the same fields.
        /// </summary>
        [XmlElement("auftragsId")]         public  int     auftragsId;
        [XmlElement("apoIK")]              public  int     apoIK;
        [XmlElement("workstationName")]    public  string  workstationName;
        [XmlElement("userName")]           public  string  userName;
        /// <summary>
        /// anzahlRezepte, apoIK, workstationName and userName are carried for XML and the
        /// accessors, but neither update method writes them.
        /// </summary>
        [XmlElement("anzahlRezepte")]      public  int     anzahlRezepte;
        /// <summary>
        /// Holds the status as received from the RZ. The update methods store it in StatusRZ and
        /// derive StatusLocal from it.
        /// </summary>
        [XmlElement("status")]             public  short   status;
        [XmlElement("bemerkung")]          public  string  bemerkung;
        /// <summary>
        /// The update methods write these counters to the Anzahl... columns. cntUnkownM16Id is
        /// written only by update.
        /// </summary>
        [XmlElement("cntErkannt")]         public  int     cntErkannt;
        [XmlElement("cntApoErfasst")]      public  int     cntApoErfasst;
        [XmlElement("cntApoKorrigiert")]   public  int     cntApoKorrigiert;
        [XmlElement("cntUnkownM16Id")]     public  int     cntUnkownM16Id;
        [XmlElement("cntRot")]             public  int     cntRot;
        [XmlElement("cntGelb")]            public  int     cntGelb;
        [XmlElement("cntGruen")]           public  int     cntGruen;
        [XmlElement("cntNichtAbrechenbar")] public int cntNichtAbrechenbar;
        /// <summary>
        /// This byte holds one of the TypeOfService codes. The constructor sets it to APOABGLEICH.
        /// For XmlSerializer instances it comes from the XML or stays 0, which is also APOABGLEICH.
        /// </summary>
        [XmlElement("typeOfService")]      public  byte    typeOfService;


        /// <summary>
        /// Parameterless constructor for XmlSerializer. Fields keep their defaults, so the strings
        /// are null until set.
        /// </summary>
        public VerarbeitungsAuftrag()
        {
        }

        /// <summary>
        /// Takes every counter and text field but no typeOfService argument. The service is fixed
        /// to APOABGLEICH, so a caller that needs another service has to set the field afterwards.
        /// </summary>
        public VerarbeitungsAuftrag(int auftragsId, int apoIK, string workstationName, string userName,
                                    int anzahlRezepte, string bemerkung, short status,
                                    int cntErkannt, int cntApoErfasst, int cntApoKorrigiert, int cntUnkownM16Id,
                                    int cntRot, int cntGelb, int cntGruen, int cntNichtAbrechenbar)
        {
            this.auftragsId         = auftragsId;
            this.apoIK              = apoIK;
            this.workstationName    = workstationName;
            this.userName           = userName;
            this.anzahlRezepte      = anzahlRezepte;
            this.bemerkung          = bemerkung;
            this.status             = status;
            this.cntErkannt         = cntErkannt;
            this.cntApoErfasst      = cntApoErfasst;
            this.cntApoKorrigiert   = cntApoKorrigiert;
            this.cntUnkownM16Id     = cntUnkownM16Id;
            this.cntRot             = cntRot;
            this.cntGelb            = cntGelb;
            this.cntGruen           = cntGruen;
            this.cntNichtAbrechenbar = cntNichtAbrechenbar;
            // The int constant fits a byte, so this assignment compiles without a cast. Changing
            // APOABGLEICH to a value above 255 would break compilation here.
            this.typeOfService      = TypeOfService.APOABGLEICH;

        }

        /// <summary>
        /// Returns true only for the FIVERX_SEND_IMAGE code. Any other stored code, including
        /// unknown ones, yields false.
        /// </summary>
        public bool isFiveRxSendImage()
        {
            return typeOfService == TypeOfService.FIVERX_SEND_IMAGE;
        }
                
        /// <summary>
        /// Returns true only when typeOfService is APOABGLEICH_PRIVAT.
        /// </summary>
        public bool isPKV() {
            return typeOfService == TypeOfService.APOABGLEICH_PRIVAT;
        }


        public int    getAuftragsId()     { return auftragsId;    }
        /// <summary>
        /// Changes auftragsId, which selects the row the update methods write to.
        /// </summary>
        public void   setAuftrags_Id(int auftragsId) { this.auftragsId = auftragsId; }
        
        public int    getApoIK(             )            { return apoIK;           }
        public void   setApoIK(       int    apoIK)       { this.apoIK           = apoIK;           }
        public String getWorkstationName(   )            { return workstationName; }
        public void   setWorkstationName(String workstationName) { this.workstationName    = workstationName;    }
        public String getUserName(          )            { return userName;        }
        public void   setUserName(    String userName)   { this.userName           = userName;        }
        public int    getAnzahlRezepte(     )            { return anzahlRezepte;   }
        public void   setAnzahlRezepte(int anzahlRezepte){ this.anzahlRezepte      = anzahlRezepte;   }
        public short  getStatus(            )            { return status;          }
        public void   setStatus(short status)            { this.status             = status;          }
        public String getBemerkung(         )            { return bemerkung;       }
        public void   setBemerkung(String bemerkung)     { this.bemerkung          = bemerkung;       }
        
        public int getCntErkannt(      )                       { return cntErkannt;        }
        public void setCntErkannt(int cntErkannt)              { this.cntErkannt           = cntErkannt;         }
        public int getCntApoErfasst(   )                       { return cntApoErfasst;     }
        public void setCntApoErfasst(int cntApoErfasst)        { this.cntApoErfasst        = cntApoErfasst;      }
        public int getCntApoKorrigiert()                       { return cntApoKorrigiert;  }
        public void setCntApoKorrigiert(int cntApoKorrigiert)  { this.cntApoKorrigiert     = cntApoKorrigiert;   }
        public int getCntUnkownM16Id(  )                       { return cntUnkownM16Id;    }
        public void setCntUnkownM16Id(int cntUnkownM16Id)      { this.cntUnkownM16Id       = cntUnkownM16Id;     }
        
        /// <summary>
        /// The colour counters have getters only. They are set through the constructor, the public
        /// fields or XML.
        /// </summary>
        public int getCntRot(){ return cntRot; }
        public int getCntGelb(){ return cntGelb; }
        public int getCntGruen(){ return cntGruen; }
        public int getCntNichtAbrechenbar() { return cntNichtAbrechenbar;  }

        /**
         * In the column AuftragsTabelle einfach nur den Status merken, der vom RZ geliefert wurde
         */
        public void update(  )
        {
            // conn starts as null so the finally block can tell whether a connection was obtained
            // before a failure.
            SqlConnection                               conn    = null;
            System.Data.SqlClient.SqlCommand    sqlCmd  = null;
            try
            {
                // Each call obtains and opens its own connection from DBWork and closes it again
                // in the finally block.
                conn    = DBWork.getConnectionForCatalogAPOABGLEICH();
                sqlCmd  = conn.CreateCommand();
                conn.Open();
                // Overwrites both status columns, Bemerkung and all eight counter columns of the
                // rows whose AuftragsId matches. If no row has that id, ExecuteNonQuery changes
                // nothing and no error is raised.
                sqlCmd.CommandText = "" +
                    "UPDATE apoabgleich..Auftraege "+
                    "SET         StatusRZ            = @statusRZ,"+
                    "            StatusLocal         = @statusLocal,"+
                    "            Bemerkung           = @bemerkung,"+
                    "            AnzahlErkannt       = @AnzahlErkannt,"+
                    "            AnzahlApoErfasst    = @AnzahlApoErfasst,"+
                    "            AnzahlApoKorrigiert = @AnzahlApoKorrigiert,"+
                    "            AnzahlUnkownM16Id   = @AnzahlUnkownM16Id,"+
                    "            AnzahlRot           = @AnzahlRot,"+
                    "            AnzahlGelb          = @AnzahlGelb,"+
                    "            AnzahlGruen         = @AnzahlGruen,"+
                    "            AnzahlNichtAbrechenbar = @AnzahlNichtAbrechenbar"+
                    " WHERE AuftragsId = @auftragsId" ;

                // Parameters are declared with explicit SQL types before Prepare. The size of 500
                // on @bemerkung matters because SqlCommand.Prepare rejects variable-length
                // parameters that have no explicit size.
                sqlCmd.Parameters.Add("@auftragsId",            SqlDbType.Int);
                sqlCmd.Parameters.Add("@statusRZ",              SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@statusLocal",           SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@bemerkung",             SqlDbType.VarChar,500);
                sqlCmd.Parameters.Add("@AnzahlErkannt",         SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlApoErfasst",      SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlApoKorrigiert",   SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlUnkownM16Id",     SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlRot",             SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlGelb",            SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlGruen",           SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlNichtAbrechenbar", SqlDbType.Int);

                // Translates the RZ status into the StatusLocal value. Both abgerufen and
                // wartet-auf-Abruf become BEREIT_ZUR_PRUEFUNG, and the waiting and in-processing
                // states map to their same-named local states. Any other status falls back to the
                // waiting state, so an unknown code still yields a defined StatusLocal.
                short statusLocal = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN;
                switch (status) {
                    case RZStatus.AUFTRAG_DURCH_APOTHEKE_ABGERUFEN:     statusLocal = LocalStatus.BEREIT_ZUR_PRUEFUNG; break;
                    case RZStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN:     statusLocal = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                    case RZStatus.IN_VERARBEITUNG_BEI_DORDADEX_AVN:     statusLocal = LocalStatus.IN_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                    case RZStatus.WARTET_AUF_ABRUF_DURCH_APOTHEKE:     statusLocal = LocalStatus.BEREIT_ZUR_PRUEFUNG; break;
                    default:    statusLocal = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                }

                
                sqlCmd.Parameters["@auftragsId"].Value              = auftragsId;
                // StatusRZ stores the status field unchanged, while StatusLocal gets the
                // translated value.
                sqlCmd.Parameters["@statusRZ"].Value                = status;
                sqlCmd.Parameters["@statusLocal"].Value             = statusLocal;
                // A null Bemerkung is sent as an empty string rather than left null. A parameter
                // whose Value is a .NET null counts as not supplied when the command executes.
                sqlCmd.Parameters["@bemerkung"].Value               = (bemerkung == null ? "" : bemerkung);
                sqlCmd.Parameters["@AnzahlErkannt"].Value           = cntErkannt;
                sqlCmd.Parameters["@AnzahlApoErfasst"].Value        = cntApoErfasst;
                sqlCmd.Parameters["@AnzahlApoKorrigiert"].Value     = cntApoKorrigiert;
                sqlCmd.Parameters["@AnzahlUnkownM16Id"].Value       = cntUnkownM16Id;
                sqlCmd.Parameters["@AnzahlRot"].Value               = cntRot;
                sqlCmd.Parameters["@AnzahlGelb"].Value              = cntGelb;
                sqlCmd.Parameters["@AnzahlGruen"].Value             = cntGruen;
                sqlCmd.Parameters["@AnzahlNichtAbrechenbar"].Value  = cntNichtAbrechenbar;
                
                // Prepare runs after all parameter types and sizes are set. The statement then
                // executes once, and its affected-row count is ignored.
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Logs the full exception text together with this instance, then rethrows with
                // throw; so callers still see the original exception and its stack trace.
                Log.getInstance().error(this, "Exception bei Methode: UPDATE apoabgleich..Auftrag():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // Close and Dispose run whether the update succeeded or failed. conn is null here
                // only when obtaining the connection threw.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /**
         * In the column AuftragsTabelle einfach nur den Status merken, der vom RZ geliefert wurde
         */
        public void updateWithoutUnkownM16( )
        {
            // Performs the same write as update, except that AnzahlUnkownM16Id is neither set nor
            // parameterized. The value already stored in that column is kept, and cntUnkownM16Id
            // is ignored.
            SqlConnection                               conn    = null;
            System.Data.SqlClient.SqlCommand    sqlCmd  = null;
            try
            {
                conn    = DBWork.getConnectionForCatalogAPOABGLEICH();
                sqlCmd  = conn.CreateCommand();
                conn.Open();
                // Keep this SET list, the Parameters.Add calls and the value assignments in step.
                // Each @name used in the SQL needs a declared parameter with a value.
                sqlCmd.CommandText = "" +
                    "UPDATE apoabgleich..Auftraege "+
                    "SET         StatusRZ            = @statusRZ,"+
                    "            StatusLocal         = @statusLocal,"+
                    "            Bemerkung           = @bemerkung,"+
                    "            AnzahlErkannt       = @AnzahlErkannt,"+
                    "            AnzahlApoErfasst    = @AnzahlApoErfasst,"+
                    "            AnzahlApoKorrigiert = @AnzahlApoKorrigiert,"+
                    "            AnzahlRot           = @AnzahlRot,"+
                    "            AnzahlGelb          = @AnzahlGelb,"+
                    "            AnzahlGruen         = @AnzahlGruen,"+
                    "            AnzahlNichtAbrechenbar = @AnzahlNichtAbrechenbar"+
                    " WHERE AuftragsId = @auftragsId" ;

                sqlCmd.Parameters.Add("@auftragsId",            SqlDbType.Int);
                sqlCmd.Parameters.Add("@statusRZ",              SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@statusLocal",           SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@bemerkung",             SqlDbType.VarChar,500);
                sqlCmd.Parameters.Add("@AnzahlErkannt",         SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlApoErfasst",      SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlApoKorrigiert",   SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlRot",             SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlGelb",            SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlGruen",           SqlDbType.Int);
                sqlCmd.Parameters.Add("@AnzahlNichtAbrechenbar", SqlDbType.Int);

                // Uses the same status translation as update. A change to the mapping has to be
                // made in both methods to keep StatusLocal consistent between them.
                short statusLocal           = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN;
                switch (status) {
                    case RZStatus.AUFTRAG_DURCH_APOTHEKE_ABGERUFEN:     statusLocal = LocalStatus.BEREIT_ZUR_PRUEFUNG; break;
                    case RZStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN:     statusLocal = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                    case RZStatus.IN_VERARBEITUNG_BEI_DORDADEX_AVN:     statusLocal = LocalStatus.IN_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                    case RZStatus.WARTET_AUF_ABRUF_DURCH_APOTHEKE:     statusLocal = LocalStatus.BEREIT_ZUR_PRUEFUNG; break;
                    default:    statusLocal = LocalStatus.WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN; break;
                }

                
                sqlCmd.Parameters["@auftragsId"].Value              = auftragsId;
                sqlCmd.Parameters["@statusRZ"].Value                = status;
                sqlCmd.Parameters["@statusLocal"].Value             = statusLocal;
                sqlCmd.Parameters["@bemerkung"].Value               = (bemerkung == null ? "" : bemerkung);
                sqlCmd.Parameters["@AnzahlErkannt"].Value           = cntErkannt;
                sqlCmd.Parameters["@AnzahlApoErfasst"].Value        = cntApoErfasst;
                sqlCmd.Parameters["@AnzahlApoKorrigiert"].Value     = cntApoKorrigiert;
                sqlCmd.Parameters["@AnzahlRot"].Value               = cntRot;
                sqlCmd.Parameters["@AnzahlGelb"].Value              = cntGelb;
                sqlCmd.Parameters["@AnzahlGruen"].Value             = cntGruen;
                sqlCmd.Parameters["@AnzahlNichtAbrechenbar"].Value  = cntNichtAbrechenbar;
                
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The log text names this method so that failures of the two writers can be told
                // apart.
                Log.getInstance().error(this, "Exception bei Methode: updateWithoutUnkownM16 apoabgleich..Auftrag():\n\n" + e.ToString());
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
    }
}
