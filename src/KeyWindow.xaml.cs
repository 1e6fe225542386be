/*
 * Takes a product key, checks it with LicenseServer.Activate, and on success records Status "1"
 * and the key in Settings.xml at the root of the per-user, per-assembly isolated store, then
 * closes. An empty key or a refused key leaves the settings untouched and the window open. Any
 * exception from activation or storage is shown in a message box.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

namespace AldaTor {

    /// <summary>
    /// KeyWindow
    /// </summary>
    public partial class KeyWindow : System.Windows.Window {

        /// <summary>
        /// KeyWindow
        /// </summary>
        public KeyWindow() {
            this.InitializeComponent();
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimming makes a key of only spaces count as empty.
                string key = this.txtKey.Text.Trim();
                if (key == String.Empty)
                {
                    MessageBox.Show("Please enter your product key.", "Product Key", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (LicenseServer.Activate(key))
                {
                    IsolatedStorageFile isolatedStoreFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                    AldaTor.ApplicationClass.IsolatedStorage store = new AldaTor.ApplicationClass.IsolatedStorage(isolatedStoreFile);
                    // Each call reloads and rewrites Settings.xml, so the second call keeps the
                    // Status written by the first.
                    store.WriteAttributeXML("", "Settings.xml", "Status", "1");
                    store.WriteAttributeXML("", "Settings.xml", "Key", key);
                    this.Close();
                }
                else
                {
                    MessageBox.Show("The product key was not accepted.", "Product Key", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
