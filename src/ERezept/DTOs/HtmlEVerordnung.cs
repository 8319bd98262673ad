/*
 * Holds an e-prescription id and HTML kept as Base64 of its UTF-8 bytes; SetHtmlData encodes and
 * GetHtmlData decodes, so text set through one comes back unchanged from the other. Equality and
 * hashing use the id alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class HtmlEVerordnung
    {
        public string eRezeptId { get; set; }
        public string htmlDataBase64 { get; set; }

        public HtmlEVerordnung()
        {

        }

        public HtmlEVerordnung(string eRezeptId, string htmlDataBase64)
        {
            this.eRezeptId = eRezeptId;
            this.htmlDataBase64 = htmlDataBase64;
        }

        public override string ToString()
        {
            return "HtmlEVerordnung [eRezeptId=" + this.eRezeptId + ", htmlDataBase64=" + this.htmlDataBase64 + "]";
        }

        /// <summary>
        /// HTML content is ignored, so objects with the same id match even when their HTML differs.
        /// </summary>
        public override bool Equals(Object obj)
        {
            HtmlEVerordnung convertedObj = obj as HtmlEVerordnung;
            return convertedObj != null &&
                   this.eRezeptId == convertedObj.eRezeptId;
        }

        public override int GetHashCode()
        {
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(this.eRezeptId);
        }

        /// <summary>
        /// Liefert die Html-Daten der E-Verordnung als String.
        /// </summary>
        /// <returns>Html-Daten als String.</returns>
        public string GetHtmlData()
        {
            // An empty stored value returns an empty string. Invalid Base64 makes
            // Convert.FromBase64String throw FormatException.
            if (String.IsNullOrEmpty(this.htmlDataBase64))
            {
                return "";
            }

            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(this.htmlDataBase64));
        }

        /// <summary>
        /// Heb die gegebenen Html-Daten (als UTF8 String) Base64-kodiert.
        /// </summary>
        /// <param name="htmlOfEVerordnung"></param>
        public void SetHtmlData(string htmlOfEVerordnung)
        {
            if (String.IsNullOrEmpty(htmlOfEVerordnung))
            {
                this.htmlDataBase64 = "";
                return;
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(htmlOfEVerordnung);
            this.htmlDataBase64 = Convert.ToBase64String(bytes);
        }
    }
}
