/*
 * Checks that SecureFileHelper creates directories and files as real entries on disk. Existing
 * symbolic links at the target path are replaced without touching what they pointed to, and a
 * parent that is a link or missing is refused. Each test works in its own temporary root.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;
    using System.IO;

    using Xunit;

    public class SecureFileHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh GUID root. Dispose
        /// then deletes that root with all its contents.
        /// </summary>
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(this._root, true);
        }

        [Fact]
        public void WritesBytesInANewDirectory()
        {
            var directory = Path.Combine(this._root, "a", "b");
            var file = Path.Combine(directory, "data.bin");

            // Neither "a" nor "b" exists yet, so directory creation has to make both levels.
            SecureFileHelper.CreateSecureDirectory(directory);
            SecureFileHelper.WriteAllBytesSecure(file, new byte[] { 0, 1, 255 });

            Assert.Equal(new byte[] { 0, 1, 255 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void ReplacesLinksWithRealDirectoriesAndFiles()
        {
            var target = Directory.CreateDirectory(Path.Combine(this._root, "target")).FullName;
            var targetFile = Path.Combine(target, "target.txt");
            File.WriteAllText(targetFile, "kept");
            var directoryLink = Path.Combine(this._root, "directory-link");
            var fileLink = Path.Combine(this._root, "file-link");
            Directory.CreateSymbolicLink(directoryLink, target);
            File.CreateSymbolicLink(fileLink, targetFile);

            // Both paths start as links. Afterwards each must be a real directory or file, while
            // the linked target's text stays "kept".
            SecureFileHelper.CreateSecureDirectory(directoryLink, null);
            using (var stream = SecureFileHelper.CreateSecureFile(fileLink))
            {
                stream.WriteByte(1);
            }

            Assert.Null(new DirectoryInfo(directoryLink).LinkTarget);
            Assert.Null(new FileInfo(fileLink).LinkTarget);
            Assert.Equal("kept", File.ReadAllText(targetFile));
        }

        [Fact]
        public void RefusesALinkedOrMissingParent()
        {
            var link = Path.Combine(this._root, "link");
            Directory.CreateSymbolicLink(link, Directory.CreateDirectory(Path.Combine(this._root, "target")).FullName);

            // A parent that is a symbolic link is refused for files and directories alike, while a
            // missing parent of a file throws DirectoryNotFoundException.
            Assert.Throws<InvalidOperationException>(() => SecureFileHelper.CreateSecureFile(Path.Combine(link, "file")));
            Assert.Throws<InvalidOperationException>(() => SecureFileHelper.CreateSecureDirectory(Path.Combine(link, "directory")));
            Assert.Throws<DirectoryNotFoundException>(() => SecureFileHelper.CreateSecureFile(Path.Combine(this._root, "missing", "file")));
        }
    }
}
