-- Target (CMS 3.0) database of a fresh install, part 10: sites, users, roles, cultures, resources,
-- permissions, relationship names, inline controls and settings keys, with the rows a new install
-- holds. Binding tables are named "<object>Site" with a SiteID column (SiteInfoProvider.DeleteSite
-- clears them).
CREATE TABLE CMS_Site (SiteID INTEGER PRIMARY KEY AUTOINCREMENT, SiteName NVARCHAR(100) NOT NULL, SiteDisplayName NVARCHAR(200),
  SiteDomainName NVARCHAR(400), SiteStatus NVARCHAR(20) NOT NULL DEFAULT 'STOPPED', SiteDefaultStylesheetID INTEGER,
  SiteSendOrderNotificationTo NVARCHAR(200), SiteSendStoreEmailsFrom NVARCHAR(200));
CREATE TABLE CMS_User (UserID INTEGER PRIMARY KEY AUTOINCREMENT, UserName NVARCHAR(100) NOT NULL, FirstName NVARCHAR(100),
  MiddleName NVARCHAR(100), LastName NVARCHAR(100), FullName NVARCHAR(450), Email NVARCHAR(100), UserPassword NVARCHAR(100),
  UserPasswordFormat NVARCHAR(10), PreferredCultureCode NVARCHAR(10), PreferredUICultureCode NVARCHAR(10),
  UserEnabled BIT NOT NULL DEFAULT 1, UserIsEditor BIT NOT NULL DEFAULT 0, UserIsGlobalAdministrator BIT NOT NULL DEFAULT 0);
CREATE TABLE CMS_UserSite (UserID INTEGER NOT NULL, SiteID INTEGER NOT NULL);
CREATE TABLE CMS_Role (RoleID INTEGER PRIMARY KEY AUTOINCREMENT, RoleName NVARCHAR(100) NOT NULL, RoleDisplayName NVARCHAR(100), SiteID INTEGER);
CREATE TABLE CMS_UserRole (UserID INTEGER NOT NULL, RoleID INTEGER NOT NULL);
CREATE TABLE CMS_Culture (CultureID INTEGER PRIMARY KEY AUTOINCREMENT, CultureName NVARCHAR(200), CultureCode NVARCHAR(10) NOT NULL, CultureShortName NVARCHAR(200));
CREATE TABLE CMS_CultureSite (CultureID INTEGER NOT NULL, SiteID INTEGER NOT NULL);
CREATE TABLE CMS_Resource (ResourceID INTEGER PRIMARY KEY AUTOINCREMENT, ResourceName NVARCHAR(100) NOT NULL, ResourceDisplayName NVARCHAR(100),
  ResourceURL NVARCHAR(400), ShowInToolsMenu BIT NOT NULL DEFAULT 0);
CREATE TABLE CMS_ResourceSite (ResourceID INTEGER NOT NULL, SiteID INTEGER NOT NULL);
CREATE TABLE CMS_Permission (PermissionID INTEGER PRIMARY KEY AUTOINCREMENT, PermissionName NVARCHAR(100) NOT NULL,
  PermissionDisplayName NVARCHAR(100), ResourceID INTEGER, ClassID INTEGER);
CREATE TABLE CMS_RolePermission (RoleID INTEGER NOT NULL, PermissionID INTEGER NOT NULL);
CREATE TABLE CMS_RelationshipName (RelationshipNameID INTEGER PRIMARY KEY AUTOINCREMENT, RelationshipName NVARCHAR(200) NOT NULL, RelationshipDisplayName NVARCHAR(200));
CREATE TABLE CMS_RelationshipNameSite (RelationshipNameID INTEGER NOT NULL, SiteID INTEGER NOT NULL);
CREATE TABLE CMS_InlineControl (ControlID INTEGER PRIMARY KEY AUTOINCREMENT, ControlName NVARCHAR(200) NOT NULL, ControlDisplayName NVARCHAR(200),
  ControlFileName NVARCHAR(400), ControlDescription NVARCHAR(4000), ControlParameterName NVARCHAR(200));
CREATE TABLE CMS_InlineControlSite (ControlID INTEGER NOT NULL, SiteID INTEGER NOT NULL);
CREATE TABLE CMS_SettingsKey (KeyID INTEGER PRIMARY KEY AUTOINCREMENT, KeyName NVARCHAR(100) NOT NULL, KeyValue NVARCHAR(4000), SiteID INTEGER);

INSERT INTO CMS_User (UserName, FullName, UserPassword, UserEnabled, UserIsEditor, UserIsGlobalAdministrator)
  VALUES ('administrator', 'Global Administrator', '', 1, 1, 1);
INSERT INTO CMS_Culture (CultureName, CultureCode, CultureShortName) VALUES ('English - United States', 'en-US', 'English');
INSERT INTO CMS_SettingsKey (KeyName, KeyValue) VALUES ('CMSDefaultCultureCode', 'en-US');

INSERT INTO CMS_Resource (ResourceID, ResourceName, ResourceDisplayName) VALUES
  (1, 'CMS.Form', 'Forms'), (2, 'CMS.Administration', 'Administration'), (3, 'CMS.Content', 'Content'), (4, 'CMS.Tools', 'Tools'),
  (5, 'CMS.Staging', 'Content staging'), (6, 'CMS.ECommerce', 'E-commerce'), (7, 'CMS.FileImport', 'File import'),
  (8, 'CMS.Forums', 'Forums'), (9, 'CMS.Newsletter', 'Newsletters');
INSERT INTO CMS_Permission (ResourceID, PermissionName, PermissionDisplayName) VALUES
  (1, 'Read', 'Read'), (1, 'Modify', 'Modify'), (1, 'CreateForm', 'Create form'), (1, 'DeleteFormAndData', 'Delete form and data'),
  (1, 'ReadData', 'Read data'), (1, 'EditData', 'Edit data'),
  (2, 'Read', 'Read'), (2, 'Modify', 'Modify'),
  (3, 'Read', 'Read'), (3, 'Modify', 'Modify'), (3, 'Create', 'Create'), (3, 'Delete', 'Delete'), (3, 'ExploreTree', 'Explore tree'),
  (4, 'Open', 'Open'),
  (5, 'ManageTasks', 'Manage tasks'), (5, 'ManageServers', 'Manage servers'),
  (6, 'ECommerceRead', 'Read'), (6, 'ECommerceModify', 'Modify'),
  (7, 'ImportFiles', 'Import files'),
  (8, 'Read', 'Read'), (8, 'Modify', 'Modify'),
  (9, 'Read', 'Read'), (9, 'AuthorIssues', 'Author issues'), (9, 'Configure', 'Configure'),
  (9, 'ManageSubscribers', 'Manage subscribers'), (9, 'ManageTemplates', 'Manage templates');
