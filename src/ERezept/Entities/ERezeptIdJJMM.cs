/*
 * Pairs an ERezeptId with an integer jjmm value as a composite key; two instances are equal only
 * when both fields match, and GetHashCode combines the same two fields.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities {
  public class ERezeptIdJJMM {
    public string eRezeptId { get; set; }
    public int jjmm { get; set; }

    public ERezeptIdJJMM(string eRezeptId, int jjmm) {
      this.eRezeptId = eRezeptId;
      this.jjmm = jjmm;
    }

    public override bool Equals(object obj) {
      ERezeptIdJJMM item = obj as ERezeptIdJJMM;
      return (item != null) && 
             (eRezeptId == item.eRezeptId) && 
             (jjmm == item.jjmm);
    }
    public override int GetHashCode() {
      int hashCode = 520229548;
      // EqualityComparer hashes a null eRezeptId without throwing.
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(eRezeptId);
      hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
      return hashCode;
    }
  }
}
