/*
 * Reads metadata files from a directory tree and exposes them as lookup tables that are built on
 * first use. A provider takes a dotted class name, which maps to a subdirectory under the shared
 * static metadata root. Settings, queries, forms, transformations and the schema each load their
 * file or folder on first access and keep the result in their own field for the life of the
 * instance. A missing file or folder yields an empty table or an empty string rather than an
 * error. Two static methods read root-level lists of page templates and user controls and build a
 * new list on every call.
 */
namespace MigrationToolkit
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Web;
    using System.Xml;

    using CMS.PortalEngine;
    using CMS.SettingsProvider;
    using CMS.SiteProvider;

    /// <summary>
    /// Provides access to the CMS1 metadata.
    /// </summary>
    public class CMS1MetadataProvider
    {
        #region "Variables"

        /// <summary>
        /// Shared by every instance. Null means the root is not yet resolved, and the getter fills
        /// it on the first read, so a value must be assigned before that read to take effect.
        /// </summary>
        private static string mMetadataDirectory = null;
        /// <summary>
        /// Set by the constructor. Its dots become path separators in ClassDirectory, and it
        /// prefixes each transformation's full name.
        /// </summary>
        private string mClassName = null;
        /// <summary>
        /// These caches stay null until their property is first read. After that the loaded table,
        /// even an empty one, is kept, so files added later are not seen by this instance.
        /// </summary>
        private Hashtable mSettings = null;
        private Hashtable mQueries = null;
        private Hashtable mForms = null;
        private Hashtable mTransformations = null;
        private string mXmlSchema = null;

        #endregion


        #region "Properties"

        /// <summary>
        /// Gets or sets the metadata root directory.
        /// </summary>
        public static string MetadataDirectory
        {
            // The path is resolved lazily and only once. Inside a web request it maps the
            // application-relative folder to a physical path. Outside one it becomes an empty
            // string, so ClassDirectory then starts with a backslash.
            get
            {
                // When directory not specified try to guess correct one
                if (mMetadataDirectory == null)
                {
                    // Check whether HttpContext is available
                    if ((HttpContext.Current != null) && (HttpContext.Current.Server != null))
                    {
                        mMetadataDirectory = HttpContext.Current.Server.MapPath("~/CMSDesk/Metadata");
                    }
                    else
                    {
                        // If context not available, use empty root
                        mMetadataDirectory = "";
                    }
                }

                return mMetadataDirectory;
            }
            set
            {
                // Trailing backslashes are trimmed because every caller appends its own separator.
                // For example, "C:\\Meta\\" is stored as "C:\\Meta". A null value throws here.
                mMetadataDirectory = value.TrimEnd('\\');
            }
        }


        /// <summary>
        /// The directory that contains metadata for the given class.
        /// </summary>
        public string ClassDirectory
        {
            get
            {
                // For example, root "C:\\Meta" and class "cms.news" give "C:\\Meta\\cms\\news".
                return MetadataDirectory + "\\" + mClassName.Replace(".", "\\");
            }
        }

        /// <summary>
        /// General settings.
        /// </summary>
        public Hashtable Settings
        {
            get
            {
                if (mSettings == null)
                {
                    // Create settings hashtable
                    Hashtable settings = new Hashtable();

                    // Check for the class specific settings
                    string file = ClassDirectory + "\\settings.config";
                    if (File.Exists(file))
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading does not fetch external DTDs or entities
                        // referenced by the file.
                        doc.XmlResolver = null;
                        doc.Load(file);

                        // Read settings data
                        XmlNodeList nodes = doc.GetElementsByTagName("add");
                        foreach (XmlNode node in nodes)
                        {
                            // Keys are lowercased, so callers must look them up in lowercase. A
                            // repeated key keeps the value of its last element. An add element
                            // without a key or value attribute throws here.
                            settings[node.Attributes["key"].Value.ToLower()] = node.Attributes["value"].Value;
                        }
                    }
                    mSettings = settings;
                }
                return mSettings;
            }
        }


        /// <summary>
        /// Queries.
        /// </summary>
        public Hashtable Queries
        {
            get
            {
                // Queries are defined per class
                if (mQueries == null)
                {
                    Hashtable queries = new Hashtable();

                    // Check for the class specific queries
                    string file = ClassDirectory + "\\queries.config";
                    if (File.Exists(file))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(file);

                        // Read query data
                        XmlNodeList nodes = doc.GetElementsByTagName("query");

                        // Take every query
                        Query q;
                        foreach (XmlNode node in nodes)
                        {
                            q = new Query();
                            q.QueryName = node.Attributes["id"].Value;
                            // Only a type attribute equal to "sp", in any case, selects a stored
                            // procedure. A missing or different type means a plain SQL query.
                            if (((node.Attributes["type"] != null) && (node.Attributes["type"].Value.ToLower() == "sp")))
                            {
                                q.QueryType = CMS.IDataConnectionLibrary.QueryTypeEnum.StoredProcedure;
                            }
                            else
                            {
                                q.QueryType = CMS.IDataConnectionLibrary.QueryTypeEnum.SQLQuery;
                            }
                            // InnerText joins all text inside the query element, including text in
                            // any child elements.
                            q.QueryText = node.InnerText;
                            // Only "true", in any case, marks the query as needing a transaction.
                            // Otherwise the value is left as the Query constructor set it.
                            if ((node.Attributes["transaction"] != null) && (node.Attributes["transaction"].Value.ToLower() == "true"))
                            {
                                q.RequiresTransaction = true;
                            }
                            // The id is stored lowercased. A later query with the same id, in any
                            // case, replaces the earlier one. A query without an id attribute
                            // throws at the QueryName assignment above.
                            queries[q.QueryName.ToLower()] = q;
                        }
                    }
                    mQueries = queries;
                }
                return mQueries;
            }
        }


        /// <summary>
        /// Forms.
        /// </summary>
        public Hashtable Forms
        {
            get
            {
                if (mForms == null)
                {
                    // Create forms settings hashtable
                    Hashtable forms = new Hashtable();

                    // Check for the class specific forms
                    string formsDir = ClassDirectory + "\\forms";
                    if (Directory.Exists(formsDir))
                    {
                        DirectoryInfo di = new DirectoryInfo(formsDir);
                        // Only the top level of the forms folder is searched. Subfolders are
                        // ignored.
                        FileInfo[] fi = di.GetFiles("*.config");

                        // Read every file
                        foreach (FileInfo info in fi)
                        {
                            // Each form is keyed by its lowercased file name without extension,
                            // for example "Edit.config" becomes "edit". The value is the file's
                            // raw text.
                            forms[Path.GetFileNameWithoutExtension(info.Name).ToLower()] = ReadTextFile(info.FullName);
                        }
                    }
                    mForms = forms;
                }
                return mForms;
            }
        }


        /// <summary>
        /// Transformations.
        /// </summary>
        public Hashtable Transformations
        {
            get
            {
                if (mTransformations == null)
                {
                    // Create transformations hashtable
                    Hashtable trs = new Hashtable();

                    // Check for the class specific transformations
                    string trDir = ClassDirectory + "\\transformations";
                    if (Directory.Exists(trDir))
                    {
                        DirectoryInfo di = new DirectoryInfo(trDir);
                        
                        // Get .ascx files (general transformations)
                        FileInfo[] fi = di.GetFiles("*.ascx");

                        // Create general transformations
                        TransformationInfo ti;
                        // ASCX files are read before XSLT files. Both use the lowercased base name
                        // as the key, so a .config file with the same base name as an .ascx file
                        // replaces the ASCX entry.
                        foreach (FileInfo info in fi)
                        {
                            ti = new TransformationInfo();
                            ti.TransformationName = Path.GetFileNameWithoutExtension(info.Name);
                            ti.TransformationCode = ReadTextFile(info.FullName);
                            ti.TransformationType = TransformationTypeEnum.ASCX;
                            // For example, class "cms.news" and file "Default.ascx" give
                            // "cms.news.Default". The name keeps its original case even though the
                            // key is lowercased.
                            ti.TransformationFullName = mClassName + "." + ti.TransformationName;
                            trs[Path.GetFileNameWithoutExtension(info.Name).ToLower()] = ti;
                        }

                        // Get .config files (xslt transformations)
                        fi = di.GetFiles("*.config");

                        // Create xslt transformations
                        foreach (FileInfo info in fi)
                        {
                            ti = new TransformationInfo();
                            ti.TransformationName = Path.GetFileNameWithoutExtension(info.Name);
                            ti.TransformationCode = ReadTextFile(info.FullName);
                            ti.TransformationType = TransformationTypeEnum.Xslt;
                            ti.TransformationFullName = mClassName + "." + ti.TransformationName;
                            trs[Path.GetFileNameWithoutExtension(info.Name).ToLower()] = ti;
                        }
                    }
                    
                    mTransformations = trs;
                }
                return mTransformations;
            }
        }


        /// <summary>
        /// Xml schema.
        /// </summary>
        public string XmlSchema
        {
            get
            {
                if (mXmlSchema == null)
                {
                    // Check for the xml schema
                    string file = ClassDirectory + "\\schema.config";
                    if (File.Exists(file))
                    {
                        mXmlSchema = ReadTextFile(file);
                    }
                    else
                    {
                        // An empty string means there is no schema. It is also cached, so the file
                        // is not checked for again.
                        mXmlSchema = "";
                    }
                }
                return mXmlSchema;
            }
        }

        #endregion


        #region "Constructors"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="className">Name of the class</param>
        public CMS1MetadataProvider(string className)
        {
            mClassName = className;
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// Reads the text file content.
        /// </summary>
        /// <param name="fileName">Text file</param>
        public static string ReadTextFile(string fileName)
        {
            // The whole file is read into memory. StreamReader detects the encoding from a byte
            // order mark and otherwise uses UTF-8.
            TextReader tr = new StreamReader(fileName);
            string result = tr.ReadToEnd();

            tr.Close();
            tr.Dispose();

            return result;
        }


        /// <summary>
        /// Gets the globaly exported page templates.
        /// </summary>
        public static ArrayList GetPageTemplates()
        {
            ArrayList pageTemplates = new ArrayList();
            // This path is built from the root alone and not from the class directory, so every
            // instance sees the same template list.
            string file = MetadataDirectory + "\\_PageTemplates\\pagetemplates.config";

            // Check for the page templates file
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);

                // Read templates data
                XmlNodeList nodes = doc.GetElementsByTagName("template");
                // Each template element must have a filename attribute, or the next assignment
                // throws. The name and description child elements are optional.
                foreach (XmlNode node in nodes)
                {
                    PageTemplateInfo template = new PageTemplateInfo();

                    // General info
                    template.FileName = node.Attributes["filename"].Value;
                    // For example, the file name "Home.aspx" gives the code name "Home".
                    template.CodeName = Path.GetFileNameWithoutExtension(template.FileName);

                    // Get name
                    XmlNode childNode = node.SelectSingleNode("name");
                    if (childNode != null)
                    {
                        template.DisplayName = childNode.InnerText;
                    }

                    // Get description
                    childNode = node.SelectSingleNode("description");
                    if (childNode != null)
                    {
                        template.Description = childNode.InnerText;
                    }

                    // Set template properties
                    template.IsPortal = false;
                    // Every imported template gets the same fixed values: reusable, not a portal
                    // template, no layout, no inherited levels and not shown as a master.
                    template.IsReusable = true;
                    template.LayoutID = 0;
                    template.InheritPageLevels = "";
                    template.ShowAsMasterTemplate = false;
                    pageTemplates.Add(template);
                }
            }

            return pageTemplates;
        }


        /// <summary>
        /// Gets the globaly exported user controls.
        /// </summary>
        public static ArrayList GetUserControls()
        {
            ArrayList userControls = new ArrayList();
            // The controls list is also read from the root, like the page templates.
            string file = MetadataDirectory + "\\_UserControls\\usercontrols.config";

            // Check for the user controls file
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);

                // Read controls data
                XmlNodeList nodes = doc.GetElementsByTagName("control");
                foreach (XmlNode node in nodes)
                {
                    InlineControlInfo uc = new InlineControlInfo();

                    // General info
                    uc.ControlFileName = node.Attributes["filename"].Value;
                    // The control name is the file name without extension, for example "Menu.ascx"
                    // becomes "Menu". A missing filename attribute throws on the line above.
                    uc.ControlName = Path.GetFileNameWithoutExtension(uc.ControlFileName);

                    // Get name
                    XmlNode childNode = node.SelectSingleNode("name");
                    if (childNode != null)
                    {
                        uc.ControlDisplayName = childNode.InnerText;
                    }

                    // Get description
                    childNode = node.SelectSingleNode("description");
                    if (childNode != null)
                    {
                        uc.ControlDescription = childNode.InnerText;
                    }

                    // Get the parameter name
                    childNode = node.SelectSingleNode("parametername");
                    if (childNode != null)
                    {
                        uc.ControlParameterName = childNode.InnerText;
                    }

                    // Controls are added in document order, and duplicates are kept because the
                    // list does no key lookup.
                    userControls.Add(uc);
                }
            }

            return userControls;
        }

        #endregion
    }
}
