-- Sample CMS 1.9a source database, part 10: users, roles, resources, permissions, relationship
-- names, cultures and applications. CMS_RolePermission rows here use resource permissions only
-- (the join to CMS_Class, part 20, finds nothing for them).
CREATE TABLE CMS_User (UserID INTEGER PRIMARY KEY, UserName NVARCHAR(100) NOT NULL, FirstName NVARCHAR(100), MiddleName NVARCHAR(100),
  LastName NVARCHAR(100), FullName NVARCHAR(450), Email NVARCHAR(100), UserPassword NVARCHAR(100),
  PreferredContentCultureCode NVARCHAR(10), PreferredUICultureCode NVARCHAR(10));
CREATE TABLE CMS_Role (RoleID INTEGER PRIMARY KEY, RoleName NVARCHAR(100) NOT NULL, RoleDisplayName NVARCHAR(100));
CREATE TABLE CMS_UserRole (UserID INTEGER NOT NULL, RoleID INTEGER NOT NULL);
CREATE TABLE CMS_Resource (ResourceID INTEGER PRIMARY KEY, ResourceName NVARCHAR(100) NOT NULL, ResourceDisplayName NVARCHAR(100),
  ResourceURL NVARCHAR(400), ShowInToolsMenu BIT);
CREATE TABLE CMS_Permission (PermissionID INTEGER PRIMARY KEY, PermissionName NVARCHAR(100) NOT NULL, PermissionDisplayName NVARCHAR(100),
  ClassID INTEGER, ResourceID INTEGER);
CREATE TABLE CMS_RolePermission (RoleID INTEGER NOT NULL, PermissionID INTEGER NOT NULL);
CREATE TABLE CMS_RelationshipName (RelationshipNameID INTEGER PRIMARY KEY, RelationshipName NVARCHAR(200) NOT NULL, RelationshipDisplayName NVARCHAR(200));
CREATE TABLE CMS_Culture (CultureID INTEGER PRIMARY KEY, CultureCode NVARCHAR(10) NOT NULL, CultureDisplayName NVARCHAR(200));
CREATE TABLE CMS_Application (ApplicationID INTEGER PRIMARY KEY, ApplicationName NVARCHAR(100), ApplicationDisplayName NVARCHAR(100), ApplicationURL NVARCHAR(400));

INSERT INTO CMS_User VALUES (1, 'administrator', 'Admin', '', 'Istrator', 'Administrator', 'admin@example.com', 'adminpass', 'en-US', 'en-US'),
  (2, 'public', '', '', '', 'Public user', '', '', 'en-US', 'en-US'),
  (3, 'jsmith', 'John', 'P', 'Smith', 'John Smith', 'john@example.com', '5f4dcc3b5aa765d61d8327deb882cf99', 'cs-CZ', 'en-US');
INSERT INTO CMS_Role VALUES (1, 'cms.administrators', 'Administrators'), (2, 'cms.editors', 'Editors'), (3, 'sales', 'Sales');
INSERT INTO CMS_UserRole VALUES (1, 1), (3, 2), (3, 3);
INSERT INTO CMS_Resource VALUES (1, 'cms.content', 'Content', NULL, 0), (2, 'cms.contentstaging', 'Content staging', NULL, 0),
  (3, 'e-commerce', 'E-commerce', NULL, 0), (4, 'cms.tools', 'Tools', NULL, 0), (5, 'custom.reports', 'Reports', '~/reports/default.aspx', 1);
INSERT INTO CMS_Permission VALUES (1, 'Read', 'Read', NULL, 1), (2, 'Publish', 'Publish', NULL, 2), (3, 'Modify', 'Modify', NULL, 3),
  (4, 'Read', 'Read', NULL, 4), (5, 'View', 'View', NULL, 5);
INSERT INTO CMS_RolePermission VALUES (2, 1), (2, 2), (3, 3), (3, 4), (3, 5);
INSERT INTO CMS_RelationshipName VALUES (1, 'isrelatedto', 'Is related to'), (2, 'ispartof', 'Is part of');
INSERT INTO CMS_Culture VALUES (1, 'en-US', 'English'), (2, 'cs-CZ', 'Czech');
INSERT INTO CMS_Application VALUES (1, 'cms.reports', 'Reports', '~/reports/default.aspx');
