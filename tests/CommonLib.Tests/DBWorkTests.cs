/*
 * Checks that DBWork builds each catalog connection from process-wide server and instance
 * settings, which are read whenever a connection is requested. The test records the current
 * values, switches them and compares the data source, catalog and state of every returned
 * connection. The settings are static and shared with other tests, so the finally block restores
 * the recorded values even when an assertion fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using Xunit;

namespace CommonLib.Tests
{
    public class DBWorkTests
    {
        /// <summary>
        /// Disposes the passed connection after checking it. The expected Closed state shows that
        /// the catalog getters return unopened connections, so these asserts need no reachable
        /// server.
        /// </summary>
        private static void AssertConnection(string dataSource, string catalog, SqlConnection conn)
        {
            using (conn)
            {
                Assert.Equal(dataSource, conn.DataSource);
                Assert.Equal(catalog, conn.Database);
                Assert.Equal(ConnectionState.Closed, conn.State);
            }
        }

        [Fact]
        public void Catalog_connections_follow_server_and_instance_switch()
        {
            string server = DBWork.getDBServerName();
            string instance = DBWork.getDBInstanceName();
            try
            {
                // Standard: die lokale Instanz APOCDNEXTGEN auf diesem Rechner, Windows-Anmeldung
                Assert.Equal(Environment.MachineName + "\\APOCDNEXTGEN", DBWork.getConnectionForCatalogSTAMM().DataSource);
                // With the default settings, the connection string is expected to use Windows
                // authentication (Integrated Security = true).
                Assert.True(new SqlConnectionStringBuilder(DBWork.getConnectionForCatalogSTAMM().ConnectionString).IntegratedSecurity);

                DBWork.setDBServerName("SRV1");
                DBWork.setDBInstanceName("INST1");
                // The data source is the server and instance joined by a backslash, which is the
                // SQL Server named-instance form.
                string ds = "SRV1\\INST1";
                AssertConnection(ds, "STAMM", DBWork.getConnectionForCatalogSTAMM());
                AssertConnection(ds, "MISC", DBWork.getConnectionForCatalogMISC());
                AssertConnection(ds, "KUMUL", DBWork.getConnectionForCatalogKUMUL());
                AssertConnection(ds, "TMPDB", DBWork.getConnectionForCatalogTMPDB());
                AssertConnection(ds, "BENCH", DBWork.getConnectionForCatalogBENCH());
                AssertConnection(ds, "PFLHIMI", DBWork.getConnectionForCatalogPFLHIMI());
                AssertConnection(ds, "ARZNEI", DBWork.getConnectionForCatalogARZNEI());
                AssertConnection(ds, "EREZEPT", DBWork.getConnectionForCatalogEREZEPT());
                AssertConnection(ds, "APOABGLEICH", DBWork.getConnectionForCatalogAPOABGLEICH());
                AssertConnection(ds, "FAKTURA", DBWork.getConnectionForCatalogFAKTURA());
                AssertConnection(ds, "BELEGERFASSUNG", DBWork.getConnectionForCatalogBELEGERFASSUNG());
                AssertConnection(ds, "master", DBWork.getConnectionForCatalogMASTER());
                // Year-bound catalogs append the year to a prefix: APO with 2024 gives APO2024,
                // and IMG with 2023 gives IMG2023.
                AssertConnection(ds, "APO2024", DBWork.getConnectionForCatalogAPO(2024));
                AssertConnection(ds, "IMG2023", DBWork.getConnectionForCatalogIMG(2023));
                AssertConnection(ds, "EREZEPT2024", DBWork.getConnectionForCatalog("EREZEPT2024"));

                // Umschalten wie Benutzer.isPasswortRichtigForBenutzer mit einer MultiInstance
                DBWork.setDBInstanceName("INST2");
                // This time the instance was switched before the server, the reverse of the first
                // switch. The connection must still show SRV2\INST2, because the values are read
                // when the connection is built.
                DBWork.setDBServerName("SRV2");
                AssertConnection("SRV2\\INST2", "STAMM", DBWork.getConnectionForCatalogSTAMM());
                AssertConnection("SRV2\\INST2", "APO2024", DBWork.getConnectionForCatalogAPO(2024));
            }
            finally
            {
                DBWork.setDBServerName(server);
                DBWork.setDBInstanceName(instance);
            }
        }
    }
}
