/*
 * Holds the HTML renderings and messages for one E-Rezept id and stitches them into a single
 * printable page. Both GetAllInOne methods first rewrite CSS selectors in the stored HTML so that
 * each embedded document's styles reach only elements inside its own div. They then join a
 * heading, the rewritten documents and caller-supplied HTML fragments, in one of two orders.
 * Equality and hashing rest on eRezeptId only. IsNotERezept and IsERezept check different fields,
 * so each answers from its own data.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class ERezeptMetaData
    {
        public string eRezeptId { get; set; }
        public int pic { get; set; }
        public int jjmm { get; set; }
        public int apoIK { get; set; }
        public String eAbgabedatenAsHTML { get; set; }
        public String eVerordnungAsHTML { get; set;  }
        public List<Meldung> listOfMeldungen { get; set; }

        public ERezeptMetaData()
        {

        }
        public ERezeptMetaData(string eRezeptId, String eAbgabedatenAsHTML, String eVerordnungAsHTML, List<Meldung> listOfMeldungen)
        {
            this.eRezeptId = eRezeptId;
            this.eAbgabedatenAsHTML = eAbgabedatenAsHTML;
            this.eVerordnungAsHTML = eVerordnungAsHTML;
            this.listOfMeldungen = listOfMeldungen;
        }

        public override bool Equals(object obj)
        {
            return obj is ERezeptMetaData data &&
                   eRezeptId == data.eRezeptId;
        }

        public override int GetHashCode()
        {
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(eRezeptId);
        }

        public bool HasMeldungen()
        {
            return listOfMeldungen != null && listOfMeldungen.Count > 0;
        }

        public int AnzahlMeldungen()
        {
            // A missing list counts as zero messages, which matches what HasMeldungen reports.
            if (listOfMeldungen == null)
            {
                return 0;
            }
            return listOfMeldungen.Count;
        }

        /// <summary>
        /// A null eAbgabedatenAsHTML counts as not an E-Rezept. Otherwise the check is a
        /// case-sensitive search for the marker text anywhere in the HTML.
        /// </summary>
        public bool IsNotERezept()
        {
            if (eAbgabedatenAsHTML == null)
            {
                return true;
            }
            return eAbgabedatenAsHTML.Contains("KEIN E-Rezept");
        }

        /// <summary>
        /// apoIK here is the parameter, which hides the field of the same name, so the heading
        /// shows the caller's value and not the stored one.
        /// </summary>
        public string GetAllInOneHtmlDataEAbgabedatenFirst(string apoName, int apoIK, string htmlOfArzeiData, string htmlOfERezeptMeldungen)
        {
            // Each Replace is ordinal and case-sensitive and hits every occurrence, so a rule
            // written with different spacing, e.g. 'body{' with no space, is left unscoped. The
            // first replacement adds a borderless td rule scoped to #eVerordnung just ahead of the
            // print media block. Calling either method while either HTML field is null throws
            // NullReferenceException.
            string fixedEVerordnungAsHTML = eVerordnungAsHTML.Replace("@media print {", "#eVerordnung td { border:0px solid grey; } @media print {");
            fixedEVerordnungAsHTML = fixedEVerordnungAsHTML.Replace("#gesamtrahmen {", "#eVerordnung #gesamtrahmen { background-color: rgb(255, 255, 255);");
            fixedEVerordnungAsHTML = fixedEVerordnungAsHTML.Replace("body {", "#eVerordnung body {");
            // The leading tab limits the match to a p rule that starts after a tab, so other
            // selectors that merely end in p are not rewritten.
            fixedEVerordnungAsHTML = fixedEVerordnungAsHTML.Replace("\tp {", "#eVerordnung p {");
            // Prefixing the Abgabedaten rules with #eAbgabedaten keeps its table and td styling
            // inside that div on the shared page. The gesamtrahmen rule also gets a white
            // background and a fixed width of 53em.
            string fixedEAbgabedatenAsHTML = eAbgabedatenAsHTML.Replace("#gesamtrahmen {", "#eAbgabedaten #gesamtrahmen { background-color: rgb(255, 255, 255); width: 53em;");
            fixedEAbgabedatenAsHTML = fixedEAbgabedatenAsHTML.Replace("table {", "#eAbgabedaten table {");
            fixedEAbgabedatenAsHTML = fixedEAbgabedatenAsHTML.Replace("td {", "#eAbgabedaten td {");

            // The two HTML fragments passed in by the caller are inserted verbatim, without
            // escaping.
            return "<html> " +
                    "<head>  </head> " +
                    "<body>" +
                    "<h1 style=\"font-family:Arial\">" + eRezeptId + " - " + Tools.GetMonatJahrAsTextFromJJMM(this.jjmm) + " - " + apoName + " - " + apoIK + "</h1> " +
                    "<div id=\"eAbgabedaten\">" + fixedEAbgabedatenAsHTML + "</div> " +
                    " <div id=\"dtArznei\">" + htmlOfArzeiData + "</div> " +
                    " <div id=\"eVerordnung\">" + fixedEVerordnungAsHTML + "</div>" +
                    " <div>" + htmlOfERezeptMeldungen + "</div> " +
                    "</body> " +
                    "</html>";
        }

        public string GetAllInOneHtmlDataEVerOrdnungsdatenFirst(string apoName, int apoIK, string htmlOfArzeiData, string htmlOfERezeptMeldungen)
        {
            // This method also scopes the Abgabedaten body rule. It leaves the Verordnung styles
            // unscoped, apart from the tab-led p rule.
            string fixedEAbgabedatenAsHTML = eAbgabedatenAsHTML.Replace("#gesamtrahmen {", "#eAbgabedaten #gesamtrahmen { background-color: rgb(255, 255, 255); width: 53em;");
            fixedEAbgabedatenAsHTML = fixedEAbgabedatenAsHTML.Replace("body {", "#eAbgabedaten body {");
            fixedEAbgabedatenAsHTML = fixedEAbgabedatenAsHTML.Replace("table {", "#eAbgabedaten table {");
            fixedEAbgabedatenAsHTML = fixedEAbgabedatenAsHTML.Replace("td {", "#eAbgabedaten td {");

            string fixedEVerordnungAsHTML = eVerordnungAsHTML.Replace("\tp {", "#eVerordnung p {");
            return "<html> " +
                    "<head>  </head> " +
                    "<body>" +
                    "<h1 style=\"font-family:Arial\">" + eRezeptId + " - " + Tools.GetMonatJahrAsTextFromJJMM(this.jjmm) + " - " + apoName + " - " + apoIK + "</h1> " +
                    "<div id=\"eVerordnung\">" + fixedEVerordnungAsHTML + "</div> " +
                    " <div id=\"eAbgabedaten\">" + fixedEAbgabedatenAsHTML + "</div> " +
                    "<div id=\"dtArznei\">" + htmlOfArzeiData + "</div> " +
                    "<div>" + htmlOfERezeptMeldungen + "</div> " +
                    "</body> " +
                    "</html>";
        }

        /// <summary>
        /// Only the id is checked: null, empty or exactly 'kein E-Rezept' all yield false. Note the
        /// lowercase 'kein' here, while IsNotERezept searches the HTML for uppercase 'KEIN'.
        /// </summary>
        public bool IsERezept()
        {
            return !string.IsNullOrEmpty(eRezeptId) && !eRezeptId.Equals("kein E-Rezept");
        }
    }
}
