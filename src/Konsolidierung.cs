/*
 * Keeps a list of database catalog names in stamm..Konsolidierung and later drops those that have
 * become empty. A single shared instance, created on the first getInstance call, offers
 * AddSchemaName and DeleteSchemaName to maintain the list and KonsolidiereDatenbanken to process
 * it. A processing pass checks every listed catalog that exists: APO catalogs through
 * Rezeptdaten.isEmpty and IMG catalogs through TiffImage.isEmpty. An empty catalog is dropped
 * before its name is removed, and a non-empty one only loses its list entry. Each method opens and
 * closes its own connection to the STAMM catalog.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects
{
    public class Konsolidierung
    {
        private static Konsolidierung konsolidierung;

        public static Konsolidierung getInstance()
        {
            if (konsolidierung == null)
            {
                konsolidierung = new Konsolidierung();
            }
            return konsolidierung;
        }
        private Konsolidierung()
        {

        }

        /// <summary>
        /// Reads the whole list just to count it, so every call costs one full query.
        /// </summary>
        public int getAnzahlZuKonsolidierendeSchemen()
        {
            return getKonsolidierungsSchemaListe().Count;
        }

        /// <summary>
        /// Returns the names in the order the reader delivers them; an empty table gives an empty
        /// list.
        /// </summary>
        private List<String> getKonsolidierungsSchemaListe()
        {
            List<String> konsolidierungsListe = new List<String>();
            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = DBWork.getConnectionForCatalogSTAMM();
                Command = Conn.CreateCommand();
                Conn.Open();
                Command.CommandText = "SELECT SchemaName FROM "
                                               + "stamm..Konsolidierung";
                Command.Prepare();
                SqlDataReader reader = Command.ExecuteReader();
                int i_schemaName = reader.GetOrdinal("SchemaName");

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string schemaName = reader.GetString(i_schemaName);
                        konsolidierungsListe.Add(schemaName);
                    }
                }
                return konsolidierungsListe;
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }
        public void AddSchemaName(String schemaName)
        {
            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = DBWork.getConnectionForCatalogSTAMM();
                Command = Conn.CreateCommand();
                Conn.Open();
                // An upsert in one batch: an existing name gets its CreateDate set to the server
                // time, and a new name is inserted with it; the INSERT lists no columns, so the
                // table must have exactly the name and date columns in that order.
                Command.CommandText = "IF EXISTS (SELECT * FROM Konsolidierung WHERE SchemaName = @schemaName)";
                Command.CommandText += "    UPDATE Konsolidierung"
                                       + " SET CreateDate = getDate() WHERE SchemaName = @schemaName";
                Command.CommandText += "  ELSE";
                Command.CommandText += "    INSERT INTO Konsolidierung"
                                    + " VALUES (@schemaName, getDate())";

                // Declared as VarChar with size 32, so at most 32 characters of a longer name are
                // sent.
                Command.Parameters.Add("@schemaName", System.Data.SqlDbType.VarChar, 32);
                Command.Parameters["@schemaName"].Value = schemaName;
                Command.Prepare();
                Command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The error is only logged and not rethrown, so callers cannot tell whether the
                // name was stored.
                Log.getInstance().error(this, "Exception beim Insert des SchemaNames: '" + schemaName + "' in stamm..Konsolidierung!", e);
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        public void DeleteSchemaName(String schemaName)
        {
            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = DBWork.getConnectionForCatalogSTAMM();
                Command = Conn.CreateCommand();
                Conn.Open();
                Command.CommandText = "DELETE FROM Konsolidierung"
                                    + " WHERE SchemaName = @schemaName";

                Command.Parameters.Add("@schemaName", System.Data.SqlDbType.VarChar, 32);
                Command.Parameters["@schemaName"].Value = schemaName;
                Command.Prepare();
                Command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // As in AddSchemaName, the error is logged and swallowed.
                Log.getInstance().error(this, "Exception beim Delete des SchemaNames: '" + schemaName + "' in stamm..Konsolidierung!", e);
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Names whose catalog no longer exists, and names with neither the APO nor the IMG prefix,
        /// stay in the list unchanged.
        /// </summary>
        public void KonsolidiereDatenbanken()
        {
            List<String> konsolList = getKonsolidierungsSchemaListe();
            foreach (String schemaName in konsolList)
            {
                Log.getInstance().debug(this, "Konsolidiere Schema: '" + schemaName + "'");
                if (DBWork.isDatabaseCatalogExisting(schemaName))
                {
                    // Leere Datenbanken
                    if (schemaName.StartsWith("APO"))
                    {
                        // A non-empty APO catalog is kept, but its name is still removed from the
                        // list, so it is not checked again unless it is added anew.
                        bool isEmpty = Rezeptdaten.isEmpty(schemaName);
                        if (isEmpty)
                        {
                            try
                            {
                                // The name is removed only after the drop succeeds; if the drop
                                // throws, the error is logged at debug level and the name stays
                                // listed for the next pass.
                                DBWork.DropDatabaseCatalog(schemaName);
                                DeleteSchemaName(schemaName);
                                Log.getInstance().debug(this, "Schema gelöscht!");
                            }
                            catch (Exception e)
                            {
                                Log.getInstance().debug(this, "Exception beim DROP DATABASE: '" + schemaName + "'", e);
                            }
                        }
                        else
                        {
                            DeleteSchemaName(schemaName);
                            Log.getInstance().debug(this, "Schema besteht weiter!");
                        }
                    }
                    // Leere Datenbanken
                    if (schemaName.StartsWith("IMG"))
                    {
                        // IMG catalogs follow the same rules, with TiffImage.isEmpty deciding
                        // whether the catalog is dropped.
                        bool isEmpty = TiffImage.isEmpty(schemaName);
                        if (isEmpty)
                        {
                            try
                            {
                                DBWork.DropDatabaseCatalog(schemaName);
                                DeleteSchemaName(schemaName);
                                Log.getInstance().debug(this, "Schema gelöscht!");
                            }
                            catch (Exception e)
                            {
                                Log.getInstance().debug(this, "Exception beim DROP DATABASE: '" + schemaName + "'", e);
                            }
                        }
                        else
                        {
                            DeleteSchemaName(schemaName);
                            Log.getInstance().debug(this, "Schema besteht weiter!");
                        }
                    }
                }
            }
        }
    }
}
