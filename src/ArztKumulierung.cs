namespace De.BradeFen.CommonLib.Objects
{
  using System;
  using System.Windows.Forms;
  using De.BradeFen.DBCoreLib;
  using System.Data.SqlClient;
  using System.Data.SqlTypes;
  using Microsoft.Win32;
  using De.BradeFen.CryptoLib;

  /// <summary>
  /// Accumulation record for one physician at one pharmacy and business number. The fixed last
  /// argument 1 passed to each base constructor distinguishes this kind from other Kumulierung
  /// subclasses.
  /// </summary>
  public class ArztKumulierung : Kumulierung {

    readonly string apoIK;
    readonly string arztNr;
    readonly string betriebsNr;

    /// <summary>
    /// Erstelle eine Instanz von ArztKumulierung.
    /// </summary>
    /// <param name="identifier">Identifier in der Form APOIK-ARZTNR+BETRIEBSNR</param>
    /// <param name="jjjjmm">Datum der Kumulierung</param>
    public ArztKumulierung(string identifier, int jjjjmm) : base(identifier, jjjjmm, TYPE_ARZT_KUMULIERUNG) {
      // The identifier is split at the first '-' and the first '+'. For example, "123-456+789"
      // gives apoIK "123", arztNr "456" and betriebsNr "789". A missing '-' or '+', or a '+'
      // placed before the '-', makes Substring throw.
      this.apoIK      = identifier.Substring(0, identifier.IndexOf('-'));
      this.arztNr     = identifier.Substring(identifier.IndexOf('-') + 1, identifier.IndexOf('+')- (identifier.IndexOf('-') + 1));
      this.betriebsNr = identifier.Substring(identifier.IndexOf('+') + 1);
    }

    /// <summary>
    /// Erstelle eine Instanz von ArztKumulierung.
    /// </summary>
    /// <param name="identifier">Identifier in der Form APOIK-ARZTNR+BETRIEBSNR</param>
    /// <param name="jjjj">Jahr der Kumulierung</param>
    /// <param name="quartal">Quartal der Kumulierung</param>
    public ArztKumulierung(string identifier, int jjjj, byte quartal) : base(identifier, jjjj, quartal, TYPE_ARZT_KUMULIERUNG) {
      // Same split as the monthly constructor; the three constructors must stay identical so every
      // period type yields the same key parts.
      this.apoIK      = identifier.Substring(0, identifier.IndexOf('-'));
      this.arztNr     = identifier.Substring(identifier.IndexOf('-') + 1, identifier.IndexOf('+') - (identifier.IndexOf('-') + 1));
      this.betriebsNr = identifier.Substring(identifier.IndexOf('+') + 1);
    }

    /// <summary>
    /// Erstelle eine Instanz von ArztKumulierung.
    /// </summary>
    /// <param name="identifier">Identifier in der Form APOIK-ARZTNR+BETRIEBSNR</param>
    /// <param name="jahrJJJJ">Jahr, für das die Kumulierungsdatensätze abgefragt werden sollen</param>
    public ArztKumulierung(string identifier, string jahrJJJJ) : base(identifier, jahrJJJJ, TYPE_ARZT_KUMULIERUNG) {
      // Same split again; a '-' or '+' inside the pharmacy or physician part would shift the
      // boundaries, because only the first occurrence of each is used.
      this.apoIK      = identifier.Substring(0, identifier.IndexOf('-'));
      this.arztNr     = identifier.Substring(identifier.IndexOf('-') + 1, identifier.IndexOf('+') - (identifier.IndexOf('-') + 1));
      this.betriebsNr = identifier.Substring(identifier.IndexOf('+') + 1);
    }

    public string ApoIK {
      get { return this.apoIK; }
    }

    public string ArztNr {
      get { return this.arztNr; }
    }

    public string BetriebsNr {
      get { return this.betriebsNr; }
    }
  }
}
