using System;

namespace de.bradefen.commonlib.De.BradeFen.CommonLib.Objects.Enums
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Wandelt den Namen eines Enum-Werts (z.B. den gespeicherten Konfigurationswert "AllUsers")
        /// ohne Beachtung der Groß-/Kleinschreibung in den Wert um; unbekannter Text, null oder leer
        /// ergeben den Standardwert des Enums.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            T result;
            return Enum.TryParse<T>(value, true, out result) ? result : default(T);
        }
    }
}
