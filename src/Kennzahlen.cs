/*
 * Adds up counters and cent amounts for one category of prescription figures, and the category is
 * fixed when the object is built. A category is a byte code from 0 to 4 with one display text per
 * code, and the static methods check codes and convert between code and text, throwing
 * UngueltigeTypeOfKennzahl for anything unknown. Callers build up the totals with the inc and add
 * methods, then read them back as raw cents, as Euro doubles, or as Euro strings with a dot as
 * decimal separator for SQL text.
 */
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Exceptions;
using System;
using System.Data.SqlClient;
using System.Collections;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse enthaelt die Kennzahlen eines Kennzahlentyps.
    /// </summary>
    public class Kennzahlen : KennzahlenIF
    {
        /// <summary>
        /// The codes 0 to 4 run in the same order as the texts below and as
        /// getAllTypesOfKennzahlen, so an index into that array equals the code.
        /// </summary>
        public const byte TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN = 0;
        public const byte TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN = 1;
        public const byte TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN = 2;
        public const byte TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN = 3;
        public const byte TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN = 4;

        /// <summary>
        /// getTypeOfKennzahlFromText compares these texts by exact, case-sensitive equality, so
        /// editing a text changes which inputs are accepted.
        /// </summary>
        public const String TOK_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN = "Spr. St. Bedarf Rezepte";
        public const String TOK_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN = "Alle Rezepte";
        public const String TOK_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN = "Rezeptpflichtige Arzneimittel";
        public const String TOK_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN = "Nicht-Rezeptpflichtige Arzneimittel";
        public const String TOK_NICHT_ARZNEIMITTEL_KENNZAHLEN = "Nicht Arzneimittel";

        private readonly byte typeOfKennzahl;
        /// <summary>
        /// Counts are Int32, while the money totals are Int64 in cent, so many Int32 amounts can be
        /// summed without going past the Int32 range.
        /// </summary>
        private Int32 rezeptAnzahl;
        private Int64 gesamtBrutto;
        private Int64 gesamtZuzahlung;
        private Int32 verordnungsAnzahl;
        private Int32 packungen;
        private Int64 atnp;
        private Int64 rohgewinnNetto;


        /// <summary>
        /// The field is set before the check, but pruefeTypeOfKennzahl throws for an unknown code,
        /// so no instance with an invalid type ever reaches the caller.
        /// </summary>
        public Kennzahlen(byte typeOfKennzahl)
        {
            this.typeOfKennzahl = typeOfKennzahl;
            pruefeTypeOfKennzahl(typeOfKennzahl);
        }

        public Boolean IsSprStBKennzahlen
        {
            get
            {
                return (typeOfKennzahl == TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN);
            }
        }

        public Boolean IsPackungsStatistikRelevanteKennzahlen
        {
            get
            {
                return (typeOfKennzahl == TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN);
            }
        }

        public Boolean IsRezeptpflichtigeArzneimittelKennzahlen
        {
            get
            {
                return (typeOfKennzahl == TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
            }
        }

        public Boolean IsNichtRezeptpflichtigeArzneimittelKennzahlen
        {
            get
            {
                return (typeOfKennzahl == TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
            }
        }

        public Boolean IsNichtArzneimittelKennzahlen
        {
            get
            {
                return (typeOfKennzahl == TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN);
            }
        }

        public byte TypeOfKennzahl
        {
            get
            {
                return this.typeOfKennzahl;
            }
        }

        /// <summary>
        /// Accepts the five TYPE_ codes and nothing else; for example, 5 fails every comparison and
        /// throws.
        /// </summary>
        public static void pruefeTypeOfKennzahl(byte typeOfKennzahl)
        {
            if ((typeOfKennzahl != TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN) &&
                (typeOfKennzahl != TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN) &&
                (typeOfKennzahl != TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN) &&
                (typeOfKennzahl != TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN) &&
                (typeOfKennzahl != TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN))
            {
                throw new UngueltigeTypeOfKennzahl("Unbekannter TypeOfKennzahl:" + typeOfKennzahl);
            }
        }//Ende pruefeTypeOfKennzahl

        /// <summary>
        /// Returns a new array on each call, ordered from code 0 to 4.
        /// </summary>
        public static String[] getAllTypesOfKennzahlen()  
        {
            ArrayList liste = new ArrayList();
            liste.Add(TOK_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN);
            liste.Add(TOK_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN);
            liste.Add(TOK_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
            liste.Add(TOK_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
            liste.Add(TOK_NICHT_ARZNEIMITTEL_KENNZAHLEN);
            return (String[])(liste.ToArray(typeof(String)));
        }// Ende getAllTypesOfKennzahlen

        /// <summary>
        /// Checks the text against each display text in turn. A null argument throws
        /// NullReferenceException from Equals, and any unknown text throws
        /// UngueltigeTypeOfKennzahl.
        /// </summary>
        public static byte getTypeOfKennzahlFromText(String typeOfKennzahlText)
        {
            if (typeOfKennzahlText.Equals(TOK_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN))
            {
                return TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN;
            }
            if (typeOfKennzahlText.Equals(TOK_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN))
            {
                return TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN;
            }
            if (typeOfKennzahlText.Equals(TOK_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN))
            {
                return TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN;
            }
            if (typeOfKennzahlText.Equals(TOK_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN))
            {
                return TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN;
            }
            if (typeOfKennzahlText.Equals(TOK_NICHT_ARZNEIMITTEL_KENNZAHLEN))
            {
                return TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN;
            }
            throw new UngueltigeTypeOfKennzahl("Unbekannter TypeOfKennzahlText: " + typeOfKennzahlText);
        }// getTypeOfKennzahlFromText

        /// <summary>
        /// The default branch cannot be reached for an instance, because the constructor has
        /// already checked the code.
        /// </summary>
        public String getTypeOfKennzahlAsText()
        {
            switch (typeOfKennzahl)
            {
                case TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN: return TOK_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN;
                case TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN: return TOK_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN;
                case TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN: return TOK_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN;
                case TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN: return TOK_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN;
                case TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN: return TOK_NICHT_ARZNEIMITTEL_KENNZAHLEN;
                default: throw new UngueltigeTypeOfKennzahl("Unbekannte TypeOfKennzahl: " + typeOfKennzahl);
            }
        }// Ende public String getTypeOfKennzahlAsText()

        /// <summary>
        /// The prescription count and the Verordnung count are raised independently, each by its
        /// own method.
        /// </summary>
        public void incRezeptanzahl()
        {
            this.rezeptAnzahl++;
        }//Ende incRezeptanzahl()

        public void incVerordnungsAnzahl()
        {
            this.verordnungsAnzahl++;
        }//Ende incVerordnungsAnzahl()

        /// <summary>
        /// Adds the given number as it is; its sign is not checked.
        /// </summary>
        public void addPackungen(Int32 packungen)
        {
            this.packungen += packungen;
        }//Ende addPackungen()

        /// <summary>
        /// Adds taxeAusgewiesen when it is positive and taxeBerechnet otherwise. For example, 0 and
        /// 1234 add 1234, and 500 and 1234 add 500. A negative taxeAusgewiesen also falls back to
        /// taxeBerechnet.
        /// </summary>
        public void addATNP(Int32 taxeAusgewiesen, Int32 taxeBerechnet)
        {
            this.atnp += (taxeAusgewiesen > 0) ? taxeAusgewiesen : taxeBerechnet;
        }//Ende addATNP

        public void addRohgewinnNetto(Int32 rohgewinnNetto)
        {
            this.rohgewinnNetto += rohgewinnNetto;
        }//Ende addRohGewinnNetto()

        /// <summary>
        /// The Int32 argument is widened to Int64 before it is added, so the running total may go
        /// past the Int32 range.
        /// </summary>
        public void addGesamtBrutto(Int32 gesamtBrutto)
        {
            this.gesamtBrutto += gesamtBrutto;
        }//Ende addGesamtBrutto

        public void addGesamtZuzahlung(Int32 gesamtZuzahlung)
        {
            this.gesamtZuzahlung += gesamtZuzahlung;
        }//Ende addGesamtZuzahlung

        public Int32 getRezeptAnzahl()
        {
            return this.rezeptAnzahl;
        }//Ende getRezeptAnzahl()

        public Int32 getVerordnungsAnzahl()
        {
            return this.verordnungsAnzahl;
        }//Ende getVerordnungsAnzahl()

        public Int32 getPackungen()
        {
            return this.packungen;
        }//Ende getPackungen

        /// <summary>
        /// Returns the cent totals exactly as they were added up, with no rounding.
        /// </summary>
        public Int64 getATNPInCent()
        {
            return this.atnp;
        }//Ende getATNPInCent

        public Int64 getRohgewinnNettoInCent()
        {
            return this.rohgewinnNetto;
        }//Ende getRohgewinnNettoInCent

        public Int64 getGesamtBruttoInCent()
        {
            return this.gesamtBrutto;
        }//Ende getGesamtBruttoInCent

        public Int64 getGesamtZuzahlungInCent()
        {
            return this.gesamtZuzahlung;
        }//Ende getGesamtZuzahlungInCent

        /// <summary>
        /// Divides the cent total by 100 as a double, so 12345 becomes 123.45. The zero branch
        /// returns the same value the division would give.
        /// </summary>
        public double getATNPInEuro()
        {
            if (this.atnp == 0)
            {
                return 0;
            }
            return (double)this.atnp / 100;
        }//Ende getATNPInEuro

        public double getRohgewinnNettoInEuro()
        {
            if (this.rohgewinnNetto == 0)
            {
                return 0;
            }
            return (double)this.rohgewinnNetto / 100;
        }//Ende getRohgewinnNettoInEuro

        public double getGesamtBruttoInEuro()
        {
            if (this.gesamtBrutto == 0)
            {
                return 0;
            }
            return (double)this.gesamtBrutto / 100;
        }//Ende getGesamtBruttoInEuro

        public double getGesamtZuzahlungInEuro()
        {
            if (this.gesamtZuzahlung == 0)
            {
                return 0;
            }
            return (double)this.gesamtZuzahlung / 100;
        }//Ende getGesamtZuzahlungInEuro

        /// <summary>
        /// double.ToString uses the current culture. Under a culture with a decimal comma, 12345
        /// cent first gives 123,45, and Replace turns this into 123.45 for use in SQL text. Zero
        /// returns "0" directly.
        /// </summary>
        public String getATNPInEuroSQL()
        {
            if (this.atnp == 0)
            {
                return "0";
            }
            return (((double)this.atnp / 100).ToString()).Replace(',', '.');
        }//Ende getATNPInEuroSQL

        /// <summary>
        /// Same conversion as getATNPInEuroSQL, applied to the rohgewinnNetto total.
        /// </summary>
        public String getRohgewinnNettoInEuroSQL()
        {
            if (this.rohgewinnNetto == 0)
            {
                return "0";
            }
            return (((double)this.rohgewinnNetto / 100).ToString()).Replace(',', '.');
        }//Ende getRohgewinnNettoInEuroSQL

        /// <summary>
        /// Same conversion as getATNPInEuroSQL, applied to the gesamtBrutto total.
        /// </summary>
        public String getGesamtBruttoInEuroSQL()
        {
            if (this.gesamtBrutto == 0)
            {
                return "0";
            }
            return (((double)this.gesamtBrutto / 100).ToString()).Replace(',', '.');
        }//Ende getGesamtBruttoInEuroSQL

        /// <summary>
        /// Same conversion as getATNPInEuroSQL, applied to the gesamtZuzahlung total.
        /// </summary>
        public String getGesamtZuzahlungInEuroSQL()
        {
            if (this.gesamtZuzahlung == 0)
            {
                return "0";
            }
            return (((double)this.gesamtZuzahlung / 100).ToString()).Replace(',', '.');
        }//Ende getGesamtZuzahlungInEuroSQL
    }
}
