/*
 * Holds basic data about one medicine item (PZN, name, form, quantity); two instances are equal
 * when their Pzn values are equal, whatever the other fields hold.
 */
using System;
namespace De.BradeFen.CommonLib.Objects
{
    public class SimpleArzneimittelData
    {
        public Int64 Pzn { get; set; }
        public string Artikelname { get; set; }
        public string Form { get; set; }
        public string Menge { get; set; }


        public SimpleArzneimittelData()
        {
        }

        public SimpleArzneimittelData(Int64 pzn, string artikelname, string form,string menge)
        {
            Pzn = pzn;
            Artikelname = artikelname;
            Form = form;
            Menge = menge;
        }

        public override bool Equals(object obj)
        {
            var data = obj as SimpleArzneimittelData;
            return data != null && Pzn == data.Pzn;
        }

        /// <summary>
        /// The hash uses only Pzn, to match Equals, so equal items fall into the same bucket in
        /// hash-based collections.
        /// </summary>
        public override int GetHashCode()
        {
            return 54633419 + Pzn.GetHashCode();
        }
    }
}
