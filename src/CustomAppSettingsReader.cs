/*
 * Reads the appSettings section of an XML configuration file into a dictionary and exposes it
 * through the IDictionary interface. The constructor or the ConfigFile setter loads the file
 * through LoadConfig, and most members then forward to the loaded dictionary. Reads go through the
 * indexer, which returns each value as a string.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Xml;

namespace MigrationToolkit
{
    public class CustomAppSettingsReader : System.Collections.IDictionary
    {
        IDictionary appSettingsDictionary;
        private string mConfigFile;

        /// <summary>
        /// Loads at once, so a bad path or malformed XML raises its exception from the constructor.
        /// </summary>
        public CustomAppSettingsReader(string configFile)
        {
            mConfigFile = configFile;
            this.LoadConfig();
        }

        /// <summary>
        /// Leaves the dictionary null: the indexer returns null, while the forwarding members need
        /// ConfigFile to be set first.
        /// </summary>
        public CustomAppSettingsReader()
        {
        }

        private void LoadConfig()
        {
            // Loading runs only while no dictionary is held, which is why the ConfigFile setter
            // clears it first.
            if (appSettingsDictionary == null)
            {
                XmlDocument myConfigXMLDoc = new XmlDocument();
                XmlTextReader xr = new XmlTextReader(this.mConfigFile);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xr.XmlResolver = null;
                try
                {
                    myConfigXMLDoc.Load(xr);
                }
                finally
                {
                    // Closes the reader even when Load throws, so the file handle is not left
                    // open.
                    xr.Close();
                }

                //Get the app settings
                XmlNodeList myNodeList = myConfigXMLDoc.GetElementsByTagName("appSettings");
                // Each matching element replaces the dictionary, so if two appSettings sections
                // exist the last one in document order wins; with none, the dictionary stays null.
                foreach (XmlNode myXmlNode in myNodeList)
                {
                    if (myXmlNode.LocalName == "appSettings")
                    {
                        DictionarySectionHandler myHandler = new DictionarySectionHandler();
                        // The handler turns the section's add, remove and clear children into
                        // key-value pairs.
                        appSettingsDictionary = (IDictionary)myHandler.Create(null, null, myXmlNode);
                    }
                }
            }
        }

        public string ConfigFile
        {
            get
            {
                return this.mConfigFile;
            }
            set
            {
                this.mConfigFile = value;
                // Without clearing, the guard in LoadConfig would skip the reload and keep the old
                // file's settings.
                this.appSettingsDictionary = null;
                this.LoadConfig();
            }
        }

        public virtual object this[object key]
        {
            get
            {
                string val = null;
                if (appSettingsDictionary != null)
                {
                    // A missing key or a non-string value both give null, so callers cannot tell
                    // them apart.
                    val = appSettingsDictionary[key] as string;
                }
                return val;
            }
            set
            {
            }
        }
        #region IDictionary Members

        public void CopyTo(Array array, int arrayIndex)
        {
            appSettingsDictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return appSettingsDictionary.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return appSettingsDictionary.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return appSettingsDictionary.SyncRoot;
            }
        }

        #endregion

        #region IDictionary Members

        public void Add(object key, object value)
        {
            this.appSettingsDictionary.Add(key, value);
        }

        public void Clear()
        {
            this.appSettingsDictionary.Clear();
        }

        public bool Contains(object key)
        {
            return this.appSettingsDictionary.Contains(key);
        }

        public virtual System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return null;
        }

        public bool IsFixedSize
        {
            get
            {
                return appSettingsDictionary.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return appSettingsDictionary.IsReadOnly;
            }
        }

        public System.Collections.ICollection Keys
        {
            get
            {
                return appSettingsDictionary.Keys;
            }
        }

        public ICollection Values
        {
            get
            {
                return appSettingsDictionary.Values;
            }
        }

        public void Remove(object key)
        {
            this.appSettingsDictionary.Remove(key);
        }

        #endregion
    }
}
