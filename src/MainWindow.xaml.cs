using System;
using System.Windows;

namespace AldaTor {
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow() {
            this.InitializeComponent();
            this.DataContext = new AldaTor.ViewModel.CleanUpVM();
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //no matter what happens we have to check that we are not running a scan/clean, the user could intentionally or accidentlay close the form
            try
            {
                // Matches any running process named defrag, whether or not this application
                // started it. The name is given without the .exe extension.
                if (System.Diagnostics.Process.GetProcessesByName("defrag").Length > 0)
                {
                    e.Cancel = true; //stop the form from closing
                    System.Windows.MessageBox.Show("The application cannot be stopped because a scan or clean operation is currenty running.  You must cancel or allow the operation to complete before the application can close.", "Clean/Scan Operation In Progress", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // If the check throws before e.Cancel is set, the window still closes. The inner
                // catch keeps a logging failure from escaping the Closing handler.
                try
                {
                    //write an error log
                    string path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\AldaTor\Logs";
                    //create the directory if it doesn't exist
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    //create the log
                    string logFile = path + @"\Log_" + DateTime.Now.ToString("MM dd yyyy hh mm") + @".txt";
                    using (var fileStream = new System.IO.FileStream(logFile, System.IO.FileMode.Append))
                    using (var fileWriter = new System.IO.StreamWriter(fileStream))
                    {
                        fileWriter.Write(ex.Message);
                        fileWriter.Close();
                    }
                }
                catch { }
            }
        }
    }
}
