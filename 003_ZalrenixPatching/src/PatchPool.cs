/*
 * Keeps a directory holding one complete archive and a set of "Patch*.zip" delta files, with the
 * deltas indexed in memory as PatchInfo objects loaded once by the constructor. A new full archive
 * is simply copied over the complete file. A new patch is first merged with the complete file by
 * the injected builder into a temporary file. That result then replaces the complete file, and the
 * patch itself is stored and indexed. After each stored patch, the oldest patches are pruned until
 * their combined size drops below the complete file's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace Zalrenix.Patching
{
    public class PatchPool
    {
        public string PoolPath { get; private set; }

        private IPatchBuilder patchBuilder;
        private List<PatchInfo> patchInfos;

        public PatchPool(string poolPath, IPatchBuilder patchBuilder)
        {
            this.PoolPath = poolPath;
            this.patchBuilder = patchBuilder;
            // Only files present at construction are indexed. Later changes to the directory are
            // seen only through PutPatch and pruning.
            LoadPatchInfos();
        }

        private void LoadPatchInfos()
        {
            var patchFilePaths = Directory.GetFiles(PoolPath, PatchInfo.FileMask);
            foreach (var patchFilePath in patchFilePaths)
                PatchInfos.Add(new PatchInfo(patchFilePath));
        }

        public string CompleteFilePath { get { return Path.Combine(PoolPath, "Complete.zip"); } }

        public bool CompleteFileExists { get { return File.Exists(CompleteFilePath); } }

        public List<PatchInfo> PatchInfos { get { return patchInfos ?? (patchInfos = new List<PatchInfo>()); } }

        private PatchInfo FindPatch(string patchId)
        {
            // SingleOrDefault throws if two indexed patches share an id, and returns null when
            // none match.
            return PatchInfos.SingleOrDefault(x => x.PatchId == patchId);
        }

        /// <summary>
        /// Ids compare as strings, so "0009" sorts before "0010" but "9" sorts after "10". Both
        /// this property and LastPatchId return null on an empty pool.
        /// </summary>
        public string FirstPatchId { get { return PatchInfos.Count == 0 ? null : PatchInfos.OrderBy(x => x.PatchId).Select(x => x.PatchId).FirstOrDefault() ; } }

        public string LastPatchId { get { return PatchInfos.Count == 0 ? null : PatchInfos.OrderByDescending(x => x.PatchId).Select(x => x.PatchId).FirstOrDefault(); } }

        public string GetFile()
        {
            return CompleteFilePath;
        }

        public string GetPatch(string patchId)
        {
            var patch = FindPatch(patchId);
            return patch != null ? patch.PatchPath : null;
        }

        public void PutFile(Stream stream)
        {
            PutFile(stream, () => { }, e => { });
        }

        public void PutFile(Stream stream, Action onCompleted, Action<Exception> onError)
        {
            var tempFileName = Path.GetTempFileName();
            CopyStreamToFile(stream, tempFileName);
            PutFile(tempFileName, onCompleted, onError);
            File.Delete(tempFileName);
        }

        public void PutFile(string sourcePath, Action onCompleted, Action<Exception> onError)
        {
            // The copy overwrites any existing complete archive, while patches already in the pool
            // are left as they are.
            CopyFile(sourcePath, CompleteFilePath);
            if (onCompleted != null) onCompleted();
        }

        public void PutPatch(Stream stream, string newPatchId)
        {
            // Waits for the builder, so that its error reaches the caller as an exception.
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                // Both callbacks set the event, and the error is stored before Set, so it can be
                // read once WaitOne returns.
                PutPatch(stream, newPatchId, () => done.Set(), e => { error = e; done.Set(); });
                done.WaitOne();
            }
            if (error != null)
                throw error;
        }

        public void PutPatch(Stream stream, string newPatchId, Action onCompleted, Action<Exception> onError)
        {
            var tempFileName = Path.GetTempFileName();
            CopyStreamToFile(stream, tempFileName);
            // The temporary copy is deleted after success and after an error alike.
            PutPatch(tempFileName, newPatchId, () => { File.Delete(tempFileName); onCompleted(); }, e => { File.Delete(tempFileName); onError(e); });
        }

        private void PutPatch(string sourcePath, string newPatchId, Action onCompleted, Action<Exception> onError)
        {
            // This check throws directly instead of going through onError, so callers see it as an
            // ordinary exception.
            if (!this.CompleteFileExists) throw new InvalidOperationException("Complete file does not exist. Patch cannot be added.");
            var tempFileName = Path.GetTempFileName();
            // The complete archive is replaced only after the builder succeeds, and the patch is
            // stored after that, so a failed build leaves both untouched. The temporary file is
            // deleted either way, and an error after the build reaches onError too.
            Action<Exception> onFailed = e => { DeleteFile(tempFileName); onError(e); };
            patchBuilder.AddDeltaToFile(CompleteFilePath, sourcePath, tempFileName, () =>
            {
                try
                {
                    CopyFile(tempFileName, CompleteFilePath);
                    DeleteFile(tempFileName);
                    // newPatchId becomes the stored file name inside PoolPath, with no prefix or
                    // extension added. It must end in ".zip" or PatchInfo throws here, after the
                    // complete archive has already been replaced.
                    var patchInfo = GetPatchInfo(newPatchId);
                    CopyFile(sourcePath, patchInfo.PatchPath);
                    PatchInfos.Add(patchInfo);
                    // Pruning runs after the new patch is indexed, so the new patch itself is
                    // deleted if its size alone reaches the complete file's size.
                    OptimizePool();
                }
                catch (Exception x)
                {
                    onFailed(x);
                    return;
                }
                onCompleted();
            }, onFailed);
        }

        private void CopyStreamToFile(Stream sourceStream, string targetPath)
        {
            // The stream is rewound first, so it must be seekable, and it is copied in full
            // whatever its current position.
            sourceStream.Seek(0, SeekOrigin.Begin);
            using (FileStream fileStream = File.Create(targetPath))
            {
                sourceStream.CopyTo(fileStream);
            }
        }

        private void CopyFile(string sourcePath, string targetPath)
        {
            File.Copy(sourcePath, targetPath, true);
        }

        private void DeleteFile(string path)
        {
            File.Delete(path);
        }

        private void OptimizePool()
        {
            // Example: a complete file of 100 bytes and patches of 40, 35 and 30 bytes total 105,
            // so the oldest (40) is deleted; the remaining 65 is below 100, which stops the loop.
            // The Count check ends the loop once every patch is gone.
            var completeFileInfo = new FileInfo(CompleteFilePath);
            while (PatchInfos.Count > 0 && this.GetTotalSizeOfPatches() >= completeFileInfo.Length) DeleteOldestPatch();
        }

        private long GetTotalSizeOfPatches()
        {
            return PatchInfos.Sum(x => x.PatchSize);
        }

        private void DeleteOldestPatch()
        {
            // "Oldest" means the lowest id in string order, the same ordering used by
            // FirstPatchId.
            var firstPatch = PatchInfos.OrderBy(x => x.PatchId).FirstOrDefault();
            if (firstPatch != null)
            {
                DeleteFile(firstPatch.PatchPath);
                PatchInfos.Remove(firstPatch);
            }
        }

        private void CreateNewPatch(string oldFilePath, string newFilePath, string newPatchId, Action<PatchInfo> onCompleted, Action<Exception> onError)
        {
            var patchInfo = GetPatchInfo(newPatchId);
            // Builds a patch from two full files straight into the pool directory and hands the
            // new PatchInfo to onCompleted. It does not add the patch to PatchInfos.
            patchBuilder.CreateDeltaFromFiles(oldFilePath, newFilePath, patchInfo.PatchPath, () => onCompleted(patchInfo), onError);
        }

        private PatchInfo GetPatchInfo(string newPatchId)
        {
            return new PatchInfo(Path.Combine(PoolPath, newPatchId));
        }
    }
}
