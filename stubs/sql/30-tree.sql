-- Content tree, attachments, relationships, workflows and the system classes of ACLs and
-- versions (their CMS_Class rows with a form definition, and their tables).
CREATE TABLE CMS_Tree (
  NodeID INTEGER PRIMARY KEY AUTOINCREMENT, NodeAliasPath NVARCHAR(450) NOT NULL, NodeName NVARCHAR(100),
  NodeAlias NVARCHAR(50), NodeClassID INTEGER NOT NULL, NodeParentID INTEGER, NodeLevel INTEGER NOT NULL,
  NodeACLID INTEGER, NodeSiteID INTEGER NOT NULL, NodeGUID UNIQUEIDENTIFIER NOT NULL, NodeOrder INTEGER,
  IsSecuredNode BIT);
CREATE INDEX IX_CMS_Tree_NodeSiteID_NodeAliasPath ON CMS_Tree (NodeSiteID, NodeAliasPath);
CREATE TABLE CMS_Document (
  DocumentID INTEGER PRIMARY KEY AUTOINCREMENT, DocumentName NVARCHAR(100), DocumentNamePath NVARCHAR(1500),
  DocumentModifiedWhen DATETIME, DocumentModifiedByUserID INTEGER, DocumentForeignKeyValue INTEGER,
  DocumentCreatedByUserID INTEGER, DocumentCreatedWhen DATETIME, DocumentCheckedOutByUserID INTEGER,
  DocumentCheckedOutWhen DATETIME, DocumentCheckedOutVersionHistoryID INTEGER, DocumentPublishedVersionHistoryID INTEGER,
  DocumentWorkflowStepID INTEGER, DocumentPublishFrom DATETIME, DocumentPublishTo DATETIME, DocumentUrlPath NVARCHAR(450),
  DocumentCulture NVARCHAR(10) NOT NULL, DocumentNodeID INTEGER NOT NULL, DocumentPageTitle NVARCHAR(1000),
  DocumentPageKeyWords NVARCHAR(1000), DocumentPageDescription NVARCHAR(1000), DocumentShowInSiteMap BIT,
  DocumentMenuItemHideInNavigation BIT, DocumentMenuCaption NVARCHAR(200), DocumentMenuJavascript NVARCHAR(450),
  DocumentMenuRedirectUrl NVARCHAR(450), DocumentContent NTEXT, DocumentPageTemplateID INTEGER);
CREATE INDEX IX_CMS_Document_DocumentNodeID ON CMS_Document (DocumentNodeID);
CREATE TABLE CMS_Attachment (
  AttachmentID INTEGER PRIMARY KEY AUTOINCREMENT, AttachmentName NVARCHAR(255), AttachmentExtension NVARCHAR(50),
  AttachmentSize INTEGER, AttachmentMimeType NVARCHAR(100), AttachmentBinary IMAGE, AttachmentImageWidth INTEGER,
  AttachmentImageHeight INTEGER, AttachmentDocumentID INTEGER, AttachmentGUID UNIQUEIDENTIFIER NOT NULL);
CREATE TABLE CMS_Relationship (
  RelationshipID INTEGER PRIMARY KEY AUTOINCREMENT, LeftNodeID INTEGER NOT NULL, RightNodeID INTEGER NOT NULL,
  RelationshipNameID INTEGER NOT NULL);
CREATE TABLE CMS_Workflow (
  WorkflowID INTEGER PRIMARY KEY AUTOINCREMENT, WorkflowDisplayName NVARCHAR(450), WorkflowName NVARCHAR(450) NOT NULL);
CREATE TABLE CMS_WorkflowStep (
  StepID INTEGER PRIMARY KEY AUTOINCREMENT, StepDisplayName NVARCHAR(450), StepName NVARCHAR(440) NOT NULL,
  StepOrder INTEGER, StepWorkflowID INTEGER NOT NULL);
CREATE TABLE CMS_WorkflowStepRoles (StepID INTEGER NOT NULL, RoleID INTEGER NOT NULL);
CREATE TABLE CMS_WorkflowScope (
  ScopeID INTEGER PRIMARY KEY AUTOINCREMENT, ScopeStartingPath NVARCHAR(450), ScopeWorkflowID INTEGER NOT NULL,
  ScopeClassID INTEGER, ScopeSiteID INTEGER NOT NULL);

CREATE TABLE CMS_ACL (ACLID INTEGER PRIMARY KEY AUTOINCREMENT, ACLInheritedACLs NTEXT, ACLOwnerNodeID INTEGER);
CREATE TABLE CMS_ACLItem (
  ACLItemID INTEGER PRIMARY KEY AUTOINCREMENT, ACLID INTEGER NOT NULL, UserID INTEGER, RoleID INTEGER,
  Allowed INTEGER, Denied INTEGER, LastModified DATETIME, LastModifiedByUserID INTEGER);
