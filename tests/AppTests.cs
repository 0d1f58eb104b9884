/*
 * xUnit tests of the migration wizard's application layer. They check that every resource key used
 * in src resolves to text and that CustomAppConfig reads settings from a folder or a web.config
 * path. They also check that CMS1FileProvider finds files by alias path, that the main window
 * opens on its first step, and that a wizard run reaches the finish step and writes the site into
 * the target database. The configuration and wizard tests get their folders, connection strings
 * and a target query helper from a TestEnvironment, which the using blocks dispose at the end.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace MigrationToolkit.Tests
{
    public class AppTests
    {
        [Fact]
        public void ResHelperFindsEveryKeyTheCodeAsksFor()
        {
            // Only .cs files directly in src are scanned, because GetFiles is called without
            // AllDirectories. The pattern matches only calls whose single argument is a string
            // literal without quotes, so keys built at run time or passed with more arguments are
            // never checked.
            foreach (string file in Directory.GetFiles(Path.Combine(TestEnvironment.RepoRoot, "src"), "*.cs"))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(file), "ResHelper\\.GetString\\(\"([^\"]+)\"\\)"))
                {
                    Assert.False(string.IsNullOrEmpty(ResHelper.GetString(m.Groups[1].Value)), m.Groups[1].Value);
                }
            }
            // These two keys are pinned to exact text. A lookup that gave back the key itself or
            // any other non-empty placeholder passes the loop above but fails here.
            Assert.Equal("&Back", ResHelper.GetString("Main.btnBack"));
            Assert.Equal("Question", ResHelper.GetString("Question.Title"));
        }

        [Fact]
        public void CustomAppConfigReadsFolderAndFileForms()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // The same four settings are expected from the folder and from the explicit
                // web.config path, so the constructor must accept both forms.
                foreach (string path in new string[] { env.SourceFolder, env.SourceFolder + "\\web.config" })
                {
                    CustomAppConfig config = new CustomAppConfig(path);
                    Assert.Equal("/home", config.AppSettings["CMSDefaultAliasPath"]);
                    Assert.Equal(env.SourceConnectionString, config.AppSettings["CMSConnectionString"]);
                    Assert.Equal("EUR", config.Configuration["COMDefaultCurrency"]);
                    Assert.Equal("5.5", config.GetConfiguration("COMShippingCost"));
                }
                // The target connection string is expected to be "Data Source=" followed by a file
                // path. Substring strips exactly that prefix, and the file must already exist in
                // the target folder.
                string target = Convert.ToString(new CustomAppConfig(env.TargetFolder).ConnectionStrings["CMSConnectionString"]);
                Assert.True(File.Exists(target.Substring("Data Source=".Length)), target);

                // A folder without web.config fails the load with its message
                env.Provider.SourceFolder = Path.Combine(env.Folder, "missing");
                // A missing folder makes LoadConfigs return false rather than throw. The error
                // message then begins with the localized Error.LoadSourceConfig text and ": ".
                Assert.False(env.Provider.LoadConfigs());
                Assert.StartsWith(ResHelper.GetString("Error.LoadSourceConfig") + ": ", env.Provider.ErrorMessage);
            }
        }

        [Fact]
        public void FileProviderReadsFileByAliasPath()
        {
            // A GUID in the "N" format (32 hex digits, no dashes) gives each run its own temporary
            // folder. The finally block deletes it even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "mt-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Docs", "Manual"));
            File.WriteAllBytes(Path.Combine(folder, "Docs", "Manual", "manual.pdf"), new byte[] { 1, 2, 3 });
            try
            {
                // FilesDirectory is static, so this value stays set for any later code in the same
                // process.
                CMS1FileProvider.FilesDirectory = folder;
                // The alias path "/Docs/Manual" maps to the subfolders Docs\Manual under
                // FilesDirectory, with the file name appended. The next line shows that the file
                // is looked up only in that exact folder, not below it, and null comes back when
                // it is not there.
                Assert.Equal(new byte[] { 1, 2, 3 }, CMS1FileProvider.GetFileContent("/Docs/Manual", "manual.pdf"));
                Assert.Null(CMS1FileProvider.GetFileContent("/Docs", "manual.pdf"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MainWindowOpensOnFirstStep()
        {
            Main main = new Main();
            try
            {
                main.Show();
                // DoEvents processes pending window messages, so the form's load handling can
                // create and show the first step before the assertions read it.
                Application.DoEvents();
                Assert.IsType<StepProjects>(main.CurrentStep);
                Assert.True(main.CurrentStep.Visible);
                Assert.Equal(ResHelper.GetString("Main.WindowCaption"), main.Text);
                Assert.Equal(ResHelper.GetString("StepProjects.Label"), Find(main, "lblStepLabel").Text);
                Assert.Equal(ResHelper.GetString("StepProjects.Description"), Find(main, "lblStepDescription").Text);
                Assert.False(Find(main, "btnBack").Enabled);
                Assert.Equal(ResHelper.GetString("Main.btnNext"), Find(main, "btnNext").Text);
                Assert.Equal(ResHelper.GetString("Main.btnCancel"), Find(main, "btnCancel").Text);
                // The version label is the Main.Version format string filled with the assembly's
                // version.
                Assert.Equal(string.Format(ResHelper.GetString("Main.Version"), typeof(Main).Assembly.GetName().Version), Find(main, "lblVersion").Text);
            }
            finally
            {
                // Dispose, not Close: closing asks the user
                main.Dispose();
            }
        }

        [Fact]
        public void WizardRunsFromTheFoldersToTheFinishStep()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // This window is not disposed in a finally block; the test relies on the final
                // Next click to close and dispose it, as the last assertion checks.
                Main main = new Main();
                main.Show();
                Find(main, "txtSourceFolder").Text = env.SourceFolder;
                Find(main, "txtTargetFolder").Text = env.TargetFolder;
                ((Button)Find(main, "btnNext")).PerformClick();
                // A Next click with both folders set moves the wizard to the site step.
                Assert.IsType<StepSite>(main.CurrentStep);

                Find(main, "txtDisplayName").Text = "Wizard site";
                Find(main, "txtCodeName").Text = "wizardsite";
                ((Button)Find(main, "btnNext")).PerformClick();

                // The run went through and the last step shows; its Next closes the window without asking
                Assert.Equal(ResHelper.GetString("StepFinish.Label"), main.CurrentStep.StepLabel);
                // On the last step the Next button's caption changes to Main.Finish.
                Assert.Equal(ResHelper.GetString("Main.Finish"), Find(main, "btnNext").Text);
                // The target database already holds the new site with status RUNNING when
                // PerformClick returns, so the run finishes inside the second Next click.
                Assert.Equal("RUNNING", env.Target("SELECT SiteStatus FROM CMS_Site WHERE SiteName = 'wizardsite'").Rows[0][0]);
                ((Button)Find(main, "btnNext")).PerformClick();
                Assert.True(main.IsDisposed);
            }
        }

        private static Control Find(Form form, string name)
        {
            // With searchAllChildren set to true, Find also searches nested containers. Indexing
            // [0] throws when no control has the name, which fails the test.
            return form.Controls.Find(name, true)[0];
        }
    }
}
