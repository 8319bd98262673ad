/*
 * Bundles the input and output sides of a price-history search. SuchParameter holds the search
 * fields, validates them through IDataErrorInfo and raises PropertyChanged on each assignment, so
 * a bound form can show errors next to each field. It also has helpers that turn text into numbers
 * and dates, returning 0 or DateTime.MinValue when the input cannot be read. SuchErgebnis is a
 * serializable row of result values, and its static GetDataTable loads a delimited text file into
 * a DataTable. Preishistorien creates one instance of each.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Text;
using DevExpress.Xpo;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Preishistorien Klasse enthält die Logik um die das PreishistorienTool verfügt.
    /// Somit stellt diese Klasse die Schnittstelle für Suchparameter und Suchergebnisse dieses Tools dar.
    /// </summary>
    public class Preishistorien
    {
        /// <summary>
        /// Klasse SuchParameter enthält die Informationen, welche für eine Suchanfrage nötig ist
        /// </summary>
        public class SuchParameter : INotifyPropertyChanged, IDataErrorInfo
        {
            private string _PZN;
            private System.DateTime _Abgabedatum;
            private Boolean _GenericVerordnung;
            private string _Kassenart;
            private string _Verordnungsart;
            private string _Gebietsbereich;
            /// <summary>
            /// Backing field of the PrivatePublicOnlineKey property; the validator reaches the
            /// pharmacy name through it.
            /// </summary>
            private PrivatePublicOnlineKey _Apotheke;
            /// <summary>
            /// Starts at 1, so a new instance already passes the Packungsanzahl check, which
            /// rejects anything below 1.
            /// </summary>
            private int _Packungsanzahl = 1;

            public SuchParameter()
            {

            }

            #region konvertierung
            /// <summary>
            /// Formats with the current culture; int.ToString adds no group separators, so 1500
            /// becomes "1500".
            /// </summary>
            public string intToStringConverter(int input)
            {
                return input.ToString();
            }
            /// <summary>
            /// Never throws: text that Int32.Parse rejects, including null, "" and "12a", is caught
            /// and gives 0. A caller cannot tell a failed parse from a real "0".
            /// </summary>
            public int stringToInt(string input)
            {
                int result = 0;
                try 
                { 
                    result = Int32.Parse(input);
                }
                catch { }
                return result;
            }

            /// <summary>
            /// DateTime.ToString uses the current culture's general format, so the output text
            /// depends on the machine's regional settings.
            /// </summary>
            public string dateToString(System.DateTime input)
            {
                string result = null;
                try
                {
                    result = input.ToString();
                }
                catch { }
                return result;
            }
            /// <summary>
            /// The fallback is new DateTime(0), which equals DateTime.MinValue. Unreadable text
            /// therefore yields exactly the value that the Abgabedatum check reports as empty.
            /// Convert.ToDateTime(null) also returns MinValue.
            /// </summary>
            public DateTime stringToDate(string input)
            {
                System.DateTime result = new DateTime(0);
                try
                {
                    result = Convert.ToDateTime(input);
                }
                catch { }
                return result;
            }
            #endregion

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Called by every property setter, even when the new value equals the old one, so
            /// bound views refresh on each assignment.
            /// </summary>
            protected void RaisePropertyChanged(string propertyName)
            {
                // Copying the delegate first means a handler removed between the null check and
                // the call cannot cause a NullReferenceException.
                PropertyChangedEventHandler temp = PropertyChanged;
                if (temp != null)
                {
                    temp(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region IDataErrorInfo
            /// <summary>
            /// this[null] matches none of the switch cases, so Error is always the empty string.
            /// Per-field messages come only from the indexer.
            /// </summary>
            public string Error
            {
                get
                {
                    return this[null];
                }
            }
            /// <summary>
            /// Returns an empty string when the named property is valid and a German message
            /// otherwise. Unknown names also give an empty string. The keys must match the names
            /// passed to RaisePropertyChanged.
            /// </summary>
            public string this[string propertyName]
            {
                get
                {
                    string result = string.Empty;
                    switch (propertyName)
                    {
                        case "PZN":
                            // The length is checked, but the characters are not: "123" passes,
                            // "12" and "123456789" fail.
                            if (this.PZN == null || this.PZN.Length < 3 || this.PZN.Length > 8)
                                result = "PZN ist ungültig! Die PZN darf nicht länger als 8 oder kürzer als 3 Zeichen sein!";
                            break;
                        case "Abgabedatum":
                            // Only DateTime.MinValue counts as missing, for example the default of
                            // a new instance or a failed stringToDate.
                            if (Abgabedatum == DateTime.MinValue)
                            {
                                result = "Abgabedatum darf nicht leer sein";
                            }
                            else
                            {
                                try
                                {
                                    Convert.ToDateTime(Abgabedatum);
                                }
                                catch
                                {
                                    result = "Abgabedatum hat ein falsches Format";
                                }
                            }
                            break;
                        case "Kassenart":
                            // Length <= 1 rejects one-character values as well as null and "": "A"
                            // fails, "AB" passes. The next two cases use the same rule.
                            if (Kassenart == null || Kassenart.Length <= 1)
                                result = "Kassenart darf nicht leer sein";
                            break;
                        case "Verordnungsart":
                            if (Verordnungsart == null || Verordnungsart.Length <= 1)
                                result = "Verordnungsart darf nicht leer sein";
                            break;
                        case "Gebietsbereich":
                            if (Gebietsbereich == null || Gebietsbereich.Length <= 1)
                                result = "Gebietsbereich darf nicht leer sein";
                            break;
                        case "Packungsanzahl":
                            if (this.Packungsanzahl < 1)
                                result = "Packungsanzahl darf nicht kleiner als 1 sein";
                            break;
                        // The key is the property name, not the field name _Apotheke. A pharmacy
                        // counts as selected only when its ApoName has at least two characters.
                        case "PrivatePublicOnlineKey":
                            if (this.PrivatePublicOnlineKey == null || this.PrivatePublicOnlineKey.ApoName.Length <= 1)
                                result = "Eine Apotheke muss ausgewählt sein";
                            break;
                        // No rule is defined for the flag, so it always validates.
                        case "GenericVerordnung":
                            break;
                    }
                    return result;
                }
            }
            #endregion

            #region Props
            /// <summary>
            /// Each setter stores the value first and then raises PropertyChanged under the exact
            /// key that the validator switches on.
            /// </summary>
            public string PZN
            {
                get { return _PZN; }
                set
                {
                    _PZN = value;
                    RaisePropertyChanged("PZN");
                }
            }
            public int Packungsanzahl
            {
                get { return _Packungsanzahl; }
                set
                {
                    _Packungsanzahl = value;
                    RaisePropertyChanged("Packungsanzahl");
                }
            }
            public System.DateTime Abgabedatum
            {
                get { return _Abgabedatum; }
                set
                {
                    _Abgabedatum = value;
                    RaisePropertyChanged("Abgabedatum");
                }
            }
            public Boolean GenericVerordnung
            {
                get { return _GenericVerordnung; }
                set
                {
                    _GenericVerordnung = value;
                    RaisePropertyChanged("GenericVerordnung");
                }
            }
            public string Kassenart
            {
                get { return _Kassenart; }
                set
                {
                    _Kassenart = value;
                    RaisePropertyChanged("Kassenart");
                }
            }
            public string Verordnungsart
            {
                get { return _Verordnungsart; }
                set
                {
                    _Verordnungsart = value;
                    RaisePropertyChanged("Verordnungsart");
                }
            }
            public string Gebietsbereich
            {
                get { return _Gebietsbereich; }
                set
                {
                    _Gebietsbereich = value;
                    RaisePropertyChanged("Gebietsbereich");
                }
            }
            public PrivatePublicOnlineKey PrivatePublicOnlineKey
            {
                get { return _Apotheke; }
                set
                {
                    _Apotheke = value;
                    RaisePropertyChanged("PrivatePublicOnlineKey");
                }
            }
            #endregion

            public void Drucken()
            {

            }
            public void speichern()
            {

            }
        }

        /// <summary>
        /// Klasse SuchErgebnis enthält die Informationen, welche in der Suchergebnistabelle
        /// im Preishistorien Tool dargestellt werden.
        /// </summary>
        [Serializable]
        public class SuchErgebnis
        {
            private System.DateTime _AnfrageVom;
            private string _Artikel;
            private string _Form;
            private string _Menge;
            private string _ApoVKZum;
            private System.DateTime _Abgabedatum;
            private string _Kassenart;
            private string _PZN;
            private string _Gebiet;

            /// <summary>
            /// Plain data holder: its properties do no validation and raise no change
            /// notifications.
            /// </summary>
            public SuchErgebnis()
            {

            }

            #region Props
            public System.DateTime AnfrageVom
            {
                get { return _AnfrageVom; }
                set { _AnfrageVom = value; }
            }
            public string Artikel
            {
                get { return _Artikel; }
                set { _Artikel = value; }
            }
            public string Form
            {
                get { return _Form; }
                set { _Form = value; }
            }
            public string Menge
            {
                get { return _Menge; }
                set { _Menge = value; }
            }
            public string ApoVKZum
            {
                get { return _ApoVKZum; }
                set { _ApoVKZum = value; }
            }
            public System.DateTime Abgabedatum
            {
                get { return _Abgabedatum; }
                set { _Abgabedatum = value; }
            }
            public string Kassenart
            {
                get { return _Kassenart; }
                set { _Kassenart = value; }
            }
            public string PZN
            {
                get { return _PZN; }
                set { _PZN = value; }
            }
            public string Gebiet
            {
                get { return _Gebiet; }
                set { _Gebiet = value; }
            }
            #endregion

            /// <summary>
            /// The first line gives the column names and every following line becomes one row. All
            /// values stay strings, because DataTable.Columns.Add(string) creates string columns.
            /// </summary>
            public static DataTable GetDataTable(string path, char seperator)
            {
                DataTable Result = new DataTable();

                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing. Text is decoded with the platform's default encoding.
                using (StreamReader objReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default))
                {
                    string[] tmpRowData;

                    // For an empty file ReadLine returns null and Split throws a
                    // NullReferenceException. Names are trimmed, so "PZN ; Menge" gives the
                    // columns "PZN" and "Menge".
                    string[] tmpColData = objReader.ReadLine().Split(seperator);
                    foreach (string item in tmpColData)
                    {
                        Result.Columns.Add(item.Trim()); // für jeden Eintrag eine neue Spalte mit dessen Namen
                    }
                    Result.NewRow();
                    // Peek returns -1 at end of stream, so the loop reads every remaining line,
                    // blank lines included.
                    while (objReader.Peek() > -1)
                    {
                        tmpRowData = objReader.ReadLine().Split(seperator);
                        // Rows.Add fills missing trailing values with defaults but throws
                        // ArgumentException when a line has more fields than the header. For
                        // example, "a;b;c" under a two-column header fails.
                        Result.Rows.Add(tmpRowData);
                    }
                }
                return Result;
            }
        }

        /// <summary>
        /// Both fields are public and filled by the constructor, so they start non-null but can be
        /// replaced by callers.
        /// </summary>
        public SuchParameter suchParameter;
        public SuchErgebnis suchErgebnis;

        public Preishistorien()
        {
            suchParameter = new SuchParameter();
            suchErgebnis = new SuchErgebnis();
        }

    }
}
