/*
 * Declares a contract for creating a delta from two files and applying a delta to a file, with
 * outcomes reported through completion and error callbacks rather than return values.
 */
using System;

namespace Zalrenix.Patching
{
    public interface IPatchBuilder
    {
        void CreateDeltaFromFiles(string sourcePath1, string sourcePath2, string deltaPath, Action onCompleted, Action<Exception> onError);

        void AddDeltaToFile(string sourcePath, string deltaPath, string targetPath, Action onCompleted, Action<Exception> onError);
    }
}
