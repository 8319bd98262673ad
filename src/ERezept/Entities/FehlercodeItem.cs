/*
 * Holds an error code with its title; identity, hash code and string form all rest on Fehlercode
 * alone.
 */
namespace De.BradeFen.CommonLib.Objects.ERezept.Entities {
  public class FehlercodeItem {
    public string Fehlercode { get; set; }
    public string Titel { get; set; }

    public FehlercodeItem(string fehlercode, string titel) {
      this.Fehlercode = fehlercode;
      this.Titel = titel;
    }

    /// <summary>
    /// Titel is ignored, so items with the same code but different titles are equal.
    /// </summary>
    public override bool Equals(object obj) {
      FehlercodeItem item = obj as FehlercodeItem;
      return (item != null && Fehlercode == item.Fehlercode);
    }

    public override int GetHashCode() {
      return -301251970 + System.Collections.Generic.EqualityComparer<string>
                                                        .Default.GetHashCode(Fehlercode);
    }

    public override string ToString() {
      return Fehlercode;
    }
  }
}