CREATE TABLE CMS_VersionHistory (
  VersionHistoryID INTEGER PRIMARY KEY AUTOINCREMENT, NodeSiteID INTEGER, DocumentID INTEGER, DocumentNamePath NVARCHAR(1500),
  NodeXML NTEXT, ModifiedByUserID INTEGER, ModifiedWhen DATETIME, VersionNumber NVARCHAR(50), VersionComment NTEXT,
  ToBePublished BIT, PublishFrom DATETIME, PublishTo DATETIME, WasPublishedFrom DATETIME, WasPublishedTo DATETIME);
CREATE TABLE CMS_AttachmentHistory (
  AttachmentHistoryID INTEGER PRIMARY KEY AUTOINCREMENT, AttachmentName NVARCHAR(255), AttachmentExtension NVARCHAR(50),
  AttachmentSize INTEGER, AttachmentMimeType NVARCHAR(100), AttachmentBinary IMAGE, AttachmentImageWidth INTEGER,
  AttachmentImageHeight INTEGER, AttachmentDocumentID INTEGER, AttachmentGUID UNIQUEIDENTIFIER);
CREATE TABLE CMS_VersionAttachment (VersionHistoryID INTEGER NOT NULL, AttachmentHistoryID INTEGER NOT NULL);

INSERT INTO CMS_Class (ClassName, ClassDisplayName, ClassTableName, ClassIsCoupledClass, ClassIsDocumentType, ClassFormDefinition) VALUES
('CMS.ACL', 'ACL', 'CMS_ACL', 1, 0, '<form><field column="ACLID" columntype="integer" allowempty="false" isPK="true" /><field column="ACLInheritedACLs" columntype="longtext" allowempty="true" isPK="false" /><field column="ACLOwnerNodeID" columntype="integer" allowempty="true" isPK="false" /></form>'),
('CMS.ACLItem', 'ACL item', 'CMS_ACLItem', 1, 0, '<form><field column="ACLItemID" columntype="integer" allowempty="false" isPK="true" /><field column="ACLID" columntype="integer" allowempty="false" isPK="false" /><field column="UserID" columntype="integer" allowempty="true" isPK="false" /><field column="RoleID" columntype="integer" allowempty="true" isPK="false" /><field column="Allowed" columntype="integer" allowempty="true" isPK="false" /><field column="Denied" columntype="integer" allowempty="true" isPK="false" /><field column="LastModified" columntype="datetime" allowempty="true" isPK="false" /><field column="LastModifiedByUserID" columntype="integer" allowempty="true" isPK="false" /></form>'),
('CMS.VersionHistory', 'Version history', 'CMS_VersionHistory', 1, 0, '<form><field column="VersionHistoryID" columntype="integer" allowempty="false" isPK="true" /><field column="NodeSiteID" columntype="integer" allowempty="true" isPK="false" /><field column="DocumentID" columntype="integer" allowempty="true" isPK="false" /><field column="DocumentNamePath" columntype="text" columnsize="1500" allowempty="true" isPK="false" /><field column="NodeXML" columntype="longtext" allowempty="true" isPK="false" /><field column="ModifiedByUserID" columntype="integer" allowempty="true" isPK="false" /><field column="ModifiedWhen" columntype="datetime" allowempty="true" isPK="false" /><field column="VersionNumber" columntype="text" columnsize="50" allowempty="true" isPK="false" /><field column="VersionComment" columntype="longtext" allowempty="true" isPK="false" /><field column="ToBePublished" columntype="boolean" allowempty="true" isPK="false" /><field column="PublishFrom" columntype="datetime" allowempty="true" isPK="false" /><field column="PublishTo" columntype="datetime" allowempty="true" isPK="false" /><field column="WasPublishedFrom" columntype="datetime" allowempty="true" isPK="false" /><field column="WasPublishedTo" columntype="datetime" allowempty="true" isPK="false" /></form>'),
('CMS.AttachmentHistory', 'Attachment history', 'CMS_AttachmentHistory', 1, 0, '<form><field column="AttachmentHistoryID" columntype="integer" allowempty="false" isPK="true" /><field column="AttachmentName" columntype="text" columnsize="255" allowempty="true" isPK="false" /><field column="AttachmentExtension" columntype="text" columnsize="50" allowempty="true" isPK="false" /><field column="AttachmentSize" columntype="integer" allowempty="true" isPK="false" /><field column="AttachmentMimeType" columntype="text" columnsize="100" allowempty="true" isPK="false" /><field column="AttachmentBinary" columntype="binary" allowempty="true" isPK="false" /><field column="AttachmentImageWidth" columntype="integer" allowempty="true" isPK="false" /><field column="AttachmentImageHeight" columntype="integer" allowempty="true" isPK="false" /><field column="AttachmentDocumentID" columntype="integer" allowempty="true" isPK="false" /><field column="AttachmentGUID" columntype="guid" allowempty="true" isPK="false" /></form>');
