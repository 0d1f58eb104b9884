// The migration run from start to end: StepProgress driving MigrationProvider.MigrateSite,
// a step that fails with Retry and Ignore as the error dialog calls them, and cancelling.
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Xunit;

namespace MigrationToolkit.Tests
{
    public class RunTests
    {
        /// <summary>Progress log that cancels the run when it sees the given message.</summary>
        private class CancellingLog : LogRecorder, IProgressLog
        {
            /// <summary>
            /// Must be set before the run, because LogEvent calls Cancel on it.
            /// </summary>
            public MigrationProvider Provider;
            /// <summary>
            /// Compared with ==, so this must be the localized text as it is logged, not the
            /// resource key.
            /// </summary>
            public string CancelAt;

            void IProgressLog.LogEvent(string message)
            {
                // Recording comes first, so the cancelling message is still the last entry in
                // Messages.
                LogEvent(message);
                if (message == CancelAt)
                {
                    // The run stops only after the current step has finished, as
                    // CancelStopsAfterTheCurrentStep checks.
                    Provider.Cancel();
                }
            }
        }


        [Fact]
        public void EmptySourceRunsEveryStepThroughStepProgress()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // Empties every user table in the source; the sqlite% filter leaves out SQLite's
                // internal tables.
                foreach (DataRow table in env.Source("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'").Rows)
                {
                    env.ExecuteSource("DELETE FROM [" + table[0] + "]");
                }

                StepProgress step = new StepProgress();
                step.Provider = env.Provider;
                bool success = false;
                step.OnSuccess += (s, e) => success = true;

                Assert.True(step.RunStep());
                Assert.True(success);
                // The log text box is found by its control name and split into lines on CRLF.
                string[] log = step.Controls["txtProgressLog"].Text.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Resource keys are turned into localized text with ResHelper.GetString, so the
                // comparison follows the resource strings.
                Assert.Equal(new[] { "Migration.Done", "Migration.StartingSite", "Migration.MigratingNewsletterSubscriptions" }.Select(ResHelper.GetString), log.Take(3));
                Assert.Equal(ResHelper.GetString("Migration.ImportingSite"), log.Last());
                // The bar only needs to be between 90 and 100, while the provider's own Progress
                // must be exactly 100.
                Assert.InRange(((ProgressBar)step.Controls["barProgress"]).Value, 90, 100);
                Assert.Equal(100, env.Provider.Progress);

                // Even with an empty source, the site ends up RUNNING with one tree node and a
                // default alias path of /home.
                Assert.Equal("RUNNING", env.Target("SELECT SiteStatus FROM CMS_Site WHERE SiteName = 'testsite'").Rows[0][0]);
                Assert.Equal(1L, env.Target("SELECT COUNT(*) FROM CMS_Tree").Rows[0][0]);
                Assert.Equal("/home", env.Target("SELECT KeyValue FROM CMS_SettingsKey JOIN CMS_Site USING (SiteID) WHERE KeyName = 'CMSDefaultAliasPath'").Rows[0][0]);
            }
        }


        [Fact]
        public void FailedStepIsRetriedOrSkipped()
        {
            string workflows = ResHelper.GetString("Migration.MigratingWorkflows");
            using (TestEnvironment env = new TestEnvironment())
            {
                // Dropping this source table makes the workflow step fail.
                env.ExecuteSource("DROP TABLE CMS_Workflow");

                // A failed step makes MigrateSite return false and leaves an ErrorMessage that
                // names the missing table.
                Assert.False(env.Provider.MigrateSite());
                Assert.Contains("CMS_Workflow", env.Provider.ErrorMessage);
                Assert.Equal(workflows, env.Log.Messages.Last());

                // Retry runs the failed step again, Ignore goes on with the next one
                Assert.False(env.Provider.ContinueMigration(false));
                // ContinueMigration(false) takes the Retry path: the step runs again, fails again,
                // and its message is logged twice.
                Assert.Equal(2, env.Log.Messages.Count(m => m == workflows));
                // ContinueNextStep takes the Ignore path: it skips the failed step and runs the
                // remaining steps through to Done.
                Assert.True(env.Provider.ContinueNextStep());
                // The entry right after the last workflows message must be the next step, which
                // shows the failed step was not run a third time.
                Assert.Equal(ResHelper.GetString("Migration.MigratingWorkflowStepRoles"), env.Log.Messages[env.Log.Messages.LastIndexOf(workflows) + 1]);
                Assert.Equal(ResHelper.GetString("Migration.Done"), env.Log.Messages.Last());
            }
        }


        [Fact]
        public void StepWithoutHandlersRaisesItsEvents()
        {
            StepProgress step = new StepProgress();
            // Neither event has a handler; the fact passes as long as raising them with null
            // arguments throws nothing.
            step.RaiseOnError(step, null);
            step.RaiseOnSuccess(step, null);
        }


        [Fact]
        public void CancelStopsAfterTheCurrentStep()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                CancellingLog log = new CancellingLog { Provider = env.Provider, CancelAt = ResHelper.GetString("Migration.MigratingRoles") };
                env.Provider.ProgressLog = log;

                // A cancelled run still returns true.
                Assert.True(env.Provider.MigrateSite());
                Assert.Equal(ResHelper.GetString("Migration.MigratingRoles"), log.Messages.Last());
                // Roles exist, so the roles step completed, but no user-site bindings exist, so no
                // later step ran.
                Assert.NotEqual(0L, env.Target("SELECT COUNT(*) FROM CMS_Role").Rows[0][0]);
                Assert.Equal(0L, env.Target("SELECT COUNT(*) FROM CMS_UserSite").Rows[0][0]);
            }
        }
    }
}
