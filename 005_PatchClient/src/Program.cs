/*
 * Command-line entry point that either returns at once, applies every pending patch in turn, opens
 * the interactive dialog, or runs a single PatchWorker operation behind a progress window, and
 * turns the outcome into the process exit code. Options come first from an INI file beside the
 * executable and then from /key=value arguments, which override it, before tracing is set up from
 * them. Every PatchWorker is built from the options by GetPatchWorker, which also hooks trace
 * logging of each operation and error. Tracing goes to a log file only when the INI enables it,
 * and Main flushes it before exiting.
 */
using Zalrenix.Patching;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using XdeltaPatchBuilder = Zalrenix.Patching.Xdelta.XdeltaPatchBuilder;
using Diag = System.Diagnostics;
using Text = System.Text;
using System.Linq;

namespace PatchClient
{
	static class Program
	{
		private const string optionsSectionName = "Options";

		/// <summary>
		/// Holds settings merged from the INI file and the command line; EnableLogging,
		/// EnableDebugging and LockServiceUrl can be set only from the INI.
		/// </summary>
		private class Options
		{
			public bool				EnableLogging { get; set; }
			public bool				EnableDebugging { get; set; }
			public bool				LockServiceUrl { get; set; }

			public bool				FullUpdate { get; set; }
			public PatchWorker.Operation	Operation { get; set; }
			public string			PoolName { get; set; }
			public int				PatchId { get; set; }
			public string			ServiceUrl { get; set; }
			public string			SourcePath { get; set; }
			public string			TargetPath { get; set; }
			public string			PatchPath { get; set; }

			public string			LogPath { get; set; }
			public string			InfoTexts { get; set; }
		}

		private static void ParseArgs(string[] args, Options options)
		{
			foreach (var arg in args)
			{
				ParseArg(arg, options);
			}
		}

