// Stand-in for the Windows Script Host object model's shortcuts (IWshRuntimeLibrary), written as small text files, no COM.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>The shortcut at the path: read from the file when it exists, else a new one that Save writes.</summary>
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        /// <summary>A shortcut kept as "key=value" lines.</summary>
        private class Shortcut : IWshShortcut
        {
            public Shortcut(string fullName)
            {
                FullName = fullName;
                if (!File.Exists(fullName)) return;
                Dictionary<string, string> values = File.ReadAllLines(fullName)
                    .Where(line => line.Contains("="))
                    .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
                string value;
                if (values.TryGetValue("TargetPath", out value)) TargetPath = value;
                if (values.TryGetValue("Description", out value)) Description = value;
                if (values.TryGetValue("IconLocation", out value)) IconLocation = value;
            }

            public string FullName { get; private set; }
            public string TargetPath { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }

            public void Save()
            {
                File.WriteAllLines(FullName, new[]
                {
                    "TargetPath=" + TargetPath,
                    "Description=" + Description,
                    "IconLocation=" + IconLocation
                });
            }
        }
    }
}
