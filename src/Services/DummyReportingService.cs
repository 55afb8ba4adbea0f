/*
 * Builds support bundles from the service's shared data directory: for each of six known log and
 * config names it takes the two most recently written matching files, plus two from the user's
 * subfolder when UserLogin is set, under new names. PrepareLogsPack zips that collection into a
 * timestamped archive in the same directory, and SendReport hands it with a message to the service
 * administrator. The administrator comes from Unity method injection, so Inject must run before
 * either method.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IBardCore;
using IBardCoreStructure.FunctionalSubsystems.Reporting;
using IBardCoreStructure.RemoteCommunication;
using Unity;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.Services
{
    public class DummyReportingService : ReportingServiceBase
    {
        private IServiceAdministrator _serviceAdministrator;
        public string UserLogin { get; set; }
        
        [InjectionMethod]
        public void Inject(IServiceAdministrator serviceAdministrator)
        {
            _serviceAdministrator = serviceAdministrator;
        }

        public override string PrepareLogsPack()
        {
            var collection = FindCurrentLogs ();
            // The archive is written into the same shared directory the logs are read from, with a
            // timestamp in its name.
            string logArchiveName = Path.Combine (_serviceAdministrator.SharedDataDirectory, "iBard24-logs-" + MathUtils.GetStringedTimestamp() + ".zip");
            FileUtils.CompressMultiZip (FileUtils.ZipEngine.Sharp, logArchiveName, collection.PathsLogFile.ToArray(),
                                        collection.Names.ToArray());

            return logArchiveName;
        }

        public override void SendReport (string message)
        {
            _serviceAdministrator.SendReport(message, FindCurrentLogs());
        }
        
        private LogCollection FindCurrentLogs()
        {
            var logFileNames = new[]
            {
                CoreSettings.LogAgentFileName,
                CoreSettings.LogServiceFileName,
                CoreSettings.LogSQLRecoveryToolFileName,
                CoreSettings.LogAutoUpdateFileName,
                CoreSettings.ProfileConfigFileName,
                CoreSettings.SynchDatFileName
            };

            var collection = new LogCollection();

            foreach (var logName in logFileNames)
            {
                string logBaseName = Path.GetFileNameWithoutExtension(logName);
                string ext = Path.GetExtension(logName);
                // The extension keeps its leading dot, escaped by the backslash, and any number of
                // '-digits' groups may follow the base name: for a name like 'agent.log' the
                // pattern matches 'agent.log', 'agent-1.log' and 'agent-2-3.log'.
                Regex logRegex = new Regex(logBaseName + @"(-\d+)*\" + ext);
                // get last 2 modified log files
                var lastLogFiles = Directory
                    .GetFiles(_serviceAdministrator.SharedDataDirectory)
                    .Where(f => logRegex.IsMatch(Path.GetFileName(f)))
                    .OrderBy(File.GetLastWriteTime)
                    .Reverse()
                    .Take(2);

                // Files are renamed by rank, newest first: the two newest become
                // 'agent-0-general.log' and 'agent-1-general.log'; user files use '-user' instead.
                int number = 0;
                foreach (var logFile in lastLogFiles)
                {
                    collection.Add(logFile, logBaseName + "-" + number + "-general" + ext);
                    number++;
                }
                if (UserLogin != null)
                {
                    var path = Path.Combine(_serviceAdministrator.SharedDataDirectory, UserLogin);
                    if (!Directory.Exists(path))
                    {
                        // The user step is last in the loop body, so continue only skips the user
                        // files for this name.
                        continue;
                    }
                    var userLogFilesToCollect = Directory
                        .GetFiles(path)
                        .Where(f => logRegex.IsMatch(Path.GetFileName(f)))
                        .OrderBy(File.GetLastWriteTime)
                        .Reverse()
                        .Take(2);

                    number = 0;
                    foreach (var logFile in userLogFilesToCollect)
                    {
                        collection.Add(logFile, logBaseName + "-" + number + "-user" + ext);
                        number++;
                    }
                }
            }
            return collection;
        }
    }
}
