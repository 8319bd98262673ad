/*
 * Brings a database installation up to the current schema by running a fixed sequence of one-time
 * SQL migrations and recording each completed one in the STAMM..AlterHistory table. Constructing
 * the singleton first makes sure that history table exists. execute then walks the migrations in
 * source order and asks isAppVersionExisting whether each version key is already recorded. For a
 * missing key it runs one or more helpers, then writes the key with status 1 through
 * setAppVersionStatusIntoDB. Most helpers pass an embedded resource script to
 * DBWork.executeSQLScript for one catalog, log any exception and rethrow it, so a failing step
 * stops execute before its key is recorded.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// The class holds no instance fields; the single instance exists so that constructing it
    /// creates the history table once, before any migration check queries it.
    /// </summary>
    public class AlterDB
    {
        #region declaration(s)

        /// <summary>
        /// Assigned lazily by getInstance; it stays null if the constructor throws, so a later
        /// getInstance call tries to create the history table again.
        /// </summary>
        private static AlterDB alterDB = null;
        /// <summary>
        /// Shared logger obtained when the class is first used; instance methods pass this as the
        /// log context.
        /// </summary>
        private static Log LOG = Log.getInstance();

        // Some Constants ...
        private const string NL = "\n";

        // Messages 
        public const string SETZE_FLAG_IN_DB = "Setze Flag Alter erfolgreich in DB";
        /// <summary>
        /// execute logs SETZE_FLAG_IN_DB before each status write and ERFOLGREICH_ABGESCHLOSSEN
        /// after it, so a missing second message in the log points to a failed write.
        /// </summary>
        public const string ERFOLGREICH_ABGESCHLOSSEN = "Alter erfolgreich abgeschlossen!";

        // Status of sucessfull / error
        public const int STATUS_ERROR = 0;
        /// <summary>
        /// Values stored in the Status column; execute only ever writes STATUS_ERFOLGREICH, while
        /// the error and in-progress values are read in this class only by the isAppStatus
        /// wrappers.
        /// </summary>
        public const int STATUS_ERFOLGREICH = 1;
        public const int STATUS_IN_PROGRESS = 2;

        // this is the existing centralized catalog name
        public const string TABLENAME = "AlterHistory";
        /// <summary>
        /// Catalog that holds the history table; helpers also pass it to DBWork.executeSQLScript
        /// when a script targets STAMM rather than a yearly APO catalog or another catalog.
        /// </summary>
        public const string CATALOGNAME = "STAMM";

        #endregion declaration(s)

        #region constructor(s)

        // singleton implementation...
        public static AlterDB getInstance()
        {
            // The first call builds the instance, which runs the table check; later calls return
            // the same object without touching the database.
            if (alterDB == null)
            {
                alterDB = new AlterDB();
            }

            return alterDB;
        }

        // Singleton constructor
        private AlterDB()
        {
            // Runs the existence check during construction so the history table is in place before
            // execute queries it; an exception from createTable propagates out of getInstance and
            // leaves the field unset.
            this.createTableWhenNotExisting();
        }


        #endregion constructor(s)

        #region public instance methods(s)

        /// <summary>
        /// creates the needed "AlterHistory" Table 
        /// </summary>
        public void createTableWhenNotExisting()
        {
            // only if unexisting
            if (!De.BradeFen.DBCoreLib.DBWork.isTableExistingInCatalog(AlterDB.TABLENAME, AlterDB.CATALOGNAME))
            {
                // createTable logs its own failure and rethrows, so the exception reaches the
                // constructor and getInstance.
                this.createTable();
            }
        }

        /// <summary>
        /// returns this CatalogName
        /// </summary>
        /// <returns></returns>
        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        /// <summary>
        /// returns this Tabellennamen
        /// </summary>
        /// <returns></returns>
        public static string getTabellenName()
        {
            return TABLENAME;
        }

        /// <summary>
        /// returns this Catalog/Tabellennamen
        /// </summary>
        /// <returns></returns>
        public static string getCatalogTabellenName()
        {
            // Joins the names with two dots, giving "STAMM..AlterHistory", a three-part name that
            // SQL Server resolves in the STAMM database under the default schema; all three SQL
            // statements in this class build their table reference from it.
            return CATALOGNAME + ".." + TABLENAME;
        }

        /// <summary>
        /// Diese Methode checkt ob Alter Skripte für die APO-DBe existieren und notwendig sind.
        /// Diese werden dann ausgeführt...
        /// </summary>
        public void execute()
        {
            // Counts only the migration blocks that ran in this call; it is used solely for the
            // closing log lines.
            int alterCountDB = 0;

            // Prüfe Alter APO Schema Update 05.00.03
            if (false == isAppVersionExisting("0.5.0.3"))
            {
                // Update Benchmark Views
                LOG.debug(this, "Benchmark Views ...");
                ApothekenBenchmark.CreateApoViews();

                // Update Kumul Apo Views
                LOG.debug(this, "Kumul Apo Views ...");
                Kumulierung.CreateApoViews();

                // Update Kumul Views
                LOG.debug(this, "Kumul Arzt Views ...");
                Kumulierung.CreateArztViews();

                // Update Kumul Views
                LOG.debug(this, "Kumul Betriebsstätten Views ...");
                Kumulierung.CreateBtrViews();

                // Erweiter Positionsdaten um Feld isAuswertungsRelevant
                LOG.debug(this, "Erweiter Positionsdaten um Feld isAuswertungsRelevant ...");
                // Touches only APO2008 and APO2009, and silently skips either one if its catalog
                // or Positionsdaten table is missing; the version is still recorded afterwards.
                this.doErweiterPositionsdaten2008und2009UmIsAuswertungsRelevant();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                // Written only after every step above returned normally; this row is what makes
                // isAppVersionExisting return true on the next call, so the block is then skipped.
                setAppVersionStatusIntoDB("0.5.0.3", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                // Incremented only inside a block that ran to completion, never for skipped keys.
                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 05.00.07
            if (false == isAppVersionExisting("0.5.0.7"))
            {
                // Update Arzneidaten
                this.doTruncateArzneidaten();

                LOG.debug(this, "Erweiter Arzneimitteldaten ...");
                this.doErweiterArzneimitteldaten();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("0.5.0.7", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 05.01.01
            if (false == isAppVersionExisting("0.5.1.1"))
            {
                // Update Menüstruktur Views
                LOG.debug(this, "Anpassungen der Menüstrukturen ...");
                this.doAnpassungDerMenueStruktur();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("0.5.1.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 05.01.02
            if (false == isAppVersionExisting("0.5.1.2"))
            {
                // Update RezeptMemo
                LOG.debug(this, "Anpassungen der Rezeptmemo ...");
                // Alter0512 runs on STAMM before the per-year view replacement below; if it
                // throws, the view replacement is not reached.
                this.doAnpassungRezeptMemo();

                LOG.debug(this, "Replacing Rezeptsatz Views .. ");
                // Processes APO2008 to APO2010 only. For each of these catalogs that has both
                // Rezeptdaten and Positionsdaten, it applies Alter0512_II and then rebuilds the
                // Rezeptsatz view.
                this.doReplaceRezeptsatzViewUmIdStapel();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("0.5.1.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 05.01.05
            if (false == isAppVersionExisting("0.5.1.5"))
            {
                // Create DontShowDocNr 
                LOG.debug(this, "Create DontShowDocNr ...");
                // Runs the DontShowDocNr_Create resource on STAMM without first checking whether
                // the table already exists.
                this.doCreateDontShowdocNr();

                // Update Idendifier 31  for KUMUL..ArztMonat
                LOG.debug(this, "Alter Identifier 31 kumul..ArztMonat ...");
                this.doAlterIdentifierarztMonat();


                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("0.5.1.5", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 05.02.00
            if (false == isAppVersionExisting("0.5.2.0"))
            {
                // Insert INTO stamm..Funktionen Blutzucker-Teststreifen ...
                LOG.debug(this, "Insert Blutzucker-Teststreifen Menüstruktur ...");
                this.doInsertMenuestruckturBlutzuckerTeststreifen();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("0.5.2.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);


                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 01.00.05.01
            if (false == isAppVersionExisting("1.0.5.1"))
            {
                // ALTER Muster16ID in Rezeptdaten
                LOG.debug(this, "Alter Rezeptdaten um Muster16ID ...");
                // Covers APO2008 to APO2011. The view rebuild inside depends on Positionsdaten, so
                // a catalog that has only Rezeptdaten gets the ALTER script but no rebuilt view.
                this.doAlterRezeptdatenUmMuster16ID();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("1.0.5.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 01.00.07.02
            if (false == isAppVersionExisting("1.0.7.2"))
            {
                // Erzeuge Wiedereinreicherdaten
                LOG.debug(this, "Erweiter alle vorhandenen APOJJJJ um Wiedereinreicher ...");
                // Delegates to WiederEinreicherdaten.CreateTableForAllKownCatalogs, which chooses
                // the catalogs itself; its exception is logged and rethrown by the helper.
                this.doErzeugeWiederEinreicher();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("1.0.7.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 01.08.00
            if (false == isAppVersionExisting("1.0.8.0"))
            {
                // Insert INTO stamm..Funktionen RestzahlungsInfo ...
                LOG.debug(this, "Erweiter Menüstrucktur RestzahlungsInfo...");
                this.doInsertMenuestruckturRestzahlungsInfo();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("1.0.8.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 02.00.01.01
            if (false == isAppVersionExisting("2.0.1.1"))
            {
                // Insert INTO stamm..Funktionen Zuzahlung Seriendruck ...
                LOG.debug(this, "Erweiter Menüstrucktur Zuzahlung Seriendruck...");
                this.doInsertMenuestruckturZuzahlungSeriendruck();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("2.0.1.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 02.00.01.04
            if (false == isAppVersionExisting("2.0.1.4"))
            {
                // Insert INTO stamm..Funktionen Online Updates ...
                LOG.debug(this, "Erweiter Menüstruktur Online Updates...");
                // Same shape as the other menu inserts: one resource script on STAMM, with
                // exceptions logged and rethrown.
                this.doInsertMenuestruckturOnlineUpdate();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("2.0.1.4", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 02.00.05.00
            if (false == isAppVersionExisting("2.0.5.0"))
            {
                // Insert INTO stamm..Funktionen Abholtermine anzeigen ...
                LOG.debug(this, "Erweiter Menüpunkt Abholtermine anzeigen ...");
                this.doInsertMenuepunktAbholtermineAnzeigen();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("2.0.5.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 02.00.08.02
            if (false == isAppVersionExisting("2.0.8.2"))
            {
                // Insert INTO stamm..Funktionen Parenteralia Verwurdsdaten online abrufen ...
                LOG.debug(this, "Erweiter Menüpunkt Parenteralia Verwurfsdaten online abrufen ...");
                this.doInsertMenuepunktParenteraliaVerwurfsdatenOnlineAbrufen();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("2.0.8.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 25.01.06.0
            // Anpassungen der Rezeptsatz-Views
            if (false == isAppVersionExisting("25.01.6.0"))
            {
                LOG.debug(this, "Update/Replace Rezeptsatz_View ...");
                // Unlike the older view rebuilds, this one takes its catalog list from
                // DBWork.getAllDatabasesAPO2XXX at run time instead of a fixed array. It therefore
                // reaches every yearly APO catalog that call reports.
                doUpdateReplaceRezeptsatzView();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("25.01.6.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 03.00.04.00
            if (false == isAppVersionExisting("3.0.4.0"))
            {
                // Insert INTO stamm..Funktionen Nicht abgerechnete Rezepte und AnlageDerBerichtigungen ...
                LOG.debug(this, "Erweiter Menüpunkt Nicht abgerechnete Rezepte etc. ...");
                this.doInsertMenuepunktRuecklaeuferInfos();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("3.0.4.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 03.00.06.00
            if (false == isAppVersionExisting("3.0.6.0"))
            {
                // Insert INTO stamm..Funktionen  Anlage der Berichtigungen ...
                LOG.debug(this, "Erweiter Menüpunkt Anlage der Berichtigungen. ...");
                this.doInsertMenuepunktRuecklaeuferInfos();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("3.0.6.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 03.00.07.00
            if (false == isAppVersionExisting("3.0.7.0"))
            {
                // Insert INTO stamm..Funktionen Hilfe und Hotline ...
                LOG.debug(this, "Erweiter Menüpunkt Hilfe und Hotline. ...");
                this.doInsertMenuepunkteHilfeHotline();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("3.0.7.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 04.00.06.00
            if (false == isAppVersionExisting("4.0.6.0"))
            {
                // Insert INTO stamm..Funktionen Apoabgleich Pflegehilfsmittel ...
                LOG.debug(this, "Erweiter Menüpunkt apoabgleich u. Pflegehilfsmittel ...");
                this.doInsertMenuepunkteApoabgleichPflegehilfsmittel();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("4.0.6.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 23.08.1.0 
            if (false == isAppVersionExisting("23.08.1.0"))
            {
                // Insert INTO stamm..APO_ERWEITERT_BENUTZER  Konfigspalte IsRetaxInstalliert ...
                LOG.debug(this, "Deploying Retax ...");
                // Runs Alter4040 on STAMM through doDeployRetax; like the neighbouring blocks, it
                // has no catalog or table precheck.
                this.doDeployRetax();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("23.08.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 04.00.09.00
            if (false == isAppVersionExisting("4.0.9.0"))
            {
                // Insert INTO stamm..Funktionen TransferHinweise ... und stamm..FunktionenGruppen ...
                LOG.debug(this, "Deploying TransferHinweise ...");
                this.doDeployTransferHinweise();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("4.0.9.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 25.12.01.0 
            if (false == isAppVersionExisting("25.12.1.0"))
            {
                // Insert INTO stamm..Funktionen += ADBChecked ... etc.
                LOG.debug(this, "Deploying/Extending ADBChecked ...");
                this.doDeployADBChecked();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("25.12.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 04.01.01.02
            if (false == isAppVersionExisting("4.1.1.2"))
            {
                // Insert INTO stamm..Funktionen +=MultiInstance   Konfigspalte IsMultiInstanceEnabled ...
                LOG.debug(this, "Deploying MultiInstance ...");
                this.doDeployMultiInstance();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("4.1.1.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 21.00.08:00
            if (false == isAppVersionExisting("21.0.8.0"))
            {
                // Extend/Add INTO stamm..Funktionen HIMIRegelungen, Einstellungen, Antrag, AntragPositionen, HIMIImportDaten ...
                LOG.debug(this, "Deploying/Extend Antrag und AntragPositionen fuer Pflege-Himi. ...");
                this.doDeployAntragUndAntragPositionenFuerPflegeHimi();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("21.0.8.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 05.00.04.03
            if (false == isAppVersionExisting("5.0.4.3"))
            {
                // Renaming COMMONINFO => STAMM und ergänzen ...
                LOG.debug(this, "Renaming RetaxAdmin etc. ...");
                this.doRenaming2RetaxAdmin();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("5.0.4.3", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 05.01.01.03
            if (false == isAppVersionExisting("5.1.1.3"))
            {
                // Insert INTO stamm..Funktionen += Kunden, KundenDokumDetails, KundenDokumMaster ...
                LOG.debug(this, "Deploy Kunden-Akte ...");
                this.doDeployKundenAkteMenuepunkte();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("5.1.1.3", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 05.01.01.00
            if (false == isAppVersionExisting("5.1.1.0"))
            {
                // CREATE Kunden, KundenDokumMaster, KundenDokumDetails
                LOG.debug(this, "Deploy Kunden-Akte DB-Struktures ...");
                this.doDeployKundenAkteDBStructures();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("5.1.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 06.00.02.03
            if (false == isAppVersionExisting("6.0.2.3"))
            {
                // CREATE stamm..TableDataViewIdentifiers, APOKONFIGLH, stamm..APOKONFIGHM, stamm..ApoKonfigMahnungsausdruck
                LOG.debug(this, "Deploy ApoKonfig DB-Strukturen ...");
                this.doDeployApoKonfigDBStructuren();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("6.0.2.3", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 21.01.02.00
            if (false == isAppVersionExisting("21.1.2.0"))
            {
                // Erweiter die Tabelle stamm..ZUGRIFFSGRUPPENBERECHTIGUNGEN um die Felder für IsHimiAdocEnabled 
                LOG.debug(this, "Eingeschraenkte Benutzergruppe um 'Parenteralia inkl. Verwurf' erweitern ...");
                // Runs Alter6034 on STAMM through
                // EingeschraenkteBenutzergruppeUmHiMiAdocErweitern; an exception is logged and
                // rethrown.
                this.EingeschraenkteBenutzergruppeUmHiMiAdocErweitern();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("21.1.2.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 6.00.05.00
            if (false == isAppVersionExisting("6.0.5.0"))
            {
                // Erweiter die Tabellen: HochpreisArzneimittel, TaxCash, APOINTERN2

                LOG.debug(this, "Hochpreis Arzneimittel...");
                this.doHochpreis_Arzneimittel_apocash_etc();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("6.0.5.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 6.01.00.02
            if (false == isAppVersionExisting("6.1.0.2"))
            {
                // Erweiter die Tabellen: HochpreisArzneimittel, TaxCash, APOINTERN2

                LOG.debug(this, "Hochpreis Arzneimittel...");
                this.doHochpreis_Arzneimittel_apocash_etc();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("6.1.0.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 7.00.01.00
            if (false == isAppVersionExisting("7.0.1.0"))
            {
                // STAMM..Dosiertabelle   --->  Dosiertabelle, DosiertabelleWarnung, DataViewIdentifiers

                LOG.debug(this, "Datenbankanpassungen Faktor ...");
                // Applies AlterExtendFaktor and rebuilds the Rezeptsatz view in each existing
                // catalog of the fixed list APO2008 to APO2016; catalogs for later years are not
                // touched by this block.
                this.doDatenbankAnpassungenFaktorInPositionsdaten();

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("7.0.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 7.00.03.00
            if (false == isAppVersionExisting("7.0.3.0"))
            {
                // Insert INTO stamm..Funktionen Hilfreiche Web-Links ...

                LOG.debug(this, "Datenbankanpassungen 'Hilfreiche Web-Links' ...");
                // From here on most blocks pass resource text straight to doExecuteThisScript,
                // which always targets STAMM.
                this.doExecuteThisScript(Resources.Alter7030);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("7.0.3.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 7.00.09.04
            if (false == isAppVersionExisting("7.0.9.4"))
            {
                // Update .NET 4.6.2 und ClientOS
                LOG.debug(this, "Datenbankanpassungen 'Aktualisierung auf .NET 4.6.2 und ClientOS ...");
                this.doExecuteThisScript(Resources.Alter7041);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("7.0.9.4", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 18.00.01.01
            if (false == isAppVersionExisting("18.0.1.1"))
            {
                // Datenbankanpassungen in Bezug Apoabgleich Recherche...
                LOG.debug(this, "Datenbankanpassungen 'DordadexAvnApp' apoabgleich Recherche ...");
                this.doExecuteThisScript(Resources.Alter17120);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("18.0.1.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 18.00.02.00
            if (false == isAppVersionExisting("18.0.2.0"))
            {
                // Datenbankanpassungen in Bezug Apoabgleich Recherche...
                LOG.debug(this, "Datenbankanpassungen 'DordadexAvnApp' apoabgleich Recherche ...");
                this.doExecuteThisScript(Resources.Alter18020);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("18.0.2.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 18.00.02.02
            if (false == isAppVersionExisting("18.0.2.2"))
            {
                // Datenbankanpassungen Apotheken-Extradaten (Neuer Kunden-Typ noch nicht bzw. veraltet)
                LOG.debug(this, "Datenbankanpassungen Apotheken-Extradaten ...");
                this.doExecuteThisScript(Resources.Alter18022);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("18.0.2.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 18.00.06.00
            if (false == isAppVersionExisting("18.0.6.0"))
            {
                // Datenbankanpassung Umbenennung Blutzucker-Teststreifen Analyse & apoabgleich Bestandsabgleich ...
                LOG.debug(this, "Datenbankanpassung Umbenennung Blutzucker-Teststreifen Analyse u. apoabgleich Bestandsabgleich ...");
                this.doExecuteThisScript(Resources.Alter18031);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("18.0.6.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 26.09.1.0
            if (false == isAppVersionExisting("26.09.1.0"))
            {
                // Datenbankanpassung Erweiterung ClientOS ...
                LOG.debug(this, "Datenbankanpassung Erweiterung ClientOS um weitere Felder ...");
                this.doExecuteThisScript(Resources.Alter18091);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("26.09.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 18.01.1.0
            if (false == isAppVersionExisting("18.1.1.0"))
            {
                // Datenbankanpassung Erstellung Table CheckUrlSecurity...
                LOG.debug(this, "Datenbankanpassung CREATE CheckUrlSecurity ...");
                this.doExecuteThisScript(Resources.Alter18110);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("18.1.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 19.0.1.0
            if (false == isAppVersionExisting("19.0.1.0"))
            {
                // Datenbankanpassung Neuer Menüpunkt KVdigital ...
                LOG.debug(this, "Datenbankanpassung Neuer Menüpunkt KVdigital ...");
                this.doExecuteThisScript(Resources.Alter19010);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("19.0.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 26.05.0.0
            if (false == isAppVersionExisting("26.05.0.0"))
            {
                // Datenbankanpassung HeartBeat ...
                LOG.debug(this, "Datenbankanpassung HeartBeat ...");
                this.doExecuteThisScript(Resources.Alter19020);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("26.05.0.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 19.1.1.0/19.1.1.1/19.1.1.2
            if (false == isAppVersionExisting("19.1.1.2"))
            {
                // Datenbankanpassung CSV-Bestandsabgleich und NVF-Analyse...
                LOG.debug(this, "Datenbankanpassung CSV-Bestandsabgleich u. NVF-Analyse ...");
                this.doExecuteThisScript(Resources.Alter19041);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("19.1.1.2", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 19.0.7.9
            if (false == isAppVersionExisting("19.0.7.9"))
            {
                // Datenbankanpassung PKV-Manager...
                LOG.debug(this, "Neuer Menüpunkt PKV-Manager ...");
                this.doExecuteThisScript(Resources.Alter19079);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("19.0.7.9", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 20.1.1.0
            if (false == isAppVersionExisting("20.1.1.0"))
            {
                // ++Menuepunkte eRezepte/AdAM/easyfaktura ...
                LOG.debug(this, "Neue Menüpunkte eRezepte/AdAM/easyfaktura ...");
                this.doExecuteThisScript(Resources.Alter20070);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("20.1.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 20.0.9.1
            if (false == isAppVersionExisting("20.0.9.1"))
            {
                // ++tblDataViewIdentifiers()Datensicherung/Datenrücksicherung-Zahlbetraege ...
                LOG.debug(this, "Datensicherung erweitern um Zahlbeträge und HIMIGenehmigungAntrag ...");
                this.doExecuteThisScript(Resources.Alter20091);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("20.0.9.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 20.0.9.0
            if (false == isAppVersionExisting("20.0.9.0"))
            {
                // ++Tabellendaten="CsvZuordnungen" ...
                LOG.debug(this, "Neue Tabelle CsvZuordnungen ...");
                this.doExecuteThisScript(Resources.Alter20090);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("20.0.9.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }


            // Prüfe Alter APO Schema Update 25.11.3.0
            if (false == isAppVersionExisting("25.11.3.0"))
            {
                // modifyfunctions=HeartBeat erweitert um "Resend P105-Anlage-3" und TA7-Datensicherung ...
                LOG.debug(this, "HeartBeat erweitert um 'Resend P105-Anlage-3' und 'TA7-Datensicherung' ...");
                this.doExecuteThisScript(Resources.Alter21010);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("25.11.3.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 23.0.1.1
            if (false == isAppVersionExisting("23.0.1.1"))
            {
                // Belegerfassung ...
                LOG.debug(this, "Erweiterung der Belegerfassung: Menuepunkte, DB, Tabellen ...");
                this.doExecuteThisScript(Resources.Alter21032);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("23.0.1.1", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 26.11.0.0
            if (false == isAppVersionExisting("26.11.0.0"))
            {
                // Menuepunkte anpassen ...
                LOG.debug(this, "Menuepunkte wurden angepasst.");
                this.doExecuteThisScript(Resources.Alter21100);

                // Benutzer hat Menuepunkt ClientOSKonfig freizuschalten ...
                this.GiveAccessToFuncNrForAllBenutzerNrn(100005);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("26.11.0.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 26.01.0.0
            if (false == isAppVersionExisting("26.01.0.0"))
            {
                // Benutzer Erweiterung IsVerlaeufigesPasswortAendern ...
                LOG.debug(this, "Tabelle Benutzer wurde um Spalte 'IsVerlaeufigesPasswortAendern' erweitert.");
                this.doExecuteThisScript(Resources.Alter22061);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("26.01.0.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 23.08.00.00
            if (false == isAppVersionExisting("23.08.0.0"))
            {
                // Benutzer hat Menuepunkt ApothekenStammdaten freizuschalten ...
                this.GiveAccessToFuncNrForAllBenutzerNrn(700016);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("23.08.0.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 23.09.01.00
            if (false == isAppVersionExisting("23.09.1.0"))
            {
                // Benutzer hat Menu Abrechnung->TaxCash und Abrechnung->Kassenbewertung freizuschalten ...
                this.GiveAccessToFuncNrForAllBenutzerNrn(900001);
                // Each grant is its own script execution. If 900002 or 900004 fails, the earlier
                // grants stay applied and the next call repeats all three, so the
                // AddBenutzer2FuncNr template runs again for numbers it has already handled.
                this.GiveAccessToFuncNrForAllBenutzerNrn(900002);
                this.GiveAccessToFuncNrForAllBenutzerNrn(900004);

                // Update AlterDB-Flag
                LOG.debug(this, SETZE_FLAG_IN_DB);
                setAppVersionStatusIntoDB("23.09.1.0", STATUS_ERFOLGREICH);
                LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                alterCountDB++;
            }

            // Prüfe Alter APO Schema Update 24.07.01.00
            if (false == isAppVersionExisting("24.07.1.0"))
            {
                if (DBWork.isDatabaseCatalogExisting("EREZEPT"))
                {
                    // The script text switches to EREZEPT with use, ends with a GO line, and is
                    // also given EREZEPT as the catalog. The truncate runs directly here without
                    // the log-and-rethrow wrapper the helpers use.
                    if (DBWork.isTableExistingInCatalog("AbgerechneteJJMM", "EREZEPT"))
                    {
                        // Truncate Table AbgerechneteJJMM in EREZEPT ...
                        DBWork.executeSQLScript("use EREZEPT\ntruncate table AbgerechneteJJMM\nGO\n", "EREZEPT");

                        // Update AlterDB-Flag
                        LOG.debug(this, SETZE_FLAG_IN_DB);
                        setAppVersionStatusIntoDB("24.07.1.0", STATUS_ERFOLGREICH);
                        LOG.debug(this, ERFOLGREICH_ABGESCHLOSSEN);

                        alterCountDB++;
                    }
                }
            }

            // Ermittle Anzahl ausgeführter Skripte...
            if (alterCountDB == 0)
            {
                // Returns before the count log, so a run with nothing to do logs only this
                // message.
                LOG.debug(this, "Alter nicht notwendig!");
                return;
            }

            // The count covers every block that completed, e.g. 2 when exactly two keys were
            // missing and both blocks finished.
            LOG.debug(this, "Anzahl Alter-DB: " + alterCountDB.ToString());
        }


        /// <summary>
        /// Prüfe vorher die vorhandene DB-Version (APPVERSION in AlterDB)
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private bool isAppStatusError(string appVersion)
        {
            // Checks for a row with this version and status 0; like the other two wrappers below,
            // it only fixes the status argument of isAppStatusExisting to one constant.
            return this.isAppStatusExisting(appVersion, STATUS_ERROR);
        }

        /// <summary>
        /// Prüfe vorher die vorhandene DB-Version (APPVERSION in AlterDB)
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private bool isAppStatusErfolgreich(string appVersion)
        {
            return this.isAppStatusExisting(appVersion, STATUS_ERFOLGREICH);
        }

        /// <summary>
        /// Prüfe vorher die vorhandene DB-Version (APPVERSION in AlterDB)
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private bool isAppStatusInProgress(string appVersion)
        {
            return this.isAppStatusExisting(appVersion, STATUS_IN_PROGRESS);
        }

        /// <summary>
        /// Prüfe vorher die vorhandene DB-Version (APPVERSION in AlterDB)
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private bool isAppStatusExisting(string appVersion, int status)
        {
            // Each call opens its own connection to STAMM and closes it in finally, whether the
            // query returns or throws.
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                // The table name is concatenated from class constants, while version and status
                // are bound as parameters.
                command.CommandText = "SELECT COUNT(*) As Anzahl FROM " + AlterDB.getCatalogTabellenName() + "  WHERE AppVersion = @appVersion AND Status = @status";

                // SqlCommand.Prepare needs an explicit size for variable-length parameters, hence
                // the 12. Version keys should stay within 12 characters, since the parameter sends
                // at most that many.
                command.Parameters.Add("@appVersion", System.Data.SqlDbType.VarChar, 12);
                command.Parameters.Add("@status", System.Data.SqlDbType.Int);

                command.Parameters["@appVersion"].Value = appVersion;
                command.Parameters["@status"].Value = status;

                command.Prepare();

                // COUNT(*) always yields a number, so Convert.ToInt32 receives an int; e.g. no
                // matching row gives 0, and the method returns false.
                int anzahl = Convert.ToInt32(command.ExecuteScalar());
                // Only a count of exactly one is treated as present.
                if (anzahl == 1)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    // Close then Dispose inside finally, so the connection is released on both
                    // return paths and when an exception is thrown.
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Prüfe vorher die vorhandene APPVERSION in DB
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public static bool isAppVersionExisting(string appVersion)
        {
            // Static, so it can be called without getInstance. The query needs the history table
            // to exist and throws otherwise; constructing the singleton is what creates the table.
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                // Matches on AppVersion only, so a row with any status, including 0 or 2, makes
                // the key count as existing, and execute then skips the block.
                command.CommandText = "SELECT COUNT(*) As Anzahl FROM " + AlterDB.getCatalogTabellenName() + "  WHERE AppVersion = @appVersion";

                command.Parameters.Add("@appVersion", System.Data.SqlDbType.VarChar, 12);
                command.Parameters["@appVersion"].Value = appVersion;
                command.Prepare();

                int anzahl = Convert.ToInt32(command.ExecuteScalar());
                if (anzahl == 1)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Setzen einer Versionsnummer und eines Status in die DB
        /// </summary>
        /// <param name="appVersion"></param>
        /// <param name="status"></param>
        public static void setAppVersionStatusIntoDB(string appVersion, int status)
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                // Builds one T-SQL IF/ELSE batch. When a row with the same version and status
                // exists, it runs an UPDATE that sets the status it already has; otherwise it
                // INSERTs a new row.
                command.CommandText = "IF EXISTS (SELECT * FROM " + AlterDB.getCatalogTabellenName() + " WHERE AppVersion = @appVersion AND Status = @status)";
                command.CommandText = command.CommandText + "   UPDATE " + AlterDB.getCatalogTabellenName() + " SET Status = @status WHERE AppVersion = @appVersion";
                command.CommandText += " ELSE";
                // The INSERT has no column list, so it relies on AlterHistory having version then
                // status as its column order, with no other column needing a value.
                command.CommandText = command.CommandText + "   INSERT INTO " + AlterDB.getCatalogTabellenName() + " VALUES (@appVersion, @status)";

                command.Parameters.Add("@appVersion", System.Data.SqlDbType.VarChar, 12);
                command.Parameters.Add("@status", System.Data.SqlDbType.Int);

                command.Parameters["@appVersion"].Value = appVersion;
                command.Parameters["@status"].Value = status;

                // Both parameters carry explicit types and sizes, which Prepare needs.
                command.Prepare();

                // The affected row count is not checked; SQL errors propagate to execute after
                // finally has closed the connection.
                command.ExecuteNonQuery();
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        #endregion public instance methods(s)

        #region private methods

        /// <summary>
        /// Diese Methode liest die Inhalte der eingebetteten Resource AlterDB.sql und
        /// führt diesen in die Datebank STAMM ein.
        /// Ist vorher geprüft worden!
        /// </summary>
        private void createTable()
        {
            try
            {
                // Called only from createTableWhenNotExisting after its existence check; the
                // embedded AlterDB script is executed as-is in STAMM.
                LOG.info(this, "Erzeuge neue Tabelle " + AlterDB.getCatalogTabellenName() + " ...");

                DBWork.executeSQLScript(Resources.AlterDB , AlterDB.CATALOGNAME);

                LOG.info(this, AlterDB.getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Erzeugen der neue Tabelle: '" + AlterDB.getCatalogTabellenName() + "'" + NL + NL, ex);
                // Rethrow keeps the original stack trace, so the caller of getInstance sees the
                // exception from the script.
                throw;
            }
        }

        /// <summary>
        /// Diese Methode erweitert die Positionssätze in den APO-Datenbanken um ein Feld "IsAuswertungsRelevant"
        /// Ist vorher notwendig, dass die APO-Stammdaten (IsAktiv, IsAuswertungsRelevant) existieren.
        /// </summary>
        private void doErweiterPositionsdaten2008und2009UmIsAuswertungsRelevant()
        {
           // Fixed pair of catalogs; years after 2009 are not extended by this method.
           string[] possibleCatalogNames = new string[] { "APO2008", "APO2009" };

           foreach (string catalogName in possibleCatalogNames)
           {
               // Both the catalog and its Positionsdaten table must exist; otherwise the catalog
               // is skipped without any log entry.
               if (DBWork.isDatabaseCatalogExisting(catalogName) && DBWork.isTableExistingInCatalog("Positionsdaten", catalogName))
                {
                    try
                    {
                        string alter0502 = Resources.Alter0502;

                        LOG.debug(this, "Alter: " + catalogName);
                        // The same Alter0502 script text is executed once for each qualifying
                        // catalog.
                        DBWork.executeSQLScript(alter0502, catalogName);
                    }
                    catch (Exception ex)
                    {
                        LOG.error(this, "Exception beim Erweitern der Positionsdaten für: " + catalogName + NL + NL, ex);
                        // The rethrow leaves the loop, so APO2009 is not processed if APO2008
                        // fails.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Diese Methode erweitert die Arzneimitteldaten in den APO-Datenbanken um ein Feld "IstPreisAnDerAe"
        /// Ist vorher notwendig, dass die APO-Stammdaten (IsAktiv, IsAuswertungsRelevant) existieren.
        /// </summary>
        private void doErweiterArzneimitteldaten()
        {
            if (!DBWork.isDatabaseCatalogExisting("ARZNEI"))
            {
                // A missing catalog or table returns without an exception, so execute treats the
                // step as done and records its key.
                return;
            }

            if (!DBWork.isTableExistingInCatalog("Arzneidaten", "ARZNEI"))
            {
                return;
            }
            
            try
            {
                string alter0504 = Resources.Alter0504;

                LOG.debug(this, "Alter: Arzneidaten");
                // Alter0504 is executed in the ARZNEI catalog.
                DBWork.executeSQLScript(alter0504, "ARZNEI");
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Erweitern der Arzneimitteldaten", ex);
                throw;
            }
        }

        /// <summary>
        /// Diese Methode updated die Rezeptsatz Views in den APO-Datenbanken.
        /// Ist für Neuinstallation als auch Update notwendig.
        /// </summary>
        private void doUpdateRezeptsatzView()
        {
                // All three ARZNEI checks must pass before any APO catalog is looked at; if one
                // fails, the method returns without touching a view.
                if (!DBWork.isDatabaseCatalogExisting("ARZNEI"))
                {
                    return;
                }

                if (!DBWork.isTableExistingInCatalog("Arzneidaten", "ARZNEI"))
                {
                    return;
                }

                if (!DBWork.isTableExistingInCatalog("ATC", "ARZNEI"))
                {
                    return;
                }

                string[] possibleCatalogNames = new string[] { "APO2008", "APO2009", "APO2010" };

                foreach (string catalogName in possibleCatalogNames)
                {
                    // A catalog is processed only when it has both Rezeptdaten and Positionsdaten;
                    // the list stops at APO2010.
                    if (DBWork.isDatabaseCatalogExisting(catalogName) && DBWork.isTableExistingInCatalog("Rezeptdaten", catalogName) && DBWork.isTableExistingInCatalog("Positionsdaten", catalogName))
                    {
                        try
                        {
                            LOG.debug(this, "Create Rezeptsatz View: " + catalogName);
                            // The view itself is built by Rezeptdaten.CreateViewRezeptsatz for the
                            // given catalog.
                            Rezeptdaten.CreateViewRezeptsatz(catalogName);
                        }
                        catch (Exception ex)
                        {
                            LOG.error(this, "Exception beim Erzeugen des Rezeptsatz Views für: " + catalogName + NL + NL, ex);
                            throw;
                        }

                    }
                }
            
        }

        /// <summary>
        /// Diese Methode leert die erweiterte Tabelle Arzneidaten Aufgrund der hinzugefügten Spalten.
        /// </summary>
        private void doTruncateArzneidaten()
        {
            // Uses the same ARZNEI guards as doErweiterArzneimitteldaten, so when execute calls
            // both, the truncate and the extension either both run or both skip.
            if (!DBWork.isDatabaseCatalogExisting("ARZNEI"))
            {
                return;
            }

            if (!DBWork.isTableExistingInCatalog("Arzneidaten", "ARZNEI"))
            {
                return;
            }

            try
            {
                // NL puts GO on its own line, the way a T-SQL batch separator is written.
                string sql = "TRUNCATE TABLE Arzneidaten" + NL + "GO";

                LOG.debug(this, "Truncate Arzneidaten.");
                DBWork.executeSQLScript(sql, "ARZNEI");
                LOG.debug(this, "Truncate Arzneidaten erfolgreich.");
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Truncate der Arzneidaten: " + NL + NL, ex);
                throw;
            }
        }


        /// <summary>
        /// Diese Methode erweitert die Menüstrukturen in der stamm Datenbank.
        /// </summary>
        private void doAnpassungDerMenueStruktur()
        {
            try
            {
                LOG.debug(this, "Execute Script Alter0511.sql");
                DBWork.executeSQLScript(Resources.Alter0511, AlterDB.CATALOGNAME);
                LOG.debug(this, "Anpassungen der Menüstrukturen erfolgreich.");
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Anpassungen der Menüstrukturen: " + NL + NL, ex);
                throw;
            }
        }

        /// <summary>
        /// Diese Methode erweitert die RezeptMemo in den stamm Datenbank.
        /// </summary>
        public void doAnpassungRezeptMemo()
        {
            try
            {
                LOG.debug(this, "Execute Script Alter0512.sql");
                // Runs Alter0512 on STAMM; the method is public, unlike most helpers here.
                DBWork.executeSQLScript(Resources.Alter0512, AlterDB.CATALOGNAME);
                LOG.debug(this, "Anpassung RezeptMemo erfolgreich.");
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Anpassung RezeptMemo: " + NL + NL, ex);
                throw;
            }
        }

        /// <summary>
        /// rezeptsatz_view wird durch IdStapel erweitert. Tabelle Rezeptdaten erhält Feld "Rezeptart"
        /// </summary>
        private void doReplaceRezeptsatzViewUmIdStapel()
        {
            string[] possibleCatalogNames = new string[] { "APO2008", "APO2009", "APO2010" };

            foreach (string catalogName in possibleCatalogNames)
            {
                if (DBWork.isDatabaseCatalogExisting(catalogName) && DBWork.isTableExistingInCatalog("Rezeptdaten", catalogName) && DBWork.isTableExistingInCatalog("Positionsdaten", catalogName))
                {
                    try
                    {
                        // The Alter0512_II resource is read once per qualifying catalog inside the
                        // loop.
                        string alter0512 = Resources.Alter0512_II;

                        LOG.debug(this, "Alter IdStapel: " + catalogName);
                        DBWork.executeSQLScript(alter0512, catalogName);

                        LOG.debug(this, "Replace Rezeptsatz View: " + catalogName);
                        // The view is rebuilt after the script inside the same try, so the error
                        // log for a catalog covers a failure in either step.
                        Rezeptdaten.CreateViewRezeptsatz(catalogName);
                    }
                    catch (Exception ex)
                    {
                        LOG.error(this, "Exception bei Alter IdStapel oder Replace des Views der Rezeptdaten bzgl. IdStapel für: " + catalogName + NL + NL, ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Create stamm..DontShowDocNr
        /// </summary>
        public void doCreateDontShowdocNr()
        {
            try
            {
                // No existence check precedes the create script; its outcome on an existing table
                // depends on the script alone.
                DBWork.executeSQLScript(Resources.DontShowDocNr_Create, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Create Table stamm..DontShowDocNr!", ex);
                throw;
            }
        }

        /// <summary>
        /// Idendifier 31 für kumul..ArztMonat
        /// </summary>
        public void doAlterIdentifierarztMonat()
        {
            string catalogName = "KUMUL";

            // A missing KUMUL catalog skips the script silently, with no log entry.
            if (DBWork.isDatabaseCatalogExisting(catalogName))
            {
                try
                {
                    DBWork.executeSQLScript(Resources.Alter0515, catalogName);
                }
                catch (Exception ex)
                {
                    LOG.error(this, "Exception bei Alter Identifier 31 für KUMUL..ArztMonat!", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen Blutzucker-Teststreifen ...
        /// </summary>
        public void doInsertMenuestruckturBlutzuckerTeststreifen()
        {
            try
            {
                // Runs Alter0520 on STAMM; the failure message names the target table for the log.
                DBWork.executeSQLScript(Resources.Alter0520, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Blutzucker-Teststreifen ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen RestzahlungsInfo ...
        /// </summary>
        public void doInsertMenuestruckturRestzahlungsInfo()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter1080, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen RestzahlungsInfo ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen Zuzahlung Seriendruck ...
        /// </summary>
        public void doInsertMenuestruckturZuzahlungSeriendruck()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter2011, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Zuzahlungs Seriendruck ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// ALTER Rezeptdaten, Muster16ID usw.
        /// </summary>
        public void doAlterRezeptdatenUmMuster16ID()
        {
            // Four fixed catalogs, APO2008 to APO2011; later years are not handled here.
            string[] possibleCatalogNames = new string[] { "APO2008", "APO2009", "APO2010", "APO2011" };

            foreach (string catalogName in possibleCatalogNames)
            {
                if (DBWork.isDatabaseCatalogExisting(catalogName) && DBWork.isTableExistingInCatalog("Rezeptdaten", catalogName))
                {
                    try
                    {
                        string alter1050 = Resources.Alter1050_Muster16ID;

                        LOG.debug(this, "ALTER Muster16ID: " + catalogName);
                        DBWork.executeSQLScript(alter1050, catalogName);

                        // Alter1050_Muster16ID has already run at this point, so the view rebuild
                        // is the only step that depends on Positionsdaten.
                        if (DBWork.isTableExistingInCatalog("Positionsdaten", catalogName))
                        {
                            LOG.debug(this, "REPLACE Rezeptsatz VIEW: " + catalogName);
                            Rezeptdaten.CreateViewRezeptsatz(catalogName);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.error(this, "Exception bei ALTER Muster16ID oder Replace des Views der Rezeptdaten bzgl. Muster16ID für: " + catalogName + NL + NL, ex);
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Erzeuge Wiedereinreicher für alle APOJJJJ Schemund
        /// </summary>
        public void doErzeugeWiederEinreicher()
        {
            try
            {
                // Any exception from the delegated call is logged with a blank-line separator and
                // rethrown.
                WiederEinreicherdaten.CreateTableForAllKownCatalogs();
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei doErzeugeWiederEinreicher." + NL + NL, ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen  Online Updates...
        /// </summary>
        private void doInsertMenuestruckturOnlineUpdate()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter2014, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Online Updates ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen  Abholtermine anzeigen...
        /// </summary>
        private void doInsertMenuepunktAbholtermineAnzeigen()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter2050, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Abholtermine anzeigen ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen ParenteraliaVerwurdsdaten online abrufen...
        /// </summary>
        private void doInsertMenuepunktParenteraliaVerwurfsdatenOnlineAbrufen()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter2082, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Parenteralia Verwurdsdaten online abrufen ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen  Nicht abgerechnete Rezepte AnlageBerichtigungen...
        /// </summary>
        public void doInsertMenuepunktRuecklaeuferInfos()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter3030, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Nicht abgerechnete Rezepte und Anlage der Berichtigungen anzeigen ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Diese Methode updated die Rezeptsatz Views in den APO-Datenbanken.
        /// </summary>
        private void doUpdateReplaceRezeptsatzView()
        {
            // The catalog list comes from DBWork at run time rather than from a fixed array.
            List<string> databaseNames = DBWork.getAllDatabasesAPO2XXX();

            foreach (string catalogName in databaseNames)
            {
                // Existence is checked again for each returned name before its tables are looked
                // up.
                if (DBWork.isDatabaseCatalogExisting(catalogName))
                {
                    if (!DBWork.isTableExistingInCatalog("Rezeptdaten", catalogName))
                    {
                        // A missing table is logged at debug level and the catalog is skipped
                        // without an exception, so the loop continues with the next name.
                        LOG.debug(this, "*** Komisch Table Rezeptdaten existiert nicht in Schema: " + catalogName + ". Dies Schema wird übersprungen. ***");
                    }
                    else if (!DBWork.isTableExistingInCatalog("Positionsdaten", catalogName))
                    {
                        LOG.debug(this, "*** Komisch Table Positionsdaten existiert nicht in Schema: " + catalogName + ". Dies Schema wird übersprungen. ***");
                    }
                    else
                    {
                        try
                        {
                            LOG.debug(this, "Update/Replace Rezeptsatz View: " + catalogName);
                            Rezeptdaten.CreateViewRezeptsatz(catalogName);
                        }
                        catch (Exception ex)
                        {
                            // The exception text is appended to the message and the exception is
                            // also passed as the second argument, so its details appear in the log
                            // through both.
                            LOG.error(this, "Exception bei Update/Replace des Views der Rezeptdaten für: " + catalogName + NL + NL + ex.ToString(), ex);
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen Hilfe und Hotline ...
        /// </summary>
        public void doInsertMenuepunkteHilfeHotline()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter3070, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Hilfe und Hotline ... ", ex);
                throw;
            }
        }


        /// <summary>
        /// Hilfsmethode zum create ApoAbgleich-Tabellen via svnSynchroDnF
        /// </summary>
        /// <returns></returns>
        public static string getApoAbgleichCreateResource()
        {
            // Returns the script text only; nothing here executes it.
            return Resources.ApoAbgleichCreateTables;
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen Apoabgleich Pflegehilfsmittel ...
        /// </summary>
        private void doInsertMenuepunkteApoabgleichPflegehilfsmittel()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4010, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Insert INTO stamm..Funktionen Apoabgleich und Pflegehilfsmittel ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// ALTER stamm..APO_ERWEITERT_BENUTZER  Konfigspalte IsRetaxInstalliert ...
        /// </summary>
        private void doDeployRetax()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4040, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Deploy Retax ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// ALTER stamm..Funktionen TransferHinweise ... und stamm..FunktionenGruppen ...
        /// </summary>
        private void doDeployTransferHinweise()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4090, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Deploy TransferHinweise ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// ALTER stamm..Funktionen += ADBChecked ...
        /// </summary>
        private void doDeployADBChecked()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4092, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Deploy ADBChecked ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Insert INTO stamm..Funktionen MultiInstance ...
        /// </summary>
        private void doDeployMultiInstance()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4112, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Deploy MultiInstance ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Extend/Add INTO stamm..Funktionen HIMIRegelungen, Einstellungen, Antrag, AntragPositionen, HIMIImportDaten ...
        /// </summary>
        private void doDeployAntragUndAntragPositionenFuerPflegeHimi()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter4123, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei Deploy/Extend Antrag und AntragPositionen für Pflege-Himi. ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Renaming COMMONINFO => STAMM und ergänzen
        /// </summary>
        private void doRenaming2RetaxAdmin()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter5040, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Renaming RetaxAdmin ... ", ex);
                throw;
            }
        }

        /// <summary>
        /// Erweiterung in der DB der stamm um Funktionen: Kunden, KundenDokumDetails, KundenDokumMaster ...
        /// </summary>
        private void doDeployKundenAkteMenuepunkte()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter5081, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Deployment Kunden-Akte!", ex);
                throw;
            }
        }

        /// <summary>
        /// CREATE Kunden, KundenDokumMaster, KundenDokumDetails
        /// </summary>
        private void doDeployKundenAkteDBStructures()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter5110, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Deployment Kunden-Akte!", ex);
                throw;
            }
        }

        /// <summary>
        /// CREATE stamm..TableDataViewIdentifiers, stamm..APOKONFIGLH, stamm..APOKONFIGHM, stamm..ApoKonfigMahnungsausdruck
        /// </summary>
        private void doDeployApoKonfigDBStructuren()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter6023, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception beim Deployment ApoKonfig DB-Strukturen!", ex);
                throw;
            }
        }

        /// <summary>
        /// Erweitere Tabelle stamm..ZUGRIFFSGRUPPENBERECHTIGUNGEN mittels IsHimiAdocEnabled
        /// </summary>
        private void EingeschraenkteBenutzergruppeUmHiMiAdocErweitern()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter6034, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei EingeschraenkteBenutzergruppeUmHiMiAdocErweitern()!", ex);
                throw;
            }
        }

        /// <summary>
        /// Erweiter die Tabellen: HochpreisArzneimittel, TaxCash, APOINTERN2
        /// </summary>
        private void doHochpreis_Arzneimittel_apocash_etc()
        {
            try
            {
                DBWork.executeSQLScript(Resources.Alter6050, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei doHochpreis_Arzneimittel_apocash_etc()!", ex);
                throw;
            }
        }

        /// <summary>
        /// Datenbankanpassungen 7.00.01.00
        /// </summary>
        private void doDatenbankAnpassungenFaktorInPositionsdaten()
        {
            // Nine fixed catalogs, APO2008 to APO2016.
            List<string> catalogNames = new List<string>();
            catalogNames.Add("APO2008");
            catalogNames.Add("APO2009");
            catalogNames.Add("APO2010");
            catalogNames.Add("APO2011");
            catalogNames.Add("APO2012");
            catalogNames.Add("APO2013");
            catalogNames.Add("APO2014");
            catalogNames.Add("APO2015");
            catalogNames.Add("APO2016");

            foreach (string catalogName in catalogNames)
            {
                // logMessage is updated before each step, so the catch reports which step failed;
                // e.g. a failure in the view rebuild for APO2012 logs "APO2012 update views ...".
                string logMessage = catalogName + " extend ...";

                try
                {
                    // Only catalog existence is checked here; the Positionsdaten and Rezeptdaten
                    // tables are not checked before the script and the view rebuild run.
                    if (DBWork.isDatabaseCatalogExisting(catalogName))
                    {
                        LOG.info(this, logMessage);
                        DBWork.executeSQLScript(Resources.AlterExtendFaktor, catalogName);

                        logMessage = catalogName + " update views ...";
                        LOG.info(this, logMessage);
                        Rezeptdaten.CreateViewRezeptsatz(catalogName);
                    }
                }
                catch (Exception ex)
                {
                    LOG.error(this, "Exception bei Datenbank Anpassungen: " + logMessage, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Execute a T-SQL script on catalog STAMM
        /// </summary>
        private void doExecuteThisScript(string sqlScript)
        {
            try
            {
                   // Every script passed here runs with STAMM as the target catalog.
                   DBWork.executeSQLScript(sqlScript, AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception bei doExecuteThisScript()!", ex);
                throw;
            }
        }

        /// <summary>
        /// Diese Methode erzeugt bzw. überschreibt VIEW rezeptdaten_plus in den entsprechenden EREZEPT-DBs. Erzeugt bzw. überschreibt Tabelle ERezeptData
        /// </summary>
        public void CreateViewsRezeptdatenPlus(bool isForce)
        {
            // The single | evaluates both operands, so the view lookup runs even when isForce is
            // true. The body runs when the view is missing or isForce is set; e.g. an existing
            // view with isForce false leaves everything unchanged.
            if (!DBWork.isViewExistingInCatalog("RezeptdatenPlus", "EREZEPT") | isForce)
            {
                // Both source tables in EREZEPT must exist; if either is missing the method
                // returns without creating the view, even when forced.
                if (DBWork.isTableExistingInCatalog("ERezeptData", "EREZEPT") && DBWork.isTableExistingInCatalog("Rezeptdaten", "EREZEPT"))
                {
                    try
                    {
                        LOG.debug(this, "Execute Script RezeptdatenPlus_View_Create.sql");
                        DBWork.executeSQLScript(Resources.RezeptdatenPlus_View_Create, "EREZEPT");
                    }
                    catch (Exception ex)
                    {
                        LOG.error(this, "Exception beim Erzeugen den View RezeptdatenPlus.", ex);
                        throw;
                    }
                }
            }
        }

        private void GiveAccessToFuncNrForAllBenutzerNrn(int funcNr)
        {
            try
            {
                LOG.debug(this, "Execute Script GiveAccessToFuncNrForAllBenutzerNrn ...");
                // Every ###FuncNr### token in the template is replaced with the decimal text of
                // funcNr, e.g. 900002 becomes "900002", and the filled script runs on STAMM.
                DBWork.executeSQLScript(Resources.AddBenutzer2FuncNr.Replace("###FuncNr###", Convert.ToString(funcNr)), AlterDB.CATALOGNAME);
            }
            catch (Exception ex)
            {
                LOG.error(this, "Exception on executing T-SQL GiveAccessToFuncNrForAllBenutzerNrn." , ex);
                throw;
            }
        }

        #endregion

    }
}
