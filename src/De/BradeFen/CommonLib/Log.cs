/*
 * Writes log lines to a single shared file through a lazily created singleton. Each level method
 * builds a line from a level prefix, the message and a source name. writeMessage drops lines below
 * logLevel, can echo them to the console and replaces umlauts, then fileOut adds a timestamp and
 * the session ID and appends ASCII bytes to the file. The constructor creates the session ID and
 * opens the file. Setting LogPath or LogDatei closes the stream and opens it again. Opening the
 * file can delete an oversized file first, and the file is opened with shared access.
 */
using System.IO;
using System;
using System.IO.Compression;
using System.Text;
using System.Data;

namespace De.BradeFen.CommonLib
{
  public class Log
  {
    // Debug-Level
    public const int LOGLEVEL_DEBUG = 0;
    public const int LOGLEVEL_INFO = 1;
    public const int LOGLEVEL_WARN = 2;
    public const int LOGLEVEL_ERROR = 3;
    public const int LOGLEVEL_FATAL = 4;
    /// <summary>
    /// No method passes a level above LOGLEVEL_FATAL, so this value suppresses every message and
    /// exception; only plain() still writes.
    /// </summary>
    public const int LOGLEVEL_OFF = 5;

    // Log-Messages
    private const string TXT_DEBUG = " - Debug : ";
    private const string TXT_INFO = " - Info  : ";
    private const string TXT_WARNING = " - Warn  : ";
    private const string TXT_ERROR = " - Error : ";
    /// <summary>
    /// fileOut puts these prefixes directly after the session ID, so a line reads: timestamp,
    /// session ID, prefix, message, source name.
    /// </summary>
    private const string TXT_FATAL_ERROR = " - FATAL Error: ";

    /// <summary>
    /// Read only by error and writeException, which strip this prefix from paths in the logged
    /// text.
    /// </summary>
    private const string PFAD_ALTE_VERSION = "E:\\C-Sharp\\Apotheken-CD-Next-Generation\\";

    /// <summary>
    /// Null until the first getInstance call creates the single instance.
    /// </summary>
    private static Log log = null;
    private bool isDebug2Console = false;
    /// <summary>
    /// Used as a plain string prefix of the file name, so it must end with a separator.
    /// </summary>
    private static String logPath = ".\\log\\";
    private static String logDatei = "Logger.log";

		public int GetLogLevel()
		{
			return logLevel;
		}

		/// <summary>
		/// An int defaults to 0 (LOGLEVEL_DEBUG), so everything is logged until LogLevel is set.
		/// </summary>
		private int logLevel;
    /// <summary>
    /// Ueberschreiten der angegebenen Groesse erzeugt eine neue Logdatei.
    /// </summary> 
    private long maxSizeLogDatei = 10 * 1024 * 1024;

    /// <summary>
    /// Anzahl der vorgehaltenen Loggings
    /// </summary>
    private int anzahlLogDateien = 1;


    /// <summary>
    /// Put in front of every file and console line to mark which instance wrote it.
    /// </summary>
    private string sessionID = "";

    /// <summary>
    /// Stays null if opening fails, and fileOut then reports each failed write on the console.
    /// </summary>
    private FileStream fis;

    /// <summary>
    /// If construction throws, the error is printed and rethrown, so getInstance does not store an
    /// instance and a later call tries again.
    /// </summary>
    private Log()
    {
      try
      {
        // erzeugt eine beliebige ID
        createNewSessionID();
        // oeffnet die Logdatei
        initialisiereLogDatei();
      }
      catch (Exception e)
      {
        string txt = "Exception: " + e.Message + "\n" + e.ToString() + "\n";
        txt += "#################################################\n";
        txt += "#### Das Logging kann NICHT gestartet werden! ###\n";
        txt += "#################################################\n";
        consoleOut(txt);
        throw new Exception(txt);
      }
    }

    /// <summary>
    /// The path takes effect only on the first call, because logPath is set before the constructor
    /// opens the file. Once an instance exists, the argument is ignored.
    /// </summary>
    public static Log getInstance(String loggingPath)
    {
      if (Log.log == null)
      {
        // The machine's directory separator is always appended here, unlike the LogPath setter,
        // which checks for a backslash first.
        logPath = loggingPath + System.IO.Path.DirectorySeparatorChar;
        Log.log = new Log();
      }

      return Log.log;
    }

    /// <summary>
    /// Uses whatever logPath holds, by default ".\log\".
    /// </summary>
    public static Log getInstance()
    {
      if (Log.log == null)
      {
        Log.log = new Log();
      }

      return Log.log;
    }


    /// <summary>
    /// IsDebug2Console=true: gibt die Log-Nachrichten auch ins Console-Window aus.
    /// </summary>
    public bool IsDebug2Console
    {
      get { return isDebug2Console; }
      set { isDebug2Console = value; }
    }

    public int LogLevel
    {
      get { return logLevel; }
      set { logLevel = value; }
    }

