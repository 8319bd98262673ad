/*
 * Maps rows of the Stamm..ArztGrpZuord table, each linking a group number (GrNr) to a doctor
 * number (ArztNr), to objects and back through ADO.NET. The static methods each run one
 * parameterized SQL statement on a fresh connection from DBWork.getConnectionForCatalogSTAMM,
 * which is opened, used and closed within the call, so no connection state is shared between
 * calls. The instance methods write the object's own GrNr and ArztNr through one shared
 * insert/update routine. The read methods build instances or nested lists, some of them joining
 * Stamm..ArztGrp for the group name. Every database method logs an exception through Log and then
 * rethrows it, and its boolean result reports whether at least one row was affected or found.
 */
namespace De.BradeFen.CommonLib.Objects {
  using System;
  using De.BradeFen.DBCoreLib;
  using System.Windows.Forms;
  using System.Data.SqlClient;
  using System.Data.SqlTypes;
  using System.Collections;

  /// <summary>
  /// Beinhaltet Methoden rund um die Behandlung der Arztgruppenzuordnung
  /// </summary>
  public class ArztGrpZuord {

    #region class member (private)

    /// <summary>
    /// Mode codes passed to doInsertUpdateArztGrpZuord to choose between the INSERT and the UPDATE
    /// statement; as constants, their values convert to that method's byte parameter without a
    /// cast.
    /// </summary>
    private const int MODE_INSERT = 1;
    private const int MODE_UPDATE = 2;

    /// <summary>
    /// Key fields of one assignment row. The group name is not a column of ArztGrpZuord; reads take
    /// it from the joined ArztGrp table, and insert and update never write it.
    /// </summary>
    private int grNr;
    private string arztNr = "";
    private string gruppenname = "";

    #endregion class member (private)

    /// <summary>
    /// Konstruktor
    /// </summary>
    public ArztGrpZuord(int grNr, string arztNr, string gruppenname) {
      // Values are stored as passed, with no validation; a null arztNr or gruppenname replaces the
      // empty-string field defaults.
      this.grNr = grNr;
      this.arztNr = arztNr;
      this.gruppenname = gruppenname;
    }

    #region class properties (public)

    public int GrNr {
      get {
        return this.grNr;
      }
    }

    public string ArztNr {
      get {
        return this.arztNr;
      }
    }

    public string Gruppenname {
      get {
        return gruppenname;
      }
    }

    /// <summary>
    /// ToString wird überschrieben, damit die Combo-Box den Klartext der Gruppe und nicht 'ArztGrpZuord' anzeigt.
    /// </summary>
    public override string ToString() {
      // Example: new ArztGrpZuord(3, "123", "Chirurgie") appears as "Chirurgie" in a combo box,
      // while objects from getArztGrpZuordForGrNr carry an empty name and show as blank entries.
      return this.gruppenname;
    }
    
    #endregion class properties (public)

    #region class methods (public)

