/*
 * Prints up to four TiffImage scans onto a single landscape page. The constructor keeps the list,
 * names the print job and hooks GeneratePage to the PrintPage event. print then picks the printer
 * and starts the job, and the framework calls GeneratePage to draw the page. GeneratePage places
 * the images in a 2×2 grid of 540×390 tiles, filled left to right and then top to bottom, each
 * with a caption line. When GlobalKonfiguration.isDatenschutz is set, it also paints a solid black
 * bar over a fixed area of each tile. The font, brush and job counter are static and shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Die Klasse Print4Images bricht bis zu vier Images auf ein DIN A 4 Papier (Querformat)
    /// runter und druckt sie.
    /// </summary>
    public class Print4Images
    {
        /// <summary>
        /// Font, in dem der Info-Text unter dem Rezeptbild gedruckt werden soll!
        /// </summary>
        private static Font myFont = new Font("Arial", 10);
        /// <summary>
        /// Brush für den Info-Text
        /// </summary>
        private static SolidBrush mySolidBrush = new SolidBrush(System.Drawing.Color.Navy);
        /// <summary>
        /// Counter für die Anzahl an Prints (nicht Pages) die gemacht wurden
        /// </summary>
        private static int counter = 0;
        /// <summary>
        /// Liste der bis zu vier Images, die der Print4Images bekommen hat
        /// </summary>
        private List<TiffImage> listOfImages;
        /// <summary>
        /// Boolean der bestimmt, ob es sich bei der Recherche um die Apoabgleichsrecherche handelt oder
        /// ob es die Rezeptrecherche ist
        /// </summary>
        private bool isApoabgleichRecherche;

        /// <summary>
        /// Instanz der Klasse System.Drawing.Printing.PrintDocument für den Ausdruck von maximal vier TIFF-Images auf einer Seite
        /// </summary>
        private PrintDocument printDocument = new PrintDocument();

        /// <summary>
        /// Konstruktor zur Initialisierung der Klasse Print4Images!
        /// </summary>
        /// <param name="listOfImages">Liste von Images die gedruckt werden sollen. Wichtig nie mehr als vier Images übergeben!</param>
        public Print4Images(List<TiffImage> listOfImages, bool isApoabgleichRecherche)
        {
            // Only the reference is stored, so changes the caller makes to the list before
            // printing change what gets drawn.
            this.listOfImages = listOfImages;
            this.isApoabgleichRecherche = isApoabgleichRecherche;
            // The static counter counts constructed instances across the process, which gives each
            // job a distinct number in its document name.
            counter++;
            // Ensures that print can set PrinterName without meeting a null settings object.
            if (this.printDocument.PrinterSettings == null)
            {
                this.printDocument.PrinterSettings = new PrinterSettings();
            }
            // Print raises PrintPage once per page. HasMorePages is never set, so each job prints
            // exactly one page.
            this.printDocument.PrintPage += new PrintPageEventHandler(this.GeneratePage);
            // For example, the third instance, built with four images, produces the job name
            // "3-Rezeptimagedruck-4-Images".
            this.printDocument.DocumentName = counter.ToString() + "-Rezeptimagedruck-" + listOfImages.Count.ToString() + "-Images";
            this.printDocument.DefaultPageSettings.Landscape = true;
        }

        /// <summary>
        /// Setzt den Drucker und macht einen Ausdruck der verschiedenen Bilder!
        /// </summary>
        public void print(String druckerName)
        {
            // A new PrinterSettings starts with the system default printer, so passing null prints
            // there.
            if (druckerName == null)
            {
                druckerName = new PrinterSettings().PrinterName;
            }
            this.printDocument.PrinterSettings.PrinterName = druckerName;
            // Print blocks while GeneratePage draws the page and the job is sent to the printer.
            this.printDocument.Print();
        }

        /// <summary>
        /// Diese Methode ist der EventHandler von Print4Images-Klasse und beschreibt wie die
        /// Seiten eines Prints gebaut werden!
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        /// <param name="e">Print-Seiten-Event-Argument geworfen vom Sender</param>
        private void GeneratePage(object sender, PrintPageEventArgs e)
        {
            // The captions use image and order IDs for the pharmacy-matching search and PIC and
            // TA1 for the prescription search. The values come from the same TiffImage properties
            // in both cases.
            String caption_PIC = isApoabgleichRecherche ? " - Image-Id: " : " - PIC: ";
            String caption_TA1 = isApoabgleichRecherche ? " - Auftrags-Id: " : " - TA1: ";
            // Tile size in the page's default units, which are hundredths of an inch when
            // printing, so each tile is 5.4 × 3.9 inches. The left column starts at x 0 and the
            // right at x 575. The top row starts at y 10 and the bottom row at y 400.
            Size s = new Size(540, 390);

            // Exactly one branch runs for each count from 1 to 4. A list that is empty or has more
            // than four images matches no branch and prints a blank page.
            if (this.listOfImages.Count == 1)
            {
                TiffImage t = this.listOfImages[0];
                Point p = new Point(0, 10);
                Rectangle r = new Rectangle(p, s);
                e.Graphics.DrawImage(t.getBitmap(), r);
                // The caption is drawn on top of the image, 20 units in from the tile's top-left
                // corner. It shows the billing month text, then the ID, then the second ID.
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 20));
                // The pen is 50 units wide, and its stroke is centred on the edges of the 120×30
                // rectangle. The outline therefore fills the rectangle solid and covers about x
                // 40–210 and y 60–140 on this tile.
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen, 65, 85, 120, 30);
                }
            }
            // The second image goes into the right column. Its caption sits at x 630 and its bar
            // at x 635, both measured from the page's left edge.
            if (this.listOfImages.Count == 2)
            {
                TiffImage t = this.listOfImages[0];
                Point p = new Point(0, 10);
                Rectangle r = new Rectangle(p, s);
                e.Graphics.DrawImage(t.getBitmap(), r);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen, 65, 85, 120, 30);
                }
                t = this.listOfImages[1];
                Point p1 = new Point(575, 10);
                Rectangle r1 = new Rectangle(p1, s);
                e.Graphics.DrawImage(t.getBitmap(), r1);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(630, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen2 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen2, 635, 85, 120, 30);
                }
            }
            // With three images the bottom-right tile stays empty.
            if (this.listOfImages.Count == 3)
            {
                TiffImage t = this.listOfImages[0];
                Point p = new Point(0, 10);
                Rectangle r = new Rectangle(p, s);
                e.Graphics.DrawImage(t.getBitmap(), r);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen, 65, 85, 120, 30);
                }
                t = this.listOfImages[1];
                Point p2 = new Point(575, 10);
                Rectangle r2 = new Rectangle(p2, s);
                e.Graphics.DrawImage(this.listOfImages[1].getBitmap(), r2);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(630, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen2 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen2, 635, 85, 120, 30);
                }
                t = this.listOfImages[2];
                // Bottom-row tiles start 390 units lower than the top row. The caption is at y 420
                // and the bar at y 470.
                Point p3 = new Point(0, 400);
                Rectangle r3 = new Rectangle(p3, s);
                e.Graphics.DrawImage(this.listOfImages[2].getBitmap(), r3);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 420));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen3 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen3, 65, 470, 120, 30);
                }
            }
            // Four images fill all tiles. The fourth goes bottom right with the same offsets as
            // the tile above it.
            if (this.listOfImages.Count == 4)
            {
                TiffImage t = this.listOfImages[0];
                Point p = new Point(0, 10);
                Rectangle r = new Rectangle(p, s);
                e.Graphics.DrawImage(t.getBitmap(), r);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen, 65, 85, 120, 30);
                }
                t = this.listOfImages[1];
                Point p2 = new Point(575, 10);
                Rectangle r2 = new Rectangle(p2, s);
                e.Graphics.DrawImage(this.listOfImages[1].getBitmap(), r2);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(630, 20));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen2 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen2, 635, 85, 120, 30);
                }
                t = this.listOfImages[2];
                Point p3 = new Point(0, 400);
                Rectangle r3 = new Rectangle(p3, s);
                e.Graphics.DrawImage(this.listOfImages[2].getBitmap(), r3);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(20, 420));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen3 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen3, 65, 470, 120, 30);
                }
                t = this.listOfImages[3];
                Point p4 = new Point(575, 400);
                Rectangle r4 = new Rectangle(p4, s);
                e.Graphics.DrawImage(this.listOfImages[3].getBitmap(), r4);
                e.Graphics.DrawString(Tools.getMonatJahrTextForJJJJMM(t.JJJJMM.ToString() ?? "") + caption_PIC + t.Pic.ToString() + caption_TA1 + t.TA1.ToString(), myFont, mySolidBrush, new Point(630, 420));
                if (GlobalKonfiguration.isDatenschutz == true)
                {
                    Pen pen4 = new Pen(System.Drawing.Color.Black, 50);
                    e.Graphics.DrawRectangle(pen4, 635, 470, 120, 30);
                }
            }
        }
    }
}
