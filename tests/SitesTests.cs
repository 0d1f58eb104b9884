// Wizard steps 1 and 2 (folders, configs, removal of a site) and the users, roles, permissions,
// cultures, resources and relationship names of the migration.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using CMS.DirectoryUtilities;
using CMS.SettingsProvider;
using Xunit;

namespace MigrationToolkit.Tests
{
    public class SitesTests
    {
        [Fact]
        public void StepProjectsChecksFoldersAndLoadsConfigs()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                StepProjects step = new StepProjects();
                step.Provider = new MigrationProvider();
                // The text boxes are private fields, which SetText sets through reflection.
                SetText(step, "txtSourceFolder", env.SourceFolder);
                SetText(step, "txtTargetFolder", env.TargetFolder);
                // Cleared so that the assertion below shows that FinishStep itself set the
                // connection string.
                SqlHelperClass.ConnectionString = null;
                // Checked first, so that a fault fails here instead of showing FinishStep's message box
                Assert.True(DirectoryHelper.CheckPermissions(env.SourceFolder, true, false, false, false));
                Assert.True(DirectoryHelper.CheckPermissions(env.TargetFolder, true, true, true, true));

                // Besides checking both folders, FinishStep loads the configs, which points the
                // connection string at the target's App_Data database.
                Assert.True(step.FinishStep());
                Assert.Equal("Data Source=" + Path.Combine(env.TargetFolder, "App_Data", "CMS.db"), SqlHelperClass.ConnectionString);
                // The folder check leaves nothing behind; a missing folder or a file fails it
                Assert.Empty(Directory.GetFiles(env.TargetFolder, "*.tmp"));
                Assert.False(DirectoryHelper.CheckPermissions(Path.Combine(env.TargetFolder, "missing"), true, false, false, false));
                Assert.False(DirectoryHelper.CheckPermissions(Path.Combine(env.TargetFolder, "web.config"), true, true, true, true));

