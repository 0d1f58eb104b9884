// Stand-in for the CMS.SiteProvider namespace of the CMS 3.0 API: sites, users, roles, cultures,
// resources, permissions, relationship names and inline controls as rows of the target database,
// their bindings to sites and roles as rows of binding tables, and the ID translation of a run.
using System;
using System.Collections.Generic;
using System.Data;

using CMS.SettingsProvider;

namespace CMS.SiteProvider
{
    public class SiteInfo : AbstractInfo
    {
        public SiteInfo() : base("CMS_Site", "SiteID", "SiteName") { }
        public int SiteID { get { return GetInteger("SiteID"); } set { SetValue("SiteID", value); } }
        public string SiteName { get { return GetString("SiteName"); } set { SetValue("SiteName", value); } }
        public int SiteDefaultStylesheetID { get { return GetInteger("SiteDefaultStylesheetID"); } set { SetValue("SiteDefaultStylesheetID", value); } }
        public string SiteSendOrderNotificationTo { get { return GetString("SiteSendOrderNotificationTo"); } set { SetValue("SiteSendOrderNotificationTo", value); } }
        public string SiteSendStoreEmailsFrom { get { return GetString("SiteSendStoreEmailsFrom"); } set { SetValue("SiteSendStoreEmailsFrom", value); } }
    }


    public static class SiteInfoProvider
    {
        public static SiteInfo GetSiteInfo(string siteName)
        {
            return InfoStore.GetByName<SiteInfo>(siteName);
        }


        public static void SetSiteInfo(SiteInfo site)
        {
            InfoStore.Set(site);
        }


        /// <summary>
        /// Deletes the site with its objects: the rows of every table whose "...SiteID" column names
        /// the site (its roles first with the rows that name them, and its BizForms with their
        /// classes).
        /// </summary>
        public static void DeleteSite(string siteName)
        {
            SiteInfo site = GetSiteInfo(siteName);
            if (site == null)
            {
                return;
            }
            foreach (string[] column in TableColumns("%RoleID"))
            {
                if (column[0] != "CMS_Role")
                {
                    InfoStore.Execute("DELETE FROM " + column[0] + " WHERE " + column[1] + " IN (SELECT RoleID FROM CMS_Role WHERE SiteID = @p0)", site.SiteID);
                }
            }
            foreach (DataRow form in InfoStore.Select("CMS_Form", "FormSiteID = @p0", null, site.SiteID).Tables[0].Rows)
            {
                CMS.SettingsProvider.DataClassInfoProvider.DeleteDataClass(Convert.ToInt32(form["FormClassID"]));
            }
            foreach (string[] column in TableColumns("%SiteID"))
            {
                if (column[0] != "CMS_Site")
                {
                    InfoStore.Execute("DELETE FROM " + column[0] + " WHERE " + column[1] + " = @p0", site.SiteID);
                }
            }
            InfoStore.Delete<SiteInfo>(site.SiteID);
        }


        /// <summary>Marks the site running.</summary>
        public static void RunSite(string siteName)
        {
            SiteInfo site = GetSiteInfo(siteName);
            if (site == null)
            {
                throw new Exception("[SiteInfoProvider.RunSite]: Site '" + siteName + "' not found.");
            }
            site.SetValue("SiteStatus", "RUNNING");
            SetSiteInfo(site);
        }


