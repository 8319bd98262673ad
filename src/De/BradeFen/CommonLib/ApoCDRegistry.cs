/*
 * Keeps chip card reader and printer assignment settings in static fields and syncs them with the
 * current user's registry below Software\AVN/DORDADEX\Apotheken-CDXL. doReadRegistry walks that
 * path one level at a time and reads the Peripherie key and the Druckersteuerung key. Below
 * Druckersteuerung, each purpose has its own subkey holding one printer name, which goes through
 * doReadDetailRegistry. If a level up to Druckersteuerung is missing, the printer settings are
 * copied from Konfiguration and doWriteRegistry recreates the whole tree, Peripherie included,
 * from the current field values. Reading and writing use the same subkey and value names, so a
 * name change has to be made on both sides.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib
{
    /// <summary>
    /// Summary description for ApoRegistry.
    /// </summary>
    public static class ApoCDRegistry
    {
        /// <summary>
        /// Filled only from HKCU\Software\AVN/DORDADEX\Apotheken-CDXL\Peripherie; when that subkey is
        /// absent these keep their previous values and no fallback from Konfiguration applies to
        /// them.
        /// </summary>
        public static bool isChipCardReaderExist;
        /// <summary>
        /// Taken from the ChipCardReaderTyp value by a direct cast to int, so that value must be
        /// present as a DWORD for the read to go on past this point.
        /// </summary>
        public static int chipCardReaderTyp;

        /// <summary>
        /// Set from the Druckersteuerung key or, when the registry path is incomplete, from
        /// Konfiguration; it is stored as a DWORD, so true is written as 1 and any nonzero number
        /// reads back as true.
        /// </summary>
        public static bool isIndividuelleDruckSteuerung;
        /// <summary>
        /// Each druckerName field mirrors one subkey of Druckersteuerung that holds a single string
        /// value; they start empty and keep their last value if a read stops part way.
        /// </summary>
        public static string druckerNameImages = "";
        public static string druckerNameEinwilligungserklärung = "";
        public static string druckerNameZuzahlungQuittungMed = "";
        public static string druckerNameZuzahlungQuittungSeriendruck = "";
        public static string druckerNameEtiketten = "";
        public static string druckerNameSonstige = "";
        public static string druckerNameChart = "";

        /// <summary>
        /// Methode liest Registry <>APO-CD<e-VORBEREITUNG</Peripherie>
        /// und stellt den Wert des Schlüssels ChipCardReaderExist zurück
        /// </summary>
        public static void doReadRegistry()
        {
            // The nested handles are held in variables so the finally block can close every level
            // that was opened, wherever the walk stopped.
            RegistryKey regBaseKey = Registry.CurrentUser;
            RegistryKey regKey1 = null;
            RegistryKey regKey2 = null;
            RegistryKey regKey3 = null;

            // Becomes true only when a level of the path is missing, not when an exception occurs;
            // after an exception the fields stay as far as they were read and no fallback runs.
            bool readFromKonfiguration = false;
            try
            {
                regKey1 = regBaseKey.OpenSubKey("Software");

                if (regKey1 != null)
                {
                    // The slash is part of one key name, because only a backslash separates
                    // registry levels.
                    regKey2 = regKey1.OpenSubKey("AVN/DORDADEX");

                    if (regKey2 != null)
                    {
                        regKey3 = regKey2.OpenSubKey("Apotheken-CDXL");

                        if (regKey3 != null)
                        {

                            // Peripherie is optional: without it the chip card fields keep their
                            // values and do not trigger the fallback, yet a later doWriteRegistry
                            // still writes them.
                            RegistryKey regkey4 = regKey3.OpenSubKey("Peripherie");

                            if (regkey4 != null)
                            {
                                // Convert.ToBoolean gives false for a stored 0 and for a missing
                                // value (null), and true for any other number.
                                isChipCardReaderExist =
                                    Convert.ToBoolean(regkey4.GetValue("ChipCardReaderExist"));
                                chipCardReaderTyp =
                                    (int)(regkey4.GetValue("ChipCardReaderTyp"));
                                regkey4.Close();
                            }

                            RegistryKey regkeyDruckerSteuerung = regKey3.OpenSubKey("Druckersteuerung");

                            if (regkeyDruckerSteuerung != null)
                            {
                                isIndividuelleDruckSteuerung =
                                    Convert.ToBoolean(regkeyDruckerSteuerung.GetValue("IndividuelleDruckSteuerung"));

                                // Every purpose subkey read below must exist, because
                                // doReadDetailRegistry opens it without a null check; a missing
                                // one throws, is logged by the catch, and the printer names after
                                // it stay unread.
                                druckerNameImages =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "Images", "DruckerName");
                                druckerNameEinwilligungserklärung =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "Einwilligungserklärung", "DruckerName");
                                druckerNameZuzahlungQuittungMed =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "ZuzahlungQuittungMed", "DruckerName");
                                druckerNameZuzahlungQuittungSeriendruck =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "ZuzahlungQuittungSeriendruck", "DruckerName");
                                // Etiketten keeps its printer under the value name
                                // druckerNameEtiketten instead of DruckerName; doWriteRegistry
                                // writes the same name, so both places must stay aligned.
                                druckerNameEtiketten =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "Etiketten", "druckerNameEtiketten");
                                druckerNameSonstige =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "Sonstige", "DruckerName");
                                druckerNameChart =
                                    doReadDetailRegistry(regkeyDruckerSteuerung, "Chart", "DruckerName");
                                regkeyDruckerSteuerung.Close();
                            }
                            else
                            {
                                readFromKonfiguration = true;
                            }
                        }
                        else readFromKonfiguration = true;
                    }
                    else readFromKonfiguration = true;
                }
                else readFromKonfiguration = true;
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no signal, and the fields keep the state
                // reached before the failure.
                Tools.doFehlerLog(nameof(ApoCDRegistry), nameof(doReadRegistry), ex);
            }
            finally
            {
                if (regBaseKey != null) { regBaseKey.Close(); }
                if (regKey1 != null) { regKey1.Close(); }
                if (regKey2 != null) { regKey2.Close(); }
                if (regKey3 != null) { regKey3.Close(); }
            }

            // Fallback: the printer settings come from Konfiguration, then doWriteRegistry creates
            // the missing keys so the next read finds them; the chip card fields are written with
            // whatever they currently hold, false and 0 if they were never read.
            if (readFromKonfiguration)
            {
                isIndividuelleDruckSteuerung = Konfiguration.isIndividuelleDruckSteuerung;
                druckerNameImages = Konfiguration.druckerNameImages;
                druckerNameEinwilligungserklärung = Konfiguration.druckerNameEinwilligungserklärung;
                druckerNameZuzahlungQuittungMed = Konfiguration.druckerNameZuzahlungQuittungMed;
                druckerNameZuzahlungQuittungSeriendruck = Konfiguration.druckerNameZuzahlungQuittungSeriendruck;
                druckerNameEtiketten = Konfiguration.druckerNameEtiketten;
                druckerNameSonstige = Konfiguration.druckerNameSonstige;
                druckerNameChart = Konfiguration.druckerNameChart;

                doWriteRegistry();
            }
        }
        /// <summary>
        /// liest detail Registrywerte
        /// 
        /// </summary>
        public static string doReadDetailRegistry(RegistryKey regBaseKey, string subKey1, string valueName)
        {
            // Expects subKey1 to exist below regBaseKey; if valueName is absent, the default "" is
            // returned, so a missing printer name reads as an empty string.
            RegistryKey regKey = regBaseKey.OpenSubKey(subKey1);
            string res = regKey.GetValue(valueName,"").ToString();
            regKey.Close();
            return res;
        }

        /// <summary>
        /// Methode schreibt Registry <>APO-CD<e-VORBEREITUNG</Peripherie>
        /// setzt den Wert des Schlüssels ChipCardReaderExist
        ///          den Wert des Schlüssels ChipCardDriverName
        /// </summary>
        public static void doWriteRegistry()
        {
            RegistryKey regBaseKey = Registry.CurrentUser;
            RegistryKey regKey1 = null;
            RegistryKey regKey2 = null;
            RegistryKey regKey3 = null;

            try
            {
                // Software is opened writable because the keys below are created through it;
                // CreateSubKey opens existing keys and creates missing ones, so repeated calls
                // only overwrite values.
                regKey1 = regBaseKey.OpenSubKey("Software", true);

                if (regKey1 != null)
                {
                    regKey2 = regKey1.CreateSubKey("AVN/DORDADEX");

                    if (regKey2 != null)
                    {
                        regKey3 = regKey2.CreateSubKey("Apotheken-CDXL");

                        if (regKey3 != null)
                        {
                            RegistryKey regkey4 = regKey3.CreateSubKey("Peripherie");
                            // Booleans go in as DWORD 1 or 0, which doReadRegistry turns back into
                            // bool with Convert.ToBoolean.
                            regkey4.SetValue("ChipCardReaderExist", isChipCardReaderExist,
                                RegistryValueKind.DWord);
                            regkey4.SetValue("ChipCardReaderTyp", chipCardReaderTyp,
                                RegistryValueKind.DWord);
                            regkey4.Close();

                            RegistryKey regkeyDruckerSteuerung = regKey3.CreateSubKey("Druckersteuerung");
                            if (regkeyDruckerSteuerung != null)
                            {
                                regkeyDruckerSteuerung.SetValue("IndividuelleDruckSteuerung",
                                    isIndividuelleDruckSteuerung, RegistryValueKind.DWord);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "Images","DruckerName", druckerNameImages);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "Einwilligungserklärung", "DruckerName", druckerNameEinwilligungserklärung);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "ZuzahlungQuittungMed", "DruckerName", druckerNameZuzahlungQuittungMed);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "ZuzahlungQuittungSeriendruck", "DruckerName", druckerNameZuzahlungQuittungSeriendruck);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "Etiketten", "druckerNameEtiketten", druckerNameEtiketten);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "Sonstige", "DruckerName", druckerNameSonstige);
                                doWriteDetailRegistry(regkeyDruckerSteuerung, "Chart", "DruckerName", druckerNameChart);
                                regkeyDruckerSteuerung.Close();
                            }
                        }
                        else
                        {
                            // These messages appear only when CreateSubKey returns null;
                            // exceptions such as missing access rights land in the catch below,
                            // which returns without a message or log entry.
                            MessageBox.Show("Kein Schreibzugriff auf Schlüssel <Apotheken-CDXL>",
                                "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Kein Schreibzugriff auf Schlüssel <AVN/DORDADEX>",
                            "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("Kein Schreibzugriff auf Schlüssel <Software>",
                        "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
            catch
            {
                return;
            }
            finally
            {
                if (regBaseKey != null) { regBaseKey.Close(); }
                if (regKey1 != null) { regKey1.Close(); }
                if (regKey2 != null) { regKey2.Close(); }
                if (regKey3 != null) { regKey3.Close(); }
            }
        }

        /// <summary>
        /// schreibt detail Registrywerte
        /// 
        /// </summary>
        public static void doWriteDetailRegistry(RegistryKey regBaseKey, string subKey1, string valueName, string value)
        {
            // CreateSubKey opens or creates the purpose subkey, and SetValue stores value as
            // REG_SZ under valueName, replacing any earlier value.
            RegistryKey regKey = regBaseKey.CreateSubKey(subKey1);
            regKey.SetValue(valueName, value, RegistryValueKind.String);
            regKey.Close();
        }

    }

}
