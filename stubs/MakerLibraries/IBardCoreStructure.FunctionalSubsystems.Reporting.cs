// Stand-in for the maker's collection of log files for a problem report (IBardCoreStructure.FunctionalSubsystems.Reporting).
using System;
using System.Collections.Generic;

namespace IBardCoreStructure.FunctionalSubsystems.Reporting
{
    [Serializable]
    public class LogCollection
    {
        public LogCollection()
        {
            PathsLogFile = new List<string>();
            Names = new List<string>();
        }

        /// <summary>The files, in the order added.</summary>
        public List<string> PathsLogFile { get; private set; }

        /// <summary>The name of each file in the report, matching PathsLogFile.</summary>
        public List<string> Names { get; private set; }

        public void Add(string path, string name)
        {
            PathsLogFile.Add(path);
            Names.Add(name);
        }
    }
}
