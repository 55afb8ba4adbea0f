/*
 * Starts external helper programs that sit next to this assembly and builds the URI of a PDF one
 * folder above it. ShowVirtualDrive runs its launcher synchronously. The SQL recovery tool is
 * started on a BackgroundWorker so the caller returns at once. The public overload with connection
 * details quotes each value through QuoteArgument before building the argument line.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace iBardWpfClient.Common.Helpers {
	static class AppStarter {
		public static void ShowVirtualDrive() {
			// ErrorDialog with UseShellExecute makes Windows show its own error dialog if the
			// executable cannot be started.
			var process = new System.Diagnostics.Process {
				StartInfo = {
					UseShellExecute = true,
					ErrorDialog = true,
					FileName = Path.Combine(
						IBardCommon.Paths.IBardLocalPath.Wrap(System.Reflection.Assembly.GetExecutingAssembly().Location).GetParent().ToString(),
						"VirtualDriveLauncher.exe")
				}
			};
			process.Start();
			// Blocks the calling thread until the launcher exits, and only then releases the
			// process handle.
			process.WaitForExit();
			process.Dispose();
		}

		public static void ShowSQLRecovery(string sid, string server, string database, string login) {
			var parameters = String.Format(@"- -ssid={0} -ssrv={1} -sdb={2} -ib24user={3}",
				QuoteArgument(sid), QuoteArgument(server), QuoteArgument(database), QuoteArgument(login));
			ShowSQLRecovery(parameters);
		}

		public static void ShowSQLRecovery() {
			// Starts the recovery tool with an empty argument line.
			ShowSQLRecovery(String.Empty);
		}

		private static void ShowSQLRecovery(string parameters) {
			var backgroundWorker = new System.ComponentModel.BackgroundWorker();

			backgroundWorker.DoWork += (sender, args) => {
				var process = new System.Diagnostics.Process {
					StartInfo = {
						UseShellExecute = true,
						ErrorDialog = true,
						FileName = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "restoreMsSqlApp.exe"),
						Arguments = parameters
					}
				};
				process.Start();
			};
			// The worker only starts the process and never waits for it, so the caller is not
			// blocked and gets no result back.
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Applies the Windows command-line quoting convention: backslashes are literal unless they
		/// precede a quote. For example, a\"b becomes "a\\\"b" and C:\dir\ becomes "C:\dir\\". A
		/// null value becomes "".
		/// </summary>
		private static string QuoteArgument(string value) {
			var builder = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value ?? String.Empty) {
				if (c == '\\') {
					backslashes++;
					continue;
				}
				if (c == '"') {
					// Each pending backslash is doubled, and one more escapes the quote itself.
					builder.Append('\\', backslashes * 2 + 1);
					builder.Append('"');
				}
				else {
					builder.Append('\\', backslashes);
					builder.Append(c);
				}
				backslashes = 0;
			}
			// Trailing backslashes are doubled so that they do not escape the closing quote.
			builder.Append('\\', backslashes * 2);
			builder.Append('"');
			return builder.ToString();
		}
			   
		public static string InstructionUrl {
			get {
				return new Uri(Path.Combine(
					Path.GetDirectoryName(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)),
					"instrukcja.pdf")).ToString();
			}
		}
	}
}
