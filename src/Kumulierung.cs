/*
 * Collects prescription and position figures for one identifier and one period into five
 * Kennzahlen sets, then writes each set as a row into SQL Server tables in the KUMUL catalog. Each
 * constructor fixes the period as month, quarter or year and checks its range. The table name is a
 * type prefix plus that period word, so the two together pick the target table. Callers feed
 * records through addRezeptdatensatz and addPositionsdatensatz and then call insertIntoDB, which
 * first makes sure the catalog and table exist. Static methods create the comparison views and
 * delete stored month rows of one pharmacy by month or year.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
   //=======================================================================
   public abstract class Kumulierung
   {
      /// <summary>
      /// Type codes read by getTabellenName to choose the table prefix: Apo, Arzt, Btr or Kst.
      /// </summary>
      public const byte TYPE_APOTHEKEN_KUMULIERUNG        = 0;
      public const byte TYPE_ARZT_KUMULIERUNG             = 1;
      public const byte TYPE_BETRIEBSSTAETTEN_KUMULIERUNG = 2;
      public const byte TYPE_KOSTENTRAEGER_KUMULIERUNG    = 3;

      /// <summary>
      /// Not readonly: checkDBExists switches it for a moment to create the sibling tables, then
      /// restores it.
      /// </summary>
      private byte             typeOfKumulierung;
      /// <summary>
      /// Line separator for the SQL scripts built in this class.
      /// </summary>
      private const string     NEWLINE          = "\n";
      /// <summary>
      /// Catalog that holds every table and view this class creates or deletes from.
      /// </summary>
      public  const string     CATALOGNAME      = "KUMUL";
      /// <summary>
      /// Each constructor sets exactly one of these three flags, so getZeitraumAsText and
      /// getZeitraumAsInt always find a match for a constructed object.
      /// </summary>
      private bool             isMonatsKumulierung;
      private bool             isQuartalsKumulierung;
      private bool             isJahresKumulierung;
      /// <summary>
      /// Only the quarter constructor sets it; it is folded into jjqq.
      /// </summary>
      private readonly byte    quartal;
      private readonly int     jjjjmm;             // jjjjmm = Monat der Kumulierung (z.B. :202012)
      private readonly int     jjjj;               // jjjj   = Jahr  der jahrgeneuen Kumulierung
      private readonly int     jjmm;               // jjmm   = Monat der jahrgeneuen Kumulierung (z.B. :0012)
      private readonly int     jjqq;               // jjqq   = Quartal der jahrgeneuen Kumulierung (z.B. :2001)
      /// <summary>
      /// Written as the Identifier column. Arzt tables allow 31 characters, the others 22. Deletes
      /// match on its leading characters as the pharmacy number.
      /// </summary>
      private readonly string  identifier;

      /// <summary>
      /// Field initialisers run before any constructor body, so all five sets exist when
      /// initialisierung adds them to kennzahlenDIC.
      /// </summary>
      Kennzahlen               sprStBKennzahlen                        = new Kennzahlen(Kennzahlen.TYPE_SPRECHSTUNDEN_BEDARFS_KENNZAHLEN);
      Kennzahlen               packungsStatistikRelevanteKennzahlen    = new Kennzahlen(Kennzahlen.TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN);
      Kennzahlen               rezeptpflichtigeArzneimittelKennzahlen     = new Kennzahlen(Kennzahlen.TYPE_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
      Kennzahlen               nichtRezeptpflichtigeArzneimittelKennzahlen = new Kennzahlen(Kennzahlen.TYPE_NICHT_REZEPTPFLICHTIGE_ARZNEIMITTEL_KENNZAHLEN);
      Kennzahlen               nichtArzneimittelKennzahlen                 = new Kennzahlen(Kennzahlen.TYPE_NICHT_ARZNEIMITTEL_KENNZAHLEN);
      /// <summary>
      /// Keyed by each set's type text; insertIntoDB walks it to write one row per set.
      /// </summary>
      Dictionary<string,Kennzahlen> kennzahlenDIC = new Dictionary<string,Kennzahlen>();
      Log  log = Log.getInstance();

      //-----------------------
      public Kumulierung(string identifier, int jjjjmm, byte typeOfKumulierung)
      //-----------------------
      {
        // Month period: the stored Zeitraum is jjmm. For example, 202012 becomes 2012.
        isMonatsKumulierung   = true;
        this.typeOfKumulierung = typeOfKumulierung;
        this.identifier = identifier;
        this.jjjjmm   = jjjjmm;
        // Computed before the range check, but the check throws before initialisierung runs, so an
        // invalid object is never usable.
        jjmm   = jjjjmm - 200000;
        if ( (jjjjmm < 200001) || (jjjjmm > 209901) )
           throw new Exception("Ungültiger Kumulierungs Monat: " + jjjjmm.ToString());

        initialisierung();
      }

      //-----------------------
      public Kumulierung(string identifier, int jjjj, byte quartal, byte typeOfKumulierung)
      //-----------------------
      {
        // Quarter period: for example, 2020 and quarter 3 give (2020-2000)*100+3 = 2003.
        isQuartalsKumulierung = true;
        this.typeOfKumulierung = typeOfKumulierung;
        this.identifier = identifier;
        this.jjjj     = jjjj;
        this.quartal  = quartal;
        jjqq = (jjjj - 2000) * 100 + quartal;   // JJ.QQ Format
        if ( (jjjj < 2000) || (jjjj > 2099) ||
             (quartal < 1) || (quartal > 4) )
           throw new Exception("Ungültiges Kumulierungs Jahr: " + jjjj.ToString()
             + " Quartal: " + quartal.ToString());

        initialisierung();
      }

      //-----------------------
      public Kumulierung(string identifier, string jahrJJJJ, byte typeOfKumulierung)
      //-----------------------
      {
        // Year period: the stored Zeitraum is the full year, for example 2020.
        isJahresKumulierung   = true;
        this.typeOfKumulierung = typeOfKumulierung;
        this.identifier = identifier;
        // Convert.ToInt32 throws a FormatException on non-numeric text. A null string becomes 0,
        // which the range check then rejects.
        jjjj   = Convert.ToInt32(jahrJJJJ);
        if ( (jjjj < 2000) || (jjjj > 2099) )
           throw new Exception("Ungültiges Kumulierungs Jahr: " + jjjj.ToString());

        initialisierung();
      }

      //-----------------------
      public bool IsMonatsKumulierung
      //-----------------------
      {
        get { return isMonatsKumulierung; }
      }

      //-----------------------
      public bool IsQuartalsKumulierung
      //-----------------------
      {
        get { return isQuartalsKumulierung; }
      }

      //-----------------------
      public bool IsJahresKumulierung
      //-----------------------
      {
        get { return isJahresKumulierung; }
      }

      //-----------------------
      public void initialisierung()
      //-----------------------
      {
        // Dictionary.Add throws on a duplicate key, so this may run only once per object, and the
        // five sets must report distinct type texts.
        kennzahlenDIC.Add(sprStBKennzahlen.getTypeOfKennzahlAsText()                    , sprStBKennzahlen);
        kennzahlenDIC.Add(packungsStatistikRelevanteKennzahlen.getTypeOfKennzahlAsText(), packungsStatistikRelevanteKennzahlen);
        kennzahlenDIC.Add(rezeptpflichtigeArzneimittelKennzahlen.getTypeOfKennzahlAsText()         , rezeptpflichtigeArzneimittelKennzahlen);
        kennzahlenDIC.Add(nichtRezeptpflichtigeArzneimittelKennzahlen.getTypeOfKennzahlAsText(), nichtRezeptpflichtigeArzneimittelKennzahlen);
        kennzahlenDIC.Add(nichtArzneimittelKennzahlen.getTypeOfKennzahlAsText()            , nichtArzneimittelKennzahlen);
      }

      //-----------------------
      public void addRezeptdatensatz(Rezeptdatensatz rezeptdatensatz)
      //-----------------------
      {
        // Every prescription counts toward the package-statistics set, and toward the
        // Sprechstundenbedarf set only when flagged. The three product sets get no prescription
        // figures here.
        bool sprStB = rezeptdatensatz.IsSprStB;
        packungsStatistikRelevanteKennzahlen.incRezeptanzahl();
        packungsStatistikRelevanteKennzahlen.addGesamtBrutto   (rezeptdatensatz.GesamtBrutto);
        packungsStatistikRelevanteKennzahlen.addGesamtZuzahlung(rezeptdatensatz.GesamtZuzahlung);
        if (sprStB)
        {
           sprStBKennzahlen.incRezeptanzahl();
           sprStBKennzahlen.addGesamtBrutto   (rezeptdatensatz.GesamtBrutto);
           sprStBKennzahlen.addGesamtZuzahlung(rezeptdatensatz.GesamtZuzahlung);
        }
      }

      //-----------------------
      public void addPositionsdatensatz(Rezeptdatensatz       rezeptdatensatz,
                                        Positionsdatensatz    positionsdatensatz,
                                        Arzneimitteldatensatz arzneimitteldatensatz)
      //-----------------------
      {
        // Positions that fail either filter add nothing to any set.
        if (!arzneimitteldatensatz.IsPackungsStatistikRelevant)
          return;

        if (!positionsdatensatz.IsAuswertungsRelevant)
          return;

        bool sprStB       = rezeptdatensatz.IsSprStB;
        bool rezeptpflicht  = arzneimitteldatensatz.IsRezeptpflichtig;
        bool arzneimittel   = arzneimitteldatensatz.IsArzneimittel;

        // The package-statistics set receives every position that passes the filters.
        packungsStatistikRelevanteKennzahlen.incVerordnungsAnzahl();
        packungsStatistikRelevanteKennzahlen.addPackungen(positionsdatensatz.Packungen);
        packungsStatistikRelevanteKennzahlen.addATNP     (positionsdatensatz.TaxeAusgewiesen, positionsdatensatz.TaxeBerechnet);
        packungsStatistikRelevanteKennzahlen.addRohgewinnNetto(positionsdatensatz.Rohgewinn);

        // A Sprechstundenbedarf position is counted in this set in addition to the
        // package-statistics set.
        if (sprStB)
        {
           sprStBKennzahlen.incVerordnungsAnzahl();
           sprStBKennzahlen.addPackungen(positionsdatensatz.Packungen);
           sprStBKennzahlen.addATNP     (positionsdatensatz.TaxeAusgewiesen, positionsdatensatz.TaxeBerechnet);
           sprStBKennzahlen.addRohgewinnNetto(positionsdatensatz.Rohgewinn);
        }

        // The three blocks below are mutually exclusive and cover all cases: prescription-only
        // drug, non-prescription drug, and non-drug whatever its prescription flag. So each
        // position lands in exactly one of them, two or three sets in total.
        if (rezeptpflicht && arzneimittel)
        {
           rezeptpflichtigeArzneimittelKennzahlen.incVerordnungsAnzahl();
           rezeptpflichtigeArzneimittelKennzahlen.addPackungen(positionsdatensatz.Packungen);
           rezeptpflichtigeArzneimittelKennzahlen.addATNP     (positionsdatensatz.TaxeAusgewiesen, positionsdatensatz.TaxeBerechnet);
           rezeptpflichtigeArzneimittelKennzahlen.addRohgewinnNetto(positionsdatensatz.Rohgewinn);
        }

        if (!rezeptpflicht && arzneimittel)
        {
           nichtRezeptpflichtigeArzneimittelKennzahlen.incVerordnungsAnzahl();
           nichtRezeptpflichtigeArzneimittelKennzahlen.addPackungen(positionsdatensatz.Packungen);
           nichtRezeptpflichtigeArzneimittelKennzahlen.addATNP     (positionsdatensatz.TaxeAusgewiesen, positionsdatensatz.TaxeBerechnet);
           nichtRezeptpflichtigeArzneimittelKennzahlen.addRohgewinnNetto(positionsdatensatz.Rohgewinn);
        }

        if (!arzneimittel)
        {
           nichtArzneimittelKennzahlen.incVerordnungsAnzahl();
           nichtArzneimittelKennzahlen.addPackungen(positionsdatensatz.Packungen);
           nichtArzneimittelKennzahlen.addATNP     (positionsdatensatz.TaxeAusgewiesen, positionsdatensatz.TaxeBerechnet);
           nichtArzneimittelKennzahlen.addRohgewinnNetto(positionsdatensatz.Rohgewinn);
        }
      }

      //-----------------------
      public static string getCatalogName()
      //-----------------------
      {
        // Static so that the static view and delete methods can pass the catalog to DBWork.
        return CATALOGNAME;
      }

      //-----------------------
      public string getTabellenName()
      //-----------------------
      {
        // Result is prefix plus period word, for example Arzt with a quarter object gives
        // "ArztQuartal". Unknown type codes throw.
        switch (typeOfKumulierung)
        {
           // case 0
           case TYPE_APOTHEKEN_KUMULIERUNG        : return "Apo"  + getZeitraumAsText();
           case TYPE_ARZT_KUMULIERUNG             : return "Arzt" + getZeitraumAsText();
           case TYPE_BETRIEBSSTAETTEN_KUMULIERUNG : return "Btr"  + getZeitraumAsText();
           case TYPE_KOSTENTRAEGER_KUMULIERUNG    : return "Kst"  + getZeitraumAsText();
           default: throw new Exception("Unbekannter Type of Kumulierung!");
        }
      }

      //-----------------------
      public string getCatalogTabellenName()
      //-----------------------
      {
        // Three-part SQL Server name with the schema left empty, for example "KUMUL..ArztQuartal".
        return CATALOGNAME + ".." + getTabellenName();
      }

      //-----------------------
      public string getZeitraumAsText()
      //-----------------------
      {
        if (IsMonatsKumulierung)    return "Monat";
        if (IsQuartalsKumulierung)  return "Quartal";
        if (IsJahresKumulierung)    return "Jahr";
        throw new Exception("Unbekannter Kumulierungszeitraum!");
      }

      //-----------------------
      public int getZeitraumAsInt()
      //-----------------------
      {
        // Fits the SMALLINT Zeitraum column: the largest values that pass validation are 9901 for
        // months, 9904 for quarters and 2099 for years, all below 32767.
        if (IsMonatsKumulierung)    return jjmm;
        if (IsQuartalsKumulierung)  return jjqq;
        if (IsJahresKumulierung)    return jjjj;
        throw new Exception("Unbekannter Kumulierungszeitraum!");
      }

      //-----------------------
      public void insertIntoDB()
      //-----------------------
      {
        // Ensures catalog and table exist before the first INSERT.
        checkDBExists();
        try
        {
          // One INSERT per set, five rows for one identifier and period. Each is sent as its own
          // script, so a failure ends the loop after the rows already sent. The unique index on
          // Zeitraum, Identifier and TypeOfKennzahl rejects a second insert of the same key, so
          // rows for the period must be deleted before storing it again.
          foreach (KeyValuePair<string,Kennzahlen> element in kennzahlenDIC)
          {
            KennzahlenIF kennzahlenIF = element.Value;
            DBCoreLib.DBWork.executeSQLScript(getInsertStatement(kennzahlenIF), getCatalogName());
          }
        }
        catch (Exception exc)
        {
          log.error(this, "Exception beim Speichern der Kumulierungen: "
           + identifier + " in der Tabelle: " + getCatalogTabellenName() + "'\n\n", exc);
          // Rethrown after logging so callers still see the failure.
          throw;
        }
      }

      //-----------------------
      private void checkDBExists()
      //-----------------------
      {
        bool newlyCreated = false;
        // Creates the catalog with the collation setting from GlobalKonfiguration when it is
        // missing. Only then is the set-up below extended to sibling tables and views.
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
        {
          DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
          newlyCreated = true;
        }
        // If the catalog already existed and only this table was missing, just this table is
        // created, without views or benchmark set-up.
        if (!DBWork.isTableExistingInCatalog(getTabellenName(), CATALOGNAME))
        {
          createTable();
          if (newlyCreated)
          {
            // createTable reads typeOfKumulierung through getTabellenName, so the field is
            // switched to each other type to create its table for the same period word, skipping
            // the one already created. The original type must be restored before anything else
            // reads it.
            byte origTypeOfKumulierung = typeOfKumulierung;
            typeOfKumulierung = TYPE_APOTHEKEN_KUMULIERUNG;
            if (typeOfKumulierung != origTypeOfKumulierung) createTable();
            typeOfKumulierung = TYPE_ARZT_KUMULIERUNG;
            if (typeOfKumulierung != origTypeOfKumulierung) createTable();
            typeOfKumulierung = TYPE_BETRIEBSSTAETTEN_KUMULIERUNG;
            if (typeOfKumulierung != origTypeOfKumulierung) createTable();
            typeOfKumulierung = TYPE_KOSTENTRAEGER_KUMULIERUNG;
            if (typeOfKumulierung != origTypeOfKumulierung) createTable();
            typeOfKumulierung = origTypeOfKumulierung;
            // New catalog, so all views are created regardless of what exists.
            checkViews(true);
            // The BENCH catalog is dropped whenever KUMUL is newly created. It is rebuilt only
            // when the triggering object is an Apotheken one.
            if (DBWork.isDatabaseCatalogExisting("BENCH"))
               DBWork.DropDatabaseCatalog("BENCH");
            if (typeOfKumulierung == TYPE_APOTHEKEN_KUMULIERUNG)
            {
               ApothekenBenchmark.CreateDatabase();
               ApothekenBenchmark.CreateTable();
               ApothekenBenchmark.CreateApoViews();
            }
          }
        }
      }

      //-----------------------
      public static void checkViews(bool isCreateNew)
      //-----------------------
      {
        // Names appended to each prefix to test for existing views or tables. If any one is
        // missing, or isCreateNew is set, that prefix's full view script set runs once and the
        // loop breaks.
        string[] allViews = new string[]
        {
            "Jahr"
          , "JahrVsVorJahr"
          , "JahrVsVorJahrPlus"
          , "MonatVsVorMonat"
          , "MonatVsVorMonatPlus"
          , "Quartal"
          , "QuartalVsVorQuartal"
          , "QuartalVsVorQuartalPlus"
        };
        foreach (string viewToCheck in allViews)
        {
           if (isCreateNew || !DBWork.isTableExistingInCatalog("Apo" + viewToCheck, CATALOGNAME))
           {
              CreateApoViews();
              break;
           }
        }
        foreach (string viewToCheck in allViews)
        {
           if (isCreateNew || !DBWork.isTableExistingInCatalog("Arzt" + viewToCheck, CATALOGNAME))
           {
              CreateArztViews();
              break;
           }
        }
        foreach (string viewToCheck in allViews)
        {
           if (isCreateNew || !DBWork.isTableExistingInCatalog("Btr" + viewToCheck, CATALOGNAME))
           {
              CreateBtrViews();
              break;
           }
        }
        foreach (string viewToCheck in allViews)
        {
           // Kst has only the month script, so only names starting with "Monat" are tested.
           // Math.Min guards the substring, for example "Jahr" with length 4 yields "Jahr" and is
           // skipped.
           if (viewToCheck.Substring(0,Math.Min(viewToCheck.Length,5))  != "Monat")
              continue;
           if (isCreateNew || !DBWork.isTableExistingInCatalog("Kst" + viewToCheck, CATALOGNAME))
           {
              CreateKstViews();
              break;
           }
        }
      }

      //-----------------------
      private void createTable()
      //-----------------------
      {
        try
        {
          // Builds the script from the current typeOfKumulierung, which checkDBExists relies on
          // when it switches the type.
          log.info(this, "Erzeuge neue Tabelle: '" + getCatalogTabellenName() + "' ...");
          DBCoreLib.DBWork.executeSQLScript(getCreateTableScript(), getCatalogName());
          log.info(this, getCatalogTabellenName() + " erfolgreich erzeugt!");
        }
        catch (Exception exc)
        {
          log.error(this, "Exception beim Erzeugen der neue Tabelle: '"
            + getCatalogTabellenName() + "'\n\n", exc);
          throw;
        }
      }

      //-----------------------
      public void doDeleteZeitraumApoIK(int apoIK)
      //-----------------------
      {
        // Deletes this table's rows for the current Zeitraum whose first nine Identifier
        // characters equal apoIK's decimal text, for example apoIK 123456789 matches "123456789…".
        string script = "";
        // Creates the table if needed, so the DELETE never targets a missing table.
        checkDBExists();
        script = script +
           "DELETE FROM " + getCatalogTabellenName() + " WHERE      Zeitraum = " + getZeitraumAsInt().ToString() + NEWLINE +
           " AND SUBSTRING(Identifier,1,9) = '" + apoIK.ToString() + "'" + NEWLINE +
           "GO" + NEWLINE;
        DBCoreLib.DBWork.executeSQLScript(script, getCatalogName());
      }

      //-----------------------
      private string getInsertStatement(KennzahlenIF kennzahlenIF)
      //-----------------------
      {
        string script = "";
        // The INSERT lists no columns, so value order must match the column order in
        // getCreateTableScript: Zeitraum, Identifier, type, creation time, then the Kennzahlen
        // values.
        script = script +
           "INSERT INTO " + getCatalogTabellenName() + " VALUES ("                                                                                + NEWLINE +
           getZeitraumAsInt().ToString()                                                                                                               + NEWLINE + ", " + 
           "'" + (identifier ?? "").Replace("'", "''") + "'"                                                                                           + NEWLINE + ", " +
           kennzahlenIF.TypeOfKennzahl.ToString()                                                                                                      + NEWLINE + ", "     +
           "getDate()"                                                                                                                                 + NEWLINE + ", " +
           kennzahlenIF.getRezeptAnzahl().ToString()                                                                                                   + NEWLINE + ", " +
           kennzahlenIF.getGesamtBruttoInEuroSQL()                                                                                                     + NEWLINE + ", " +
           kennzahlenIF.getGesamtZuzahlungInEuroSQL()                                                                                                  + NEWLINE + ", " +
           kennzahlenIF.getPackungen().ToString()                                                                                                      + NEWLINE + ", " +
           kennzahlenIF.getATNPInEuroSQL()                                                                                                             + NEWLINE + ", " +
           kennzahlenIF.getRohgewinnNettoInEuroSQL()                                                                                                   + NEWLINE + ", " +
           kennzahlenIF.getVerordnungsAnzahl().ToString()                                                                                              + NEWLINE +
           ")" + NEWLINE +
           "GO";
        return script;
      }

      //-----------------------
      public static void CreateApoViews()
      //-----------------------
      {
        // Returns silently when the catalog is absent, so views are only created after the catalog
        // exists.
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
          return;

        try
        {
          Log.getInstance().debug("Kumulierung", "Erzeuge ApoMonat View");
          // Runs the embedded month, quarter and year scripts in this order. A failure stops the
          // remaining scripts and is logged and rethrown.
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Monat_vs_Vormonat
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge ApoQuartal View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Quartal_vs_VorQuartal
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge ApoJahr View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Jahr_vs_Vorjahr
            , getCatalogName());
        }
        catch (Exception exc)
        {
          Log.getInstance().error("Kumulierung", "Exception beim Erzeugen Apo Views in Catalog: '"
            + getCatalogName() + "'\n\n", exc);
          throw;
        }
      }

      //-----------------------
      public static void CreateArztViews()
      //-----------------------
      {
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
          return;

        try
        {
          Log.getInstance().debug("Kumulierung", "Erzeuge ArztMonat View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Arzt_Monat_vs_Vormonat
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge ArztQuartal View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Arzt_Quartal_vs_VorQuartal
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge ArztJahr View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Arzt_Jahr_vs_Vorjahr
            , getCatalogName());
        }
        catch (Exception exc)
        {
          Log.getInstance().error("Kumulierung", "Exception beim Erzeugen Arzt Views in Catalog: '"
            + getCatalogName() + "'\n\n", exc);
          throw;
        }
      }

      //-----------------------
      public static void CreateBtrViews()
      //-----------------------
      {
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
          return;

        try
        {
          Log.getInstance().debug("Kumulierung", "Erzeuge BtrMonat View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Btr_Monat_vs_Vormonat
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge BtrQuartal View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Btr_Quartal_vs_VorQuartal
            , getCatalogName());
          Log.getInstance().debug("Kumulierung", "Erzeuge BtrJahr View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Btr_Jahr_vs_Vorjahr
            , getCatalogName());
        }
        catch (Exception exc)
        {
          Log.getInstance().error("Kumulierung", "Exception beim Erzeugen Btr Views in Catalog: '"
            + getCatalogName() + "'\n\n", exc);
          throw;
        }
      }

      //-----------------------
      public static void CreateKstViews()
      //-----------------------
      {
        // Returns silently when the catalog is absent.
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
          return;

        try
        {
          // Only a month comparison script exists for the Kst prefix.
          Log.getInstance().debug("Kumulierung", "Erzeuge KstMonat View");
          DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.Statistik_Kst_Monat_vs_Vormonat
            , getCatalogName());
        }
        catch (Exception exc)
        {
          Log.getInstance().error("Kumulierung", "Exception beim Erzeugen Kst Views in Catalog: '"
            + getCatalogName() + "'\n\n", exc);
          throw;
        }
      }

      //-----------------------
      private string getCreateTableScript()
      //-----------------------
      {
        // Arzt identifiers get 9 more characters than the other types, 31 instead of 22.
        short identifierLen = 22;
        if (getTabellenName().Substring(0, 4) == "Arzt")
          identifierLen = (short)(identifierLen + 9);
        return
           "CREATE TABLE " + getTabellenName() + " ("                   + NEWLINE +
           "    Zeitraum                   SMALLINT   NOT NULL"        + NEWLINE +
           "  , Identifier                 varchar(" + identifierLen.ToString() + ") NOT NULL" + NEWLINE +
           "  , TypeOfKennzahl             TinyInt    NOT NULL"        + NEWLINE +
           "  , AngelegtAm                 DateTime   NOT NULL"        + NEWLINE +
           "  , Rezeptanzahl               INT"                        + NEWLINE +
           "  , GesamtBrutto               numeric(14,2)"              + NEWLINE +
           "  , GesamtZuzahlung            numeric(14,2)"              + NEWLINE +
           "  , Packungen                  INT"                        + NEWLINE +
           "  , ATNP                       numeric(14,2)"              + NEWLINE +
           "  , RohgewinnNetto             numeric(14,2)"              + NEWLINE +
           "  , Verordnungen               INT"                        + NEWLINE +
           ")" + NEWLINE +
           "GO" + NEWLINE +
           "CREATE UNIQUE INDEX " + getTabellenName()
              + "_Idx0 ON " + getTabellenName() + " (Zeitraum, Identifier, TypeOfKennzahl)" + NEWLINE +
           "GO" + NEWLINE +
           "GRANT SELECT ON " + getTabellenName() + " TO PUBLIC" + NEWLINE +
           "GO" + NEWLINE +
           "IF NOT EXISTS (SELECT name FROM sysobjects WHERE name = 'TypeOfKennzahlen' AND Type = 'U')" + NEWLINE +
           "BEGIN" + NEWLINE +
           "  CREATE TABLE TypeOfKennzahlen ( TypeOfKennzahlen TinyINT, Bezeichnung varchar(50) )" + NEWLINE +
           "  INSERT INTO TypeOfKennzahlen VALUES (0, 'Sprechstundenbedarf')" + NEWLINE +
           "  INSERT INTO TypeOfKennzahlen VALUES (1, 'Packungsstatistikrelevant')" + NEWLINE +
           "  INSERT INTO TypeOfKennzahlen VALUES (2, 'Rezeptpflichtige Arzneimittel')" + NEWLINE +
           "  INSERT INTO TypeOfKennzahlen VALUES (3, 'Nicht Rezeptpflichtige Arzneimittel')" + NEWLINE +
           "  INSERT INTO TypeOfKennzahlen VALUES (4, 'Nicht Arzneimittel')" + NEWLINE +
           "END" + NEWLINE +
           "GO"
           ;
      }

    //-----------------------
    public static void DeleteFromDB(int apoIK, int jjmm)
    //-----------------------
    {
      // Nothing to delete when the catalog is missing.
      if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
        return;

      SqlConnection sqlConn   = null;
      Log.getInstance().debug("Kumulierung", "Lösche Kumulierungen von ApoIK: '" + apoIK.ToString()
        + "' im Zeitraum: '" + jjmm.ToString() + "'");
      try
      {
        // The connection is closed and disposed in finally on every path.
        sqlConn = DBCoreLib.DBWork.getConnectionForCatalogKUMUL();
        sqlConn.Open();
        SqlCommand sqlComm = sqlConn.CreateCommand();
        // The whole batch is skipped unless ApoMonat exists. The other three month tables are then
        // assumed present. ApoMonat matches the identifier exactly, while the Arzt, Btr and Kst
        // tables match any identifier starting with the pharmacy number.
        sqlComm.CommandText =
              "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoMonat' AND type = 'U')";
              sqlComm.CommandText = sqlComm.CommandText + "  BEGIN";
              sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM ApoMonat  WHERE Zeitraum = @jjmm AND Identifier = @apoIK";
              sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM ArztMonat WHERE Zeitraum = @jjmm AND Identifier LIKE '" + apoIK.ToString() + "%'";
              sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM BtrMonat  WHERE Zeitraum = @jjmm AND Identifier LIKE '" + apoIK.ToString() + "%'";
              sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM KstMonat  WHERE Zeitraum = @jjmm AND Identifier LIKE '" + apoIK.ToString() + "%'";
              sqlComm.CommandText = sqlComm.CommandText + "  END";
        sqlComm.Parameters.Add("@apoIK", System.Data.SqlDbType.VarChar, 22);
        sqlComm.Parameters.Add("@jjmm", System.Data.SqlDbType.SmallInt);
        sqlComm.Parameters["@apoIK"].Value = apoIK;
        // jjmm is the stored month code, for example 2012 for December 2020, as built by the month
        // constructor.
        sqlComm.Parameters["@jjmm"].Value  = jjmm;
        sqlComm.Prepare();
        // The count covers rows removed across the DELETE statements of the batch.
        int nol =  sqlComm.ExecuteNonQuery();
        Log.getInstance().debug("ApothekenBenchmark"
          , "Es wurden '" + nol.ToString() + "' Datensätze für Kumulierungen: '"
            + apoIK.ToString() + "' im Zeitraum: '" + jjmm.ToString() + "' erfolgreich gelöscht!");
        return;
      }
      catch (Exception exc)
      {
        Log.getInstance().error("ApothekenBenchmark"
          , "Exception bei Methode: " + "DeleteFromDB():"
          + "\n\n" + exc.ToString());
        throw;
      }
      finally
      {
        if (sqlConn != null)
        {
          sqlConn.Close();
          sqlConn.Dispose();
          sqlConn = null;
        }
      }
    }

      //-----------------------
      public static void DeleteJahrFromDB(int apoIK, int jjjj)
      //-----------------------
      {
        if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
          return;

        SqlConnection sqlConn   = null;
        Log.getInstance().debug("Kumulierung", "Lösche Kumulierungen von ApoIK: '" + apoIK.ToString() + "' für Jahr: '" + jjjj.ToString() + "'");
        try
        {
          sqlConn = DBCoreLib.DBWork.getConnectionForCatalogKUMUL();
          sqlConn.Open();
          SqlCommand sqlComm = sqlConn.CreateCommand();
          sqlComm.CommandText =
            "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoMonat' AND type = 'U')";
            sqlComm.CommandText = sqlComm.CommandText + "  BEGIN";
            // Only month tables are cleared. Integer division drops the month, for example
            // Zeitraum 2012/100 = 20, matching @jj = 2020-2000. Quarter and year tables keep their
            // rows.
            sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM ApoMonat  WHERE Identifier = @apoIK AND Zeitraum / 100 = @jj";
            sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM ArztMonat WHERE Identifier LIKE '" + apoIK.ToString() + "%' AND Zeitraum / 100 = @jj";
            sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM BtrMonat  WHERE Identifier LIKE '" + apoIK.ToString() + "%' AND Zeitraum / 100 = @jj";
            sqlComm.CommandText = sqlComm.CommandText + "    DELETE FROM KstMonat  WHERE Identifier LIKE '" + apoIK.ToString() + "%' AND Zeitraum / 100 = @jj";
            sqlComm.CommandText = sqlComm.CommandText + "  END";
          sqlComm.Parameters.Add("@apoIK", System.Data.SqlDbType.VarChar, 22);
          sqlComm.Parameters["@apoIK"].Value = apoIK;
          // Two-digit year form of the stored month codes, for example 2020 becomes 20.
          sqlComm.Parameters.Add("@jj", System.Data.SqlDbType.SmallInt).Value = jjjj - 2000;
          sqlComm.Prepare();
          int nol =  sqlComm.ExecuteNonQuery();
          Log.getInstance().debug("ApothekenBenchmark"
            , "Es wurden '" + nol.ToString() + "' Datensätze für Kumulierungen: '"
              + apoIK.ToString() + "' für Jahr: '" + jjjj.ToString() + "' erfolgreich gelöscht!");
          return;
        }
        catch (Exception exc)
        {
          Log.getInstance().error("ApothekenBenchmark"
            , "Exception bei Methode: " + "DeleteJahrFromDB():"
            + "\n\n" + exc.ToString());
          throw;
        }
        finally
        {
          // Releases the connection whether the delete succeeded or threw.
          if (sqlConn != null)
          {
            sqlConn.Close();
            sqlConn.Dispose();
            sqlConn = null;
          }
        }
      }
   }
}
