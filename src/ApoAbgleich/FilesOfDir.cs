/*
 * Collects image files from one directory and lets a viewer step through them one at a time,
 * reading each image from disk again on every request. refreshDirContent rebuilds the file list
 * and resets the cursor to 0. The navigation methods move the cursor, stopping at either end
 * instead of wrapping, and then load the file at the cursor. With an empty list, the bitmap
 * methods return null and getFilenameFromCurrentFile returns a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class FilesOfDir
    {
        private int currentPosition;
        private String dirName;
        private List<String> listOfFilenames = new List<string>();


        /// <summary>
        /// The directory is read once here; files added later appear only after refreshDirContent
        /// is called again.
        /// </summary>
        public FilesOfDir(String dirName)
        {
            this.dirName = dirName;
            this.refreshDirContent();
        }

        public String getTextAnzahlOf()
        {
            // The cursor is shown 1-based; with no files the text reads "Rezept 1 von 0".
            return "Rezept " + (this.currentPosition + 1).ToString() + " von " + this.getAnzahlDateien().ToString(); 
        }

        public int getAnzahlDateien()
        {
            return this.listOfFilenames.Count;
        }


        public void refreshDirContent()
        { 
            this.listOfFilenames.Clear();
            this.currentPosition=0;

            // A missing directory leaves the list empty rather than throwing.
            if (Directory.Exists(this.dirName))
            { 
                DirectoryInfo dInfo = new DirectoryInfo(this.dirName);
                foreach (FileInfo fInfo in dInfo.GetFiles())
                {
                    // The prefix test ignores case but the extension test does not:
                    // "ApoAbgleich1.png" is listed, "apoabgleich1.PNG" is not. Files keep the
                    // order in which GetFiles returns them; nothing is sorted here.
                    if (fInfo.Name.ToLower().StartsWith("apoabgleich") || fInfo.Name.ToLower().StartsWith("farbe-"))
                    {
                        if (fInfo.Name.EndsWith(".bmp") || fInfo.Name.EndsWith(".jpeg") || fInfo.Name.EndsWith(".jpg") || fInfo.Name.EndsWith(".png"))
                        {
                            this.listOfFilenames.Add(fInfo.FullName);
                        }
                    }
                }
            }
        }

        public Bitmap getCurrentBitmap()
        {
            if (this.listOfFilenames.Count == 0)
                return null;

            return this.getBitmapFromCurrentFile();
        }

        public Bitmap getFirstBitmap()
        {
            if (this.listOfFilenames.Count == 0)
                return null;
          
            this.currentPosition = 0;
            return this.getBitmapFromCurrentFile();
        }

        public Bitmap getLastBitmap()
        {
            if (this.listOfFilenames.Count == 0)
                return null;

            this.currentPosition = this.listOfFilenames.Count-1;
            return this.getBitmapFromCurrentFile();
        }

        public Bitmap getNextBitmap()
        {
            if (this.listOfFilenames.Count == 0)
                return null;

            // At the last file the cursor stays put and the same image is loaded again.
            if (this.currentPosition == this.listOfFilenames.Count - 1)
                return this.getBitmapFromCurrentFile();
            else
                this.currentPosition++;

            return this.getBitmapFromCurrentFile();
        }

        public Bitmap getPreviousBitmap()
        {
            if (this.listOfFilenames.Count == 0)
                return null;

            // At the first file the cursor stays put and that image is loaded again.
            if (this.currentPosition == 0)
                return this.getBitmapFromCurrentFile();
            else
                this.currentPosition--;

            return this.getBitmapFromCurrentFile();
        }

        /// <summary>
        /// Reads the file at the cursor on every call, with no caching, so each call hands the
        /// caller a new Bitmap.
        /// </summary>
        private Bitmap getBitmapFromCurrentFile()
        {
            if (this.listOfFilenames.Count == 0)
                return null;

            StreamReader sr = new StreamReader(this.listOfFilenames[this.currentPosition]);
            // The GDI+ Bitmap created from a stream expects that stream to stay open while the
            // bitmap is used. A copy independent of the stream is made first, so the stream can
            // be closed right after.
            Bitmap bmp;
            using (Bitmap tmp = new Bitmap(sr.BaseStream))
            {
                bmp = new Bitmap(tmp);
            }
            sr.Close();
            sr.Dispose();

            return bmp;
        }

        public string getFilenameFromCurrentFile()
        {
            if (this.listOfFilenames.Count == 0)
                return "Keine Dateien vorhanden!";

            // Returns the full path as stored by refreshDirContent.
            return this.listOfFilenames[this.currentPosition];
        }


    }
}
