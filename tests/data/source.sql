-- Database of the sample CMS 1.9a source project (tests/data/source); TestEnvironment runs it.

-- Users, roles, resources, permissions, relationship
-- names, cultures and applications. CMS_RolePermission rows here use resource permissions only
-- (the join to CMS_Class finds nothing for them); the newsletter Modify one maps to three.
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
  (3, 'e-commerce', 'E-commerce', NULL, 0), (4, 'cms.tools', 'Tools', NULL, 0), (5, 'custom.reports', 'Reports', '~/reports/default.aspx', 1),
  (6, 'cms.newsletter', 'Newsletters', NULL, 0);
INSERT INTO CMS_Permission VALUES (1, 'Read', 'Read', NULL, 1), (2, 'Publish', 'Publish', NULL, 2), (3, 'Modify', 'Modify', NULL, 3),
  (4, 'Read', 'Read', NULL, 4), (5, 'View', 'View', NULL, 5), (6, 'Modify', 'Modify', NULL, 6);
INSERT INTO CMS_RolePermission VALUES (2, 1), (2, 2), (3, 3), (3, 4), (3, 5), (3, 6);
INSERT INTO CMS_RelationshipName VALUES (1, 'isrelatedto', 'Is related to'), (2, 'ispartof', 'Is part of');
INSERT INTO CMS_Culture VALUES (1, 'en-US', 'English'), (2, 'cs-CZ', 'Czech');
INSERT INTO CMS_Application VALUES (1, 'cms.reports', 'Reports', '~/reports/default.aspx');

-- Classes and allowed child classes.
CREATE TABLE CMS_Class (
    ClassID INTEGER PRIMARY KEY,
    ClassName NVARCHAR(100) NOT NULL,
    ClassDisplayName NVARCHAR(100),
    IsCoupledClass BIT NOT NULL DEFAULT 0,
    UseVersioning BIT NOT NULL DEFAULT 0,
    WorkflowID INTEGER
);
INSERT INTO CMS_Class VALUES (1, 'cms.root', 'Root', 0, 0, NULL);
INSERT INTO CMS_Class VALUES (2, 'cms.menuitem', 'Page (menu item)', 1, 1, NULL);
INSERT INTO CMS_Class VALUES (3, 'cms.file', 'File', 1, 0, NULL);
INSERT INTO CMS_Class VALUES (4, 'custom.article', 'Article', 1, 1, NULL);
INSERT INTO CMS_Class VALUES (5, 'custom.folder', 'Folder', 0, 0, NULL);

CREATE TABLE CMS_AllowedChildClasses (ParentClassID INTEGER NOT NULL, ChildClassID INTEGER NOT NULL);
INSERT INTO CMS_AllowedChildClasses VALUES (1, 2);
INSERT INTO CMS_AllowedChildClasses VALUES (2, 2);
INSERT INTO CMS_AllowedChildClasses VALUES (2, 4);
INSERT INTO CMS_AllowedChildClasses VALUES (5, 3);

-- The content tree (nodes, the joined view, coupled
-- tables of menu items, files and articles), versions, ACLs, relationships and workflows.
-- /home/readme.txt has no FileBinary: its bytes are in Files/home/readme.txt/readme.txt.
CREATE TABLE CMS_Tree (NodeID INTEGER PRIMARY KEY, AliasPath NVARCHAR(450) NOT NULL, NodeLevel INTEGER NOT NULL, ParentNodeID INTEGER,
  ClassID INTEGER NOT NULL, ForeignKeyValue INTEGER, ACLID INTEGER, NodeAlias NVARCHAR(50), NodeName NVARCHAR(100),
  PublishFrom DATETIME, PublishTo DATETIME, UrlPath NVARCHAR(450), ModifiedWhen DATETIME, CreatedWhen DATETIME, WorkflowStepID INTEGER,
  CheckedOutVersionHistoryID INTEGER, PublishedVersionHistoryID INTEGER, CheckedOutByUserID INTEGER, CheckedOutWhen DATETIME);
