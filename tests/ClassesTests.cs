using System;
using System.Data;
using System.IO;
using System.Linq;
using CMS.SettingsProvider;
using Xunit;

namespace MigrationToolkit.Tests
{
    /// <summary>The sample source migrated once into a fresh target; the tests read the results.</summary>
    public class MigratedSample : IDisposable
    {
        public TestEnvironment Env = new TestEnvironment();
        public MigratedSample() { Env.Migrate(); }
        public void Dispose() { Env.Dispose(); }
    }


    /// <summary>Document types, page templates, user controls, transformations, queries and the stylesheet (issue 6).</summary>
    public class ClassesTests : IClassFixture<MigratedSample>
    {
        private readonly TestEnvironment env;

        public ClassesTests(MigratedSample sample) { env = sample.Env; }

        private object Scalar(string sql, params object[] values)
        {
            DataTable dt = env.Target(sql, values);
            return (dt.Rows.Count > 0) ? dt.Rows[0][0] : null;
        }

        private string[] Columns(string table)
        {
            return env.Target("PRAGMA table_info(" + table + ")").Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToArray();
        }

        private string Target(string path) { return Path.Combine(env.TargetFolder, path); }

        [Fact]
        public void PageTemplatesGoIntoTheSiteCategoryWithTheirFiles()
        {
            DataTable dt = env.Target("SELECT * FROM CMS_PageTemplate JOIN CMS_PageTemplateCategory ON PageTemplateCategoryID = CategoryID JOIN CMS_PageTemplateSite USING (PageTemplateID) JOIN CMS_Site USING (SiteID) ORDER BY PageTemplateCodeName");
            Assert.Equal(new[] { "testsite.home", "testsite.text" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["PageTemplateCodeName"]));
            Assert.Equal("Test site", dt.Rows[0]["CategoryDisplayName"]);
            Assert.Equal("testsite", dt.Rows[0]["SiteName"]);
            Assert.Equal("Home page", dt.Rows[0]["PageTemplateDisplayName"]);
            Assert.Equal("~/CMSTemplates/testsite/CMSTemplates/home.aspx", dt.Rows[0]["PageTemplateFileName"]);
            Assert.True(File.Exists(Target("CMSTemplates/testsite/CMSTemplates/home.aspx")));
            Assert.Equal(File.ReadAllText(Path.Combine(env.SourceFolder, "CMSTemplates/text.aspx.cs")), File.ReadAllText(Target("CMSTemplates/testsite/CMSTemplates/text.aspx.cs")));
        }

        [Fact]
        public void UserControlsBecomeInlineControlsOfTheSite()
        {
            Assert.Equal("Clock", Scalar("SELECT ControlDisplayName FROM CMS_InlineControl JOIN CMS_InlineControlSite USING (ControlID) WHERE ControlName = 'Clock'"));
            Assert.True(File.Exists(Target("CMSInlineControls/Clock.ascx")));
        }

        [Fact]
        public void NewDocumentTypeGetsTableIconPermissionsSiteAndQueries()
        {
            DataRow ci = env.Target("SELECT * FROM CMS_Class WHERE ClassName = 'custom.article'").Rows[0];
            Assert.True((bool)ci["ClassIsDocumentType"] && (bool)ci["ClassIsCoupledClass"] && (bool)ci["ClassUsesVersioning"]);
            Assert.Equal("~/CMSDesk/Content/article.aspx", ci["ClassEditingPageURL"]);
            Assert.Equal(new[] { "ArticleID", "ArticleTitle", "ArticleText", "ArticleImage", "ArticleDate" }, Columns("CUSTOM_Article"));
            Assert.Contains("<xs:field xpath=\"ArticleID\"", (string)ci["ClassXmlSchema"]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(env.SourceFolder, "CMSDesk/Design/Icons/custom.article.gif")), File.ReadAllBytes(Target("App_Themes/Default/Images/CMSDesk/Icons/custom_article.gif")));
            Assert.True(Convert.ToInt32(Scalar("SELECT COUNT(*) FROM CMS_Permission WHERE ClassID = @p0", ci["ClassID"])) > 0);
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM CMS_ClassSite JOIN CMS_Class USING (ClassID) WHERE ClassName LIKE 'custom.%'"));

            // Generated queries are SQL that the target runs (those without parameters are tried)
            DataTable queries = env.Target("SELECT QueryName, QueryText FROM CMS_Query WHERE QueryClassID = @p0 ORDER BY QueryName", ci["ClassID"]);
            Assert.Equal(new[] { "delete", "insert", "select", "selectall", "selectdocuments", "selectlatest", "selectversions", "searchtree", "update" }.OrderBy(q => q), queries.Rows.Cast<DataRow>().Select(r => (string)r["QueryName"]));
            foreach (DataRow q in queries.Rows.Cast<DataRow>().Where(r => !((string)r["QueryText"]).Contains("@")))
            {
                env.Target((string)q["QueryText"]);
            }

            // A type without a table: no table queries, the default container icon
            Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM CMS_Query JOIN CMS_Class ON QueryClassID = ClassID WHERE ClassName = 'custom.folder'"));
            Assert.Equal(File.ReadAllBytes(Target("App_Themes/Default/Images/CMSDesk/Icons/defaultcontainer.gif")), File.ReadAllBytes(Target("App_Themes/Default/Images/CMSDesk/Icons/custom_folder.gif")));
        }

