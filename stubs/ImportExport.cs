// Stand-in for the CMS.ImportExport namespace of the CMS 3.0 API: the import of a site from a
// site template. A template here is a folder holding one XML file per document type
// (<class name, displayname, tablename, coupled> with its <form> definition inside), named
// "<class name>.xml"; see stubs/target/CMSSiteUtils/Templates/BlankSiteASPX.
using System;
using System.IO;
using System.Xml;

using CMS.DataEngine;
using CMS.SettingsProvider;
using CMS.SiteProvider;
using CMS.TreeEngine;

namespace CMS.ImportExport
{
    /// <summary>Which document types the import brings.</summary>
    public enum ImportObjectTypeEnum
    {
        /// <summary>The types named by SelectedDocumentTypes.</summary>
        SomeDocuments
    }


    public class SiteImportSettings
    {
        public string NewSiteName { get; set; }
        public string NewSiteDisplayName { get; set; }
        public string NewSiteDomain { get; set; }

        /// <summary>Folder of the site template.</summary>
        public string SourceFilePath { get; set; }

        /// <summary>Folder of the target web application.</summary>
        public string WebsitePath { get; set; }

        /// <summary>Existing objects of the same names are overwritten.</summary>
        public bool OverwriteAll { get; set; }

        // The template holds no newsletters, e-commerce data, stylesheets nor documents other
        // than the root; these switches have nothing to import from it.
        public bool ImportNewsletters { get; set; }
        public bool ImportEcommerce { get; set; }
        public bool ImportCssStylesheets { get; set; }
        public bool ImportDocuments { get; set; }

        public ImportObjectTypeEnum ImportDocumentTypes { get; set; }
        public string[] SelectedDocumentTypes { get; set; }
    }


    public static class ImportProvider
    {
        public delegate void OnProgressLogEventHandler(string message);

        /// <summary>Progress messages of the import.</summary>
        public static event OnProgressLogEventHandler OnProgressLog;


        private static void Log(string message)
        {
            OnProgressLogEventHandler handler = OnProgressLog;
            if (handler != null)
            {
                handler(message);
            }
        }


        /// <summary>
        /// Makes (or, with OverwriteAll, updates) the site, adds the selected document types of the
        /// template that the target lacks and binds them to the site, and gives the site its root
        /// document (cms.root at "/") where it has none.
        /// </summary>
        public static void ImportSite(SiteImportSettings settings)
        {
            Log("Importing site '" + settings.NewSiteName + "' from template '" + settings.SourceFilePath + "'.");

            SiteInfo site = SiteInfoProvider.GetSiteInfo(settings.NewSiteName);
            if ((site != null) && !settings.OverwriteAll)
            {
                throw new Exception("[ImportProvider.ImportSite]: Site '" + settings.NewSiteName + "' already exists.");
            }
            if (site == null)
            {
                site = new SiteInfo();
                site.SiteName = settings.NewSiteName;
                site.SetValue("SiteStatus", "STOPPED");
            }
            site.SetValue("SiteDisplayName", settings.NewSiteDisplayName);
            site.SetValue("SiteDomainName", settings.NewSiteDomain);
            SiteInfoProvider.SetSiteInfo(site);
            Log("Site '" + site.SiteName + "' saved.");

            foreach (string className in settings.SelectedDocumentTypes ?? new string[0])
            {
                DataClassInfo dci = DataClassInfoProvider.GetDataClass(className);
                if (dci == null)
                {
                    string file = settings.SourceFilePath + "\\" + className.ToLowerInvariant() + ".xml";
                    if (!File.Exists(file))
                    {
                        throw new Exception("[ImportProvider.ImportSite]: Document type '" + className + "' is not in the template (" + file + ").");
                    }
                    XmlDocument xml = new XmlDocument();
                    xml.Load(file);
                    XmlElement root = xml.DocumentElement;
                    XmlNode form = root.SelectSingleNode("form");

                    dci = new DataClassInfo();
                    dci.ClassName = root.GetAttribute("name");
                    dci.ClassDisplayName = root.GetAttribute("displayname");
                    dci.ClassTableName = root.GetAttribute("tablename");
                    dci.ClassIsCoupledClass = (root.GetAttribute("coupled") == "true");
                    dci.ClassIsDocumentType = true;
                    dci.ClassFormDefinition = (form != null) ? form.OuterXml : "";
                    DataClassInfoProvider.SetDataClass(dci);
                    if (dci.ClassIsCoupledClass && !TableManager.TableExists(dci.ClassTableName))
                    {
                        TableManager.CreateTableBySchema(dci.ClassTableName, dci.ClassFormDefinition);
                    }
                    Log("Document type '" + dci.ClassName + "' imported.");
                }
                DataClassInfoProvider.AddClassToSite(dci.ClassID, site.SiteID);
            }

            TreeProvider tree = new TreeProvider();
            if (tree.SelectSingleNode(site.SiteName, "/", "##ALL##", false, null, false) == null)
            {
                TreeNode root = new TreeNode("cms.root", tree);
                root.SetValue("NodeAliasPath", "/");
                root.SetValue("NodeAlias", "");
                root.SetValue("NodeName", "");
                root.SetValue("NodeLevel", 0);
                root.SetValue("DocumentName", "");
                root.SetValue("DocumentCulture", GetDefaultCulture(site.SiteName));
                root.InsertNode(site.SiteID);
                Log("Root document created.");
            }
            Log("Site '" + site.SiteName + "' imported.");
        }


        /// <summary>The default culture of the site (its setting, else the global one).</summary>
        private static string GetDefaultCulture(string siteName)
        {
            string culture = SettingsKeyProvider.GetStringValue(siteName + ".CMSDefaultCultureCode");
            if (string.IsNullOrEmpty(culture))
            {
                throw new Exception("[ImportProvider.ImportSite]: The target has no default culture (setting CMSDefaultCultureCode).");
            }
            return culture;
        }


        /// <summary>The template is read in place, the import makes no temporary files: nothing to delete.</summary>
        public static void DeleteTemporaryFiles(SiteImportSettings settings, bool onlyFolderStructure)
        {
        }
    }
}
