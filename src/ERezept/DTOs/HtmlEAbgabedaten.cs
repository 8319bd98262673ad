/*
 * Holds an e-prescription id together with HTML stored as a Base64 string, and decodes that HTML
 * on request; instances compare by id only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class HtmlEAbgabedaten
    {
        public String eRezeptId { get; set; }
        public String htmlDataBase64 { get; set; }

        public HtmlEAbgabedaten()
        {

        }

        public HtmlEAbgabedaten(string eRezeptId, string htmlDataBase64)
        {
            this.eRezeptId = eRezeptId;
            this.htmlDataBase64 = htmlDataBase64;
        }

        public override string ToString()
        {
            return "HtmlEAbgabedaten [eRezeptId=" + this.eRezeptId + ", htmlDataBase64=" + this.htmlDataBase64 + "]";
        }

        /// <summary>
        /// Only eRezeptId counts, so two objects with different HTML but the same id are equal;
        /// GetHashCode uses the same field.
        /// </summary>
        public override bool Equals(Object obj)
        {
            HtmlEAbgabedaten convertedObj = obj as HtmlEAbgabedaten;
            return convertedObj != null &&
                   this.eRezeptId == convertedObj.eRezeptId;
        }

        public override int GetHashCode()
        {
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(this.eRezeptId);
        }


        /// <summary>
        /// Null or empty Base64 gives an empty string. Otherwise the text is decoded from Base64 to
        /// bytes and read as UTF-8, and malformed Base64 throws FormatException.
        /// </summary>
        public string GetHtmlData()
        {
            if (String.IsNullOrEmpty(this.htmlDataBase64))
            {
                return "";
            }

            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(this.htmlDataBase64));
        }
    }
}
