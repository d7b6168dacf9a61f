using System;
using System.Globalization;
using System.IO;

namespace SensiSync.Core
{
    /// <summary>
    /// Timestamped lines about pointer work in LocalAppData\SensiSync\SensiSync.log, for support.
    /// Logging never throws: a line that cannot be written is dropped.
    /// </summary>
    internal static class Log
    {
        private static readonly object Gate = new object();

        public static string FilePath => Path.Combine(KnownFolders.LocalAppData, "SensiSync", "SensiSync.log");

        public static void Write(string text)
        {
            try
            {
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "  " + text + Environment.NewLine;
                lock (Gate)
                {
                    string path = FilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line);
                }
            }
            catch (Exception) { }
        }
    }
}