        [Fact]
        public void MenuItemAndFileTypesAreCombinedWithTheSourceForms()
        {
            Assert.Contains("MenuItemTeaser", Columns("CMS_MenuItem"));
            Assert.DoesNotContain("MenuItemCaption", Columns("CMS_MenuItem"));
            Assert.Contains("FileDescription", Columns("CMS_File"));
            Assert.Equal("MenuItemName", Scalar("SELECT ClassNodeNameSource FROM CMS_Class WHERE ClassName = 'cms.menuitem'"));
            Assert.Contains("MenuItemTeaser", (string)Scalar("SELECT ClassFormDefinition FROM CMS_Class WHERE ClassName = 'cms.menuitem'"));
        }

        [Fact]
        public void TransformationsOfBothKindsBelongToTheirType()
        {
            DataTable dt = env.Target("SELECT TransformationName, TransformationType, TransformationCode FROM CMS_Transformation JOIN CMS_Class ON TransformationClassID = ClassID WHERE ClassName = 'custom.article' ORDER BY TransformationName");
            Assert.Equal(new object[] { "preview", "ascx" }, dt.Rows[0].ItemArray.Take(2));
            Assert.Equal(new object[] { "rss", "xslt" }, dt.Rows[1].ItemArray.Take(2));
            Assert.Contains("Eval(\"ArticleTitle\")", (string)dt.Rows[0]["TransformationCode"]);
        }

        [Fact]
        public void SourceQueriesAreAddedWhereTheTargetLacksThem()
        {
            string sql = "SELECT QueryText FROM CMS_Query JOIN CMS_Class ON QueryClassID = ClassID WHERE ClassName = 'custom.article' AND QueryName = @p0";
            Assert.Equal("SELECT * FROM CUSTOM_Article ORDER BY ArticleDate DESC", Scalar(sql, "selectlatest"));
            Assert.Equal("SELECT * FROM [CUSTOM_Article]", Scalar(sql, "selectall"));
        }

        [Fact]
        public void AllowedChildClassesAreCarried()
        {
            DataTable dt = env.Target("SELECT p.ClassName || '>' || c.ClassName FROM CMS_AllowedChildClass JOIN CMS_Class p ON ParentClassID = p.ClassID JOIN CMS_Class c ON ChildClassID = c.ClassID ORDER BY 1");
            Assert.Equal(new[] { "cms.menuitem>cms.menuitem", "cms.menuitem>custom.article", "cms.root>cms.menuitem", "custom.folder>cms.file" }, dt.Rows.Cast<DataRow>().Select(r => ((string)r[0]).ToLower()));
        }

        [Fact]
        public void MainStylesheetBecomesTheSiteDefault()
        {
            DataRow css = env.Target("SELECT * FROM CMS_CssStylesheet JOIN CMS_CssStylesheetSite USING (StylesheetID) JOIN CMS_Site USING (SiteID) WHERE StylesheetName = 'testsite'").Rows[0];
            Assert.Equal(File.ReadAllText(Path.Combine(env.SourceFolder, "main.css")), css["StylesheetText"]);
            Assert.Equal(css["StylesheetID"], css["SiteDefaultStylesheetID"]);
        }

    }


    /// <summary>Branches of MigrateClasses, on a target of their own.</summary>
    public class ClassesBranchTests
    {
        [Fact]
        public void TakenNamesGetNewOnesAndACoupledTypeWithoutFormStopsTheStep()
        {
            using (TestEnvironment e = new TestEnvironment())
            {
                SqlHelperClass.GetConnection().ExecuteNonQuery("CREATE TABLE CUSTOM_Article (X INTEGER)", null);
                string meta = Path.Combine(e.SourceFolder, "CMSDesk/Metadata/custom/broken");
                Directory.CreateDirectory(meta);
                File.WriteAllText(Path.Combine(meta, "settings.config"), "<settings><add key=\"tablename\" value=\"CUSTOM_Broken\" /></settings>");
                e.ExecuteSource("INSERT INTO CMS_Class VALUES (6, 'CMS.ACL', 'ACL page', 0, 0, NULL); INSERT INTO CMS_Class VALUES (7, 'custom.broken', 'Broken', 1, 0, NULL)");

                Exception ex = Assert.ThrowsAny<Exception>(() => e.Migrate());
                Assert.Contains("Missing XML form definition for document type 'custom.broken'", ex.Message);
                Assert.Equal("custom_article_1", e.Target("SELECT ClassTableName FROM CMS_Class WHERE ClassName = 'custom.article'").Rows[0][0]);
                Assert.Contains("ArticleTitle", e.Target("PRAGMA table_info(custom_article_1)").Rows.Cast<DataRow>().Select(r => (string)r["name"]));
                Assert.Equal(true, e.Target("SELECT ClassIsDocumentType FROM CMS_Class WHERE ClassName = 'CMS.ACLDoc'").Rows[0][0]);
                Assert.Equal(false, e.Target("SELECT ClassIsDocumentType FROM CMS_Class WHERE ClassName = 'CMS.ACL'").Rows[0][0]);
            }
        }
    }
}
