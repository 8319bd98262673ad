using System;
using De.BradeFen.DBCoreLib;

namespace CommonLib.Tests
{
    /// <summary>
    /// Runs a job with DBWork pointed at a host that can't be resolved, so every SQL Server call
    /// fails at once instead of after the connect timeout; the server name is put back afterwards.
    /// </summary>
    internal static class OhneSqlServer
    {
        public static void Ausfuehren(Action job)
        {
            string server = DBWork.getDBServerName();
            DBWork.setDBServerName("kein-server.invalid");
            try
            {
                job();
            }
            finally
            {
                DBWork.setDBServerName(server);
            }
        }
    }
}
