/*
 * Maps rows of the AugeHistorie table in the EREZEPT catalog, where each object holds one recorded
 * IsAuge flag for an ERezeptId together with a user and a time. The static Delete and
 * GetAlleAugeHistorieFuer work on all rows of one ERezeptId, while Insert writes the current
 * instance as a new row. Every database method opens its own connection, logs any exception under
 * TABLENAME, rethrows it and closes the connection in finally. Equals and GetHashCode both cover
 * all four properties.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities {
  public class AugeHistorie {
    ///<summary>TABELLENNAME</summary>
    public const string TABLENAME = "AugeHistorie";

    public string ERezeptId { get; set; }
    public bool IsAuge { get; set; }
    public string CreateUser { get; set; }
    public DateTime CreateDate { get; set; }

    public AugeHistorie() {
      // Default-Konstruktor
    }
    /// <summary>
    /// Leaves CreateDate at DateTime.MinValue; Insert does not read it, because the row's time
    /// comes from the server.
    /// </summary>
    public AugeHistorie(string eRezeptId, bool isAuge, string createUser) {
      this.ERezeptId = eRezeptId;
      this.IsAuge = isAuge;
      this.CreateUser = createUser;
    }
    /// <summary>
    /// GetAlleAugeHistorieFuer uses this constructor to carry the stored CreateDate back into the
    /// object.
    /// </summary>
    public AugeHistorie(string eRezeptId, bool isAuge, string createUser, DateTime createDate) {
      this.ERezeptId = eRezeptId;
      this.IsAuge = isAuge;
      this.CreateUser = createUser;
      this.CreateDate = createDate;
    }
    /// <summary>
    /// Removes every row for the given ERezeptId; when none match, the statement affects zero rows
    /// and raises no exception.
    /// </summary>
    public static void Delete(string eRezeptId) {
      SqlConnection con = null;
      SqlCommand cmd = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        cmd.CommandText = "DELETE FROM AugeHistorie WHERE ERezeptId = @eRezeptId";
        // Prepare needs an explicit size for variable-length parameters, hence the 22 given here
        // and in the other methods.
        cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
        cmd.Parameters["@eRezeptId"].Value = eRezeptId;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error(TABLENAME, "Exception bei Methode: Delete():\n\n" + ex.ToString());
        // The bare throw rethrows the original exception with its stack trace once it has been
        // logged.
        throw;
      }
      finally {
        // Close and Dispose run on success and on failure; con is still null only if getting the
        // connection failed.
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    public void Insert() {
      SqlConnection con = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalog("EREZEPT");
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        cmd.CommandTimeout = 240;
        // No column list is given, so the values must follow the table's column order; the fourth
        // value is the server time from getDate(), so the CreateDate property is never written.
        cmd.CommandText = "INSERT INTO AugeHistorie VALUES (@ERezeptId, @IsAuge, @CreateUser, getDate())";
        cmd.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
        cmd.Parameters.Add("@IsAuge", SqlDbType.Bit);
        cmd.Parameters.Add("@CreateUser", SqlDbType.VarChar, 40);
        cmd.Parameters["@ERezeptId"].Value = ERezeptId;
        cmd.Parameters["@IsAuge"].Value = IsAuge;
        cmd.Parameters["@CreateUser"].Value = CreateUser;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      } catch (Exception ex) {
        Log.getInstance().error(TABLENAME, "Fehler beim INSERT EREZEPT.."+TABLENAME+".", ex);
        throw;
      }
      finally {
        if (con != null) {
          con.Close();
          con.Dispose();
        }
      }
    }
    public static List<AugeHistorie> GetAlleAugeHistorieFuer(string eRezeptId) {
      List<AugeHistorie> result = new List<AugeHistorie>();
      SqlConnection con = null;
      SqlCommand cmd = null;
      SqlDataReader reader = null;
      try {
        con = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogEREZEPT();
        cmd = con.CreateCommand();
        con.Open();
        // All returned rows share the filtered ERezeptId, so the id is not selected and each
        // object takes it from the parameter instead.
        cmd.CommandText = "SELECT IsAuge, CreateUser, CreateDate FROM AugeHistorie WHERE ERezeptId = @eRezeptId ORDER BY ERezeptId ASC";
        cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
        cmd.Parameters["@eRezeptId"].Value = eRezeptId;
        cmd.Prepare();
        reader = cmd.ExecuteReader();
        int colIsAuge = reader.GetOrdinal("IsAuge");
        int colCreateUser = reader.GetOrdinal("CreateUser");
        int colCreateDate = reader.GetOrdinal("CreateDate");
        while (reader.Read()) {
          // A NULL in CreateUser or CreateDate makes the typed getter throw, which ends in the
          // catch block and is rethrown.
          AugeHistorie augeHistorie = new AugeHistorie(eRezeptId,
                                                       reader.GetBoolean(colIsAuge),
                                                       reader.GetString(colCreateUser),
                                                       reader.GetDateTime(colCreateDate));
          result.Add(augeHistorie);
        }
        return result;
      } catch (Exception ex) {
        Log.getInstance().error(TABLENAME, "Exception bei Methode: GetAlleAugeHistorieFuer():\n\n" + ex.ToString());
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

    public override string ToString() {
      /* Berücksichtigt alle Membervariablen. */
      return "AugeHistorie [ERezeptId=" + ERezeptId + ", IsAuge=" + IsAuge + ", CreateUser=" + CreateUser + ", CreateDate=" + CreateDate + "]";
    }
    public override bool Equals(object obj) {
      return (obj is AugeHistorie augeHistorie) &&
             (ERezeptId == augeHistorie.ERezeptId) &&
             (IsAuge == augeHistorie.IsAuge) &&
             (CreateUser == augeHistorie.CreateUser) &&
             (CreateDate == augeHistorie.CreateDate);
    }
    /// <summary>
    /// Combines the same four properties that Equals compares, so equal objects get equal codes;
    /// the multiplications rely on unchecked arithmetic to wrap on overflow.
    /// </summary>
    public override int GetHashCode() {
      int hashCode = 1616579275;
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ERezeptId);
      hashCode = hashCode * -1521134295 + IsAuge.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CreateUser);
      hashCode = hashCode * -1521134295 + CreateDate.GetHashCode();
      return hashCode;
    }
  }
}
