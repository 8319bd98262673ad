/*
 * Saves and restores the layout of a DevExpress grid's focused view as a binary row in
 * stamm..GridLayoutV1, keyed by grid name and user name. save, restore, isExisting and delete use
 * the user name captured at construction, while SaveFor and DeleteFor take the user as an
 * argument. Saving is delete-then-insert, so each grid and user pair keeps one current row, and
 * restore does nothing when no row exists. Each method opens and closes its own connection, and
 * errors are logged and rethrown.
 */
using De.BradeFen.DBCoreLib;
using DevExpress.XtraGrid;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace De.BradeFen.CommonLib.Objects
{
    public class GridLayout
    {
        /// <summary>
        /// grid.Name is the table key, so two grids with the same Name share one saved layout per
        /// user.
        /// </summary>
        private GridControl grid;

        // Zwischenspeicher
        private string benutzerName;

        /// <summary>
        /// The user name read once in the constructor.
        /// </summary>
        public string BenutzerName
        {
            get { return benutzerName; }
        }

        /// <summary>
        /// The configured user is read here only once, so later changes to it do not affect this
        /// instance.
        /// </summary>
        public GridLayout(GridControl grid)
        {
            this.grid = grid;
            this.benutzerName = Konfiguration.getBenutzer().BenutzerName;
        }

        // Sichert das aktuelle Grid
        public void save()
        {
            // Existiert das Layout bereits => dann löschen
            if (isExisting()) delete();

            MemoryStream stream = null;
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                // Grid als Stream speichern
                stream = new MemoryStream();
                // Serializes only the currently focused view, not every view of the grid.
                grid.FocusedView.SaveLayoutToStream(stream);
                // Resets the position after writing; ToArray below copies the whole buffer
                // whatever the position.
                stream.Seek(0, SeekOrigin.Begin);

                // Byte-Array und Stream-Länge abfragen
                byte[] byteData = stream.ToArray();
                int dataSize = byteData.Length;

                // DB-Verbindung öffnen
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();

                // INSERT anlegen
                cmd.CommandText = "INSERT INTO stamm..GridLayoutV1 VALUES (@GridName, @BenutzerName, @ByteData, @DataSize, getDate())";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                // The VarBinary size is set to the exact byte count so Prepare accepts the
                // parameter and the layout is sent uncut.
                cmd.Parameters.Add("@ByteData", SqlDbType.VarBinary, byteData.Length);
                cmd.Parameters.Add("@DataSize", SqlDbType.Int);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzerName;
                cmd.Parameters["@ByteData"].Value = byteData;
                cmd.Parameters["@DataSize"].Value = dataSize;
                cmd.Prepare();

                // INSERT jetzt ausführen
                cmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // The log entry names the grid and user. The exception is then thrown on to the
                // caller.
                Log.getInstance().error(this, "Das Layout des Grid '" + grid.Name + "' für Benutzer '" + benutzerName + "' kann NICHT speichern!", err);
                throw err; // Exception weiterwerfen
            }
            finally
            {
                if (connection != null) { connection.Close(); connection.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
            }
        }

        /// <summary>
        /// Same as save, but for the given user instead of the stored one. DeleteFor always runs
        /// first, so no existence check is needed.
        /// </summary>
        public void SaveFor(string benutzer)
        {
            // Existiert das Layout bereits => dann löschen
            DeleteFor(benutzer);

            MemoryStream stream = null;
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                // Grid als Stream speichern
                stream = new MemoryStream();
                grid.FocusedView.SaveLayoutToStream(stream);
                stream.Seek(0, SeekOrigin.Begin);

                // Byte-Array und Stream-Länge abfragen
                byte[] byteData = stream.ToArray();
                int dataSize = byteData.Length;

                // DB-Verbindung öffnen
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();

                // INSERT anlegen
                cmd.CommandText = "INSERT INTO stamm..GridLayoutV1 VALUES (@GridName, @BenutzerName, @ByteData, @DataSize, getDate())";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@ByteData", SqlDbType.VarBinary, byteData.Length);
                cmd.Parameters.Add("@DataSize", SqlDbType.Int);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzer;
                cmd.Parameters["@ByteData"].Value = byteData;
                cmd.Parameters["@DataSize"].Value = dataSize;
                cmd.Prepare();

                // INSERT jetzt ausführen
                cmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                Log.getInstance().error(this, "Das Layout des Grid '" + grid.Name + "' für Benutzer '" + benutzer + "' kann NICHT speichern!", err);
                throw err; // Exception weiterwerfen
            }
            finally
            {
                if (connection != null) { connection.Close(); connection.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
            }
        }

        // Stellt ein gesichertes Layout des Grids wieder her!
        public void restore()
        {
            // Prüfe, ob Layout gesichert wurde
            if (!isExisting()) return;

            MemoryStream stream = null;
            SqlConnection connection = null;
            SqlDataReader reader = null;

            // This path runs only when isExisting found a row, but the row is checked again via
            // HasRows because it could be gone by now.
            try
            {
                // DB-Verbindung öffnen
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();

                // SELECT anlegen
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandText = "SELECT * FROM stamm..GridLayoutV1 WHERE GridName = @GridName AND BenutzerName = @BenutzerName";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzerName;
                cmd.Prepare();

                // SELECT anlegen
                reader = cmd.ExecuteReader();

                // Only the first matching row is read. If save's delete-then-insert ever left more
                // than one row, the others are ignored.
                if (reader.HasRows)
                {
                    int byteDataOrdinal = reader.GetOrdinal("ByteData");
                    int dataSizeOrdinal = reader.GetOrdinal("DataSize");

                    reader.Read();

                    // The stored DataSize sizes the buffer, so a row saved with DataSize 2048
                    // restores from a 2048-byte array.
                    int dataSize = reader.GetInt32(dataSizeOrdinal);
                    byte[] byteData = new byte[dataSize];

                    // Byte Array "holen"
                    reader.GetBytes(byteDataOrdinal, 0, byteData, 0, dataSize);

                    // MemoryStream erstellen
                    stream = new MemoryStream(byteData);

                    // Grid wieder herstellen
                    grid.FocusedView.RestoreLayoutFromStream(stream);
                    // Runs after the layout is applied.
                    stream.Seek(0, SeekOrigin.Begin);
                }
            }
            catch (Exception err)
            {
                Log.getInstance().error(this, "Das Layout des Grid '" + grid.Name + "' für Benutzer '" + benutzerName + "' kann NICHT geladen werden!", err);
                throw err; // Exception weiterwerfen
            }
            finally
            {
                if (reader != null) { reader.Close(); reader.Dispose(); }
                if (connection != null) { connection.Close(); connection.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
            }
        }

        /// <summary>
        /// Counts rows for this grid and stored user, returning true for one or more. Errors are
        /// logged and rethrown rather than reported as false.
        /// </summary>
        public bool isExisting()
        {
            SqlConnection connection = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();

                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..GridLayoutV1 WHERE GridName = @GridName AND BenutzerName = @BenutzerName";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzerName;
                cmd.Prepare();

                // ExecuteScalar returns the single COUNT(*) value, which Convert.ToInt32 turns
                // into an int.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler bei Methode IsExisting() für GridName:  " + grid.Name + " Benutzername: " + benutzerName, e);
                throw;
            }
            finally
            {
                if (connection != null) { connection.Close(); connection.Dispose(); }
            }
        }

        // Löscht ein vorhandenes Layout
        public void delete()
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();

                cmd.CommandText = "DELETE FROM stamm..GridLayoutV1 WHERE GridName = @GridName AND BenutzerName = @BenutzerName";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzerName;
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete() für GridName: " + grid.Name + " Benutzername: " + benutzerName, e);
                throw;
            }
            finally
            {
                if (connection != null) { connection.Close(); connection.Dispose(); }
            }
        }

        /// <summary>
        /// Same statement as delete but for the given user. Its log message still names delete().
        /// </summary>
        public void DeleteFor(string benutzer)
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();

                cmd.CommandText = "DELETE FROM stamm..GridLayoutV1 WHERE GridName = @GridName AND BenutzerName = @BenutzerName";
                cmd.Parameters.Add("@GridName", SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@BenutzerName", SqlDbType.VarChar, 40);
                cmd.Parameters["@GridName"].Value = grid.Name;
                cmd.Parameters["@BenutzerName"].Value = benutzer;
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete() für GridName: " + grid.Name + " Benutzername: " + benutzer, e);
                throw;
            }
            finally
            {
                if (connection != null) { connection.Close(); connection.Dispose(); }
            }
        }
    }
}
