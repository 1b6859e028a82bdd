/*
 * Writes timestamped session logs to one append-mode text file per application and day, under the
 * local application data folder. A Factory opens the shared file once. Each Tracking it creates
 * gets a random session id and logs a start line, and its Info, Warn, Error and Debug calls go
 * through the factory to the writer with a one-letter level. Disposing a Tracking logs its elapsed
 * time. If the file cannot be opened, every log call is silently dropped.
 */
using System;
using System.IO;
using System.Text;

namespace Elysium.ApplicationBase.Model
{
  public class Tracking : IDisposable
  {
    public class Factory
    {
      private readonly TextLogger _textLogger;

      public Factory(string applicationName)
      {
        var localAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        // The directory is local application data, then a fixed folder, then the application name,
        // then logs; CreateDirectory also builds any missing parent folders.
        var logDirectory = Path.Combine(Path.Combine(Path.Combine(localAppDataDir, "Elysium"), applicationName), "logs");
        if (!Directory.Exists(logDirectory))
        {
          Directory.CreateDirectory(logDirectory);
        }
        var today = DateTime.Now.ToShortDateString();
        // The short date follows the current culture, and only slashes are stripped, so other
        // separators stay in the file name.
        var logPath = Path.Combine(logDirectory, string.Format("tracking_{0}.log", today.Replace("/", "")));
        _textLogger = new TextLogger(logPath);
      }

      public Tracking Create(string name)
      {
        // SessionId is set in the initializer before the start line is logged, because every log
        // line takes the first eight characters of it.
        var tracking = new Tracking(this, name) { SessionId = Guid.NewGuid().ToString() };
        tracking.Info("Starting {0}", name);

        return tracking;
      }

      public void Log(string prefix, Tracking tracking, string format, params object[] args)
      {
        _textLogger.Log(prefix, tracking, format, args);
      }

      public void Log(string prefix, Tracking tracking, Exception ex)
      {
        var text = new StringBuilder();
        text.AppendLine(ex.Message);

        // Passing the message as the argument to "{0}" keeps braces in an exception message from
        // being parsed as format items; only the message is logged, not the stack trace.
        _textLogger.Log(prefix, tracking, "{0}", text.ToString());
      }

      public string LogPath
      {
        get
        {
          // Returns null until the file exists on disk, for example when opening the writer
          // failed.
          if (!File.Exists(_textLogger.LogPath))
          {
            return null;
          }

          return _textLogger.LogPath;
        }
      }

      public string LogDirectory
      {
        get
        {
          return Path.GetDirectoryName(_textLogger.LogPath);
        }
      }
    }

    private class TextLogger
    {
      private readonly StreamWriter _writer;

      public string LogPath { get; private set; }

      public TextLogger(string logPath)
      {
        LogPath = logPath;

        try
        {
          // Append mode keeps the earlier sessions of the same day, and AutoFlush writes each line
          // to disk immediately.
          _writer = new StreamWriter(logPath, true) { AutoFlush = true };
        }
        catch (Exception)
        {
          // ignore all exceptions
        }
      }

      internal void Log(string prefix, Tracking tracking, string format, params object[] args)
      {
        var now = DateTime.Now;
        var log = string.Format(format, args);
        // A line holds the date, the long time, the first eight characters of the session id (the
        // first group of the GUID string), the level letter in brackets, and then the message.
        var text = string.Format(
          "{0} {1} {2} [{3}] : {4}",
          now.ToShortDateString(),
          now.ToLongTimeString(),
          tracking.SessionId.Substring(0, 8),
          prefix,
          log);

        if (_writer != null)
        {
          _writer.WriteLine(text);
        }
      }
    }

    private readonly Factory _factory;
    private string SessionId { get; set; }

    private readonly DateTime _startedAt;
    private readonly string _name;


    private Tracking(Factory factory, string name)
    {
      _factory = factory;
      _name = name;
      _startedAt = DateTime.Now;
    }

    public void Info(string format, params object[] args)
    {
      _factory.Log("I", this, format, args);
    }

    public void Info(Exception ex)
    {
      _factory.Log("I", this, ex);
    }

    public void Warn(string format, params object[] args)
    {
      _factory.Log("W", this, format, args);
    }

    public void Error(Exception ex)
    {
      _factory.Log("E", this, ex);
    }

    /// <summary>
    /// Conditional on DEBUG, so calls to this method and the evaluation of their arguments vanish
    /// from builds without that symbol.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public void Debug(string format, params object[] args)
    {
      _factory.Log("D", this, format, args);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Errors while writing the finish line are swallowed, so disposal never throws.
        try
        {
          var finishedAt = DateTime.Now;

          // The elapsed time is given in fractional seconds since the Tracking was constructed.
          _factory.Log("I", this, "Finished {0} {1} sec", _name,
                       (finishedAt - _startedAt).TotalSeconds);
        }
        catch (Exception)
        {
          //Ignore
        }
      }
    }
  }
}
