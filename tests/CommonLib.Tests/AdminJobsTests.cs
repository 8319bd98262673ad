/*
 * xUnit facts for small helper and data classes: password expiry, access rights, server instances,
 * .NET version strings, heartbeat age, the URL check, database stands and the monthly use counter.
 * Most tests build objects directly and assert on returned values. The counter test reaches a
 * private static dictionary by reflection and puts its contents back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online;
using Xunit;

namespace CommonLib.Tests
{
    public class AdminJobsTests
    {
        [Fact]
        public void Password_expires_after_the_period_in_ticks()
        {
            long dreissigTage = TimeSpan.FromDays(30).Ticks;
            // The password was set 10 days ago with a 30-day period given in ticks, and the test
            // expects it to be valid with 19 days left.
            PasswortverwaltungHelper gueltig = new PasswortverwaltungHelper(DateTime.Now.AddDays(-10), dreissigTage);
            Assert.False(gueltig.IsPasswortAbgelaufen());
            Assert.Equal(19, gueltig.WieVieleTageBisPasswortAblauf());

            // After 31.5 days against a 30-day period, the test expects the password to be expired
            // and the remaining count to be -1.
            PasswortverwaltungHelper abgelaufen = new PasswortverwaltungHelper(DateTime.Now.AddDays(-31.5), dreissigTage);
            Assert.True(abgelaufen.IsPasswortAbgelaufen());
            Assert.Equal(-1, abgelaufen.WieVieleTageBisPasswortAblauf());
        }

        [Fact]
        public void Access_right_with_empty_group_list_allows_every_pharmacy_group()
        {
            // An empty group list with execution allowed counts as access to all groups, while a
            // list naming group 3 does not.
            ZugriffsrechtsInfo alle = new ZugriffsrechtsInfo(7, true, new List<int>());
            Assert.True(alle.areAllApothekengruppenAllowed());
            Assert.False(new ZugriffsrechtsInfo(7, true, new List<int> { 3 }).areAllApothekengruppenAllowed());

            // Once execution is switched off, even the empty list no longer allows all groups.
            alle.IsExecutingAllowed = false;
            Assert.False(alle.areAllApothekengruppenAllowed());
        }

        [Fact]
        public void MultiInstance_gives_login_text_and_grid_rows()
        {
            MultiInstance aktiv = new MultiInstance("SQLEXPRESS", "SRV01", "Filiale", true, new DateTime(2024, 3, 1));
            MultiInstance inaktiv = new MultiInstance("ALT", "SRV02", "alt", false, new DateTime(2023, 1, 1));
            // The login string is the server name, a backslash and the instance name.
            Assert.Equal("SRV01\\SQLEXPRESS", aktiv.getAnmeldeString());

            DataTable dt = new MultiInstanceData(new List<MultiInstance> { aktiv, inaktiv }).getDataTable();
            Assert.Equal(2, dt.Rows.Count);
            // An active instance shows "JA" in IsAktiv, and an inactive one gets DBNull rather
            // than an empty string.
            Assert.Equal("JA", dt.Rows[0]["IsAktiv"]);
            Assert.Equal("SRV01", dt.Rows[0]["ServerName"]);
            Assert.Equal(DBNull.Value, dt.Rows[1]["IsAktiv"]);
        }

        [Fact]
        public void DotNetVersion_reads_the_first_six_characters()
        {
            // "4.6.01586" gives 4601, the value the test expects from its first six characters,
            // "4.6.01"; the shorter "4.8" gives 0.
            Assert.Equal(4601, new DotNetVersion("C:\\", "4.6", "4.6.01586", 394802).getVersionAsLong());
            Assert.Equal(0, new DotNetVersion("C:\\", "4.8", "4.8", 528040).getVersionAsLong());
        }

        [Fact]
        public void HeartBeat_stops_beating_after_seven_minutes()
        {
            DateTime jetzt = new DateTime(2024, 3, 15, 11, 0, 0);
            Assert.False(new HeartBeat(1, "WS1", jetzt.AddMinutes(-10), jetzt).isBeating());
            // Exactly seven minutes old already counts as not beating, while five minutes still
            // counts as beating.
            Assert.False(new HeartBeat(1, "WS1", jetzt.AddMinutes(-7), jetzt).isBeating());
            Assert.True(new HeartBeat(1, "WS1", jetzt.AddMinutes(-5), jetzt).isBeating());
        }

        [Fact]
        public void Url_check_is_necessary_when_no_database_answers()
        {
            // Inside OhneSqlServer.Ausfuehren, the test expects IsCheckNecessary to return true.
            OhneSqlServer.Ausfuehren(() =>
            {
                Assert.True(CheckUrlSecurity.IsCheckNecessary());
            });
        }

        [Fact]
        public void DatenbankenUpdate_keeps_one_stand_per_database()
        {
            DatenbankenUpdate update = new DatenbankenUpdate();
            update.addDatabase("ATC", 20240101);
            Assert.Equal(20240101, update.getDicOfDatabases()["ATC"]);
        }

        /// <summary>The counts are process-wide: what was counted before is put back afterwards.</summary>
        [Fact]
        public void MonthlyUseCounter_counts_per_function()
        {
            // The counts live in the private static field dic, keyed by function number, so the
            // test reads them by reflection.
            var zaehler = (Dictionary<int, int>)typeof(MonthlyUseCounter).GetField("dic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var vorher = new Dictionary<int, int>(zaehler);
            // Clearing first means the expected text depends only on the three adds below.
            zaehler.Clear();
            try
            {
                MonthlyUseCounter.add(5);
                MonthlyUseCounter.add(5);
                MonthlyUseCounter.add(7);
                // Function 5 was added twice and function 7 once, giving one line each in that
                // order, each ending in Environment.NewLine.
                Assert.Equal("FuncNr: 5  Cnt: 2" + Environment.NewLine + "FuncNr: 7  Cnt: 1" + Environment.NewLine, MonthlyUseCounter.getInfo());
            }
            finally
            {
                // Restores the counts found before the test, so other code in the process sees
                // them unchanged.
                zaehler.Clear();
                foreach (KeyValuePair<int, int> paar in vorher)
                    zaehler.Add(paar.Key, paar.Value);
            }
        }
    }
}
