/*
 * A base for enum-like classes whose instances carry a string key Kz and a string Name and are
 * declared as public static fields of the subclass. GetAll gathers them by reflection, CompareTo
 * orders by Kz, and two instances are equal only when both Kz and Name match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace De.BradeFen.CommonLib.Objects.Enums
{
    /**
     * Enum mit Schlüssel string und Wert string
     */
    public abstract class EnumerationStringString : IComparable
    {      
        public string Name { get; private set; }
        public string Kz { get; private set; }

        protected EnumerationStringString(string kz, string name)
        {
            Kz = kz;
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Reads only the public static fields declared on T itself; any such field of another type
        /// makes Cast throw when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : EnumerationStringString
        {
            // Diese Property liefert alle Instanzen des Gegebenen Typs. D.h. alle statischen Felder vom Type der Oberklasse
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Select(f => f.GetValue(null))
                            .Cast<T>();
        }

        /// <summary>
        /// String.CompareTo uses the current culture's rules, so key order can differ between
        /// cultures. A null Kz here, or other being null or another type, throws.
        /// </summary>
        public int CompareTo(object other)
        {
            return Kz.CompareTo(((EnumerationStringString)other).Kz);
        }

        public override bool Equals(object obj)
        {
            if (obj is EnumerationStringString == false)
            {
                return false;
            }
            return Name == ((EnumerationStringString)obj).Name && Kz == ((EnumerationStringString)obj).Kz;
        }

        /// <summary>
        /// Combines the same two values that Equals checks, so equal instances get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1829787078;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Kz);
            return hashCode;
        }
    }
}
