using System;
using System.Collections.Generic;
using System.Drawing;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Faktura
{
    /// <summary>
    /// Helfer-Objekt für gf-Invoice.
    ///
    /// Kapselt diverse Funktionalitäten im Zusammenhang mit gf-Invoice, Invoice-Admin, BubbleBel-BAKGKV, IKModul-BAKGKV usw.
    /// </summary>
    public class FakturaHelper
    {
        /// <summary>
        /// Angestrebte JPG-Bildqualität bei der Komprimierung um in die eastFaktura-Belege zu gelangen
        /// </summary>
        public const int JPG_QUALITY_EASYFAKTURA = 50;

        /// <summary>
        /// Max. erlaubtes Brief-Umschlag-Anzahl bei PKV-Abrechnung-Auftragserzeugung
        /// </summary>
        public const int MAX_PKV_BRIEUMSCHLAG_ANZAHL = 100;

        /// <summary>
        /// Min. erlaubtes Brief-Umschlag-Anzahl bei PKV-Abrechnung-Auftragserzeugung
        /// </summary>
        public const int MIN_PKV_BRIEUMSCHLAG_ANZAHL = 10;

        /// <summary>
        /// Ab dieser Größe der invoice-SQL-Server-DB in MB wird gewarnt.
        /// </summary>
        public static readonly decimal WARN_SIZE_OF_FAKTURA_DB_9000_MB = 9000M; // 9000 MB


        /// <summary>
        /// Liefert die Summe der Belegezahl vieler übergebenen Aufträge
        /// </summary>
        public int GetGesamtAnzahlFrom(List<IdAnzahl> listOfIdAnzahl)
        {
            // A null list counts as zero orders. An empty list also gives 0.
            if (listOfIdAnzahl == null) return 0;
            int anzahl = 0;
            foreach (IdAnzahl idAnzahl in listOfIdAnzahl)
            {
                anzahl += idAnzahl.Anzahl;
            }
            return anzahl;
        }

        /// <summary>
        /// Liefert den Status zum Integer-Status
        /// Beachte! Diese Methode wird bei gf-Invoice in mehrere FOrmularen/Klassen verwendet
        /// </summary>
        /// <param name="statusId">Status als Int</param>
        /// <returns>Mnschenlesbarer Text</returns>
        public string GetStatusTextFor(Auftrag.Status statusId)
        {
            switch (statusId)
            {
                case Auftrag.Status.Gescannt: return "gescannt - wartet auf Übertragung";
                case Auftrag.Status.TeilweiseUebertragen: return "teilweise übertragen";
                case Auftrag.Status.Uebertragen: return "vollständig übertragen";
                // Unknown values keep their number in the text so they can still be identified on
                // screen.
                default: return "unbekannt: " + ((int)statusId).ToString();
            }
        }

        /// <summary>
        /// Liefert den TypeOfAuftrag zum Integer-Value, basiert 1:1 auf Auftrag.TYPE_OF_AUFTRAG
        /// Beachte! Diese Methode wird bei gf-Invoice in mehrere FOrmularen/Klassen verwendet
        /// </summary>
        /// <param name="toa">Type of Auftrag als Int</param>
        /// <returns>Mnschenlesbarer Text</returns>
        public string GetTypeOfAuftragTextFor(Auftrag.TYPE_OF_AUFTRAG toa)
        {
            switch (toa)
            {
                case Auftrag.TYPE_OF_AUFTRAG.ALL: return "Alle";
                case Auftrag.TYPE_OF_AUFTRAG.GKV: return "GKV";
                case Auftrag.TYPE_OF_AUFTRAG.PKV: return "PKV";
                default: return "unbekannt: " + ((int)toa).ToString();
            }
        }

        public void RenderImageIdOnRezeptImage(Image image)
        {
            // Both sides are stamped with the same id. The stamped bitmaps replace Front and Back.
            long imageId = image.ImageId;
            System.Drawing.Bitmap bmpFront = image.GetFrontJPGImageAsBitmap();
            System.Drawing.Bitmap bmpBack = image.GetBackJPGImageAsBitmap();

            string text = imageId.ToString() ?? "";

            System.Drawing.Bitmap frontBmpWithBelegId = GetBitmapWithImageId(bmpFront, text);
            System.Drawing.Bitmap backBmpWithBelegId = GetBitmapWithImageId(bmpBack, text);

            // Re-encoding at JPG_QUALITY_EASYFAKTURA (50) recompresses the scan. Stamping the same
            // image twice draws the id again onto an already lossy image.
            image.Front = Tools.GetJPGImageAsByteArray(frontBmpWithBelegId, JPG_QUALITY_EASYFAKTURA);
            image.Back = Tools.GetJPGImageAsByteArray(backBmpWithBelegId, JPG_QUALITY_EASYFAKTURA);

            bmpFront.Dispose();
            bmpBack.Dispose();
        }


        /// <summary>
        /// Draws directly on the given bitmap and returns the same instance; no copy is made.
        /// </summary>
        private System.Drawing.Bitmap GetBitmapWithImageId(System.Drawing.Bitmap bmp, string text)
        {
            System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 14, System.Drawing.FontStyle.Bold);

            // The x offset reuses MAX_PKV_BRIEUMSCHLAG_ANZAHL (100). For example, width 1000 gives
            // 1000/2 − 100 = 400. For widths under 200 the start is negative.
            int startX = (bmp.Width/2) - MAX_PKV_BRIEUMSCHLAG_ANZAHL;

            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp);
            // The id goes once near the top edge (y = 3) in black and once 40 px above the bottom
            // edge in blue.
            System.Drawing.Point imageIdPoint = new System.Drawing.Point(startX, 3);
            graphics.DrawString(text, drawFont, System.Drawing.Brushes.Black, imageIdPoint);

            System.Drawing.Point imageIdPointBelow = new System.Drawing.Point(startX, bmp.Height - 40);
            graphics.DrawString(text, drawFont, System.Drawing.Brushes.Blue, imageIdPointBelow);
            graphics.Dispose();

            return bmp;
        }

        /// <summary>
        /// Hilfs-Methode um auf einen System.Drawing.Bitmap-Image einen Text zu legen.
        /// Diese Methode ist in die Schnittstelle eingeführt worden, damit mehrere Formen im Projekt die
        /// gleiche Funktionalität verwenden können
        /// </summary>
        /// <param name="bmp">Die Bitmap zum bearbeiten</param>
        /// <param name="text">Der verwendete Text</param>
        /// <returns>Eine Bitmap mit Beschriftung</returns>
        public System.Drawing.Bitmap GetBitmapWithText(System.Drawing.Bitmap bmp, string text)
        {
            System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 15, System.Drawing.FontStyle.Bold);
            // Same centring as GetBitmapWithImageId, but the text sits lower: y = 43 and height −
            // 70. This keeps it clear of an image id stamped at y = 3 and height − 40.
            int startX = (bmp.Width / 2) - MAX_PKV_BRIEUMSCHLAG_ANZAHL;

            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.Point imageIdPoint = new System.Drawing.Point(startX, 43);
            graphics.DrawString(text, drawFont, System.Drawing.Brushes.Red, imageIdPoint);

            System.Drawing.Point imageIdPointBelow = new System.Drawing.Point(startX, bmp.Height - 70);
            graphics.DrawString(text, drawFont, System.Drawing.Brushes.Navy, imageIdPointBelow);
            graphics.Dispose();

            return bmp;
        }

        /// <summary>
        /// Liefert True, falls die Faktura-Datenbank aktuell mindestens 9000 MB groß ist.
        /// </summary>
        /// <returns>True, falls die Faktura-Datenbank mindestens 9000 MB groß ist, sonst false</returns>
        public bool IsFakturaDatenbankMoreThan90ProzentFull()
        {
            // Compares against the fixed 9000 MB threshold, not against a percentage of any actual
            // capacity.
            decimal sizeOfDb = DBWork.SizeOfCatalogInMB("FAKTURA");

            return (sizeOfDb >= WARN_SIZE_OF_FAKTURA_DB_9000_MB);
        }


        /// <summary>
        /// Liefert aus einer vorhandenen Liste von Imges diejenigen die auf deleted gekennzeichnet sind
        /// </summary>
        /// <param name="listOfGivenImages">Vorhandene Liste</param>
        /// <returns>Liste der Images mit F_DEL = true, leer wenn keine gelöschten Images vorliegen</returns>
        public List<Image> GetListOfDeletedImages(List<Image> listOfGivenImages)
        {
            // Returns a new list holding the same Image instances. A null input throws when
            // enumerated.
            List<Image> liste = new List<Image>();

            foreach(Image image in listOfGivenImages)
            {
                if (image.IsDeleted)
                {
                    liste.Add(image);
                }
            }

            return liste;
        }

    }
}
