/*
 * Groups two nested enums, one for kinds of allowed input and one for dosing patterns. The outer
 * class has no other members and only scopes them, so callers write Enums.TypeOfAllowedInputs.
 */
namespace De.BradeFen.CommonLib.Objects.Online
{
    public class Enums
    {
        public Enums() { }

        /// <summary>
        /// NotDefined is the first member and therefore the default value 0 of any unassigned field
        /// of this type.
        /// </summary>
        public enum TypeOfAllowedInputs
        {
            NotDefined,
            OnlyNumbers,
            OnlyNumbersCapitalLettersAndSeperatorComma,
            OnlyNumbersAndSeperatorComma,
            OnlyNumbersAndSeperatorCommaAndPoint,
            OnlyNumbersAndSeperatorCommaAndPointAndWildcard
        }

        public enum TypeOfDosierPattern
        { 
         M16,
         BTM
        }

    }
}
