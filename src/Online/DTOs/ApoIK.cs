/*
 * Wraps a single int, apothekenIK, as a value object whose equality and hash depend only on that
 * number, so instances can serve as dictionary or set keys.
 */
namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    public class ApoIK
    {
        public int apothekenIK { get; set; }

        public ApoIK() { }

        public ApoIK(int apothekenIK)
        {
            this.apothekenIK = apothekenIK;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ApoIK;
            return (other != null) && (this.apothekenIK == other.apothekenIK);
        }

        public override int GetHashCode()
        {
            return 1513737858 + this.apothekenIK.GetHashCode();
        }
    }

}
