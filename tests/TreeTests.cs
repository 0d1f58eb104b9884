// Site import, culture change, workflows, documents and relationships of the migration, and the
// GetFile page of the migrated site.
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Xunit;

namespace MigrationToolkit.Tests
{
    /// <summary>The sample migrated twice into one target, its default culture changed to en-GB and custom.article under workflow.</summary>
    public class MigratedTree : IDisposable
    {
        /// <summary>
        /// One environment is shared by every TreeTests test through the class fixture, so all of
        /// them read the same twice-migrated target.
        /// </summary>
        public TestEnvironment Env = new TestEnvironment();

        public MigratedTree()
        {
            string config = Path.Combine(Env.SourceFolder, "web.config");
            // The replacement only matches this exact attribute text; if the sample's web.config
            // spelled it differently, the culture would stay unchanged without any error.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"CMSDefaultCultureCode\" value=\"en-US\"", "\"CMSDefaultCultureCode\" value=\"en-GB\""));
            // Puts the article type under workflow in the source, so its documents need versions
            // in the target.
            Env.ExecuteSource("UPDATE CMS_Class SET WorkflowID = 1 WHERE ClassName = 'custom.article'");
            // Secured areas are matched whatever the case of the path
            Env.ExecuteSource("UPDATE CMS_Tree SET AliasPath = '/Members' WHERE NodeID = 6");
            // Configs are reloaded because TestEnvironment's constructor already loaded them from
            // the unmodified web.config.
            Assert.True(Env.Provider.LoadConfigs());
            Env.Migrate();
            // The second run into the same target lets the Single() calls and counts below show
            // that a rerun adds no duplicate site, workflow, steps or relationship.
            Env.Migrate();
        }

        public void Dispose() { Env.Dispose(); }
    }


    public class TreeTests : IClassFixture<MigratedTree>
    {
        private readonly TestEnvironment env;

        public TreeTests(MigratedTree tree) { env = tree.Env; }

        /// <summary>
        /// Returns the first column of the first row, or null when there are none; SQLite counts
        /// come back as long, hence literals such as 3L.
        /// </summary>
        private object Scalar(string sql, params object[] values)
        {
            DataTable dt = env.Target(sql, values);
            return (dt.Rows.Count > 0) ? dt.Rows[0][0] : null;
        }

        private DataRow Doc(string aliasPath)
        {
            // Single() throws unless exactly one document row matches, so each call also asserts
            // that the node has only one culture version.
            return env.Target("SELECT * FROM CMS_Tree JOIN CMS_Document ON DocumentNodeID = NodeID JOIN CMS_Class ON ClassID = NodeClassID WHERE NodeAliasPath = @p0", aliasPath).Rows.Cast<DataRow>().Single();
        }


