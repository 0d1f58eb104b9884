-- Database of a fresh CMS 3.0 install (stand-in): the tables of the stand-in's info objects and the rows a
-- new install holds. stubs/new-target.sh runs it with sqlite3.

-- Sites, users, roles, cultures, resources, permissions, relationship names, inline controls and
-- settings keys, with the rows a new install holds. A site's objects name it in a "...SiteID"
-- column (SiteInfoProvider.DeleteSite clears them).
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

-- Fresh CMS 3.0 install (stand-in): tables of classes, queries, page templates, transformations and stylesheets.
CREATE TABLE CMS_Class (
    ClassID INTEGER PRIMARY KEY AUTOINCREMENT,
    ClassName NVARCHAR(100) NOT NULL,
    ClassDisplayName NVARCHAR(100),
    ClassTableName NVARCHAR(100),
    ClassIsCoupledClass BIT NOT NULL DEFAULT 0,
    ClassIsDocumentType BIT NOT NULL DEFAULT 0,
    ClassFormDefinition NTEXT,
    ClassXmlSchema NTEXT,
    ClassNodeNameSource NVARCHAR(100),
    ClassShowAsSystemTable BIT NOT NULL DEFAULT 0,
    ClassShowTemplateSelection BIT NOT NULL DEFAULT 0,
    ClassUsePublishFromTo BIT NOT NULL DEFAULT 0,
    ClassUsesVersioning BIT NOT NULL DEFAULT 0,
    ClassEditingPageURL NVARCHAR(450),
    ClassViewPageUrl NVARCHAR(450),
    ClassListPageURL NVARCHAR(450)
);

CREATE TABLE CMS_ClassSite (ClassID INTEGER NOT NULL, SiteID INTEGER NOT NULL, PRIMARY KEY (ClassID, SiteID));

CREATE TABLE CMS_AllowedChildClass (ParentClassID INTEGER NOT NULL, ChildClassID INTEGER NOT NULL, PRIMARY KEY (ParentClassID, ChildClassID));

CREATE TABLE CMS_Query (
    QueryID INTEGER PRIMARY KEY AUTOINCREMENT,
    QueryName NVARCHAR(100) NOT NULL,
    QueryTypeID INTEGER NOT NULL DEFAULT 0,
    QueryText NTEXT,
    QueryRequiresTransaction BIT NOT NULL DEFAULT 0,
    QueryClassID INTEGER NOT NULL
);

CREATE TABLE CMS_PageTemplateCategory (
    CategoryID INTEGER PRIMARY KEY AUTOINCREMENT,
    CategoryName NVARCHAR(200) NOT NULL,
    CategoryDisplayName NVARCHAR(200)
);

CREATE TABLE CMS_PageTemplate (
    PageTemplateID INTEGER PRIMARY KEY AUTOINCREMENT,
    PageTemplateCodeName NVARCHAR(200) NOT NULL,
    PageTemplateDisplayName NVARCHAR(200),
    PageTemplateDescription NTEXT,
    PageTemplateFileName NVARCHAR(400),
    PageTemplateCategoryID INTEGER,
    PageTemplateLayoutID INTEGER,
    PageTemplateIsPortal BIT NOT NULL DEFAULT 0,
    PageTemplateIsReusable BIT NOT NULL DEFAULT 0,
    PageTemplateShowAsMasterTemplate BIT NOT NULL DEFAULT 0,
    PageTemplateInheritPageLevels NVARCHAR(200)
);

CREATE TABLE CMS_PageTemplateSite (PageTemplateID INTEGER NOT NULL, SiteID INTEGER NOT NULL, PRIMARY KEY (PageTemplateID, SiteID));

CREATE TABLE CMS_Transformation (
    TransformationID INTEGER PRIMARY KEY AUTOINCREMENT,
    TransformationName NVARCHAR(100) NOT NULL,
    TransformationCode NTEXT,
    TransformationType NVARCHAR(50),
    TransformationClassID INTEGER NOT NULL
);

CREATE TABLE CMS_CssStylesheet (
    StylesheetID INTEGER PRIMARY KEY AUTOINCREMENT,
    StylesheetName NVARCHAR(200) NOT NULL,
    StylesheetDisplayName NVARCHAR(200),
    StylesheetText NTEXT
);

CREATE TABLE CMS_CssStylesheetSite (StylesheetID INTEGER NOT NULL, SiteID INTEGER NOT NULL, PRIMARY KEY (StylesheetID, SiteID));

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

