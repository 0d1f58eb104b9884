-- Sample source (CMS 1.9a) database: classes and allowed child classes.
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
