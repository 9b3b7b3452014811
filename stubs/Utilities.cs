// Stand-in for the ASCOM Platform's Profile store, TraceLogger, Util and AstroUtils.
// Profile and TraceLogger keep plain files under the user's application-data folder, in ASCOM/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ASCOM.Utilities
{
    /// <summary>
    /// Driver settings, one file per driver: ASCOM/Profile/DeviceType/driverID.txt, a "name=value" line each.
    /// The driver's description is the value with the empty name.
    /// </summary>
    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private string FileOf(string driverID)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASCOM", "Profile", DeviceType, driverID + ".txt");
        }

        private Dictionary<string, string> Read(string driverID)
        {
            string file = FileOf(driverID);
            if (!File.Exists(file)) return new Dictionary<string, string>();
            return File.ReadAllLines(file).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        public string GetValue(string driverID, string name, string subKey, string defaultValue)
        {
            string value;
            return Read(driverID).TryGetValue(subKey + name, out value) ? value : defaultValue;
        }

        public void WriteValue(string driverID, string name, string value)
        {
            Dictionary<string, string> values = Read(driverID);
            values[name] = value;
            string file = FileOf(driverID);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value));
        }

        public void Register(string driverID, string description)
        {
            WriteValue(driverID, "", description);
        }

        public void Unregister(string driverID)
        {
            File.Delete(FileOf(driverID));
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Appends a timed line for each message to logFileName, or, when that is empty, to ASCOM/Logs/logFileType.txt.
    /// </summary>
    public class TraceLogger : IDisposable
    {
        private readonly string file;

        public bool Enabled { get; set; }

        public TraceLogger(string logFileName, string logFileType)
        {
            file = logFileName != "" ? logFileName
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASCOM", "Logs", logFileType + ".txt");
        }

        public void LogMessage(string identifier, string message, params object[] args)
        {
            if (!Enabled) return;
            string text = args.Length > 0 ? string.Format(message, args) : message;
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss.fff") + " " + identifier + " " + text + Environment.NewLine);
            }
        }

        public void Dispose() { }
    }

    public class Util : IDisposable
    {
        public void Dispose() { }
    }
}

namespace ASCOM.Astrometry.AstroUtils
{
    public class AstroUtils : IDisposable
    {
        public void Dispose() { }
    }
}
