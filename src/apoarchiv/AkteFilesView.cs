using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// Generiert ein DataTable Objekt speziell zur Anzeige in der Maske im Archivierungsmodul
    /// </summary>
    public class AkteFilesView
    {
        /// <summary>
        /// Replacing the list through this setter does not rebuild the DataTable, so the table
        /// shows the old rows until add() or removeFromDataTable() changes it.
        /// </summary>
        public List<AkteFile> ListOfAkteFiles
        {
            get { return listOfAkteFiles; }
            set { listOfAkteFiles = value; }
        }

        private List<AkteFile> listOfAkteFiles = new List<AkteFile>();
        /// <summary>
        /// Columns are defined once in the constructor. Every row added later must fit these eight
        /// columns.
        /// </summary>
        private DataTable dt = new DataTable("FilesTable");

        /// <summary>
        /// Liefert ein DataTable Objekt speziell zur Anzeige der im gtraBw erstellten Datei-List in FileUebersicht<BR>
        /// </summary>
        public AkteFilesView()
        {
            defineDataStructureFilesUebersicht(dt);
            // The list is still empty at this point, so this only makes sure the table starts with
            // no rows.
            generateTable();
        }

        /// <summary>
        /// Fügt diese AkteFile hinzu und erzeugt eine vorläufige FileId wenn diese kleiner als 10000 ist.
        /// </summary>
        public void add(AkteFile akteFile)
        {
            // Ids below 10000 are treated as provisional. Such a file gets the next free
            // provisional id, so the DataTable rows can still be told apart by FileId.
            if (akteFile.fileId < 10000)
            {
                // The id is computed before the file is added to the list, so the file's own old
                // id is not counted. It overwrites the id on the object the caller passed in.
                akteFile.fileId = getVorlaeufigeFileId();
            }
            listOfAkteFiles.Add(akteFile);
            // The list and the table are kept in step: every add() puts the file into both.
            addRow(akteFile);
        }

        /// <summary>
        /// Liefert die Anzahl der FileIds die einen Wert &lt; 10.000 haben.
        /// </summary>
        public int getAnzahlIdsKleiner10000()
        {
            // Counts the files that still carry a provisional id below 10000.
            int result = 0;
            foreach (AkteFile akteFile in listOfAkteFiles)
            {
                if (akteFile.fileId < 10000)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Liefert true wenn in der Liste mindestens ein AkteFile-Objekt IsOriginalRezept true hat, ansonsten false.
        /// </summary>
        public bool hasOriginalRezept()
        {
            foreach (AkteFile akteFile in listOfAkteFiles)
            {
                if (akteFile.isOriginalRezept())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entfernt die Datei aus der DataTable, die der &uuml;bergebenen FileId entspricht. Existiert sie nicht
        /// tut die Methode nichts.
        /// </summary>
        public void removeFromDataTable(long fileId)
        {
            foreach (DataRow row in dt.Rows)
            {
                // Compares as strings because the cell holds a boxed Int64.
                if (row["FileId"].ToString().Equals("" + fileId))
                {
                    // Removing a row while enumerating dt.Rows would break the foreach, so the
                    // loop stops right after the removal.
                    dt.Rows.Remove(row);
                    AkteFile fileToRemove = null;
                    // Removes the first matching entry from the list as well, so the list and the
                    // table stay in step.
                    foreach (AkteFile akteFile in listOfAkteFiles)
                    {
                        if (akteFile.fileId == fileId)
                        {
                            fileToRemove = akteFile;
                            break;
                        }
                    }
                    if (fileToRemove != null)
                    {
                        listOfAkteFiles.Remove(fileToRemove);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Liefert eine Datei anhand der &uuml;bergeben FileId geh&ouml;rt zur Akte. Wird die Datei nicht gefunden wird
        /// null zur&uuml;ck geliefert.
        /// </summary>
        public AkteFile getAkteFileForFileId(long fileId)
        {
            // Returns the first match. Ids below 10000 are unique only within this view.
            foreach (AkteFile akteFile in listOfAkteFiles)
            {
                if (akteFile.fileId == fileId)
                {
                    return akteFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Liefert true wenn eine AkteFile mit derselben SHA Prüfsumme in der Liste ist, ansonsten false.
        /// </summary>
        public bool contains(AkteFile akteFile)
        {
            foreach (AkteFile akteFileItem in listOfAkteFiles)
            {
                // Hier gehen wir an den einfachen, unsicheren Weg, dass eine Datei dieselbe ist,
                // wenn alle SHA Prüfsummen gleich sind ... (beim Klonen ändert sich die FileID)
                if (akteFileItem.sha224Hash.Equals(akteFile.sha224Hash))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Liefert den Dateinamen inkl. Pfad, wenn eine Datei mit dieser SHA Prüfsumme schon vorhanden ist; ansonsten wird ein leerer String zurückgeliefert
        /// </summary>
        /// <param name="akteFile"></param>
        /// <returns></returns>
        public string getFullnameForContains(AkteFile akteFile)
        {
            foreach (AkteFile akteFileItem in listOfAkteFiles)
            {
                // Hier gehen wir an den einfachen, unsicheren Weg, dass eine Datei dieselbe ist,
                // wenn alle SHA Prüfsummen gleich sind ... (beim Klonen ändert sich die FileID)
                if (akteFileItem.sha224Hash.Equals(akteFile.sha224Hash))
                {
                    // Simply puts the path in front of the name, so the path must already end with
                    // a separator for the result to be a full path.
                    return akteFileItem.dateiPfad + akteFileItem.dateiName;
                }
            }
            return "";
        }


        /// <summary>
        /// Return size of list.
        /// </summary>
        public int size()
        {
            return listOfAkteFiles.Count;
        }

        /// <summary>
        /// Liefert die um 1 erhöhte höchste FileId unter 10000 in listOfAkteFiles,
        /// bzw. 1 wenn keine der FileIds kleiner als 10000 ist.
        /// </summary>
        private long getVorlaeufigeFileId()
        {
            // Provisional ids start at 1. For example, with ids 3, 7 and 20000 in the list, the
            // result is 8, because 20000 is above the limit and is ignored.
            long result = 1;
            foreach (AkteFile akteFile in listOfAkteFiles)
            {
                if (akteFile.fileId < 10000)
                {
                    // The test uses <=, so an id equal to the current result still moves the
                    // result past it. With ids 1 and 2, the result is 3.
                    if (result <= akteFile.fileId)
                    {
                        result = akteFile.fileId + 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Liefert den AkteFilesView als Datatable
        /// </summary>
        public DataTable getDataTable()
        {
            // Returns the live table, not a copy, so changes made by the caller show up in this
            // view.
            return dt;
        }

        /// <summary>
        /// Generiert das DataTable zusammen aus den Daten aus listOfAkteFiles.
        /// </summary>
        private void generateTable()
        {
            dt.Rows.Clear();
            foreach (AkteFile file in listOfAkteFiles)
            {
                addRow(file);
            }
        }

        private void defineDataStructureFilesUebersicht(DataTable dt)
        {
            dt.Columns.Add("FileId", Type.GetType("System.Int64"));
            dt.Columns.Add("AkteId", Type.GetType("System.Int64"));
            dt.Columns.Add("Dateiname", Type.GetType("System.String"));
            dt.Columns.Add("Size", Type.GetType("System.Double"));
            dt.Columns.Add("OriginalDateipfad", Type.GetType("System.String"));
            dt.Columns.Add("Erstellungsdatum", Type.GetType("System.DateTime"));
            dt.Columns.Add("HinzugefuegtAm", Type.GetType("System.DateTime"));
            dt.Columns.Add("Archivierungsdatum", Type.GetType("System.DateTime"));
        }


        private void addRow(AkteFile akteFile)
        {
            DataRow newRow = dt.NewRow();

            newRow["FileId"] = akteFile.fileId;
            newRow["AkteId"] = akteFile.akteId;
            newRow["Dateiname"] = akteFile.dateiName;
            // Converts bytes to MiB and rounds to two decimals. For example, 1572864 bytes / 1024
            // / 1024 = 1.5.
            newRow["Size"] = Math.Round((((double)akteFile.dataSizeBytes) / 1024 / 1024), 2);
            newRow["OriginalDateipfad"] = akteFile.dateiPfad;
            // An empty date string becomes a NULL cell instead of a parse attempt. A null string
            // would throw here.
            if (akteFile.dateiErstellungsDate.Length == 0)
            {
                newRow["Erstellungsdatum"] = DBNull.Value;
            }
            else
            {
                newRow["Erstellungsdatum"] = akteFile.getErstellungsDateTime();
            }
            if (akteFile.addingDate.Length == 0)
            {
                newRow["HinzugefuegtAm"] = DBNull.Value;
            }
            else
            {
                newRow["HinzugefuegtAm"] = akteFile.getAddingDateTime();
            }
            if (akteFile.storingDate.Length == 0)
            {
                newRow["Archivierungsdatum"] = DBNull.Value;
            }
            else
            {
                newRow["Archivierungsdatum"] = akteFile.getStoringDateTime();
            }
            dt.Rows.Add(newRow);
        }

        /// <summary>
        /// Liefert die Summe der Dateigrößen aller AkteFiles der Akte in Bytes.
        /// </summary>
        public double getGesamtDataSize()
        {
            // Adds up raw bytes, not the rounded MiB shown in the Size column. The sum is kept as
            // a double.
            double ret = 0.0;
            foreach (AkteFile akteFile in listOfAkteFiles)
            {
                ret += akteFile.dataSizeBytes;
            }

            return ret;
        }
    }
}
