/*
 * Runs the settings store against the test assembly's own user store, with a fresh GUID-named
 * folder for each test. WriteSettings writes raw XML directly, so reads are checked against files
 * the class did not produce. Dispose removes the file before the folder, then disposes the store.
 * The tests cover an absent file, reading root attributes, overwriting one attribute while keeping
 * the others, and creating a missing file with its folder.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Xunit;

namespace AldaTor.Tests
{
    // The licence store's rules, on the test assembly's own isolated store, in a folder removed after each test.
    public class IsolatedStorageTests : IDisposable
    {
        private readonly IsolatedStorageFile _storeFile = IsolatedStorageFile.GetUserStoreForAssembly();
        private readonly string _folder = "LicenceTest" + Guid.NewGuid().ToString("N");
        private readonly AldaTor.ApplicationClass.IsolatedStorage _store;

        public IsolatedStorageTests()
        {
            this._store = new AldaTor.ApplicationClass.IsolatedStorage(this._storeFile);
        }

        public void Dispose()
        {
            // IsolatedStorageFile.DeleteDirectory fails on a non-empty directory, so the file must
            // go first.
            if (this._storeFile.FileExists(Path.Combine(this._folder, "Settings.xml")))
            {
                this._storeFile.DeleteFile(Path.Combine(this._folder, "Settings.xml"));
            }
            if (this._storeFile.DirectoryExists(this._folder))
            {
                this._storeFile.DeleteDirectory(this._folder);
            }
            // Each test instance opens its own store handle, so it is released here.
            this._storeFile.Dispose();
        }

        private void WriteSettings(string xml)
        {
            // Creating a directory that already exists does not fail.
            this._storeFile.CreateDirectory(this._folder);
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Path.Combine(this._folder, "Settings.xml"), FileMode.Create, this._storeFile))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(xml);
            }
        }

        [Fact]
        public void AbsentFileIsNotFoundAndReadsNull()
        {
            // The folder is never created here, so both the existence check and the read see no
            // file, and the read returns null without opening anything.
            Assert.False(this._store.CheckXMLExists(this._folder, "Settings.xml"));
            Assert.Null(this._store.ReadAttributeXML(this._folder, "Settings.xml", "Status"));
        }

        [Fact]
        public void ReadsTheRootAttributesOfAWrittenFile()
        {
            this.WriteSettings("<Settings Status=\"0\" Key=\"ABC-123\" />");

            Assert.True(this._store.CheckXMLExists(this._folder, "Settings.xml"));
            Assert.Equal("0", this._store.ReadAttributeXML(this._folder, "Settings.xml", "Status"));
            Assert.Equal("ABC-123", this._store.ReadAttributeXML(this._folder, "Settings.xml", "Key"));
            // A missing attribute on an existing file also reads as null, the same result as a
            // missing file.
            Assert.Null(this._store.ReadAttributeXML(this._folder, "Settings.xml", "User"));
        }

        [Fact]
        public void WritingAnAttributeKeepsTheOthers()
        {
            this.WriteSettings("<Settings Status=\"0\" Key=\"ABC-123\" />");

            // Only Key changes; Status stays "0" because the whole loaded document is written
            // back.
            this._store.WriteAttributeXML(this._folder, "Settings.xml", "Key", "XYZ-789");

            Assert.Equal("0", this._store.ReadAttributeXML(this._folder, "Settings.xml", "Status"));
            Assert.Equal("XYZ-789", this._store.ReadAttributeXML(this._folder, "Settings.xml", "Key"));
        }

        [Fact]
        public void WritingCreatesAMissingFile()
        {
            // Neither the folder nor the file exists yet, so this call creates both, with a
            // Settings root.
            this._store.WriteAttributeXML(this._folder, "Settings.xml", "Key", "ABC-123");

            Assert.True(this._store.CheckXMLExists(this._folder, "Settings.xml"));
            Assert.Equal("ABC-123", this._store.ReadAttributeXML(this._folder, "Settings.xml", "Key"));
            // Only Key was set on the new file, so Status is absent.
            Assert.Null(this._store.ReadAttributeXML(this._folder, "Settings.xml", "Status"));
        }
    }
}
