/*
 * Creates directories and files while refusing to go through symbolic links or junction points,
 * detected by the ReparsePoint attribute. Directory creation checks the parent of a missing
 * directory and replaces an existing directory that is itself a reparse point. File creation
 * requires an existing parent folder that is not a reparse point, and it replaces a reparse-point
 * file before opening.
 */
namespace Torritix.Pla.P1.Common
{
    using System;
    using System.IO;
    using System.Security.AccessControl;

    public class SecureFileHelper
    {
        public static DirectoryInfo CreateSecureDirectory(string path)
        {
            return CreateSecureDirectoryCore(path, null);
        }

        public static DirectoryInfo CreateSecureDirectory(string path, DirectorySecurity sec)
        {
            return CreateSecureDirectoryCore(path, sec);
        }

        private static DirectoryInfo CreateSecureDirectoryCore(string path, DirectorySecurity sec)
        {
            // A missing directory is created only if its immediate parent is not a reparse point;
            // if the parent is missing too, CreateDirectory creates all missing levels.
            if (!Directory.Exists(path))
            {
                var parent = Directory.GetParent(path);
                if (parent.Exists)
                {
                    if ((parent.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                    {
                        throw new InvalidOperationException("The directory cannot be created because its parent directory is a symbolic link or junction point.");
                    }
                }

                return Directory.CreateDirectory(path);
            }

            // An existing directory that is a reparse point is deleted and a new directory is
            // created at the same path.
            var directory = new DirectoryInfo(path);
            if (!IsDirectoryValid(directory))
            {
                directory.Delete();
                return Directory.CreateDirectory(path);
            }

            return directory;
        }

        public static FileStream CreateSecureFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // A bare file name yields an empty directory name, which Directory.Exists rejects, so
            // such paths throw DirectoryNotFoundException.
            string parent = Path.GetDirectoryName(path);
            if (!Directory.Exists(parent))
            {
                throw new DirectoryNotFoundException("The parent directory does not exist.");
            }

            if (!IsDirectoryValid(new DirectoryInfo(parent)))
            {
                throw new InvalidOperationException("The file cannot be created because its parent directory is a symbolic link or junction point.");
            }

            if (File.Exists(path) && !IsFileValid(new FileInfo(path)))
            {
                File.Delete(path);
            }

            // FileMode.Create truncates an existing file or makes a new one; the caller owns the
            // stream and must dispose it.
            return File.Open(path, FileMode.Create);
        }

        public static void WriteAllBytesSecure(string path, byte[] contents)
        {
            using (FileStream fs = CreateSecureFile(path))
            {
                using (BinaryWriter br = new BinaryWriter(fs))
                {
                    // Writes the raw bytes without a length prefix; with null contents the call
                    // throws after the file has already been created empty.
                    br.Write(contents);
                }
            }
        }

        private static bool IsDirectoryValid(DirectoryInfo targetDirectory)
        {
            return !targetDirectory.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        private static bool IsFileValid(FileInfo targetFile)
        {
            return !targetFile.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }
    }
}
