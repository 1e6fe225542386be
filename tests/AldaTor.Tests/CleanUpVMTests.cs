/*
 * Calls two private CleanUpVM methods through reflection on an instance whose constructor never
 * ran. Each test gets its own temp folder with a GUID in its name, deleted recursively in Dispose.
 * The first test builds a Default/Cache tree with files dated two years back or one day ahead. The
 * second cancels with nothing running, then runs DefragDrives, and checks that _cancelFlag ends up
 * false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using AldaTor.ViewModel;
using Xunit;

namespace AldaTor.Tests
{
    // The clean and cancel rules behind the licence check, on a view model made without its constructor (which needs WPF).
    public class CleanUpVMTests : IDisposable
    {
        /// <summary>
        /// GetUninitializedObject leaves every field at its default (null, false, 0).
        /// </summary>
        private readonly CleanUpVM _viewModel = (CleanUpVM)FormatterServices.GetUninitializedObject(typeof(CleanUpVM));
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CleanTest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this._folder))
            {
                Directory.Delete(this._folder, true);
            }
        }

        private object Invoke(string method, params object[] args)
        {
            // Finds only non-public instance methods; a wrong name makes GetMethod return null,
            // and exceptions thrown inside the method arrive wrapped in TargetInvocationException.
            return typeof(CleanUpVM).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this._viewModel, args);
        }

        private string WriteFile(string relativePath, DateTime lastWrite)
        {
            string path = Path.Combine(this._folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            // Set after writing, because writing the file updates its last-write time.
            File.SetLastWriteTime(path, lastWrite);
            return path;
        }

        [Fact]
        public void BrowserCleanDeletesOnlyOldFilesInCacheFolders()
        {
            string oldCache = this.WriteFile(Path.Combine("Default", "Cache", "data_1"), DateTime.Now.AddYears(-2));
            string newCache = this.WriteFile(Path.Combine("Default", "Cache", "data_2"), DateTime.Now.AddDays(1));
            string bookmarks = this.WriteFile(Path.Combine("Default", "Bookmarks"), DateTime.Now.AddYears(-2));

            this.Invoke("ClearDirectory", this._folder, true);

            Assert.False(File.Exists(oldCache));
            Assert.True(File.Exists(newCache));
            Assert.True(File.Exists(bookmarks));
        }

        [Fact]
        public void CancelWithNoDefragRunningDoesNotStopTheNextDefrag()
        {
            // Passing a bare null to the params array would pass a null array; wrapping it passes
            // one null argument.
            this.Invoke("CancelOperation", new object[] { null });

            this.Invoke("DefragDrives", "-a");

            Assert.False((bool)typeof(CleanUpVM).GetField("_cancelFlag", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this._viewModel));
        }
    }
}
