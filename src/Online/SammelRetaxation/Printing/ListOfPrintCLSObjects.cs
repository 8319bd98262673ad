/*
 * Wraps lists of print records so that DevExpress reports can bind to them. Each list class turns
 * a null list into an empty one and converts implicitly to an ObjectDataSource whose DataMember
 * names its list property, so the report iterates the list's elements. PrintBeleg and
 * PrintEinspruch carry the values and receipt image of one record, and two records count as equal
 * when their belegnummer matches.
 */
using DevExpress.DataAccess.ObjectBinding;
using System.Collections.Generic;
using System.Drawing;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.Printing
{
    public class ListOfPrintEinsprueche
    {
        public List<PrintEinspruch> listOfPrintEinsprueche { get; set; }
        public ListOfPrintEinsprueche(List<PrintEinspruch> listOfPrintEinsprueche)
        {
            // A null argument is replaced by an empty list, so the list property is never null
            // after construction and a report bound to it shows no rows instead of failing.
            if (listOfPrintEinsprueche == null)
                this.listOfPrintEinsprueche = new System.Collections.Generic.List<PrintEinspruch>();
            else
                this.listOfPrintEinsprueche = listOfPrintEinsprueche;
        }

        /// <summary>
        /// Lets a wrapper be passed wherever an ObjectDataSource is expected. The DataMember string
        /// must match the property name exactly; the compiler does not check it, so renaming the
        /// property breaks the binding only at run time.
        /// </summary>
        public static implicit operator ObjectDataSource(ListOfPrintEinsprueche data)
        {
            var objectDataSource = new ObjectDataSource();
            objectDataSource.Name = "objDataSourceOfListOfPrintEinsprueche";
            objectDataSource.DataSource = typeof(ListOfPrintEinsprueche);
            objectDataSource.DataMember = "listOfPrintEinsprueche";

            // This instance assignment replaces the type assigned above, so the source carries
            // this object's data.
            objectDataSource.DataSource = data;

            return objectDataSource;
        }
    }

    public class ListOfPrintBelege
    {
        public List<PrintBeleg> listOfPrintBelege { get; set; }
        public ListOfPrintBelege(List<PrintBeleg> listOfPrintBelege)
        {
            if (listOfPrintBelege == null)
                this.listOfPrintBelege = new System.Collections.Generic.List<PrintBeleg>();
            else
                this.listOfPrintBelege = listOfPrintBelege;

        }
        /// <summary>
        /// Same conversion as for the Einspruch list, bound to listOfPrintBelege.
        /// </summary>
        public static implicit operator ObjectDataSource(ListOfPrintBelege data)
        {
            var objectDataSource = new ObjectDataSource();
            objectDataSource.Name = "objDataSourceOfListOfPrintBelege";
            objectDataSource.DataSource = typeof(ListOfPrintBelege);
            objectDataSource.DataMember = "listOfPrintBelege";

            objectDataSource.DataSource = data;

            return objectDataSource;
        }
    }

    public class PrintBeleg
    {
        public Bitmap imageOfRezept { get; set; }
        public long belegnummer { get; set; }
        public int apoIK { get; set; }

        public int pic { get; set; }
        public int ta1 { get; set; }
        public string jjjj_mm { get; set; }

        public int kostentraegerIK { get; set; }

        public string kostentraegerName { get; set; }

        public System.DateTime hinzugefuegtAm { get; set; }

        public double rueckforderungsbetragKasseInEuro { get; set; }

        public double akzeptierterBetragApoInEuro { get; set; }

        public string gutschriftStatus { get; set; }

        public double buchungsBetragInEuro { get; set; }

        public string buchungAmJJJJMM { get; set; }


        public string status { get; set; }

        public string retaxGrund { get; set; }

        public bool isErledigt { get; set; }

        public System.DateTime erledigtAm { get; set; }

        public string userNameErledigt { get; set; }


        public PrintBeleg()
        {
        }

        public override string ToString()
        {
            return "PrintBeleg belegnummer=" + belegnummer;
        }

        /// <summary>
        /// Two records are equal when their belegnummer matches, whatever their other fields; for
        /// example two PrintBeleg objects with belegnummer 5 but different status are equal, and a
        /// HashSet keeps only one of them.
        /// </summary>
        public override bool Equals(object obj)
        {
            var beleg = obj as PrintBeleg;
            return beleg != null &&
                   belegnummer == beleg.belegnummer;
        }

        /// <summary>
        /// Depends only on belegnummer, matching Equals, so equal records always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return 2146614720 + belegnummer.GetHashCode();
        }

        public string ErledigtAmAsString
        {
            get
            {
                // Dates earlier than the Constants threshold give an empty string; later ones are
                // formatted as two-digit day and month and four-digit year, separated by dots.
                if (erledigtAm >= Constants.DATETIME_01_01_2010)
                    return erledigtAm.ToString("dd.MM.yyyy");
                else
                    return "";
            }
            set
            {
                // DateTime.Parse uses the current culture and throws on null or unreadable text,
                // so the setter accepts only strings that culture can parse.
                erledigtAm = System.DateTime.Parse(value);
            }
        }
    }

    public class PrintEinspruch
    {
        public System.Drawing.Bitmap imageOfRezept { get; set; }
        public long belegnummer { get; set; }


        public PrintEinspruch()
        {
        }

        public PrintEinspruch(Bitmap imageOfRezept, long belegnummer)
        {
            this.imageOfRezept = imageOfRezept;
            this.belegnummer = belegnummer;
        }

        public override bool Equals(object obj)
        {
            var einspruch = obj as PrintEinspruch;
            return einspruch != null &&
                   belegnummer == einspruch.belegnummer;
        }

        public override int GetHashCode()
        {
            return 2146614720 + belegnummer.GetHashCode();
        }
    }
}
