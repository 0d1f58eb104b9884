// Stand-in for the CMS.CMSHelper namespace of the CMS 3.0 API: the context of a request to the
// web site (its current site) and document URLs.
using System;
using System.Configuration;
using System.Web;

using CMS.SettingsProvider;
using CMS.SiteProvider;

namespace CMS.CMSHelper
{
    public static class CMSContext
    {
        /// <summary>
        /// The running site whose domain is the host of the current request, or null. Where no
        /// connection string is set, the CMSConnectionString of the web application's web.config is used.
        /// </summary>
        public static SiteInfo CurrentSite
        {
            get
            {
                if ((HttpContext.Current == null) || (HttpContext.Current.Request.Url == null))
                {
                    return null;
                }
                if (string.IsNullOrEmpty(SqlHelperClass.ConnectionString))
                {
                    ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["CMSConnectionString"];
                    SqlHelperClass.ConnectionString = (cs != null) ? cs.ConnectionString : null;
                }
                return InfoStore.Get<SiteInfo>("SiteDomainName = @p0 COLLATE NOCASE AND SiteStatus = @p1", HttpContext.Current.Request.Url.Host, "RUNNING");
            }
        }


        /// <summary>URL of a document: its URL path where it has one, else "~" + alias path + ".aspx".</summary>
        public static string GetUrl(string aliasPath, string urlPath)
        {
            return string.IsNullOrEmpty(urlPath) ? "~" + aliasPath + ".aspx" : urlPath;
        }
    }
}
