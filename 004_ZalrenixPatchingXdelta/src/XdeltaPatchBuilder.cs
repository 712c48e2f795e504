/*
 * Creates and applies binary deltas by running an external encoder executable, with -e to create
 * and -d to apply. Both public methods quote their paths and pass them to RunEncoder, which runs
 * the process on a background task and reports through callbacks instead of returning. A thrown
 * exception or nonzero exit code reaches onError, wrapped again by the calling method with its
 * paths.
 */
using System.Threading.Tasks;
using Zalrenix.Patching;
using System.Diagnostics;
using System;
using System.Text;

namespace Zalrenix.Patching.Xdelta {
	public class XdeltaPatchBuilder : IPatchBuilder {
		private string encoderPath;

		public XdeltaPatchBuilder(string encoderPath) {
			this.encoderPath = encoderPath;
		}

		public void CreateDeltaFromFiles(string sourcePath1, string sourcePath2, string deltaPath, Action onCompleted, Action<Exception> onError) {
			// -f lets the encoder overwrite an existing delta file, such as a new temporary file.
			RunEncoder(string.Format("-e -f -s {0} {1} {2}", QuoteArgument(sourcePath1), QuoteArgument(sourcePath2), QuoteArgument(deltaPath)), onCompleted, error => onError(new ApplicationException(string.Format("Error creating delta from files {0} and {1}", sourcePath1, sourcePath2), error)));
		}

		public void AddDeltaToFile(string sourcePath, string deltaPath, string targetPath, Action onCompleted, Action<Exception> onError) {
			RunEncoder(string.Format("-d -f -s {0} {1} {2}", QuoteArgument(sourcePath), QuoteArgument(deltaPath), QuoteArgument(targetPath)), onCompleted, error => onError(new ApplicationException(string.Format("Error combining file {0} with delta {1} into {2}", sourcePath, deltaPath, targetPath), error)));
		}

		/// <summary>
		/// Wraps a value in double quotes for Windows-style argument splitting, doubling
		/// backslashes only before a quote or the closing quote; null gives an empty quoted
		/// argument. Example: C:\dir\ becomes "C:\dir\\".
		/// </summary>
		private static string QuoteArgument(string value) {
			var builder = new StringBuilder("\"");
			if (value != null) {
				var backslashes = 0;
				foreach (var c in value) {
					if (c == '\\') {
						backslashes++;
						continue;
					}
					if (c == '"') {
						builder.Append('\\', backslashes * 2 + 1);
					}
					else {
						builder.Append('\\', backslashes);
					}
					builder.Append(c);
					backslashes = 0;
				}
				// Trailing backslashes are doubled so the closing quote is not escaped.
				builder.Append('\\', backslashes * 2);
			}
			builder.Append('"');
			return builder.ToString();
		}

		private void RunEncoder(string arguments, Action onCompleted, Action<Exception> onError) {
			var processInfo = new ProcessStartInfo {
				FileName = encoderPath,
				Arguments = arguments,
				UseShellExecute = false,
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				CreateNoWindow = true,
			};

			// Written inside the first task and read by the continuation, which runs only after
			// that task ends.
			var exitCode = 0;
			string errorLog = null;

			Task.Factory.StartNew(delegate {
				using var process = Process.Start(processInfo);
				// Both outputs are read while the process runs, so neither pipe can fill and hold
				// it up; standard output is read and dropped.
				process.BeginOutputReadLine();
				errorLog = process.StandardError.ReadToEnd();
				process.WaitForExit();
				exitCode = process.ExitCode;
			})
			.ContinueWith(delegate(Task task) {
				// Faulted when starting or reading the process throws, so no exit code was read.
				if (task.IsFaulted) {
					onError(new ApplicationException(string.Format("Error running encoder/decoder. Arguments: {0}", arguments), task.Exception));
				}
				else if (exitCode != 0) {
					onError(new ApplicationException(string.Format("Error running encoder/decoder. Arguments: {0}, Error: {1}", arguments, errorLog)));
				}
				else {
					onCompleted();
				}
			});
		}
	}
}
