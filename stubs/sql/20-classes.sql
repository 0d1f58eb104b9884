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
