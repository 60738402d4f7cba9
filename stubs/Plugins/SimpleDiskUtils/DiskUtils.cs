// Stand-in for the SimpleDiskUtils plug-in: the real free space of the drive that holds Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        /// <summary>Free megabytes of the drive holding persistentDataPath; the flag (external storage on Android) does not matter here.</summary>
        public static int CheckAvailableSpace(bool isExternalStorage = true)
        {
            string dir = Application.persistentDataPath;
            string path = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (IsUnder(path, root) && (best == null || root.Length > best.RootDirectory.FullName.Length) && drive.IsReady)
                    best = drive;
            }
            if (best == null)
                return 0;
            long mb = best.AvailableFreeSpace / (1024 * 1024);
            return mb > int.MaxValue ? int.MaxValue : (int)mb;
        }

        private static bool IsUnder(string path, string root)
        {
            string bare = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (bare.Length == 0 || bare.Length < root.Length)
                return path.StartsWith(root);
            return path == bare || path.StartsWith(bare + Path.DirectorySeparatorChar);
        }
    }
}