CREATE VIEW View_CMS_Tree_Joined AS SELECT CMS_Tree.*, CMS_Class.ClassName FROM CMS_Tree INNER JOIN CMS_Class ON CMS_Class.ClassID = CMS_Tree.ClassID;
CREATE TABLE CMS_MenuItem (MenuItemID INTEGER PRIMARY KEY, MenuItemName NVARCHAR(100), MenuItemCaption NVARCHAR(100), MenuItemTeaser NTEXT,
  MenuItemOrder INTEGER, MenuItemPageTemplate NVARCHAR(450), MenuItemPageTitle NVARCHAR(450), MenuItemShowInSiteMap BIT);
CREATE TABLE CMS_File (FileID INTEGER PRIMARY KEY, FileName NVARCHAR(100), FileExtension NVARCHAR(10), FileMimeType NVARCHAR(100),
  FileSize INTEGER, FileBinary IMAGE, FileDescription NTEXT);
CREATE TABLE CUSTOM_Article (ArticleID INTEGER PRIMARY KEY, ArticleTitle NVARCHAR(200), ArticleText NTEXT, ArticleImage NVARCHAR(400), ArticleDate DATETIME);
CREATE TABLE CMS_VersionHistory (VersionHistoryID INTEGER PRIMARY KEY, NodeID INTEGER, NodeXML NTEXT, ModifiedByUserID INTEGER, ModifiedWhen DATETIME,
  VersionNumber NVARCHAR(50), VersionComment NTEXT, ToBePublished BIT, PublishFrom DATETIME, PublishTo DATETIME, WasPublishedFrom DATETIME, WasPublishedTo DATETIME);
CREATE TABLE CMS_ACL (ACLID INTEGER PRIMARY KEY, InheritedACLs NVARCHAR(450));
CREATE TABLE CMS_ACLItem (ACLItemID INTEGER PRIMARY KEY, ACLID INTEGER NOT NULL, UserID INTEGER, RoleID INTEGER, Allowed INTEGER, Denied INTEGER,
  LastModified DATETIME, LastModifiedByUserID INTEGER);
CREATE TABLE CMS_Relationship (LeftNodeID INTEGER NOT NULL, RightNodeID INTEGER NOT NULL, RelationshipNameID INTEGER NOT NULL);
CREATE TABLE CMS_Workflow (WorkflowID INTEGER PRIMARY KEY, WorkflowName NVARCHAR(450) NOT NULL, WorkflowDisplayName NVARCHAR(450));
CREATE TABLE CMS_WorkflowStep (StepID INTEGER PRIMARY KEY, StepName NVARCHAR(440) NOT NULL, StepDisplayName NVARCHAR(450), StepOrder INTEGER, WorkflowID INTEGER NOT NULL);
CREATE TABLE CMS_WorkflowStepRoles (StepID INTEGER NOT NULL, RoleID INTEGER NOT NULL);

INSERT INTO CMS_Tree VALUES
  (1, '/home', 1, NULL, 2, 1, 1, 'home', 'Home', NULL, NULL, NULL, '2007-03-01 10:00:00', '2007-01-01 10:00:00', NULL, NULL, NULL, NULL, NULL),
  (2, '/home/sub', 2, 1, 2, 2, 2, 'sub', 'Sub', NULL, NULL, '/sub-page', '2007-03-02 10:00:00', '2007-01-02 10:00:00', 3, 2, 1, 3, '2007-03-02 11:00:00'),
  (3, '/home/logo.png', 2, 1, 3, 1, NULL, 'logo.png', 'logo.png', NULL, NULL, NULL, '2007-03-03 10:00:00', '2007-01-03 10:00:00', NULL, NULL, 3, NULL, NULL),
  (4, '/home/readme.txt', 2, 1, 3, 2, NULL, 'readme.txt', 'readme.txt', NULL, NULL, NULL, '2007-03-04 10:00:00', '2007-01-04 10:00:00', NULL, NULL, NULL, NULL, NULL),
  (5, '/home/article', 2, 1, 4, 1, NULL, 'article', 'Article', NULL, NULL, NULL, '2007-03-05 10:00:00', '2007-01-05 10:00:00', NULL, NULL, NULL, NULL, NULL),
  (6, '/members', 1, NULL, 5, NULL, NULL, 'members', 'Members', NULL, NULL, NULL, '2007-03-06 10:00:00', '2007-01-06 10:00:00', NULL, NULL, NULL, NULL, NULL);