        /// <summary>Table and column name of each column whose name is like the pattern.</summary>
        private static List<string[]> TableColumns(string pattern)
        {
            DataSet ds = InfoStore.Connection.ExecuteQuery("SELECT m.name, c.name FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table' AND c.name LIKE @p0",
                InfoStore.Params(new object[] { pattern }), CMS.IDataConnectionLibrary.QueryTypeEnum.SQLQuery);
            List<string[]> columns = new List<string[]>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                columns.Add(new[] { (string)dr[0], (string)dr[1] });
            }
            return columns;
        }
    }


    public class UserInfo : AbstractInfo
    {
        public UserInfo() : base("CMS_User", "UserID", "UserName") { }
        public int UserID { get { return GetInteger("UserID"); } set { SetValue("UserID", value); } }
        public string UserName { get { return GetString("UserName"); } set { SetValue("UserName", value); } }
        public string FullName { get { return GetString("FullName"); } set { SetValue("FullName", value); } }
        public string FirstName { get { return GetString("FirstName"); } set { SetValue("FirstName", value); } }
        public string MiddleName { get { return GetString("MiddleName"); } set { SetValue("MiddleName", value); } }
        public string LastName { get { return GetString("LastName"); } set { SetValue("LastName", value); } }
        public string Email { get { return GetString("Email"); } set { SetValue("Email", value); } }
        public string PasswordFormat { get { return GetString("UserPasswordFormat"); } set { SetValue("UserPasswordFormat", value); } }
        public string PreferredCultureCode { get { return GetString("PreferredCultureCode"); } set { SetValue("PreferredCultureCode", value); } }
        public string PreferredUICultureCode { get { return GetString("PreferredUICultureCode"); } set { SetValue("PreferredUICultureCode", value); } }
        public bool Enabled { get { return GetBoolean("UserEnabled"); } set { SetValue("UserEnabled", value); } }
        public bool IsEditor { get { return GetBoolean("UserIsEditor"); } set { SetValue("UserIsEditor", value); } }
        public bool IsGlobalAdministrator { get { return GetBoolean("UserIsGlobalAdministrator"); } set { SetValue("UserIsGlobalAdministrator", value); } }
    }


    public static class UserInfoProvider
    {
        public static UserInfo GetUserInfo(string userName)
        {
            return InfoStore.GetByName<UserInfo>(userName);
        }


        public static void SetUserInfo(UserInfo user)
        {
            InfoStore.Set(user);
        }


        /// <summary>Binds the user to the site; nothing happens when either is missing.</summary>
        public static void AddUserToSite(string userName, string siteName)
        {
            UserInfo user = GetUserInfo(userName);
            SiteInfo site = SiteInfoProvider.GetSiteInfo(siteName);
            if ((user != null) && (site != null))
            {
                InfoStore.Bind("CMS_UserSite", "UserID", user.UserID, "SiteID", site.SiteID);
            }
        }


        /// <summary>Gives the user the role of the site; nothing happens when either is missing.</summary>
        public static void AddUserToRole(string userName, string roleName, string siteName)
        {
            UserInfo user = GetUserInfo(userName);
            RoleInfo role = RoleInfoProvider.GetRoleInfo(roleName, siteName);
            if ((user != null) && (role != null))
            {
                InfoStore.Bind("CMS_UserRole", "UserID", user.UserID, "RoleID", role.RoleID);
            }
        }
    }


    public class RoleInfo : AbstractInfo
    {
        public RoleInfo() : base("CMS_Role", "RoleID", "RoleName") { }
        public int RoleID { get { return GetInteger("RoleID"); } set { SetValue("RoleID", value); } }
        public string RoleName { get { return GetString("RoleName"); } set { SetValue("RoleName", value); } }
        public string DisplayName { get { return GetString("RoleDisplayName"); } set { SetValue("RoleDisplayName", value); } }
        public int SiteID { get { return GetInteger("SiteID"); } set { SetValue("SiteID", value); } }
    }


    public static class RoleInfoProvider
    {
        /// <summary>Returns the role of the given name that belongs to the site, or null.</summary>
        public static RoleInfo GetRoleInfo(string roleName, string siteName)
        {
            SiteInfo site = SiteInfoProvider.GetSiteInfo(siteName);
            return (site == null) ? null : InfoStore.Get<RoleInfo>("RoleName = @p0 COLLATE NOCASE AND SiteID = @p1", roleName, site.SiteID);
        }


        public static void SetRoleInfo(RoleInfo role)
        {
            InfoStore.Set(role);
        }
    }


    public class CultureInfo : AbstractInfo
    {
        public CultureInfo() : base("CMS_Culture", "CultureID", "CultureCode") { }
        public int CultureID { get { return GetInteger("CultureID"); } set { SetValue("CultureID", value); } }
        public string CultureCode { get { return GetString("CultureCode"); } set { SetValue("CultureCode", value); } }
        public string CultureName { get { return GetString("CultureName"); } set { SetValue("CultureName", value); } }
        public string CultureShortName { get { return GetString("CultureShortName"); } set { SetValue("CultureShortName", value); } }
    }


    public static class CultureInfoProvider
    {
        /// <summary>Clears the cache of cultures; the stand-in keeps none.</summary>
        public static void Clear()
        {
        }


        public static CultureInfo GetCultureInfo(string cultureCode)
        {
            return InfoStore.GetByName<CultureInfo>(cultureCode);
        }


        public static void SetCultureInfo(CultureInfo culture)
        {
            InfoStore.Set(culture);
        }


        /// <summary>Binds the culture to the site; nothing happens when either is missing.</summary>
        public static void AddCultureToSite(string cultureCode, string siteName)
        {
            CultureInfo culture = GetCultureInfo(cultureCode);
            SiteInfo site = SiteInfoProvider.GetSiteInfo(siteName);
            if ((culture != null) && (site != null))
            {
                InfoStore.Bind("CMS_CultureSite", "CultureID", culture.CultureID, "SiteID", site.SiteID);
            }
        }
    }


    public class ResourceInfo : AbstractInfo
    {
        public ResourceInfo() : base("CMS_Resource", "ResourceID", "ResourceName") { }
        public int ResourceId { get { return GetInteger("ResourceID"); } set { SetValue("ResourceID", value); } }
        public string ResourceName { get { return GetString("ResourceName"); } set { SetValue("ResourceName", value); } }
        public string ResourceDisplayName { get { return GetString("ResourceDisplayName"); } set { SetValue("ResourceDisplayName", value); } }
        public string ResourceUrl { get { return GetString("ResourceURL"); } set { SetValue("ResourceURL", value); } }
        public bool ShowInToolsMenu { get { return GetBoolean("ShowInToolsMenu"); } set { SetValue("ShowInToolsMenu", value); } }
    }


    public static class ResourceInfoProvider
    {
        public static ResourceInfo GetResourceInfo(string resourceName)
        {
            return InfoStore.GetByName<ResourceInfo>(resourceName);
        }


        public static void SetResourceInfo(ResourceInfo resource)
        {
            InfoStore.Set(resource);
        }


        public static void AddResourceToSite(int resourceId, int siteId)
        {
            InfoStore.Bind("CMS_ResourceSite", "ResourceID", resourceId, "SiteID", siteId);
        }
    }


    public class RelationshipNameInfo : AbstractInfo
    {
        public RelationshipNameInfo() : base("CMS_RelationshipName", "RelationshipNameID", "RelationshipName") { }
        public int RelationshipNameId { get { return GetInteger("RelationshipNameID"); } set { SetValue("RelationshipNameID", value); } }
        public string RelationshipName { get { return GetString("RelationshipName"); } set { SetValue("RelationshipName", value); } }
        public string RelationshipDisplayName { get { return GetString("RelationshipDisplayName"); } set { SetValue("RelationshipDisplayName", value); } }
    }


    public static class RelationshipNameInfoProvider
    {
        public static RelationshipNameInfo GetRelationshipNameInfo(string relationshipName)
        {
            return InfoStore.GetByName<RelationshipNameInfo>(relationshipName);
        }


        public static void SetRelationshipNameInfo(RelationshipNameInfo relationshipName)
        {
            InfoStore.Set(relationshipName);
        }


        public static void AddRelationshipNameToSite(int relationshipNameId, int siteId)
        {
            InfoStore.Bind("CMS_RelationshipNameSite", "RelationshipNameID", relationshipNameId, "SiteID", siteId);
        }
    }


    /// <summary>A permission of a resource (ResourceID) or of a class (ClassID), row of CMS_Permission.</summary>
    public class PermissionNameInfo : AbstractInfo
    {
        public PermissionNameInfo() : base("CMS_Permission", "PermissionID", "PermissionName") { }
        public int PermissionId { get { return GetInteger("PermissionID"); } set { SetValue("PermissionID", value); } }
    }


    public static class PermissionNameInfoProvider
    {
        /// <summary>Permissions that a document type gets.</summary>
        private static readonly string[] mClassPermissions = { "Read", "Modify", "Create", "Delete" };


        /// <summary>
        /// Returns the permission of the given name that belongs to the resource of the given name,
        /// or where no resource name is given, to the class of the given name; null if none.
        /// </summary>
        public static PermissionNameInfo GetPermissionNameInfo(string permissionName, string resourceName, string className)
        {
            if (!string.IsNullOrEmpty(resourceName))
            {
                return InfoStore.Get<PermissionNameInfo>("PermissionName = @p0 COLLATE NOCASE AND ResourceID IN (SELECT ResourceID FROM CMS_Resource WHERE ResourceName = @p1 COLLATE NOCASE)", permissionName, resourceName);
            }
            if (!string.IsNullOrEmpty(className))
            {
                return InfoStore.Get<PermissionNameInfo>("PermissionName = @p0 COLLATE NOCASE AND ClassID IN (SELECT ClassID FROM CMS_Class WHERE ClassName = @p1 COLLATE NOCASE)", permissionName, className);
            }
            return null;
        }


        /// <summary>Makes the permissions of a document type for the class, those it lacks.</summary>
        public static void CreateDefaultClassPermissions(int classId)
        {
            foreach (string name in mClassPermissions)
            {
                if (InfoStore.Get<PermissionNameInfo>("PermissionName = @p0 AND ClassID = @p1", name, classId) == null)
                {
                    PermissionNameInfo permission = new PermissionNameInfo();
                    permission.SetValue("PermissionName", name);
                    permission.SetValue("PermissionDisplayName", name);
                    permission.SetValue("ClassID", classId);
                    InfoStore.Set(permission);
                }
            }
        }
    }


    public static class GlobalPermissionProvider
    {
        /// <summary>Gives the permission to the role.</summary>
        public static void SetRolePermission(int roleId, int permissionId)
        {
            InfoStore.Bind("CMS_RolePermission", "RoleID", roleId, "PermissionID", permissionId);
        }
    }


    public class InlineControlInfo : AbstractInfo
    {
        public InlineControlInfo() : base("CMS_InlineControl", "ControlID", "ControlName") { }
        public int ControlID { get { return GetInteger("ControlID"); } set { SetValue("ControlID", value); } }
        public string ControlName { get { return GetString("ControlName"); } set { SetValue("ControlName", value); } }
        public string ControlDisplayName { get { return GetString("ControlDisplayName"); } set { SetValue("ControlDisplayName", value); } }
        public string ControlFileName { get { return GetString("ControlFileName"); } set { SetValue("ControlFileName", value); } }
        public string ControlDescription { get { return GetString("ControlDescription"); } set { SetValue("ControlDescription", value); } }
        public string ControlParameterName { get { return GetString("ControlParameterName"); } set { SetValue("ControlParameterName", value); } }
    }


    public static class InlineControlInfoProvider
    {
        public static InlineControlInfo GetInlineControlInfo(string controlName)
        {
            return InfoStore.GetByName<InlineControlInfo>(controlName);
        }


        public static void SetInlineControlInfo(InlineControlInfo control)
        {
            InfoStore.Set(control);
        }


        public static void AddInlineControlToSite(int controlId, int siteId)
        {
            InfoStore.Bind("CMS_InlineControlSite", "ControlID", controlId, "SiteID", siteId);
        }
    }


    /// <summary>Keeps, in memory, the new IDs of objects of a run by their type and old code name.</summary>
    public class TranslationHelper
    {
        private readonly Dictionary<string, int> mIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);


        public void RegisterRecord(string objectType, int id, string codeName)
        {
            mIds[objectType + "|" + codeName] = id;
        }


        /// <summary>Returns the ID registered for the type and code name, 0 if none.</summary>
        public int GetID(string objectType, string codeName)
        {
            int id;
            return mIds.TryGetValue(objectType + "|" + codeName, out id) ? id : 0;
        }
    }
}
