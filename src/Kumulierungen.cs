using De.BradeFen.CommonLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse verwaltet die Kumulierungen. Wird von Subklassen wie z.B. AerzteKumulierungen 
    /// verwendet.
    /// </summary>
    public abstract class Kumulierungen
    {
        /// <summary>
        /// Codes that subclasses pass to the base constructors. The base class does not check them.
        /// </summary>
        public const byte TYPE_AERZTE_KUMULIERUNG = 0;              //Aerzte-kumulierung
        public const byte TYPE_BETRIEBSSTAETTEN_KUMULIERUNG = 1;    //Betriebsstaetten-Kumulierung
        public const byte TYPE_KASSEN_KUMULIERUNG = 2;              //Kassen-Kumulierung
        
        private readonly byte typeOfKumulierung;
        private Dictionary<String, Kumulierung> identifierDIC = new Dictionary<String, Kumulierung>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="jjjjmm">das Datum der zu verwaltenden Kumulierungen</param>
        /// <param name="typeOfKumulierung">der Typ der zu verwaltenden Kumulierungen</param>
        public Kumulierungen(Int32 jjjjmm, byte typeOfKumulierung)
        {
            this.typeOfKumulierung = typeOfKumulierung;
        }

        public Kumulierungen(Int32 jjjj, Int32 quartal, byte typeOfKumulierung)
        {
            this.typeOfKumulierung = typeOfKumulierung;
        }

        public Kumulierungen(String jahrJJJJ, byte typeOfKumulierung)
        {
            this.typeOfKumulierung = typeOfKumulierung;
        }

        /// <summary>
        /// Counts the distinct identifier keys. A dictionary holds each key once, so it never
        /// counts a duplicate twice.
        /// </summary>
        public Int32 getAnzahlKumulierungen()
        {
            return identifierDIC.Count;
        }//Ende getAnzahlKumulierungen()

    }//Ende class Kumulierungen
}