INSERT INTO CMS_MenuItem VALUES
  (1, 'Home', 'Home caption', 'Welcome', 1, '~/CMSTemplates/home.aspx', 'Home title', 1),
  (2, 'Sub', 'Sub caption', 'Sub teaser', 2, NULL, 'Sub title', 0);
INSERT INTO CMS_File VALUES
  (1, 'logo.png', 'png', 'image/png', 73, X'89504e470d0a1a0a0000000d49484452000000030000000208020000001216f14d000000104944415478da63f8cfc000410c70160041d205fb6ff116c70000000049454e44ae426082', 'Logo'),
  (2, 'readme.txt', 'txt', 'text/plain', 9, NULL, NULL);
INSERT INTO CUSTOM_Article VALUES (1, 'Article', 'Text', '/home/logo.png', '2007-02-01 00:00:00');
INSERT INTO CMS_VersionHistory VALUES
  (1, 2, '<NewDataSet><Table><NodeName>Sub</NodeName><MenuItemName>Sub</MenuItemName><MenuItemTeaser>Teaser 1</MenuItemTeaser></Table></NewDataSet>', 1, '2007-03-01 12:00:00', '1', 'First', 0, NULL, NULL, '2007-03-01 12:00:00', NULL),
  (2, 2, '<NewDataSet><Table><NodeName>Sub</NodeName><MenuItemName>Sub</MenuItemName><MenuItemTeaser>Teaser 2</MenuItemTeaser></Table></NewDataSet>', 3, '2007-03-02 12:00:00', '2', 'Second', 1, NULL, NULL, NULL, NULL),
  (3, 3, '<NewDataSet><Table><FileName>logo.png</FileName><FileExtension>png</FileExtension><FileMimeType>image/png</FileMimeType><FileSize>73</FileSize><FileBinary>iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR42mP4z8AAQQxwFgBB0gX7b/EWxwAAAABJRU5ErkJggg==</FileBinary></Table></NewDataSet>', 1, '2007-03-03 12:00:00', '1', NULL, 0, NULL, NULL, '2007-03-03 12:00:00', NULL);
INSERT INTO CMS_ACL VALUES (1, ''), (2, '1');
INSERT INTO CMS_ACLItem VALUES (1, 1, NULL, 2, 1, 0, '2007-01-01 00:00:00', 1), (2, 2, 3, NULL, 3, 0, '2007-01-01 00:00:00', 1);
INSERT INTO CMS_Relationship VALUES (5, 2, 1);
-- The custom step follows "published" here: the migration moves published just before archived.
INSERT INTO CMS_Workflow VALUES (1, 'approval', 'Approval');
INSERT INTO CMS_WorkflowStep VALUES (1, 'edit', 'Edit', 1, 1), (2, 'published', 'Published', 2, 1), (3, 'review', 'Review', 3, 1), (4, 'archived', 'Archived', 4, 1);
INSERT INTO CMS_WorkflowStepRoles VALUES (3, 3);

-- A BizForm and its data, forums, e-commerce, newsletters.
-- The newsletter and its issue are documents (CMS_Tree, above) of classes without coupled data here.
CREATE TABLE CMS_Form (FormID INTEGER PRIMARY KEY, FormName NVARCHAR NOT NULL, FormDisplayName NVARCHAR,
  FormTableName NVARCHAR, FormSendToEmail NVARCHAR, FormSendFromEmail NVARCHAR, FormItems INTEGER,
  FormReportFields NVARCHAR, FormRedirectToUrl NVARCHAR, FormDisplayText NVARCHAR, FormClearAfterSave BIT);
