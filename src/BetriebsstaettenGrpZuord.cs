/*
 * Maps rows of Stamm..BetriebsstaettenGrpZuord, each linking a group number to a BetriebsNr, to
 * objects and back. Rows can be deleted by GrNr, by BetriebsNr or by both; the instance methods
 * insert or update the object's GrNr and BetriebsNr; and the selects return typed arrays or nested
 * ArrayLists. The selects by BetriebsNr and over all rows join Stamm..BetriebsstaettenGrp to add
 * the group name, while getBetriebsstaettenGrpZuordForGrNr leaves it empty. Each method opens its
 * own connection via DBWork, runs one parameterised statement, logs failures through Log and
 * rethrows, and closes reader and connection in finally.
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
    /// Diese Klasse ermöglicht den Datenzugriff auf die Tabelle BetriebsstaettenGrpZuord.
    /// </summary>
    public class BetriebsstaettenGrpZuord
    {
        /// <summary>
        /// Mode codes for doInsertUpdateBetriebsstaettenGrpZuord; as constants 1 and 2 they convert
        /// implicitly to its byte parameter.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
        /// <summary>
        /// Together GrNr and BetriebsNr identify one assignment row, as the two-key delete and the
        /// update filter show.
        /// </summary>
        private int    grNr;
        private String betriebsNr       = "";
        

        // Aus anderen Tabellen!
        private String gruppenname = "";
        
        
    

    /// <summary>
    /// Takes the group name separately because this table does not store it;
    /// getBetriebsstaettenGrpZuordForGrNr passes an empty string here.
    /// </summary>
    public BetriebsstaettenGrpZuord(int grNr, String betriebsNr, String gruppenname)
    {
        this.grNr = grNr;
        this.betriebsNr = betriebsNr;
        this.gruppenname = gruppenname;
    }

    #region Properties

    public int GrNr { get {return grNr;}}
    public String BetriebsNr { get {return betriebsNr;}}


    public String Gruppenname { get {return gruppenname;}}

    #endregion Properties

    /// <summary>
    /// Objects built without the join return an empty string here.
    /// </summary>
    public override string ToString()
    {
        return this.gruppenname;
    }

    #region DELETES

    /// <summary>
    /// Löscht die Infos über eine Gruppierung in der Datenbank.
    /// </summary>
    /// <param name="grNr">Datensatz mit dieser GrNr soll gelöscht werden.</param>
    /// <returns>true, wenn Daten geändert wurden.</returns>
    public static bool doDeleteBetriebsstaettenGrpZuord(int grNr) 
    {
        SqlConnection conn = null;
        bool deleted = false;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand deleteCommand = conn.CreateCommand();
            conn.Open();
            // Removes every assignment of the group, not a single row; true if at least one row
            // went.
            deleteCommand.CommandText = @"DELETE Stamm..BetriebsstaettenGrpZuord WHERE GrNr = @GrNr";
            deleteCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            deleteCommand.Parameters["@GrNr"].Value = grNr;
            deleteCommand.Prepare();
            deleted = (deleteCommand.ExecuteNonQuery() > 0);
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Exception bei Methode: doDeleteBetriebsstaettenGrpZuord():\n\n" + ex.ToString());
            throw;
        }
        finally
        {

            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return deleted;
    }
    
    /// <summary>
    /// Löscht die Infos über eine Gruppierung in der Datenbank.
    /// </summary>
    /// <param name="betriebsNr">alle Datensätze mit dieser BetriebsNr sollen gelöscht werden.</param>
    /// <returns>true, wenn Daten geändert wurden.</returns>
    public static bool doDeleteAllBetriebsstaettenGrpZuordByBetriebsNr(String betriebsNr) 
    {
        SqlConnection conn = null;
        bool deleted = false;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand deleteCommand = conn.CreateCommand();
            conn.Open();
            deleteCommand.CommandText = @"DELETE Stamm..BetriebsstaettenGrpZuord WHERE BetriebsNr = @BetriebsNr";
            // NVarChar of length 9, the same declaration as every other BetriebsNr parameter in
            // this class; all groups of this BetriebsNr lose their link to it.
            deleteCommand.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
            deleteCommand.Parameters["@BetriebsNr"].Value = betriebsNr;
            deleteCommand.Prepare();
            deleted = (deleteCommand.ExecuteNonQuery() > 0);
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Exception bei Methode: doDeleteAllBetriebsstaettenGrpZuordByBetriebsNr():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return deleted;
    }
    
    /// <summary>
    /// Löscht die Infos über eine Gruppierung in der Datenbank.
    /// </summary>
    /// <param name="grNr">Datensatz mit dieser GrNr soll gelöscht werden.</param>
    /// <param name="betriebsNr">Datensatz mit dieser BetriebsNr soll gelöscht werden.</param>
    /// <returns>true, wenn Daten geändert wurden.</returns>
    public static bool doDeleteBetriebsstaettenGrpZuordByGrNrBetriebsNr(int grNr, String betriebsNr) 
    {
        SqlConnection conn = null;
        bool deleted = false;

        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand deleteCommand = conn.CreateCommand();
            conn.Open();
            // Both conditions must hold, so at most the one link between this group and this
            // BetriebsNr is removed.
            deleteCommand.CommandText = @"DELETE Stamm..BetriebsstaettenGrpZuord WHERE GrNr = @GrNr AND BetriebsNr = @BetriebsNr";
            deleteCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            deleteCommand.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
            deleteCommand.Parameters["@GrNr"].Value = grNr;
            deleteCommand.Parameters["@BetriebsNr"].Value = betriebsNr;
            deleteCommand.Prepare();
            deleted = (deleteCommand.ExecuteNonQuery() > 0);
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Exception bei Methode: doDeleteBetriebsstaettenGrpZuordByGrNrBetriebsNr():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return deleted;
    }

    #endregion DELETES

    /// <summary>
    /// Speichert / Aktualisiert diesen Datensatz in der Datenbank
    /// </summary>
    /// <returns>true, wenn erfolgreich</returns>
    public bool DoInsertBetriebsstaettenGrpZuord() { return doInsertUpdateBetriebsstaettenGrpZuord(MODE_INSERT); }
    /// <summary>
    /// Both public entry points call the same private method, which differs only in the SQL text.
    /// </summary>
    public bool DoUpdateBetriebsstaettenGrpZuord() { return doInsertUpdateBetriebsstaettenGrpZuord(MODE_UPDATE); }

    private bool doInsertUpdateBetriebsstaettenGrpZuord(byte insertUpdate)
    {
        String query = "";
        SqlConnection Myconn = null;
        bool success = false;

        switch (insertUpdate)
        {
            // Only the two key columns are written; the group name lives in BetriebsstaettenGrp.
            case MODE_INSERT:
                query =
                    @"INSERT INTO Stamm..BetriebsstaettenGrpZuord
                        (GrNr, BetriebsNr)
                      Values
                        (@GrNr, @BetriebsNr)";
                break;
            case MODE_UPDATE:
                // The WHERE clause filters on GrNr and BetriebsNr, so this update affects only
                // the assignment row of this object.
                query =
                    @"UPDATE Stamm..BetriebsstaettenGrpZuord SET
                        GrNr = @GrNr,
                        BetriebsNr = @BetriebsNr
                        WHERE GrNr = @GrNr AND BetriebsNr = @BetriebsNr";
                break;
        }

        try
        {
            Myconn = DBWork.getConnectionForCatalogSTAMM();

            Myconn.Open();
            SqlCommand cmd = new SqlCommand(query, Myconn);
            // Adds the two typed parameters; each name appears twice in the update text, so one
            // value fills both SET and WHERE.
            getSqlCommandParameter(ref cmd);

            // Example: for an object with GrNr 3 and BetriebsNr "X" the update sets GrNr 3 and
            // BetriebsNr "X" where both already match, so it succeeds only when that row exists.
            cmd.Parameters["@GrNr"].Value = grNr;
            cmd.Parameters["@BetriebsNr"].Value = betriebsNr;

            
            // Zero affected rows, for example an update for a pair not in the table, shows a
            // warning box and returns false; database errors throw instead.
            if (cmd.ExecuteNonQuery() > 0)
            {
                success = true;
            }
            else MessageBox.Show("Datensatz wurde nicht gespeichert.", "BetriebsstaettenGrpZuord", MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }
        catch (Exception ex)
        {
            Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateBetriebsstaettenGrpZuord():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (Myconn != null) { Myconn.Close(); Myconn.Dispose(); }
        }
        return success;
    }

    /// <summary>
    /// Shared by insert and update: Int for GrNr and NVarChar 9 for BetriebsNr.
    /// </summary>
    public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
    {
        sqlCmd.Parameters.Add(new SqlParameter("@GrNr", SqlDbType.Int));
        sqlCmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));
    }

    #region SELECTS

    /// <summary>
    /// Ermittelt, ob ein Datensatz für eine übergebene GrNr existiert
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

            // Queries the assignment table, so true means the group has at least one assigned
            // BetriebsNr, not that the group row exists.
            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrpZuord WHERE GrNr = @GrNr";
            selectCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            selectCommand.Parameters["@GrNr"].Value = grNr;
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();

            // Existence is judged by HasRows alone; no row is read.
            exists = r.HasRows;
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
        return exists;
    }

    /// <summary>
    /// Liefert die Bst.-Gruppenzuordnung (n) für eine angegebene GrNr
    /// Liste der BetriebsstaettenGrpZuords
    /// als BetriebsstaettenGrpZuord-Array
    /// </summary>
    public static BetriebsstaettenGrpZuord[] getBetriebsstaettenGrpZuordForGrNr(int grNr)
    {
        SqlConnection conn = null;
        SqlCommand selectCommand = null;
        SqlDataReader r = null;
        try
        {
            conn = DBWork.getConnectionForCatalogSTAMM();
            selectCommand = conn.CreateCommand();
            conn.Open();

            selectCommand.CommandText = @"Select * from Stamm..BetriebsstaettenGrpZuord WHERE GrNr = @GrNr";
            selectCommand.Parameters.Add("@GrNr", SqlDbType.Int);
            selectCommand.Parameters["@GrNr"].Value = grNr;
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();
            ArrayList alOut = new ArrayList();
            while (r.Read())
            {
                // No join is made here, so the group name is passed as an empty string and
                // ToString returns it empty.
                BetriebsstaettenGrpZuord bGrpZuord = new BetriebsstaettenGrpZuord(
                    Tools.getIntField(r, "GrNr"),
                    Tools.getStringField(r, "BetriebsNr"),
                    "");
                alOut.Add(bGrpZuord);
            }
            // No matching rows give an empty array, not null.
            return (BetriebsstaettenGrpZuord[])alOut.ToArray(typeof(BetriebsstaettenGrpZuord));
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Exception bei Methode: getBetriebsstaettenGrpZuordForGrNr():\n\n" + ex.ToString());
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }

    /// <summary>
    /// Liefert die Bst.-Gruppenzuordnung (n) für eine angegebene BetriebsNr
    /// </summary>
    public static ArrayList getAllBetriebsstaettenGrpZuordForBetriebsNrAsArray(String betriebsNr)
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        try
        {
            // Connection aufbauen
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            // The LEFT OUTER JOIN keeps assignments whose GrNr has no row in BetriebsstaettenGrp;
            // their Gruppenname is NULL and is read through Tools.getStringField.
            selectCommand.CommandText = @"SELECT    BSGrpZ.GrNr , BSGrpZ.BetriebsNr , BSGrp.Gruppenname
FROM    Stamm..BetriebsstaettenGrpZuord BSGrpZ
LEFT OUTER JOIN
    Stamm..BetriebsstaettenGrp BSGrp
ON
    BSGrpZ.GrNr = BSGrp.GrNr
WHERE    BetriebsNr = @BetriebsNr";
            selectCommand.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
            selectCommand.Parameters["@BetriebsNr"].Value = betriebsNr;
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();

            ArrayList alOut = new ArrayList();
            while (r.Read())
            {
                int grNr = Tools.getIntField(r, "GrNr");
                String betriebsNrTmp = Tools.getStringField(r, "BetriebsNr");
                String gruppenName = Tools.getStringField(r, "Gruppenname");

                // Each entry is a three-element ArrayList: index 0 GrNr as int, 1 BetriebsNr, 2
                // group name. Example: BetriebsNr "X" in groups 1 and 4 gives two entries, [1,
                // "X", name of 1] and [4, "X", name of 4].
                ArrayList alTmp = new ArrayList();
                alTmp.Add(grNr);
                alTmp.Add(betriebsNrTmp);
                alTmp.Add(gruppenName);
                alOut.Add(alTmp);
            }
            return alOut;
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Fehler beim Ermitteln der Betriebsstättengruppenzuordnung", ex);
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }

    /// <summary>
    /// Liefert die Bst.-Gruppenzuordnung (n) für eine angegebene BetriebsNr
    /// </summary>
    public static BetriebsstaettenGrpZuord[] getAllBetriebsstaettenGrpZuordForBetriebsNrAsObject(String betriebsNr)
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        try
        {
            // Connection aufbauen
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            // Same query as getAllBetriebsstaettenGrpZuordForBetriebsNrAsArray, but the rows
            // become typed objects with the group name filled.
            selectCommand.CommandText = @"SELECT    BSGrpZ.GrNr , BSGrpZ.BetriebsNr , BSGrp.Gruppenname
FROM    Stamm..BetriebsstaettenGrpZuord BSGrpZ
LEFT OUTER JOIN
    Stamm..BetriebsstaettenGrp BSGrp
ON
    BSGrpZ.GrNr = BSGrp.GrNr
WHERE    BetriebsNr = @BetriebsNr";
            selectCommand.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
            selectCommand.Parameters["@BetriebsNr"].Value = betriebsNr;
            selectCommand.Prepare();

            r = selectCommand.ExecuteReader();

            ArrayList alOut = new ArrayList();
            while (r.Read())
            {
                BetriebsstaettenGrpZuord bGrpZuord = new BetriebsstaettenGrpZuord(
                    Tools.getIntField(r, "GrNr"),
                    Tools.getStringField(r, "BetriebsNr"),
                    Tools.getStringField(r, "Gruppenname"));
                alOut.Add(bGrpZuord);
            }
            // No matching rows give an empty array, not null.
            return (BetriebsstaettenGrpZuord[])alOut.ToArray(typeof(BetriebsstaettenGrpZuord));
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Fehler beim Ermitteln der Betriebsstättengruppenzuordnung", ex);
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }

    /// <summary>
    /// Liefert die gesamte Liste der BetriebsstaettenGrpZuords
    /// als BetriebsstaettenGrpZuord-Array
    /// </summary>
    public static BetriebsstaettenGrpZuord[] getAllBetriebsstaettenGrpZuordAsObject()
    {
        SqlConnection conn = null;
        SqlDataReader r = null;
        try
        {
            // Connection aufbauen
            conn = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand selectCommand = conn.CreateCommand();
            conn.Open();

            // Without a WHERE clause every assignment is returned; with no parameters the command
            // runs without Prepare.
            selectCommand.CommandText = @"SELECT    BSGrpZ.GrNr , BSGrpZ.BetriebsNr , BSGrp.Gruppenname
FROM    Stamm..BetriebsstaettenGrpZuord BSGrpZ
LEFT OUTER JOIN
    Stamm..BetriebsstaettenGrp BSGrp
ON
    BSGrpZ.GrNr = BSGrp.GrNr ";

            r = selectCommand.ExecuteReader();
            ArrayList alOut = new ArrayList();

            while (r.Read())
            {
                BetriebsstaettenGrpZuord bGrpZuord = new BetriebsstaettenGrpZuord(
                    Tools.getIntField(r, "GrNr"),
                    Tools.getStringField(r, "BetriebsNr"),
                    Tools.getStringField(r, "Gruppenname"));
                alOut.Add(bGrpZuord);
            }
            // An empty table yields an empty array, not null.
            return (BetriebsstaettenGrpZuord[])alOut.ToArray(typeof(BetriebsstaettenGrpZuord));
        }
        catch (Exception ex)
        {
            Log.getInstance().error("BetriebsstaettenGrpZuord", "Fehler beim Ermitteln der Betriebsstättengruppenzuordnung", ex);
            throw;
        }
        finally
        {
            if (r != null) r.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
        }
    }
    #endregion SELECTS
}
}
