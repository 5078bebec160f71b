// Replacement for PCLStorage (not served here), over the file system: the local storage is the
// phone's storage folder (the ZALMERO_STORAGE setting).
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using StubPackages;

namespace PCLStorage
{
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public interface IFolder
    {
        string Path { get; }

        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>Fails with FileNotFoundException when there is no such file.</summary>
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }

        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken));
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DiskFileSystem();

        private sealed class DiskFileSystem : IFileSystem
        {
            /// <summary>
            /// Each read gives a new folder object over the setting's folder, instead of the app's
            /// own local storage folder that the package gives.
            /// </summary>
            public IFolder LocalStorage => new DiskFolder(Settings.StorageFolder);
        }

        private sealed class DiskFolder : IFolder
        {
            public DiskFolder(string path)
            {
                Path = path;
            }

            public string Path { get; }

            /// <summary>
            /// Cancellation tokens are ignored throughout this stub and each call finishes
            /// synchronously before returning a completed task, whereas the package moves such work
            /// off the calling thread and honours the token.
            /// </summary>
            public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
            {
                string full = System.IO.Path.Combine(Path, name);
                ExistenceCheckResult result = File.Exists(full) ? ExistenceCheckResult.FileExists
                    : Directory.Exists(full) ? ExistenceCheckResult.FolderExists
                    : ExistenceCheckResult.NotFound;
                return Task.FromResult(result);
            }

            public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
            {
                string full = System.IO.Path.Combine(Path, name);
                if (!File.Exists(full))
                {
                    return Task.FromException<IFile>(new FileNotFoundException("No file " + name + " in " + Path, full));
                }
                return Task.FromResult<IFile>(new DiskFile(full));
            }
        }

        private sealed class DiskFile : IFile
        {
            public DiskFile(string path)
            {
                Path = path;
            }

            public string Name => System.IO.Path.GetFileName(Path);
            public string Path { get; }

            public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
            {
                File.Delete(Path);
                return Task.CompletedTask;
            }

            public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken))
            {
                Stream stream = fileAccess == FileAccess.Read
                    ? File.Open(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)
                    : File.Open(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read);
                return Task.FromResult(stream);
            }
        }
    }
}
