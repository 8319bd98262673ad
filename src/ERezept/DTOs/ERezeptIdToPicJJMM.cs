/*
 * Value object that ties an e-prescription id to its pic, jjmm and apoIK, with equality defined so
 * it can serve as a key in hashed collections.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class ERezeptIdToPicJJMM
    {
        public string id { get; set; }
        public int pic { get; set; }
        public int jjmm { get; set; }
        public int apoIK { get; set; }

        public ERezeptIdToPicJJMM()
        {

        }

        public ERezeptIdToPicJJMM(string id, int pic, int jjmm, int apoIK)
        {
            this.id = id;
            this.pic = pic;
            this.jjmm = jjmm;
            this.apoIK = apoIK;
        }

        public override string ToString()
        {
            return "ERezeptIdToPicJJMM [id=" + this.id + ", pic=" + this.pic + ", jjmm=" + this.jjmm + ", apoIK=" + this.apoIK + "]";
        }

        /// <summary>
        /// apoIK is left out, so two objects that differ only in apoIK are equal and a HashSet
        /// keeps whichever was added first. The as cast also accepts subclasses.
        /// </summary>
        public override bool Equals(Object obj)
        {
            ERezeptIdToPicJJMM convertIdToPic = obj as ERezeptIdToPicJJMM;
            return convertIdToPic != null && this.id == convertIdToPic.id &&
                    this.pic == convertIdToPic.pic &&
                    this.jjmm == convertIdToPic.jjmm;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares, so equal objects hash equally;
            // overflow wraps in the default unchecked context.
            int hashCode = 1865840666;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.id);
            hashCode = hashCode * -1521134295 + this.pic.GetHashCode();
            hashCode = hashCode * -1521134295 + this.jjmm.GetHashCode();
            return hashCode;
        }
    }
}
