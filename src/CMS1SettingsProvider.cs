using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Configuration;

using CMS.GlobalHelper;

namespace MigrationToolkit
{
    /// <summary>
    /// Settings provider for the source website
    /// </summary>
    public class CMS1SettingsProvider
    {
        #region "Variables, properties"

        /// <summary>
        /// Physical path of the rootdirectory
        /// </summary>
        private string mRootDirectory = null;

        /// <summary>
        /// Custom app config
        /// </summary>
        private CustomAppConfig mConfiguration;

        /// <summary>
        /// CMS custom application configuration
        /// </summary>
        public CustomAppConfig Configuration
        {
            get
            {
                if (mConfiguration == null)
                {
                    // web.config is loaded lazily from RootDirectory, so RootDirectory must be set
                    // before the first read. Once loaded it is cached until replaced through the
                    // setter.
                    mConfiguration = new CustomAppConfig(this.RootDirectory + "\\web.config");
                }
                return mConfiguration;
            }
            set
            {
                this.mConfiguration = value;
            }
        }


        /// <summary>
        /// Gets the project root directory path
        /// </summary>
        public string RootDirectory
        {
            get
            {
                if (mRootDirectory == null)
                {
                    if ((HttpContext.Current != null) && (HttpContext.Current.Server != null))
                    {
                        // MapPath("~") returns the physical application root. Without an HTTP
                        // context the value is "", and the config path becomes "\\web.config".
                        mRootDirectory = HttpContext.Current.Server.MapPath("~");
                    }
                    else
                    {
                        // If webroot not found take the application root
                        this.mRootDirectory = "";
                    }
                }
                return mRootDirectory;
            }
            set
            {
                // Trimming the trailing backslash keeps the "\\web.config" append correct, e.g.
                // "C:\\site\\" becomes "C:\\site".
                this.mRootDirectory = value.TrimEnd('\\');
            }
        }


        /// <summary>
        /// Gets the metadata folder (destination system ~ relative path).
        /// </summary>
        public string MetadataFolder
        {
            get
            {
                string folder = (string)this.Configuration.AppSettings["CMSMetadataFolder"];
                string wap = this.WebApplicationVirtualPath;
                // A missing or empty setting falls back to the default app-relative folder.
                if ((folder == null) || (folder == ""))
                {
                    // Ensure app relative path
                    folder = "~/CMSDesk/Metadata";
                }
                else if ((wap != "/") && (folder.ToLower().StartsWith(wap.ToLower())))
                {
                    // Update relative path for virtual directories
                    folder = "~/" + folder.Substring(wap.Length).TrimStart('/');
                }

                return folder;
            }
        }


        /// <summary>
        /// Gets the data files folder (destination system ~ relative path).
        /// </summary>
        public string FilesFolder
        {
            get
            {
                string folder = (string)this.Configuration.AppSettings["CMSFilesFolder"];
                string wap = this.WebApplicationVirtualPath;
                // An empty setting means the application root itself.
                if ((folder == null) || (folder == ""))
                {
                    // Ensure app relative path
                    folder = "~/";
                }
                else if((wap != "/") && (folder.ToLower().StartsWith(wap.ToLower())))
                {
                    // Update relative path for virtual directories
                    folder = "~/" + folder.Substring(wap.Length).TrimStart('/');           
                }

                return folder;
            }
        }


        /// <summary>
        /// Gets the ASCX controls folder path (destination system ~ relative path).
        /// </summary>
        public string ASCXControlsFolder
        {
            get
            {
                string folder = (string)this.Configuration.AppSettings["CMSASCXControlsFolder"];
                string wap = this.WebApplicationVirtualPath;
                if ((folder == null) || (folder == ""))
                {
                    // Ensure app relative path
                    folder = "~/";
                }
                else if ((wap != "/") && (folder.ToLower().StartsWith(wap.ToLower())))
                {
                    // Update relative path for virtual directories
                    folder = "~/" + folder.Substring(wap.Length).TrimStart('/');
                }

                return folder;
            }
        }


        /// <summary>
        /// Gets the Web application virtual path (~/ relative system destination)
        /// </summary>
        public string WebApplicationVirtualPath
        {
            get
            {
                // A missing setting means the site runs at the web root, "/", which also turns off
                // rebasing in the folder properties.
                return ValidationHelper.GetString(this.Configuration.AppSettings["CMSWebApplicationVirtualPath"], "/");
            }
        }

        #endregion
    }
}
