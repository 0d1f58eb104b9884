/*
 * Builds a throwaway migration setup for each test in a fresh temporary folder. It copies the
 * sample source tree there, creates a SQLite database from the SQL script, and writes its
 * connection string into the copied web.config. A shell script then creates a blank target, and a
 * MigrationProvider pointed at both folders loads their configs. Tests read either database
 * through Query, which turns positional values into @p0, @p1 parameters, and run the migration
 * through Migrate. Dispose deletes the folder. The constructor's order matters: web.config is
 * patched before LoadConfigs runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;
using CMS.IDataConnectionLibrary;
using CMS.SettingsProvider;
using Xunit;

// The program keeps static state (connection string, source folders): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MigrationToolkit.Tests
{
    /// <summary>Progress log as StepProgress gives it to the provider, keeping the messages.</summary>
    public class LogRecorder : IProgressLog
    {
        /// <summary>
        /// Collects every LogEvent message in call order, so tests can assert on exact texts such
        /// as a document type's import line.
        /// </summary>
        public List<string> Messages = new List<string>();

        public void LogEvent(string message)
        {
            Messages.Add(message);
        }

        /// <summary>
        /// Progress numbers are discarded; only the messages are kept for assertions.
        /// </summary>
        public void SetProgress(int progress, int subprogress)
        {
        }
    }


    /// <summary>
    /// A temporary folder with a sample CMS 1.9a source (tests/data/source, its database built from
    /// tests/data/source.sql) and a fresh target (stubs/new-target.sh), and a provider set up on both.
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        /// <summary>Repository root (the folder holding stubs/ and tests/).</summary>
        public static readonly string RepoRoot = FindRoot();

        public string Folder, SourceFolder, TargetFolder, SourceConnectionString;
        public MigrationProvider Provider;
        public LogRecorder Log = new LogRecorder();

        public TestEnvironment()
        {
            // The "N" GUID format (32 hex digits, no dashes) gives each environment its own
            // folder, so leftovers from another run never collide.
            Folder = Path.Combine(Path.GetTempPath(), "mt-" + Guid.NewGuid().ToString("N"));
            SourceFolder = Path.Combine(Folder, "Source");
            TargetFolder = Path.Combine(Folder, "Target");
            string data = Path.Combine(RepoRoot, "tests", "data");

            // Source: project files, database, web.config naming it
            Copy(Path.Combine(data, "source"), SourceFolder);
            // The database lives inside the copied source's App_Data; the directory is created in
            // case the sample tree has none.
            string db = Path.Combine(SourceFolder, "App_Data", "source.db");
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            SourceConnectionString = "Data Source=" + db;
            // Opening the connection creates the empty database file, and the whole script is
            // passed as a single command text.
            using (SqliteConnection conn = new SqliteConnection(SourceConnectionString))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(data, "source.sql")), conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            string config = Path.Combine(SourceFolder, "web.config");
            // Only the copy's placeholder SOURCE_CONNECTION_STRING is replaced, so the sample
            // under tests/data stays untouched.
            File.WriteAllText(config, File.ReadAllText(config).Replace("SOURCE_CONNECTION_STRING", SourceConnectionString));

            // Target: a fresh blank project
            Process p = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(RepoRoot, "stubs", "new-target.sh") + "\" \"" + TargetFolder + "\"") { UseShellExecute = false });
            // new-target.sh gets the target folder as its quoted argument; a non-zero exit aborts
            // before any provider is built.
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception("new-target.sh failed: " + p.ExitCode);
            }

            Provider = new MigrationProvider();
            Provider.SourceFolder = SourceFolder;
            Provider.TargetFolder = TargetFolder;
            Provider.SiteName = "testsite";
            Provider.SiteDisplayName = "Test site";
            Provider.SiteDomain = "localhost";
            Provider.ProgressLog = Log;
            // LoadConfigs runs only after both folders exist and web.config is patched; a false
            // result becomes an exception carrying ErrorMessage.
            if (!Provider.LoadConfigs())
            {
                throw new Exception(Provider.ErrorMessage);
            }
        }

        /// <summary>Queries the target database (values as @p0, @p1...).</summary>
        public DataTable Target(string sql, params object[] values)
        {
            // Uses whatever connection string SqlHelperClass holds at call time rather than one
            // stored in this class.
            return Query(SqlHelperClass.ConnectionString, sql, values);
        }

        /// <summary>Queries the source database (values as @p0, @p1...).</summary>
        public DataTable Source(string sql, params object[] values)
        {
            return Query(SourceConnectionString, sql, values);
        }

        public void ExecuteSource(string sql)
        {
            // Runs raw SQL on the source with no parameters; tests use it to alter the sample
            // before reloading configs and migrating.
            SqlHelperClass.GetConnection(SourceConnectionString).ExecuteNonQuery(sql, null);
        }

        /// <summary>Runs the whole migration; throws with the provider's error when it fails.</summary>
        public bool Migrate()
        {
            // A failed MigrateSite throws with LastObject appended, so the failing test names the
            // object that stopped the run; true is returned only on success.
            if (!Provider.MigrateSite())
            {
                throw new Exception(Provider.ErrorMessage + " (" + Provider.LastObject + ")");
            }
            return true;
        }

        public void Dispose()
        {
            try
            {
                // Deletes recursively; an IOException is swallowed so a cleanup problem does not
                // fail the test, while other exceptions still propagate.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static DataTable Query(string connectionString, string sql, object[] values)
        {
            // For values {5, "x"} the array becomes [["@p0", 5], ["@p1", "x"]]; only the first
            // result table is returned.
            object[,] parameters = new object[values.Length, 2];
            for (int i = 0; i < values.Length; i++)
            {
                parameters[i, 0] = "@p" + i;
                parameters[i, 1] = values[i];
            }
            return SqlHelperClass.GetConnection(connectionString).ExecuteQuery(sql, parameters, QueryTypeEnum.SQLQuery).Tables[0];
        }

        private static void Copy(string from, string to)
        {
            // File.Copy without overwrite relies on the destination being a fresh folder.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder until tests/MigrationToolkit.Tests.csproj is
            // found; trimming a trailing separator makes GetDirectoryName return the parent rather
            // than the same folder.
            while (!File.Exists(Path.Combine(dir, "tests", "MigrationToolkit.Tests.csproj")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }
}
