using System.Runtime.CompilerServices;

// the configuration window (002) backs up and restores a folder with the service's FolderBackup and FolderRecover
[assembly: InternalsVisibleTo("ExMixedFoldersConfig")]
// the tests run what OnStart runs (the loaders of the job and account files)
[assembly: InternalsVisibleTo("ExMixedFolders.Tests")]
