/*
 * Checks what one migration of the sample source writes into the target: page templates and their
 * files, inline controls, document types with their tables, icons, permissions and default
 * queries, menu item and file forms, transformations, allowed child classes and the site
 * stylesheet. ClassesTests receives one MigratedSample through xUnit's class fixture, so the
 * migration runs once and every fact only reads the target database and folders. A fact that
 * changed the target would therefore affect the facts that run after it. ClassesBranchTests
 * instead builds its own TestEnvironment, alters source and target before migrating, and checks
 * how MigrateClasses handles a taken table name, a taken class name and a coupled type without a
 * form.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using CMS.SettingsProvider;
using Xunit;

namespace MigrationToolkit.Tests
{
    /// <summary>The sample source migrated once into a fresh target.</summary>
    public class MigratedSample : IDisposable
    {
        /// <summary>
        /// Created together with the fixture, so the environment exists before the constructor
        /// migrates into it.
        /// </summary>
        public TestEnvironment Env = new TestEnvironment();
        /// <summary>
        /// xUnit calls this constructor once, before the first fact of ClassesTests; if Migrate
        /// throws, every fact of the class fails.
        /// </summary>
        public MigratedSample() { Env.Migrate(); }
        public void Dispose() { Env.Dispose(); }
    }


    /// <summary>Document types, page templates, user controls, transformations, queries, stylesheet.</summary>
    public class ClassesTests : IClassFixture<MigratedSample>
    {
        /// <summary>
        /// Borrowed from the shared fixture and never disposed here; the fixture's Dispose removes
        /// it after the last fact.
        /// </summary>
        private readonly TestEnvironment env;

        public ClassesTests(MigratedSample sample) { env = sample.Env; }

        /// <summary>The first column of the rows, joined by ",".</summary>
        private string Rows(string sql, params object[] values)
        {
            // Reads only column 0 of each row and converts it with Convert.ToString, which turns
            // DBNull into an empty string; a result with no rows also gives an empty string. Two
            // rows "a" and "b" give "a,b". Rows keep the query's order, so any query compared in
            // full needs an ORDER BY.
            return string.Join(",", env.Target(sql, values).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
        }

        /// <summary>
        /// Used to compare copied files byte for byte; a missing file throws and fails the fact.
        /// </summary>
        private byte[] Bytes(string root, string path) { return File.ReadAllBytes(Path.Combine(root, path)); }

        [Fact]
        public void PageTemplatesGoIntoTheSiteCategoryWithTheirFiles()
        {
            // The file path combines ~/CMSTemplates/, the site folder and the source's own
            // relative path. Inner joins drop any template that lacks a category or a site
            // binding, and ORDER BY 1 sorts on the whole concatenated text, which puts home before
            // text.
            Assert.Equal("testsite.home Home page Test site testsite ~/CMSTemplates/testsite/CMSTemplates/home.aspx,testsite.text Text page Test site testsite ~/CMSTemplates/testsite/CMSTemplates/text.aspx",
                Rows("SELECT PageTemplateCodeName || ' ' || PageTemplateDisplayName || ' ' || CategoryDisplayName || ' ' || SiteName || ' ' || PageTemplateFileName FROM CMS_PageTemplate JOIN CMS_PageTemplateCategory ON PageTemplateCategoryID = CategoryID JOIN CMS_PageTemplateSite USING (PageTemplateID) JOIN CMS_Site USING (SiteID) ORDER BY 1"));
            // The code-behind file must be copied unchanged into the site's folder under
            // CMSTemplates.
            Assert.Equal(Bytes(env.SourceFolder, "CMSTemplates/text.aspx.cs"), Bytes(env.TargetFolder, "CMSTemplates/testsite/CMSTemplates/text.aspx.cs"));
        }

        [Fact]
        public void UserControlsBecomeInlineControlsOfTheSite()
        {
            // The inner join with CMS_InlineControlSite means this passes only if the control is
            // also bound to a site.
            Assert.Equal("Clock", Rows("SELECT ControlDisplayName FROM CMS_InlineControl JOIN CMS_InlineControlSite USING (ControlID) WHERE ControlName = 'Clock'"));
            Assert.True(File.Exists(Path.Combine(env.TargetFolder, "CMSInlineControls/Clock.ascx")));
        }

        [Fact]
        public void NewDocumentTypesGetTableIconPermissionsSiteAndQueries()
        {
            // Rows[0] throws if the document type was not created, which fails the fact before any
            // assertion runs.
            DataRow ci = env.Target("SELECT * FROM CMS_Class WHERE ClassName = 'custom.article'").Rows[0];
            Assert.Equal("True True True ~/CMSDesk/Content/article.aspx", ci["ClassIsDocumentType"] + " " + ci["ClassIsCoupledClass"] + " " + ci["ClassUsesVersioning"] + " " + ci["ClassEditingPageURL"]);
            Assert.Equal("ArticleID,ArticleTitle,ArticleText,ArticleImage,ArticleDate", Rows("SELECT name FROM pragma_table_info('CUSTOM_Article')"));
            // The XML schema stored on the class must name the primary key field.
            Assert.Contains("<xs:field xpath=\"ArticleID\"", (string)ci["ClassXmlSchema"]);
            // Only requires at least one permission on the new class; Rows returns the count as
            // text, so zero shows as "0".
            Assert.NotEqual("0", Rows("SELECT COUNT(*) FROM CMS_Permission WHERE ClassID = @p0", ci["ClassID"]));
            // The LIKE filter leaves out built-in classes bound to the site; both custom types
            // must be bound to testsite.
            Assert.Equal("custom.article,custom.folder", Rows("SELECT ClassName FROM CMS_ClassSite JOIN CMS_Class USING (ClassID) JOIN CMS_Site USING (SiteID) WHERE SiteName = 'testsite' AND ClassName LIKE 'custom.%' ORDER BY 1"));
            string icons = Path.Combine(env.TargetFolder, "App_Themes/Default/Images/CMSDesk/Icons");
            // The icon file is named after the class with the dot turned into an underscore, so
            // custom.article.gif becomes custom_article.gif in the theme folder.
            Assert.Equal(Bytes(env.SourceFolder, "CMSDesk/Design/Icons/custom.article.gif"), Bytes(icons, "custom_article.gif"));
            // A type without a table: the default container icon, no table queries
            Assert.Equal(Bytes(icons, "defaultcontainer.gif"), Bytes(icons, "custom_folder.gif"));
            // The table-less type receives only these three tree and selection queries; queries
            // that use a table, such as insert or select, must be absent.
            Assert.Equal("searchtree,selectdocuments,selectversions", Rows("SELECT QueryName FROM CMS_Query JOIN CMS_Class ON QueryClassID = ClassID WHERE ClassName = 'custom.folder' ORDER BY 1"));

            // Default queries are SQL that the target runs (those without parameters are tried)
            DataTable queries = env.Target("SELECT QueryName, QueryText FROM CMS_Query WHERE QueryClassID = @p0 ORDER BY QueryName", ci["ClassID"]);
            // Nine queries, sorted by name, including selectall and selectlatest, which the later
            // fact traces to the source.
            Assert.Equal("delete,insert,searchtree,select,selectall,selectdocuments,selectlatest,selectversions,update", string.Join(",", queries.Rows.Cast<DataRow>().Select(r => r[0])));
            // Queries that contain @ are skipped because no values are bound to them; every other
            // query is run as it stands, and any exception from Target fails the fact.
            foreach (DataRow q in queries.Rows.Cast<DataRow>().Where(r => !((string)r[1]).Contains("@")))
            {
                env.Target((string)q[1]);
            }
        }

        [Fact]
        public void MenuItemAndFileTypesAreCombinedWithTheSourceForms()
        {
            // Excluded columns (MenuItemCaption) stay out
            Assert.Equal("MenuItemTeaser", Rows("SELECT name FROM pragma_table_info('CMS_MenuItem') WHERE name IN ('MenuItemTeaser', 'MenuItemCaption')"));
            // Checks only that FileDescription is among CMS_File's columns, wherever it appears in
            // the joined list.
            Assert.Contains("FileDescription", Rows("SELECT name FROM pragma_table_info('CMS_File')"));
            // In SQLite, instr(...) > 0 yields 1 when the form definition mentions MenuItemTeaser;
            // the node name source must also read MenuItemName.
            Assert.Equal("MenuItemName 1", Rows("SELECT ClassNodeNameSource || ' ' || (instr(ClassFormDefinition, 'MenuItemTeaser') > 0) FROM CMS_Class WHERE ClassName = 'cms.menuitem'"));
        }

        [Fact]
        public void TransformationsOfBothKindsBelongToTheirType()
        {
            // The CASE adds code only for ascx transformations, so the xslt entry shows just its
            // name and type. The ascx code keeps its trailing newline.
            Assert.Equal("preview ascx <h2><%# Eval(\"ArticleTitle\") %></h2>\n,rss xslt", Rows("SELECT TransformationName || ' ' || TransformationType || CASE TransformationType WHEN 'ascx' THEN ' ' || TransformationCode ELSE '' END FROM CMS_Transformation JOIN CMS_Class ON TransformationClassID = ClassID WHERE ClassName = 'custom.article' ORDER BY 1"));
        }

        [Fact]
        public void SourceQueriesAreAddedWhereTheTargetLacksThem()
        {
            // @p0 takes the query name, so both checks below can use the same statement.
            string sql = "SELECT QueryText FROM CMS_Query JOIN CMS_Class ON QueryClassID = ClassID WHERE ClassName = 'custom.article' AND QueryName = @p0";
            Assert.Equal("SELECT * FROM CUSTOM_Article ORDER BY ArticleDate DESC", Rows(sql, "selectlatest"));
            Assert.Equal("SELECT * FROM [CUSTOM_Article]", Rows(sql, "selectall"));
        }

        [Fact]
        public void AllowedChildClassesAreCarried()
        {
            // lower() keeps the comparison independent of the case of class names, and ORDER BY 1
            // sorts the parent>child pairs as text.
            Assert.Equal("cms.menuitem>cms.menuitem,cms.menuitem>custom.article,cms.root>cms.menuitem,custom.folder>cms.file",
                Rows("SELECT lower(p.ClassName || '>' || c.ClassName) FROM CMS_AllowedChildClass JOIN CMS_Class p ON ParentClassID = p.ClassID JOIN CMS_Class c ON ChildClassID = c.ClassID ORDER BY 1"));
        }

        [Fact]
        public void MainStylesheetBecomesTheSiteDefault()
        {
            // The joins require the stylesheet to be bound to the site and also set as that site's
            // default. Its text must match main.css exactly, and if several stylesheets matched,
            // Rows would join them with commas.
            Assert.Equal(File.ReadAllText(Path.Combine(env.SourceFolder, "main.css")), Rows("SELECT StylesheetText FROM CMS_CssStylesheet JOIN CMS_CssStylesheetSite s USING (StylesheetID) JOIN CMS_Site ON SiteDefaultStylesheetID = StylesheetID AND CMS_Site.SiteID = s.SiteID WHERE StylesheetName = 'testsite'"));
        }
    }


    /// <summary>Branches of MigrateClasses, on a target of their own.</summary>
    public class ClassesBranchTests
    {
        [Fact]
        public void TakenNamesGetNewOnesAndACoupledTypeWithoutFormStopsTheStep()
        {
            // Uses its own target and disposes it, because this migration is made to fail partway
            // and leaves the target half migrated.
            using (TestEnvironment e = new TestEnvironment())
            {
                // Takes the name CUSTOM_Article in the target before migrating, so the article
                // type has to choose another table name.
                SqlHelperClass.GetConnection().ExecuteNonQuery("CREATE TABLE CUSTOM_Article (X INTEGER)", null);
                // Creates a metadata folder whose settings.config gives a table name but no form
                // definition.
                string meta = Directory.CreateDirectory(Path.Combine(e.SourceFolder, "CMSDesk/Metadata/custom/broken")).FullName;
                File.WriteAllText(Path.Combine(meta, "settings.config"), "<settings><add key=\"tablename\" value=\"CUSTOM_Broken\" /></settings>");
                // Adds two source classes: CMS.ACL, whose name collides with an existing class,
                // and custom.broken, the coupled type that has no form.
                e.ExecuteSource("INSERT INTO CMS_Class VALUES (6, 'CMS.ACL', 'ACL page', 0, 0, NULL), (7, 'custom.broken', 'Broken', 1, 0, NULL)");

                // ThrowsAny accepts any exception type. Classes migrated before the failure remain
                // in the target, and the checks below depend on that.
                Assert.Contains("Missing XML form definition for document type 'custom.broken'", Assert.ThrowsAny<Exception>(() => e.Migrate()).Message);
                // The table name is taken: the type gets a unique one; a non-document class name gets "Doc"
                Assert.Equal("custom_article_1", e.Target("SELECT ClassTableName FROM CMS_Class WHERE ClassName = 'custom.article'").Rows[0][0]);
                // COUNT comes back as a 64-bit value, hence 1L; the renamed table still receives
                // the columns from the form.
                Assert.Equal(1L, e.Target("SELECT COUNT(*) FROM pragma_table_info('custom_article_1') WHERE name = 'ArticleTitle'").Rows[0][0]);
                // Sorted by name in descending order, so CMS.ACLDoc comes first as a document type
                // and CMS.ACL follows as a non-document class.
                Assert.Equal("True False", string.Join(" ", e.Target("SELECT ClassIsDocumentType FROM CMS_Class WHERE ClassName IN ('CMS.ACLDoc', 'CMS.ACL') ORDER BY ClassName DESC").Rows.Cast<DataRow>().Select(r => r[0])));
            }
        }
    }
}