-- Target tables of the module stand-ins (CMS.FormEngine BizForms, CMS.Forums, CMS.Ecommerce, CMS.Newsletter).
-- A fresh install holds no rows in them.

CREATE TABLE CMS_Form (
    FormID INTEGER PRIMARY KEY AUTOINCREMENT,
    FormName NVARCHAR(200),
    FormDisplayName NVARCHAR(200),
    FormClassID INTEGER,
    FormSiteID INTEGER,
    FormSendToEmail NVARCHAR(200),
    FormSendFromEmail NVARCHAR(200),
    FormItems INTEGER,
    FormReportFields NVARCHAR(200),
    FormRedirectToUrl NVARCHAR(200),
    FormDisplayText NTEXT,
    FormClearAfterSave BIT
);
CREATE TABLE Forums_ForumGroup (
    GroupID INTEGER PRIMARY KEY AUTOINCREMENT,
    GroupName NVARCHAR(200),
    GroupDisplayName NVARCHAR(200),
    GroupDescription NTEXT,
    GroupSiteID INTEGER
);
CREATE TABLE Forums_Forum (
    ForumID INTEGER PRIMARY KEY AUTOINCREMENT,
    ForumGroupID INTEGER,
    ForumName NVARCHAR(200),
    ForumDisplayName NVARCHAR(200),
    ForumDescription NTEXT,
    ForumOpen BIT,
    ForumModerated BIT,
    ForumDisplayEmails BIT,
    ForumRequireEmail BIT,
    ForumThreads INTEGER,
    ForumPosts INTEGER,
    ForumLastPostTime DATETIME,
    ForumLastPostUserName NVARCHAR(200),
    ForumAccess INTEGER
);
CREATE TABLE Forums_ForumPost (
    PostID INTEGER PRIMARY KEY AUTOINCREMENT,
    PostForumID INTEGER,
    PostParentID INTEGER,
    PostSubject NVARCHAR(200),
    PostText NTEXT,
    PostTime DATETIME,
    PostUserName NVARCHAR(200),
    PostUserMail NVARCHAR(200),
    PostApprovedByUserID INTEGER
);
CREATE TABLE COM_SKU (
    SKUID INTEGER PRIMARY KEY AUTOINCREMENT,
    SKUName NVARCHAR(200),
    SKUNumber NVARCHAR(200),
    SKUPrice FLOAT,
    SKUEnabled BIT,
    SKUDepartmentID INTEGER,
    SKUGUID UNIQUEIDENTIFIER
);
CREATE TABLE COM_TaxClass (
    TaxClassID INTEGER PRIMARY KEY AUTOINCREMENT,
    TaxClassName NVARCHAR(200),
    TaxClassDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Department (
    DepartmentID INTEGER PRIMARY KEY AUTOINCREMENT,
    DepartmentName NVARCHAR(200),
    DepartmentDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Currency (
    CurrencyID INTEGER PRIMARY KEY AUTOINCREMENT,
    CurrencyName NVARCHAR(200),
    CurrencyDisplayName NVARCHAR(200),
    CurrencyCode NVARCHAR(200),
    CurrencyFormatString NVARCHAR(200),
    CurrencyEnabled BIT,
    CurrencyIsMain BIT,
    CurrencyRoundTo INTEGER
);
CREATE TABLE COM_PaymentOption (
    PaymentOptionID INTEGER PRIMARY KEY AUTOINCREMENT,
    PaymentOptionName NVARCHAR(200),
    PaymentOptionDisplayName NVARCHAR(200),
    PaymentOptionEnabled BIT,
    PaymentOptionSiteID INTEGER,
    PaymentOptionPaymentGateUrl NVARCHAR(200)
);
CREATE TABLE COM_ShippingOption (
    ShippingOptionID INTEGER PRIMARY KEY AUTOINCREMENT,
    ShippingOptionName NVARCHAR(200),
    ShippingOptionDisplayName NVARCHAR(200),
    ShippingOptionEnabled BIT,
    ShippingOptionSiteID INTEGER,
    ShippingOptionCharge FLOAT
);
CREATE TABLE COM_Country (
    CountryID INTEGER PRIMARY KEY AUTOINCREMENT,
    CountryName NVARCHAR(200),
    CountryDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Customer (
    CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerUserID INTEGER,
    CustomerEnabled BIT,
    CustomerGUID UNIQUEIDENTIFIER,
    CustomerCompany NVARCHAR(200),
    CustomerOrganizationID NVARCHAR(200),
    CustomerFirstName NVARCHAR(200),
    CustomerLastName NVARCHAR(200),
    CustomerEmail NVARCHAR(200),
    CustomerPhone NVARCHAR(200),
    CustomerFax NVARCHAR(200),
    CustomerTaxRegistrationID NVARCHAR(200)
);
CREATE TABLE COM_Address (
    AddressID INTEGER PRIMARY KEY AUTOINCREMENT,
    AddressName NVARCHAR(200),
    AddressPersonalName NVARCHAR(200),
    AddressLine1 NVARCHAR(200),
    AddressLine2 NVARCHAR(200),
    AddressCity NVARCHAR(200),
    AddressZip NVARCHAR(200),
    AddressPhone NVARCHAR(200),
    AddressIsShipping BIT,
    AddressIsBilling BIT,
    AddressCountryID INTEGER,
    AddressCustomerID INTEGER
);
CREATE TABLE COM_OrderStatus (
    StatusID INTEGER PRIMARY KEY AUTOINCREMENT,
    StatusName NVARCHAR(200),
    StatusDisplayName NVARCHAR(200),
    StatusEnabled BIT
);
CREATE TABLE COM_Order (
    OrderID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderBillingAddressID INTEGER,
    OrderShippingAddressID INTEGER,
    OrderCurrencyID INTEGER,
    OrderCustomerID INTEGER,
    OrderTotalShipping FLOAT,
    OrderTotalPrice FLOAT,
    OrderTotalTax FLOAT,
    OrderStatusID INTEGER,
    OrderDate DATETIME,
    OrderCompletedByUserID INTEGER,
    OrderSiteID INTEGER,
    OrderPaymentOptionID INTEGER,
    OrderShippingOptionID INTEGER
);
CREATE TABLE COM_OrderItem (
    OrderItemID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderItemOrderID INTEGER,
    OrderItemSKUID INTEGER,
    OrderItemSKUName NVARCHAR(200),
    OrderItemUnitCount INTEGER,
    OrderItemUnitPrice FLOAT
);
CREATE TABLE COM_SKUTaxClasses (
    SKUID INTEGER NOT NULL,
    TaxClassID INTEGER NOT NULL,
    PRIMARY KEY (SKUID, TaxClassID)
);
CREATE TABLE Newsletter_EmailTemplate (
    TemplateID INTEGER PRIMARY KEY AUTOINCREMENT,
    TemplateName NVARCHAR(200),
    TemplateDisplayName NVARCHAR(200),
    TemplateSiteID INTEGER,
    TemplateType NVARCHAR(200),
    TemplateHeader NTEXT,
    TemplateBody NTEXT,
    TemplateFooter NTEXT
);
CREATE TABLE Newsletter_Newsletter (
    NewsletterID INTEGER PRIMARY KEY AUTOINCREMENT,
    NewsletterName NVARCHAR(200),
    NewsletterDisplayName NVARCHAR(200),
    NewsletterGUID UNIQUEIDENTIFIER,
    NewsletterSiteID INTEGER,
    NewsletterType NVARCHAR(200),
    NewsletterSubscriptionTemplateID INTEGER,
    NewsletterUnsubscriptionTemplateID INTEGER,
    NewsletterTemplateID INTEGER,
    NewsletterSenderName NVARCHAR(200),
    NewsletterSenderEmail NVARCHAR(200)
);
CREATE TABLE Newsletter_NewsletterIssue (
    IssueID INTEGER PRIMARY KEY AUTOINCREMENT,
    IssueNewsletterID INTEGER,
    IssueTemplateID INTEGER,
    IssueSubject NVARCHAR(200),
    IssueText NTEXT,
    IssueSentEmails INTEGER,
    IssueUnsubscribed INTEGER,
    IssueMailoutTime DATETIME
);
CREATE TABLE Newsletter_Subscriber (
    SubscriberID INTEGER PRIMARY KEY AUTOINCREMENT,
    SubscriberEmail NVARCHAR(200),
    SubscriberFirstName NVARCHAR(200),
    SubscriberLastName NVARCHAR(200),
    SubscriberGUID UNIQUEIDENTIFIER,
    SubscriberSiteID INTEGER
);
CREATE TABLE Newsletter_SubscriberNewsletter (
    SubscriberID INTEGER NOT NULL,
    NewsletterID INTEGER NOT NULL,
    SubscribedWhen DATETIME,
    PRIMARY KEY (SubscriberID, NewsletterID)
);
