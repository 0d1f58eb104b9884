// Stand-in for the settings keys of the CMS 3.0 API (CMS.SettingsProvider.SettingsKeyProvider):
// rows of CMS_SettingsKey, global (SiteID NULL) or of a site; "<site>.<key>" names a site key.
using System;

using CMS.GlobalHelper;

namespace CMS.SettingsProvider
{
    public static class SettingsKeyProvider
    {
        /// <summary>Sets the value of "&lt;key&gt;" (global) or "&lt;site&gt;.&lt;key&gt;" (of the site).</summary>
        public static void SetValue(string keyName, object value)
        {
            string key;
            object siteId = GetSiteId(keyName, out key);
            string stringValue = ValidationHelper.GetString(value, null);
            string where = "KeyName = @p0 COLLATE NOCASE AND SiteID IS @p1";
            if (DataHelper.DataSourceIsEmpty(InfoStore.Select("CMS_SettingsKey", where, null, key, siteId)))
            {
                InfoStore.Execute("INSERT INTO CMS_SettingsKey (KeyName, KeyValue, SiteID) VALUES (@p0, @p2, @p1)", key, siteId, stringValue);
            }
            else
            {
                InfoStore.Execute("UPDATE CMS_SettingsKey SET KeyValue = @p2 WHERE " + where, key, siteId, stringValue);
            }
        }


        /// <summary>Returns the value of the key; a site key without a value gives the global value.</summary>
        public static string GetStringValue(string keyName)
        {
            string key;
            object siteId = GetSiteId(keyName, out key);
            object value = InfoStore.Connection.ExecuteScalar("SELECT KeyValue FROM CMS_SettingsKey WHERE KeyName = @p0 COLLATE NOCASE AND KeyValue IS NOT NULL AND (SiteID IS @p1 OR SiteID IS NULL) ORDER BY SiteID IS NULL",
                InfoStore.Params(new object[] { key, siteId }));
            return ValidationHelper.GetString(value, "");
        }


        /// <summary>Splits "&lt;site&gt;.&lt;key&gt;"; returns the site's ID (null for a global key).</summary>
        private static object GetSiteId(string keyName, out string key)
        {
            int dot = keyName.LastIndexOf('.');
            key = keyName.Substring(dot + 1);
            if (dot < 0)
            {
                return null;
            }
            string siteName = keyName.Substring(0, dot);
            object siteId = InfoStore.Connection.ExecuteScalar("SELECT SiteID FROM CMS_Site WHERE SiteName = @p0 COLLATE NOCASE", InfoStore.Params(new object[] { siteName }));
            if (siteId == null)
            {
                throw new Exception("[SettingsKeyProvider]: Site '" + siteName + "' not found.");
            }
            return siteId;
        }
    }
}
