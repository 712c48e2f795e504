/*
 * Runs patch transfers for one pool against a remote service: it reads patch ids from the
 * service's pool details, downloads zipped patches or full files over HTTP and unpacks them, and
 * has an IPatchBuilder apply or create deltas before uploading them. PerformOperation dispatches
 * each Operation to a step that reports back through a completion callback and an error callback.
 * Composite operations chain these callbacks, and PerformOperationBlocking waits on them. The
 * steps share the instance's PoolName, PatchId, SourcePath, TargetPath and PatchPath, which must
 * be set before a step reads them; the create operations fill in PatchId themselves. Progress goes
 * out through ProgressChanged, with -1 for busy and 100 for done.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

using System.IO;

namespace Zalrenix.Patching
{
    using PatchService;

    /// <summary>
    /// Properties are read when each step runs, not when the operation starts. Changing PatchId or
    /// a path while an asynchronous operation is in flight therefore changes what its later steps
    /// use.
    /// </summary>
    public class PatchWorker
    {
        #region Declarations

        /// <summary>
        /// May be null; only ApplyPatch and ExtractPatch check it, through AssertPatchBuilder.
        /// </summary>
        IPatchBuilder patchBuilder;
        /// <summary>
        /// Raw string last given to InfoTexts, kept even when it did not split into four parts.
        /// </summary>
        string infoTexts;

        #endregion

        #region Constructors

        public PatchWorker(string serviceUrl, string poolName, IPatchBuilder patchBuilder)
        {
            ServiceUrl = serviceUrl;
            PoolName = poolName;
            this.patchBuilder = patchBuilder;

            // Defaults come first, so InfoTexts only has to override them.
            SetDefaultInfoTexts();
        }

        void SetDefaultInfoTexts()
        {
            DownloadingInfoText = "Downloading";
            UploadingInfoText = "Uploading";
            UnpackingInfoText = "Unpacking";
            PatchingInfoText = "Patching";
        }

        void SetInfoTexts(string text)
        {
            // "D;U;X;P" gives four parts and replaces all four texts. Any other count, such as
            // "D;U" or an empty string (one part), leaves every text as it was.
            var infoTexts = text.Split(';');
            if (infoTexts.Length == 4)
            {
                DownloadingInfoText = infoTexts[0];
                UploadingInfoText = infoTexts[1];
                UnpackingInfoText = infoTexts[2];
                PatchingInfoText = infoTexts[3];
            }
        }

        #endregion

        #region Properties

        public string ServiceUrl { get; private set; }
        public string PoolName { get; private set; }
        /// <summary>
        /// Used in the patch URIs and in the "Patch{id}" archive and entry names.
        /// </summary>
        public int PatchId { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        /// <summary>
        /// Local patch file. DownloadPatch and ExtractPatch fill it with a new temp file path when
        /// it is empty.
        /// </summary>
        public string PatchPath { get; set; }

        public string DownloadingInfoText { get; private set; }
        public string UploadingInfoText { get; private set; }
        public string UnpackingInfoText { get; private set; }
        public string PatchingInfoText { get; private set; }

        public string InfoTexts
        {
            get { return infoTexts; }
            set
            {
                // Assigning the value already held does nothing.
                if (infoTexts != value)
                {
                    infoTexts = value;
                    SetInfoTexts(value);
                }
            }
        }

        #endregion

        #region Basic state operation

        /// <summary>
        /// Each call makes a new client that the step disposes in its completion handler. The
        /// progress lambdas read the info texts when an event fires, so they show the texts current
        /// at that moment.
        /// </summary>
        WebClient CreateWebClient()
        {
            var webClient = new WebClient();
            webClient.BaseAddress = ServiceUrl;
            webClient.UploadProgressChanged += (s, e) => DoProgressChanged(e.ProgressPercentage, UploadingInfoText);
            webClient.DownloadProgressChanged += (s, e) => DoProgressChanged(e.ProgressPercentage, DownloadingInfoText);
            return webClient;
        }

        /// <summary>
        /// The address is ServiceUrl + "/PatchService.svc/". The twenty-minute send and receive
        /// timeouts give long calls, such as file uploads, time to finish.
        /// </summary>
        PatchServiceClient GetPatchServiceClient()
        {
            var remoteAddress = BuildServiceUri("");

            var binding = new System.ServiceModel.BasicHttpBinding
            {
                MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom,
                SendTimeout = TimeSpan.FromMinutes(20),
                ReceiveTimeout = TimeSpan.FromMinutes(20),
            };

            var endpoint = new System.ServiceModel.EndpointAddress(remoteAddress);

            return new PatchServiceClient(binding, endpoint);
        }

        /// <summary>
        /// Runs a call that waits for its own completion without the caller's synchronization
        /// context: a completion posted there, such as to a window's thread, waits for the call.
        /// </summary>
        static void RunWithoutSynchronizationContext(Action call)
        {
            var context = SynchronizationContext.Current;
            // Cleared so that completions of the synchronous call are not posted back to a thread
            // that is waiting on it.
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                call();
            }
            finally
            {
                // Restored in finally, so the caller's context comes back even when the call
                // throws.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// With ServiceUrl S, "Pools/{0}/{1}" with "Main" and "Patch7.zip" gives S +
        /// "/Pools/Main/Patch7.zip". A relative ServiceUrl makes the Uri constructor throw.
        /// </summary>
        Uri BuildUri(string format, params object[] args)
        {
            return new Uri(ServiceUrl + "/" + string.Format(format, args), UriKind.Absolute);
        }

        Uri BuildServiceUri(string format, params object[] args)
        {
            return BuildUri("PatchService.svc/" + string.Format(format, args));
        }

        Uri BuildOperationUri(string operationName)
        {
            // For example S + "/PatchService.svc/Op/Main".
            return BuildServiceUri("{0}/{1}", operationName, PoolName);
        }

        Uri BuildPatchOperationUri(string operationName)
        {
            // Unlike BuildOperationUri this skips the service segment. "PutPatch" for pool "Main"
            // and id 7 gives S + "/PutPatch/Main/7".
            return BuildUri("{0}/{1}/{2}", operationName, PoolName, PatchId);
        }

        Uri BuildPoolUri(string fileName)
        {
            return BuildUri("Pools/{0}/{1}", PoolName, fileName);
        }

        #endregion

        #region Operations

        /// <summary>
        /// The result is the int the operation completes with, or 0 when it completes with anything
        /// else, such as the null of a download. When onError is given, an error goes there and the
        /// method returns 0; otherwise the error is thrown on the waiting thread.
        /// </summary>
        public int PerformOperationBlocking(Operation operation, Action<Exception> onError = null)
        {
            var result = 0;
            Exception error = null;
            var resetEvent = new AutoResetEvent(false);

            // Started without the caller's synchronization context, so that completions are not
            // posted to the thread that waits below.
            RunWithoutSynchronizationContext(() => PerformOperation(operation, x =>
            {
                result = x is int ? (int)x : 0;
                resetEvent.Set();
            }, e =>
            {
                // Only the caller's own handler takes the error; otherwise it is thrown below.
                if (onError != null)
                    onError(e);
                else
                    error = e;
                resetEvent.Set();
            }));

            // Waits with no timeout. It returns only after the operation has called one of its two
            // callbacks.
            resetEvent.WaitOne();
            if (error != null)
                throw error;
            return result;
        }

        /// <summary>
        /// Many steps return before their work is done and finish later from a web client event.
        /// Only exceptions thrown before that point reach the catch here.
        /// </summary>
        public void PerformOperation(Operation operation, Action<object> onCompleted, Action<Exception> onError)
        {
            // Raised before the dispatch, so handlers see the operation even when it then fails.
            OnPerformingOperation(operation);

            try
            {
                switch (operation)
                {
                    case Operation.GetFirstPatchId:
                        GetFirstPatchId(onCompleted, onError); break;
                    case Operation.GetLastPatchId:
                        GetLastPatchId(onCompleted, onError); break;
                    case Operation.GetNextPatchId:
                        GetNextPatchId(onCompleted, onError); break;
                    case Operation.DownloadPatch:
                        DownloadPatch(onCompleted, onError); break;
                    case Operation.DownloadFile:
                        DownloadFile(onCompleted, onError); break;
                    case Operation.UploadPatch:
                        UploadPatch(onCompleted, onError); break;
                    case Operation.UploadFile:
                        UploadFile(onCompleted, onError); break;
                    case Operation.ApplyPatch:
                        ApplyPatch(onCompleted, onError); break;
                    case Operation.ExtractPatch:
                        ExtractPatch(onCompleted, onError); break;
                    case Operation.DownloadAndApplyPatch:
                        DownloadAndApplyPatch(onCompleted, onError); break;
                    case Operation.ExtractAndUploadPatch:
                        ExtractAndUploadPatch(onCompleted, onError); break;
                    case Operation.CreateDeltaPatch:
                        CreateDeltaPatch(onCompleted, onError); break;
                    case Operation.CreatePatch:
                        CreatePatch(onCompleted, onError); break;
                    case Operation.CreateFullPatch:
                        CreateFullPatch(onCompleted, onError); break;
                    default:
                        // Undefined and Interactive end here. Like any synchronous throw, this
                        // goes to onError or ErrorOccurred, or else out of the method.
                        throw new NotImplementedException();
                }
            }
            catch (Exception x)
            {
                HandleOrThrowError(x, onError);
            }
        }

        public int GetFirstPatchId()
        {
            // The blocking wrappers pass no onError, so a failure is thrown from them.
            return PerformOperationBlocking(PatchWorker.Operation.GetFirstPatchId);
        }

        public int GetLastPatchId()
        {
            return PerformOperationBlocking(PatchWorker.Operation.GetLastPatchId);
        }

        public int GetNextPatchId()
        {
            return PerformOperationBlocking(PatchWorker.Operation.GetNextPatchId);
        }

        public void DownloadAndApplyPatch()
        {
            PerformOperationBlocking(PatchWorker.Operation.DownloadAndApplyPatch);
        }

        void GetFirstPatchId(Action<object> onCompleted, Action<Exception> onError)
        {
            try
            {
                // Synchronous service call; its exceptions go straight to onError.
                var details = GetPatchPoolDetails();

                // The first listed id: ["3","4","5"] gives 3. An empty list gives null, which
                // fails TryParse and becomes 0, as does a non-numeric entry.
                var tempId = details.PatchIds.FirstOrDefault();
                int patchId;
                if (!int.TryParse(tempId, out patchId))
                    patchId = 0;

                onCompleted(patchId);
            }
            catch (Exception x)
            {
                onError(x);
            }
        }

        void GetLastPatchId(Action<object> onCompleted, Action<Exception> onError)
        {
            try
            {
                var details = GetPatchPoolDetails();

                // The last entry as listed, not the largest: ["3","4","5"] gives 5.
                var tempId = details.PatchIds.LastOrDefault();
                int patchId;
                if (!int.TryParse(tempId, out patchId))
                    patchId = 0;

                onCompleted(patchId);
            }
            catch (Exception x)
            {
                onError(x);
            }
        }

        void GetNextPatchId(Action<object> onCompleted, Action<Exception> onError)
        {
            try
            {
                var details = GetPatchPoolDetails();

                var tempId = details.PatchIds.LastOrDefault();
                int patchId;
                if (!int.TryParse(tempId, out patchId))
                    patchId = 0;
                // ["3","4","5"] gives 6; an empty pool gives 0 + 1 = 1.
                patchId += 1;

                onCompleted(patchId);
            }
            catch (Exception x)
            {
                onError(x);
            }
        }

        /// <summary>
        /// Makes a client per call and closes it afterwards. If the call throws, Close is skipped
        /// and the exception reaches the calling step's catch.
        /// </summary>
        GetPatchPoolDetailsResponse GetPatchPoolDetails()
        {
            var client = GetPatchServiceClient();
            var request = new GetPatchPoolDetailsRequest { PoolName = PoolName };
            GetPatchPoolDetailsResponse response = null;
            RunWithoutSynchronizationContext(() => response = client.GetPatchPoolDetails(request));
            client.Close();
            return response;
        }

        void GetOperationXmlResult(string operationName, Action<object> onCompleted, Action<Exception> onError)
        {
            var uri = BuildOperationUri(operationName);

            var webClient = CreateWebClient();
            // Reading e.Result after a failed download throws, so that failure also lands in the
            // catch below, as do XML parse errors.
            webClient.DownloadStringCompleted += (s, e) =>
            {
                webClient.Dispose();
                try
                {
                    if (string.IsNullOrEmpty(e.Result))
                    {
                        onCompleted(null);
                    }
                    else
                    {
                        var x = XElement.Parse(e.Result);
                        // XElement.Value is the concatenated text inside the root element, not its
                        // markup.
                        onCompleted(x.Value);
                    }
                }
                catch (Exception x)
                {
                    HandleError(x, onError);
                }
            };

            webClient.DownloadStringAsync(uri);
        }

        void DownloadPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            if (string.IsNullOrEmpty(PatchPath))
                PatchPath = Path.GetTempFileName();
            var uriPart = string.Format("Patch{0}", PatchId);
            // Patch 7 fetches "Patch7.zip" and expects an entry named "Patch7.dat" in it.
            DownloadAndUncompressFile(uriPart + ".zip", uriPart + ".dat", PatchPath, onCompleted, onError);
        }

        void DownloadFile(Action<object> onCompleted, Action<Exception> onError)
        {
            DownloadAndUncompressFile("Complete.zip", "Complete.dat", TargetPath, onCompleted, onError);
        }

        void DownloadAndUncompressFile(string remoteArchiveName, string remoteFileName, string localPath, Action<object> onCompleted, Action<Exception> onError)
        {
            var uri = BuildPoolUri(remoteArchiveName);
            // The archive is saved next to the target: "x.tmp" downloads to "x.zip", overwriting
            // any file of that name.
            var localZipPath = Path.ChangeExtension(localPath, ".zip");

            var webClient = CreateWebClient();
            webClient.DownloadFileCompleted += (s, e) =>
            {
                webClient.Dispose();
                // Reported before the result is checked, so listeners see 100 even for a download
                // that then fails.
                DoProgressCompleted();
                try
                {
                    // A failed download leaves the local file as it was.
                    if (e.Error != null)
                        throw e.Error;
                    // Removed before unpacking, because the File.Move in UncompressFile throws
                    // when its destination exists.
                    if (File.Exists(localPath))
                        File.Delete(localPath);
                    UncompressFile(localZipPath, remoteFileName, localPath);
                    // Deleted only after a successful unpack; on any failure the archive stays on
                    // disk.
                    File.Delete(localZipPath);

                    onCompleted(null);
                }
                catch (Exception x)
                {
                    HandleError(x, onError);
                }
            };

            webClient.DownloadFileAsync(uri, localZipPath);
        }

        /// <summary>
        /// Extracts the named entry into the target's folder under the entry's own name, then
        /// renames it to targetPath. The name must match the entry's FileName exactly.
        /// </summary>
        void UncompressFile(string zipPath, string sourceFileName, string targetPath)
        {
            using (var archive = Ionic.Zip.ZipFile.Read(zipPath))
            {
                archive.ExtractProgress += archive_ExtractProgress;
                var entry = archive.Entries.FirstOrDefault(e => e.FileName == sourceFileName);
                if (entry == null)
                    throw new ApplicationException(string.Format("Entry '{0}' not found in archive '{1}'", sourceFileName, zipPath));

                var folder = Path.GetDirectoryName(targetPath);
                var sourcePath = Path.Combine(folder, sourceFileName);
                // A file with the entry's name already in that folder is silently replaced.
                entry.Extract(folder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                DoProgressCompleted();

                File.Move(sourcePath, targetPath);
            }
        }

        void archive_ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {
            // 512 of 2048 bytes gives 25. A zero total reports 0 instead of dividing by zero.
            var percent = e.TotalBytesToTransfer == 0 ? 0 : (int)(e.BytesTransferred * 100 / e.TotalBytesToTransfer);
            DoProgressChanged(percent, UnpackingInfoText);
        }

        void UploadPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // Sends the PatchPath file to "PutPatch/{pool}/{id}" through
            // WebClient.UploadFileAsync, which posts it as multipart form data.
            var uri = BuildPatchOperationUri("PutPatch");

            var webClient = CreateWebClient();
            webClient.UploadFileCompleted += (s, e) =>
            {
                webClient.Dispose();
                if (e.Error != null)
                    HandleError(e.Error, onError);
                else
                    onCompleted(null);
            };
            webClient.UploadFileAsync(uri, PatchPath);
        }

        void UploadFile(Action<object> onCompleted, Action<Exception> onError)
        {
            UploadFile(SourcePath, onCompleted, onError);
        }

        /// <summary>
        /// Runs synchronously despite its callbacks. It sends only the file's name without the
        /// directory, plus its length and the pool name, and streams the contents through the
        /// service client.
        /// </summary>
        void UploadFile(string path, Action<object> onCompleted, Action<Exception> onError)
        {
            var client = GetPatchServiceClient();
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    RunWithoutSynchronizationContext(() => client.UploadFile(Path.GetFileName(path), stream.Length, PoolName, stream));
                }
                // The stream is closed before the client. On failure the client is not closed, and
                // the error goes straight to onError.
                client.Close();
                onCompleted(null);
            }
            catch (Exception x)
            {
                onError(x);
            }
        }

        void ApplyPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // These checks throw instead of calling onError. PerformOperation's catch, or inside
            // DownloadAndApplyPatch the download completion's catch, passes them on to onError.
            AssertPatchBuilder();

            if (string.IsNullOrEmpty(PatchPath))
                throw new ApplicationException("PatchPath is unassigned");
            if (string.IsNullOrEmpty(TargetPath))
                throw new ApplicationException("TargetPath is unassigned");

            var source = SourcePath != null ? Path.GetFullPath(SourcePath) : SourcePath;
            var target = TargetPath != null ? Path.GetFullPath(TargetPath) : TargetPath;
            // In place means SourcePath is unset or resolves to the same full path as TargetPath.
            var inplace = string.IsNullOrEmpty(source) || (source == target);
            if (inplace)
            {
                source = target;
                // With SourcePath null and TargetPath "app.bin", the builder reads app.bin and
                // writes app.bin.tmp. The completion callback then deletes app.bin and renames the
                // .tmp file to it.
                target = target + ".tmp";
            }

            try
            {
                DoProgressBusy(PatchingInfoText);

                // The builder gets the source, the patch and the output path and calls back when
                // it is done. The in-place swap happens only in that callback.
                patchBuilder.AddDeltaToFile(source, PatchPath, target, () =>
                {
                    try
                    {
                        DoProgressCompleted();
                        if (inplace)
                        {
                            // Runs only after a successful build, so a failed build leaves the
                            // original file untouched.
                            File.Delete(source);
                            File.Move(target, source);
                        }
                        onCompleted(0);
                    }
                    catch (Exception x)
                    {
                        HandleError(x, onError);
                    }
                }, onError);
            }
            catch (Exception x)
            {
                HandleError(x, onError);
            }
        }

        void AssertPatchBuilder()
        {
            if (patchBuilder == null)
                throw new ApplicationException("PatchBuilder is unassigned");
        }

        void ExtractPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            AssertPatchBuilder();

            if (string.IsNullOrEmpty(PatchPath))
                PatchPath = Path.GetTempFileName();

            try
            {
                DoProgressBusy(PatchingInfoText);

                // SourcePath and TargetPath are not checked here; the builder receives them as
                // they are, along with PatchPath as the output.
                patchBuilder.CreateDeltaFromFiles(SourcePath, TargetPath, PatchPath, () =>
                {
                    try
                    {
                        DoProgressCompleted();
                        onCompleted(0);
                    }
                    catch (Exception x)
                    {
                        HandleError(x, onError);
                    }
                }, onError);
            }
            catch (Exception x)
            {
                HandleError(x, onError);
            }
        }

        void DownloadAndApplyPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // The download's own result is dropped. ApplyPatch then reads PatchPath, which
            // DownloadPatch filled if it was empty, and completes with 0.
            DownloadPatch(x =>
            {
                ApplyPatch(onCompleted, onError);
            }, onError);
        }

        void ExtractAndUploadPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // Uploads the patch file the extraction just wrote to PatchPath, then completes with
            // null from the upload.
            ExtractPatch(x =>
            {
                UploadPatch(onCompleted, onError);
            }, onError);
        }

        /// <summary>
        /// The create operations first take the service's next id as PatchId and complete with it.
        /// </summary>
        void CreateDeltaPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // No upload happens here. PatchId stays assigned even if the extraction then fails.
            AssignNextPatchId(() => ExtractPatch(x => onCompleted(PatchId), onError), onError);
        }

        void CreatePatch(Action<object> onCompleted, Action<Exception> onError)
        {
            AssignNextPatchId(() => ExtractAndUploadPatch(x => onCompleted(PatchId), onError), onError);
        }

        void CreateFullPatch(Action<object> onCompleted, Action<Exception> onError)
        {
            // Steps in order: next id, extract, upload the patch through PutPatch, then upload the
            // whole TargetPath file through the service client.
            AssignNextPatchId(() => ExtractAndUploadPatch(x => UploadFile(TargetPath, y => onCompleted(PatchId), onError), onError), onError);
        }

        /// <summary>
        /// GetNextPatchId runs synchronously, so PatchId is set on the calling thread before
        /// onAssigned builds any URI from it. The cast holds because that step always completes
        /// with an int.
        /// </summary>
        void AssignNextPatchId(Action onAssigned, Action<Exception> onError)
        {
            GetNextPatchId(x =>
            {
                PatchId = (int)x;
                onAssigned();
            }, onError);
        }

        #endregion

        #region Events and support

        /// <summary>
        /// Undefined and Interactive have no case in PerformOperation. Each value's number follows
        /// from its position, so inserting a member renumbers every one after it.
        /// </summary>
        public enum Operation
        {
            Undefined,
            GetFirstPatchId,
            GetLastPatchId,
            GetNextPatchId,
            DownloadPatch,
            DownloadFile,
            UploadPatch,
            UploadFile,
            ApplyPatch,
            ExtractPatch,
            DownloadAndApplyPatch,
            ExtractAndUploadPatch,
            Interactive,
            CreateFullPatch,
            CreatePatch,
            CreateDeltaPatch,
        }

        public class OperationEventArgs : EventArgs
        {
            public OperationEventArgs(PatchWorker patchWorker, Operation operation)
            {
                PatchWorker = patchWorker;
                Operation = operation;
            }

            public PatchWorker PatchWorker { get; set; }
            public Operation Operation { get; set; }
        }

        /// <summary>
        /// Raised on whichever thread runs the step, including web client completion and progress
        /// events.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<OperationEventArgs> PerformingOperation;
        /// <summary>
        /// Only receives errors that come with no onError callback.
        /// </summary>
        public event ErrorEventHandler ErrorOccurred;

        void OnProgressChanged(ProgressChangedEventArgs e)
        {
            var ev = ProgressChanged;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        protected void DoProgressChanged(int percent, string infoText)
        {
            OnProgressChanged(new ProgressChangedEventArgs(percent, infoText));
        }

        protected void DoProgressBusy(string infoText)
        {
            // -1 marks work with no known percentage, such as a patch build.
            DoProgressChanged(-1, infoText);
        }

        protected void DoProgressCompleted()
        {
            // 100 with a null user state, so this event carries no info text.
            DoProgressChanged(100, null);
        }

        protected void OnPerformingOperation(Operation operation)
        {
            var ev = PerformingOperation;
            if (ev != null)
            {
                ev(this, new OperationEventArgs(this, operation));
            }
        }

        protected void HandleOrThrowError(Exception exception, Action<Exception> onError = null)
        {
            // Throws only when neither an onError callback nor an ErrorOccurred handler took the
            // exception.
            if (!HandleError(exception, onError))
                throw exception;
        }

        /// <summary>
        /// The onError callback takes precedence over ErrorOccurred. The method returns false when
        /// neither is present; only HandleOrThrowError acts on that result.
        /// </summary>
        protected bool HandleError(Exception exception, Action<Exception> onError = null)
        {
            if (onError != null)
            {
                // Fehler, der von aufrufender Methode bearbeitet wird
                onError(exception);
                return true;
            }
            else 
            {
                var ev = ErrorOccurred;
                if (ev != null)
                {
                    // Fehler, der an Eventhandler weitergeleitet wird
                    ev(this, new ErrorEventArgs(exception));
                    return true;
                }
            }
            // Fehler, der anderweitig bearbeitet werden sollte/muss
            return false;
        }

        #endregion
    }
}
