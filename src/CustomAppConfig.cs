using System;
using System.Collections;
using System.Xml;

namespace MigrationToolkit
{
    /// <summary>
    /// Configuration of one project, read from its web.config.
    /// </summary>
    public class CustomAppConfig
    {
        #region "Variables"

        private CustomAppSettingsReader mAppSettings = null;
        private Hashtable mConnectionStrings = new Hashtable();
        private CustomConfigReader mConfiguration = null;

        #endregion


        #region "Properties"

        /// <summary>
        /// The appSettings section (key => value).
        /// </summary>
        public CustomAppSettingsReader AppSettings
        {
            get
            {
                return mAppSettings;
            }
        }


        /// <summary>
        /// The connectionStrings section (name => connection string).
        /// </summary>
        public IDictionary ConnectionStrings
        {
            get
            {
                return mConnectionStrings;
            }
        }


        /// <summary>
        /// Custom configuration, the &lt;key id="..." value="..."/&gt; entries of the file.
        /// </summary>
        public CustomConfigReader Configuration
        {
            get
            {
                return mConfiguration;
            }
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// Constructor. Loads the configuration, throws when the file cannot be read.
        /// </summary>
        /// <param name="path">Project folder, or the full path of its web.config</param>
        public CustomAppConfig(string path)
        {
            // A folder means its web.config
            if (!path.ToLower().EndsWith(".config"))
            {
                path = path.TrimEnd('\\') + "\\web.config";
            }

            mAppSettings = new CustomAppSettingsReader(path);
            mConfiguration = new CustomConfigReader(path);

            // Connection strings
            XmlDocument xmlDoc = new XmlDocument();
            XmlTextReader reader = new XmlTextReader(path);
            reader.XmlResolver = null;
            xmlDoc.Load(reader);
            reader.Close();

            foreach (XmlNode n in xmlDoc.SelectNodes("/configuration/connectionStrings/add"))
            {
                mConnectionStrings[n.Attributes["name"].Value] = n.Attributes["connectionString"].Value;
            }
        }


        /// <summary>
        /// Returns the custom configuration value of the given key (null if not present).
        /// </summary>
        /// <param name="key">Key id</param>
        public string GetConfiguration(string key)
        {
            return (string)mConfiguration[key];
        }

        #endregion
    }
}