CREATE TABLE Form_ContactUs (ContactUsID INTEGER PRIMARY KEY, FullName NVARCHAR, Email NVARCHAR, Message NTEXT);
CREATE TABLE CMSForum_ForumGroup (GroupID INTEGER PRIMARY KEY, GroupCodeName NVARCHAR, GroupDisplayName NVARCHAR, GroupDescription NTEXT);
CREATE TABLE CMSForum_Forum (ForumID INTEGER PRIMARY KEY, ForumGroupID INTEGER, ForumCodeName NVARCHAR, ForumDisplayName NVARCHAR,
  ForumDescription NTEXT, ForumOpen BIT, ForumModerated BIT, ForumDisplayEmails BIT, ForumRequireEmail BIT, ForumThreads INTEGER,
  ForumPosts INTEGER, ForumLastPostTime DATETIME, ForumLastPostUsername NVARCHAR);
CREATE TABLE CMSForum_ForumPost (PostID INTEGER PRIMARY KEY, PostForumID INTEGER, ParentPostID INTEGER, PostSubject NVARCHAR,
  PostText NTEXT, PostTime DATETIME, PostUserName NVARCHAR, PostUserEmail NVARCHAR, PostApprovedByUserID INTEGER);
CREATE TABLE COM_Product (ProductID INTEGER PRIMARY KEY, ProductName NVARCHAR, ProductCode NVARCHAR, ProductPrice FLOAT,
  ProductIsActive BIT, ProductVATRate FLOAT);
CREATE TABLE COM_Customer (CustomerID INTEGER PRIMARY KEY, CustomerUserID INTEGER, CustomerCompany NVARCHAR, CustomerCompanyID NVARCHAR,
  CustomerFirstName NVARCHAR, CustomerLastName NVARCHAR, CustomerEmail NVARCHAR, CustomerPhone NVARCHAR,
  CustomerFax NVARCHAR, CustomerVATID NVARCHAR);
CREATE TABLE COM_Address (AddressID INTEGER PRIMARY KEY, CustomerID INTEGER, AddressName NVARCHAR, AddressLine1 NVARCHAR,
  AddressLine2 NVARCHAR, AddressCity NVARCHAR, AddressZip NVARCHAR, DeliveryPhone NVARCHAR, AddressCountryID INTEGER);
CREATE TABLE COM_Country (CountryID INTEGER PRIMARY KEY, CountryName NVARCHAR);
CREATE TABLE COM_OrderStatus (StatusOrderID INTEGER PRIMARY KEY, StatusOrderCodeName NVARCHAR, StatusOrderDisplayName NVARCHAR,
  StatusOrderIsClosed BIT);
CREATE TABLE COM_Order (OrderID INTEGER PRIMARY KEY, CustomerID INTEGER, OrderCustomerAddressID INTEGER, OrderShippingAddressID INTEGER,
  OrderStatusID INTEGER, OrderDate DATETIME, TotalShipping FLOAT, TotalPrice FLOAT, TotalVAT FLOAT, CompletedByUserID INTEGER);
CREATE TABLE COM_OrderItem (OrderItemID INTEGER PRIMARY KEY, OrderID INTEGER, ProductID INTEGER, ProductName NVARCHAR, Units FLOAT,
  UnitPrice FLOAT);
CREATE TABLE Newsletter_Newsletter (NewsletterID INTEGER PRIMARY KEY, NewsletterName NVARCHAR,
  NewsletterConfirmationText NTEXT, NewsletterUnsubscriptionText NTEXT);
CREATE TABLE Newsletter_NewsletterIssue (NewsletterIssueID INTEGER PRIMARY KEY, NewsletterSubject NVARCHAR, NewsletterBody NTEXT,
  NewsletterSentEmails INTEGER, NewsletterUnsubscriptions INTEGER, NewsletterReleaseDate DATETIME);
CREATE TABLE Newsletter_Subscriber (SubscriberID INTEGER PRIMARY KEY, SubscriberEmail NVARCHAR, SubscriberFirstName NVARCHAR,
  SubscriberLastName NVARCHAR);
