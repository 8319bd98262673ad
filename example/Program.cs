using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer;
using De.BradeFen.DBCoreLib;

// A caller of the library: sets up the log and the SQL Server (first argument "server[\instance]",
// default this machine), shows the returns overview of a base64-zipped payload of the online
// service, then lists the pharmacies of STAMM.
class Program
{
    static void Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(Path.Combine(dir, "log"));
        Log.getInstance(Path.Combine(dir, "log"));
        if (args.Length > 0)
        {
            string[] teile = args[0].Split('\\');
            DBWork.setDBServerName(teile[0]);
            if (teile.Length > 1)
                DBWork.setDBInstanceName(teile[1]);
        }

        string payload = File.ReadAllText(Path.Combine(dir, "uebersicht.b64"));
        RuecklaeuferDaten daten = new RuecklaeuferDaten(payload, null, null, null, null, null, 202403, true, new List<PrivatePublicOnlineKey>(), false);
        Console.WriteLine("Rückläufer der Apotheke 301234561:");
        foreach (DataRow row in daten.getDataTableUebersicht(301234561).Rows)
            Console.WriteLine("  {0,-10} RL: {1}  offen: {2}  Brutto RL: {3:n2} EUR", row["Monat"], row["AnzahlRL"], row["OffenRL"], row["GesamtBruttoRL"]);

        Console.WriteLine("Apotheken in STAMM ({0}\\{1}):", DBWork.getDBServerName(), DBWork.getDBInstanceName());
        try
        {
            foreach (Apotheke apotheke in Apotheke.getAlleApotheken())
                Console.WriteLine("  " + apotheke.ApoIK + " " + apotheke.ApoName);
        }
        catch (Exception e)
        {
            Console.WriteLine("  SQL-Fehler: " + e.Message.Split('\n')[0].Trim());
        }
    }
}
