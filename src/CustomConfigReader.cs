/*
 * Reads an XML file of key elements into an in-memory string map and exposes it through the
 * non-generic IDictionary interface. The file-path constructor and the ConfigFile setter both lead
 * to LoadConfig, which builds the map in one pass and stores it in configDictionary only after the
 * whole file is read. The indexer returns null while nothing is loaded, but the collection and
 * dictionary members forward straight to configDictionary and so need a loaded file first. Changes
 * made through Add, Remove or Clear stay in memory and are not written back to the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

namespace MigrationToolkit
{
    /// <summary>
    /// Simple configuration reader for custom config files.
    /// </summary>
    public class CustomConfigReader : IDictionary
    {
        #region "Member variables"

        /// <summary>
        /// Holds a Dictionary&lt;string, string&gt; once a file loads; it is null after the
        /// parameterless constructor, or after a load that threw.
        /// </summary>
        private IDictionary configDictionary;

        private string mConfigFile;

        #endregion


        #region "Constructor"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configFile">Filename</param>
        public CustomConfigReader(string configFile)
        {
            this.mConfigFile = configFile;
            // Any parse error or bad key element throws out of the constructor, so no partly
            // loaded reader is returned.
            LoadConfig();
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomConfigReader()
        {
        }

        #endregion


        #region "Config loading"
        
        /// <summary>
        /// Load simple key configuration file.
        /// </summary>
        private void LoadConfig()
        {
            // Loading happens only while no dictionary exists. Assigning ConfigFile clears it, so
            // the new file's keys replace the old ones.
            if (configDictionary == null)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();

                // Open the XmlTextReader without resolving external resources and load the document
                XmlDocument xmlDoc = new XmlDocument();
                XmlTextReader reader = new XmlTextReader(mConfigFile);
                // With XmlResolver set to null, references to external DTDs or entities in the
                // file are not fetched.
                reader.XmlResolver = null;
                try
                {
                    xmlDoc.Load(reader);
                }
                finally
                {
                    // Closing in finally releases the file even when Load throws; the exception
                    // still propagates and configDictionary stays null.
                    reader.Close();
                }

                // GetElementsByTagName searches the whole document, so key elements are collected
                // at any depth, in document order.
                XmlNodeList nodes = xmlDoc.GetElementsByTagName("key");
                foreach (XmlNode n in nodes)
                {
                    if (n.LocalName == "key")
                    {
                        // A key element without an id or value attribute makes Attributes[...]
                        // return null, and reading Value then throws NullReferenceException.
                        string id = n.Attributes["id"].Value;
                        string value = n.Attributes["value"].Value;

                        // Dictionary.Add throws ArgumentException on a repeated id, so the first
                        // duplicate aborts the whole load; e.g. two key elements with id "A" leave
                        // no map at all.
                        dic.Add(id, value);
                    }
                }
            
                configDictionary = dic;
            }
        }

        #endregion


        #region "Custom methods"

        /// <summary>
        /// File name.
        /// </summary>
        public string ConfigFile
        {
            get
            {
                return this.mConfigFile;
            }
            set
            {
                this.mConfigFile = value;
                // If the new file fails to load, configDictionary is left null: the old keys are
                // gone while ConfigFile already reports the new name.
                this.configDictionary = null;
                this.LoadConfig();
            }
        }

        #endregion


        #region "IDictionary Members"

        public virtual object this[object key]
        {
            get
            {
                string result = null;
                // The null guard makes lookups on an unloaded reader return null instead of
                // throwing; a key that is absent also yields null from the underlying dictionary.
                if (this.configDictionary != null)
                {
                    result = this.configDictionary[key] as string;
                }
                return result;
            }
            set
            {

            }
        }

        #endregion
        
        #region "ICollection Members"

        /// <summary>
        /// Unlike the indexer, this member and those below dereference configDictionary directly
        /// and throw NullReferenceException until a file has loaded.
        /// </summary>
        public void CopyTo(Array array, int arrayIndex)
        {
            this.configDictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get 
            { 
                return this.configDictionary.Count; 
            }
        }

        public bool IsSynchronized
        {
            get 
            { 
                return this.configDictionary.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get 
            {
                return this.configDictionary.SyncRoot;
            }
        }
    
        #endregion

        #region "IEnumerable Members"

        public virtual System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return null;
        }
        #endregion

        #region IDictionary Members
        /// <summary>
        /// The map is a Dictionary&lt;string, string&gt;, so adding a non-string key or value
        /// throws ArgumentException, as does adding a key that already exists.
        /// </summary>
        public void Add(object key, object value)
        {
            this.configDictionary.Add(key, value);
        }

        public void Clear()
        {
            this.configDictionary.Clear();
        }

        public bool Contains(object key)
        {
            return this.configDictionary.Contains(key);
        }

        public bool IsFixedSize
        {
            get
            {
                return this.configDictionary.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.configDictionary.IsReadOnly;
            }
        }

        public System.Collections.ICollection Keys
        {
            get
            {
                return this.configDictionary.Keys;
            }
        }

        public System.Collections.ICollection Values
        {
            get
            {
                return this.configDictionary.Values;
            }
        }
 
        public void Remove(object key)
        {
            this.configDictionary.Remove(key);
        }
        #endregion
    }
}
