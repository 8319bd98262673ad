/*
 * Pairs an int month key with a list of ERezeptId objects. Instances are equal, and hash alike, by
 * that key alone, so the list plays no part in comparisons or in lookups in hash-based
 * collections.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ERezeptIdsJJJJMM
    {
        private int jjjjmm = 0;

        private List<ERezeptId> listOfERezeptIds = null;

        /// <summary>
        /// Keeps the given list reference as it is, which may be null.
        /// </summary>
        public ERezeptIdsJJJJMM(int jjjjmm, List<ERezeptId> listOfERezeptIds)
        {
            this.jjjjmm = jjjjmm;
            this.listOfERezeptIds = listOfERezeptIds;
        }

        /// <summary>
        /// Starts with an empty list so callers can add ids right away.
        /// </summary>
        public ERezeptIdsJJJJMM(int jjjjmm)
        {
            this.jjjjmm = jjjjmm;
            this.listOfERezeptIds = new List<ERezeptId>();
        }

        public List<ERezeptId> ListOfERezeptIds
        {
            get => listOfERezeptIds;
            set => listOfERezeptIds = value;
        }

        public int Jjjjmm
        {
            get => jjjjmm;
            set => jjjjmm = value;
        }

        public override bool Equals(object obj)
        {
            ERezeptIdsJJJJMM other = obj as ERezeptIdsJJJJMM;
            return other != null &&
                   jjjjmm == other.jjjjmm;
        }

        public override int GetHashCode()
        {
            return -2071529657 + jjjjmm.GetHashCode();
        }
    }
}