    /// <summary>
    /// Datensatz mit der angegeben GrNr löschen
    /// </summary>
    /// <param name="grNr">GrNr des zu löschenden Datensatzes</param>
    /// <returns>true - Datensatz wurde gelöscht</returns>
    public static bool doDeleteArztGrpZuord(int grNr) {
      // In all the static database methods the connection starts as null, so the finally block can
      // tell whether DBWork returned a connection before an exception occurred.
      SqlConnection conn = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();
        // Removes every row with this GrNr, which can be the assignments of several doctors to the
        // same group.
        cmd.CommandText = "DELETE Stamm..ArztGrpZuord WHERE GrNr = @GrNr";
        cmd.Parameters.Add("@GrNr", System.Data.SqlDbType.Int);
        cmd.Parameters["@GrNr"].Value = grNr;
        cmd.Prepare();
        // ExecuteNonQuery returns the number of affected rows, so deleting a GrNr that has no rows
        // yields false rather than an exception.
        success = (cmd.ExecuteNonQuery() > 0);
      } catch (Exception ex) {
        // The full exception text is logged under the class name; the bare throw then rethrows the
        // original exception with its stack trace, so callers still see the database error.
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: doDeleteArztGrpZuord():\n\n" + ex.ToString());
        throw;
      } finally {
        // Closing and disposing in finally releases the connection even when the command failed
        // and the exception is being rethrown.
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doDeleteArztGrpZuord

    /// <summary>
    /// Alle Datensätze für einen Arzt löschen
    /// </summary>
    /// <param name="arztNr">ArztNr des Arztes, dessen Zuordnungen zu löschen sind</param>
    /// <returns>true - Datensatz wurde gelöscht</returns>
    public static bool doDeleteAllArztGrpZuordByArztNr(string arztNr) {
      SqlConnection conn = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        cmd.CommandText = "DELETE Stamm..ArztGrpZuord WHERE ArztNr = @ArztNr";
        // The size of 9 is required because SqlCommand.Prepare needs an explicit size for
        // variable-length parameter types such as NVarChar.
        cmd.Parameters.Add("@ArztNr", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters["@ArztNr"].Value = arztNr;
        cmd.Prepare();
        success = (cmd.ExecuteNonQuery() > 0);
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: doDeleteAllArztGrpZuordByArztNr():\n\n" + ex.ToString());
        throw;
      } finally {
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doDeleteAllArztGrpZuordByArztNr

    /// <summary>
    /// Zuordnung durch GrNr und ArztNr löschen
    /// </summary>
    /// <param name="grNr">Eindeutige Referenz zur ArztGrp</param>
    /// <param name="arztNr">Zu löschender Arzt</param>
    /// <returns>true - Datensatz wurde gelöscht</returns>
    public static bool doDeleteArztGrpZuordByGrNrArztNr(int grNr, string arztNr) {
      SqlConnection conn = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // Both conditions must match, so only one doctor's assignment to one group is removed and
        // that doctor's other groups stay.
        cmd.CommandText = "DELETE Stamm..ArztGrpZuord WHERE GrNr = @GrNr AND ArztNr = @ArztNr";
        cmd.Parameters.Add("@GrNr", System.Data.SqlDbType.Int);
        cmd.Parameters.Add("@ArztNr", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters["@GrNr"].Value = grNr;
        cmd.Parameters["@ArztNr"].Value = arztNr;
        cmd.Prepare();
        success = (cmd.ExecuteNonQuery() > 0);
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: doDeleteArztGrpZuordByGrNrArztNr():\n\n" + ex.ToString());
        throw;
      } finally {
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doDeleteArztGrpZuordByGrNrArztNr

    /// <summary>
    /// alle Datensätze löschen
    /// </summary>
    /// <returns>true - Datensatz wurde gelöscht</returns>
    public static bool doDeleteAllArztGrpZuord() {
      SqlConnection conn = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();
        // Without a WHERE clause this empties the whole assignment table; the result is false when
        // the table was already empty.
        cmd.CommandText = "DELETE Stamm..ArztGrpZuord";
        cmd.Prepare();
        success = (cmd.ExecuteNonQuery() > 0);
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: doDeleteAllArztGrpZuord():\n\n" + ex.ToString());
        throw;
      } finally {
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doDeleteAllArztGrpZuord

    /// <summary>
    /// ArztGrpZuord Datensatz einfügen
    /// </summary>
    /// <returns>true - Datensatz wurde eingefügt</returns>
    public bool DoInsertArztGrpZuord() {
      // Writes a new row from this object's GrNr and ArztNr; the group name is not part of the
      // insert.
      return doInsertUpdateArztGrpZuord(MODE_INSERT);
    }

    /// <summary>
    /// ArztGrpZuord Datensatz updaten
    /// </summary>
    /// <returns>true - Datensatz wurde geändert</returns>
    public bool DoUpdateArztGrpZuord() {
      // Uses the current GrNr and ArztNr both as the new values and as the row filter, so it
      // returns true only when that exact pair already exists.
      return doInsertUpdateArztGrpZuord(MODE_UPDATE);
    }

    #endregion class methods (public)

    #region class methods (private)

    /// <summary>
    /// ArztGrpZuord Datensatz einfügen/updaten
    /// </summary>
    /// <param name="insertUpdate">MODE_INSERT oder MODE_UPDATE</param>
    /// <returns>true - Datensatz wurde gespeichert</returns>
    private bool doInsertUpdateArztGrpZuord(byte insertUpdate) {
      // Runs the statement that the mode selects against this instance's fields. On zero affected
      // rows it shows a warning message box instead of throwing, so calling it can bring up UI.
      string sqlString = "";
      SqlConnection conn = null;
      bool success = false;
      switch (insertUpdate) {
        case MODE_INSERT:
          sqlString = "INSERT INTO Stamm..ArztGrpZuord (GrNr, ArztNr) Values (@GrNr, @ArztNr)";
          break;
        case MODE_UPDATE:
          // The WHERE clause filters on GrNr and ArztNr, so this update affects only the
          // assignment row of this object.
          sqlString = "UPDATE Stamm..ArztGrpZuord SET GrNr = @GrNr, ArztNr = @ArztNr WHERE GrNr = @GrNr AND ArztNr = @ArztNr";
          break;
      }
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        conn.Open();
        // The parameter names @GrNr and @ArztNr in both statements must match those added by
        // getSqlCommandParameter, because the by-name lookups below throw for an unknown name.
        SqlCommand sqlCmd = new SqlCommand(sqlString, conn);
        // Adds the two typed parameters without values; they have to exist before the next lines
        // assign the values by name.
        ArztGrpZuord.getSqlCommandParameter(ref sqlCmd);

        // Values come only from this instance, and the class has no setters, so the intended GrNr
        // and ArztNr must be given to the constructor before DoInsert or DoUpdate is called.
        sqlCmd.Parameters["@GrNr"].Value = this.grNr;
        sqlCmd.Parameters["@ArztNr"].Value = this.arztNr;

        // Zero affected rows shows a warning box and returns false; this is the normal outcome
        // when an update finds no row with this GrNr and ArztNr.
        if (sqlCmd.ExecuteNonQuery() > 0) {
          success = true;
        } else {
          MessageBox.Show("Datensatz wurde nicht gespeichert.", "ArztGrpZuord", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      } catch (Exception ex) {
        // Logs with the instance itself as the source, whereas the static methods pass the class
        // name as a string.
        Log.getInstance().error((Object)this, "Exception bei Methode: doInsertUpdateArztGrpZuord():\n\n" + ex.ToString());
        throw;
      } finally {
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doInsertUpdateArztGrpZuord

    /// <summary>
    /// Defniert die SqlCommand Parameter
    /// </summary>
    /// <param name="sqlCmd">Zu initialisierendes SqlCommand Objekt</param>
    public static void getSqlCommandParameter(ref SqlCommand sqlCmd) {
      // Declares @GrNr as Int and @ArztNr as NVarChar with size 9 on the given command; it adds
      // the parameters only and sets no values.
      sqlCmd.Parameters.Add(new SqlParameter("@GrNr", System.Data.SqlDbType.Int));
      sqlCmd.Parameters.Add(new SqlParameter("@ArztNr", System.Data.SqlDbType.NVarChar, 9));
    }//getSqlCommandParameter

    /// <summary>
    /// Eine ArztNr in allen betreffenden Datensätzen in ArztGrpZuord abändern
    /// </summary>
    /// <param name="arztNrOld">Alte ArztNr</param>
    /// <param name="arztNrNew">Neue ArztNr</param>
    /// <returns>true - Datensätze wurden geändert</returns>
    public static bool doChangeArztNrAllArztGrpZuordByArztNr(string arztNrOld, string arztNrNew) {
      SqlConnection conn = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // Moves every assignment of the old doctor number to the new one in a single statement;
        // false means no row had the old number.
        cmd.CommandText = "UPDATE Stamm..ArztGrpZuord SET ArztNr=@ArztNrNew WHERE ArztNr = @ArztNrOld";
        cmd.Parameters.Add("@ArztNrOld", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters.Add("@ArztNrNew", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters["@ArztNrOld"].Value = arztNrOld;
        cmd.Parameters["@ArztNrNew"].Value = arztNrNew;
        cmd.Prepare();
        success = (cmd.ExecuteNonQuery() > 0);
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: doChangeArztNrAllArztGrpZuordByArztNr():\n\n" + ex.ToString());
        throw;
      } finally {
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//doChangeArztNrAllArztGrpZuordByArztNr

    /// <summary>
    /// Überprüft, ob zur angegebenen GrNr Datensätze vorhanden sind
    /// </summary>
    /// <param name="grNr">zu prüfende GrNr</param>
    /// <returns>true - Datensätze exsistieren</returns>
    public static bool isGrNrExists(int grNr) {
      SqlConnection conn = null;
      SqlDataReader reader = null;
      bool success = false;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // Only HasRows is read, so the selected columns are never used; an empty result gives
        // false.
        cmd.CommandText = "SELECT * FROM Stamm..ArztGrpZuord WHERE GrNr = @GrNr";
        cmd.Parameters.Add("@GrNr", System.Data.SqlDbType.Int);
        cmd.Parameters["@GrNr"].Value = grNr;
        cmd.Prepare();
        reader = cmd.ExecuteReader();
        success = reader.HasRows;
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
        throw;
      } finally {
        // The reader is closed first, then the connection, in reverse order of opening.
        if (reader != null) {
          reader.Close();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
      return success;
    }//isGrNrExists

    /// <summary>
    /// Datensatz mit der angegebenen GrNr holen
    /// </summary>
    /// <param name="grNr">GrNr</param>
    /// <returns>ArztGrpZuord[]</returns>
    public static ArztGrpZuord[] getArztGrpZuordForGrNr(int grNr) {
      SqlConnection conn = null;
      SqlCommand cmd = null;
      SqlDataReader reader = null;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        cmd = conn.CreateCommand();
        conn.Open();

        cmd.CommandText = "SELECT * FROM Stamm..ArztGrpZuord WHERE GrNr = @GrNr";
        cmd.Parameters.Add("@GrNr", System.Data.SqlDbType.Int);
        cmd.Parameters["@GrNr"].Value = grNr;
        cmd.Prepare();
        reader = cmd.ExecuteReader();

        // Rows are collected in an ArrayList because their count is unknown in advance; ToArray
        // with the element type then yields a typed array, which is empty when no row matches.
        ArrayList arztGrpZuordArray = new ArrayList();
        while (reader.Read()) {
          // The group name is passed as an empty string because this query reads only the
          // assignment table and does not join ArztGrp.
          ArztGrpZuord arztGrpZuord = new ArztGrpZuord(
              Tools.getIntField(reader, "GrNr"),
              Tools.getStringField(reader, "ArztNr"),
              ""
          );
          arztGrpZuordArray.Add(arztGrpZuord);
        }
        return (ArztGrpZuord[])arztGrpZuordArray.ToArray(typeof(ArztGrpZuord));
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Exception bei Methode: getArztGrpZuordForGrNr():\n\n" + ex.ToString());
        throw;
      } finally {
        if(reader != null) {
          reader.Close();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
    }//getArztGrpZuordForGrNr

    /// <summary>
    /// Alle ArztGrpZuord für eine angegebene ArztNr anzeigen
    /// </summary>
    /// <param name="arztNr">ArztNr</param>
    /// <returns>ArrayList</returns>
    public static ArrayList getAllArztGrpZuordForArztNrAsArray(string arztNr) {
      SqlConnection conn = null;
      SqlDataReader reader = null;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // The LEFT OUTER JOIN keeps assignments whose GrNr has no entry in ArztGrp, so those rows
        // are still returned, without a matching group name.
        cmd.CommandText = "" +
                              "SELECT " +
                                "AGrpZ.GrNr ," +
                                "AGrpZ.ArztNr ," +
                                "AGrp.Gruppenname " +
                              "FROM " +
                                "Stamm..ArztGrpZuord AGrpZ " +
                              "LEFT OUTER JOIN " +
                                "Stamm..ArztGrp AGrp " +
                              "ON " +
                                "AGrpZ.GrNr = AGrp.GrNr " +
                              "WHERE " +
                                "ArztNr = @ArztNr";
        cmd.Parameters.Add("@ArztNr", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters["@ArztNr"].Value = arztNr;
        cmd.Prepare();
        reader = cmd.ExecuteReader();

        ArrayList arztGrpZuordArray = new ArrayList();
        while (reader.Read()) {
          int grNr = Tools.getIntField(reader, "GrNr");
          string arztNr2 = Tools.getStringField(reader, "ArztNr");
          string gruppenname = Tools.getStringField(reader, "Gruppenname");
          // Each row becomes an inner ArrayList in the fixed order GrNr (boxed int), ArztNr,
          // Gruppenname, so a consumer has to read the values by index 0, 1 and 2 and cast the
          // first one to int.
          ArrayList al = new ArrayList();
          al.Add(grNr);
          al.Add(arztNr2);
          al.Add(gruppenname);
          arztGrpZuordArray.Add(al);
        }
        // When the doctor has no assignments, an empty outer list is returned, not null.
        return arztGrpZuordArray;
      } catch (Exception ex) {
        // Unlike the other methods, this one passes the exception to Log as a separate argument
        // together with a fixed message.
        Log.getInstance().error("ArztGrpZuord", "Fehler beim Ermitteln der Ärztegruppenzuordnung", ex);
        throw;
      } finally {
        if (reader != null) {
          reader.Close();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
    }//getAllArztGrpZuordForArztNrAsArray

    /// <summary>
    /// Alle ArztGrpZuord für eine angegebene ArztNr anzeigen
    /// </summary>
    /// <param name="arztNr">ArztNr</param>
    /// <returns>ArztGrpZuord[]</returns>
    public static ArztGrpZuord[] getAllArztGrpZuordForArztNrAsObject(string arztNr) {
      SqlConnection conn = null;
      SqlDataReader reader = null;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // Same query as getAllArztGrpZuordForArztNrAsArray, but each row becomes an ArztGrpZuord
        // object whose ToString shows the group name.
        cmd.CommandText = "" +
                              "SELECT " +
                                "AGrpZ.GrNr ," +
                                "AGrpZ.ArztNr ," +
                                "AGrp.Gruppenname " +
                              "FROM " +
                                "Stamm..ArztGrpZuord AGrpZ " +
                              "LEFT OUTER JOIN " +
                                "Stamm..ArztGrp AGrp " +
                              "ON " +
                                "AGrpZ.GrNr = AGrp.GrNr " +
                              "WHERE " +
                                "ArztNr = @ArztNr";
        cmd.Parameters.Add("@ArztNr", System.Data.SqlDbType.NVarChar, 9);
        cmd.Parameters["@ArztNr"].Value = arztNr;
        cmd.Prepare();
        reader = cmd.ExecuteReader();

        ArrayList arztGrpZuordArray = new ArrayList();
        while (reader.Read()) {
          ArztGrpZuord arztGrpZuord = new ArztGrpZuord(
              Tools.getIntField(reader, "GrNr"),
              Tools.getStringField(reader, "ArztNr"),
              Tools.getStringField(reader, "Gruppenname")
          );
          arztGrpZuordArray.Add(arztGrpZuord);
        }
        return (ArztGrpZuord[])arztGrpZuordArray.ToArray(typeof(ArztGrpZuord));
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Fehler beim Ermitteln der Ärztegruppenzuordnung", ex);
        throw;
      } finally {
        if (reader != null) {
          reader.Close();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
    }//getAllArztGrpZuordForArztNrAsObject

    /// <summary>
    /// Alle ArztGrpZuord anzeigen
    /// </summary>
    /// <returns>ArztGrpZuord[]</returns>
    public static ArztGrpZuord[] getAllArztGrpZuordAsObject() {
      SqlConnection conn = null;
      SqlDataReader reader = null;
      try {
        conn = DBWork.getConnectionForCatalogSTAMM();
        SqlCommand cmd = conn.CreateCommand();
        conn.Open();

        // There is no WHERE clause, so all assignments of all doctors are loaded in one pass, and
        // the command runs without parameters or Prepare.
        cmd.CommandText = "" +
                              "SELECT " +
                                "AGrpZ.GrNr ," +
                                "AGrpZ.ArztNr ," +
                                "AGrp.Gruppenname " +
                              "FROM " +
                                "Stamm..ArztGrpZuord AGrpZ " +
                              "LEFT OUTER JOIN " +
                                "Stamm..ArztGrp AGrp " +
                              "ON " +
                                "AGrpZ.GrNr = AGrp.GrNr ";
        reader = cmd.ExecuteReader();

        ArrayList arztGrpZuordArray = new ArrayList();
        while (reader.Read()) {
          ArztGrpZuord arztGrpZuord = new ArztGrpZuord(
              Tools.getIntField(reader, "GrNr"),
              Tools.getStringField(reader, "ArztNr"),
              Tools.getStringField(reader, "Gruppenname")
            );
          arztGrpZuordArray.Add(arztGrpZuord);
        }
        // The array holds one object per assignment row, in whatever order the server returns
        // them, since the query has no ORDER BY.
        return (ArztGrpZuord[])arztGrpZuordArray.ToArray(typeof(ArztGrpZuord));
      } catch (Exception ex) {
        Log.getInstance().error("ArztGrpZuord", "Fehler beim Ermitteln der Ärztegruppenzuordnung", ex);
        throw;
      } finally {
        if (reader != null) {
          reader.Close();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
    }//getAllArztGrpZuordAsObject

    #endregion class methods (private)

  }//end of class ArztGrpZuord
}//end of namespace
