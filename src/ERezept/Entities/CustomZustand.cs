/*
 * Maintains the CustomZustand table in the EREZEPT catalog, a list of free status texts that are
 * each identified by an integer Id. Rows are added by text, deleted by Id or by text, listed
 * sorted by text and checked for an existing text. Each method opens its own connection, logs and
 * rethrows any exception, and closes the connection in finally. Objects compare equal by Id alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities {
  public class CustomZustand {
    public int customZustandsId {
      get;
      set;
    }
    public string zustandsText {
      get;
      set;
    }
    /// <summary>
    /// Deletes the row whose Id equals this object's customZustandsId, running the same statement
    /// as the static Delete(int).
    /// </summary>
    public void Delete() {
      SqlConnection con = null;
      SqlCommand cmd = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        cmd.CommandText = "DELETE FROM CustomZustand WHERE Id = @id";
        cmd.Parameters.Add("@id", SqlDbType.Int);
        cmd.Parameters["@id"].Value = customZustandsId;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error(this, "Exception bei Methode: Delete():\n\n" + ex.ToString());
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    /// <summary>
    /// Static form of Delete for callers that hold only the Id; an Id with no row deletes nothing.
    /// </summary>
    public static void Delete(int id) {
      SqlConnection con = null;
      SqlCommand cmd = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        cmd.CommandText = "DELETE FROM CustomZustand WHERE Id = @id";
        cmd.Parameters.Add("@id", SqlDbType.Int);
        cmd.Parameters["@id"].Value = id;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error("CustomZustand", "Exception bei Methode: Delete()", ex);
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    /// <summary>
    /// Removes every row with exactly this text, however many Ids share it.
    /// </summary>
    public static void DeleteByName(string zustandsText) {
      SqlConnection con = null;
      SqlCommand cmd = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        cmd.CommandText = "DELETE FROM CustomZustand WHERE ZustandText = @zustandText";
        cmd.Parameters.Add("@zustandText", SqlDbType.VarChar, 64);
        cmd.Parameters["@zustandText"].Value = zustandsText;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error("CustomZustand", "Exception bei Methode: DeleteByName():\n\n" + ex.ToString());
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    /// <summary>
    /// Only ZustandText is supplied and the Id is left to the database, so a new row's Id is known
    /// only by reading it back, for example through GetAlleCustomZustaende.
    /// </summary>
    public static void Insert(string zustandText) {
      SqlConnection con = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        cmd.CommandTimeout = 240;
        cmd.CommandText = "INSERT INTO CustomZustand (ZustandText) VALUES (@ZustandText)";
        cmd.Parameters.Add("@ZustandText", SqlDbType.VarChar, 64);
        // Texts longer than 63 characters are cut to their first 63, so a 70-character text is
        // stored as characters 0 to 62; a null text throws at Length and ends in the catch block.
        cmd.Parameters["@ZustandText"].Value = (zustandText.Length > 63) ? zustandText.Substring(0, 63) : zustandText;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error("CustomZustand", "Fehler beim INSERT CustomZustand.", ex);
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    public static List<CustomZustand> GetAlleCustomZustaende() {
      SqlConnection con = null;
      SqlCommand cmd = null;
      List<CustomZustand> zustaende = new List<CustomZustand>();
      SqlDataReader reader = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        // The column order from SELECT * does not matter here, because the ordinals are looked up
        // by name just below.
        cmd.CommandText = "SELECT * FROM CustomZustand ORDER BY ZustandText ASC";
        cmd.Prepare();
        reader = cmd.ExecuteReader();
        int colId = reader.GetOrdinal("Id");
        int colZustandText = reader.GetOrdinal("ZustandText");
        // With no rows the loop is skipped and an empty list is returned.
        while (reader.Read()) {
          CustomZustand customZustand = new CustomZustand();
          customZustand.customZustandsId = reader.GetInt32(colId);
          customZustand.zustandsText = reader.GetString(colZustandText);
          zustaende.Add(customZustand);
        }
        return zustaende;
      } catch (Exception ex) {
        Log.getInstance().error("CustomZustand", "Exception bei Methode: GetAlleCustomZustaende():\n\n" + ex.ToString());
        throw;
      }
      finally {
        if (reader != null) {
          reader.Close();
          reader.Dispose();
        }
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    public static bool IsExistingZustandText(string zustandText) {
      SqlConnection con = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        // Counts exact matches of the text; any count above zero means the text already exists.
        cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM CustomZustand WHERE ZustandText = @zustandText";
        cmd.Parameters.Add("@zustandText", SqlDbType.VarChar, 64);
        cmd.Parameters["@zustandText"].Value = zustandText;
        cmd.Prepare();
        // ExecuteScalar returns the single COUNT value, which is converted to int before the
        // comparison.
        return (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
      } catch (Exception ex) {
        Log.getInstance().error("CustomZustand", "Fehler bei Methode IsExistingZustandText() für:  " + zustandText, ex);
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    /// <summary>
    /// Returns the text alone, for example for display in a list; it is null when zustandsText was
    /// never set.
    /// </summary>
    public override string ToString() {
      return zustandsText;
    }
    /// <summary>
    /// Only customZustandsId is compared, so two objects with the same Id but different texts are
    /// equal.
    /// </summary>
    public override bool Equals(object obj) {
      CustomZustand customZustand = obj as CustomZustand;
      return (customZustand != null) &&
             (customZustandsId == customZustand.customZustandsId);
    }
    /// <summary>
    /// Hashes the Id alone, which matches Equals.
    /// </summary>
    public override int GetHashCode() {
      return -1443386217 + customZustandsId.GetHashCode();
    }
  }
}