    public long MaxSizeLogDatei
    {
      get { return maxSizeLogDatei; }
      set { maxSizeLogDatei = value; }
    }

    public int AnzahlLogDateien
    {
      get { return anzahlLogDateien; }
      set { anzahlLogDateien = value; }
    }

    public string getLogPathDateiName()
    {
      return logPath + LogDatei;
    }

    /// <summary>
    /// The setter closes the current stream and reopens under the new name right away.
    /// </summary>
    public String LogDatei
    {
      get { return logDatei; }
      set
      {
        logDatei = value;
        initialisiereLogDatei();
      }
    }

    /// <summary>
    /// Six random bytes Base64-encode to exactly 8 characters with no padding, giving
    /// "MACHINE-USER-" followed by 8 characters.
    /// </summary>
    private void createNewSessionID()
    {
      byte[] buffer = new byte[6];
      Random rand = new Random();
      rand.NextBytes(buffer);
      this.sessionID = Environment.MachineName + "-" + Environment.UserName + "-" + Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Appends a backslash if one is missing, then reopens the file in the new directory.
    /// </summary>
    public String LogPath
    {
      get { return logPath; }
      set
      {
        if (value.EndsWith(@"\"))
        {
          logPath = value;
        }
        else
        {
          logPath = value + @"\";
        }
        initialisiereLogDatei();
      }
    }

    /// <summary>
    /// Any value outside 0 to 5 falls to the default text.
    /// </summary>
    public String getLogLevelAsText()
    {
      switch (logLevel)
      {
        case LOGLEVEL_DEBUG: return "DEBUG";
        case LOGLEVEL_INFO: return "INFO";
        case LOGLEVEL_WARN: return "WARN";
        case LOGLEVEL_ERROR: return "ERROR";
        case LOGLEVEL_FATAL: return "FATAL ERROR";
        case LOGLEVEL_OFF: return "OFF";
        default: return "unkown Log-Level";
      }
    }

    /// <summary>
    /// Skips the timestamp, the session ID, the level check and the umlaut replacement, so this
    /// text is written even at LOGLEVEL_OFF.
    /// </summary>
    public void plain(String message)
    {
      fileOut(message, false);
    }

    public void debug(object obj, String message)
    {
      writeMessage(TXT_DEBUG + message + getKlassenName(obj), LOGLEVEL_DEBUG);
    }

    public void info(object obj, String message)
    {
      writeMessage(TXT_INFO + message + getKlassenName(obj), LOGLEVEL_INFO);
    }

    public void warn(object obj, String message)
    {
      writeMessage(TXT_WARNING + message + getKlassenName(obj), LOGLEVEL_WARN);
    }

    /// <summary>
    /// Stripping happens only when "in " plus the prefix appears after position 0. It then removes
    /// every occurrence of the prefix and starts each " in " on a new line.
    /// </summary>
    public void error(object obj, String message)
    {
      // Pfad der alten Version vor dem Pfad zur Datei bei Fehlermeldungen entfernen (Pfad ins Log wird in einen relativen Pfad umgewandelt).
      string pfadAltesProdukt = PFAD_ALTE_VERSION;
      if (message.IndexOf("in " + pfadAltesProdukt) > 0)
      {
        message = Tools.StrTran(message, pfadAltesProdukt, String.Empty);
        message = Tools.StrTran(message, " in ", "\r\nin ");
      }
      writeMessage(TXT_ERROR + message + getKlassenName(obj), LOGLEVEL_ERROR);
    }

    public void fatalError(object obj, String message)
    {
      writeMessage(TXT_FATAL_ERROR + message + getKlassenName(obj), LOGLEVEL_FATAL);
    }

    /// <summary>
    /// Writes the message line, then the exception text. Both are checked against the same level,
    /// so both appear or neither does.
    /// </summary>
    public void debug(object obj, String message, Exception exception)
    {
      this.writeMessage(TXT_DEBUG + message + getKlassenName(obj), LOGLEVEL_DEBUG);
      this.writeException(exception, LOGLEVEL_DEBUG);
    }

    public void info(object obj, String message, Exception exception)
    {
      this.writeMessage(TXT_INFO + message + getKlassenName(obj), LOGLEVEL_INFO);
      this.writeException(exception, LOGLEVEL_INFO);
    }

    public void warn(object obj, String message, Exception exception)
    {
      this.writeMessage(TXT_WARNING + message + getKlassenName(obj), LOGLEVEL_WARN);
      this.writeException(exception, LOGLEVEL_WARN);
    }

    public void error(object obj, String message, Exception exception)
    {
      this.writeMessage(TXT_ERROR + message + getKlassenName(obj), LOGLEVEL_ERROR);
      this.writeException(exception, LOGLEVEL_ERROR);
    }

    public void fatalError(object obj, String message, Exception exception)
    {
      this.writeMessage(TXT_FATAL_ERROR + message + getKlassenName(obj), LOGLEVEL_FATAL);
      this.writeException(exception, LOGLEVEL_FATAL);
    }

    /// <summary>
    /// A string passed as obj is used as the name itself; e.g. debug("Start", "x") ends with " -
    /// [Start]". For any other object the namespace and type name are used.
    /// </summary>
    private String getKlassenName(object obj)
    {
      if (obj == null)
        return " - [Classname is unkown (NULL) !]";
      if ((obj.GetType().Namespace + obj.GetType().Name).Equals("SystemString"))
        return " - [" + (string)obj + "]";
      else
        return " - [" + obj.GetType().Namespace + "." + obj.GetType().Name + "]";
    }

    /// <summary>
    /// No separator is added after the session ID; the TXT_ prefixes supply " - ".
    /// </summary>
    private void consoleOut(String message)
    {
      Console.WriteLine(System.DateTime.Now.ToString() + ": " + sessionID + message);
    }

    private void fileOut(String message)
    {
      fileOut(message, true);
    }
    /// <summary>
    /// Each entry starts with "\n" rather than ending with one, so entries appended by a new
    /// session begin on a new line. ASCII encoding turns any non-ASCII character into '?', which is
    /// why the callers replace umlauts first. Flushing after every write puts each line on disk
    /// immediately. Any failure, including a null stream, is reported on the console and not
    /// thrown.
    /// </summary>
    private void fileOut(String message, bool isWithDateTimeOutput)
    {
      try
      {
        if (isWithDateTimeOutput)
          message = System.DateTime.Now.ToString() + ": " + sessionID + message;

        byte[] mybuf = Encoding.ASCII.GetBytes("\n" + message);
        fis.Write(mybuf, 0, mybuf.Length);
        fis.Flush();
      }
      catch (Exception e)
      {
        consoleOut("#### Der Logger kann NICHT in die Logdatei schreiben: '" + logPath + logDatei + "' ###\n\n" + e.Message + "\n\n" + e.ToString());
      }
    }

    /// <summary>
    /// A line is kept when its level is at least logLevel; e.g. at LOGLEVEL_WARN (2), debug (0) and
    /// info (1) are dropped. The console gets the text before umlauts are replaced.
    /// </summary>
    private void writeMessage(String message, int messageLogLevel)
    {
      if ((messageLogLevel < logLevel))
      {
        return;
      }

      if (isDebug2Console == true)
      {
        consoleOut(message);
      }

      message = Tools.doReplaceUmlaute(message);
      fileOut(message);
    }

    /// <summary>
    /// Writes the full ToString text, including the stack trace, without a timestamp, so it follows
    /// the message line. Umlauts are replaced before the path prefix is stripped.
    /// </summary>
    private void writeException(Exception exception, int messageLogLevel)
    {
      if ((messageLogLevel < logLevel))
      {
        return;
      }

      if (isDebug2Console == true)
      {
        consoleOut(exception.ToString());
      }
      string message = Tools.doReplaceUmlaute(exception.ToString());
      // Pfad der alten Version vor dem Pfad zur Datei bei Fehlermeldungen entfernen (Pfad ins Log wird in einen relativen Pfad umgewandelt).
      string pfadAltesProdukt = PFAD_ALTE_VERSION;
      if (message.IndexOf("in " + pfadAltesProdukt) > 0)
      {
        message = Tools.StrTran(message, pfadAltesProdukt, String.Empty);
        message = Tools.StrTran(message, " in ", "\r\nin ");
      }
      fileOut(message, false);
    }

    /// <summary>
    /// Closing the old stream first keeps the old handle from staying open when the name or path
    /// changes. Errors from creating the directory or checking the size are ignored.
    /// </summary>
    private void initialisiereLogDatei()
    {
      if (fis != null)
      {
        fis.Flush();
        fis.Close();
      }

      // wenn der Pfad nicht vorhanden ist, versucht man ihn anzulegen
      try
      {
        if (!Directory.Exists(logPath))
        {
          Directory.CreateDirectory(logPath);
        }
      }
      catch
      {
        // beim uebergreifenden LogFile kann es zu Zgriffskonflikten kommen, die eigentlich unwichtig sind
      }

      // ggf. die Datei loeschen, wenn die angeforderte Groesse ueberschritten wird
      if (System.IO.File.Exists(logPath + logDatei) == true)
      {
        try
        {
          FileInfo fi = new FileInfo(logPath + logDatei);
          if (fi.Length > maxSizeLogDatei)
          {
            File.Delete(logPath + logDatei);
          }
        }
        catch
        {
          // beim uebergreifenden LogFile kann es zu Zgriffskonflikten kommen, die eigentlich unwichtig sind
        }
      }

      try
      {
        // Append creates the file if missing and writes at its end; FileShare.ReadWrite lets other
        // processes open the same file while it is open here.
        fis = new FileStream(logPath + logDatei, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
      }
      catch
      {
        // beim uebergreifenden LogFile kann es zu Zgriffskonflikten kommen, die eigentlich unwichtig sind
      }
    }
  }
}
