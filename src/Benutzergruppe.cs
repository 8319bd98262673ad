using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
  /// <summary>
  /// <code>Benutzergruppe</code> verkapselt alle Benutzergruppen-relevanten Informationen einer Benutzergruppe.
  /// </summary>
  public class Benutzergruppe
  {
    /// <summary>
    /// Group number reserved for the administrator group; DeleteBenutzerGruppe refuses to delete
    /// it, Update refuses to deactivate it, and IsAdministrator tests against it.
    /// </summary>
    public const int ADMINGRUPPENNR = 1;
    public const string ADMINGRUPPENNAME = "Administratorgruppe";

    int    benutzerGrpNr;
    string benutzerGrpName;
    string beschreibung;
    /// <summary>
    /// Marks a pseudo user: a group that also acts as a user. Groups created through
    /// createNewUserApothekengruppeInDerDatenbank or Copy always get false here.
    /// </summary>
    bool   isBenutzer;
    bool   isAktiv;

    private const string NL = "\n";
    
    /// <summary>
    /// erzeugt eine <code>Benutzergruppe</code>-Instanz mit den angegebenen Daten.
    /// </summary>
    /// <param name="benutzerGrpNr">Benutzergruppennr</param>
    /// <param name="benutzerGrpName">Benutzergruppenname</param>
    /// <param name="beschreibung">Beschreibung der Benutzergruppe</param>
    /// <param name="isBenutzer">gibt an, ob die Benutzergruppe gleichzeitig als Benutzer dient (d.h. als Pseudobenutzer)</param>
    /// <param name="isAktiv">gibt an, ob die Benutzergruppe aktiv ist</param>
    public Benutzergruppe(int benutzerGrpNr, string benutzerGrpName, string beschreibung, bool isBenutzer, bool isAktiv)
    {
      this.benutzerGrpNr   = benutzerGrpNr;
      this.benutzerGrpName = benutzerGrpName;
      this.beschreibung    = beschreibung;
      this.isBenutzer      = isBenutzer;
      this.isAktiv         = isAktiv;
    }
    
    /// <summary>
    /// Erzeugung einer neuen Apotheken-Benutzergruppe
    /// </summary>
    /// <param name="benutzerGrpName">Name der Apotheken-Benutzergruppe</param>
    /// <param name="beschreibung">Beschreibung der Apotheken-Benutzergruppe</param>
    /// <param name="isAktiv">Apotheken-Benutzergruppe aktiv oder nicht</param>
    /// <returns>Apotheken-Benutzergruppe</returns>
    public static Benutzergruppe createNewUserApothekengruppeInDerDatenbank(string benutzerGrpName, string beschreibung, bool isAktiv)
    {
      // The number comes from the user range, so a new group always gets 100001 or higher. It is
      // fetched in a separate round trip before the insert, so two callers running at the same
      // moment can be given the same number.
      Benutzergruppe neueBenutzerGruppe = new Benutzergruppe(getNextFree_User_BenutzerGrNrFromDB(), benutzerGrpName, beschreibung, false, isAktiv);
      // The group exists in the database only after this call. Insert writes a failure to the
      // console and passes it on, so no instance is returned without a matching row.
      neueBenutzerGruppe.Insert();
      return neueBenutzerGruppe;
    }

    /// <summary>
    /// liefert die Benutzergruppennummer.
    /// </summary>
    /// <value> benutzergruppennummer </value>
    public int BenutzerGrpNr
    {
      get { return this.benutzerGrpNr; }
    }

    /// <summary>
    /// liefert die Benutzergruppe Bezeichnung bzw. setzt sie.
    /// </summary>
    /// <value> BenutzerGruppenName </value>
    public string BenutzerGrpName
    {
      get { return this.benutzerGrpName; }
      set { this.benutzerGrpName = value; }
    }

    /// <summary>
    /// liefert eine Beschreibung der Benutzergruppe bzw. setzt ihn.
    /// </summary>
    /// <value> Beschreibung </value>
    public string Beschreibung
    {
      get { return this.beschreibung; }
      set { this.beschreibung = value; }
    }

    /// <summary>
    /// zeigt an, ob die Benutzergruppe als Benutzer gilt
    /// (d.h. als Pseudobenutzer)
    /// </summary>
    /// <value> IsBenutzer </value>
    public bool IsPseudoBenutzer
    {
      get { return this.isBenutzer; }
    }

    /// <summary>
    /// zeigt an, ob die Benutzergruppe aktiv bzw. nicht aktiv ist.
    /// </summary>
    /// <value> IsAktiv </value>
    public bool IsAktiv
    {
      get { return this.isAktiv; }
      set { this.isAktiv = value; }
    }    

    /// <summary>
    /// prueft auf Gleichheit mit der angegebenen Benutzergruppe.
    /// </summary>
    /// <param name="obj">zu vergleichendes Objekt</param>
    /// <returns>true, wenn beide Benutzergruppen gleich sind, sonst false</returns>
    public override bool Equals(Object obj) 
    {
      // Comparing exact runtime types keeps a derived type from ever being equal to a plain
      // Benutzergruppe, even when number and name match.
      if (obj == null || this.GetType() != obj.GetType()) return false;

      Benutzergruppe benutzergruppe = ((Benutzergruppe)obj);

      // Equality needs both the number and the name, and the name comparison is case-sensitive. A
      // group renamed in memory no longer equals its unchanged copy. This throws if this
      // instance's name is null.
      return (this.benutzerGrpNr == benutzergruppe.BenutzerGrpNr) && 
	           (this.benutzerGrpName.Equals(benutzergruppe.BenutzerGrpName)                );
    }

    /// <summary>
    /// liefert eine beschreibende Zeichenkette ueber den Benutzergruppennamen.
    /// </summary>
    /// <returns>beschreibende Zeichenkette</returns>
    public override String ToString()
    {
      return benutzerGrpName;
    }


    /// <summary>
    /// Only group number 1 counts as the administrator group; the name does not matter.
    /// </summary>
    public bool IsAdministrator
    {
      get { return benutzerGrpNr == ADMINGRUPPENNR; }
    }

    /// <summary>
    /// liefert alle Benutzergruppen
    /// </summary>
    /// <param name="isNurAktiveBenutzerGruppen">Flag ob es nur aktive Benutzergruppen sein sollen</param>
    /// <param name="withPseudoBenutzergruppen">Flag ob Pseudobenutzergruppen aufgenommen werden sollen</param>
    /// <returns>Array von Benutzergruppen</returns>
    private static Benutzergruppe[] getAlleBenutzerGruppen(bool isNurAktiveBenutzerGruppen, bool withPseudoBenutzergruppen)
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;

      // Einlesen aller Benutzergruppen
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();

        con.Open();
        cmd.CommandText = "SELECT * "
                        + "  FROM BenutzerGrp "
                        + " WHERE 1=1 "
                        ;

        if (isNurAktiveBenutzerGruppen)
        {
          cmd.CommandText += " AND IsAktiv = 1";
        }
        if (!withPseudoBenutzergruppen)
        {
          cmd.CommandText += " AND IsBenutzer = 0";
        }
        // Sorting by number keeps the administrator group (1) first and puts user groups (above
        // 100000) after the system groups.
        cmd.CommandText += " ORDER BY BenutzerGrpNr ASC";
        
        cmd.Prepare();
        SqlDataReader reader = cmd.ExecuteReader();

        int iBenutzerGrpNr   = reader.GetOrdinal("BenutzerGrpNr"  );
        int iBenutzerGrpName = reader.GetOrdinal("BenutzerGrpName");
        int iBeschreibung    = reader.GetOrdinal("Beschreibung"   );
        int iisBenutzer      = reader.GetOrdinal("IsBenutzer"     );
        int iIsAktiv         = reader.GetOrdinal("IsAktiv"        );

        ArrayList benutzergruppenArray = new ArrayList();

        while (reader.Read())
        {
          // GetString throws on NULL, so a row with a NULL name or description stops the whole
          // read.
          Benutzergruppe benutzergruppe = new Benutzergruppe(reader.GetInt32  (iBenutzerGrpNr  ), 
                                                             reader.GetString (iBenutzerGrpName), 
                                                             reader.GetString (iBeschreibung   ),
                                                             reader.GetBoolean(iisBenutzer     ),
                                                             reader.GetBoolean(iIsAktiv        ) );
          benutzergruppenArray.Add(benutzergruppe);
        }
        // Returns an empty array, never null, when no group matches.
        return (Benutzergruppe[]) benutzergruppenArray.ToArray(typeof(Benutzergruppe));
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
    /// liefert alle Benutzergruppen
    /// </summary>
    /// <param name="withPseudoBenutzergruppen">ob Pseudobenutzergruppen dabei sein sollen</param>
    /// <returns>Array von Benutzergruppen</returns>
    public static Benutzergruppe[] getAlleBenutzerGruppen(bool withPseudoBenutzergruppen)
    {
      return getAlleBenutzerGruppen(false, withPseudoBenutzergruppen);
    }


    /// <summary>
    /// liefert alle <b>aktive</b> Benutzergruppen
    /// </summary>
    /// <param name="withPseudoBenutzergruppen">ob Pseudobenutzergruppen dabei sein sollen</param>
    /// <returns>Array von Benutzergruppen</returns>
    public static Benutzergruppe[] getAlleAktivenBenutzerGruppen(bool withPseudoBenutzergruppen)
    {
      return getAlleBenutzerGruppen(true, withPseudoBenutzergruppen);
    }

    
    /// <summary>
    /// liefert alle(auch Pseudo-)Benutzergruppen des angegebenen Benutzers.
    /// </summary>
    /// <param name="benutzer">Benutzer</param>
    /// <param name="isNurAktiveBenutzerGruppen">Flag ob Benutzergruppen nur aktiv sein muessen</param>
    /// <returns>Array von Benutzergruppen</returns>
    public static Benutzergruppe[] getAlleBenutzerGruppenEinesBenutzers(Benutzer benutzer, bool isNurAktiveBenutzerGruppen)
    {
      return getAlleBenutzerGruppenEinesBenutzers(benutzer.BenutzerNr, isNurAktiveBenutzerGruppen);
    }
    
    /// <summary>
    /// liefert alle(auch Pseudo-)Benutzergruppen des angegebenen Benutzers.
    /// </summary>
    /// <param name="benutzerNr">Benutzernummer des Benutzers</param>
    /// <param name="isNurAktiveBenutzerGruppen">Flag ob Benutzergruppen nur aktiv sein muessen</param>
    /// <returns>Array von Benutzergruppen</returns>
    public static Benutzergruppe[] getAlleBenutzerGruppenEinesBenutzers(int benutzerNr, bool isNurAktiveBenutzerGruppen)
    {
      SqlConnection con = null;
      SqlCommand cmd = null;

      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();

        con.Open();
        // Inner join through the membership table, so only groups the user is assigned to come
        // back, pseudo groups included.
        cmd.CommandText = "SELECT BG.* "
                        + "  FROM       BenutzerGrp      BG "
                        + "   ,   BenutzerGrpZuord BGZ "
                        + " WHERE  BG.BenutzerGrpNr = BGZ.BenutzerGrpNr " 
                        + "   AND BGZ.BenutzerNr       = @benutzerNr";

        if (isNurAktiveBenutzerGruppen)
        {
          // Filtering on active groups happens here; membership rows of inactive groups are still
          // kept in the table.
          cmd.CommandText += " AND BG.isAktiv = 1";
        }

        cmd.CommandText += " ORDER BY BG.BenutzerGrpNr ASC";

        cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
        cmd.Parameters["@benutzerNr"].Value = benutzerNr;

        cmd.Prepare();
        SqlDataReader reader = cmd.ExecuteReader();

        int iBenutzerGrpNr   = reader.GetOrdinal("BenutzerGrpNr"  );
        int iBenutzerGrpName = reader.GetOrdinal("BenutzerGrpName");
        int iBeschreibung    = reader.GetOrdinal("Beschreibung"   );
        int iisBenutzer      = reader.GetOrdinal("IsBenutzer"     );
        int iIsAktiv         = reader.GetOrdinal("IsAktiv"        );

        ArrayList benutzergruppenArray = new ArrayList();

        while (reader.Read())
        {
          Benutzergruppe benutzergruppe = new Benutzergruppe(reader.GetInt32  (iBenutzerGrpNr  ), 
                                                             reader.GetString (iBenutzerGrpName), 
                                                             reader.GetString (iBeschreibung   ), 
                                                             reader.GetBoolean(iisBenutzer     ), 
                                                             reader.GetBoolean(iIsAktiv        ) );
          benutzergruppenArray.Add(benutzergruppe);
        }
        return (Benutzergruppe[]) benutzergruppenArray.ToArray(typeof(Benutzergruppe));
      }
      catch (Exception ex)
      {
        // Logged at debug level only; the exception is rethrown unchanged with its original stack
        // trace.
        Log.getInstance().debug("Benutzergruppe", "Exception bei Methode: getAlleBenutzerGruppenEinesBenutzers():", ex);
        throw;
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
    /// loescht die Benutzergruppe.
    /// </summary>
    public void DeleteBenutzerGruppe()
    {
      // Checked before any connection is opened, so a refused delete never touches the database.
      if (BenutzerGrpNr == ADMINGRUPPENNR)
      {
        throw new Exception("Die Admingruppe kann NICHT gelöscht werden!");
      }

      SqlConnection con = null;
      SqlCommand    cmd = null;

      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        SqlTransaction trans = con.BeginTransaction();
        cmd.Transaction = trans;
        
        // All four DELETEs run as one batch inside one transaction, so the group row, its members
        // and both rights tables are removed together and a failing step leaves none of them
        // removed.
        cmd.CommandText  = "DELETE FROM BenutzerGrp WHERE BenutzerGrpNr = @benutzerGrpNr" + NL;
        cmd.CommandText += "DELETE FROM BenutzerGrpZuord WHERE BenutzerGrpNr = @benutzerGrpNr" + NL;
        cmd.CommandText += "DELETE FROM RechteBenutzerGrp WHERE BenutzerGrpNr = @benutzerGrpNr" + NL;
        cmd.CommandText += "DELETE FROM RechteBenutzerGrp4ApoGrp WHERE BenutzerGrpNr = @benutzerGrpNr";

        cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
        cmd.Parameters["@benutzerGrpNr"].Value = this.benutzerGrpNr;

        cmd.Prepare();
        cmd.ExecuteNonQuery();

        trans.Commit();
      }
      catch (Exception ex)
      {
        // A failed delete is written to the console and passed on to the caller. Any
        // transaction that was not committed is rolled back when the connection is closed.
        Console.WriteLine(ex.Message);
        throw;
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
    /// speichert die Benutzergruppe in der Datenbank.
    /// </summary>
    public void Insert()
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;

      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();

        con.Open();
        // The column order of BenutzerGrp must match the VALUES list, because no column names are
        // given.
        cmd.CommandText = "INSERT INTO BenutzerGrp VALUES (@benutzerGrpNr, @benutzerGrpName, @beschreibung, @isBenutzer, @isAktiv)";
        
        cmd.Parameters.Add("@benutzerGrpNr",   SqlDbType.Int    );
        // The declared sizes set the parameter length; values that do not fit are cut to 80 and
        // 140 characters before they are sent.
        cmd.Parameters.Add("@benutzerGrpName", SqlDbType.VarChar, 80);
        cmd.Parameters.Add("@beschreibung",    SqlDbType.VarChar, 140);
        cmd.Parameters.Add("@isBenutzer",      SqlDbType.Bit    );
        cmd.Parameters.Add("@isAktiv",         SqlDbType.Bit    );
        
        cmd.Parameters["@benutzerGrpNr"  ].Value = this.benutzerGrpNr;
        cmd.Parameters["@benutzerGrpName"].Value = this.benutzerGrpName;
        cmd.Parameters["@beschreibung"   ].Value = this.beschreibung;
        cmd.Parameters["@isBenutzer"     ].Value = this.isBenutzer;
        cmd.Parameters["@isAktiv"        ].Value = this.isAktiv;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        // Errors, including a duplicate number or name, are written to the console and are
        // rethrown.
        Console.WriteLine(ex.Message);
        throw;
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
    /// aendert die Benutzergruppe in der Datenbank - jedoch <b>nicht die Benutzergruppennr!</b>
    /// </summary>
    public void Update()
    {
      // wenn die Admingruppe deaktiviert wird
      if (BenutzerGrpNr == ADMINGRUPPENNR && !isAktiv)
      {
        throw new Exception("Die Admingruppe kann NICHT deaktiviert werden!");
      }

      SqlConnection con = null;
      SqlCommand    cmd = null;
		
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // The group number only selects the row and is never changed here. An instance with an
        // unknown number updates zero rows without an error.
        cmd.CommandText = "UPDATE BenutzerGrp "
                        + "   SET         BenutzerGrpName  = @benutzerGrpName," 
                        + "       Beschreibung     = @beschreibung,"
                        + "       IsBenutzer       = @isBenutzer,"
                        + "       IsAktiv          = @isAktiv " 
                        + " WHERE BenutzerGrpNr    = @benutzerGrpNr";
        
        cmd.Parameters.Add("@benutzerGrpNr",   SqlDbType.Int    );
        cmd.Parameters.Add("@benutzerGrpName", SqlDbType.VarChar, 80);
        cmd.Parameters.Add("@beschreibung",    SqlDbType.VarChar, 140);
        cmd.Parameters.Add("@isBenutzer",      SqlDbType.Bit    );
        cmd.Parameters.Add("@isAktiv",         SqlDbType.Bit    );
        
        cmd.Parameters["@benutzerGrpNr"  ].Value = this.benutzerGrpNr;
        cmd.Parameters["@benutzerGrpName"].Value = this.benutzerGrpName;
        cmd.Parameters["@beschreibung"   ].Value = this.beschreibung;
        cmd.Parameters["@isBenutzer"     ].Value = this.isBenutzer;
        cmd.Parameters["@isAktiv"        ].Value = this.isAktiv;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (SqlException sqlex)
      {
        // A duplicate-key error means the new name clashes with an existing user name or group
        // name. It is turned into DoppelterSchluesselException, whose message the caller can show
        // to the user.
        if (DBWork.isDoppelterSchluesselException(sqlex))
        {
          Log.getInstance().error("Benutzergruppe", 
                                  "Exception beim Ändern des Benutzergruppe: '" + benutzerGrpName
                                  + "' in der Datenbank: '" + benutzerGrpName + "' :\n\n" 
                                  + sqlex.ToString());

          throw new DoppelterSchluesselException("Die Benutzergruppe: '" + benutzerGrpName
                                                 + "' existiert bereits (als Benutzername oder Benutzergruppenname) - Bitte wählen Sie einen anderen Namen!");
        }
        else
        {
          // "throw sqlex" resets the stack trace to this line.
          throw sqlex;
        } 
      }
      catch (Exception ex)
      {
        // Errors that are not SqlExceptions are only written to the console, not passed on.
        Console.WriteLine(ex.Message);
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
    /// fuegt einen Benutzer dieser Benutzergruppe hinzu.
    /// </summary>
    /// <param name="benutzer">Benutzer</param>
    /// <param name="benutzergruppe">Benutzergruppe in der der Benutzer eingefuegt werden soll</param>
    public static void addBenutzerToBenutzergruppe(Benutzer benutzer, Benutzergruppe benutzergruppe)
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
            
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // The existence check makes adding a member idempotent: calling it twice never creates a
        // second membership row, which isBenutzerMitgliedDerBenutzerGruppe relies on.
        cmd.CommandText  = "IF NOT EXISTS (SELECT * FROM BenutzerGrpZuord WHERE BenutzerGrpNr = @benutzerGrpNr AND BenutzerNr = @benutzerNr)" + NL;
        cmd.CommandText += "INSERT INTO BenutzerGrpZuord VALUES (@benutzerGrpNr, @benutzerNr)";
        
        cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
        cmd.Parameters.Add("@benutzerNr",    SqlDbType.Int);
        
        cmd.Parameters["@benutzerGrpNr"].Value = benutzergruppe.BenutzerGrpNr;
        cmd.Parameters["@benutzerNr"   ].Value = benutzer.BenutzerNr;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception)
      {
        throw;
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
    /// entfernt alle Benutzer dieser Benutzergruppe.
    /// </summary>
    public void removeAlleBenutzer()
    {
      removeAlleBenutzer(this);
    }

    /// <summary>
    /// entfernt alle Benutzer der angegebenen Benutzergruppe.
    /// </summary>
    /// <param name="benutzergruppe">Benutzergruppe, aus der alle Benutzer geloescht werden sollen</param>
    public static void removeAlleBenutzer(Benutzergruppe benutzergruppe)
    {
      // getAlleBenutzer builds a full Benutzer for every member, although only its number is
      // needed for the delete.
      Benutzer[] benutzerAry = getAlleBenutzer(benutzergruppe);

      foreach (Benutzer aBenutzer in benutzerAry)
      {
        removeBenutzerFromBenutzergruppe(aBenutzer, benutzergruppe);
      }
    }

    /// <summary>
    /// entfernt einen Benutzer aus der angegebenen Benutzergruppe.
    /// </summary>
    /// <param name="benutzer">Benutzer</param>
    /// <param name="benutzergruppe">Benutzergruppe, aus der der Benutzer entfernt werden soll</param>
    public static void removeBenutzerFromBenutzergruppe(Benutzer benutzer, Benutzergruppe benutzergruppe)
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
            
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // Deleting a membership that does not exist is not an error; zero rows are affected.
        cmd.CommandText = "DELETE FROM BenutzerGrpZuord WHERE BenutzerGrpNr = @benutzerGrpNr AND benutzerNr = @benutzerNr";
        
        cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
        cmd.Parameters.Add("@benutzerNr",    SqlDbType.Int);
        
        cmd.Parameters["@benutzerGrpNr"].Value = benutzergruppe.BenutzerGrpNr;
        cmd.Parameters["@benutzerNr"   ].Value = benutzer.BenutzerNr;
        
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception)
      {
        throw;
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
    /// entfernt einen Benutzer aus dieser Benutzergruppe.
    /// </summary>
    /// <param name="benutzer">Benutzer, der aus dieser Benutzergruppe entfernt werden soll</param>
    public void removeBenutzer(Benutzer benutzer)
    {
      removeBenutzerFromBenutzergruppe(benutzer, this);
    }

    /// <summary>
    /// fuegt den angegeben Benutzer dieser Benutzergruppe hinzu.
    /// </summary>
    /// <param name="benutzer">Benutzer, der in dieser Benutzergruppe aufgenommen werden soll</param>
    public void addBenutzer(Benutzer benutzer)
    {
      addBenutzerToBenutzergruppe(benutzer, this);
    }

    /// <summary>
    /// prueft, ob der angegeben Benutzer Mitglied dieser Benutzergruppe ist.
    /// </summary>
    /// <param name="benutzer">Benutzer</param>
    /// <returns>true, wenn der Benutzer Mitglied der angegebenen Gruppe ist, sonst false</returns>
    public bool isBenutzerMitglied(Benutzer benutzer)
    {
      return isBenutzerMitgliedDerBenutzerGruppe(benutzer.BenutzerNr, this);
    }

    /// <summary>
    /// prueft, ob der angegeben Benutzer Mitglied dieser Benutzergruppe ist.
    /// </summary>
    /// <param name="benutzerNr">Benutzernummer des Benutzers</param>
    /// <returns>true, wenn der Benutzer Mitglied der angegebenen Gruppe ist, sonst false</returns>
    public bool isBenutzerMitglied(int benutzerNr)
    {
      return isBenutzerMitgliedDerBenutzerGruppe(benutzerNr, this);
    }


    /// <summary>
    /// prueft, ob der angegeben Benutzer Mitglied der angegebenen Benutzergruppe ist.
    /// </summary>
    /// <param name="benutzerNr">Benutzernummer des Benutzers</param>
    /// <param name="benutzergruppe">Benutzergruppe</param>
    /// <returns>true, wenn der Benutzer Mitglied der angegebenen Gruppe ist, sonst false</returns>
    public static bool isBenutzerMitgliedDerBenutzerGruppe(int benutzerNr, Benutzergruppe benutzergruppe)
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();

        con.Open();
        cmd.CommandText = "SELECT COUNT(*) AS Anzahl "
                        + "  FROM  BenutzerGrpZuord "
                        + " WHERE benutzerGrpNr = @benutzerGrpNr "
                        + "   AND BenutzerNr = @benutzerNr";
        
        cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
        cmd.Parameters.Add("@benutzerNr"   , SqlDbType.Int);

        cmd.Parameters["@benutzerGrpNr"].Value = benutzergruppe.BenutzerGrpNr;
        cmd.Parameters["@benutzerNr"   ].Value = benutzerNr;

        cmd.Prepare();
        int anzahl = Convert.ToInt32(cmd.ExecuteScalar());
        // Only exactly one membership row counts as membership. Zero rows, or more than one, both
        // return false.
        return anzahl == 1;
      }
      catch (Exception)
      {
        throw;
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
    /// liefert die Benutzergruppe zu der angegebenen Benutzergruppenname.
    /// </summary>
    /// <returns>Benutzergruppe</returns>
    public static Benutzergruppe getBenutzerGruppe(string benutzerGruppenName)
    {
      SqlConnection con    = null;
      SqlCommand    cmd    = null;
      
      SqlDataReader reader = null;
      
      Benutzergruppe benutzergruppe = null;

      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // The name lookup compares by equality, so whether the case of the name must match depends
        // on the database collation.
        cmd.CommandText = "SELECT * FROM BenutzerGrp WHERE BenutzerGrpName = @benutzerGruppenName"; 
        
        cmd.Parameters.Add("@benutzerGruppenName", SqlDbType.VarChar, 80);
        cmd.Parameters["@benutzerGruppenName"].Value = benutzerGruppenName;
        
        cmd.Prepare();
        reader = cmd.ExecuteReader();

        int iBenutzerGrpNr   = reader.GetOrdinal("BenutzerGrpNr"  );
        int iBenutzerGrpName = reader.GetOrdinal("BenutzerGrpName");
        int iBeschreibung    = reader.GetOrdinal("Beschreibung"   );
        int iIsBenutzer      = reader.GetOrdinal("IsBenutzer"     );
        int iIsAktiv         = reader.GetOrdinal("IsAktiv"        );

        // Only the first row is used; if several groups had the same name, which one is returned
        // is not defined because there is no ORDER BY.
        if (reader.Read())
        {
          benutzergruppe = new Benutzergruppe(reader.GetInt32  (iBenutzerGrpNr  ), 
                                              reader.GetString (iBenutzerGrpName), 
                                              reader.GetString (iBeschreibung   ), 
                                              reader.GetBoolean(iIsBenutzer     ), 
                                              reader.GetBoolean(iIsAktiv        ) );
        }
        // An unknown name raises UnkownBenutzergruppeException, never a null return.
        if (benutzergruppe == null)
        {
          throw new UnkownBenutzergruppeException("Benutzergruppe: '" + benutzerGruppenName+ "' konnte nicht ermittelt werden!");
        }
        
        return benutzergruppe;
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        // The reader is closed before the connection that it depends on.
        if (reader != null)
        {
          reader.Close();
          reader.Dispose();
        }
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
    }

    /// <summary>
    /// liefert alle Benutzer dieser Benutzergruppe.
    /// </summary>
    /// <returns>Array von Benutzern</returns>
    public Benutzer[] getAlleBenutzer()
    {
      return getAlleBenutzer(this);
    }

    /// <summary>
    /// liefert alle Benutzer der angegebenen Benutzergruppe.
    /// </summary>
    /// <param name="benutzergruppe">Benutzergruppe</param>
    /// <returns>Array von Benutzern</returns>
    public static Benutzer[] getAlleBenutzer(Benutzergruppe benutzergruppe)
    {
      SqlConnection con    = null;
      SqlCommand    cmd    = null;
      
      SqlDataReader reader = null;
      
      ArrayList gefundeneBenutzerList = new ArrayList();

      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        cmd.CommandText = "SELECT BenutzerNr FROM BenutzerGrpZuord WHERE BenutzerGrpNr = @benutzerGrpNr"; 
        
        cmd.Parameters.Add("@benutzerGrpNr", SqlDbType.Int);
        cmd.Parameters["@benutzerGrpNr"].Value = benutzergruppe.benutzerGrpNr;
        
        cmd.Prepare();
        reader = cmd.ExecuteReader();

        int iBenutzerNr = reader.GetOrdinal("BenutzerNr");

        // Each member is loaded by its own call to Benutzer.getBenutzerForNr while this reader is
        // still open, so a group with n members needs n extra lookups.
        while (reader.Read())
        {
          int benutzerNr = reader.GetInt32(iBenutzerNr);
          gefundeneBenutzerList.Add(Benutzer.getBenutzerForNr(benutzerNr));
        }

        return (Benutzer[]) gefundeneBenutzerList.ToArray(typeof(Benutzer));
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        if (reader != null)
        {
          reader.Close();
          reader.Dispose();
        }
        if (con != null)
        {
          con.Close();
          con.Dispose();
        }
      }
    }

    /// <summary>
    /// liefert die naechste verfuegbare Benutzergruppennummer
    /// </summary>
    /// <returns>naechste verfuegbare Benutzergruppennummer</returns>
    public static int getNextFree_System_BenutzerGrNrFromDB()
    {
      SqlConnection con = null;
      SqlCommand    cmd = null;
      
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();
        
        con.Open();
        // MAX + 1 over all groups, or 1 for an empty table. Example: existing groups 1, 2 and
        // 100004 give 100005. Numbers left free by deleted groups are never reused.
        cmd.CommandText = "SELECT IsNull((MAX(BenutzerGrpNr) + 1), 1) AS BenutzerGrpNr FROM  BenutzerGrp"; 
        
        cmd.Prepare();
        return Convert.ToInt32(cmd.ExecuteScalar());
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
    /// liefert die naechste verfuegbare Benutzergruppennummer (auch Apothekengruppen, die immer > 100000 sind)
    /// </summary>
    /// <returns>naechste verfuegbare Benutzergruppennummer</returns>
    public static int getNextFree_User_BenutzerGrNrFromDB()
    {
      int next = getNextFree_System_BenutzerGrNrFromDB();
      // Raises the result into the user range above 100000. Example: highest number 57 gives 58,
      // which is raised to 100001; highest number 100007 gives 100008, which is kept.
      if (next < 100001)
      {
        next = 100001;
      }
      return next;
    }

    /// <summary>
    /// kopiert die Benutzergruppe
    /// </summary>
    public void Copy(string copyBenutzergruppenName)
    {
      SqlConnection con = null;
      SqlCommand cmd = null;

      // Einfuegen der Benutzergruppen in die Datenbank
      try
      {
        con = DBWork.getConnectionForCatalogSTAMM();
        cmd = con.CreateCommand();

        con.Open();
        SqlTransaction trans = con.BeginTransaction();
        cmd.Transaction = trans;

        // The new number is the highest number above 100000 plus one, or 100001 if there is none.
        // Example: groups 1, 5 and 100003 give 100004 for the copy. System group numbers are never used for copies.
        cmd.CommandText = "DECLARE @MAX_GRP_NR INT" + NL
                        + "SELECT  @MAX_GRP_NR = IsNull(max(BenutzerGrpNr) + 1, 100001) FROM BenutzerGrp WHERE BenutzerGrpNr > 100000" + NL
                        + "INSERT INTO BenutzerGrp SELECT @MAX_GRP_NR, @copyBenutzergruppenName, Beschreibung, 0, IsAktiv FROM BenutzerGrp WHERE BenutzerGrpNr = " + this.benutzerGrpNr.ToString() + NL
                        + "INSERT INTO BenutzerGrpZuord SELECT @MAX_GRP_NR, BenutzerNr FROM BenutzerGrpZuord WHERE BenutzerGrpNr = " + this.benutzerGrpNr.ToString() + NL
                        + "INSERT INTO RechteBenutzerGrp SELECT FuncNr, @MAX_GRP_NR, IsExec, IsRead, IsWrite, IsPrint, IsExport FROM RechteBenutzerGrp WHERE BenutzerGrpNr = " + this.benutzerGrpNr.ToString() + NL
                        + "INSERT INTO RechteBenutzerGrp4ApoGrp SELECT FuncNr, @MAX_GRP_NR, ApoGrpNr FROM RechteBenutzerGrp4ApoGrp WHERE BenutzerGrpNr = " + this.benutzerGrpNr.ToString() + NL;

        // The name parameter has no declared size, so it is sized from the value passed in. A null
        // name is sent as an empty string.
        cmd.Parameters.Add("@copyBenutzergruppenName", SqlDbType.VarChar);
        cmd.Parameters["@copyBenutzergruppenName"].Value = copyBenutzergruppenName ?? "";

        // No Prepare here, unlike the other commands; it would fail anyway because the name
        // parameter has no size.
        cmd.ExecuteNonQuery();

        trans.Commit();
      }
      catch (SqlException sqlex)
      {
        if (DBWork.isDoppelterSchluesselException(sqlex))
        {
          // A duplicate key here means the new name is already taken; it is rethrown as
          // DoppelterSchluesselException with a message that names it.
          Log.getInstance().error(this, "Exception beim Kopieren der Benutzergruppe: '" + BenutzerGrpName + "'" + NL + NL + sqlex.ToString());
          
          throw new DoppelterSchluesselException("Die Benutzergruppe: '" + copyBenutzergruppenName + "' existiert bereits - Bitte wählen Sie einen anderen Namen!");
        }
        else
        {
          throw sqlex;
        } 
      }
      catch (Exception ex)
      {
        Log.getInstance().error(this, "Exception beim Kopieren der Benutzergruppe: '" + BenutzerGrpName + "'" + NL + NL + ex.ToString());
        throw;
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
    /// liefert einen Hashcode der Benutzergruppe.
    /// </summary>
    /// <returns>Hashcode</returns>
    public override int GetHashCode()
    {
      // Uses the same two fields as Equals, so equal groups always get the same hash code. This
      // throws if the name is null.
      return (String.Concat(this.benutzerGrpNr.ToString(), this.benutzerGrpName).GetHashCode());
    }

    /// <summary>
    /// vergleicht die Benutzergruppe mit der angegebenen.
    /// </summary>
    /// <param name="obj">zu vergleichende Benutzergruppe</param>
    /// <returns>0 Wenn die Benutzergruppe gleich ist, sonst > 0</returns>
    public int CompareTo(Object obj) 
    {
      return (this.ToString().CompareTo(((Benutzergruppe)obj).ToString()));
    }
  }
}