		private static void ParseArg(string arg, Options options)
		{
			if (string.IsNullOrEmpty(arg))
			{
				return;
			}

			// Arguments that don't start with '/' are ignored, as is a lone "/". The key is
			// lowercased but the value keeps its case. Only the text between the first and second
			// '=' becomes the value, so "/S=a=b" gives key "s" and value "a", and a key without
			// '=' gets a null value.
			if (arg.Length > 1 && arg[0] == '/')
			{
				var pair = arg.Split(new char[] { '=' });
				var key = pair[0].ToLower();
				var val = pair.Length >= 2 ? pair[1] : null;
				key = key.Substring(1, key.Length - 1);
				switch (key) 
				{
					case "full": options.FullUpdate = true; break;

					case "o" :
					// Enum.Parse ignores case, so "/o=createpatch" selects CreatePatch; a null or
					// unknown name throws.
					case "operation": options.Operation = (PatchWorker.Operation)Enum.Parse(typeof(PatchWorker.Operation), val, true); break;
					case "f" :
					case "file": options.PoolName = val; break;
					case "s" :
					case "source": options.SourcePath = val; break;
					case "t" :
					case "target": options.TargetPath = val; break;
					case "p" :
					case "patch": options.PatchPath = val; break;
					case "i" :
					case "id": options.PatchId = int.Parse(val); break;
					case "u" :
					// With LockServiceUrl set in the INI, the URL read from the INI stays and /url
					// is ignored.
					case "url": if (!options.LockServiceUrl) options.ServiceUrl = val; break;
					case "l" :
					case "log": options.LogPath = val; break;
					case "x" :
					case "texts": options.InfoTexts = val; break;

					// Unknown keys throw. Like the parse failures above, this happens in Run
					// before RunWithOptions, so none of its handlers or tracing apply.
					default: throw new ArgumentException("Invalid argument: " + arg);
				}
			}
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(params string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			if (args.Length == 0)
			{
				// Silently exit
				return 0;
			}

			var result = Run(args);

			// Ensure we flush
			Diag::Trace.Flush();
			return result;
		}

		private static int Run(params string[] args)
		{
			var options = new Options();
			// INI values are loaded before the arguments are parsed, so that arguments override
			// them.
			LoadOptionsFromIniFile(options);
			ParseArgs(args, options);
			return RunWithOptions(options);
		}

		private static int RunWithOptions(Options options)
		{
			InitializeTracing(options);
			// A full update reports failure only through the trace log and exit code 1, with no
			// message box.
			if (options.FullUpdate)
			{
				try
				{
					PerformFullUpdate(options);
					return 0;
				}
				catch (Exception error)
				{
					WriteTraceError(error);
					return 1;
				}
			}

			WriteTraceInfo("Start");
			try
			{
				// Interactive runs the dialog and always returns 0; any other operation returns
				// the code from PerformOperation.
				if (options.Operation == PatchWorker.Operation.Interactive)
				{
					RunInteractively(options);
					return 0;
				}

				return PerformOperation(options);
			}
			catch (Exception error)
			{
				WriteTraceError(error);
				ShowError(error);
				return -1;
			}
			finally
			{
				WriteTraceInfo("End");
			}
		}

		private static void InitializeTracing(Options options)
		{
			if (options.EnableLogging)
			{
				// Without a /l argument or an INI LogPath, the log sits beside the executable with
				// a .log extension.
				var logPath = options.LogPath ?? GetLogFileName();
				if (!string.IsNullOrEmpty(logPath))
				{
					Diag::Trace.Listeners.Add(new Diag::TextWriterTraceListener(logPath));
				}
			}
		}

		private static int PerformOperation(Options options)
		{
			var patchWorker = GetPatchWorker(options);
			var progressForm = new ProgressForm();
			int returnCode = 0;
			patchWorker.ProgressChanged += (s, e) =>
			{
				progressForm.Invoke(new Action(() =>
				{
					progressForm.InfoText = (e.UserState != null ? e.UserState.ToString() : null);
					progressForm.Percentage = e.ProgressPercentage;
				}));
			};

			progressForm.ShowInTaskbar = false;
			if (IsQuietOperation(options.Operation))
			{
				progressForm.WindowState = FormWindowState.Minimized;
			}

			// The operation starts from Load, so the form exists before any progress is invoked on
			// it. Either callback closes the form, which ends Application.Run and lets returnCode
			// be read.
			progressForm.Load += (s, e) =>
				{
					patchWorker.PerformOperation(options.Operation,
						(result) =>
						{
							// An int result becomes the exit code, so a created patch id of 7
							// exits with 7. Other results give 0, and errors give -1, which is
							// logged but not shown.
							returnCode = (result is int) ? (int)result : 0;
							progressForm.Close();
						},
						(error) =>
						{
							returnCode = -1;
							HandleError(error);
							progressForm.Close();
						});
				};

			Application.Run(progressForm);
			return returnCode;
		}

		private static bool IsQuietOperation(PatchWorker.Operation operation)
		{
			return
				operation == PatchWorker.Operation.CreateFullPatch ||
				operation == PatchWorker.Operation.CreatePatch ||
				operation == PatchWorker.Operation.CreateDeltaPatch;
		}

		private static void RunInteractively(Options options)
		{
			Application.Run(new PatchWorkerForm(GetPatchWorker(options)));
		}

		private static void PerformFullUpdate(Options options)
		{
			WriteTraceInfo("Performing full patch update of {0} from {1} at {2}", options.TargetPath, options.PoolName, options.ServiceUrl);

			var service = GetPatchWorker(options);
			// This first worker only asks for the last id. Each patch below gets its own worker,
			// because the id is copied into the worker when it is built.
			var lastId = service.GetLastPatchId();
			var curId = options.PatchId;
			var count = 0;

			if (curId >= lastId)
			{
				WriteTraceInfo("Nothing to patch. Current ID = {0}, Last ID = {1}", curId, lastId);
				return;
			}

			WriteTraceInfo("Patching from id {0} to {1}", curId, lastId);

			// For example, current id 3 and last id 5 apply patches 4 and then 5, count 2, and
			// save 5 to the INI; an exception stops the loop before the INI is written.
			while (curId < lastId)
			{
				options.PatchId = curId + 1;
				service = GetPatchWorker(options);
				WriteTraceInfo("Downloading and applying patch {0} to {1}", options.PatchId, options.TargetPath);
				service.DownloadAndApplyPatch();
				count++;
				curId = options.PatchId;
			}

			WriteTraceInfo("Successfully applied {0} patch(es)", count);
			SaveOptionsToIniFile(options);
		}

		private static string GetProgramDirFileName(string extension)
		{
			var location = Assembly.GetExecutingAssembly().Location;
			// For example, an assembly at dir\Client.exe gives dir\Client.ini or dir\Client.log.
			return Path.ChangeExtension(location, extension);
		}

		private static string GetLogFileName()
		{
			return GetProgramDirFileName(".log");
		}

		private static string GetIniFileName()
		{
			return GetProgramDirFileName(".ini");
		}

		private static bool LoadOptionsFromIniFile(Options options)
		{
			var path = GetIniFileName();
			if (!File.Exists(path))
			{
				return false;
			}

			var ini = new IniFile(path);

			options.EnableLogging = ini.ReadBoolean(optionsSectionName, "EnableLogging", options.EnableLogging);
			options.EnableDebugging = ini.ReadBoolean(optionsSectionName, "EnableDebugging", options.EnableDebugging);
			options.LockServiceUrl = ini.ReadBoolean(optionsSectionName, "LockServiceUrl", options.LockServiceUrl);
			options.ServiceUrl = ini.ReadString(optionsSectionName, "ServiceUrl", options.ServiceUrl);
			options.PoolName = ini.ReadString(optionsSectionName, "PoolName", options.PoolName);
			options.PatchId = ini.ReadInteger(optionsSectionName, "PatchId", options.PatchId);
			options.SourcePath = ini.ReadString(optionsSectionName, "SourcePath", options.SourcePath);
			options.TargetPath = ini.ReadString(optionsSectionName, "TargetPath", options.TargetPath);
			options.LogPath = ini.ReadString(optionsSectionName, "LogPath", options.LogPath);

			return true;
		}

		private static void SaveOptionsToIniFile(Options options)
		{
			var path = GetIniFileName();
			// Only PatchId is saved, and only into an INI file that already exists.
			if (!File.Exists(path))
			{
				return;
			}

			var ini = new IniFile(path);

			ini.WriteInteger(optionsSectionName, "PatchId", options.PatchId);
		}

		public static void HandleError(Exception error)
		{
			WriteTraceError(error);
		}

		public static void ShowError(Exception error)
		{
			MessageBox.Show(GetFullExceptionMessage(error), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private static string GetFullExceptionMessage(Exception exception)
		{
			var result = new Text::StringBuilder();
			result.AppendLine(exception.ToString());
			if (exception.InnerException != null)
			{
				result.AppendLine();
				result.AppendLine("Inner exceptions:");
				// The outer exception's full text comes first, then each inner message in nesting
				// order.
				for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
				{
					result.AppendLine(inner.Message);
				}
			}

			return result.ToString();
		}

		private static void WriteTraceInfo(string format, params object[] args)
		{
			WriteTraceText(string.Format(format, args));
		}

		private static void WriteTraceError(Exception exception)
		{
			var description = GetFullExceptionMessage(exception);
			WriteTraceText("*** ERROR: " + description);
		}

		private static void WriteTraceText(string text)
		{
			Diag::Trace.WriteLine(string.Format("[{0}] {1}", DateTime.Now, text));
		}

		private static PatchWorker GetPatchWorker(Options options)
		{
			// Each call builds a fresh builder and worker from the current options, so later
			// changes to the options reach only workers built afterwards.
			var patchBuilder = new XdeltaPatchBuilder("Zalrenix.Patching.Xdelta.bin");
			var result =
				new PatchWorker(options.ServiceUrl, options.PoolName, patchBuilder)
				{
					PatchId = options.PatchId,
					PatchPath = options.PatchPath,
					SourcePath = options.SourcePath,
					TargetPath = options.TargetPath,
					InfoTexts = options.InfoTexts
				};

			result.PerformingOperation += new EventHandler<PatchWorker.OperationEventArgs>(patchWorker_PerformingOperation);
			result.ErrorOccurred += new ErrorEventHandler(patchWorker_ErrorOccurred);
			return result;
		}

		static void patchWorker_ErrorOccurred(object sender, ErrorEventArgs e)
		{
			HandleError(e.GetException());
		}

		static void patchWorker_PerformingOperation(object sender, PatchWorker.OperationEventArgs e)
		{
			// Logs every public property of the worker, found by reflection, as Name=Value pairs
			// joined by ';' (for example "PatchId=4;PoolName=main") under the operation name.
			var properties = from p in typeof(PatchWorker).GetProperties() select new { Name = p.Name, Value = p.GetValue(e.PatchWorker, null) };
			var details = string.Join(";", from x in properties select string.Format("{0}={1}", x.Name, x.Value));
			WriteTraceInfo("{0}(){1}{2}", e.Operation, Environment.NewLine, details);
		}
	}
}
