/*
 * Parses every string resource of CommonLib with the T-SQL 160 parser and collects all errors, so
 * one run reports each broken script. It then compares the INSERT statements built by several
 * record classes with the CREATE script of their table. The column count comes from the first
 * CREATE TABLE in the resource, leaving out identity and computed columns. The value count comes
 * from the first VALUES row of the first statement of the insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Datenuebernahme;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace CommonLib.Tests
{
    public class ResourceScriptTests
    {
        private static readonly ResourceManager RESOURCES =
            new ResourceManager("de.bradefen.commonlib.Properties.Resources", typeof(De.BradeFen.CommonLib.Log).Assembly);

        /// <summary>
        /// true turns on quoted identifiers, so double-quoted names parse as identifiers; errors
        /// come back through the out list instead of being thrown.
        /// </summary>
        private static TSqlFragment parse(string sql, out IList<ParseError> errors)
        {
            using (StringReader reader = new StringReader(sql))
            {
                return new TSql160Parser(true).Parse(reader, out errors);
            }
        }

        [Fact]
        public void Every_resource_script_is_valid_TSql()
        {
            List<string> fehler = new List<string>();
            int anzahl = 0;
            // Asks for the invariant culture with createIfNotExists and tryParents both true, so
            // the neutral resources are loaded.
            foreach (DictionaryEntry entry in RESOURCES.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                // Non-string entries such as binary resources are skipped and not counted.
                if (!(entry.Value is string sql))
                    continue;
                anzahl++;
                // Markers that stand where only the caller's text parses get a text like the callers'.
                sql = sql.Replace("###OHNE_VORPRUEFUNG###", "").Replace("###FILTER###", "")
                         .Replace("###JJMM_BETWEEN###", "BETWEEN 2401 AND 2412");
                parse(sql, out IList<ParseError> errors);
                // Each error carries the resource key and its line and column, so the failure
                // message names every script at once.
                fehler.AddRange(errors.Select(e => entry.Key + "(" + e.Line + "," + e.Column + "): " + e.Message));
            }
            // An empty resource set would let the error check below pass without checking
            // anything.
            Assert.True(anzahl > 0, "keine Skripte in den Ressourcen");
            Assert.True(fehler.Count == 0, string.Join("\n", fehler));
        }

        /// <summary>
        /// Only the first CREATE TABLE met during the walk is kept, so a script with several tables
        /// is measured by its first one.
        /// </summary>
        private class CreateTableFinder : TSqlFragmentVisitor
        {
            public CreateTableStatement Found;
            public override void Visit(CreateTableStatement node) { if (Found == null) Found = node; }
        }

        // Columns an INSERT ... VALUES without column list has to fill: identity and computed columns are left out.
        private static int getSpaltenAnzahl(string resourceName)
        {
            // Parse errors are ignored here because Every_resource_script_is_valid_TSql already
            // reports them.
            TSqlFragment script = parse(RESOURCES.GetString(resourceName), out _);
            CreateTableFinder finder = new CreateTableFinder();
            script.Accept(finder);
            Assert.True(finder.Found != null, resourceName + " erzeugt keine Tabelle");
            return finder.Found.Definition.ColumnDefinitions.Count(c => c.IdentityOptions == null && c.ComputedColumnExpression == null);
        }

        private static int getWerteAnzahl(string insert)
        {
            TSqlFragment fragment = parse(insert, out IList<ParseError> errors);
            Assert.True(errors.Count == 0, insert);
            // Expects the insert to be the only statement of the first batch; any other shape
            // fails with an InvalidCastException.
            InsertStatement statement = (InsertStatement)((TSqlScript)fragment).Batches[0].Statements[0];
            return ((ValuesInsertSource)statement.InsertSpecification.InsertSource).RowValues[0].ColumnValues.Count;
        }

        /// <summary>
        /// Builds anzahl fields of "0" joined by ';' and overrides the given indexes, e.g.
        /// felder(3, (1, "x")) gives "0;x;0"; an index at or beyond anzahl throws.
        /// </summary>
        private static string felder(int anzahl, params (int index, string wert)[] werte)
        {
            string[] f = Enumerable.Repeat("0", anzahl).ToArray();
            foreach ((int index, string wert) in werte)
                f[index] = wert;
            return string.Join(";", f);
        }

        [Fact]
        public void Csv_parser_inserts_fill_every_column_of_their_create_script()
        {
            // The column mapping is set on the type and must be in place before
            // RezeptdatensatzAvpDaten parses its comma-separated line.
            RezeptdatensatzAvpDaten.initMapping("APOTHEKEN_IK,NR,REZEPTNR,BETRIEBST_NR,KASSENNAME,PZN,NAME,KassenIK,VERSICHERTEN_NR,VERORDNUNGDATUM,ABGABEDATUM,REZEPTE_ZUZAHLUNG");
            // Field counts match what each parser reads, and month and date fields get real values
            // where a parser converts them.
            var faelle = new (string resource, string insert)[]
            {
                ("ApoKorrekturdaten_CREATE", new ApoKorrekturDatensatz(felder(9), 202403, 301234561).getSQLInsertStatement()),
                ("ImportAbr_CREATE", new ImportAbrDatensatz(felder(23), 202401).getSQLInsertStatement()),
                ("ImportInfo_CREATE", new ImportInfoDatensatz(felder(19), 202401).getSQLInsertStatement()),
                ("Positionsdaten_CREATE", new Positionsdatensatz(felder(29), 202403, 301234561).getSQLInsertStatement()),
                ("Arzneidaten", new Arzneimitteldatensatz(felder(46), 202401, 20240115).getSQLInsertStatement()),
                ("ParenteraliaWirkstoffe_Create", new ParenteraliaWirkstoffDatensatz("123;2403;1;4711;2;1234;20240315").getSQLInsertStatement("T")),
                ("OnlineArzneimittel_Create", new OnlineArzneimitteldatensatz(felder(46)).getSQLInsertStatement("T")),
                ("OnlinePositionsdaten_Create", new OnlinePositionsdatensatz(felder(30, (0, "202403"))).getSQLInsertStatement("T")),
                ("OnlineEPositionsdaten", new OnlineEPositionsdatensatz(felder(31, (0, "202403"), (30, "160000000000000001"))).getSQLInsertStatement("T")),
                ("OnlineRezeptdaten_Create", new OnlineRezeptdatensatz(felder(46, (0, "202403"), (16, "19850317"), (25, "20240301"), (26, "20240305"))).getSQLInsertStatement("T", true)),
                ("BlutzuckerTeststreifen_Create", new BlutzuckerTeststreifenDatensatz("202403;123;1;5;301234561;1234567;2;12.50;A123456789;104212505;104212505;ST1;20240301;V").getSQLInsertStatement("T")),
                ("RezepteZuzahlungenAvPDaten_CREATE", new RezeptdatensatzAvpDaten(true, 0, "301234561,1,R1,1,AOK,4711,Mittel,104212505,A123456789,2024-03-01,2024-03-05,5.00", 1).getSQLInsertStatement("T")),
            };

            List<string> abweichungen = new List<string>();
            // All mismatches are collected before asserting, so one failure lists every table
            // whose column and value counts differ.
            foreach ((string resource, string insert) in faelle)
            {
                int spalten = getSpaltenAnzahl(resource);
                int werte = getWerteAnzahl(insert);
                if (spalten != werte)
                    abweichungen.Add(resource + ": " + spalten + " Spalten, INSERT mit " + werte + " Werten");
            }
            Assert.True(abweichungen.Count == 0, string.Join("\n", abweichungen));
        }
    }
}