CREATE TABLE Newsletter_Subscriptions (SubscriberID INTEGER NOT NULL, NewsletterID INTEGER NOT NULL);

INSERT INTO CMS_Form VALUES (1, 'ContactUs', 'Contact us', 'Form_ContactUs', 'sales@example.com', 'web@example.com', 2,
  'FullName;Email', '', 'Thank you.', 1);
INSERT INTO Form_ContactUs VALUES (1, 'Ann Lee', 'ann@example.com', 'Call me'), (2, 'Bob Ray', 'bob@example.com', 'Price list?');
INSERT INTO CMSForum_ForumGroup VALUES (1, 'support', 'Support', 'Help forums');
INSERT INTO CMSForum_Forum VALUES (1, 1, 'general', 'General', 'Anything', 1, 0, 1, 0, 1, 2, '2007-03-02 10:00:00', 'jsmith');
INSERT INTO CMSForum_ForumPost VALUES (1, 1, NULL, 'Hello', 'First post', '2007-03-01 09:00:00', 'jsmith', 'john@example.com', 1),
  (2, 1, 1, 'Re: Hello', 'A reply', '2007-03-02 10:00:00', 'Guest', 'guest@example.com', NULL);
INSERT INTO COM_Product VALUES (1, 'Coffee', 'CF-1', 10.5, 1, 19), (2, 'Tea', 'TE-1', 4, 1, 5);
INSERT INTO COM_Country VALUES (1, 'Germany'), (2, 'Austria');
INSERT INTO COM_Customer VALUES (1, 3, '', '', 'John', 'Smith', 'john@example.com', '111', '', 'DE1'),
  (2, NULL, 'Acme Ltd', 'AC-9', 'Mary', 'Major', 'mary@acme.example', '222', '333', 'AT2');
INSERT INTO COM_Address VALUES (1, 1, 'Home', 'Main St 1', '', 'Berlin', '10115', '111', 1),
  (2, 2, 'Office', 'Ring 5', 'Floor 2', 'Vienna', '1010', '222', 2);
INSERT INTO COM_OrderStatus VALUES (1, 'shipped', 'Shipped', 1), (2, 'new', 'New', 0);
INSERT INTO COM_Order VALUES (1, 2, 2, 2, 1, '2007-04-01 12:00:00', 5.5, 30.5, 4.25, 1);
INSERT INTO COM_OrderItem VALUES (1, 1, 1, 'Coffee', 2, 10.5), (2, 1, 2, 'Tea', 2.5, 4);
INSERT INTO CMS_Class VALUES (20, 'CMS.Newsletter', 'Newsletter', 0, 0, NULL), (21, 'CMS.NewsletterIssue', 'Newsletter issue', 0, 0, NULL);
INSERT INTO CMS_Tree (NodeID, AliasPath, NodeLevel, ParentNodeID, ClassID, ForeignKeyValue, NodeAlias, NodeName, ModifiedWhen, CreatedWhen) VALUES
  (20, '/news', 1, NULL, 5, NULL, 'news', 'News', '2007-05-01', '2007-05-01'),
  (21, '/news/weekly', 2, 20, 20, 1, 'weekly', 'Weekly', '2007-05-01', '2007-05-01'),
  (22, '/news/weekly/issue-1', 3, 21, 21, 1, 'issue-1', 'Issue 1', '2007-05-01', '2007-05-01');
INSERT INTO Newsletter_Newsletter VALUES (1, 'Weekly news', 'You are subscribed.', 'You are unsubscribed.');
INSERT INTO Newsletter_NewsletterIssue VALUES (1, 'Issue 1', '<p>Hello readers</p>', 2, 1, '2007-05-01 08:00:00');
INSERT INTO Newsletter_Subscriber VALUES (1, 'ann@example.com', 'Ann', 'Lee'), (2, 'bob@example.com', 'Bob', 'Ray');
INSERT INTO Newsletter_Subscriptions VALUES (1, 1), (2, 1);
