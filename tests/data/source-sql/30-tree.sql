-- Sample CMS 1.9a source database, part 30: the content tree (nodes, the joined view, coupled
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
