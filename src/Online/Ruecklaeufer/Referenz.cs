/*
 * Holds one QS-filter reference as a mutable record: jjmm, pic, ta1 and stapelId of this entry,
 * their referenz-prefixed counterparts, apoIK, creation metadata and three flags. Values come
 * either from the full constructor or from the parameterless one followed by setters; the three
 * flags have no setters, so only the full constructor can make them true. ToString renders every
 * field in one line.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer
{
  /**
  * Klasse kapselt die Referenz für QS-Filter.
  */
  public class Referenz
  {
    private short jjmm;
    private int pic;
    private int ta1;
    private int apoIK;
    private long stapelId;
    private short referenzJJMM;
    private int referenzPIC;
    private int referenzTA1;
    private long referenzStapelId;
    /// <summary>
    /// Neither constructor takes this value, so it stays default(DateTime) until setCreateDate is
    /// called.
    /// </summary>
    private DateTime createDate;
    private String whoCreated;
    /// <summary>
    /// These three flags are fixed after construction: no setter exists, and the parameterless
    /// constructor leaves them false.
    /// </summary>
    private bool isAufheben;
    private bool isRuecklaeufer;
    private bool isUeberschrieben;

    /// <summary>
    /// Leaves numbers at zero, flags false, whoCreated null and createDate at default(DateTime);
    /// fill fields through the setters.
    /// </summary>
    public Referenz() { }

    /// <summary>
    /// pic, ta1 and apoIK are adjacent int parameters, as are referenzPIC and referenzTA1, so
    /// swapped arguments compile without error; createDate is not a parameter here.
    /// </summary>
    public Referenz(short jjmm, int pic, int ta1, int apoIK, long stapelId, short referenzJJMM, int referenzPIC, int referenzTA1, long referenzStapelId, String whoCreated,
        bool isAufheben, bool isRuecklaeufer, bool isUeberschrieben)
    {
      this.jjmm = jjmm;
      this.pic = pic;
      this.ta1 = ta1;
      this.apoIK = apoIK;
      this.stapelId = stapelId;
      this.referenzJJMM = referenzJJMM;
      this.referenzPIC = referenzPIC;
      this.referenzTA1 = referenzTA1;
      this.referenzStapelId = referenzStapelId;
      this.whoCreated = whoCreated;
      this.isAufheben = isAufheben;
      this.isRuecklaeufer = isRuecklaeufer;
      this.isUeberschrieben = isUeberschrieben;
    }

    public short getJjmm() { return jjmm; }
    public void setJjmm(short jjmm) { this.jjmm = jjmm; }
    public int getPic() { return pic; }
    public void setPic(int pic) { this.pic = pic; }
    public int getApoIK() { return apoIK; }
    public void setApoIK(int apoIK) { this.apoIK = apoIK; }
    public long getStapelId() { return stapelId; }
    public void setStapelId(long stapelId) { this.stapelId = stapelId; }
    public short getReferenzJJMM() { return referenzJJMM; }
    public void setReferenzJJMM(short referenzJJMM) { this.referenzJJMM = referenzJJMM; }
    public int getReferenzPIC() { return referenzPIC; }
    public void setReferenzPIC(int referenzPIC) { this.referenzPIC = referenzPIC; }
    public long getReferenzStapelId() { return referenzStapelId; }
    public void setReferenzStapelId(long referenzStapelId) { this.referenzStapelId = referenzStapelId; }
    public DateTime getCreateDate() { return createDate; }
    public void setCreateDate(DateTime createDate) { this.createDate = createDate; }
    public String getWhoCreated() { return whoCreated; }
    public void setWhoCreated(String whoCreated) { this.whoCreated = whoCreated; }
    public int getTa1() { return ta1; }
    public void setTa1(int ta1) { this.ta1 = ta1; }
    public int getReferenzTA1() { return referenzTA1; }
    public void setReferenzTA1(int referenzTA1) { this.referenzTA1 = referenzTA1; }
    public bool IsAufheben() { return isAufheben; }
    public bool IsRuecklaeufer() { return isRuecklaeufer; }
    public bool IsUeberschrieben() { return isUeberschrieben; }

    public override string ToString()
    {
      // Plain string concatenation: a null whoCreated prints as empty text, and createDate uses
      // DateTime's culture-dependent default format.
      return "Referenz [jjmm=" + jjmm + ", pic=" + pic + ",ta1="+ ta1 + ", apoIK=" + apoIK + ", stapelId=" + stapelId
        + ", referenzJJMM=" + referenzJJMM + ", referenzPIC=" + referenzPIC + ", referenzTA1="+ referenzTA1 + ", referenzStapelId=" + referenzStapelId + ", createDate=" + createDate
        + ", whoCreated=" + whoCreated + ", isAufheben=" + isAufheben + ", isRuecklaeufer=" + isRuecklaeufer + ", isUeberschrieben=" + isUeberschrieben + "]";
    }
  }
}
