using System;
using System.IO;
using CommonLib.Objects.PKVManager;
using De.BradeFen.CommonLib.Objects.PKVManager;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace CommonLib.Tests
{
    public class DevExpressTests
    {
        private static GridControl newGrid()
        {
            GridControl grid = new GridControl { Name = "gridRezepte" };
            GridView view = (GridView)grid.MainView;
            view.Columns.AddVisible("Pic");
            view.Columns.AddVisible("Kasse");
            view.Columns.AddVisible("Betrag");
            return grid;
        }

        /// <summary>GridLayout stores what the focused view writes and gives it back to the focused view.</summary>
        [Fact]
        public void GridLayout_restores_the_saved_columns_on_another_grid()
        {
            GridControl saved = newGrid();
            GridView savedView = (GridView)saved.MainView;
            savedView.Columns["Betrag"].VisibleIndex = 0;
            savedView.Columns["Pic"].VisibleIndex = 1;
            savedView.Columns["Pic"].Width = 140;
            savedView.Columns["Kasse"].Visible = false;

            MemoryStream stream = new MemoryStream();
            saved.FocusedView.SaveLayoutToStream(stream);
            byte[] byteData = stream.ToArray();

            GridControl restored = newGrid();
            restored.FocusedView.RestoreLayoutFromStream(new MemoryStream(byteData));

            GridView view = (GridView)restored.MainView;
            Assert.Equal(0, view.Columns["Betrag"].VisibleIndex);
            Assert.Equal(1, view.Columns["Pic"].VisibleIndex);
            Assert.Equal(140, view.Columns["Pic"].Width);
            Assert.False(view.Columns["Kasse"].Visible);
            Assert.True(view.Columns["Betrag"].Visible);
        }

        [Fact]
        public void Pkv_texts_for_status_fuersorge_and_anrede()
        {
            Assert.Equal("Beihilfeberechtigt mit PKV Anteil von 80 %", Versichertenstatus.VersichertenStatusAsText(1, 80));
            Assert.Equal(Versichertenstatus.UNBEKANNTER_VERSICHERTENSTATUS, Versichertenstatus.VersichertenStatusAsText(0));
            Assert.Equal("Storniert", PkvConstants.AuftragsStatusAsText((int)PkvConstants.AuftragsStatus.STORNIERT));
            Assert.Equal(PkvConstants.UNBEKANNTER_AUFTRAGSSTATUS, PkvConstants.AuftragsStatusAsText(12));
            Assert.Equal("unbekannte Fürsorgeart: 5", PkvConstants.FuersorgeAsText(5));
            Assert.Equal("Herrn", PkvConstants.ConvertAnredeForBrief("Herr"));
            Assert.Equal("", PkvConstants.AnredeAsText((int)PkvConstants.Anrede.LEER));
        }

        /// <summary>Issued on the 1st, dispensed on the 9th: too late for a BTM prescription only.</summary>
        [Fact]
        public void PkvAuftrag_hints_on_missed_delivery_deadlines()
        {
            PkvAuftrag auftrag = new PkvAuftrag { AustellungsDatum = new DateTime(2024, 3, 1), AbgabeDatum = new DateTime(2024, 3, 9), Pzn1 = 1234567 };
            Assert.Empty(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag));

            auftrag.Pzn3 = 2567001;
            Assert.Contains("7 Tagen", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));

            auftrag.Pzn3 = 0;
            auftrag.AbgabeDatum = new DateTime(2024, 6, 1);
            Assert.Contains("90 Tagen", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));

            auftrag.AbgabeDatum = new DateTime(2024, 2, 29);
            Assert.Equal("Das Abgabedatum liegt vor dem Ausstellungsdatum!", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));
        }
    }
}
