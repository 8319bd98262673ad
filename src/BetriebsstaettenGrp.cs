/*
 * Maps rows of the Stamm..BetriebsstaettenGrp table, each a group number with a name and a remark,
 * to read-only objects and back. Static methods look up, test, list, delete and number groups by
 * GrNr. The two instance methods write the object's own three fields, either as a new row or over
 * the row with the same GrNr. Every method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM, runs one parameterised statement, logs any exception
 * through Log and rethrows it, and closes the reader and connection in finally. getNewGrNr derives
 * a number above the current maximum, which can be given to the constructor before inserting.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;



namespace De.BradeFen.CommonLib.Objects
{
    

    /// <summary>
    /// Diese Klasse ermöglicht den Datenzugriff auf die Tabelle BetriebsstaettenGrp.
    /// </summary>
    public class BetriebsstaettenGrp
    {
        /// <summary>
        /// Mode codes for doInsertUpdateBetriebsstaettenGrp; as constants 1 and 2 they convert
        /// implicitly to its byte parameter and pick the SQL text in its switch.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
        /// <summary>
        /// Set only by the constructor and exposed through getters, so an instance keeps the values
        /// it was built or loaded with, and saving writes exactly these values.
        /// </summary>
        private int    grNr;
        private String gruppenname       = "";
        private String bemerkung       = "";
        
    
    

    /// <summary>
    /// The arguments overwrite the empty-string defaults of the fields, so a null passed in stays
    /// null.
    /// </summary>
    public BetriebsstaettenGrp(int grNr, String gruppenname, String bemerkung)
    {
        this.grNr = grNr;
        this.gruppenname = gruppenname;
        this.bemerkung = bemerkung;
    }

    #region Properties

    public int GrNr { get {return grNr;}}
    public String Gruppenname { get {return gruppenname;}}
    public String Bemerkung { get { return bemerkung; } }

    #endregion Properties
    
    

    /// <summary>
    /// Returns the group name, so any control or string concatenation that shows the object
    /// displays the name.
    /// </summary>
    public override string ToString() 
    {
        return this.gruppenname;
    }

    /// <summary>
    /// Löscht die Infos über eine Gruppierung in der Datenbank.
    /// </summary>
    /// <param name="grNr">Datensatz mit dieser GrNr soll gelöscht werden.</param>
    /// <returns>true, wenn Daten geändert wurden.</returns>
    public static bool doDeleteBetriebsstaettenGrp(int grNr) 
    {
        SqlConnection conn = null;
        bool deleted = false;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand deleteCommand = conn.CreateCommand();
            conn.Open();
            // Removes only the group row; assignment rows with the same GrNr in
            // Stamm..BetriebsstaettenGrpZuord are removed separately through
            // BetriebsstaettenGrpZuord.doDeleteBetriebsstaettenGrpZuord.
            deleteCommand.CommandText = @"DELETE Stamm..BetriebsstaettenGrp WHERE GrNr = @GrNr";
            deleteCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            deleteCommand.Parameters["@GrNr"].Value = grNr;
            // Prepare needs an open connection and typed parameters, so it comes after Open and
            // Parameters.Add.
            deleteCommand.Prepare();
            // A GrNr that matches no row deletes nothing and yields false rather than an
            // exception.
            deleted = (deleteCommand.ExecuteNonQuery() > 0);
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrp", "Exception bei Methode: doDeleteBetriebsstaettenGrp():\n\n" + ex.ToString());
            // The bare throw keeps the original stack trace after logging, and finally still
            // closes the connection.
            throw;
        }
        finally
        {
            // conn stays null if getting the connection threw, hence the check.
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return deleted;
    }

    /// <summary>
    /// Speichert / Aktualisiert diesen Datensatz in der Datenbank
    /// </summary>
    /// <returns>true, wenn erfolgreich</returns>
    public bool DoInsertBetriebsstaettenGrp() { return doInsertUpdateBetriebsstaettenGrp(MODE_INSERT); }
    /// <summary>
    /// Both public entry points call the same private method; only the SQL text differs, while
    /// parameters and values are the same for both modes.
    /// </summary>
    public bool DoUpdateBetriebsstaettenGrp() { return doInsertUpdateBetriebsstaettenGrp(MODE_UPDATE); }
    private bool doInsertUpdateBetriebsstaettenGrp(byte insertUpdate)
    {
        String query = "";
        SqlConnection Myconn = null;
        bool success = false;

        switch (insertUpdate)
        {
            case MODE_INSERT:
                query =
                    @"INSERT INTO Stamm..BetriebsstaettenGrp
                        (GrNr, Gruppenname, Bemerkung)
                      Values
                        (@GrNr, @Gruppenname, @Bemerkung)";
                break;
            case MODE_UPDATE:
                // The update both filters on GrNr and writes it back, so it cannot change a
                // group's number; only name and remark change.
                query =
                    @"UPDATE Stamm..BetriebsstaettenGrp SET
                        GrNr = @GrNr,
                        Gruppenname = @Gruppenname,
                        Bemerkung = @Bemerkung
                      WHERE GrNr = @GrNr";
                break;
        }

        try
        {
            Myconn = DBWork.getConnectionForCatalogSTAMM();

            Myconn.Open();
            SqlCommand cmd = new SqlCommand(query, Myconn);
            // Adds the three typed parameters, whose values are set right after; their names must
            // match those in both query texts.
            getSqlCommandParameter(ref cmd);

            cmd.Parameters["@GrNr"].Value = grNr;
            cmd.Parameters["@Gruppenname"].Value = gruppenname;
            cmd.Parameters["@Bemerkung"].Value = bemerkung;

            
            // Zero affected rows, for example an update for a GrNr not in the table, shows a
            // warning box and returns false; database errors throw instead.
            if (cmd.ExecuteNonQuery() > 0)
            {
                success = true;
            }
            else MessageBox.Show("Datensatz wurde nicht gespeichert.", "BetriebsstaettenGrp", MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }
        catch (Exception ex)
        {
            Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateBetriebsstaettenGrp():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (Myconn != null) { Myconn.Close(); Myconn.Dispose(); }
        }
        return success;
    }

    /// <summary>
    /// Declares the names, types and lengths shared by insert and update: Int for GrNr, NVarChar
    /// 100 for the name, NVarChar 200 for the remark. Being public, it can also prepare commands
    /// built elsewhere.
    /// </summary>
    public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
    {
        sqlCmd.Parameters.Add(new SqlParameter("@GrNr", SqlDbType.Int));
        sqlCmd.Parameters.Add(new SqlParameter("@Gruppenname", SqlDbType.NVarChar, 100));
        sqlCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));
    }

    #region SELECTS

    /// <summary>
    /// Liefert eine Gruppierung mit der angegebenen GruppierungsNr.
    /// </summary>
    /// <param name="grNr">GrNr des gesuchten Datensatzes.</param>
    /// <returns>Neue Gruppierung-Instanz oder null</returns>
    public static BetriebsstaettenGrp getBetriebsstaettenGrpForGrNr(int grNr)
    {
        SqlConnection conn = null;
        SqlCommand selectCommand = null;
        BetriebsstaettenGrp gruppierung = null;
        SqlDataReader r = null;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            selectCommand = conn.CreateCommand();
            conn.Open();
            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrp where GrNr = @GrNr";
            selectCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            selectCommand.Parameters["@GrNr"].Value = grNr;
            selectCommand.Prepare();
            r = selectCommand.ExecuteReader();

            // Only the first row is read, so further rows with the same GrNr would be ignored;
            // with no row the method returns null.
            if (r.HasRows)
            {
                r.Read();
                gruppierung = new BetriebsstaettenGrp(
                    Tools.getIntField(r, "GrNr"),
                    Tools.getStringField(r, "Gruppenname"),
                    Tools.getStringField(r, "Bemerkung")
                    );
            }
            // The finally block closes reader and connection before the value reaches the caller;
            // the object already holds the field values it needs.
            return gruppierung;
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrp", "Exception bei Methode: getBetriebsstaettenGrpForGrNr():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }

    /// <summary>
    /// Ermittelt, ob der Datensatz mit übergebenem Suchkriterium existiert
    /// </summary>
    /// <param name="grNr"></param>
    public static bool isGrNrExists(int grNr)
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        bool exists = false;
        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();

            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrp WHERE GrNr = @GrNr";
            selectCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            selectCommand.Parameters["@GrNr"].Value = grNr;
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();

            // Existence is judged by HasRows alone; no row is read.
            exists = r.HasRows;
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrp", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return exists;
    }
    #endregion SELECTS

    /// <summary>
    /// Liefert die gesamte Liste der BetriebsstaettenGrps als ArrayList
    /// </summary>
    public static ArrayList getAllBetriebsstaettenGrpAsArray()
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        try
        {
            // Connection aufbauen
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrp";
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();

            // Each entry is a two-element ArrayList: index 0 the GrNr as int, index 1 the group
            // name; Bemerkung is not included. Example: groups 1 "A" and 2 "B" give [[1, "A"], [2,
            // "B"]], in whatever order the server returns, since there is no ORDER BY.
            ArrayList alOut = new ArrayList();
            while (r.Read())
            {
                int grNr = Tools.getIntField(r, "GrNr");
                String gruppenName = Tools.getStringField(r, "GruppenName");

                ArrayList alTmp = new ArrayList();
                alTmp.Add(grNr);
                alTmp.Add(gruppenName);

                alOut.Add(alTmp);
            }
            return alOut;
        }
        catch (Exception ex)
        {
            // This overload of Log.error receives the exception object itself rather than its text
            // appended to the message.
            Log.getInstance().error("BetriebsstaettenGrp", "Fehler beim Ermitteln der Betriebsstättengruppen", ex);
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }

    /// <summary>
    /// Liefert die gesamte Liste der BetriebsstaettenGrps
    /// als BetriebsstaettenGrp-Array
    /// </summary>
    public static BetriebsstaettenGrp[] getAllBetriebsstaettenGrpAsObject()
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        try
        {
            // Connection aufbauen
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrp";
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();
            
            ArrayList alOut = new ArrayList();
            while (r.Read())
            {
                BetriebsstaettenGrp bGrp = new BetriebsstaettenGrp(
                    Tools.getIntField(r, "GrNr"),
                    Tools.getStringField(r, "Gruppenname"),
                    Tools.getStringField(r, "Bemerkung"));
                alOut.Add(bGrp);
            }
            // ToArray with the element type yields a typed array; an empty table gives an empty
            // array, not null.
            return (BetriebsstaettenGrp[])alOut.ToArray(typeof(BetriebsstaettenGrp));
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrp", "Fehler beim Ermitteln der Betriebsstättengruppen", ex);
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    } 
    /// <summary>
    /// Liefert eine aktuelle GrNr, die sich aus allen vorhandenen GrNr ableitet.
    /// </summary>
    public static int getNewGrNr()
    {
        SqlConnection conn = null;
        SqlCommand selectCommand = null;
        // Default used only if the reader returns no row.
        int grNr = 1;
        SqlDataReader r = null;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            selectCommand = conn.CreateCommand();
            conn.Open();
            // An aggregate without GROUP BY returns exactly one row even for an empty table, where
            // MAX is NULL; the result then rests on what Tools.getIntField returns for a NULL
            // field.
            selectCommand.CommandText = @"SELECT Max(GrNr) AS GrNr FROM Stamm..BetriebsstaettenGrp";
            r = selectCommand.ExecuteReader();

            if (r.HasRows)
            {
                r.Read();
                // Example: with highest existing GrNr 7 the method returns 8.
                grNr = Tools.getIntField(r, "GrNr") + 1;
            }
            return grNr;
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrp", "Exception bei Methode: getNewGrNr():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }
}
}    
