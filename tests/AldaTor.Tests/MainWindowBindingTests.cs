/*
 * Walks up from the test output directory to find src/MainWindow.xaml and extracts the first word
 * of each Binding path. It checks that every such word is a public property of CleanUpVM and that
 * every ICommand-typed property appears in some binding.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using AldaTor.ViewModel;
using Xunit;

namespace AldaTor.Tests
{
    // Holds the {Binding} paths of src/MainWindow.xaml against CleanUpVM's public properties.
    public class MainWindowBindingTests
    {
        [Fact]
        public void EveryBindingNamesAPropertyAndEveryCommandIsBound()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // If no ancestor holds the file, GetDirectoryName eventually returns null and
            // Path.Combine throws, failing the test.
            while (!File.Exists(Path.Combine(folder, "src", "MainWindow.xaml")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            string xaml = File.ReadAllText(Path.Combine(folder, "src", "MainWindow.xaml"));
            // For "{Binding Path=Name, Mode=OneWay}" this captures "Name"; for "A.B" only "A"; a
            // bare "{Binding}" is not matched.
            string[] paths = Regex.Matches(xaml, @"\{Binding\s+(?:Path=)?(\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            string[] properties = typeof(CleanUpVM).GetProperties().Select(p => p.Name).ToArray();
            // Only properties declared exactly as ICommand count; a property typed as RelayCommand
            // would be missed.
            string[] commands = typeof(CleanUpVM).GetProperties().Where(p => p.PropertyType == typeof(ICommand)).Select(p => p.Name).ToArray();

            // Without this, an empty command list would let the last check pass vacuously.
            Assert.NotEmpty(commands);
            Assert.All(paths, path => Assert.Contains(path, properties));
            Assert.All(commands, command => Assert.Contains(command, paths));
        }
    }
}
