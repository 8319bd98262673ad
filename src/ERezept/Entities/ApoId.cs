namespace De.BradeFen.CommonLib.Objects.ERezept.Entities {
  /// <summary>
  /// IK and name of a pharmacy, e.g. one entry of the pharmacies with completed TA7 jobs.
  /// </summary>
  public class ApoId {
    public int apoIK { get; set; }
    public string apoName { get; set; }

    public ApoId(int apoIK, string apoName) {
      this.apoIK = apoIK;
      this.apoName = apoName;
    }
  }
}
