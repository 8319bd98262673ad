/*
 * Holds the address and contact data of a data centre together with its public key as a Base64
 * string, read from the table RZs. getRZ reads the row with RZId 1 into a new immutable instance
 * and throws if that row is missing. The constructor pads a four-digit postal code with a leading
 * zero, and PublicKeyAsByteData decodes the stored Base64 text on every access.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class RZ
    {
        private readonly int rzId;
        private readonly string name;
        private readonly string kurzname;
        private readonly string strasse;
        private readonly string plz;
        private readonly string ort;
        private readonly string telefon;
        private readonly string fax;
        private readonly string eMail;
        private readonly string webSeite;
        private readonly string hotline;
        /// <summary>
        /// Stored as Base64 text exactly as read from the PuK column; PublicKeyAsByteData gives the
        /// decoded bytes.
        /// </summary>
        private readonly string publicKeyAsBase64String;

        public RZ(int rzId, string name, string kurzname, string strasse, string plz, string ort,
            string telefon, string fax, string eMail, string webSeite, string hotline,
            string publicKeyAsBase64String)
        {
            this.rzId = rzId;
            this.name = name;
            this.kurzname = kurzname;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.telefon = telefon;
            this.fax = fax;
            this.eMail = eMail;
            this.webSeite = webSeite;
            this.hotline = hotline;
            this.publicKeyAsBase64String = publicKeyAsBase64String;
            // plz must not be null, because its Length is read. A four-character value such as
            // "1067" becomes "01067"; every other length stays as it is.
            if (this.plz.Length == 4)
            {
                this.plz = "0" + this.plz;
            }
        }

        public int RzId
        {
            get { return rzId; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Kurzname
        {
            get { return kurzname; }
        }

        public string Strasse
        {
            get { return strasse; }
        }

        public string Plz
        {
            get { return plz; }
        }

        public string Ort
        {
            get { return ort; }
        }

        public string Telefon
        {
            get { return telefon; }
        }

        public string Fax
        {
            get { return fax; }
        }

        public string EMail
        {
            get { return eMail; }
        }

        public string WebSeite
        {
            get { return webSeite; }
        }

        public string Hotline
        {
            get { return hotline; }
        }

        public string PublicKeyAsBase64String
        {
            get { return publicKeyAsBase64String; }
        }

        public byte[] PublicKeyAsByteData
        {
            // Each access decodes again and returns a new array; text that is not valid Base64
            // raises a FormatException here and not in the constructor.
            get { return Convert.FromBase64String(publicKeyAsBase64String); }
        }

        public static RZ getRZ()
        {
            RZ rz = null;

            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                // Only the row with RZId 1 is ever looked up.
                cmd.CommandText = "SELECT * FROM RZs WHERE RZId = 1"; //Für den Moment ist nur EIN Rechenzentrum erlaubt
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // Column ordinals come from the result schema, so they can be resolved before
                // checking for rows; a missing column raises an exception here.
                int rZIdAttributPosition = reader.GetOrdinal("RZId");
                int nameAttributPosition = reader.GetOrdinal("Name");
                int kurznameAttributPosition = reader.GetOrdinal("Kurzname");
                int strasseAttributPosition = reader.GetOrdinal("Strasse");
                int plzAttributPosition = reader.GetOrdinal("Plz");
                int ortAttributPosition = reader.GetOrdinal("Ort");
                int telefonAttributPosition = reader.GetOrdinal("Telefon");
                int fAXAttributPosition = reader.GetOrdinal("FAX");
                int eMailAttributPosition = reader.GetOrdinal("eMail");
                int webSeiteAttributPosition = reader.GetOrdinal("WebSeite");
                int hotlineAttributPosition = reader.GetOrdinal("Hotline");
                int puKAttributPosition = reader.GetOrdinal("PuK");

                if (reader.HasRows)
                {
                    reader.Read();
                    int rZId = reader.GetInt32(rZIdAttributPosition);
                    // GetString throws on a database NULL, so every one of these columns must hold
                    // a value in the row.
                    string name = reader.GetString(nameAttributPosition);
                    string kurzname = reader.GetString(kurznameAttributPosition);
                    string strasse = reader.GetString(strasseAttributPosition);
                    string plz = reader.GetString(plzAttributPosition);
                    string ort = reader.GetString(ortAttributPosition);
                    string telefon = reader.GetString(telefonAttributPosition);
                    string fax = reader.GetString(fAXAttributPosition);
                    string eMail = reader.GetString(eMailAttributPosition);
                    string webSeite = reader.GetString(webSeiteAttributPosition);
                    string hotline = reader.GetString(hotlineAttributPosition);
                    string puKAsBase64String = reader.GetString(puKAttributPosition);
                    rz = new RZ(rZId, name, kurzname, strasse, plz, ort, telefon, fax, eMail, webSeite, hotline, puKAsBase64String);
                }
                else
                {
                    // A missing row raises a plain Exception; without a catch block it reaches the
                    // caller without being logged.
                    throw new Exception("Keine Rechenzentrums Datensatz gefunden!");
                }

                return rz;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
