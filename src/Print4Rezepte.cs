/*
 * Prints up to four prescription images on one landscape page in a two-by-two grid. The
 * constructor registers GeneratePage as the page handler, so print starts a job whose single page
 * draws the list's images in order top-left, top-right, bottom-left, bottom-right. When data
 * protection is switched on globally, each image gets a black bar at the same spot relative to its
 * corner.
 */
namespace De.BradeFen.CommonLib.Objects;

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

public class Print4Rezepte
{

    #region Variable declarations
    static Font myFont = new Font("Arial", 10);
    static SolidBrush mySolidBrush = new SolidBrush(Color.Navy);
    /// <summary>
    /// Shared by all instances and raised once per construction, giving each job a running number
    /// in its document name.
    /// </summary>
    static int counter = 0;


    List<RezeptImage> listOfRezepte;
    private bool isApoabgleichRecherche;
    private PrintDocument printDocument = new PrintDocument();

    #endregion

    #region CTOR
    /// <summary>
    /// The list is kept by reference, so changes made before printing affect what is drawn.
    /// </summary>
    public Print4Rezepte(List<RezeptImage> listOfRezepte, bool isApoabgleichRecherche)
    {
        this.listOfRezepte = listOfRezepte;
        this.isApoabgleichRecherche = isApoabgleichRecherche;

        Print4Rezepte.counter++;

        if (printDocument.PrinterSettings == null)
        {
            printDocument.PrinterSettings = new System.Drawing.Printing.PrinterSettings();
        }

        printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(GeneratePage);

        // E.g. the third instance with two images is named 3-Rezeptimagedruck-2-Rezept.
        printDocument.DocumentName = counter.ToString() + "-Rezeptimagedruck-" + listOfRezepte.Count.ToString() + "-Rezept";
        printDocument.DefaultPageSettings.Landscape = true;

    }
    #endregion

    #region Public methods

    public void print(string druckerName)
    {
        // A null name selects the default printer, which a fresh PrinterSettings reports.
        if (druckerName == null)
        {
            PrinterSettings prints = new PrinterSettings();
            druckerName = prints.PrinterName;
        }
        printDocument.PrinterSettings.PrinterName = druckerName;
        // Print raises PrintPage; since HasMorePages is never set, exactly one page is produced.
        printDocument.Print();
    }
    #endregion

    #region private methods

    /// <summary>
    /// Ermittelt die die Bilder innerhalb der vom Client übergebenen Liste.
    /// Je nach Listenlänge werden die Bilder anders positioniert im Dokument zusammengefasst.
    /// Die Seite enthält dann mindestens 1 Bild und maximal 4 Bilder.
    /// </summary>
    private void GeneratePage(object sender, PrintPageEventArgs e)
    {
        //Client muss selber unterscheiden, welches bild er übergibt.

        Size sizeOfTheImage = new Size(540, 370);

        // Counts outside 1 to 4 match no branch, so an empty list or one with more than four
        // images yields a blank page.
        if (listOfRezepte.Count == 1)
        {
            this.RenderingObenLinks(e, sizeOfTheImage);
        }


        if (listOfRezepte.Count == 2)
        {
            this.RenderingObenLinks(e, sizeOfTheImage);
            this.RenderingObenRechts(e, sizeOfTheImage);
        }

        if (listOfRezepte.Count == 3)
        {
            this.RenderingObenLinks(e, sizeOfTheImage);
            this.RenderingObenRechts(e, sizeOfTheImage);
            this.RenderingUntenLinks(e, sizeOfTheImage);
        }

        if (listOfRezepte.Count == 4)
        {
            this.RenderingObenLinks(e, sizeOfTheImage);
            this.RenderingObenRechts(e, sizeOfTheImage);
            this.RenderingUntenLinks(e, sizeOfTheImage);
            this.RenderingUntenRechts(e, sizeOfTheImage);
        }

    }

    private void RenderingUntenRechts(PrintPageEventArgs e, Size sizeOfTheImage)
    {
        RezeptImage rezeptImage = listOfRezepte[3];
        // The bottom row starts 390 units below the top row, 20 more than the image height of 370;
        // the right column sits 575 to the right, 35 more than the width of 540.
        Point p4 = new Point(605, 410);
        Rectangle rect4 = new Rectangle(p4, sizeOfTheImage);
        e.Graphics.DrawImage(rezeptImage.Screenshot, rect4);

        if (GlobalKonfiguration.isDatenschutz)
        {
            Pen thickPen = new Pen(Color.Black, 50);
            // The box sits 55 right and 85 down from the image corner; the 50-wide pen around a
            // 120 by 20 outline fills it solid, blacking out roughly 635 to 805 across and 470 to
            // 540 down.
            e.Graphics.DrawRectangle(thickPen, 660, 495, 120, 20);
        }
    }

    private void RenderingUntenLinks(PrintPageEventArgs e, Size sizeOfTheImage)
    {
        RezeptImage rezeptImage = listOfRezepte[2];
        Point p3 = new Point(30, 410); 
        Rectangle rect3 = new Rectangle(p3, sizeOfTheImage);
        e.Graphics.DrawImage(rezeptImage.Screenshot, rect3);

        if (GlobalKonfiguration.isDatenschutz)
        {
            Pen thickPen = new Pen(Color.Black, 50);
            // Same offsets as the other quadrants: 85,495 is 55 right and 85 down from this
            // image's corner at 30,410.
            e.Graphics.DrawRectangle(thickPen, 85, 495, 120, 20);
        }
    }

    private void RenderingObenRechts(PrintPageEventArgs e, Size sizeOfTheImage)
    {
        RezeptImage rezeptImage = listOfRezepte[1];
        Point p2 = new Point(605, 20);
        Rectangle rect2 = new Rectangle(p2, sizeOfTheImage);
        e.Graphics.DrawImage(rezeptImage.Screenshot, rect2);

        if (GlobalKonfiguration.isDatenschutz)
        {
            Pen thickPen = new Pen(Color.Black, 50);
            e.Graphics.DrawRectangle(thickPen, 660, 105, 120, 20);
        }
    }

    private void RenderingObenLinks(PrintPageEventArgs e, Size sizeOfTheImage)
    {


        RezeptImage rezeptImage = listOfRezepte[0];
        Point p1 = new Point(30, 20);
        Rectangle rect1 = new Rectangle(p1, sizeOfTheImage);
        // This quadrant is the only one drawn for a single image.
        e.Graphics.DrawImage(rezeptImage.Screenshot, rect1);

        if (GlobalKonfiguration.isDatenschutz)
        {
            Pen thickPen = new Pen(Color.Black, 50);
            e.Graphics.DrawRectangle(thickPen, 85, 105, 120, 20);
        }
    }
    #endregion

}
