/*
 * Wraps the path of one patch archive: the constructor rejects any path whose extension is not
 * ".zip" (in that exact case), and the patch identifier is derived from the file name when it is
 * asked for. PatchPool uses the static prefix and extension both to find these files and to build
 * them.
 */
using System;
using System.IO;

namespace Zalrenix.Patching
{
    public class PatchInfo
    {
        public string PatchPath { get; private set; }
        public PatchInfo(string patchPath)
        {
            var extension = Path.GetExtension(patchPath);
            if (extension != RequiredExtension) throw new InvalidOperationException("Unexpected patch extension: " + extension);
            this.PatchPath = patchPath;
        }

        public string PatchId
        {
            get
            {
                var fileName = Path.GetFileNameWithoutExtension(PatchPath);
                if (!fileName.StartsWith(RequiredPrefix)) throw new InvalidOperationException("Invalid patch prefix: " + fileName);
                // For example, "Patch0042.zip" gives "0042". The prefix check runs on every read,
                // so a badly named file throws only when its id is first requested.
                return fileName.Substring(RequiredPrefix.Length, fileName.Length - RequiredPrefix.Length);
            }
        }

        public static string RequiredPrefix = "Patch";
        public static string RequiredExtension = ".zip";
        public static string FileMask { get { return RequiredPrefix + "*" + RequiredExtension;} }

        private FileInfo fileInfo;
        protected FileInfo FileInfo { get { return fileInfo ?? (fileInfo = new FileInfo(PatchPath)); } }

        public long PatchSize { get { return FileInfo.Length; } }
    }
}