                // A target without web.config fails the load with its message
                step.Provider.TargetFolder = Path.Combine(env.TargetFolder, "App_Data");
                // App_Data holds no web.config, so LoadConfigs returns false and ErrorMessage
                // starts with the localized Error.LoadTargetConfig text followed by a colon.
                Assert.False(step.Provider.LoadConfigs());
                Assert.StartsWith(ResHelper.GetString("Error.LoadTargetConfig") + ": ", step.Provider.ErrorMessage);
            }
        }


        [Fact]
        public void RollbackMigrationRemovesTheSiteButKeepsUsers()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // A full migration runs first so that there is a site to roll back.
                env.Migrate();
                long siteId = (long)env.Target("SELECT SiteID FROM CMS_Site WHERE SiteName = 'testsite'").Rows[0][0];

                Assert.True(env.Provider.RollbackMigration());

                // None of these site-bound tables may keep rows that carry the rolled-back SiteID.
                foreach (string table in new[] { "CMS_Site", "CMS_Role", "CMS_UserSite", "CMS_ResourceSite", "CMS_SettingsKey" })
                {
                    Assert.Equal(0L, Count(env, "SELECT COUNT(*) FROM " + table + " WHERE SiteID = @p0", siteId));
                }
                Assert.Equal(0L, Count(env, "SELECT COUNT(*) FROM CMS_Tree WHERE NodeSiteID = @p0", siteId));
                // No user-role row may point at a role that was deleted.
                Assert.Equal(0L, Count(env, "SELECT COUNT(*) FROM CMS_UserRole WHERE RoleID NOT IN (SELECT RoleID FROM CMS_Role)"));
                // The three counts are summed, so forms, payment options and biz form classes must
                // all be gone.
                Assert.Equal(0L, Count(env, "SELECT COUNT(*) FROM CMS_Form") + Count(env, "SELECT COUNT(*) FROM COM_PaymentOption") + Count(env, "SELECT COUNT(*) FROM CMS_Class WHERE ClassName LIKE 'BizForm.%'"));
                // Users are global and survive the rollback.
                Assert.Equal(3L, Count(env, "SELECT COUNT(*) FROM CMS_User"));
            }
        }


        [Fact]
        public void SecurityObjectsMigrateAndASecondRunUpdatesThem()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                env.Migrate();
                AssertSecurity(env, "testsite");

                // A second run into the same target (another site) finds the global objects by code name
                MigrationProvider second = new MigrationProvider();
                second.SourceFolder = env.SourceFolder;
                second.TargetFolder = env.TargetFolder;
                second.SiteName = "testsite2";
                second.SiteDisplayName = "Second";
                second.SiteDomain = "127.0.0.1";
                second.ProgressLog = env.Log;
                Assert.True(second.LoadConfigs());
                // ErrorMessage becomes the assertion message if the second run fails.
                Assert.True(second.MigrateSite(), second.ErrorMessage);
                AssertSecurity(env, "testsite2");

                // Totals across both sites: users, cultures, resources and relationship names are
                // found again rather than added, while roles are per site, giving six over the two
                // sites.
                Assert.Equal("3 2 10 2 6", string.Join(" ", new[] { "CMS_User", "CMS_Culture", "CMS_Resource", "CMS_RelationshipName", "CMS_Role" }
                    .Select(t => Count(env, "SELECT COUNT(*) FROM " + t))));
            }
        }


        private static void AssertSecurity(TestEnvironment env, string site)
        {
            // Resolved by site name, so the same checks apply to either migrated site.
            long siteId = (long)env.Target("SELECT SiteID FROM CMS_Site WHERE SiteName = @p0", site).Rows[0][0];

            // Users: fields, password as stored, site; roles make global administrators and editors
            DataRow admin = env.Target("SELECT * FROM CMS_User WHERE UserName = 'administrator'").Rows[0];
            Assert.Equal("admin@example.com", admin["Email"]);
            Assert.True((bool)admin["UserIsGlobalAdministrator"]);
            // The source's CMSDefaultUserID (1, administrator) becomes the site's default user
            Assert.Equal(admin["UserID"] + " SHA1", Rows(env, "SELECT KeyValue FROM CMS_SettingsKey WHERE KeyName = 'CMSDefaultUserID' AND SiteID = @p0", siteId) + " " + admin["UserPasswordFormat"]);
            DataRow smith = env.Target("SELECT * FROM CMS_User WHERE UserName = 'jsmith'").Rows[0];
            // The user's stored password is carried unchanged, together with the preferred
            // culture, editor on and global administrator off.
            Assert.Equal("5f4dcc3b5aa765d61d8327deb882cf99|cs-CZ|True|False", smith["UserPassword"] + "|" + smith["PreferredCultureCode"] + "|" + smith["UserIsEditor"] + "|" + smith["UserIsGlobalAdministrator"]);
            // All three users must be bound to the site.
            Assert.Equal(3L, Count(env, "SELECT COUNT(*) FROM CMS_UserSite WHERE SiteID = @p0", siteId));

            // Only memberships in roles of this site are listed; rows are joined with ";".
            Assert.Equal("administrator cms.administrators;jsmith cms.editors;jsmith sales", Rows(env,
                "SELECT u.UserName || ' ' || r.RoleName FROM CMS_UserRole ur JOIN CMS_User u ON u.UserID = ur.UserID JOIN CMS_Role r ON r.RoleID = ur.RoleID WHERE r.SiteID = @p0 ORDER BY 1", siteId));

            // Role permissions with the renames; the custom resource's permission has no target twin
            Assert.Equal("cms.editors CMS.Content Read;cms.editors CMS.Staging ManageTasks;sales CMS.ECommerce ECommerceModify;"
                + "sales CMS.Newsletter Configure;sales CMS.Newsletter ManageSubscribers;sales CMS.Newsletter ManageTemplates;sales CMS.Tools Open", Rows(env,
                "SELECT r.RoleName || ' ' || s.ResourceName || ' ' || p.PermissionName FROM CMS_RolePermission rp JOIN CMS_Role r ON r.RoleID = rp.RoleID " +
                "JOIN CMS_Permission p ON p.PermissionID = rp.PermissionID JOIN CMS_Resource s ON s.ResourceID = p.ResourceID WHERE r.SiteID = @p0 ORDER BY 1", siteId));

            // Cultures, resources (built-in mapped, renamed skipped, custom made) and relationship names
            Assert.Equal("cs-CZ Czech;en-US English", Rows(env, "SELECT CultureCode || ' ' || CultureName FROM CMS_Culture ORDER BY 1"));
            // Only the custom resource is bound to the site, with its URL and a tools-menu flag
            // that reads as 1.
            Assert.Equal("custom.reports ~/reports/default.aspx 1", Rows(env,
                "SELECT ResourceName || ' ' || ResourceURL || ' ' || ShowInToolsMenu FROM CMS_Resource JOIN CMS_ResourceSite USING (ResourceID) WHERE SiteID = @p0", siteId));
            Assert.Equal("ispartof;isrelatedto", Rows(env,
                "SELECT RelationshipName FROM CMS_RelationshipName JOIN CMS_RelationshipNameSite USING (RelationshipNameID) WHERE SiteID = @p0 ORDER BY 1", siteId));
        }


        private static long Count(TestEnvironment env, string sql, params object[] values)
        {
            // Reads the first cell as a long; used for COUNT queries.
            return Convert.ToInt64(env.Target(sql, values).Rows[0][0]);
        }


        private static string Rows(TestEnvironment env, string sql, params object[] values)
        {
            // Joins column 0 of the rows with ";", the separator used in this class's expected
            // strings; no rows give an empty string.
            return string.Join(";", env.Target(sql, values).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
        }


        /// <summary>
        /// Looks up the named private instance field by reflection and sets the text of that
        /// TextBox; a wrong name makes GetField return null, and the call then throws.
        /// </summary>
        private static void SetText(Control step, string textBox, string text)
        {
            ((TextBox)step.GetType().GetField(textBox, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(step)).Text = text;
        }
    }
}
