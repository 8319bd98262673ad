using System;
using System.Data;
using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
  /// <summary>
  /// <code>KonfigurationsParameter</code> umfasst alle Informationen eines 
  /// Konfigurationsparameters.
  /// </summary>
  public class KonfigurationsParameter
  {
    int    benutzerNr;
    string feldName;
    string feldWert;
    /// <summary>
    /// Holds one of the TYP_* constants; the value itself is always stored as text.
    /// </summary>
    string feldTyp;

    /// <summary>
    /// Konstante fuer den Typ - Dezimaltyp (Anzeige in der Konfiguration als Geldbetrag)
    /// </summary>
    public const string TYP_DECIMAL = "decimal";
    /// <summary>
    /// Konstante fuer den Typ - Booleantyp (trueFalse)
    /// </summary>
    public const string TYP_BOOL    = "bool";
    /// <summary>
    /// Konstante fuer den Typ - Integer
    /// </summary>
    public const string TYP_INT32   = "int";
    /// <summary>
    /// Konstante fuer den Typ - Long Integer
    /// </summary>
    public const string TYP_LONG    = "long";
    /// <summary>
    /// Konstante fuer den Typ - String
    /// </summary>
    public const string TYP_STRING  = "string";

    /// <summary>
    /// initialisiert den Konfigurationsparameter
    /// </summary>
    /// <param name="benutzerNr">BenutzerNr</param>
    /// <param name="feldName">Feldname</param>
    /// <param name="feldWert">Feldwert</param>
    /// <param name="feldTyp">Feldtyp</param>
    public KonfigurationsParameter(int benutzerNr, string feldName, string feldWert, string feldTyp)
    {
      this.benutzerNr = benutzerNr;
      this.feldName   = feldName;
      this.feldWert   = feldWert;
      this.feldTyp    = feldTyp;
    }


    /// <summary>
    /// liefert die Benutzernummer des Konfigurationsparameters.
    /// </summary>
    /// <value> Benutzernummer </value>
    public int BenutzerNr
    {
      get 
      { 
        return benutzerNr; 
      } 
    }

    /// <summary>
    /// liefert den Feldnamen des Konfigurationsparameters
    /// </summary>
    /// <value> Feldnamen </value>
    public string FeldName
    {
      get 
      { 
        return feldName; 
      }
    }

    /// <summary>
    /// liefert den Feldwert des Konfigurationsparameters.
    /// </summary>
    /// <value> Feldwert </value>
    public string FeldWert
    {
      get
      { 
        return feldWert; 
      }
    }

    /// <summary>
    /// liefert den Feldtyp des Konfigurationsparameters.
    /// </summary>
    /// <value> Feldtyp </value>
    public string FeldTyp
    {
      get 
      { 
        return feldTyp; 
      }
    }


    /// <summary>
    /// gibt die Konfigurationsparameterinformationen auf dem Bildschirm aus.
    /// </summary>
    public void print()
    {
      // The type is printed as text for diagnostics only; the value is not checked against it.
      Console.WriteLine("KonfigurationsParameter: " + feldName
        + " = '" + feldWert + "' vom Type: " + feldTyp);
    }

    /// <summary>
    /// loescht einen Konfigurationsparameter
    /// </summary>
    public void deleteKonfigurationsParameter()
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // A parameter row is identified by user number and field name together.
        cmd.CommandText = "DELETE FROM Konfiguration WHERE BenutzerNr = @benutzerNr AND FeldName = @feldName"; 
        
        cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
        cmd.Parameters.Add("@feldName",   SqlDbType.VarChar, 50);
        
        cmd.Parameters["@benutzerNr"].Value = benutzerNr;
        cmd.Parameters["@feldName"  ].Value = feldName;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        // Delete, insert and update only log their failures and never throw, so callers cannot
        // tell whether the change was saved.
        Log.getInstance().error("KonfigurationsParameter", 
                                "Exception beim Delete des Parameters: '" + feldName + "'", ex);
      }
      finally
      {
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
    }
        
    /// <summary>
    /// Einfuegen der Konfigurationsparameter in die Datenbank.
    /// </summary>
    public void insertKonfigurationsParameter()
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // Column order must match the Konfiguration table, because no column names are given. The
        // declared sizes cut longer values to 50, 255 and 10 characters.
        cmd.CommandText = "INSERT INTO Konfiguration VALUES (@benutzerNr, @feldName, @feldWert, @feldTyp)"; 
        
        cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
        cmd.Parameters.Add("@feldName",   SqlDbType.VarChar,  50);
        cmd.Parameters.Add("@feldWert",   SqlDbType.VarChar, 255);
        cmd.Parameters.Add("@feldTyp",    SqlDbType.VarChar,  10);

        cmd.Parameters["@benutzerNr"].Value = benutzerNr;
        cmd.Parameters["@feldName"  ].Value = feldName;
        cmd.Parameters["@feldWert"  ].Value = feldWert;
        cmd.Parameters["@feldTyp"   ].Value = feldTyp;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        Log.getInstance().error("KonfigurationsParameter", 
                                "Exception beim Insert des Parameters: '" + feldName + "'", ex);
      }
      finally
      {
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
    }
    
    /// <summary>
    /// aendert die Konfigurationsparameter in der Datenbank.
    /// </summary>
    public void updateKonfigurationsParameter()
    {
      SqlConnection con = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        // Unlike the other commands, this one has a timeout of 240 seconds instead of the default.
        cmd.CommandTimeout = 240; // 4 Minuten fuer das Update!
        
        cmd.CommandText = "UPDATE Konfiguration " 
                        + "   SET           FeldWert = @feldWert"
                        + "        , FeldTyp  = @feldTyp" 
                        + " WHERE            BenutzerNr = @benutzerNr" 
                        + "        AND FeldName   = @feldName";
        
        cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
        cmd.Parameters.Add("@feldName",   SqlDbType.VarChar,  50);
        cmd.Parameters.Add("@feldWert",   SqlDbType.VarChar, 255);
        cmd.Parameters.Add("@feldTyp",    SqlDbType.VarChar,  10);
        
        cmd.Parameters["@benutzerNr"].Value = benutzerNr;
        cmd.Parameters["@feldName"  ].Value = feldName;
        cmd.Parameters["@feldWert"  ].Value = feldWert;
        cmd.Parameters["@feldTyp"   ].Value = feldTyp;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        Log.getInstance().error("KonfigurationsParameter", 
                                "Exception beim Update des Parameters: '" + feldName + "'", ex);
      }
      finally
      {
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
    }
    
    /// <summary>
    /// prueft, ob der Konfigurationsparameter bereits vorhanden ist.
    /// </summary>
    /// <returns>true, wenn der Datensatz(Konfigurationsparameter) existiert, sonst false</returns>
    public bool isKonfigurationsParameterExisting()
    {
      SqlConnection con = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        cmd.CommandTimeout = 240; // 4 Minuten

        cmd.CommandText = "SELECT COUNT(*) AS Anzahl" 
                        + "  FROM Konfiguration" 
                        + " WHERE BenutzerNr = @benutzerNr"
                        + "   AND FeldName  = @feldName";
        
        cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
        cmd.Parameters.Add("@feldName",   SqlDbType.VarChar,  50);

        cmd.Parameters["@benutzerNr"].Value = benutzerNr;
        cmd.Parameters["@feldName"  ].Value = feldName;
        
        cmd.Prepare();
        int anzahl = Convert.ToInt32(cmd.ExecuteScalar());
        // Only exactly one row counts as existing. With duplicate rows this returns false, and
        // save then inserts yet another row.
        return anzahl == 1;
      }
      catch (Exception ex)
      {
        Log.getInstance().error("KonfigurationsParameter",
                 "Exception bei isKonfigurationsParameterExisting(): '" + feldName + "'", ex);
      }
      finally
      {
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
     // Reached only after an exception has been logged, so a database error is reported as "not
     // existing".
     return false;
    }
    
    /// <summary>
    /// speichert den Konfigurationsparameter.
    /// </summary>
    public void save()
    {
      if (isKonfigurationsParameterExisting())
      {
        updateKonfigurationsParameter();
      }
      else
      {
        insertKonfigurationsParameter();
      }
    }
  }
}
