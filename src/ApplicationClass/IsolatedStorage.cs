/*
 * Stores string values as attributes on the root element of small XML files inside an isolated
 * storage store that the caller supplies and keeps open. Reads go through LoadXML and return null
 * when either the file or the attribute is missing. Writes load the existing document or build a
 * new one with a Settings root, set one attribute, and rewrite the whole file, so the other
 * attributes survive.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;

namespace AldaTor.ApplicationClass
{
    /// <summary>
    /// Keeps XML files in an isolated store; their values are the attributes of the root element.
    /// </summary>
    class IsolatedStorage
    {
        #region Private Variables

        private readonly IsolatedStorageFile _storeFile;

        #endregion

        #region Constructor

        public IsolatedStorage(IsolatedStorageFile storeFile)
        {
            this._storeFile = storeFile;
        }

        #endregion

        #region Public Methods

        public bool CheckXMLExists(string folder, string fileName)
        {
            return this._storeFile.FileExists(Path.Combine(folder, fileName));
        }

        public string ReadAttributeXML(string folder, string fileName, string attribute)
        {
            // LoadXML opens with FileMode.Open, which throws on an absent file, so a missing file
            // is turned into null here.
            if (!this.CheckXMLExists(folder, fileName))
            {
                return null;
            }
            // Looks only at attributes of the root element, never at child elements.
            XmlAttribute xmlAttribute = this.LoadXML(folder, fileName).DocumentElement.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return null;
            }
            return xmlAttribute.Value;
        }

        public void WriteAttributeXML(string folder, string fileName, string attribute, string value)
        {
            XmlDocument xmlDocument;
            if (this.CheckXMLExists(folder, fileName))
            {
                xmlDocument = this.LoadXML(folder, fileName);
            }
            else
            {
                xmlDocument = new XmlDocument();
                xmlDocument.AppendChild(xmlDocument.CreateElement("Settings"));
                // An empty folder means the store root, since Path.Combine("", "Settings.xml")
                // gives "Settings.xml"; the folder is only created for a new file, because an
                // existing file already has its folder.
                if (folder != String.Empty && !this._storeFile.DirectoryExists(folder))
                {
                    this._storeFile.CreateDirectory(folder);
                }
            }
            xmlDocument.DocumentElement.SetAttribute(attribute, value);
            // FileMode.Create truncates, so the file always holds the full updated document, and
            // writing an existing attribute replaces its value.
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Path.Combine(folder, fileName), FileMode.Create, this._storeFile))
            {
                xmlDocument.Save(stream);
            }
        }

        #endregion

        #region Private Methods

        private XmlDocument LoadXML(string folder, string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Path.Combine(folder, fileName), FileMode.Open, this._storeFile))
            {
                xmlDocument.Load(stream);
            }
            return xmlDocument;
        }

        #endregion
    }
}
