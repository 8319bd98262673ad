/*
 * Holds a fixed description of one attached transfer medium: its drive letter, its label and flags
 * telling which kind of key or data medium it is. All values are set once in the constructor and
 * exposed read-only. IsKeyCD combines the two key flags, and getInfo formats every value into one
 * line that printInfo writes to the console.
 */
using static De.BradeFen.CommonLib.Constants;
using System;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse beinhaltet Informationen zu einem Transfermedium, welches an den Rechnern angeschlossen ist.
    /// </summary>
    public class TransferInfo
    {
        /// <summary>
        /// Stored without a colon; getLaufwerksBuchstabePlus adds the colon and backslash.
        /// </summary>
        private readonly string laufwerksBuchstabe;
        private readonly string laufwerksBezeichnung;
        private readonly bool isDatenKeyCD;
        private readonly bool isOnlineKeyCD;
        private readonly bool isApothenDatenCD;
        private readonly bool is4KKey;

        public TransferInfo(string laufwerksBuchstabe, string laufwerksBezeichnung, bool isDatenKeyCD, bool isOnlineKeyCD, bool isApothenDatenCD, bool is4KKey)
        {
            this.laufwerksBuchstabe = laufwerksBuchstabe;
            this.laufwerksBezeichnung = laufwerksBezeichnung;
            this.isDatenKeyCD = isDatenKeyCD;
            this.isOnlineKeyCD = isOnlineKeyCD;
            this.isApothenDatenCD = isApothenDatenCD;
            this.is4KKey = is4KKey;
        }

        /// <summary>
        /// Gibt den Laufwerksbuchstaben ohne Doppelpunkt zurück.
        /// </summary>
        public string LaufwerksBuchstabe
        {
            get { return laufwerksBuchstabe; }
        }

        public string LaufwerksBezeichnung
        {
            get { return laufwerksBezeichnung; }
        }

        public bool IsKeyCD
        {
            // True when the medium is either a data key or an online key.
            get { return isDatenKeyCD || isOnlineKeyCD; }
        }

        public bool IsDatenKeyCD
        {
            get { return isDatenKeyCD; }
        }

        public bool IsOnlineKeyCD
        {
            get { return isOnlineKeyCD; }
        }

        public bool IsApothenDatenCD
        {
            get { return isApothenDatenCD; }
        }
        public bool Is4KKey
        {
            get { return is4KKey; }
        }

        /// <summary>
        /// Gibt den Laufwerksbuchstaben mit Doppelpunkt + Backslash zurück.
        /// </summary>
        public string getLaufwerksBuchstabePlus()
        {
            // For example "E" becomes "E:\", a drive root path.
            return laufwerksBuchstabe + ":\\";
        }

        public string getInfo()
        {
            // Boolean flags appear as True or False in the text.
            return "Laufwerk: " + LaufwerksBuchstabe +
                "  Bezeichnung: " + LaufwerksBezeichnung +
                "  IsDatenKeyCD: " + IsDatenKeyCD + 
                "  IsOnlineKeyCD: " + isOnlineKeyCD +
                "  IsApothenDatenCD: " + IsApothenDatenCD +
                " Is4KKey: " + Is4KKey;
        }

        public void printInfo()
        {
            Console.WriteLine("TransferInfo:" + getInfo());
        }
    }
}
