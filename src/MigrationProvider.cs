/*
 * Moves one site from an older source installation into a target installation through the CMS API.
 * The source side is read from its config file, its metadata folder and its database
 * (CMS1DataProvider); the target side is the CMS API, which LoadConfigs points at the target
 * connection string. MigrateSite walks a numbered list of steps through a switch, and each step
 * calls one private Migrate method. Step 1 imports a blank site and sets mSite, mSourceData and
 * mTranslations, which every later step relies on. Many steps fill Hashtable maps from source IDs
 * to new IDs, and later steps read them through TranslateId, so the step order is also the
 * dependency order. The last step, last object and progress counters stay in fields, so a failed
 * or cancelled run can be resumed with ContinueMigration or ContinueNextStep.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;

using CMS.DirectoryUtilities;
using CMS.FileManager;
using CMS.GlobalHelper;
using CMS.DataEngine;
using CMS.SettingsProvider;
using CMS.IDataConnectionLibrary;
using CMS.SiteProvider;
using CMS.TreeEngine;
using CMS.PortalEngine;
using CMS.WorkflowEngine;
using CMS.Ecommerce;
using CMS.FormEngine;
using CMS.ExtendedControls;
using CMS.ImportExport;
using CMS.Forums;


namespace MigrationToolkit
{
    /// <summary>
    /// General migration provider.
    /// </summary>
    public class MigrationProvider
    {
        #region Private variables

        /// <summary>
        /// Name of the template folder under TargetFolder\CMSSiteUtils\Templates. Step 1 imports it
        /// as the new site. Only the root, menu item and file document types are taken from it;
        /// later steps bring in all other content.
        /// </summary>
        private string mSiteTemplateName = "BlankSiteASPX";

        // Excluded classes in case of language support
        private string mExcludedClasses = ";cms.culture;";

        /// <summary>
        /// Menu item columns which are not supposed to be added to the class columns
        /// </summary>
        private string mMenuItemExcludedColumns = ";MenuItemCaption;MenuItemJavaScript;MenuItemURL;MenuItemOrder;MenuItemType;MenuItemPageTemplate;MenuItemPageTitle;MenuItemPageKeywords;MenuItemPageDescription;MenuItemShowInSiteMap;MenuItemHideInNavigation;MenuItemPageContent;MenuItemName;";

        /// <summary>
        /// File columns which are not supposed to be added to the class columns
        /// </summary>
        private string mFileExcludedColumns = ";FileName;FileExtension;FileMimeType;FileSize;FileTitle;FileBinary;FileAttachment;";

        /// <summary>
        /// Maps a lower-case class name to the source table that holds that class's document data,
        /// as given by the "tablename" metadata setting. MigrateClasses fills it, and
        /// MigrateDocuments reads it to know which source table to query for each node. A class
        /// with no table has no entry, so the lookup returns null.
        /// </summary>
        private Hashtable mSourceCoupledTables = new Hashtable();
        /// <summary>
        /// Maps a lower-case class name to the primary key column taken from the class XML schema.
        /// MigrateDocuments passes it to GetDocument together with the table from
        /// mSourceCoupledTables, so both maps must be filled by MigrateClasses first.
        /// </summary>
        private Hashtable mSourcePrimaryColumns = new Hashtable();
        /// <summary>
        /// Maps a lower-case source class name to the name with "Doc" appended. It is used when the
        /// target already has a class of that name that is not a document type. MigrateDocuments
        /// checks this map before it looks up tables and classes, so documents follow their class
        /// to the new name.
        /// </summary>
        private Hashtable mClassNameTranslations = new Hashtable();

        /// <summary>
        /// Source config, loaded in LoadConfigs. Nearly every step reads it, for the source
        /// connection string, the multilingual flag, culture, secured areas and the store settings.
        /// Calling MigrateSite before a successful LoadConfigs leaves it null.
        /// </summary>
        private CustomAppConfig mSourceSettings = null;
        /// <summary>
        /// Target config, loaded in LoadConfigs. Only its CMSConnectionString is used, to point the
        /// CMS API at the target database.
        /// </summary>
        private CustomAppConfig mTargetSettings = null;

        /// <summary>
        /// Raw source root as set by the caller. Read it through SourceFolder, which removes
        /// trailing backslashes before paths are built from it.
        /// </summary>
        private string mSourceFolder = "";
        /// <summary>
        /// Raw target root; read it through TargetFolder for the same trailing-backslash trimming.
        /// </summary>
        private string mTargetFolder = "";

        /// <summary>
        /// The site created and looked up in step 1. It stays null until step 1 has run in this
        /// instance. Later steps read its SiteID without a null check, so they need step 1 to have
        /// run in the same object. RollbackMigration deletes the site only when this field is set.
        /// </summary>
        private SiteInfo mSite = null;

        /// <summary>
        /// Log sink supplied by the caller. Every step writes its start message here, and
        /// MigrateSite also hooks its LogEvent to the import engine's progress event.
        /// </summary>
        private IProgressLog mProgressLog;

        /// <summary>
        /// Last finished migration step
        /// </summary>
        private int mLastStep = mStepSite;

        /// <summary>
        /// Object with which the continue migration starts
        /// </summary>
        private string mContinueWithObject = "";

        // Helper variable
        private TranslationHelper mTranslations;

        /// <summary>
        /// Total progress
        /// </summary>
        private int mTotalProgress = 1;

        /// <summary>
        /// Total sub-progress 
        /// </summary>
        private int mTotalSubProgress = 1;

        /// <summary>
        /// Source data provider
        /// </summary>
        private CMS1DataProvider mSourceData;

        /// <summary>
        /// Last error message
        /// </summary>
        private string mErrorMessage;

        /// <summary>
        /// Last exception
        /// </summary>
        private Exception mLastException;

        /// <summary>
        /// Last object - used in progress
        /// </summary>
        private string mLastObject;

        /// <summary>
        /// Running migration
        /// </summary>
        protected bool mRunning;

        /// <summary>
        /// Cancel the running migration?
        /// </summary>
        protected bool mCancel;

        /// <summary>
        /// The site display name, code name and domain are set by the caller before MigrateSite.
        /// The code name prefixes settings keys, template code names, tax class names and the
        /// department name. The display name titles the template category, stylesheet, department
        /// and newsletter sender.
        /// </summary>
        private string mSiteDisplayName;
        private string mSiteName;
        private string mSiteDomain;
        /// <summary>
        /// Starts as "/" and is replaced in MigrateSettings by the source CMSDefaultAliasPath.
        /// MigrateDocuments compares each menu item path to it, case-insensitively, to decide which
        /// page template the root node gets.
        /// </summary>
        private string mDefaultAliasPath = "/";

        /// <summary>
        /// Keeps MigrateSite from subscribing to ImportProvider.OnProgressLog more than once per
        /// instance. Without it, each new run would add another handler and every import message
        /// would be logged once per earlier run.
        /// </summary>
        private bool logInitialized;
        /// <summary>
        /// True while a resumed run is still searching for mContinueWithObject inside
        /// MigrateDocuments. Rows before that object are skipped, and the first-time deletion of
        /// existing site content is not done. MigrateSite clears it after the first step of the
        /// loop, so it never affects the steps that follow.
        /// </summary>
        private bool mContinueLast;
        /// <summary>
        /// When resuming, true means the object that was being saved at the failure is skipped as
        /// well, rather than retried. MigrateDocuments clears it after the first row it reaches in
        /// normal mode.
        /// </summary>
        private bool mContinueNext;

        // Progress

        private int mCurrentProgress;
        /// <summary>
        /// Number of whole steps completed in this run. MigrateSite copies it into mCurrentProgress
        /// at the start of each loop pass, which discards any partial progress.
        /// </summary>
        private int mStepProgress;
        /// <summary>
        /// Items done in the current step, out of mTotalSubProgress. MigrateSite resets it to 0,
        /// and its total to 1, before each step; MigrateClasses and MigrateDocuments advance it per
        /// row.
        /// </summary>
        private int mCurrentSubProgress;

        // TRANSLATION TABLES

        /// <summary>
        /// Class ID translation table
        /// </summary>
        private Hashtable mClassTranslation = new Hashtable();

        /// <summary>
        /// User ID translation table
        /// </summary>
        private Hashtable mUsersTranslation = new Hashtable();

        /// <summary>
        /// Roles ID translation table
        /// </summary>
        private Hashtable mRolesTranslation = new Hashtable();

        /// <summary>
        /// Relationship names ID translation table
        /// </summary>
        private Hashtable mRelationshipNameTranslation = new Hashtable();

        /// <summary>
        /// Culture ID translation table
        /// </summary>
        private Hashtable mCultureTranslation = new Hashtable();

        /// <summary>
        /// Resource ID translation table
        /// </summary>
        private Hashtable mResourceTranslation = new Hashtable();

        /// <summary>
        /// Workflow ID translation table
        /// </summary>
        private Hashtable mWorkflowTranslation = new Hashtable();

        /// <summary>
        /// Workflow step ID translation table
        /// </summary>
        private Hashtable mWorkflowStepTranslation = new Hashtable();

        /// <summary>
        /// Default user
        /// </summary>
        private UserInfo mDefaultUser = null;

        /// <summary>
        /// Node GUIDs by path
        /// </summary>
        private Hashtable mNodeGUIDs = new Hashtable();

        /// <summary>
        /// Image selector fields
        /// </summary>
        private Hashtable mImageSelectorFields = null;

        /// <summary>
        /// File selector fields - used for conversion to GUID value
        /// </summary>
        private Hashtable mFileSelectorFields = null;

        /// <summary>
        /// Customer ID translation table
        /// </summary>
        private Hashtable mCustomerTranslation = new Hashtable();

        /// <summary>
        /// Address ID translation table
        /// </summary>
        private Hashtable mAddressTranslation = new Hashtable();

        /// <summary>
        /// Order status ID translation table
        /// </summary>
        private Hashtable mStatusTranslation = new Hashtable();

        /// <summary>
        /// Product ID translation table
        /// </summary>
        private Hashtable mProductTranslation = new Hashtable();

        /// <summary>
        /// Country ID translation table
        /// </summary>
        private Hashtable mCountryTranslation = new Hashtable();

        /// <summary>
        /// Newsletter ID translation table
        /// </summary>
        private Hashtable mNewsletterTranslation = new Hashtable();

        /// <summary>
        /// Subscriber ID translation table
        /// </summary>
        private Hashtable mSubscriberTranslation = new Hashtable();

        /// <summary>
        /// Default currency
        /// </summary>
        private CurrencyInfo mDefaultCurrency = null;

        /// <summary>
        /// Default payment
        /// </summary>
        private PaymentOptionInfo mDefaultPayment = null;

        /// <summary>
        /// Default shipping
        /// </summary>
        private ShippingOptionInfo mDefaultShipping = null;

        #endregion


        #region Constants

        /// <summary>
        /// Migration steps
        /// </summary>
        private const int mStepSite = 1;
        /// <summary>
        /// Step numbers must stay consecutive, because MigrateSite advances with i++ and treats any
        /// value it has no case for as the end. A gap in the numbers would end the run at the gap.
        /// Their order is the run order, and later steps depend on translation maps filled by
        /// earlier ones.
        /// </summary>
        private const int mStepSettings = 2;
        private const int mStepRoles = 3;
        private const int mStepUsers = 4;
        private const int mStepUserRoles = 5;
        private const int mStepRelationshipNames = 6;
        private const int mStepCultures = 7;
        private const int mStepResources = 8;
        private const int mStepWorkflows = 9;
        private const int mStepWorkflowStepRoles = 10;
        private const int mStepPageTemplates = 11;
        private const int mStepUserControls = 12;
        private const int mStepClasses = 13;
        private const int mStepTransformations = 14;
        private const int mStepQueries = 15;
        private const int mStepAllowedChildClasses = 16;
        private const int mStepRolePermissions = 17;
        private const int mStepCssStylesheets = 18;
        private const int mStepDocuments = 19;
        private const int mStepRelationships = 20;
        private const int mStepBizForms = 21;
        private const int mStepForums = 22;
        private const int mStepECommerce = 23;
        private const int mStepNewsletters = 24;
        private const int mStepNewsletterSubscribers = 25;
        private const int mStepNewsletterSubscriptions = 26;
        private const int mStepStartingSite = 27;
        /// <summary>
        /// Has no case of its own, so it reaches the default branch and ends the run. It is also
        /// the progress total. After step 27, mCurrentProgress becomes 27; the pass for 28 ends
        /// with 28, so Progress gives 100 * 28 / 28 = 100.
        /// </summary>
        private const int mStepLast = 28;

        #endregion


        #region Public properties

        /// <summary>
        /// Indicates if migration process is running
        /// </summary>
        public bool Running
        {
            get
            {
                return mRunning;
            }
        }


        /// <summary>
        /// Last migration error message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return mErrorMessage;
            }
            set
            {
                mErrorMessage = value;
            }
        }


        /// <summary>
        /// Last object - used in progress
        /// </summary>
        public string LastObject
        {
            get
            {
                return mLastObject;
            }
        }


        /// <summary>
        /// Last migration exception
        /// </summary>
        public Exception LastException
        {
            get
            {
                return mLastException;
            }
        }


        /// <summary>
        /// Log object
        /// </summary>
        public IProgressLog ProgressLog
        {
            get
            {
                return mProgressLog;
            }
            set
            {
                mProgressLog = value;
            }
        }


        /// <summary>
        /// Gets or sets the source folder
        /// </summary>
        public string SourceFolder
        {
            get
            {
                // Trims trailing backslashes so that "C:\src\" becomes "C:\src". Callers append
                // segments such as @"\CMSDesk\..." and expect exactly one separator.
                return mSourceFolder.TrimEnd('\\');
            }
            set
            {
                mSourceFolder = value;
            }
        }


        /// <summary>
        /// Gets or sets the target folder
        /// </summary>
        public string TargetFolder
        {
            get
            {
                // Same trimming as SourceFolder. The template import path, icon paths and control
                // paths are all concatenated onto this value.
                return mTargetFolder.TrimEnd('\\');
            }
            set
            {
                mTargetFolder = value;
            }
        }


        /// <summary>
        /// Loads the source and target configuration files
        /// </summary>
        public bool LoadConfigs()
        {
            // Source configuration
            try
            {
                // Only the target connection string goes into SqlHelperClass, so the CMS API works
                // against the target; the source one is read from these settings in step 1.
                mSourceSettings = new CustomAppConfig(this.SourceFolder);
            }
            catch (Exception ex)
            {
                // On failure, both the exception and a localized message are kept, and false is
                // returned. The caller is expected to show ErrorMessage and not start MigrateSite,
                // since mSourceSettings may be null.
                mLastException = ex;
                mErrorMessage = ResHelper.GetString("Error.LoadSourceConfig") + ": " + ex.Message;
                return false;
            }

            // Target configuration
            try
            {
                // The target config is read second, so a source failure returns before the target
                // connection is touched.
                mTargetSettings = new CustomAppConfig(this.TargetFolder);

                // Sets the connection string that every CMS API call in the later steps uses. From
                // here on, all provider reads and writes go to the target database, while source
                // data goes only through mSourceData.
                SqlHelperClass.ConnectionString = Convert.ToString(mTargetSettings.ConnectionStrings["CMSConnectionString"]);
            }
            catch (Exception ex)
            {
                mLastException = ex;
                mErrorMessage = ResHelper.GetString("Error.LoadTargetConfig") + ": " + ex.Message;
                return false;
            }

            // True only when both configuration files loaded and the target connection string was
            // assigned.
            return true;
        }


        #region Site properties

        /// <summary>
        /// Gets or sets the Site display name
        /// </summary>
        public string SiteDisplayName
        {
            get
            {
                return mSiteDisplayName;
            }
            set
            {
                mSiteDisplayName = value;
            }
        }


        /// <summary>
        /// Gets or sets the Site name
        /// </summary>
        public string SiteName
        {
            get
            {
                return mSiteName;
            }
            set
            {
                mSiteName = value;
            }
        }


        /// <summary>
        /// Gets or sets the Site domain
        /// </summary>
        public string SiteDomain
        {
            get
            {
                return mSiteDomain;
            }
            set
            {
                mSiteDomain = value;
            }
        }

        #endregion


        /// <summary>
        /// Runs migration
        /// </summary>
        public bool MigrateSite()
        {
            // Init progress
            mTotalProgress = mStepLast;
            // A fresh run starts from zero progress with mTotalProgress = 28. mTotalSubProgress is
            // 1, not 0, so SubProgress never divides by zero before a step sets its own total.
            mCurrentProgress = 0;
            mCurrentSubProgress = 0;
            mTotalSubProgress = 1;
            mStepProgress = 0;

            // Cancel automatically
            mCancel = false;

            // Subscribes the caller's log to the import engine only once per instance. ProgressLog
            // must already be set at this point, or creating the delegate throws.
            if (!logInitialized)
            {
                ImportProvider.OnProgressLog += new ImportProvider.OnProgressLogEventHandler(ProgressLog.LogEvent);
                logInitialized = true;
            }

            // A fresh run must not inherit resume state from an earlier failed run. Otherwise
            // MigrateDocuments would skip rows while looking for an old mContinueWithObject.
            mContinueLast = false;
            mContinueNext = false;
            mContinueWithObject = "";

            // Always starts at step 1, which imports the site again. Because the import
            // overwrites, an existing site of the same name is rebuilt rather than duplicated.
            return MigrateSite(mStepSite);
        }

        /// <summary>
        /// Continues migration. If skipCurrent is true the method continues with the task after the last one
        /// </summary>
        /// <param name="skipCurrent">If true, the method continues with the task after the last one</param>
        public bool ContinueMigration(bool skipCurrent)
        {
            // Resumes at the step that was running when the last run stopped. mContinueLast makes
            // MigrateDocuments skip ahead to mContinueWithObject and keep the documents already
            // saved. With skipCurrent true, that object itself is skipped too. Other steps ignore
            // these flags and rerun from the beginning.
            mContinueLast = true;
            mContinueNext = skipCurrent;

            return MigrateSite(mLastStep);
        }

        /// <summary>
        /// Continues next step
        /// </summary>
        public bool ContinueNextStep()
        {
            // Skips the failed step entirely and starts at the one after it, with no in-step
            // resume. For example, after a failure in step 19 (documents), the run continues at
            // step 20 (relationships).
            mContinueLast = false;
            mContinueNext = false;

            return MigrateSite(mLastStep + 1);
        }


        /// <summary>
        /// Current progress in percents
        /// </summary>
        public int Progress
        {
            get
            {
                // Integer percentage of whole steps done. For example, 13 finished steps out of 28
                // gives 1300 / 28 = 46. mTotalProgress is 1 or 28 and is never zero.
                return (100 * mCurrentProgress) / mTotalProgress;
            }
        }


        /// <summary>
        /// Current step progress in percents
        /// </summary>
        public int SubProgress
        {
            get
            {
                // Integer percentage inside the current step. For example, 150 of 400 documents
                // gives 37. Steps that do not set a total show 0 until the step ends.
                return (100 * mCurrentSubProgress) / mTotalSubProgress;
            }
        }


        /// <summary>
        /// Migrate site from specific step
        /// </summary>
        /// <param name="firstStep">First step to migrate</param>
        public bool MigrateSite(int firstStep)
        {
            // The whole step loop runs inside one try. An exception from any step ends the run,
            // stores the exception and a message with its stack trace, and returns false.
            // mLastStep keeps the number of the failed step for ContinueMigration.
            try
            {
                // i is the step about to run. It starts at firstStep, so ContinueMigration and
                // ContinueNextStep can enter the sequence in the middle.
                int i = firstStep;

                bool proceed = true;

                // Runs until the default branch sets proceed to false, or Cancel is seen at the
                // top of a pass.
                while (proceed)
                {
                    // Cancel migration?
                    if (mCancel)
                    {
                        // A cancelled run leaves the loop and returns true, just like a finished
                        // one. mLastStep still names the step that was interrupted, so
                        // ContinueMigration repeats that step.
                        break;
                    }

                    // Actualize progress
                    mCurrentProgress = mStepProgress;

                    // Recorded before the step runs, so that after an exception it points at the
                    // step that failed rather than the last one that finished.
                    mLastStep = i;

                    // Each step starts with total 1 and done 0. Steps that know their row count
                    // replace the total, and the others simply report 0.
                    mTotalSubProgress = 1;
                    mCurrentSubProgress = 0;

                    // Read again on every pass, so the class exclusions below always match the
                    // source's multilingual flag, even on a resumed run.
                    bool multilang = ValidationHelper.GetBoolean(mSourceSettings.AppSettings["CMSUseMultilingualSupport"], false);

                    // Don't migrate culture table in language support
                    if (!multilang)
                    {
                        // A single-language source excludes nothing, so cms.culture classes and
                        // documents are migrated like any other.
                        mExcludedClasses = "";
                    }
                    else
                    {
                        // In a multilingual source the culture is taken from the first segment of
                        // each alias path, so cms.culture classes and documents are skipped.
                        // MigrateDocuments still adds each culture to the site before the
                        // exclusion check.
                        mExcludedClasses = ";cms.culture;";
                    }
   
                    // Each case logs a localized message and calls one step. Most step methods
                    // return a bool that is not checked here; failures reach the caller as
                    // exceptions caught below.
                    switch (i)
                    {
                        // First step - Import portal data (create site)
                        case mStepSite:
                            #region "Import site"
                            
                            // Step 1 creates the target site from the template package and
                            // prepares the shared source readers that all later steps use.
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.ImportingSite"));

                            // Prepare site import properties
                            SiteImportSettings settings = new SiteImportSettings();
                            // The caller's site name, display name and domain become the new
                            // site's identity. The package is read from the target installation's
                            // own template folder.
                            settings.NewSiteName = SiteName;
                            settings.NewSiteDisplayName = SiteDisplayName;
                            settings.NewSiteDomain = SiteDomain;
                            // The path to the template package is built from TargetFolder plus the
                            // fixed subfolder and mSiteTemplateName.
                            settings.SourceFilePath = TargetFolder + @"\CMSSiteUtils\Templates\" + mSiteTemplateName;
                            settings.WebsitePath = TargetFolder;

                            // OverwriteAll lets the import replace objects that already exist.
                            // This is what allows a fresh MigrateSite to rerun step 1 on a site
                            // left by an earlier attempt.
                            settings.OverwriteAll = true;

                            // Newsletters, e-commerce, stylesheets and documents are left out of
                            // the import, because later steps bring them from the source.
                            settings.ImportNewsletters = false;
                            settings.ImportEcommerce = false;
                            settings.ImportCssStylesheets = false;
                            settings.ImportDocuments = false;
                            settings.ImportDocumentTypes = ImportObjectTypeEnum.SomeDocuments;
                            // Only these three document types are imported from the package, as
                            // the base that MigrateClasses then updates or extends.
                            settings.SelectedDocumentTypes = new string[] { "cms.root", "cms.menuitem", "cms.file" };

                            // Imports the site, then deletes the temporary files made while
                            // unpacking the package. The second argument to DeleteTemporaryFiles
                            // is passed as false.
                            ImportProvider.ImportSite(settings);
                            // Temporary files are removed straight after the import, before any
                            // lookup that could throw.
                            ImportProvider.DeleteTemporaryFiles(settings, false);

                            // Logged once the import call has returned.
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.SiteImported"));

                            // Get site
                            mSite = SiteInfoProvider.GetSiteInfo(SiteName);
                            // The import gives nothing back, so the site is looked up by name. A
                            // missing site throws, and MigrateSite ends the run with step 1 as
                            // mLastStep.
                            if (mSite == null)
                            {
                                // This exception is caught by the try above, which turns it into
                                // ErrorMessage.
                                throw new Exception("[MigrateSite]: Site name '" + SiteName + "' not found.");
                            }

                            // What follows sets static folder paths used by the metadata, data and
                            // file readers in every later step.
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingMetadata"));

                            // Migrate metadata
                            CMS1SettingsProvider metasettings = new CMS1SettingsProvider();
                            // The settings reader takes the source config and root, then reports
                            // the source's metadata, inline control and file folders.
                            metasettings.Configuration = mSourceSettings;
                            // Folders are resolved against SourceFolder.
                            metasettings.RootDirectory = SourceFolder;

                            // These three directories are static, so they are shared by every
                            // CMS1MetadataProvider, CMS1DataProvider and CMS1FileProvider created
                            // afterwards. Slashes are flipped to backslashes before each folder is
                            // combined with SourceFolder.
                            CMS1MetadataProvider.MetadataDirectory = UrlHelper.CombinePath(metasettings.MetadataFolder.Replace("/", @"\"), '\\', SourceFolder, null);
                            CMS1DataProvider.ASCXControlsDirectory = UrlHelper.CombinePath(metasettings.ASCXControlsFolder.Replace("/", @"\"), '\\', SourceFolder, null);
                            CMS1FileProvider.FilesDirectory = UrlHelper.CombinePath(metasettings.FilesFolder.Replace("/", @"\"), '\\', SourceFolder, null);
                            // Attachment handling in MigrateDocuments resolves paths against the
                            // target web root.
                            AttachmentManager.WebRootFullPath = TargetFolder;

                            // The single source data reader. Every later step reads source tables
                            // only through this object.
                            mSourceData = new CMS1DataProvider();
                            // Connects the reader with the source's CMSConnectionString from its
                            // AppSettings. This is separate from the target connection set in
                            // LoadConfigs.
                            mSourceData.ConnectionString = Convert.ToString(mSourceSettings.AppSettings["CMSConnectionString"]);

                            // A new translation helper for each run. MigratePageTemplates
                            // registers the mapping from old template file names to new IDs in it,
                            // and MigrateDocuments reads it, so step 11 must run before step 19 in
                            // the same run or resume.
                            mTranslations = new TranslationHelper();

                            #endregion

                            // Step 1 ends here. The loop then advances to settings.
                            break;

                        // Migrate settings
                        case mStepSettings:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingSettings"));
                            // Copies source application settings into the new site's settings
                            // keys.
                            MigrateSettings();
                            break;

                        // Migrate roles
                        case mStepRoles:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingRoles"));
                            MigrateRoles();
                            break;

                        // Migrate users
                        case mStepUsers:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingUsers"));
                            MigrateUsers();
                            break;

                        // Migrate user roles
                        case mStepUserRoles:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingUserRoles"));
                            this.MigrateUserRoles();
                            break;

                        // Migrate relationship names
                        case mStepRelationshipNames:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingRelationshipNames"));
                            MigrateRelationshipNames();
                            break;

                        // Migrate cultures
                        case mStepCultures:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingCultures"));
                            MigrateCultures();
                            break;

                        // Migrate resources
                        case mStepResources:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingResources"));
                            MigrateResources();
                            break;

                        // Migrate workflows
                        case mStepWorkflows:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingWorkflows"));
                            MigrateWorkflows();
                            break;

                        // Migrate workflow step roles
                        case mStepWorkflowStepRoles:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingWorkflowStepRoles"));
                            MigrateWorkflowStepRoles();
                            break;

                        // Migrate Page templates
                        case mStepPageTemplates:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingPageTemplates"));
                            MigratePageTemplates();
                            break;

                        // Migrate User controls
                        case mStepUserControls:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingUserControls"));
                            MigrateUserControls();
                            break;

                        // Migrate Classes
                        case mStepClasses:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingClasses"));
                            MigrateClasses();
                            break;

                        // Migrate Transformations
                        case mStepTransformations:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingTransformations"));
                            MigrateTransformations();
                            break;

                        // Migrate Queries
                        case mStepQueries:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingQueries"));
                            MigrateQueries();
                            break;

                        // Migrate AllowedChildClasses
                        case mStepAllowedChildClasses:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingAllowedChildClasses"));
                            MigrateAllowedChildClasses();
                            break;

                        // Migrate RolePermissions
                        case mStepRolePermissions:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingRolePermissions"));
                            MigrateRolePermissions();
                            break;

                        // Migrate CSS stylesheets
                        case mStepCssStylesheets:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingCssStylesheets"));
                            MigrateCssStylesheets();
                            break;

                        // Migrate documents
                        case mStepDocuments:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingDocuments"));
                            MigrateDocuments();
                            break;

                        // Migrate relationships
                        case mStepRelationships:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingRelationships"));
                            MigrateRelationships();
                            break;

                        // Migrate BizForms
                        case mStepBizForms:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingBizForms"));
                            MigrateBizForms();
                            break;

                        // Migrate Forums
                        case mStepForums:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingForums"));
                            MigrateForums();
                            break;

                        // Migrate E-Commerce
                        case mStepECommerce:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingECommerce"));
                            MigrateECommerce();
                            break;

                        // Migrate Newsletters
                        case mStepNewsletters:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingNewsletters"));
                            MigrateNewsletters();
                            break;

                        // Migrate Newsletter subscribers
                        case mStepNewsletterSubscribers:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingNewsletterSubscribers"));
                            MigrateNewsletterSubscribers();
                            break;

                        // Migrate Newsletter subscriptions
                        case mStepNewsletterSubscriptions:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingNewsletterSubscriptions"));
                            MigrateNewsletterSubscriptions();
                            break;

                        // Start site
                        case mStepStartingSite:
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.StartingSite"));
                            // Starts the site only after every data step has run.
                            SiteInfoProvider.RunSite(SiteName);
                            break;

                        // Reached for mStepLast (28), or for any step number without a case, and
                        // ends the loop.
                        default:
                            // Logs completion, after which the loop stops.
                            ProgressLog.LogEvent(ResHelper.GetString("Migration.Done"));
                            // proceed is set to false here, so the while loop ends after the
                            // counters below advance once more.
                            proceed = false;
                            break;
                    }

                    // Moves to the next step and counts this one as done. mStepProgress keeps the
                    // count, so the next pass drops any sub-step progress.
                    i++;
                    // Incremented after the step, even for the final default pass, which is why
                    // Progress reaches exactly 100.
                    mCurrentProgress++;
                    // mStepProgress keeps the count of whole steps done.
                    mStepProgress = mCurrentProgress;
                    // Resume flags apply only to the first step entered. Every later step runs in
                    // normal mode.
                    mContinueLast = false;
                    mContinueNext = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is kept for the caller; the message joins localized text, the
                // exception message and the stack trace.
                mLastException = ex;
                // The message includes the stack trace so the caller can see where in the step the
                // run failed.
                mErrorMessage = ResHelper.GetString("Error.MigrateSite") + ": " + ex.Message + "\n\n" + ex.StackTrace;

                // False tells the caller to read ErrorMessage or LastException and to use
                // ContinueMigration or ContinueNextStep.
                return false;
            }

            // Also returned after a cancel, as well as after a full run.
            return true;
        }


        /// <summary>
        /// APPSETTINGS
        /// </summary>
        private bool MigrateSettings()
        {
            // Each target key is the site code name plus "." plus the key name, so these settings
            // apply to the new site only. Some source keys are stored under different target
            // names, noted where they appear.
            CustomAppConfig source = mSourceSettings;

            // provider setting keys
            TreeProvider tree = new TreeProvider();

            // SITE KEYS
            SettingsKeyProvider.SetValue(SiteName + ".CMSFilesFolder", source.AppSettings["CMSFilesFolder"]);
            // Values are passed as read from the source. A key missing in the source passes
            // whatever the AppSettings lookup returns for it.
            SettingsKeyProvider.SetValue(SiteName + ".CMSCacheMinutes", source.AppSettings["CMSCacheMinutes"]);
            // The source key CMSCachePageInfoMinutes is stored as CMSCachePageInfo.
            SettingsKeyProvider.SetValue(SiteName + ".CMSCachePageInfo", source.AppSettings["CMSCachePageInfoMinutes"]);

            // culture settings
            string oldCulture = SettingsKeyProvider.GetStringValue(SiteName + ".CMSDefaultCultureCode");

            // The new default culture comes from the source, and falls back to the site's current
            // default when the source has none. ChangeCulture then moves the site's existing
            // documents from the old culture to the new one before the setting is stored. For
            // example, with old "en-us" and source "de-de", the imported root and template
            // documents become "de-de".
            string newCulture = ValidationHelper.GetString(source.AppSettings["CMSDefaultCultureCode"], oldCulture);
            // Runs before the setting below is written.
            tree.ChangeCulture(SiteName, oldCulture, newCulture);

            // Written after ChangeCulture, so the site's documents and its default culture setting
            // agree.
            SettingsKeyProvider.SetValue(SiteName + ".CMSDefaultCultureCode", newCulture);
            SettingsKeyProvider.SetValue(SiteName + ".CMSCombineWithDefaultCulture", source.AppSettings["CMSCombineWithDefaultCulture"]);

            // Email workflow
            SettingsKeyProvider.SetValue(SiteName + ".CMSSendWorkflowEmails", source.AppSettings["CMSSendWorkflowEmails"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSSendWorkflowEmailsFrom", source.AppSettings["CMSSendWorkflowEmailsFrom"]);

            SettingsKeyProvider.SetValue(SiteName + ".CMSSchedulerInterval", source.AppSettings["CMSSchedulerInterval"]);

            // SMTP server settings
            SettingsKeyProvider.SetValue(SiteName + ".CMSSMTPServer", source.AppSettings["CMSSMTPServer"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSSMTPServerUser", source.AppSettings["CMSSMTPServerUser"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSSMTPServerPassword", source.AppSettings["CMSSMTPServerPassword"]);

            // Object names
            SettingsKeyProvider.SetValue(SiteName + ".CMSDBObjectOwner", source.AppSettings["CMSDBObjectOwner"]);

            // URL Settings
            SettingsKeyProvider.SetValue(SiteName + ".CMSDefaultUrlPathPrefix", source.AppSettings["CMSDefaultUrlPathPrefix"]);
            // The source key CMSForbiddenFileSystemCharacters is stored as
            // CMSForbiddenURLCharacters.
            SettingsKeyProvider.SetValue(SiteName + ".CMSForbiddenURLCharacters", source.AppSettings["CMSForbiddenFileSystemCharacters"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSForbiddenCharactersReplacement", source.AppSettings["CMSForbiddenCharactersReplacement"]);

            // Security and license
            SettingsKeyProvider.SetValue(SiteName + ".CMSSecuredAreasLogonPage", source.AppSettings["CMSSecuredAreasLogonPage"]);

            // One source flag sets two target flags that are always opposites. For example, source
            // "true" gives CMSStoreFilesInDatabase = true and CMSStoreFilesInFileSystem = false. A
            // missing or unparsable value counts as false.
            bool store = ValidationHelper.GetBoolean(source.AppSettings["CMSStoreFilesInDatabase"], false);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStoreFilesInDatabase", store);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStoreFilesInFileSystem", !store);

            // Markup validation settings
            SettingsKeyProvider.SetValue(SiteName + ".CMSControlElement", source.AppSettings["CMSControlElement"]);

            // Content management
            SettingsKeyProvider.SetValue(SiteName + ".CMSMaxTreeNodes", source.AppSettings["CMSMaxTreeNodes"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSExcludedURLs", source.AppSettings["CMSExcludedDirectories"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSFriendlyURLExtension", source.AppSettings["CMSFriendlyURLStyle"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSUploadExtensions", source.AppSettings["CMSAllowedFileExtensions"]);

            SettingsKeyProvider.SetValue(SiteName + ".CMSUseCheckinCheckout", source.AppSettings["CMSUseCheckinCheckout"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSVersionHistoryLength", source.AppSettings["CMSVersionHistoryLength"]);

            // Each output filter flag defaults to true. If the overall filter is off, or the form
            // action fix is off, the target gets "/" as an excluded form-filter URL. The XHTML
            // filter is handled the same way with its own flag.
            bool filterOutput = ValidationHelper.GetBoolean(source.AppSettings["CMSUseOutputFilter"], true);
            bool filterForm = ValidationHelper.GetBoolean(source.AppSettings["CMSFixFormAction"], true);
            bool filterXHTML = ValidationHelper.GetBoolean(source.AppSettings["CMSFixXHTML"], true);

            // For example, CMSUseOutputFilter = false sets both exclusions, while CMSFixXHTML =
            // false alone sets only the XHTML one.
            if (!filterOutput || !filterForm)
            {
                SettingsKeyProvider.SetValue(SiteName + ".CMSExcludedFormFilterURLs", "/");
            }

            // Same rule as above, for the XHTML filter.
            if (!filterOutput || !filterXHTML)
            {
                SettingsKeyProvider.SetValue(SiteName + ".CMSExcludedXHTMLFilterURLs", "/");
            }

            // emails
            SettingsKeyProvider.SetValue(SiteName + ".CMSEmailEncoding", source.AppSettings["CMSEmailEncoding"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSLogSize", source.AppSettings["CMSEventLogLength"]);

            // Search settings
            mDefaultAliasPath = ValidationHelper.GetString(source.AppSettings["CMSDefaultAliasPath"], "/");
            // The field is kept so that MigrateDocuments can find the menu item whose template
            // becomes the root's template. It defaults to "/".
            SettingsKeyProvider.SetValue(SiteName + ".CMSDefaultAliasPath", mDefaultAliasPath);
            SettingsKeyProvider.SetValue(SiteName + ".CMSExcludeDocumentsFromSearch", source.AppSettings["CMSExcludeDocumentsFromSearch"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSExcludeDocumentTypesFromSearch", source.AppSettings["CMSExcludeDocumentTypesFromSearch"]);

            // Meta settings
            SettingsKeyProvider.SetValue(SiteName + ".CMSPageTitlePrefix", source.AppSettings["CMSPageTitlePrefix"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSPageDescriptionPrefix", source.AppSettings["CMSPageDescriptionPrefix"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSPageKeyWordsPrefix", source.AppSettings["CMSPageKeyWordsPrefix"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSGenerateThumbnails", source.AppSettings["CMSGenerateThumbnails"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSFileImportFolder", source.AppSettings["CMSUploadFolder"]);

            // Staging settings
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceEnabled", source.AppSettings["CMSStagingServiceEnabled"]);
            // Staging change logging is set to false whatever the source says. The other staging
            // values are copied as they are.
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingLogChanges", false);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceX509ClientBase64KeyId", source.AppSettings["CMSStagingServiceX509ClientBase64KeyId"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceX509ServerBase64KeyId", source.AppSettings["CMSStagingServiceX509ServerBase64KeyId"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceUsername", source.AppSettings["CMSStagingServiceUsername"]);
            SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServicePassword", source.AppSettings["CMSStagingServicePassword"]);
            // The source's certificate flag selects the target authentication mode: "X509" when
            // true, otherwise "USERNAME". A missing flag counts as false.
            bool useCertificates = ValidationHelper.GetBoolean(source.AppSettings["CMSStagingServiceUseX509Certificates"], false);
            if (useCertificates)
            {
                SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceAuthentication", "X509");
            }
            else
            {
                SettingsKeyProvider.SetValue(SiteName + ".CMSStagingServiceAuthentication", "USERNAME");
            }

            SettingsKeyProvider.SetValue(SiteName + ".CMSSendForumEmailsFrom", source.AppSettings["CMSSendForumPostsFrom"]);

            return true;
        }


        /// <summary>
        /// CSS STYLESHEETS
        /// </summary>
        private bool MigrateCssStylesheets()
        {
            // Clears the stylesheet provider's cache before reading it.
            CssStylesheetInfoProvider.Clear();

            // Migrate only main css stylesheet in current version
            string cssFile = ValidationHelper.GetString(mSourceSettings.AppSettings["CMSCSSVirtualPath"], "~/main.css").Replace(@"/", @"\");
            // The source stylesheet path comes from CMSCSSVirtualPath, or "~/main.css" if unset,
            // with slashes flipped and the path combined with SourceFolder. Only this one
            // stylesheet is migrated.
            string sourceFile = UrlHelper.CombinePath(cssFile, '\\', SourceFolder, SourceFolder);

            // Create CSS stylesheet only if main.css exists
            if (File.Exists(sourceFile))
            {
                // Create new CSS stylesheet
                CssStylesheetInfo cssi = CssStylesheetInfoProvider.GetCssStylesheetInfo(SiteName);
                // A stylesheet already named after the site is reused, so running this step again
                // updates the text rather than adding a second stylesheet.
                if (cssi == null)
                {
                    cssi = new CssStylesheetInfo();
                }
                // The stylesheet takes the site's code name and display name.
                cssi.StylesheetName = SiteName;
                cssi.StylesheetDisplayName = SiteDisplayName;

                // Get css from file
                StreamReader sr = new StreamReader(sourceFile);
                // The whole file is read into memory and stored as the stylesheet text.
                string cssText = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                // The file's full text becomes the stylesheet text.
                cssi.StylesheetText = cssText;

                // Save to db and associate with site
                CssStylesheetInfoProvider.SetCssStylesheetInfo(cssi);
                // Must follow SetCssStylesheetInfo, which assigns StylesheetID to a new
                // stylesheet.
                CssStylesheetInfoProvider.AddCssStylesheetToSite(cssi.StylesheetID, mSite.SiteID);

                // Set as default
                mSite.SiteDefaultStylesheetID = cssi.StylesheetID;
                // Makes the migrated stylesheet the site default and saves the site record.
                SiteInfoProvider.SetSiteInfo(mSite);
            }

            return true;
        }


        /// <summary>
        /// CLASSES
        /// </summary>
        private bool MigrateClasses()
        {
            // Clears the class provider's cache before classes are looked up.
            DataClassInfoProvider.Clear();

            // Reads every source class, then creates or updates a matching target document type,
            // its table, its queries, its site binding and its workflow scope. Along the way it
            // fills the maps that MigrateDocuments uses.
            CMS1DataProvider source = mSourceData;

            // Clear class translations
            mClassTranslation.Clear();

            // Get all document classes and site relationship
            DataSet ds = source.GetClasses();

            // An empty source class list leaves the target classes unchanged, and the method still
            // returns true.
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Set total subprogress
                mTotalSubProgress = ds.Tables[0].Rows.Count;

                // Create document types for Bizform and Custom tables
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Check the cancel status
                    if (mCancel)
                    {
                        break;
                    }

                    // The source ClassID is kept only as the key for mClassTranslation at the end
                    // of the loop.
                    int classId = ValidationHelper.GetInteger(dr["ClassID"], 0);
                    string className = ValidationHelper.GetString(dr["ClassName"], "");
                    // The class name is kept as the last object so the caller can show where the
                    // step was.
                    mLastObject = className;

                    // Looks up a target class with the same name, to decide between update, rename
                    // and create below.
                    DataClassInfo museClass = DataClassInfoProvider.GetDataClass(className);

                    // Every non doc type class needs to be converted. Add Doc extension to it
                    if ((museClass != null) && (!museClass.ClassIsDocumentType))
                    {
                        // A target class that exists but is not a document type cannot hold
                        // documents. The source class therefore becomes a new document type with
                        // "Doc" appended; for example, "abc.item" becomes "abc.itemDoc". From here
                        // on className holds the new name, so the metadata, table and key entries
                        // below are stored under it.
                        string newName = className + "Doc";
                        // Keyed by the lower-cased original name, because MigrateDocuments sees
                        // the original class name in each source document row.
                        mClassNameTranslations[className.ToLower()] = newName;
                        className = newName;
                        // Looks up the renamed class. If it does not exist yet, museClass is null
                        // and a new class is created below.
                        museClass = DataClassInfoProvider.GetDataClass(className);
                    }

                    // Get metadata from files
                    CMS1MetadataProvider metaSource = new CMS1MetadataProvider(className);

                    // An empty table name means the class has no table of its own; it is then
                    // created as not coupled, below.
                    string dataTable = ValidationHelper.GetString(metaSource.Settings["tablename"], "");
                    // Only classes with a table get an entry, so uncoupled classes have none in
                    // mSourceCoupledTables.
                    if (dataTable != "")
                    {
                        // Keyed by lower-cased name, matching the lookups in MigrateDocuments.
                        mSourceCoupledTables[className.ToLower()] = dataTable;
                    }

                    // Primary
                    string classXMLSchema = metaSource.XmlSchema;
                    // The primary key column is read from the class XML schema; an empty result
                    // leaves no entry.
                    string classPrimaryColumn = ValidationHelper.GetString(SqlGenerator.GetPKName(classXMLSchema), "");
                    if (classPrimaryColumn != "")
                    {
                        // Also keyed by lower-cased name.
                        mSourcePrimaryColumns[className.ToLower()] = classPrimaryColumn;
                    }

                    // Check the excluded classes
                    if (mExcludedClasses.IndexOf(";" + className.ToLower() + ";") >= 0)
                    {
                        // Ignore excluded class
                        mCurrentSubProgress++;
                        // Excluded classes are still counted in the sub-progress. Their table and
                        // key entries were stored just above, before this check.
                        continue;
                    }

                    // A new class is built when no target class exists, or when the one found is
                    // not a document type. This covers the case where the renamed "Doc" class also
                    // turned out not to be a document type.
                    if ((museClass == null) || (!museClass.ClassIsDocumentType))
                    {
                        museClass = new DataClassInfo();

                        // Coupling comes from the source's IsCoupledClass flag, but a class with
                        // no table is forced to be uncoupled.
                        museClass.ClassIsCoupledClass = ValidationHelper.GetBoolean(dr["IsCoupledClass"], false);
                        museClass.ClassIsDocumentType = true;
                        museClass.ClassTableName = dataTable;

                        // Without a table name there is nowhere to store class data, so the class
                        // cannot be coupled.
                        if (dataTable == "")
                        {
                            museClass.ClassIsCoupledClass = false;
                        }
                    }

                    // The display name is copied on both the new and the update paths.
                    museClass.ClassDisplayName = ValidationHelper.GetString(dr["ClassDisplayName"], "");

                    // Resolve form defintion
                    string formDefinition = ValidationHelper.GetString(metaSource.Forms["default"], "");
                    // A coupled class needs a form definition, because its table is created from
                    // it. A missing or blank "default" form ends the whole step with an exception
                    // that names the class.
                    if ((formDefinition.Trim() == "") && museClass.ClassIsCoupledClass)
                    {
                        // This exception ends the run; ContinueMigration retries this step from
                        // its first class.
                        throw new Exception("[MigrationProvider.MigrateClasses]: Missing XML form definition for document type '" + className + "' please check the source project metadata folder.");
                    }

                    // These properties are set the same way for new and existing classes, with XML
                    // schema, versioning and publish settings taken from the source.
                    museClass.ClassIsDocumentType = true;
                    museClass.ClassName = className;
                    // The node name source comes from the "nodenamesourceattribute" metadata
                    // setting, unless the switch below overrides it for menu items and files.
                    museClass.ClassNodeNameSource = ValidationHelper.GetString(metaSource.Settings["nodenamesourceattribute"], "");
                    museClass.ClassShowAsSystemTable = false;
                    museClass.ClassShowTemplateSelection = false;
                    museClass.ClassUsePublishFromTo = ValidationHelper.GetBoolean(metaSource.Settings["usepublishfromtofields"], false);
                    museClass.ClassUsesVersioning = ValidationHelper.GetBoolean(dr["UseVersioning"], false);
                    museClass.ClassXmlSchema = classXMLSchema;

                    // Special handling for class names
                    string excludeColumns = null;
                    // Chosen by lower-cased class name. Menu item and file classes get a list of
                    // columns to keep out of the class form, and a fixed node name source column.
                    // Newsletter classes and the root get no page URLs, and every other class
                    // copies its edit, view and list page URLs from metadata.
                    switch (className.ToLower())
                    {
                        // Menu item
                        case "cms.menuitem":
                            // These columns are mapped onto document fields in MigrateDocumentData
                            // rather than stored as class columns.
                            excludeColumns = mMenuItemExcludedColumns;
                            museClass.ClassNodeNameSource = "MenuItemName";
                            break;

                        // File
                        case "cms.file":
                            excludeColumns = mFileExcludedColumns;
                            museClass.ClassNodeNameSource = "FileName";
                            break;

                        // Root
                        case "cms.root":
                            // The root keeps the properties set above and gets no page URLs.
                            break;

                        // Newsletter document classes
                        case "cms.newsletter":
                        // The three newsletter classes share this case and get no page URLs.
                        case "cms.newslettercontainer":
                        case "cms.newsletterissue":
                            // No edit page url specified
                            break;

                        // Content items
                        default:
                            // Content classes take their editing, view and list page URLs from the
                            // cmseditpage, cmsviewpage and cmslistpage metadata settings.
                            museClass.ClassEditingPageURL = ValidationHelper.GetString(metaSource.Settings["cmseditpage"], "");
                            museClass.ClassViewPageUrl = ValidationHelper.GetString(metaSource.Settings["cmsviewpage"], "");
                            museClass.ClassListPageURL = ValidationHelper.GetString(metaSource.Settings["cmslistpage"], "");
                            break;
                    }

                    // ClassID of 0 or less means the class has not been saved yet, which is the
                    // create path. A class found on the target takes the update path below.
                    if (museClass.ClassID <= 0)
                    {
                        // Add new class
                        museClass.ClassFormDefinition = formDefinition;
                        // Check if tablename_schema field exist if not create new table
                        if (museClass.ClassIsCoupledClass && TableManager.TableExists(museClass.ClassTableName))
                        {
                            // If the source table name is already taken on the target, a unique
                            // name based on the class name is used, with dots replaced by
                            // underscores, so "abc.item" starts from "abc_item". This happens
                            // before the first save, so the class is stored with the table it will
                            // really use.
                            museClass.ClassTableName = TableManager.GetUniqueTableName(museClass.ClassName.Replace(".", "_"));
                        }
                        // Saving assigns ClassID, which the table, icon, permissions, site binding
                        // and queries below all need.
                        DataClassInfoProvider.SetDataClass(museClass);

                        if (museClass.ClassIsCoupledClass && (museClass.ClassFormDefinition != null))
                        {
                            // The new table is built from the source form definition.
                            TableManager.CreateTableBySchema(museClass.ClassTableName, museClass.ClassFormDefinition);
                        }

                        // Refresh icon
                        string sourceIcon = SourceFolder + @"\CMSDesk\Design\Icons\" + museClass.ClassName + ".gif";
                        // The source icon path uses the class name as it is; the target icon path
                        // replaces dots with underscores.
                        string targetIcon = TargetFolder + @"\App_Themes\Default\Images\CMSDesk\Icons\" + museClass.ClassName.Replace(".", "_") + ".gif";

                        // When the source has no icon for the class, a stock icon from the target
                        // theme is copied instead: default.gif for coupled classes and
                        // defaultcontainer.gif for the others.
                        if (!File.Exists(sourceIcon))
                        {
                            if (museClass.ClassIsCoupledClass)
                            {
                                sourceIcon = TargetFolder + @"\App_Themes\Default\Images\CMSDesk\Icons\default.gif";
                            }
                            else
                            {
                                sourceIcon = TargetFolder + @"\App_Themes\Default\Images\CMSDesk\Icons\defaultcontainer.gif";
                            }
                        }

                        // Overwrites an existing target icon. A missing stock icon makes File.Copy
                        // throw and ends the step.
                        File.Copy(sourceIcon, targetIcon, true);

                        // Create default class permissions
                        PermissionNameInfoProvider.CreateDefaultClassPermissions(museClass.ClassID);
                    }
                    else
                    {
                        // Update existing class
                        DataClassInfoProvider.SetDataClass(museClass);

                        // Only coupled classes with a form definition have their form and table
                        // brought in line with the source. Uncoupled ones are simply saved.
                        if (museClass.ClassIsCoupledClass && (museClass.ClassFormDefinition != null))
                        {
                            // Combine with default form
                            if (excludeColumns != null)
                            {
                                // For menu items and files, the source form is combined into the
                                // target's existing definition, leaving out the excluded columns.
                                // This keeps the target's own columns for those classes. Every
                                // other class takes the source form as it is.
                                FormInfo oldInfo = new FormInfo(museClass.ClassFormDefinition);
                                FormInfo newInfo = new FormInfo(formDefinition);
                                // The combined definition replaces the class form definition.
                                oldInfo.CombineWithForm(newInfo, true, excludeColumns);
                                museClass.ClassFormDefinition = oldInfo.GetXmlDefinition();
                            }
                            else
                            {
                                // Other classes take the source form definition unchanged.
                                museClass.ClassFormDefinition = formDefinition;
                            }

                            // Update table
                            if (!TableManager.TableExists(museClass.ClassTableName))
                            {
                                // A class may exist without its table, for example after a failed
                                // earlier run, so the table is created rather than altered.
                                TableManager.CreateTableBySchema(museClass.ClassTableName, museClass.ClassFormDefinition);
                            }
                            else
                            {
                                // Class already exist, update table structure
                                TableManager.UpdateTableBySchema(museClass.ClassTableName, museClass.ClassFormDefinition, excludeColumns);
                            }

                            // Saved a second time, because the form definition changed after the
                            // first save.
                            DataClassInfoProvider.SetDataClass(museClass);
                        }
                    }

                    // Add class to site
                    DataClassInfoProvider.AddClassToSite(museClass.ClassID, mSite.SiteID);

                    // Generate default queries
                    GenerateDefaultQueries(className);

                    // Add workflowscope
                    int workflowId = ValidationHelper.GetInteger(dr["WorkflowID"], 0);
                    // The source workflow is translated through the map filled by MigrateWorkflows
                    // (step 9), so workflows must be migrated before classes. An unknown or
                    // missing workflow gives 0 and no scope.
                    workflowId = TranslateId(workflowId, mWorkflowTranslation);
                    // A scope is added only when the workflow translated to a positive ID.
                    if (workflowId > 0)
                    {
                        WorkflowScopeInfo wsi = new WorkflowScopeInfo();
                        wsi.ScopeWorkflowID = workflowId;
                        // The scope starts at "/" on the new site and is limited to this class. A
                        // new scope is saved on every run of this step.
                        wsi.ScopeStartingPath = "/";
                        wsi.ScopeSiteID = mSite.SiteID;
                        wsi.ScopeClassID = museClass.ClassID;

                        WorkflowInfoProvider.SetWorkflowScopeInfo(wsi);
                    }

                    // Set up class translation
                    mClassTranslation[classId] = museClass.ClassID;
                    // Counts each migrated class, so the sub-progress ends at the number of source
                    // classes.
                    mCurrentSubProgress++;
                }
            }

            return true;
        }


        /// <summary>
        /// TRANSFORMATIONS
        /// </summary>
        private bool MigrateTransformations()
        {
            // Clears the transformation cache before reading.
            TransformationInfoProvider.Clear();

            CMS1DataProvider source = mSourceData;

            // Get all document classes and site relationship
            DataSet ds = source.GetClasses();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Create transformations
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Walks the same source class list as MigrateClasses, with the same
                    // exclusions.
                    string className = ValidationHelper.GetString(dr["ClassName"], "");
                    mLastObject = className;

                    // Check the excluded classes
                    if (mExcludedClasses.IndexOf(";" + className.ToLower() + ";") >= 0)
                    {
                        // Ignore excluded class
                        continue;
                    }

                    // Uses the class name exactly as it appears in the source row.
                    DataClassInfo museClass = DataClassInfoProvider.GetDataClass(className);

                    // A class missing on the target ends the step. MigrateClasses must have run
                    // first.
                    if (museClass == null)
                    {
                        throw new Exception("[MigrationProvider.MigrateClasses]: Class name '" + className + "' not found.");
                    }

                    // Get metadata from files
                    CMS1MetadataProvider metaSource = new CMS1MetadataProvider(className);

                    // Migrate transformations
                    foreach (TransformationInfo ti in metaSource.Transformations.Values)
                    {
                        // The last object becomes the transformation's full name, so a failure
                        // names the transformation rather than the class.
                        mLastObject = ti.TransformationFullName;

                        // Check whether the transformation already exits
                        TransformationInfo existing = TransformationInfoProvider.GetTransformation(ti.TransformationFullName);
                        // An existing transformation with the same full name keeps its ID, so
                        // SetTransformation updates it rather than adding a copy.
                        if (existing != null)
                        {
                            ti.TransformationID = existing.TransformationID;
                        }

                        // The transformation is tied to the target class ID, which differs from
                        // the source ID.
                        ti.TransformationClassID = museClass.ClassID;
                        TransformationInfoProvider.SetTransformation(ti);
                    }
                }
            }


            return true;
        }


        /// <summary>
        /// QUERIES
        /// </summary>
        private bool MigrateQueries()
        {
            // Clears the query cache so that the lookups below see the default queries generated
            // by MigrateClasses.
            QueryProvider.Clear();

            CMS1DataProvider source = mSourceData;

            // Get all document classes and site relationship
            DataSet ds = source.GetClasses();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Create queries
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Walks the source classes, skipping excluded ones, and adds each class's
                    // metadata queries to the target class of the same name.
                    string className = ValidationHelper.GetString(dr["ClassName"], "");
                    mLastObject = className;

                    // Check the excluded classes
                    if (mExcludedClasses.IndexOf(";" + className.ToLower() + ";") >= 0)
                    {
                        // Ignore excluded class
                        continue;
                    }

                    DataClassInfo museClass = DataClassInfoProvider.GetDataClass(className);

                    if (museClass == null)
                    {
                        throw new Exception("[MigrationProvider.MigrateClasses]: Class name '" + className + "' not found.");
                    }

                    // Get metadata from files
                    CMS1MetadataProvider metaSource = new CMS1MetadataProvider(className);

                    // Migrate queries
                    foreach (Query query in metaSource.Queries.Values)
                    {
                        // Queries are addressed by class name plus "." plus query name; for
                        // example, "abc.item.selectall".
                        string queryFullName = className + "." + query.QueryName;
                        mLastObject = queryFullName;

                        Query tmpQuery = null;

                        // A lookup that throws is treated the same as not found, so the query is
                        // then added.
                        try
                        {
                            // Fetches any existing query under the full name.
                            tmpQuery = QueryProvider.GetQuery(queryFullName);
                        }
                        catch { }

                        // Update only non-existing queries
                        if (tmpQuery == null)
                        {
                            // Only queries not already on the target are added. Queries that
                            // MigrateClasses generated, and any from an earlier run, are left as
                            // they are.
                            query.QueryClassId = museClass.ClassID;
                            QueryProvider.SetQuery(query);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// ALLOWED CHILD CLASSES
        /// </summary>
        private bool MigrateAllowedChildClasses()
        {
            // Each source row names a parent and a child class; the pair is allowed on the target
            // only when both classes exist there.
            CMS1DataProvider source = mSourceData;

            // Get all classes and child class 
            DataSet ds = source.GetAllowedChildClasses();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Allow child classes
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Classes are matched by name, so classes renamed with "Doc" in MigrateClasses
                    // are looked up under their source names here.
                    string parentClassName = ValidationHelper.GetString(dr["ParentClassName"], "");
                    string childClassName = ValidationHelper.GetString(dr["ChildClassName"], "");

                    mLastObject = parentClassName + " - " + childClassName;

                    // Check the excluded classes
                    if ((mExcludedClasses.IndexOf(";" + parentClassName.ToLower() + ";") >= 0) || (mExcludedClasses.IndexOf(";" + childClassName.ToLower() + ";") >= 0))
                    {
                        // Ignore excluded class
                        continue;
                    }

                    // Both classes are looked up by name on the target.
                    DataClassInfo parentMuseClass = DataClassInfoProvider.GetDataClass(parentClassName);
                    DataClassInfo childMuseClass = DataClassInfoProvider.GetDataClass(childClassName);

                    // A pair with a missing class is skipped without an error.
                    if ((parentMuseClass != null) && (childMuseClass != null))
                    {
                        DataClassInfoProvider.AllowChildClass(parentMuseClass.ClassID, childMuseClass.ClassID);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// USERS
        /// </summary>
        private bool MigrateUsers()
        {
            // Creates or updates one target user for each source user, adds them to the new site,
            // and records each ID in mUsersTranslation.
            CMS1DataProvider source = mSourceData;

            // Prepare variables
            string passwordFormat = ValidationHelper.GetString(mSourceSettings.AppSettings["CMSPasswordFormat"], "");
            // The source default user ID is compared with each row below. The password format
            // applies to every migrated user.
            int defaultUserId = ValidationHelper.GetInteger(mSourceSettings.AppSettings["CMSDefaultUserID"], 0);

            // Get users from the source project
            DataSet dsUsers = source.GetUsers();

            // Create users
            if (!DataHelper.DataSourceIsEmpty(dsUsers))
            {
                // Users are matched by user name, so running the step again updates existing users
                // rather than adding duplicates.
                foreach (DataRow drUser in dsUsers.Tables[0].Rows)
                {
                    // Get basic user info
                    int userId = ValidationHelper.GetInteger(drUser["UserID"], 0);
                    string userName = ValidationHelper.GetString(drUser["UserName"], "");
                    mLastObject = userName;

                    // Check if user already exist
                    UserInfo ui = UserInfoProvider.GetUserInfo(userName);
                    // Only new users are enabled here; the enabled state of existing target users
                    // is left unchanged.
                    if (ui == null)
                    {
                        ui = new UserInfo();
                        // New users start enabled.
                        ui.Enabled = true;
                    }

                    // Set up user info
                    ui.Email = ValidationHelper.GetString(drUser["Email"], "");
                    ui.FullName = ValidationHelper.GetString(drUser["FullName"], "");
                    ui.FirstName = ValidationHelper.GetString(drUser["FirstName"], "");
                    ui.MiddleName = ValidationHelper.GetString(drUser["MiddleName"], "");
                    ui.LastName = ValidationHelper.GetString(drUser["LastName"], "");
                    // The password format comes from the source settings. The stored password
                    // value below is copied as it is, so the two stay consistent.
                    ui.PasswordFormat = passwordFormat;
                    ui.PreferredCultureCode = ValidationHelper.GetString(drUser["PreferredContentCultureCode"], "");
                    ui.PreferredUICultureCode = ValidationHelper.GetString(drUser["PreferredUICultureCode"], "");
                    ui.UserName = userName;

                    // Set UserPassword directly
                    ui.SetValue("UserPassword", drUser["UserPassword"]);

                    // Saving assigns UserID, which the site binding, default-user setting and
                    // translation map need.
                    UserInfoProvider.SetUserInfo(ui);

                    // Binds the user to the new site by name.
                    UserInfoProvider.AddUserToSite(ui.UserName, SiteName);

                    // Set the default user
                    if (userId == defaultUserId)
                    {
                        // The target default user setting gets the new ID. mDefaultUser becomes
                        // the user under which MigrateDocuments and MigrateRelationships work.
                        SettingsKeyProvider.SetValue(SiteName + ".CMSDefaultUserID", ui.UserID);
                        mDefaultUser = ui;
                    }

                    // Set translation
                    mUsersTranslation[userId] = ui.UserID;

                }
            }

            // Default user check
            if (mDefaultUser == null)
            {
                // If no source user matched CMSDefaultUserID, the account named "administrator" is
                // used. mDefaultUser may still be null if that account does not exist either.
                mDefaultUser = UserInfoProvider.GetUserInfo("administrator");
            }

            return true;
        }


        /// <summary>
        /// ROLES
        /// </summary>
        private bool MigrateRoles()
        {
            // Creates or updates site roles by name and records each source RoleID in
            // mRolesTranslation, which MigrateDocuments uses for ACL items.
            CMS1DataProvider source = mSourceData;

            // Get roles from the source project
            DataSet ds = source.GetRoles();

            // Create roles
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Create roles
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Get basic role info
                    int roleId = ValidationHelper.GetInteger(dr["RoleID"], 0);
                    string roleName = ValidationHelper.GetString(dr["RoleName"], "");
                    mLastObject = roleName;

                    // Set up role info
                    RoleInfo ri = RoleInfoProvider.GetRoleInfo(roleName, SiteName);
                    // A role is matched by name within this site, so reruns update rather than
                    // add.
                    if (ri == null)
                    {
                        ri = new RoleInfo();
                    }
                    ri.DisplayName = ValidationHelper.GetString(dr["RoleDisplayName"], "");
                    ri.RoleName = roleName;
                    // Roles are tied to the new site.
                    ri.SiteID = mSite.SiteID;

                    // Saving assigns RoleID, which the translation map records.
                    RoleInfoProvider.SetRoleInfo(ri);

                    // Set up translation
                    mRolesTranslation[roleId] = ri.RoleID;

                }
            }

            return true;
        }


        /// <summary>
        /// USER ROLES
        /// </summary>
        private bool MigrateUserRoles()
        {
            CMS1DataProvider source = mSourceData;

            // Get user roles for existing users
            DataSet ds = source.GetUserRoles();

            // Link roles with users
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Links users to roles by name, so the users (step 4) and roles (step 3) steps
                    // must have created both first.
                    string userName = ValidationHelper.GetString(dr["UserName"], "");
                    string roleName = ValidationHelper.GetString(dr["RoleName"], "");

                    // The last object is "user - role", for the progress display.
                    mLastObject = userName + " - " + roleName;

                    // Add role to user
                    UserInfoProvider.AddUserToRole(userName, roleName, SiteName);

                    // Besides the role link, membership in some source roles sets user flags on
                    // the target account.
                    UserInfo ui = null;

                    // Setup administrators and editors
                    switch (roleName.ToLower())
                    {
                        // Membership in cms.administrators (compared case-insensitively) makes the
                        // user a global administrator.
                        case "cms.administrators":
                            ui = UserInfoProvider.GetUserInfo(userName);
                            if (ui != null)
                            {
                                ui.IsGlobalAdministrator = true;

                                UserInfoProvider.SetUserInfo(ui);
                            }
                            break;

                        // Membership in any of these three roles sets the user's editor flag.
                        case "cms.editors":
                        case "cms.developers":
                        case "cms.fileeditors":
                            ui = UserInfoProvider.GetUserInfo(userName);
                            if (ui != null)
                            {
                                ui.IsEditor = true;

                                UserInfoProvider.SetUserInfo(ui);
                            }
                            break;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// ROLE PERMISSIONS
        /// </summary>
        private bool MigrateRolePermissions()
        {
            CMS1DataProvider source = mSourceData;

            // Get role permissions
            DataSet ds = source.GetRolePermissions();

            // Link roles and permissions
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Get role
                    string roleName = ValidationHelper.GetString(dr["RoleName"], "");
                    // Roles are looked up by name on the new site; a role missing there means its
                    // permission rows are skipped.
                    RoleInfo ri = RoleInfoProvider.GetRoleInfo(roleName, SiteName);
                    // Rows for roles that do not exist on the new site are skipped.
                    if (ri != null)
                    {
                        // Get info
                        string permName = ValidationHelper.GetString(dr["PermissionName"], "");
                        string className = ValidationHelper.GetString(dr["ClassName"], "");
                        string resName = ValidationHelper.GetString(dr["ResourceName"], "");

                        // Handle resource renames
                        switch (resName.ToLower())
                        {
                            // Source resource names that the target stores under other names are
                            // renamed here, together with the permissions that changed name. For
                            // example, "e-commerce" with "read" becomes resource "CMS.ECommerce"
                            // with "ECommerceRead". Permissions not listed keep their names.
                            case "bizforms.bizforms":
                                resName = "CMS.Form";
                                switch (permName.ToLower())
                                {
                                    case "deleteform":
                                        permName = "DeleteFormAndData";
                                        break;
                                }
                                break;

                            // cms.contentstaging becomes CMS.Staging, and its "publish" permission
                            // becomes "ManageTasks".
                            case "cms.contentstaging":
                                resName = "CMS.Staging";
                                switch (permName.ToLower())
                                {
                                    case "publish":
                                        permName = "ManageTasks";
                                        break;
                                }
                                break;

                            // Both the e-commerce "modify" and "read" permissions get new names.
                            case "e-commerce":
                                resName = "CMS.ECommerce";
                                switch (permName.ToLower())
                                {
                                    case "modify":
                                        permName = "ECommerceModify";
                                        break;
                                    case "read":
                                        permName = "ECommerceRead";
                                        break;
                                }
                                break;

                            // The resource name stays the same; only "read" is renamed, to "Open".
                            case "cms.tools":
                                switch (permName.ToLower())
                                {
                                    case "read":
                                        permName = "Open";
                                        break;
                                }
                                break;

                            // For cms.newsletter, "create" becomes "AuthorIssues", and "modify"
                            // expands into three permissions.
                            case "cms.newsletter":
                                switch (permName.ToLower())
                                {
                                    case "create":
                                        permName = "AuthorIssues";
                                        break;
                                    case "modify":
                                        // One source permission becomes a ';' list. Each name in
                                        // it is looked up and linked below.
                                        permName = "Configure;ManageSubscribers;ManageTemplates";
                                        break;
                                }
                                break;
                        }

                        // Splitting by ';' gives one name for ordinary permissions and three for
                        // the expanded newsletter case, so the role gets one link per name.
                        foreach (string name in permName.Split(';'))
                        {
                            // A permission name that does not exist on the target for this
                            // resource and class is skipped.
                            PermissionNameInfo pni = PermissionNameInfoProvider.GetPermissionNameInfo(name, resName, className);
                            if (pni != null)
                            {
                                // Link permission
                                GlobalPermissionProvider.SetRolePermission(ri.RoleID, pni.PermissionId);
                            }
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// RELATIONSHIP NAMES
        /// </summary>
        private bool MigrateRelationshipNames()
        {
            CMS1DataProvider source = mSourceData;

            // The map is cleared so a rerun does not keep IDs from an earlier attempt.
            mRelationshipNameTranslation.Clear();

            // Create site relationship names
            DataSet dsRelationships = source.GetRelationshipNames();

            if (!DataHelper.DataSourceIsEmpty(dsRelationships))
            {
                foreach (DataRow dr in dsRelationships.Tables[0].Rows)
                {
                    int relationshipId = ValidationHelper.GetInteger(dr["RelationshipNameID"], 0);
                    string relationshipName = ValidationHelper.GetString(dr["RelationshipName"], "");
                    mLastObject = relationshipName;

                    // Matched by name, so an existing relationship name is updated, bound to the
                    // site and translated.
                    RelationshipNameInfo rni = RelationshipNameInfoProvider.GetRelationshipNameInfo(relationshipName);
                    if (rni == null)
                    {
                        rni = new RelationshipNameInfo();
                    }

                    rni.RelationshipDisplayName = ValidationHelper.GetString(dr["RelationshipDisplayName"], "");
                    rni.RelationshipName = relationshipName;

                    RelationshipNameInfoProvider.SetRelationshipNameInfo(rni);
                    // Binding needs the ID assigned by the save above.
                    RelationshipNameInfoProvider.AddRelationshipNameToSite(rni.RelationshipNameId, mSite.SiteID);

                    // Maps the source RelationshipNameID to the new ID.
                    mRelationshipNameTranslation[relationshipId] = rni.RelationshipNameId;
                }
            }

            return true;
        }


        /// <summary>
        /// CULTURES
        /// </summary>
        private bool MigrateCultures()
        {
            // Clears the culture cache before the lookups below.
            CultureInfoProvider.Clear();

            CMS1DataProvider source = mSourceData;

            // Create cultures
            DataSet ds = source.GetCultures();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int cultureId = ValidationHelper.GetInteger(dr["CultureID"], 0);
                    string cultureCode = ValidationHelper.GetString(dr["CultureCode"], "");
                    mLastObject = cultureCode;

                    CultureInfo ci = CultureInfoProvider.GetCultureInfo(cultureCode);

                    // A new culture uses its code as its short name; an existing culture keeps its
                    // short name.
                    if (ci == null)
                    {
                        ci = new CultureInfo();
                        ci.CultureShortName = cultureCode;
                    }

                    ci.CultureName = ValidationHelper.GetString(dr["CultureDisplayName"], "");
                    ci.CultureCode = cultureCode;

                    // The culture is created or updated, with its display name taken from the
                    // source.
                    CultureInfoProvider.SetCultureInfo(ci);

                    // Maps the source CultureID to the target ID.
                    mCultureTranslation[cultureId] = ci.CultureID;

                }
            }

            return true;
        }


        /// <summary>
        /// RESOURCES
        /// </summary>
        private bool MigrateResources()
        {
            CMS1DataProvider source = mSourceData;
            // The map is cleared first, so only resources handled below appear in it.
            mResourceTranslation.Clear();

            // Create resources
            DataSet ds = source.GetResources();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int resourceId = ValidationHelper.GetInteger(dr["ResourceID"], 0);
                    string resourceName = ValidationHelper.GetString(dr["ResourceName"], "");
                    mLastObject = resourceName;

                    // Source resources fall into three groups, compared case-insensitively.
                    // Modules the target already provides are only translated to their existing ID
                    // and are not changed. Modules that the target stores under other names are
                    // skipped and get no translation. All others are created or updated and bound
                    // to the site.
                    switch (resourceName.ToLower())
                    {
                        // For these names the existing target resource is reused as it is. A
                        // missing one is left out of the translation map.
                        case "cms.form":
                        case "cms.administration":
                        case "cms.content":
                        case "cms.tools":
                        case "cms.staging":
                        case "cms.ecommerce":
                        case "cms.fileimport":
                        case "cms.forums":
                        case "cms.newsletter":
                            // Looked up by name only; its display name, URL and menu flag are not
                            // touched.
                            ResourceInfo existing = ResourceInfoProvider.GetResourceInfo(resourceName);
                            if (existing != null)
                            {
                                mResourceTranslation[resourceId] = existing.ResourceId;
                            }
                            break;

                        // Renamed - skip
                        case "bizforms.bizforms":
                        // These resources get no target record and no translation entry, because
                        // MigrateRolePermissions maps their permissions to other resources.
                        case "cms.metadesigner":
                        case "cms.files":
                        case "cms.contentstaging":
                        case "e-commerce":
                            break;

                        // Custom resources are created or updated by name, bound to the new site,
                        // and translated.
                        default:
                            ResourceInfo ri = ResourceInfoProvider.GetResourceInfo(resourceName);

                            if (ri == null)
                            {
                                ri = new ResourceInfo();
                            }

                            ri.ResourceDisplayName = ValidationHelper.GetString(dr["ResourceDisplayName"], "");
                            ri.ResourceUrl = ValidationHelper.GetString(dr["ResourceURL"], "");
                            ri.ShowInToolsMenu = ValidationHelper.GetBoolean(dr["ShowInToolsMenu"], false);
                            ri.ResourceName = resourceName;

                            ResourceInfoProvider.SetResourceInfo(ri);
                            ResourceInfoProvider.AddResourceToSite(ri.ResourceId, mSite.SiteID);

                            mResourceTranslation[resourceId] = ri.ResourceId;
                            break;
                    }

                }
            }

            return true;
        }


        /// <summary>
        /// WORKFLOWS
        /// </summary>
        private bool MigrateWorkflows()
        {
            CMS1DataProvider source = mSourceData;

            // All source steps are loaded once. Each workflow then filters them by its source
            // WorkflowID.
            DataSet dsWorkflows = source.GetWorkflows();
            DataSet dsSteps = source.GetWorkflowSteps();

            // Both lists must be non-empty. A source with workflows but no steps migrates no
            // workflows, and mWorkflowTranslation stays empty, so MigrateClasses adds no workflow
            // scopes.
            if (!DataHelper.DataSourceIsEmpty(dsWorkflows) && !DataHelper.DataSourceIsEmpty(dsSteps))
            {
                // Create workflows
                foreach (DataRow drWorkflow in dsWorkflows.Tables[0].Rows)
                {
                    // Workflows are matched by name, and the last object is that name.
                    string workflowName = ValidationHelper.GetString(drWorkflow["WorkflowName"], "");
                    mLastObject = workflowName;

                    int workflowId = ValidationHelper.GetInteger(drWorkflow["WorkflowID"], 0);

                    // An existing workflow is updated in place. A new one is flagged so that its
                    // default steps are created once it has been saved.
                    WorkflowInfo wi = WorkflowInfoProvider.GetWorkflowInfo(workflowName);
                    bool newWorkflow = false;

                    // A new workflow takes its name from the source.
                    if (wi == null)
                    {
                        wi = new WorkflowInfo();
                        wi.WorkflowName = workflowName;
                        newWorkflow = true;
                    }

                    wi.WorkflowDisplayName = ValidationHelper.GetString(drWorkflow["WorkflowDisplayName"], "");

                    // Saving assigns WorkflowID, which CreateDefaultWorkflowSteps and the step
                    // queries need.
                    WorkflowInfoProvider.SetWorkflowInfo(wi);

                    // Create default steps
                    if (newWorkflow)
                    {
                        // Only a new workflow gets default steps; an existing workflow keeps its
                        // current steps.
                        WorkflowInfoProvider.CreateDefaultWorkflowSteps(wi.WorkflowID);
                    }

                    // Setup translation
                    mWorkflowTranslation[workflowId] = wi.WorkflowID;

                    // Create workflows steps
                    DataSet ds = WorkflowInfoProvider.GetWorkflowSteps(wi.WorkflowID);
                    // The existing target steps are compared with the source. The edit, published
                    // and archived steps are always kept; any other target step with no source
                    // step of the same name in this workflow is deleted.
                    if (!DataHelper.DataSourceIsEmpty(ds))
                    {
                        foreach (DataRow drStep in ds.Tables[0].Rows)
                        {
                            string stepName = ValidationHelper.GetString(drStep["StepName"], "");

                            // Step names are compared case-insensitively.
                            switch (stepName.ToLower())
                            {
                                case "edit":
                                case "published":
                                case "archived":
                                    break;

                                default:
                                    // Single quotes in the step name are doubled for the DataTable
                                    // filter; for example, O'Neil becomes 'O''Neil'.
                                    DataRow[] drStepsToDelete = dsSteps.Tables[0].Select("WorkflowID = " + workflowId + " AND StepName = '" + stepName.Replace("'", "''") + "'");

                                    // Step no more exists - delete it
                                    if ((drStepsToDelete == null) || (drStepsToDelete.Length <= 0))
                                    {
                                        // The step to delete is looked up by name within this
                                        // workflow.
                                        WorkflowStepInfo step = WorkflowInfoProvider.GetWorkflowStepInfo(stepName, wi.WorkflowID);
                                        if (step != null)
                                        {
                                            WorkflowInfoProvider.DeleteWorkflowStepInfo(step.StepID);
                                        }
                                    }
                                    break;
                            }
                        }
                    }

                    // Migrate source workflow steps
                    DataRow[] drSteps = dsSteps.Tables[0].Select("WorkflowID = " + workflowId, "StepOrder ASC");

                    // Setup step order
                    int i = 1;

                    // Source steps arrive sorted by StepOrder and are renumbered from 1, so gaps
                    // in the source order close up. Each step is created or updated by name and
                    // recorded in mWorkflowStepTranslation.
                    foreach (DataRow drStep in drSteps)
                    {
                        int stepId = ValidationHelper.GetInteger(drStep["StepID"], 0);
                        string stepName = ValidationHelper.GetString(drStep["StepName"], "");

                        // Steps are matched by name within the target workflow.
                        WorkflowStepInfo wsi = WorkflowInfoProvider.GetWorkflowStepInfo(stepName, wi.WorkflowID);

                        if (wsi == null)
                        {
                            wsi = new WorkflowStepInfo();
                            wsi.StepName = stepName;
                        }

                        wsi.StepDisplayName = ValidationHelper.GetString(drStep["StepDisplayName"], "");
                        wsi.StepWorkflowID = wi.WorkflowID;
                        // i ends one past the last source step. For example, with three source
                        // steps it ends at 4.
                        wsi.StepOrder = i;
                        i++;

                        WorkflowInfoProvider.SetWorkflowStepInfo(wsi);

                        // Setup translation table
                        mWorkflowStepTranslation[stepId] = wsi.StepID;
                    }

                    // Setup archived step order
                    WorkflowStepInfo wsiArch = WorkflowInfoProvider.GetArchivedStep(wi.WorkflowID);
                    // The archived step is placed after all source steps. In the three-step
                    // example it gets order 4.
                    if (wsiArch != null)
                    {
                        // The archived step takes order i.
                        wsiArch.StepOrder = i;
                        WorkflowInfoProvider.SetWorkflowStepInfo(wsiArch);
                    }

                    // Setup published step order
                    WorkflowStepInfo wsiPub = WorkflowInfoProvider.GetPublishedStep(wi.WorkflowID);
                    if (wsiPub != null)
                    {
                        // The published step gets i - 1, the order of the last source step. In the
                        // three-step example it gets 3, replacing whatever order the loop gave it.
                        wsiPub.StepOrder = i - 1;
                        WorkflowInfoProvider.SetWorkflowStepInfo(wsiPub);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// WORKFLOW STEP ROLES
        /// </summary>
        private bool MigrateWorkflowStepRoles()
        {
            CMS1DataProvider source = mSourceData;

            // Get workflow step roles

            DataSet dsRoles = source.GetWorkflowStepRoles();

            // Link workflow step with roles

            if (!DataHelper.DataSourceIsEmpty(dsRoles))
            {
                foreach (DataRow dr in dsRoles.Tables[0].Rows)
                {
                    // Links roles to workflow steps by name. The workflow ID comes through
                    // mWorkflowTranslation, so steps 3 and 9 must have run first.
                    string roleName = ValidationHelper.GetString(dr["RoleName"], "");
                    string stepName = ValidationHelper.GetString(dr["StepName"], "");

                    mLastObject = stepName + " - " + roleName;

                    // Get step
                    int workflowId = TranslateId(dr["WorkflowID"], mWorkflowTranslation);
                    // An untranslated workflow gives ID 0, so no step is found and the row is
                    // skipped.
                    WorkflowStepInfo wsi = WorkflowInfoProvider.GetWorkflowStepInfo(stepName, workflowId);

                    // Get role
                    RoleInfo ri = RoleInfoProvider.GetRoleInfo(roleName, SiteName);

                    // Add role to step
                    if ((wsi != null) && (ri != null))
                    {
                        // The role is linked only when both the step and the role exist.
                        WorkflowInfoProvider.AddRoleToStep(wsi.StepID, ri.RoleID);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// TEMPLATES
        /// </summary>
        private bool MigratePageTemplates()
        {
            // Clears the template cache before the lookups.
            PageTemplateInfoProvider.Clear();

            // The same TranslationHelper created in step 1. Template mappings registered here are
            // read back in MigrateDocuments.
            TranslationHelper th = mTranslations;

            // Get all page templates
            ArrayList pageTemplates = CMS1MetadataProvider.GetPageTemplates();

            // A null template list leaves the step with nothing to do. Otherwise all templates go
            // into one category.
            if (pageTemplates != null)
            {
                // The category is looked up and named by the site display name, and is reused when
                // it already exists.
                mLastObject = SiteDisplayName;

                // Create the main site category - use Site Name, because templates are copied to Site subfolder
                PageTemplateCategoryInfo ptci = PageTemplateCategoryInfoProvider.GetPageTemplateCategoryInfo(SiteDisplayName);
                // A new category is created only when none with this display name exists.
                if (ptci == null)
                {
                    ptci = new PageTemplateCategoryInfo();
                }

                // Saving assigns CategoryId, which every template below uses.
                ptci.DisplayName = SiteDisplayName;
                PageTemplateCategoryInfoProvider.SetPageTemplateCategoryInfo(ptci);


                // Create page templates
                foreach (PageTemplateInfo pti in pageTemplates)
                {
                    // Template code names are prefixed with the site code name; with site name
                    // "corp", "Home" becomes "corp.Home". Existence is then checked under the
                    // prefixed name.
                    pti.CodeName = SiteName + "." + pti.CodeName;
                    mLastObject = pti.CodeName;

                    // Assign to site category
                    pti.CategoryID = ptci.CategoryId;

                    // Alter file name to site subfolder
                    string oldFile = pti.FileName;
                    // The source file path is kept in oldFile for the translation record.
                    // Backslash paths are built for copying the source file, and for the relative
                    // and absolute target paths under CMSTemplates\<site name>.
                    string filePath = oldFile.Replace('/', '\\');

                    // The relative target path is rooted at "~\CMSTemplates\" plus the site name,
                    // so every site's templates land in their own folder.
                    string targetFile = UrlHelper.CombinePath(filePath, '\\', "~\\CMSTemplates\\" + mSite.SiteName, null);
                    string sourceFile = UrlHelper.CombinePath(filePath, '\\', SourceFolder, null);
                    string targetFullFile = UrlHelper.CombinePath(targetFile, '\\', TargetFolder, null);

                    // The template record stores the relative target path with forward slashes.
                    pti.FileName = targetFile.Replace('\\', '/');

                    // Get old template id
                    PageTemplateInfo oldTemplate = PageTemplateInfoProvider.GetPageTemplateInfo(pti.CodeName);
                    // An existing template with the prefixed code name keeps its ID, so the save
                    // below updates it.
                    if (oldTemplate != null)
                    {
                        pti.PageTemplateId = oldTemplate.PageTemplateId;
                    }

                    // The files are copied before the record is saved. A copy failure throws an
                    // IOException, so no template is saved that points at a missing file.
                    CopyCodeFile(sourceFile, targetFullFile);

                    PageTemplateInfoProvider.SetPageTemplateInfo(pti);
                    PageTemplateInfoProvider.AddPageTemplateToSite(pti.PageTemplateId, mSite.SiteID);

                    // Registers the new ID under the template's original source file name.
                    // MigrateDocuments resolves each menu item's MenuItemPageTemplate through the
                    // same key and name.
                    th.RegisterRecord("CMS.PageTemplateByFileName", pti.PageTemplateId, oldFile);
                }
            }

            return true;
        }


        /// <summary>
        /// USERCONTROLS
        /// </summary>
        private bool MigrateUserControls()
        {
            // Get all userControls
            ArrayList userControls = CMS1MetadataProvider.GetUserControls();

            // A null list leaves the step with nothing to do.
            if (userControls != null)
            {
                // Create controls
                foreach (InlineControlInfo ici in userControls)
                {
                    mLastObject = ici.ControlName;

                    // An existing control with the same name keeps its ID, so it is updated rather
                    // than duplicated.
                    InlineControlInfo existing = InlineControlInfoProvider.GetInlineControlInfo(ici.ControlName);
                    if (existing != null)
                    {
                        ici.ControlID = existing.ControlID;
                    }

                    // The source control file is its stored name with backslashes and ".ascx"
                    // appended, combined with SourceFolder.
                    string controlFile = ici.ControlFileName.Replace('/', '\\') + ".ascx";

                    string sourceFile = UrlHelper.CombinePath(controlFile, '\\', SourceFolder, null);
                    // On the target, every control goes into CMSInlineControls and is named after
                    // the control, whatever its source folder was.
                    string targetFile = TargetFolder.TrimEnd('\\') + @"\CMSInlineControls\" + ici.ControlName + ".ascx";

                    // CopyCodeFile also copies any same-named code-behind files beside the
                    // control.
                    CopyCodeFile(sourceFile, targetFile);

                    // The record is saved after the copy, then bound to the new site.
                    InlineControlInfoProvider.SetInlineControlInfo(ici);
                    InlineControlInfoProvider.AddInlineControlToSite(ici.ControlID, mSite.SiteID);
                }
            }

            return true;
        }


        /// <summary>
        /// DOCUMENTS
        /// </summary>
        private bool MigrateDocuments()
        {
            // Rebuilds the document tree from the source node list, one transaction per row. The
            // source alias paths drive parents, cultures and GUIDs, and the maps from earlier
            // steps translate classes, templates, workflow steps, users, roles and ACLs.
            CMS1DataProvider source = mSourceData;

            TranslationHelper th = mTranslations;

            // Documents are written as mDefaultUser, which comes from MigrateUsers. The workflow,
            // version and ACL helpers all share this tree and its connection.
            TreeProvider tree = new TreeProvider(mDefaultUser);
            // Attachments are saved through the tree's connection, so they join the per-document
            // transaction.
            AttachmentManager attMan = new AttachmentManager(tree.Connection);
            WorkflowManager workflowManager = new WorkflowManager(tree);
            VersionManager vm = new VersionManager(tree);
            AclProvider aclProvider = new AclProvider(tree);

            // The site root in any culture must already exist from the step 1 import, or the step
            // throws before any connection is opened.
            TreeNode rootNode = tree.SelectSingleNode(SiteName, "/", "##ALL##", false, "CMS.Root", false);
            // Everything below is inserted under this root.
            if (rootNode == null)
            {
                throw new Exception("[MigrationProvider.MigrateDocuments]: Root node not found.");
            }

            // Indicates whether the connection has been successfully opened
            bool open = false;

            // The outer try closes the connection opened here, even when a document throws. open
            // keeps the finally block from closing a connection that never opened.
            try
            {
                // Open DB connection
                tree.Connection.DataConnection.Open();
                // Set only after Open succeeds, so the finally block skips Close when the
                // connection never opened.
                open = true;

                // A fresh run first deletes the site's existing content under the root. A resumed
                // run keeps what was saved before the failure.
                if (!mContinueLast)
                {
                    // Clear other content on site
                    DocumentHelper.DeleteDocument(rootNode, tree, true, true);
                }

                // Setup GUIDs
                mNodeGUIDs.Clear();
                // The alias-path-to-GUID map starts with only the root. Every node and every file
                // reference resolved in this step goes through GetNodeGUID and this map.
                mNodeGUIDs["/"] = rootNode.NodeGUID;

                // Image and file selector fields, per class, are collected once.
                // MigrateDocumentData uses them to turn stored file paths into node GUIDs.
                mImageSelectorFields = FormHelper.GetClassesFields(FormFieldControlTypeEnum.ImageSelector);
                mFileSelectorFields = FormHelper.GetClassesFields(FormFieldControlTypeEnum.FileSelector);

                // The source document list is loaded after this message.
                ProgressLog.LogEvent(ResHelper.GetString("Migration.RetrievingDocuments"));

                // Migrate documents
                DataSet ds = source.GetDocuments();

                // Migrate ACLs
                DataSet originalAclData = source.GetACLs();
                // All source ACLs and ACL items are loaded once and filtered by ACLID as nodes
                // need them. aclTranslations maps each source ACL ID to the target ACL made for
                // it, so later nodes reuse it.
                DataSet originalAclItems = source.GetACLItems();
                // Lives only for this call, so a resumed run builds its ACLs again from the first
                // node it saves.
                Hashtable aclTranslations = new Hashtable();

                // Get SecuredAreas
                string securedAreas = ";" + ((ValidationHelper.GetString(mSourceSettings.AppSettings["CMSSecuredAreas"], "")).ToLower()) + ";";

                // The secured areas string is lower-cased and wrapped in ';'. For example,
                // "/Members;/Intranet" becomes ";/members;/intranet;", so a node matches only when
                // its whole path equals an entry.
                if (!DataHelper.DataSourceIsEmpty(ds))
                {
                    // Set total subpogress and show
                    mTotalSubProgress = ds.Tables[0].Rows.Count;

                    // defaultCulture falls back to "en-us" and decides which rows are
                    // default-language versions.
                    string defaultCulture = ValidationHelper.GetString(mSourceSettings.AppSettings["CMSDefaultCultureCode"], "en-us");
                    bool multiLang = ValidationHelper.GetBoolean(mSourceSettings.AppSettings["CMSUseMultilingualSupport"], false);

                    // Loop through all nodes
                    string culture = defaultCulture;

                    // culture starts at the default and stays there for single-language sources.
                    // For multilingual sources each row sets it from the first segment of its
                    // path.
                    int cycle = 0;
                    // parentPath and parent cache the last parent node. Rows that share a parent
                    // reuse it, and each new parent must already exist on the target when its
                    // first child is reached.
                    string parentPath = "";
                    // Holds the target parent node that matches parentPath.
                    TreeNode parent = null;

                    foreach (DataRow drNode in ds.Tables[0].Rows)
                    {
                        // Cancel migration?
                        if (mCancel)
                        {
                            break;
                        }

                        // Forces a garbage collection once every 51 rows: cycle counts 1 to 51,
                        // collects, then resets to 0.
                        if (++cycle > 50)
                        {
                            cycle = 0;
                            GC.Collect();
                        }

                        // The source alias path names the row for progress and resume, before any
                        // culture prefix is removed.
                        string nodeAliasPath = ValidationHelper.GetString(drNode["AliasPath"], "/");

                        mLastObject = nodeAliasPath;

                        // Handle continue functionality
                        if (mContinueLast && (mLastObject == mContinueWithObject))
                        {
                            mContinueLast = false;
                        }

                        // While a resumed run is still looking for its object, rows are skipped
                        // without any change. Once the object is found, mContinueNext decides
                        // whether that row is retried or skipped.
                        if (!mContinueLast)
                        {
                            // A skipped row is not counted in the sub-progress.
                            if (!mContinueNext)
                            {
                                // Saving started for new document
                                mContinueWithObject = mLastObject;

                                // The path was recorded as mContinueWithObject just above, before
                                // any write, so a failure in this row resumes at this row.
                                bool transaction = false;

                                // Each document, with its attachment, ACL and version rows, is
                                // committed or rolled back as one unit. The exception still
                                // propagates to MigrateSite.
                                try
                                {
                                    // transaction is set only once BeginTransaction succeeds, so
                                    // the finally block rolls back only an open transaction.
                                    tree.Connection.DataConnection.BeginTransaction();
                                    transaction = true;

                                    int nodeId = ValidationHelper.GetInteger(drNode["NodeID"], 0);

                                    // Handle class names
                                    string classname = ValidationHelper.GetString(drNode["ClassName"], "");
                                    // Classes renamed with "Doc" in MigrateClasses are looked up
                                    // under the new name from here on.
                                    if (mClassNameTranslations[classname.ToLower()] != null)
                                    {
                                        classname = (string)mClassNameTranslations[classname.ToLower()];
                                    }

                                    // These lookups give null for classes that have no table or
                                    // key entry.
                                    string dataTable = (string)mSourceCoupledTables[classname.ToLower()];
                                    string primaryColumn = (string)mSourcePrimaryColumns[classname.ToLower()];

                                    // Loads this node's data row from the source, using the
                                    // class's source table and primary key.
                                    DataSet dsNodeData = source.GetDocument(nodeId, dataTable, primaryColumn);

                                    // A node with no data row is skipped, but still counted and
                                    // committed.
                                    if (!DataHelper.DataSourceIsEmpty(dsNodeData))
                                    {
                                        // Only the first returned row is used.
                                        DataRow drNodeData = dsNodeData.Tables[0].Rows[0];

                                        // Handle single language cultures
                                        switch (classname.ToLower())
                                        {
                                            // In multilingual sources, each culture node adds its
                                            // culture to the site here, before the exclusion check
                                            // below skips the node itself.
                                            case "cms.culture":
                                                if (multiLang)
                                                {
                                                    string cultureCode = ValidationHelper.GetString(DataHelper.GetDataRowValue(drNodeData, "CultureCode"), "");
                                                    CultureInfoProvider.AddCultureToSite(cultureCode, SiteName);
                                                }
                                                break;
                                        }

                                        // Check the excluded classes
                                        if (mExcludedClasses.IndexOf(";" + classname.ToLower() + ";") >= 0)
                                        {
                                            // Ignore excluded class
                                            mCurrentSubProgress++;
                                            // The transaction is committed before continue, so the
                                            // finally block does not roll it back and no
                                            // transaction stays open for the next row.
                                            tree.Connection.DataConnection.CommitTransaction();
                                            transaction = false;
                                            continue;
                                        }

                                        // A class that was not migrated ends the step with an
                                        // exception; this row's transaction is rolled back.
                                        DataClassInfo museClass = DataClassInfoProvider.GetDataClass(classname);
                                        if (museClass == null)
                                        {
                                            throw new Exception("[MigrationProvider.MigrateDocuments]: Class name '" + classname + "' not found.");
                                        }

                                        // updateNode marks that a version pointer changed and the
                                        // node needs one more save. lastVersion marks a culture
                                        // root row, which is skipped.
                                        bool updateNode = false;
                                        bool lastVersion = false;
                                        // In single-language sources every row is a
                                        // default-language version.
                                        bool defaultLang = !multiLang;

                                        // Logs the source path before it is made safe and before
                                        // the culture prefix is removed.
                                        ProgressLog.LogEvent(nodeAliasPath);

                                        // Check source path
                                        nodeAliasPath = TreePathUtils.GetSafeNodeAliasPath(nodeAliasPath, SiteName);

                                        // Get culture
                                        if (multiLang)
                                        {
                                            // The first path segment is the culture. For example,
                                            // "/en-us/products/tv" trims to "en-us/products/tv",
                                            // so firstSep is 5, the culture is "en-us" and the
                                            // path becomes "/products/tv".
                                            int firstSep = nodeAliasPath.TrimStart('/').IndexOf("/");
                                            if (firstSep >= 0)
                                            {
                                                // Takes the segment between the leading '/' and the
                                                // next one.
                                                culture = nodeAliasPath.Substring(1, firstSep);
                                                defaultLang = culture.ToLower() == defaultCulture;
                                                // The rest of the path, from the second '/', is the
                                                // node path without its culture.
                                                nodeAliasPath = nodeAliasPath.Substring(firstSep + 1);

                                                // A path that is only a culture root, such as
                                                // "/en-us/" reduced to "/", is marked lastVersion
                                                // and skipped, since the target root already exists.
                                                if (nodeAliasPath == "/")
                                                {
                                                    lastVersion = true;
                                                }
                                            }
                                            else
                                            {
                                                lastVersion = true;
                                            }
                                        }

                                        // Culture root rows skip all saving, but are still counted
                                        // and committed.
                                        if (!lastVersion)
                                        {
                                            // Get parent node
                                            string newParentPath = TreePathUtils.GetParentPath(nodeAliasPath);
                                            // The parent is fetched again only when it differs
                                            // from the previous row's. A parent missing on the
                                            // target throws and ends the step.
                                            if (newParentPath != parentPath)
                                            {
                                                // The parent is looked up in any culture, regardless
                                                // of class.
                                                parent = tree.SelectSingleNode(SiteName, newParentPath, "##ALL##", false, null, false);
                                                if (parent == null)
                                                {
                                                    throw new Exception("[MigrationProvider.MigrateDocuments]: Parent node for document '" + nodeAliasPath + "' not found.");
                                                }

                                                parentPath = newParentPath;
                                            }

                                            // Select new node
                                            TreeNode treeNode = tree.SelectSingleNode(SiteName, nodeAliasPath, culture, false, classname, false);

                                            // Select old node
                                            if (treeNode == null)
                                            {
                                                // Not found in this culture but present in another
                                                // means the node exists. DocumentID is set to 0 so
                                                // the save below adds a new culture version.
                                                // Otherwise a fresh node of this class is created.
                                                treeNode = tree.SelectSingleNode(SiteName, nodeAliasPath, "##ALL##", false, classname, false);
                                                if (treeNode != null)
                                                {
                                                    // DocumentID 0 sends this node down the
                                                    // new-culture-version path.
                                                    treeNode.SetValue("DocumentID", 0);
                                                }
                                                else
                                                {
                                                    // No node at this path yet, so a new node of this
                                                    // class is created.
                                                    treeNode = new TreeNode(classname, tree);
                                                }
                                            }

                                            // Only new nodes get an alias and a GUID; existing
                                            // nodes keep theirs.
                                            if (treeNode.NodeID <= 0)
                                            {
                                                // ** NODE **

                                                // Set node alias
                                                string originalAlias = ValidationHelper.GetString(drNodeData["NodeAlias"], "");
                                                // The source alias is made safe for the target site
                                                // before it is set.
                                                originalAlias = TreePathUtils.GetSafeNodeAlias(originalAlias, SiteName);

                                                // The GUID comes from GetNodeGUID. If a file
                                                // selector elsewhere already referred to this path,
                                                // the node takes that same GUID, and the reference
                                                // points to it.
                                                treeNode.SetValue("NodeAlias", originalAlias);

                                                // Generate guid
                                                treeNode.NodeGUID = GetNodeGUID(nodeAliasPath);
                                            }

                                            // Set node name
                                            if ((treeNode.NodeID <= 0) || defaultLang)
                                            {
                                                // The shared node name is set for new nodes, or from
                                                // the default-language version only, so that other
                                                // cultures never rename the node.
                                                treeNode.SetValue("NodeName", drNodeData["NodeName"]);
                                            }

                                            // ** DOCUMENT **
                                            treeNode.SetValue("DocumentCulture", culture);
                                            // Every version gets its own document name, dates and
                                            // URL path from the source.
                                            treeNode.SetValue("DocumentName", drNodeData["NodeName"]);
                                            treeNode.SetValue("DocumentPublishFrom", drNodeData["PublishFrom"]);
                                            treeNode.SetValue("DocumentPublishTo", drNodeData["PublishTo"]);
                                            treeNode.SetValue("DocumentUrlPath", drNodeData["UrlPath"]);
                                            treeNode.SetValue("DocumentModifiedWhen", drNodeData["ModifiedWhen"]);
                                            treeNode.SetValue("DocumentCreatedWhen", drNodeData["CreatedWhen"]);

                                            // The source workflow step is translated through
                                            // mWorkflowStepTranslation (step 9). Untranslated
                                            // steps leave the document's step unset.
                                            int workflowStepId = ValidationHelper.GetInteger(drNodeData["WorkflowStepID"], 0);
                                            workflowStepId = TranslateId(workflowStepId, mWorkflowStepTranslation);

                                            // Only a positive translated ID is assigned.
                                            if (workflowStepId > 0)
                                            {
                                                treeNode.SetValue("DocumentWorkflowStepID", workflowStepId);
                                            }

                                            // Check out data
                                            int checkedOutVersionId = ValidationHelper.GetInteger(drNodeData["CheckedOutVersionHistoryID"], 0);
                                            // The source version IDs are kept to be matched
                                            // against each source version below, so the node can
                                            // point at the new version records.
                                            int publishedVersionId = ValidationHelper.GetInteger(drNodeData["PublishedVersionHistoryID"], 0);

                                            // The checked-out user is translated. An unknown user
                                            // gives 0, which GetNotZero turns into null, so no
                                            // checkout is recorded.
                                            treeNode.SetValue("DocumentCheckedOutByUserID", DataHelper.GetNotZero(TranslateId(drNodeData["CheckedOutByUserID"], mUsersTranslation), null));
                                            treeNode.SetValue("DocumentCheckedOutWhen", drNodeData["CheckedOutWhen"]);

                                            // Secured area
                                            if (securedAreas.Contains(";" + nodeAliasPath.ToLower() + ";"))
                                            {
                                                // Marks the node as secured when its path, without
                                                // the culture prefix, is listed in the source
                                                // CMSSecuredAreas setting.
                                                treeNode.SetValue("IsSecuredNode", true);
                                            }

                                            // Menu item and file classes keep these columns out of
                                            // class data; MigrateDocumentData maps menu item
                                            // values onto document fields instead.
                                            string excludeColumns = "";

                                            switch (classname.ToLower())
                                            {
                                                // Menu item
                                                case "cms.menuitem":
                                                    excludeColumns = mMenuItemExcludedColumns;
                                                    break;

                                                // File
                                                case "cms.file":
                                                    excludeColumns = mFileExcludedColumns;
                                                    break;
                                            }

                                            // Migrate coupled class data
                                            MigrateDocumentData(treeNode, drNodeData, excludeColumns);

                                            // Classname specific handling
                                            switch (classname.ToLower())
                                            {
                                                // Menu item
                                                case "cms.menuitem":
                                                    // A menu item's source template file is resolved to
                                                    // its new ID through the mapping from
                                                    // MigratePageTemplates. An empty file name leaves
                                                    // the template unset.
                                                    string oldTemplate = ValidationHelper.GetString(drNodeData["MenuItemPageTemplate"], "");
                                                    // Checks for a non-empty template file name.
                                                    if ((oldTemplate != null) && (oldTemplate != ""))
                                                    {
                                                        // Finds the new template ID registered under the old
                                                        // file name.
                                                        treeNode.DocumentPageTemplateID = th.GetID("CMS.PageTemplateByFileName", oldTemplate);
                                                        // Set default alias path template id to settings
                                                        if (mDefaultAliasPath.ToLower() == nodeAliasPath.ToLower())
                                                        {
                                                            // When this menu item is the source default alias
                                                            // path, compared case-insensitively, the root node
                                                            // takes the same template and is saved straight
                                                            // away.
                                                            rootNode.DocumentPageTemplateID = treeNode.DocumentPageTemplateID;
                                                            rootNode.Update();
                                                        }
                                                    }
                                                    break;

                                                // File
                                                case "cms.file":
                                                    // A file node must exist before its attachment,
                                                    // because the attachment needs the DocumentID. A new
                                                    // node is inserted now and an untranslated culture
                                                    // version is added. The general save below then sees
                                                    // positive IDs and runs Update.
                                                    if (treeNode.NodeID <= 0)
                                                    {
                                                        treeNode.Insert(parent.NodeID);
                                                    }
                                                    else
                                                    {
                                                        if (treeNode.DocumentID <= 0)
                                                        {
                                                            treeNode.InsertAsNewCultureVersion();
                                                        }
                                                    }

                                                    // The file name is set on the node, and
                                                    // FileAttachment is cleared until a new attachment
                                                    // exists.
                                                    string fileName = ValidationHelper.GetString(drNodeData["FileName"], "");
                                                    treeNode.SetValue("FileName", fileName);
                                                    // Starts from no attachment, so a file with no
                                                    // binary ends without one.
                                                    treeNode.SetValue("FileAttachment", null);

                                                    // Set file from code file
                                                    if ((drNodeData["FileBinary"] == DBNull.Value) && (fileName != null) && (fileName != ""))
                                                    {
                                                        // When the database holds no binary, the file is
                                                        // read from the source files folder by alias path
                                                        // and file name.
                                                        drNodeData["FileBinary"] = CMS1FileProvider.GetFileContent(nodeAliasPath, fileName);
                                                    }

                                                    // An attachment is created only when a binary was
                                                    // found, either in the database or on disk.
                                                    if (drNodeData["FileBinary"] != DBNull.Value)
                                                    {
                                                        AttachmentInfo ai = new AttachmentInfo(tree.Connection);
                                                        ai.AttachmentBinary = (byte[])drNodeData["FileBinary"];
                                                        // The stored extension has no dot, so one is added;
                                                        // for example, "pdf" becomes ".pdf".
                                                        ai.AttachmentExtension = "." + drNodeData["FileExtension"];
                                                        ai.AttachmentMimeType = ValidationHelper.GetString(drNodeData["FileMimeType"], "");
                                                        ai.AttachmentName = ValidationHelper.GetString(drNodeData["FileName"], "");
                                                        ai.AttachmentSize = ValidationHelper.GetInteger(drNodeData["FileSize"], 0);

                                                        // Image dimensions are read from the binary only for
                                                        // image extensions.
                                                        if (ImageHelper.IsImage(ai.AttachmentExtension))
                                                        {
                                                            ImageHelper ih = new ImageHelper(ai.AttachmentBinary);
                                                            ai.AttachmentImageHeight = ih.ImageHeight;
                                                            ai.AttachmentImageWidth = ih.ImageWidth;
                                                        }

                                                        // The attachment is tied to this document version
                                                        // and given a new GUID, which is then written to
                                                        // FileAttachment.
                                                        ai.AttachmentDocumentID = treeNode.DocumentID;
                                                        ai.AttachmentGUID = Guid.NewGuid();

                                                        // Save the attachment
                                                        attMan.SetAttachmentInfo(ai);

                                                        // Update node
                                                        treeNode.SetValue("FileAttachment", ai.AttachmentGUID);
                                                    }
                                                    break;
                                            }

                                            // Save the document
                                            if (treeNode.NodeID <= 0)
                                            {
                                                // New nodes are inserted under the cached parent,
                                                // new culture versions are added to the existing
                                                // node, and everything else is updated.
                                                treeNode.Insert(parent.NodeID);
                                            }
                                            else
                                            {
                                                // A positive NodeID with DocumentID 0 means a new
                                                // culture version of an existing node.
                                                if (treeNode.DocumentID <= 0)
                                                {
                                                    treeNode.InsertAsNewCultureVersion();
                                                }
                                                else
                                                {
                                                    // An existing node and version are updated.
                                                    treeNode.Update();
                                                }
                                            }

                                            // ** ACL **
                                            DataClass aclClassInfo = null;

                                            // The node's source ACL is translated. The first node
                                            // that uses an ACL creates it on the target and
                                            // becomes its owner, and later nodes with the same
                                            // source ACL reuse the new ID through aclTranslations.
                                            int aclId = ValidationHelper.GetInteger(drNode["ACLID"], 0);

                                            // Get translated ACL
                                            int translateAclId = ValidationHelper.GetInteger(aclTranslations[aclId], 0);

                                            // ACL wasn't migrated - check if it's not secured area
                                            if ((translateAclId <= 0) && !DataHelper.DataSourceIsEmpty(originalAclData))
                                            {
                                                // When the source ACL row is not found,
                                                // translateAclId stays 0 and the node's ACL is set
                                                // to 0.
                                                DataRow[] originalAcl = originalAclData.Tables[0].Select("ACLID = " + aclId);
                                                if ((originalAcl != null) && (originalAcl.Length > 0))
                                                {
                                                    // Create new ACL
                                                    DataRow aclRow = originalAcl[0];
                                                    // A new ACL record is written directly through the
                                                    // tree's connection, inside this transaction.
                                                    aclClassInfo = new DataClass("CMS.ACL", tree.Connection);

                                                    // Translate inherited ACLs
                                                    string inhACLs = ValidationHelper.GetString(aclRow["InheritedACLs"], "");
                                                    // Inherited ACLs are a comma list of source IDs,
                                                    // each translated separately. IDs not yet translated
                                                    // are dropped. For example, "3,7,9" with only 3→41
                                                    // and 7→52 known becomes "41,52".
                                                    if (inhACLs != "")
                                                    {
                                                        string result = "";

                                                        // Each entry is parsed as an integer; entries that
                                                        // do not parse give 0 and are dropped.
                                                        string[] inhAclsStr = inhACLs.Split(',');
                                                        foreach (string inhAcl in inhAclsStr)
                                                        {
                                                            int inhAclId = ValidationHelper.GetInteger(inhAcl, 0);
                                                            // Entries with no target ACL yet translate to 0.
                                                            inhAclId = ValidationHelper.GetInteger(aclTranslations[inhAclId], 0);

                                                            if (inhAclId > 0)
                                                            {
                                                                if (result != "")
                                                                {
                                                                    result += ",";
                                                                }

                                                                result += inhAclId.ToString();
                                                            }
                                                        }

                                                        inhACLs = result;
                                                    }

                                                    // Stores the translated inherited list, which may be
                                                    // empty when nothing could be translated.
                                                    aclClassInfo.SetValue("ACLInheritedACLs", inhACLs);
                                                    // The node that first uses the ACL becomes its
                                                    // owner.
                                                    aclClassInfo.SetValue("ACLOwnerNodeID", treeNode.NodeID);

                                                    // Inserting assigns the new ACLID, which is read
                                                    // back below.
                                                    aclClassInfo.Insert();

                                                    // Setup translation
                                                    translateAclId = ValidationHelper.GetInteger(aclClassInfo.GetValue("ACLID"), 0);

                                                    // Later nodes with the same source ACL reuse this
                                                    // one instead of creating another.
                                                    aclTranslations[aclId] = translateAclId;

                                                    // Get ACL items
                                                    if (!DataHelper.DataSourceIsEmpty(originalAclItems))
                                                    {
                                                        // Only items of this source ACL are copied. Their
                                                        // user and role IDs go through mUsersTranslation and
                                                        // mRolesTranslation, and unknown ones become null.
                                                        DataRow[] aclItems = originalAclItems.Tables[0].Select("ACLID = " + aclId);

                                                        foreach (DataRow aclItem in aclItems)
                                                        {
                                                            DataClass aclItemClassInfo = new DataClass("CMS.ACLItem", tree.Connection);

                                                            aclItemClassInfo.SetValue("ACLID", translateAclId);
                                                            aclItemClassInfo.SetValue("Allowed", aclItem["Allowed"]);
                                                            aclItemClassInfo.SetValue("Denied", aclItem["Denied"]);
                                                            aclItemClassInfo.SetValue("LastModified", aclItem["LastModified"]);
                                                            // GetNotZero turns an untranslated ID (0) into null.
                                                            aclItemClassInfo.SetValue("UserID", DataHelper.GetNotZero(TranslateId(aclItem["UserID"], mUsersTranslation), null));
                                                            aclItemClassInfo.SetValue("RoleID", DataHelper.GetNotZero(TranslateId(aclItem["RoleID"], mRolesTranslation), null));
                                                            aclItemClassInfo.SetValue("LastModifiedByUserID", DataHelper.GetNotZero(TranslateId(aclItem["LastModifiedByUserID"], mUsersTranslation), null));

                                                            aclItemClassInfo.Insert();
                                                        }
                                                    }
                                                }
                                            }

                                            // Set node ACL
                                            treeNode.SetValue("NodeACLID", translateAclId);
                                            // Saved again so that the ACL ID set just above is
                                            // stored.
                                            treeNode.Update();

                                            // ** VERSION HISTORY **

                                            // Primary data set
                                            TreeNode primaryData = treeNode.Clone();

                                            // Version history
                                            DataSet versions = source.GetDocumentVersions(nodeId);
                                            // Each source version becomes a version history
                                            // record. Its data is merged into primaryData, a clone
                                            // of the saved node, so the live node is not
                                            // overwritten. Because the same clone is reused,
                                            // fields missing from a later version keep the values
                                            // of the version before it.
                                            if (!DataHelper.DataSourceIsEmpty(versions))
                                            {
                                                foreach (DataRow dr in versions.Tables[0].Rows)
                                                {
                                                    // The source VersionHistoryID is matched against the
                                                    // checked-out and published IDs read earlier.
                                                    int historyId = ValidationHelper.GetInteger(dr["VersionHistoryID"], 0);

                                                    // Get data
                                                    DataSet data = DataHelper.GetDataSetFromXml(Convert.ToString(dr["NodeXML"]));
                                                    // Versions whose NodeXML is empty are skipped.
                                                    if (!DataHelper.DataSourceIsEmpty(data))
                                                    {
                                                        // The first table row holds the version's node data.
                                                        DataRow motherRow = data.Tables[0].Rows[0];

                                                        // Insert new history data
                                                        DataClass ci = new DataClass("CMS.VersionHistory", tree.Connection);

                                                        // Set ids
                                                        ci.SetValue("DocumentID", primaryData.DocumentID);
                                                        // The version belongs to the saved document and
                                                        // site.
                                                        ci.SetValue("NodeSiteID", primaryData.NodeSiteID);

                                                        // The modifying user is set only when the user
                                                        // translated to a positive ID.
                                                        int userId = TranslateId(dr["ModifiedByUserID"], mUsersTranslation);
                                                        if (userId > 0)
                                                        {
                                                            ci.SetValue("ModifiedByUserID", userId);
                                                        }

                                                        // Version metadata
                                                        ci.SetValue("ToBePublished", dr["ToBePublished"]);
                                                        // Version metadata is copied unchanged from the
                                                        // source row.
                                                        ci.SetValue("WasPublishedFrom", dr["WasPublishedFrom"]);
                                                        ci.SetValue("WasPublishedTo", dr["WasPublishedTo"]);
                                                        ci.SetValue("PublishFrom", dr["PublishFrom"]);
                                                        ci.SetValue("PublishTo", dr["PublishTo"]);
                                                        ci.SetValue("VersionNumber", dr["VersionNumber"]);
                                                        ci.SetValue("VersionComment", dr["VersionComment"]);
                                                        ci.SetValue("ModifiedWhen", dr["ModifiedWhen"]);
                                                        ci.SetValue("DocumentNamePath", primaryData.DocumentNamePath);

                                                        // Set node data
                                                        MigrateDocumentData(primaryData, data.Tables[0].Rows[0], excludeColumns);

                                                        // Attachment
                                                        int attachmentHistoryId = 0;
                                                        // For file nodes, the version's binary becomes an
                                                        // attachment history record, and the clone's
                                                        // FileAttachment takes the new GUID.
                                                        switch (classname.ToLower())
                                                        {
                                                            // File
                                                            case "cms.file":
                                                                // FileBinary goes through TranslateBinaryColumn on
                                                                // the parsed table before it is read as a byte
                                                                // array.
                                                                DataHelper.TranslateBinaryColumn(data.Tables[0], "FileBinary");
                                                                if (motherRow["FileBinary"] != DBNull.Value)
                                                                {
                                                                    // The attachment history record is written directly
                                                                    // through the tree's connection.
                                                                    DataClass aci = new DataClass("CMS.AttachmentHistory", tree.Connection);
                                                                    byte[] bi = (byte[])motherRow["FileBinary"];

                                                                    aci.SetValue("AttachmentBinary", bi);
                                                                    // The extension gets a leading dot, as with the live
                                                                    // attachment.
                                                                    string attachmentExt = "." + motherRow["FileExtension"];
                                                                    aci.SetValue("AttachmentExtension", attachmentExt);
                                                                    aci.SetValue("AttachmentMimeType", motherRow["FileMimeType"]);
                                                                    aci.SetValue("AttachmentName", motherRow["FileName"]);
                                                                    aci.SetValue("AttachmentSize", motherRow["FileSize"]);

                                                                    if (ImageHelper.IsImage(attachmentExt))
                                                                    {
                                                                        ImageHelper ih = new ImageHelper(bi);
                                                                        aci.SetValue("AttachmentImageHeight", ih.ImageHeight);
                                                                        aci.SetValue("AttachmentImageWidth", ih.ImageWidth);
                                                                    }

                                                                    aci.SetValue("AttachmentDocumentID", primaryData.DocumentID);
                                                                    // Each version attachment gets a new GUID, which
                                                                    // also goes into the clone's FileAttachment.
                                                                    Guid attGuid = Guid.NewGuid();
                                                                    aci.SetValue("AttachmentGUID", attGuid);

                                                                    aci.Insert();

                                                                    // The history ID is kept, to link the attachment to
                                                                    // the version record once that record exists.
                                                                    attachmentHistoryId = ValidationHelper.GetInteger(aci.GetValue("AttachmentHistoryID"), 0);
                                                                    primaryData.SetValue("FileAttachment", attGuid);
                                                                }
                                                                break;
                                                        }

                                                        // Save the node data
                                                        ci.SetValue("NodeXML", primaryData.DataRow.Table.DataSet.GetXml());

                                                        // Inserting assigns VersionHistoryID, which is read
                                                        // just below.
                                                        ci.Insert();

                                                        // Copy file to version
                                                        int id = ValidationHelper.GetInteger(ci.GetValue("VersionHistoryID"), 0);
                                                        // The attachment is linked only when both the
                                                        // version and the attachment history record were
                                                        // created.
                                                        if ((id > 0) && (attachmentHistoryId > 0))
                                                        {
                                                            VersionManager.AddAttachmentToVersion(id, attachmentHistoryId, tree.Connection);
                                                        }

                                                        // When this source version was the checked-out one,
                                                        // or the published one, the node points at the new
                                                        // version ID. Both pointers may land on the same
                                                        // version.
                                                        if (checkedOutVersionId == historyId)
                                                        {
                                                            treeNode.SetValue("DocumentCheckedOutVersionHistoryID", id);
                                                            updateNode = true;
                                                        }
                                                        // Same matching, for the published version.
                                                        if (publishedVersionId == historyId)
                                                        {
                                                            treeNode.SetValue("DocumentPublishedVersionHistoryID", id);
                                                            updateNode = true;
                                                        }
                                                    }
                                                }

                                                // Update checked out and published version ids
                                                if (updateNode)
                                                {
                                                    // Saved once after all versions, and only if a
                                                    // pointer changed.
                                                    treeNode.Update();
                                                }
                                            }
                                            else
                                            {
                                                // A node with no source versions gets one made with
                                                // EnsureVersion, but only if a workflow applies to
                                                // it.
                                                WorkflowInfo wi = workflowManager.GetNodeWorkflow(treeNode);
                                                if (wi != null)
                                                {
                                                    vm.EnsureVersion(treeNode);
                                                }
                                            }
                                        }
                                    }
                                    // Counted once per row processed in normal mode, including
                                    // rows skipped for missing data or as culture roots.
                                    mCurrentSubProgress++;

                                    // Commit transaction
                                    tree.Connection.DataConnection.CommitTransaction();
                                    transaction = false;
                                }
                                finally
                                {
                                    if (transaction)
                                    {
                                        // Rollback if not committed
                                        tree.Connection.DataConnection.RollbackTransaction();
                                    }
                                }
                            }
                            // After the first row handled outside the search, the skip-current
                            // flag is cleared, so every following row is saved.
                            mContinueNext = false;
                        }
                    }
                }
            }
            finally
            {
                // Dispose DB connection
                if (open)
                {
                    // Closes the connection opened in this method. Closing does not commit; each
                    // row commits its own transaction above.
                    tree.Connection.DataConnection.Close();
                }
            }

            return true;
        }


        /// <summary>
        /// Assigns data from given data row for the specified tree node
        /// </summary>
        /// <param name="node">Tree node</param>
        /// <param name="sourceRow">Source data row</param>
        /// <param name="excludeColumns">Columns to be excluded</param>
        private void MigrateDocumentData(TreeNode node, DataRow sourceRow, string excludeColumns)
        {
            // Only coupled nodes get class column values. Menu items also get the document field
            // mapping below, whether or not they are coupled.
            if (node.IsCoupled)
            {
                // Assign coupled data
                DataClass info = new DataClass(node.NodeClassName);

                // The first column of the class row is never copied; index counts columns to skip
                // it.
                int index = 0;
                // excludeColumns must not be null; callers pass "" or one of the semicolon lists.
                excludeColumns = excludeColumns.ToLower();

                // Walks the target class's columns and copies each one the source row also has.
                foreach (DataColumn dc in info.DataRow.Table.Columns)
                {
                    // A column is copied when it is not the first column, exists in the source
                    // row, and is not excluded. The exclusion check wraps the lower-cased name in
                    // ';'; for example, "MenuItemCaption" is tested as ";menuitemcaption;".
                    if ((index > 0) && (sourceRow.Table.Columns.Contains(dc.ColumnName)) && (excludeColumns.IndexOf(";" + dc.ColumnName.ToLower() + ";") < 0))
                    {
                        node.SetValue(dc.ColumnName, sourceRow[dc.ColumnName]);
                    }
                    index++;
                }

                // The lower-cased class name is the key into the selector field maps built in
                // MigrateDocuments.
                string cn = node.NodeClassName.ToLower();

                // Convert file fields to their GUIDs
                if ((mImageSelectorFields != null) && (mImageSelectorFields[cn] != null))
                {

                    // Each image selector field holding a path is replaced by the GUID of the file
                    // node at that path.
                    FormFieldInfo[] imageFields = (FormFieldInfo[])mImageSelectorFields[cn];
                    foreach (FormFieldInfo imageField in imageFields)
                    {
                        ConvertFilePathColumn(node, imageField.Name);
                    }
                }


                if ((mFileSelectorFields != null) && (mFileSelectorFields[cn] != null))
                {

                    // File selector fields are converted the same way.
                    FormFieldInfo[] fileFields = (FormFieldInfo[])mFileSelectorFields[cn];
                    foreach (FormFieldInfo fileField in fileFields)
                    {
                        ConvertFilePathColumn(node, fileField.Name);
                    }
                }
            }

            // Set coupled data for class
            switch (node.NodeClassName.ToLower())
            {
                // Menu item
                case "cms.menuitem":
                    // Source menu item columns become document fields: caption, JavaScript,
                    // redirect URL, order, page meta data, site map and navigation flags, and page
                    // content.
                    node.SetValue("DocumentMenuCaption", DataHelper.GetDataRowValue(sourceRow, "MenuItemCaption"));
                    node.SetValue("DocumentMenuJavascript", DataHelper.GetDataRowValue(sourceRow, "MenuItemJavascript"));
                    node.SetValue("DocumentMenuRedirectURL", DataHelper.GetDataRowValue(sourceRow, "MenuItemURL"));
                    node.SetValue("NodeOrder", DataHelper.GetDataRowValue(sourceRow, "MenuItemOrder"));
                    node.SetValue("DocumentPageTitle", DataHelper.GetDataRowValue(sourceRow, "MenuItemPageTitle"));
                    node.SetValue("DocumentPageKeyWords", DataHelper.GetDataRowValue(sourceRow, "MenuItemPageKeyWords"));
                    node.SetValue("DocumentPageDescription", DataHelper.GetDataRowValue(sourceRow, "MenuItemPageDescription"));
                    node.SetValue("DocumentShowInSiteMap", DataHelper.GetDataRowValue(sourceRow, "MenuItemShowInSiteMap"));
                    node.SetValue("DocumentMenuItemHideInNavigation", DataHelper.GetDataRowValue(sourceRow, "MenuItemHideInNavigation"));
                    node.SetValue("DocumentContent", DataHelper.GetDataRowValue(sourceRow, "MenuItemPageContent"));

                    // The menu item name is taken from the source node name.
                    node.SetValue("MenuItemName", sourceRow["NodeName"]);
                    break;
            }

        }



        /// <summary>
        /// Converts the file path (alias path or path) to the file GUID in the given column
        /// </summary>
        /// <param name="node">Tree node</param>
        /// <param name="columnName">Column</param>
        private void ConvertFilePathColumn(TreeNode node, string columnName)
        {
            // Get source provider
            CMS1DataProvider source = mSourceData;

            // The column is read as a string; an empty value is left unchanged.
            string path = ValidationHelper.GetString(node.GetValue(columnName), "");
            // Non-empty values are converted; the column is first cleared, so a path that cannot
            // be resolved ends up empty.
            if (path != "")
            {
                // Set empty value
                node.SetValue(columnName, "");

                // The multilingual flag is read again from the source settings.
                bool multiLang = ValidationHelper.GetBoolean(mSourceSettings.AppSettings["CMSUseMultilingualSupport"], false);

                // Try to get file alias path
                if (multiLang)
                {
                    // Add culture code to path
                    path = "/" + node.DocumentCulture + path.TrimEnd('/');
                }

                // In multilingual sources the path is prefixed with the document culture and its
                // trailing '/' removed before the source lookup. For example, "/images/logo.gif/"
                // becomes "/en-us/images/logo.gif".
                string aliasPath = source.GetFileAliasPath(path);

                // File node found
                if ((aliasPath != null) && (aliasPath != ""))
                {
                    // Remove culture code from  path
                    if (multiLang)
                    {
                        // The culture segment is removed from the found path, the same way
                        // MigrateDocuments removes it from node paths. For example,
                        // "/en-us/images/logo.gif" becomes "/images/logo.gif".
                        int firstSep = aliasPath.TrimStart('/').IndexOf("/");
                        if (firstSep >= 0)
                        {
                            // Keeps the path from the second '/' onward.
                            aliasPath = aliasPath.Substring(firstSep + 1);
                        }
                    }

                    // Gets the GUID from the same map that node creation uses. A file node created
                    // before or after this document gets the same GUID, so the reference matches
                    // either way.
                    node.SetValue(columnName, GetNodeGUID(aliasPath.ToLower()));
                }
            }
        }


        /// <summary>
        /// Returns node GUID for given alias path
        /// </summary>
        /// <param name="aliasPath">Alias path (all lowercase)</param>
        private Guid GetNodeGUID(string aliasPath)
        {
            // The key is lower-cased, so "/Files/A.pdf" and "/files/a.pdf" share one GUID.
            aliasPath = aliasPath.ToLower();

            // The first request for a path makes and stores a new GUID; every later request
            // returns it. The map is cleared at the start of MigrateDocuments, except for the
            // root.
            if (mNodeGUIDs[aliasPath] == null)
            {
                Guid guid = Guid.NewGuid();
                mNodeGUIDs[aliasPath] = guid;

                return guid;
            }

            // Paths already seen return their stored GUID.
            return (Guid)mNodeGUIDs[aliasPath];
        }


        /// <summary>
        /// RELATIONSHIPS
        /// </summary>
        private bool MigrateRelationships()
        {
            // Relationships are created between target nodes found by the source alias paths, as
            // the default user.
            CMS1DataProvider source = mSourceData;
            // Works as mDefaultUser, like MigrateDocuments.
            TreeProvider tree = new TreeProvider(mDefaultUser);

            // Get relationships
            DataSet dsRelationships = source.GetRelationships();

            // Create relationships
            if (!DataHelper.DataSourceIsEmpty(dsRelationships))
            {
                // Each source row names a relationship and its left and right alias paths.
                foreach (DataRow dr in dsRelationships.Tables[0].Rows)
                {
                    // Get relationship name
                    string relationshipName = ValidationHelper.GetString(dr["RelationshipName"], "");
                    RelationshipNameInfo rni = RelationshipNameInfoProvider.GetRelationshipNameInfo(relationshipName);

                    // Rows whose relationship name was not migrated are skipped.
                    if (rni != null)
                    {
                        // Nodes
                        string leftPath = ValidationHelper.GetString(dr["LeftAliasPath"], "");

                        // Both ends are looked up in any culture. Either end missing means the row
                        // is skipped.
                        TreeNode left = tree.SelectSingleNode(SiteName, leftPath, "##ALL##", false, null, false);
                        string rightPath = ValidationHelper.GetString(dr["RightAliasPath"], "");

                        TreeNode right = tree.SelectSingleNode(SiteName, rightPath, "##ALL##", false, null, false);

                        // The relationship is added only when both nodes exist.
                        if ((left != null) && (right != null))
                        {
                            RelationshipProvider.AddRelationship(left.NodeID, right.NodeID, rni.RelationshipNameId);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// BIZFORMS
        /// </summary>
        private bool MigrateBizForms()
        {
            CMS1DataProvider source = mSourceData;

            // One connection, shared by the data row inserts for every form.
            GeneralConnection conn = ConnectionHelper.GetConnection();

            // Loop thru all BizForms
            DataSet dsForms = source.GetBizForms();

            if (!DataHelper.DataSourceIsEmpty(dsForms))
            {
                foreach (DataRow drForm in dsForms.Tables[0].Rows)
                {
                    // Each source form is rebuilt from scratch: the old target form and its class
                    // are deleted, then a new table, class, queries and form record are made and
                    // the rows are copied.
                    string formName = ValidationHelper.GetString(drForm["FormName"], "");

                    // Delete old bizform
                    BizFormInfo bfi = BizFormInfoProvider.GetBizFormInfo(formName, SiteName);
                    // Deleting any existing form of this name on the site, and its class, lets a
                    // rerun replace the form.
                    if (bfi != null)
                    {
                        BizFormInfoProvider.DeleteBizFormInfo(bfi.FormID);
                        DataClassInfoProvider.DeleteDataClass(bfi.FormClassID);
                    }

                    // Get metadata from files
                    CMS1MetadataProvider meta = new CMS1MetadataProvider("BizForms." + formName);

                    // A fresh record, whether or not an older form was deleted.
                    bfi = new BizFormInfo();

                    bfi.FormDisplayName = ValidationHelper.GetString(drForm["FormDisplayName"], "");
                    bfi.FormSendToEmail = ValidationHelper.GetString(drForm["FormSendToEmail"], "");
                    bfi.FormSendFromEmail = ValidationHelper.GetString(drForm["FormSendFromEmail"], "");
                    bfi.FormItems = ValidationHelper.GetInteger(drForm["FormItems"], 0);
                    bfi.FormReportFields = ValidationHelper.GetString(drForm["FormReportFields"], "");
                    bfi.FormRedirectToUrl = ValidationHelper.GetString(drForm["FormRedirectToUrl"], "");
                    bfi.FormDisplayText = ValidationHelper.GetString(drForm["FormDisplayText"], "");
                    bfi.FormClearAfterSave = ValidationHelper.GetBoolean(drForm["FormClearAfterSave"], true);
                    bfi.FormName = formName;
                    bfi.FormSiteID = mSite.SiteID;

                    // Handle table name
                    string tableName = ValidationHelper.GetString(drForm["FormTableName"], "");
                    // The target table gets a unique name based on the source table name. The
                    // primary key column is the form name plus "ID"; for example, "Contact" gives
                    // "ContactID".
                    string newTableName = TableManager.GetUniqueTableName(tableName);
                    // Must match the name given to CreateBizFormDataClass below.
                    string primaryId = formName + "ID";

                    // The table starts with its key and two datetime columns, whose default is the
                    // current time as a string.
                    TableManager.CreateTable(newTableName, primaryId);
                    // The current time is formatted once and used as the default for both datetime
                    // columns.
                    string now = DateTime.Now.ToString();
                    TableManager.AddTableColumn(newTableName, "FormInserted", "datetime", false, now);
                    TableManager.AddTableColumn(newTableName, "FormUpdated", "datetime", false, now);

                    // Save the form
                    string newFormName = "BizForm." + formName;
                    // The class is named "BizForm." plus the form name, and its data lives in the
                    // new table.
                    DataClassInfo ci = BizFormInfoProvider.CreateBizFormDataClass(newFormName, bfi.FormDisplayName, newTableName, primaryId);

                    // The metadata form (or an empty "<form></form>") is combined into the class's
                    // generated definition. The table is then updated to match before the class is
                    // saved.
                    FormInfo newFI = new FormInfo(ValidationHelper.GetString(meta.Forms["default"], "<form></form>"));
                    FormInfo formFI = new FormInfo(ci.ClassFormDefinition);
                    // The third argument is null, so no columns are left out.
                    formFI.CombineWithForm(newFI, true, null);

                    // The combined definition replaces the class definition.
                    ci.ClassFormDefinition = formFI.GetXmlDefinition();

                    // Adds the form's field columns to the new table.
                    TableManager.UpdateTableBySchema(newTableName, ci.ClassFormDefinition, null);

                    DataClassInfoProvider.SetDataClass(ci);

                    // The form record is tied to the class after the class has been saved.
                    bfi.FormClassID = ci.ClassID;

                    // Generate default queries
                    GenerateDefaultQueries(newFormName);

                    // Add custom queries
                    foreach (Query query in meta.Queries.Values)
                    {
                        // Metadata queries are added under the new class name, only when absent,
                        // so the generated defaults above are kept.
                        string queryFullName = newFormName + "." + query.QueryName;
                        mLastObject = queryFullName;

                        Query tmpQuery = null;

                        // A lookup that throws counts as not found.
                        try
                        {
                            tmpQuery = QueryProvider.GetQuery(queryFullName);
                        }
                        catch { }

                        // Update only non-existing queries
                        if (tmpQuery == null)
                        {
                            query.QueryClassId = ci.ClassID;
                            QueryProvider.SetQuery(query);
                        }
                    }

                    // The form record is saved after its class and queries exist.
                    BizFormInfoProvider.SetBizFormInfo(bfi);

                    // Migrate BizForms data 

                    // Get old table content
                    DataSet contentDS = source.GetTableContent(tableName);

                    // Source rows are read from the source table name and inserted into the new
                    // table through the form class. Both timestamps are set to the time of
                    // migration.
                    if (!DataHelper.DataSourceIsEmpty(contentDS))
                    {
                        foreach (DataRow dr in contentDS.Tables[0].Rows)
                        {
                            // The source row is used as the data of the new record.
                            DataClass bfItem = new DataClass(newFormName, dr, conn);

                            // Both timestamps are overwritten with the time of migration.
                            bfItem.SetValue("FormInserted", DateTime.Now);
                            bfItem.SetValue("FormUpdated", DateTime.Now);

                            bfItem.Insert();
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// FORUMS
        /// </summary>
        private bool MigrateForums()
        {
            CMS1DataProvider source = mSourceData;

            // Forum groups, forums and posts are always created as new records; nothing is matched
            // by name, so running the step again adds duplicates.
            GeneralConnection conn = ConnectionHelper.GetConnection();

            // Get forum groups
            DataSet groups = source.GetForumGroups();
            // All forums are loaded once and filtered by source group ID.
            DataSet forums = source.GetForums();

            // Loop thru all groups
            if (!DataHelper.DataSourceIsEmpty(groups))
            {
                // Each source group becomes a new group on the site.
                foreach (DataRow dr in groups.Tables[0].Rows)
                {
                    // Create new group
                    int oldGroupId = ValidationHelper.GetInteger(dr["GroupID"], 0);

                    // A new group is made for each source row.
                    ForumGroupInfo fgi = new ForumGroupInfo();
                    fgi.GroupName = ValidationHelper.GetString(dr["GroupCodeName"], "");
                    fgi.GroupDisplayName = ValidationHelper.GetString(dr["GroupDisplayName"], "");
                    fgi.GroupDescription = ValidationHelper.GetString(dr["GroupDescription"], "");
                    fgi.GroupSiteID = mSite.SiteID;
                   
                    // Save the group
                    ForumGroupInfoProvider.SetForumGroupInfo(fgi);

                    // Forums are migrated only if the source has any.
                    if (!DataHelper.DataSourceIsEmpty(forums))
                    {
                        // Get group forums
                        DataRow[] groupForums = forums.Tables[0].Select("ForumGroupID = " + oldGroupId);

                        // Each forum of this group is created in the new group, and then gets its
                        // posts.
                        foreach (DataRow fr in groupForums)
                        {
                            // Migrate forum
                            int oldForumId = ValidationHelper.GetInteger(fr["ForumID"], 0);

                            // A new forum is made for each source row.
                            ForumInfo fi = new ForumInfo();

                            fi.ForumGroupID = fgi.GroupID;
                            fi.ForumName = ValidationHelper.GetString(fr["ForumCodeName"], "");
                            fi.ForumDisplayName = ValidationHelper.GetString(fr["ForumDisplayName"], "");
                            fi.ForumDescription = ValidationHelper.GetString(fr["ForumDescription"], "");
                            fi.ForumOpen = ValidationHelper.GetBoolean(fr["ForumOpen"], false);
                            fi.ForumModerated = ValidationHelper.GetBoolean(fr["ForumModerated"], false);
                            fi.ForumDisplayEmails = ValidationHelper.GetBoolean(fr["ForumDisplayEmails"], false);
                            fi.ForumRequireEmail = ValidationHelper.GetBoolean(fr["ForumRequireEmail"], false);
                            fi.ForumThreads = ValidationHelper.GetInteger(fr["ForumThreads"], 0);
                            fi.ForumPosts = ValidationHelper.GetInteger(fr["ForumPosts"], 0);
                            fi.ForumLastPostTime = ValidationHelper.GetDateTime(fr["ForumLastPostTime"], DateTimePicker.NOT_SELECTED);
                            fi.ForumLastPostUserName = ValidationHelper.GetString(fr["ForumLastPostUsername"], "");
                            // Access is set to 0 rather than copied.
                            fi.ForumAccess = 0;

                            // Save the forum
                            ForumInfoProvider.SetForumInfo(fi);

                            // Migrate forum posts
                            DataSet posts = source.GetForumPosts(oldForumId);

                            // The post ID map is per forum. Parents must come before replies in
                            // the source order, or TranslateId gives 0 as the reply's parent.
                            Hashtable postTranslations = new Hashtable();

                            if (!DataHelper.DataSourceIsEmpty(posts))
                            {
                                foreach (DataRow pr in posts.Tables[0].Rows)
                                {
                                    int oldPostId = ValidationHelper.GetInteger(pr["PostID"], 0);

                                    ForumPostInfo fpi = new ForumPostInfo();

                                    fpi.PostForumID = fi.ForumID;
                                    // GetNotEmpty gives "No subject" for an empty subject.
                                    fpi.PostSubject = DataHelper.GetNotEmpty(pr["PostSubject"], "No subject");
                                    fpi.PostText = ValidationHelper.GetString(pr["PostText"], "");
                                    fpi.PostTime = ValidationHelper.GetDateTime(pr["PostTime"], DateTime.Now);
                                    fpi.PostUserName = ValidationHelper.GetString(pr["PostUserName"], "");
                                    fpi.PostUserMail = ValidationHelper.GetString(pr["PostUserEmail"], "");
                                    fpi.PostApprovedByUserID = TranslateId(pr["PostApprovedByUserID"], mUsersTranslation);
                                    // Translated through the posts saved earlier in this forum.
                                    fpi.PostParentID = TranslateId(pr["ParentPostID"], postTranslations);

                                    // Save the post
                                    ForumPostInfoProvider.SetForumPostInfo(fpi);

                                    // Records the new post ID so later replies can find their
                                    // parent.
                                    postTranslations[oldPostId] = fpi.PostId;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// E-COMMERCE
        /// </summary>
        private bool MigrateECommerce()
        {
            // Migrate common store settings
            mSite.SiteSendOrderNotificationTo = ValidationHelper.GetString(mSourceSettings.Configuration["COMSalesNotificationToEmail"], "");
            // The site's order notification and sender addresses come from the source
            // configuration, and the site is saved.
            mSite.SiteSendStoreEmailsFrom = ValidationHelper.GetString(mSourceSettings.Configuration["COMSalesNotificationFromEmail"], "");
            // Saves the site with the two store addresses.
            SiteInfoProvider.SetSiteInfo(mSite);

            // Create common currency
            EnsureCurrency();

            // Create common payment
            EnsurePayment();

            // Create common shipping
            EnsureShipping();

            // Migrate products
            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingProducts"));

            // Sub-steps run in dependency order. Customers need countries, and orders need
            // products, customers, statuses and the default currency, payment and shipping made
            // just above. A false result stops the remaining sub-steps.
            if (!MigrateProducts())
            {
                return false;
            }

            // Migrate countries
            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingCountries"));

            if (!MigrateCountries())
            {
                return false;
            }

            // Migrate customers
            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingCustomers"));

            if (!MigrateCustomers())
            {
                return false;
            }

            // Migrate statuses
            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingOrderStatuses"));

            if (!MigrateOrderStatuses())
            {
                return false;
            }

            // Migrate orders
            ProgressLog.LogEvent(ResHelper.GetString("Migration.MigratingOrders"));

            // Orders run last, because they read every map and default set above.
            if (!MigrateOrders())
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// E-Commerce - products migration
        /// </summary>
        private bool MigrateProducts()
        {
            // Each source product becomes a new SKU in the site department, with a tax class per
            // distinct VAT rate.
            CMS1DataProvider source = mSourceData;

            // Cleared so only this run's SKUs are translated.
            mProductTranslation.Clear();

            // Create default Department
            DepartmentInfo di = EnsureDepartment();

            // Get products
            DataSet ds = source.GetProducts();

            // Tax classes
            Hashtable taxClasses = new Hashtable();

            // An empty product list creates no SKUs.
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int productId = ValidationHelper.GetInteger(dr["ProductID"], 0);

                    // Create SKU
                    SKUInfo si = new SKUInfo();

                    // All products go into the one department from EnsureDepartment.
                    si.SKUDepartmentID = di.DepartmentID;
                    si.SKUPrice = ValidationHelper.GetDouble(dr["ProductPrice"], 0);
                    si.SKUName = ValidationHelper.GetString(dr["ProductName"], "");
                    si.SKUNumber = ValidationHelper.GetString(dr["ProductCode"], "");
                    si.SKUEnabled = ValidationHelper.GetBoolean(dr["ProductIsActive"], true);
                    // Each SKU gets a new GUID.
                    si.SKUGUID = System.Guid.NewGuid();

                    // Save the product
                    SKUInfoProvider.SetSKUInfo(si);
                    // Saving assigns SKUID, which is needed for the translation and the tax link.
                    mProductTranslation[productId] = si.SKUID;

                    // Create tax class
                    double tax = ValidationHelper.GetDouble(dr["ProductVATRate"], 0);
                    // Only rates above zero get a tax class. A missing rate counts as 0.
                    if (tax > 0)
                    {
                        // Tax classes are cached by rate for this call, so products with the same
                        // rate share one class. For example, two products at 19 share one class,
                        // displayed as "19% VAT" with code name site name plus ".19".
                        TaxClassInfo tci = (TaxClassInfo)taxClasses[tax];

                        if (tci == null)
                        {
                            tci = new TaxClassInfo();
                            // The rate's default string form is used in both the display name and
                            // the code name.
                            tci.TaxClassDisplayName = tax.ToString() + "% VAT";
                            // The code name is the site name, a dot and the rate.
                            tci.TaxClassName = SiteName + "." + tax.ToString();

                            TaxClassInfoProvider.SetTaxClassInfo(tci);

                            taxClasses[tax] = tci;
                        }


                        // Links the SKU to its rate's tax class.
                        TaxClassInfoProvider.AddTaxClassToSKU(tci.TaxClassID, si.SKUID);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Ensures the default department
        /// </summary>
        private DepartmentInfo EnsureDepartment()
        {
            // The department is named after the site code name, so each run updates the same
            // department.
            DepartmentInfo di = DepartmentInfoProvider.GetDepartmentInfo(SiteName);
            if (di == null)
            {
                di = new DepartmentInfo();
            }

            // Display name and code name are refreshed on every run.
            di.DepartmentDisplayName = SiteDisplayName;
            di.DepartmentName = SiteName;

            DepartmentInfoProvider.SetDepartmentInfo(di);

            return di;
        }


        /// <summary>
        /// Ensures the default currency
        /// </summary>
        private CurrencyInfo EnsureCurrency()
        {
            // The main currency code comes from COMDefaultCurrency, or "USD" when unset, and the
            // currency is matched by that code.
            string code = ValidationHelper.GetString(mSourceSettings.GetConfiguration("COMDefaultCurrency"), "USD");

            CurrencyInfo curi = CurrencyInfoProvider.GetCurrencyInfo(code);
            // A new currency uses its code as its name, display name and format suffix; for
            // example, "{0:F} USD".
            if (curi == null)
            {
                curi = new CurrencyInfo();
                curi.CurrencyName = code;
                curi.CurrencyDisplayName = code;
                curi.CurrencyCode = code;
                // Only new currencies get this format string.
                curi.CurrencyFormatString = "{0:F} " + code;
            }
            // Enabled and made the main currency every time.
            curi.CurrencyEnabled = true;
            curi.CurrencyIsMain = true;

            // Rounding comes from COMRoundAmount and defaults to 2.
            curi.CurrencyRoundTo = ValidationHelper.GetInteger(mSourceSettings.GetConfiguration("COMRoundAmount"), 2);

            // The current main currency is cleared before this one is saved as main.
            CurrencyInfoProvider.RemoveMainCurrency();
            CurrencyInfoProvider.SetCurrencyInfo(curi);

            mDefaultCurrency = curi;

            return curi;
        }


        /// <summary>
        /// Migration of the payments
        /// </summary>
        private PaymentOptionInfo EnsurePayment()
        {
            // Create default payment
            PaymentOptionInfo poi = PaymentOptionInfoProvider.GetPaymentOptionInfo("default", SiteName);

            // The site's payment option named "default" is reused; a new one is created enabled.
            if (poi == null)
            {
                poi = new PaymentOptionInfo();
                poi.PaymentOptionDisplayName = "Default";
                poi.PaymentOptionEnabled = true;
                poi.PaymentOptionName = "default";
                poi.PaymentOptionSiteID = mSite.SiteID;
            }

            // The gateway URL and its amount parameter name ("amount" by default) come from the
            // source configuration.
            string url = ValidationHelper.GetString(mSourceSettings.GetConfiguration("COMGatewayUrl"), "");
            string amountParam = ValidationHelper.GetString(mSourceSettings.GetConfiguration("COMGatewayAmountParamName"), "amount");

            // An empty URL stays empty, and no parameter is added.
            if (url != "")
            {
                // Adds the amount parameter with the "{%amount%}" placeholder.
                url = UrlHelper.AddParameterToUrl(url, amountParam, "{%amount%}");
            }

            poi.PaymentOptionPaymentGateUrl = url;

            PaymentOptionInfoProvider.SetPaymentOptionInfo(poi);

            mDefaultPayment = poi;

            return poi;
        }


        /// <summary>
        /// Migration of the shippings
        /// </summary>
        private ShippingOptionInfo EnsureShipping()
        {
            // Create default shipping
            ShippingOptionInfo soi = ShippingOptionInfoProvider.GetShippingOptionInfo("default", SiteName);

            // The site's shipping option named "default" is reused or created.
            if (soi == null)
            {
                soi = new ShippingOptionInfo();
                soi.ShippingOptionEnabled = true;
                soi.ShippingOptionDisplayName = "Default";
                soi.ShippingOptionName = "default";
                soi.ShippingOptionSiteID = mSite.SiteID;
            }
            // The shipping charge comes from COMShippingCost, defaulting to 0, and is set on every
            // run.
            soi.ShippingOptionCharge = ValidationHelper.GetDouble(mSourceSettings.GetConfiguration("COMShippingCost"), 0);

            ShippingOptionInfoProvider.SetShippingOptionInfo(soi);

            mDefaultShipping = soi;

            return soi;
        }


        /// <summary>
        /// E-Commerce - countries migration
        /// </summary>
        private bool MigrateCountries()
        {
            CMS1DataProvider source = mSourceData;

            // Cleared before each run of this sub-step.
            mCountryTranslation.Clear();

            // Get countries table
            DataSet ds = source.GetCountries();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int countryId = ValidationHelper.GetInteger(dr["CountryID"], 0);
                    string countryName = ValidationHelper.GetString(dr["CountryName"], "");

                    // Countries are matched by name. Existing ones are reused unchanged, and
                    // missing ones are created with the name as their display name.
                    CountryInfo ci = CountryInfoProvider.GetCountryInfo(countryName);

                    // Create new country
                    if (ci == null)
                    {
                        ci = new CountryInfo();
                        ci.CountryName = countryName;
                        ci.CountryDisplayName = countryName;

                        CountryInfoProvider.SetCountryInfo(ci);
                    }

                    // Every source country gets a translation, whether it was reused or new.
                    mCountryTranslation[countryId] = ci.CountryID;
                }
            }

            return true;
        }


        /// <summary>
        /// E-Commerce - customers migration
        /// </summary>
        private bool MigrateCustomers()
        {
            CMS1DataProvider source = mSourceData;

            // Both maps are cleared; addresses are filled while their customers are processed.
            mCustomerTranslation.Clear();
            mAddressTranslation.Clear();

            // Get customers and addresses tables
            DataSet ds = source.GetCustomers();
            // All addresses are loaded once and filtered per customer.
            DataSet addressDs = source.GetAddresses();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Basic info
                    int oldCustomerId = ValidationHelper.GetInteger(dr["CustomerID"], 0);
                    // The customer's user is translated through mUsersTranslation, and an existing
                    // customer for that user is reused. A source customer with no migrated user
                    // gets 0.
                    int userId = TranslateId(dr["CustomerUserID"], mUsersTranslation);

                    // A customer already linked to this user is updated rather than duplicated.
                    CustomerInfo ci = CustomerInfoProvider.GetCustomerInfoByUserId(userId);

                    // Create new customer
                    if (ci == null)
                    {
                        ci = new CustomerInfo();
                        ci.CustomerUserID = userId;
                        ci.CustomerEnabled = true;
                        ci.CustomerGUID = System.Guid.NewGuid();
                    }

                    // Set the values
                    ci.CustomerCompany = ValidationHelper.GetString(dr["CustomerCompany"], "");
                    // Contact and company fields are copied on both the new and the reused path.
                    ci.CustomerOrganizationID = ValidationHelper.GetString(dr["CustomerCompanyID"], "");
                    ci.CustomerFirstName = ValidationHelper.GetString(dr["CustomerFirstName"], "");
                    ci.CustomerLastName = ValidationHelper.GetString(dr["CustomerLastName"], "");
                    ci.CustomerEmail = ValidationHelper.GetString(dr["CustomerEmail"], "");
                    ci.CustomerPhone = ValidationHelper.GetString(dr["CustomerPhone"], "");
                    ci.CustomerFax = ValidationHelper.GetString(dr["CustomerFax"], "");
                    ci.CustomerTaxRegistrationID = ValidationHelper.GetString(dr["CustomerVATID"], "");

                    CustomerInfoProvider.SetCustomerInfo(ci);

                    mCustomerTranslation[oldCustomerId] = ci.CustomerID;

                    // Get addresses
                    if (!DataHelper.DataSourceIsEmpty(addressDs))
                    {
                        // Find user addresses
                        DataRow[] addresses = addressDs.Tables[0].Select("CustomerID = " + oldCustomerId);

                        // Each source address becomes a new address. None is matched, so reruns
                        // add more.
                        foreach (DataRow aRow in addresses)
                        {
                            // Get address properties
                            int oldAddressId = ValidationHelper.GetInteger(aRow["AddressID"], 0);

                            AddressInfo addressInfo = new AddressInfo();

                            // The personal name is the company, or, when that is empty, "First
                            // Last".
                            addressInfo.AddressPersonalName = DataHelper.GetNotEmpty(ci.CustomerCompany, ci.CustomerFirstName + " " + ci.CustomerLastName);
                            addressInfo.AddressName = ValidationHelper.GetString(aRow["AddressName"], "");
                            addressInfo.AddressLine1 = ValidationHelper.GetString(aRow["AddressLine1"], "");
                            addressInfo.AddressLine2 = ValidationHelper.GetString(aRow["AddressLine2"], "");
                            addressInfo.AddressCity = ValidationHelper.GetString(aRow["AddressCity"], "");
                            addressInfo.AddressZip = ValidationHelper.GetString(aRow["AddressZip"], "");
                            addressInfo.AddressPhone = ValidationHelper.GetString(aRow["DeliveryPhone"], "");
                            // Every address is marked as both shipping and billing.
                            addressInfo.AddressIsShipping = true;
                            addressInfo.AddressIsBilling = true;
                            // The country goes through the map from MigrateCountries.
                            addressInfo.AddressCountryID = TranslateId(aRow["AddressCountryID"], mCountryTranslation);
                            addressInfo.AddressCustomerID = ci.CustomerID;

                            // Save the address
                            AddressInfoProvider.SetAddressInfo(addressInfo);
                            mAddressTranslation[oldAddressId] = addressInfo.AddressID;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// E-Commerce - order statuses migration
        /// </summary>
        private bool MigrateOrderStatuses()
        {
            CMS1DataProvider source = mSourceData;

            // Cleared before each run.
            mStatusTranslation.Clear();

            // Get statuses table
            DataSet ds = source.GetOrderStatuses();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Basic info
                    int statusId = ValidationHelper.GetInteger(dr["StatusOrderID"], 0);
                    string codeName = ValidationHelper.GetString(dr["StatusOrderCodeName"], "");

                    // Statuses are matched by code name. New ones are enabled, and display names
                    // are updated for all.
                    OrderStatusInfo osi = OrderStatusInfoProvider.GetOrderStatusInfo(codeName);

                    // Create new status
                    if (osi == null)
                    {
                        osi = new OrderStatusInfo();
                        osi.StatusName = codeName;
                        osi.StatusEnabled = true;
                    }

                    // The display name is refreshed for both new and existing statuses.
                    osi.StatusDisplayName = ValidationHelper.GetString(dr["StatusOrderDisplayName"], "");

                    OrderStatusInfoProvider.SetOrderStatusInfo(osi);

                    // Maps the source StatusOrderID to the target StatusID.
                    mStatusTranslation[statusId] = osi.StatusID;
                }
            }

            return true;
        }


        /// <summary>
        /// E-Commerce - orders migration
        /// </summary>
        private bool MigrateOrders()
        {
            CMS1DataProvider source = mSourceData;

            // Get orders table
            DataSet ds = source.GetOrders();

            // Orders and their items are always created as new records, with every reference
            // translated through the maps from the earlier sub-steps.
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // Create new orders
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Basic info
                    int orderId = ValidationHelper.GetInteger(dr["OrderID"], 0);

                    // A fresh order for each source row.
                    OrderInfo oi = new OrderInfo();

                    // The source customer address becomes the billing address, and the shipping
                    // address is translated separately.
                    oi.OrderBillingAddressID = TranslateId(dr["OrderCustomerAddressID"], mAddressTranslation);
                    oi.OrderShippingAddressID = TranslateId(dr["OrderShippingAddressID"], mAddressTranslation);
                    // Every order uses the default currency, payment and shipping from the Ensure
                    // methods, so those must have run in this same MigrateECommerce call.
                    oi.OrderCurrencyID = mDefaultCurrency.CurrencyID;
                    oi.OrderCustomerID = TranslateId(dr["CustomerID"], mCustomerTranslation);
                    oi.OrderTotalShipping = ValidationHelper.GetDouble(dr["TotalShipping"], 0);
                    oi.OrderTotalPrice = ValidationHelper.GetDouble(dr["TotalPrice"], 0);
                    oi.OrderTotalTax = ValidationHelper.GetDouble(dr["TotalVAT"], 0);
                    // An untranslated status gives 0.
                    oi.OrderStatusID = TranslateId(dr["OrderStatusID"], mStatusTranslation);
                    oi.OrderDate = ValidationHelper.GetDateTime(dr["OrderDate"], DateTime.Now);
                    oi.OrderCompletedByUserID = TranslateId(dr["CompletedByUserID"], mUsersTranslation);
                    oi.OrderSiteID = mSite.SiteID;
                    // These defaults come from the Ensure methods called at the start of
                    // MigrateECommerce.
                    oi.OrderPaymentOptionID = mDefaultPayment.PaymentOptionID;
                    oi.OrderShippingOptionID = mDefaultShipping.ShippingOptionID;

                    OrderInfoProvider.SetOrderInfo(oi);

                    // Get order items
                    DataSet itemsDs = source.GetOrderItems(orderId);

                    if (!DataHelper.DataSourceIsEmpty(itemsDs))
                    {
                        foreach (DataRow iRow in itemsDs.Tables[0].Rows)
                        {
                            OrderItemInfo oii = new OrderItemInfo();

                            oii.OrderItemOrderID = oi.OrderID;
                            // Products not translated give SKU ID 0.
                            oii.OrderItemSKUID = TranslateId(iRow["ProductID"], mProductTranslation);
                            oii.OrderItemSKUName = ValidationHelper.GetString(iRow["ProductName"], "");
                            // Units are rounded to whole items with Math.Round, which rounds
                            // halves to the even number: 2.5 becomes 2 and 3.5 becomes 4.
                            oii.OrderItemUnitCount = (int)Math.Round(ValidationHelper.GetDouble(iRow["Units"], 0));
                            oii.OrderItemUnitPrice = ValidationHelper.GetDouble(iRow["UnitPrice"], 0);

                            // Save the order item
                            OrderItemInfoProvider.SetOrderItemInfo(oii);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Newsletters - newsletters migration
        /// </summary>
        private bool MigrateNewsletters()
        {
            CMS1DataProvider source = mSourceData;

            // Cleared so only this run's newsletters are translated.
            mNewsletterTranslation.Clear();

            // Get newsletters
            DataSet ds = source.GetNewsletters();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The newsletter code name is the source alias path with the outer slashes
                    // removed and inner slashes replaced by dots; for example, "/news/weekly/"
                    // becomes "news.weekly".
                    string aliasPath = ValidationHelper.GetString(dr["AliasPath"], "/");
                    // The three templates and the newsletter all take their names from this value.
                    string name = aliasPath.Trim('/').Replace("/", ".");

                    mLastObject = name;

                    string display = ValidationHelper.GetString(dr["NewsletterName"], "");
                    int oldId = ValidationHelper.GetInteger(dr["NewsletterID"], 0);

                    // Setup subscription template
                    CMS.Newsletter.EmailTemplate subscriptionTemplate = new CMS.Newsletter.EmailTemplate();
                    // Each newsletter gets three new templates, for subscription, unsubscription
                    // and issues, with type codes "S", "U" and "I".
                    subscriptionTemplate.TemplateName = name + ".Subscription";
                    subscriptionTemplate.TemplateDisplayName = display + " - Subscription confirmation";
                    subscriptionTemplate.TemplateSiteID = mSite.SiteID;
                    subscriptionTemplate.TemplateHeader = "<html>\n<head>\n</head>\n<body>";
                    // The subscription body is the source confirmation text with an unsubscribe
                    // link placeholder after it.
                    subscriptionTemplate.TemplateBody = ValidationHelper.GetString(dr["NewsletterConfirmationText"], "") + "<br />{%UnsubscribeLink%}";
                    subscriptionTemplate.TemplateFooter = "</body>\n</html>";
                    // "S" marks the subscription template.
                    subscriptionTemplate.TemplateType = "S";

                    CMS.Newsletter.EmailTemplateProvider.SetEmailTemplate(subscriptionTemplate);

                    // Setup unsubscription template
                    CMS.Newsletter.EmailTemplate unsubscriptionTemplate = new CMS.Newsletter.EmailTemplate();
                    // The unsubscription body is the source text alone.
                    unsubscriptionTemplate.TemplateName = name + ".Unsubscription";
                    unsubscriptionTemplate.TemplateDisplayName = display + " - Unsubscription confirmation";
                    unsubscriptionTemplate.TemplateSiteID = mSite.SiteID;
                    unsubscriptionTemplate.TemplateHeader = "<html>\n<head>\n</head>\n<body>";
                    unsubscriptionTemplate.TemplateBody = ValidationHelper.GetString(dr["NewsletterUnsubscriptionText"], "");
                    unsubscriptionTemplate.TemplateFooter = "</body>\n</html>";
                    unsubscriptionTemplate.TemplateType = "U";

                    CMS.Newsletter.EmailTemplateProvider.SetEmailTemplate(unsubscriptionTemplate);

                    // Setup issue template
                    CMS.Newsletter.EmailTemplate issueTemplate = new CMS.Newsletter.EmailTemplate();
                    // The issue template wraps the issue body placeholder, followed by the
                    // unsubscribe link.
                    issueTemplate.TemplateName = name + ".Issue";
                    issueTemplate.TemplateDisplayName = display + " - Issue";
                    issueTemplate.TemplateSiteID = mSite.SiteID;
                    issueTemplate.TemplateHeader = "<html>\n<head>\n</head>\n<body>";
                    // The issue body is a placeholder region, followed by the unsubscribe link.
                    issueTemplate.TemplateBody = "$$body:700:500$$<br />{%UnsubscribeLink%}";
                    issueTemplate.TemplateFooter = "</body>\n</html>";
                    issueTemplate.TemplateType = "I";

                    CMS.Newsletter.EmailTemplateProvider.SetEmailTemplate(issueTemplate);

                    // Setup newsletter
                    CMS.Newsletter.Newsletter newsletter = new CMS.Newsletter.Newsletter();
                    // The newsletter links the three templates by the IDs assigned when they were
                    // saved.
                    newsletter.NewsletterDisplayName = display;
                    newsletter.NewsletterGUID = Guid.NewGuid();
                    newsletter.NewsletterName = name;
                    newsletter.NewsletterSiteID = mSite.SiteID;
                    newsletter.NewsletterSubscriptionTemplateID = subscriptionTemplate.TemplateID;
                    newsletter.NewsletterUnsubscriptionTemplateID = unsubscriptionTemplate.TemplateID;
                    newsletter.NewsletterTemplateID = issueTemplate.TemplateID;
                    // The type is set to "T" for every migrated newsletter.
                    newsletter.NewsletterType = "T";
                    newsletter.NewsletterSenderName = SiteDisplayName;
                    // The sender name is the site display name, and the sender address comes from
                    // CMSSendNewslettersFrom, with a fallback address.
                    newsletter.NewsletterSenderEmail = ValidationHelper.GetString(mSourceSettings.AppSettings["CMSSendNewslettersFrom"], "automail@yourdomain.com");

                    CMS.Newsletter.NewsletterProvider.SetNewsletter(newsletter);

                    // Create translation
                    mNewsletterTranslation[oldId] = newsletter.NewsletterID;

                    // Get newsletter issues
                    DataSet issuesDs = source.GetNewsletterIssues(aliasPath);
                    // Issues are loaded by the newsletter's source alias path.
                    if (!DataHelper.DataSourceIsEmpty(issuesDs))
                    {
                        // Loop thru all the issues
                        foreach (DataRow iRow in issuesDs.Tables[0].Rows)
                        {
                            // Create new issue
                            CMS.Newsletter.Issue ni = new CMS.Newsletter.Issue();

                            // Each issue gets its subject, counts and release date from the
                            // source.
                            ni.IssueSubject = ValidationHelper.GetString(iRow["NewsletterSubject"], "");

                            // Set body
                            ni.IssueText = "<?xml version=\"1.0\" encoding=\"utf-16\"?><content><region id=\"body\">" 
                                            + ValidationHelper.GetString(iRow["NewsletterBody"], "") + "</region></content>";

                            // Sent and unsubscribe counts are copied over.
                            ni.IssueSentEmails = ValidationHelper.GetInteger(iRow["NewsletterSentEmails"], 0);
                            ni.IssueUnsubscribed = ValidationHelper.GetInteger(iRow["NewsletterUnsubscriptions"], 0);
                            ni.IssueMailoutTime = ValidationHelper.GetDateTime(iRow["NewsletterReleaseDate"], DateTimePicker.NOT_SELECTED);
                            ni.IssueNewsletterID = newsletter.NewsletterID;
                            // Each issue uses the newsletter's issue template.
                            ni.IssueTemplateID = newsletter.NewsletterTemplateID;

                            CMS.Newsletter.IssueProvider.SetIssue(ni);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Newsletters - subscribers migration
        /// </summary>
        private bool MigrateNewsletterSubscribers()
        {
            CMS1DataProvider source = mSourceData;

            // Cleared so only this run's subscribers are translated.
            mSubscriberTranslation.Clear();

            // Get newsletter subscribers
            DataSet ds = source.GetNewsletterSubscribers();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Subscribers are always created new, keyed by email for the progress display.
                    string name = ValidationHelper.GetString(dr["SubscriberEmail"], "");
                    int oldId = ValidationHelper.GetInteger(dr["SubscriberID"], 0);

                    mLastObject = name;

                    // Create new subscriber
                    CMS.Newsletter.Subscriber ns = new CMS.Newsletter.Subscriber();
                    // Every subscriber belongs to the new site and gets a new GUID.
                    ns.SubscriberEmail = name;
                    ns.SubscriberFirstName = ValidationHelper.GetString(dr["SubscriberFirstName"], "");
                    ns.SubscriberGUID = Guid.NewGuid();
                    ns.SubscriberLastName = ValidationHelper.GetString(dr["SubscriberLastName"], "");
                    ns.SubscriberSiteID = mSite.SiteID;

                    // Saving assigns SubscriberID, which the translation records.
                    CMS.Newsletter.SubscriberProvider.SetSubscriber(ns);

                    // Remember translation
                    mSubscriberTranslation[oldId] = ns.SubscriberID;
                }
            }

            return true;
        }


        /// <summary>
        /// Newsletters - subscriptions migration
        /// </summary>
        private bool MigrateNewsletterSubscriptions()
        {
            CMS1DataProvider source = mSourceData;

            // Get newsletter subscriptions
            DataSet ds = source.GetNewsletterSubscriptions();

            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The newsletter and subscriber IDs are translated through the two maps filled
                    // by steps 24 and 25 of the same run or resume.
                    int newsletterId = ValidationHelper.GetInteger(dr["NewsletterID"], 0);
                    
                    // Translate ids
                    newsletterId = ValidationHelper.GetInteger(mNewsletterTranslation[newsletterId], 0);


                    // The source subscriber ID is read first, then translated.
                    int subscriberId = ValidationHelper.GetInteger(dr["SubscriberID"], 0);
                    // An unknown subscriber translates to 0.
                    subscriberId = ValidationHelper.GetInteger(mSubscriberTranslation[subscriberId], 0);

                    // A subscription is added only when both sides were migrated.
                    if ((newsletterId > 0) && (subscriberId > 0))
                    {
                        // The subscription date is the time of migration.
                        CMS.Newsletter.SubscriberProvider.AddSubscription(subscriberId, newsletterId, DateTime.Now);
                    }
                }
            }

            return true;
        }

        #endregion


        #region "Methods"


        /// <summary>
        /// Generates the SQL queries for the given class
        /// </summary>
        /// <param name="className">Class name</param>
        private void GenerateDefaultQueries(string className)
        {
            // Get the info
            DataClassInfo dci = DataClassInfoProvider.GetDataClass(className);
            // The class must already be saved, or the calling step ends with an exception.
            if (dci == null)
            {
                throw new Exception("[MigrationProvider.GenerateDefaultQueries]: Class name '" + className + "' not found.");
            }

            // Refresh class xml schema
            if (dci.ClassTableName != "")
            {
                // For classes with a table, the XML schema is rebuilt from the actual target table
                // and saved, so the generated queries match the real columns.
                dci.ClassXmlSchema = TableManager.GetXmlSchema(dci.ClassTableName);
                DataClassInfoProvider.SetDataClass(dci);
            }

            // Regenerate SQL queries 
            // SelectAll
            if (dci.ClassIsCoupledClass)
            {
                // Coupled classes get five data queries.
                GenerateQuery(className, "selectall", SqlOperationTypeEnum.SelectAll);
                GenerateQuery(className, "select", SqlOperationTypeEnum.Select);
                GenerateQuery(className, "delete", SqlOperationTypeEnum.Delete);
                GenerateQuery(className, "insert", SqlOperationTypeEnum.Insert);
                GenerateQuery(className, "update", SqlOperationTypeEnum.Update);
            }
            if (dci.ClassIsDocumentType)
            {
                // Document types get three tree queries. A coupled document type gets all eight.
                GenerateQuery(className, "searchtree", SqlOperationTypeEnum.SearchTree);
                GenerateQuery(className, "selectdocuments", SqlOperationTypeEnum.SelectItems);
                GenerateQuery(className, "selectversions", SqlOperationTypeEnum.SelectVersions);
            }
        }


        /// <summary>
        /// Generates the given query for the given class
        /// </summary>
        /// <param name="className">Class name</param>
        /// <param name="queryName">Query name</param>
        /// <param name="queryType">Query type to create</param>
        protected void GenerateQuery(string className, string queryName, SqlOperationTypeEnum queryType)
        {
            // Regenerates the named query from the class: it is reused when it exists and made new
            // otherwise.
            Query query = null;
            // A lookup that throws counts as not found.
            try
            {
                query = QueryProvider.GetQuery(className + "." + queryName);
            }
            catch { }
            // A new query is tied to the class by its ID.
            if (query == null)
            {
                query = new Query();
                query.QueryName = queryName;
                // The class must exist here, since its ClassID is read directly.
                query.QueryClassId = DataClassInfoProvider.GetDataClass(className).ClassID;
            }
            // The query type and text are always overwritten. Unlike MigrateQueries, this replaces
            // an existing query's SQL.
            query.QueryType = QueryTypeEnum.SQLQuery;
            // The SQL is generated for the class and operation type.
            query.QueryText = SqlGenerator.GetSqlQuery(className, queryType);

            // Saves the new or updated query.
            QueryProvider.SetQuery(query);
        }


        /// <summary>
        /// Copies a file and it's back file with new path
        /// Overwrite
        /// </summary>
        /// <param name="sourceFilePath">Source file path</param>
        /// <param name="targetFilePath">New path where file will be copied</param>
        protected void CopyCodeFile(string sourceFilePath, string targetFilePath)
        {
            // Any error during the copy is rethrown as an IOException that names the target path.
            try
            {
                // A missing source file copies nothing and raises no error.
                if (File.Exists(sourceFilePath))
                {
                    // Create folder structure
                    string targetDirectory = Path.GetDirectoryName(targetFilePath);
                    // The target folder is created when missing.
                    if (!Directory.Exists(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    // Copy the file and associated "codebehind" files
                    string sourceDirectory = Path.GetDirectoryName(sourceFilePath);
                    // Lists the source folder so that sibling files can be matched.
                    DirectoryInfo dir = new DirectoryInfo(sourceDirectory);

                    // Every file in the source folder named like the source file plus any
                    // extension is copied. For example, "home.aspx" matches "home.aspx" and
                    // "home.aspx.cs".
                    FileInfo[] files = dir.GetFiles(Path.GetFileNameWithoutExtension(sourceFilePath) + ".*", SearchOption.TopDirectoryOnly);
                    foreach (FileInfo fi in files)
                    {
                        string source = fi.FullName;
                        // Sibling files keep their own names in the target folder.
                        string target = targetDirectory.TrimEnd('\\') + @"\" + fi.Name;
                        // Existing target files are overwritten.
                        File.Copy(source, target, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed copy fails the step, so no template or control is registered without
                // its file.
                throw new IOException(ex.Message + " (" + targetFilePath + ")", ex);
            }
        }


        /// <summary>
        /// Runs the migration; currently does nothing and returns true
        /// </summary>
        public bool RunMigration()
        {
            return true;
        }


        /// <summary>
        /// Completely removes the current migration
        /// </summary>
        public bool RollbackMigration()
        {
            // Only the site's document tree and the site itself are deleted here, and only if step
            // 1 set mSite in this instance.
            if (mSite != null)
            {
                // Delete the whole site
                DocumentHelper.DeleteSiteTree(mSite.SiteName, null);
                // The site record is deleted after its document tree.
                SiteInfoProvider.DeleteSite(mSite.SiteName);
            }

            return true;
        }


        /// <summary>
        /// Cancels running migration
        /// </summary>
        public virtual void Cancel()
        {
            // Checked at the top of each MigrateSite pass and in the class and document row loops;
            // the object in progress finishes before the loop stops.
            mCancel = true;
        }


        /// <summary>
        /// Translates the original ID to the new ID using the given translation table.
        /// </summary>
        /// <param name="originalId">Original ID</param>
        /// <param name="translationTable">Translation table</param>
        public int TranslateId(object originalId, Hashtable translationTable)
        {
            // The original value is parsed as an integer. Null, DBNull or text that is not a
            // number gives 0, and key 0 is then looked up.
            int id = ValidationHelper.GetInteger(originalId, 0);
            // The tables are keyed by boxed int, so the lookup matches only int keys. A missing
            // key gives null, which becomes 0. For example, "17" with {17 → 205} gives 205, and
            // "18" gives 0.
            id = ValidationHelper.GetInteger(translationTable[id], 0);

            return id;
        }

        #endregion
    }
}
