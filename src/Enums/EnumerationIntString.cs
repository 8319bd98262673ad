/*
 * A base for enum-like classes whose instances carry an int Id and a string Name and are declared
 * as public static fields of the subclass. GetAll collects those fields by reflection, CompareTo
 * orders by Id, and two instances are equal only when both Id and Name match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace De.BradeFen.CommonLib.Objects.Enums
{
    /*
     * Enum mit Schlüssel int und Wert string
     */
    public abstract class EnumerationIntString : IComparable
    {       
        public string Name { get; private set; }
        public int Id { get; private set; }

        protected  EnumerationIntString(int id, string name)
        {
            Id = id;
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
        public static IEnumerable<T> GetAll<T>() where T : EnumerationIntString
        {
            // Diese Property liefert alle Instanzen des Gegebenen Typs. D.h. alle statischen Felder vom Type der Oberklasse
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Select(f => f.GetValue(null))
                            .Cast<T>();
        }

        /// <summary>
        /// Throws when other is null or not an EnumerationIntString.
        /// </summary>
        public int CompareTo(object other)
        {
            return Id.CompareTo(((EnumerationIntString)other).Id);
        }

        public override bool Equals(object obj)
        {
            if (obj is EnumerationIntString == false)
            {
                return false;
            }
            return Name == ((EnumerationIntString)obj).Name && Id == ((EnumerationIntString)obj).Id;
        }

        /// <summary>
        /// Combines the same two values that Equals checks, so equal instances get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1460282102;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            return hashCode;
        }
    }
}