        [Fact]
        public void SiteImportMakesTheRunningSiteItsRootAndThreeTypes()
        {
            DataRow site = env.Target("SELECT * FROM CMS_Site").Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "testsite", "Test site", "localhost", "RUNNING" }, new[] { site["SiteName"], site["SiteDisplayName"], site["SiteDomainName"], site["SiteStatus"] });
            Assert.Equal("cms.root", ((string)Doc("/")["ClassName"]).ToLower());
            // lower() is needed because class names are compared here regardless of case, e.g.
            // 'CMS.File' in the log message.
            Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM CMS_ClassSite JOIN CMS_Class USING (ClassID) WHERE lower(ClassName) IN ('cms.root', 'cms.menuitem', 'cms.file')"));
            Assert.Contains("Document type 'CMS.File' imported.", env.Log.Messages);
        }


        [Fact]
        public void DocumentsKeepTheirTreeFieldsAndTheNewDefaultCulture()
        {
            Assert.Equal("en-GB", Doc("/")["DocumentCulture"]);
            // No document may remain in any other culture, which shows the whole tree moved to the
            // new default.
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM CMS_Document WHERE DocumentCulture <> 'en-GB'"));
            // Checks the site-level copy of the setting, not the global one.
            Assert.Equal("en-GB", Scalar("SELECT KeyValue FROM CMS_SettingsKey WHERE KeyName = 'CMSDefaultCultureCode' AND SiteID IS NOT NULL"));

            DataRow home = Doc("/home"), sub = Doc("/home/sub");
            Assert.Equal(Doc("/")["NodeID"], home["NodeParentID"]);
            // Sub sits at level 2 under home; its name path is built from display names
            // ("/Home/Sub") while its URL path keeps the custom "/sub-page".
            Assert.Equal(new object[] { home["NodeID"], 2L, "/Home/Sub", "/sub-page", "Sub teaser" },
                new[] { sub["NodeParentID"], sub["NodeLevel"], sub["DocumentNamePath"], sub["DocumentUrlPath"], Scalar("SELECT MenuItemTeaser FROM CMS_MenuItem WHERE MenuItemID = @p0", sub["DocumentForeignKeyValue"]) });
            Assert.Equal(new object[] { "Home caption", 1L, "Home", true }, new[] { home["DocumentMenuCaption"], home["NodeOrder"], Scalar("SELECT MenuItemName FROM CMS_MenuItem WHERE MenuItemID = @p0", home["DocumentForeignKeyValue"]), home["DocumentShowInSiteMap"] });

            // The menu item's template, the root too (default alias path)
            object template = Scalar("SELECT PageTemplateID FROM CMS_PageTemplate WHERE PageTemplateCodeName = 'testsite.home'");
            // The root has no menu item of its own but shares home's template, found by its code
            // name testsite.home.
            Assert.Equal(new[] { template, template }, new[] { home["DocumentPageTemplateID"], Doc("/")["DocumentPageTemplateID"] });
            // Queried as "/members" although the fixture set the source path to "/Members".
            Assert.Equal(true, Doc("/members")["IsSecuredNode"]);
        }


        [Fact]
        public void FilesBecomeAttachmentsThatSelectorsAndVersionsPointAt()
        {
            DataRow logo = Doc("/home/logo.png"), att = env.Target("SELECT * FROM CMS_Attachment JOIN CMS_File ON FileAttachment = AttachmentGUID WHERE AttachmentDocumentID = @p0", logo["DocumentID"]).Rows.Cast<DataRow>().Single();
            // The logo is a 3×2 PNG of 73 bytes; width and height come back as long, while the
            // byte length is an int.
            Assert.Equal(new object[] { ".png", 3L, 2L, 73 }, new[] { att["AttachmentExtension"], att["AttachmentImageWidth"], att["AttachmentImageHeight"], ((byte[])att["AttachmentBinary"]).Length });
            Assert.Equal("Read me.\n", System.Text.Encoding.ASCII.GetString((byte[])Scalar("SELECT AttachmentBinary FROM CMS_Attachment WHERE AttachmentDocumentID = @p0", Doc("/home/readme.txt")["DocumentID"])));
            // The article's image field stores the logo node's GUID as a string.
            Assert.Equal(logo["NodeGUID"].ToString(), Scalar("SELECT ArticleImage FROM CUSTOM_Article"));

            // The file's version has its attachment history
            DataRow version = env.Target("SELECT * FROM CMS_VersionHistory JOIN CMS_VersionAttachment USING (VersionHistoryID) JOIN CMS_AttachmentHistory USING (AttachmentHistoryID) WHERE DocumentID = @p0", logo["DocumentID"]).Rows.Cast<DataRow>().Single();
            // The logo's published version is the one linked to attachment history, and that
            // history keeps the image width of 3.
            Assert.Equal(new object[] { version["VersionHistoryID"], 3L }, new[] { logo["DocumentPublishedVersionHistoryID"], version["AttachmentImageWidth"] });
            // The version's NodeXML points at the history attachment's GUID.
            Assert.Contains("<FileAttachment>" + version["AttachmentGUID"], (string)version["NodeXML"]);
        }


        [Fact]
        public void AclsVersionsAndWorkflowStepsAreTranslated()
        {
            DataRow home = Doc("/home"), sub = Doc("/home/sub");
            // Home owns its ACL, while sub's ACL lists home's ACL ID in its inherited list.
            Assert.Equal(home["NodeID"], Scalar("SELECT ACLOwnerNodeID FROM CMS_ACL WHERE ACLID = @p0", home["NodeACLID"]));
            Assert.Equal(home["NodeACLID"].ToString(), Scalar("SELECT ACLInheritedACLs FROM CMS_ACL WHERE ACLID = @p0", sub["NodeACLID"]));
            Assert.Equal("cms.editors", Scalar("SELECT RoleName FROM CMS_ACLItem JOIN CMS_Role USING (RoleID) WHERE ACLID = @p0", home["NodeACLID"]));
            Assert.Equal("jsmith", Scalar("SELECT UserName FROM CMS_ACLItem JOIN CMS_User USING (UserID) WHERE ACLID = @p0", sub["NodeACLID"]));

            // Version 2, holding "Teaser 2", is the checked-out one, while version 1 stays
            // published and the document waits in the review step.
            Assert.Contains("<MenuItemTeaser>Teaser 2</MenuItemTeaser>", (string)Scalar("SELECT NodeXML FROM CMS_VersionHistory WHERE VersionHistoryID = @p0 AND VersionNumber = '2'", sub["DocumentCheckedOutVersionHistoryID"]));
            Assert.Equal("1", Scalar("SELECT VersionNumber FROM CMS_VersionHistory WHERE VersionHistoryID = @p0", sub["DocumentPublishedVersionHistoryID"]));
            Assert.Equal("review", Scalar("SELECT StepName FROM CMS_WorkflowStep WHERE StepID = @p0", sub["DocumentWorkflowStepID"]));

            // The article's type is under workflow and it has no history: it gets a version
            DataRow article = Doc("/home/article");
            // The article is looked up through its checked-out version, whose NodeXML carries the
            // article's title.
            Assert.Contains("<ArticleTitle>Article</ArticleTitle>", (string)Scalar("SELECT NodeXML FROM CMS_VersionHistory WHERE VersionHistoryID = @p0", article["DocumentCheckedOutVersionHistoryID"]));
        }


        [Fact]
        public void WorkflowEndsWithPublishedAndArchivedWithoutTwins()
        {
            // Even after two runs there is exactly one workflow.
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM CMS_Workflow"));
            // Steps ordered by StepOrder must list published and archived once each, after the
            // migrated edit and review steps.
            Assert.Equal("edit,review,published,archived", string.Join(",", env.Target("SELECT StepName FROM CMS_WorkflowStep ORDER BY StepOrder").Rows.Cast<DataRow>().Select(r => r[0])));
            Assert.Equal("sales", Scalar("SELECT RoleName FROM CMS_WorkflowStepRoles JOIN CMS_Role USING (RoleID) JOIN CMS_WorkflowStep USING (StepID) WHERE StepName = 'review'"));
        }


        [Fact]
        public void RelationshipJoinsTheMigratedDocuments()
        {
            DataRow rel = env.Target("SELECT * FROM CMS_Relationship JOIN CMS_RelationshipName USING (RelationshipNameID)").Rows.Cast<DataRow>().Single();
            // Left and right node IDs must be the target IDs of the article and sub documents, not
            // their source IDs.
            Assert.Equal(new[] { Doc("/home/article")["NodeID"], Doc("/home/sub")["NodeID"], "isrelatedto" }, new[] { rel["LeftNodeID"], rel["RightNodeID"], rel["RelationshipName"] });
        }
    }


    /// <summary>Runs of their own: a failing document, the GetFile page.</summary>
    public class TreeRunTests
    {
        [Fact]
        public void FailingDocumentLeavesNothingAndCanBeSkipped()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // Not an image: the document fails after its node and file row are written
                env.ExecuteSource("UPDATE CMS_File SET FileBinary = X'00' WHERE FileID = 1");
                // The failed run reports false and names the document's alias path as LastObject.
                Assert.False(env.Provider.MigrateSite());
                Assert.Equal("/home/logo.png", env.Provider.LastObject);
                // The three counts are summed into one value, so zero means no logo node, no file
                // row and no attachment survived.
                Assert.Equal(0L, env.Target("SELECT (SELECT COUNT(*) FROM CMS_Tree WHERE NodeAliasPath = '/home/logo.png') + (SELECT COUNT(*) FROM CMS_File) + (SELECT COUNT(*) FROM CMS_Attachment)").Rows[0][0]);

                // Continuing with true skips the failed document: readme.txt is migrated
                // afterwards and logo.png never appears.
                Assert.True(env.Provider.ContinueMigration(true));
                Assert.Equal(new object[] { "/home/readme.txt" }, env.Target("SELECT NodeAliasPath FROM CMS_Tree WHERE NodeAliasPath IN ('/home/logo.png', '/home/readme.txt')").Rows.Cast<DataRow>().Select(r => r[0]));
            }
        }

        [Fact]
        public void MultilingualSourceGivesOneNodeWithBothCultures()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string config = Path.Combine(env.SourceFolder, "web.config");
                File.WriteAllText(config, File.ReadAllText(config).Replace("\"CMSUseMultilingualSupport\" value=\"false\"", "\"CMSUseMultilingualSupport\" value=\"true\""));
                // Every existing path gets the /en-us prefix and one more level, an en-us root
                // node is added, and a Czech home node is added whose menu item is named Domu.
                env.ExecuteSource("UPDATE CMS_Tree SET AliasPath = '/en-us' || AliasPath, NodeLevel = NodeLevel + 1; INSERT INTO CMS_MenuItem (MenuItemID, MenuItemName) VALUES (3, 'Domu');" +
                    "INSERT INTO CMS_Tree (NodeID, AliasPath, NodeLevel, ClassID, ForeignKeyValue, NodeAlias, NodeName) VALUES (10, '/en-us', 1, 5, NULL, 'en-us', 'English'), (11, '/cs-cz/home', 2, 2, 3, 'home', 'Domu')");
                // Configs are reloaded so the multilingual flag written above takes effect.
                Assert.True(env.Provider.LoadConfigs());
                env.Migrate();
                // Both culture versions hang on the single /home node; ORDER BY 1 sorts cs-cz
                // before en-us.
                Assert.Equal("cs-cz Domu,en-us Home", string.Join(",", env.Target("SELECT DocumentCulture || ' ' || MenuItemName FROM CMS_Tree JOIN CMS_Document ON DocumentNodeID = NodeID JOIN CMS_MenuItem ON MenuItemID = DocumentForeignKeyValue WHERE NodeAliasPath = '/home' ORDER BY 1").Rows.Cast<DataRow>().Select(r => r[0])));
                // The culture prefix is stripped from paths, so the logo sits at /home/logo.png
                // and the article's image still points at its GUID.
                Assert.Equal(env.Target("SELECT NodeGUID FROM CMS_Tree WHERE NodeAliasPath = '/home/logo.png'").Rows[0][0].ToString(), env.Target("SELECT ArticleImage FROM CUSTOM_Article").Rows[0][0]);
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, which is read back and released for the
            // server to bind.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Get(int port, string query)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/GetFile.aspx?" + query);
            // The Host header is set to localhost, the SiteDomain that TestEnvironment gives the
            // provider.
            request.Host = "localhost";
            // Redirects are not followed, so the 302 status and its Location header come back as
            // they are.
            request.AllowAutoRedirect = false;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // For example, a redirect to the home page yields "302 /home.aspx".
                    return (int)response.StatusCode + " " + response.Headers["Location"];
                }
            }
            catch (WebException e)
            {
                // No answer yet while the server starts: as nginx answers before the page host is up
                return (e.Response != null) ? ((int)((HttpWebResponse)e.Response).StatusCode).ToString() : "502";
            }
        }

        [Fact]
        public void OldFileLinksRedirectThroughNginxAndFastCgi()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // The target must be migrated before the page is served from it.
                env.Migrate();
                // The page served from the migrated target by the README's command
                int web = FreePort(), fcgi = FreePort();
                // setsid starts the script in its own process group, so the kill in finally can
                // signal the script and every process it starts at once.
                Process server = Process.Start(new ProcessStartInfo("setsid", "bash \"" + Path.Combine(TestEnvironment.RepoRoot, "serve-page.sh") + "\" \"" + env.TargetFolder + "\" " + web + " " + fcgi) { UseShellExecute = false });
                try
                {
                    string first = "502", guid = env.Target("SELECT NodeGUID FROM CMS_Tree WHERE NodeAliasPath = '/home/logo.png'").Rows[0][0].ToString();
                    // Polls up to 60 times, 500 ms apart (about 30 s), while the answer is still
                    // 502; the sleep in the loop's increment runs after each try.
                    for (int i = 0; (i < 60) && (first == "502"); i++, Thread.Sleep(500))
                    {
                        first = Get(web, "aliasPath=/home/logo.png&width=200");
                    }
                    // An old alias-path link becomes a nodeGuid link that keeps the width
                    // parameter.
                    Assert.Equal("302 /CMSPages/GetFile.aspx?nodeGuid=" + guid + "&width=200", first);
                    // Page documents redirect to their URL, sub to its custom URL path, and an
                    // unknown alias path to the site root.
                    Assert.Equal("302 /home.aspx", Get(web, "aliasPath=/home&height=10"));
                    Assert.Equal("302 /sub-page", Get(web, "aliasPath=/home/sub"));
                    Assert.Equal("302 /", Get(web, "aliasPath=/missing"));
                }
                finally
                {
                    // The negative PID sends TERM to the whole process group, and waiting for kill
                    // keeps cleanup ordered before the folder is deleted.
                    Process.Start("kill", "-TERM -- -" + server.Id).WaitForExit();
                }
            }
        }
    }
}
