/*
 * Collects the new site's display name, code name and domain, stores them on the migration
 * provider and resolves a clash with an existing site of the same code name. FinishStep checks the
 * three trimmed values in turn and stops with a warning at the first empty one. If
 * SiteInfoProvider already returns a site for the code name, the user either has that site's
 * document tree and site record deleted at once, or FinishStep returns false.
 */
using System;
using System.Windows.Forms;
using CMS.FileManager;
using CMS.WorkflowEngine;
using CMS.SiteProvider;

namespace MigrationToolkit
{
    /// <summary>
    /// Wizard step for setting new site properties.
    /// </summary>
    public class StepSite : AbstractStep
    {
        #region "System generated components"
        
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtDisplayName;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblDisplayName;
        private System.Windows.Forms.Label lblCodeName;
        private System.Windows.Forms.TextBox txtCodeName;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.TextBox txtDomain;
        private System.Windows.Forms.Panel pnlSiteSettings;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtDisplayName = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblDisplayName = new System.Windows.Forms.Label();
            this.lblCodeName = new System.Windows.Forms.Label();
            this.txtCodeName = new System.Windows.Forms.TextBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.txtDomain = new System.Windows.Forms.TextBox();
            this.pnlSiteSettings = new System.Windows.Forms.Panel();
            this.pnlSiteSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtDisplayName
            // 
            this.txtDisplayName.Location = new System.Drawing.Point(103, 8);
            this.txtDisplayName.Name = "txtDisplayName";
            this.txtDisplayName.Size = new System.Drawing.Size(178, 20);
            this.txtDisplayName.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(13, 18);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(181, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Please enter new site settings.";
            // 
            // lblDisplayName
            // 
            this.lblDisplayName.AutoSize = true;
            this.lblDisplayName.Location = new System.Drawing.Point(3, 11);
            this.lblDisplayName.Name = "lblDisplayName";
            this.lblDisplayName.Size = new System.Drawing.Size(92, 13);
            this.lblDisplayName.TabIndex = 2;
            this.lblDisplayName.Text = "Site display name:";
            // 
            // lblCodeName
            // 
            this.lblCodeName.AutoSize = true;
            this.lblCodeName.Location = new System.Drawing.Point(3, 38);
            this.lblCodeName.Name = "lblCodeName";
            this.lblCodeName.Size = new System.Drawing.Size(84, 13);
            this.lblCodeName.TabIndex = 4;
            this.lblCodeName.Text = "Site code name:";
            // 
            // txtCodeName
            // 
            this.txtCodeName.Location = new System.Drawing.Point(103, 35);
            this.txtCodeName.Name = "txtCodeName";
            this.txtCodeName.Size = new System.Drawing.Size(178, 20);
            this.txtCodeName.TabIndex = 3;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(3, 64);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(65, 13);
            this.lblDomain.TabIndex = 6;
            this.lblDomain.Text = "Site domain:";
            // 
            // txtDomain
            // 
            this.txtDomain.Location = new System.Drawing.Point(103, 61);
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.Size = new System.Drawing.Size(178, 20);
            this.txtDomain.TabIndex = 5;
            this.txtDomain.Text = "localhost";
            // 
            // pnlSiteSettings
            // 
            this.pnlSiteSettings.Controls.Add(this.lblDisplayName);
            this.pnlSiteSettings.Controls.Add(this.txtDisplayName);
            this.pnlSiteSettings.Controls.Add(this.lblDomain);
            this.pnlSiteSettings.Controls.Add(this.txtCodeName);
            this.pnlSiteSettings.Controls.Add(this.txtDomain);
            this.pnlSiteSettings.Controls.Add(this.lblCodeName);
            this.pnlSiteSettings.Location = new System.Drawing.Point(16, 35);
            this.pnlSiteSettings.Name = "pnlSiteSettings";
            this.pnlSiteSettings.Size = new System.Drawing.Size(288, 89);
            this.pnlSiteSettings.TabIndex = 8;
            // 
            // StepSite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.pnlSiteSettings);
            this.Controls.Add(this.lblInfo);
            this.Name = "StepSite";
            this.Size = new System.Drawing.Size(686, 361);
            this.pnlSiteSettings.ResumeLayout(false);
            this.pnlSiteSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// Name of the step (title above step area).
        /// </summary>
        public override string StepLabel
        {
            get
            {
                return ResHelper.GetString("StepSite.Label");
            }
        }


        /// <summary>
        /// Description of the step.
        /// </summary>
        public override string StepDescription
        {
            get
            {
                return ResHelper.GetString("StepSite.Description");
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public StepSite()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Perform the selection of site to import, prepares import.
        /// </summary>
        public override bool FinishStep()
        {

            // Apply provided parameters
            Provider.SiteDisplayName = this.txtDisplayName.Text.Trim();
            // Values are stored on the provider before they are checked, so rejected input still
            // stays on it. Like the code name and domain, the display name is trimmed, so a blank
            // one is rejected.
            if (Provider.SiteDisplayName == "")
            {
                MessageBox.Show(ResHelper.GetString("StepSite.ErrorEmptyDisplayName"), ResHelper.GetString("Warning.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Get site code name
            Provider.SiteName = this.txtCodeName.Text.Trim();
            // Each empty field returns before the next one is read; e.g. an empty code name leaves
            // SiteDomain on the provider as it was before.
            if (Provider.SiteName == "")
            {
                MessageBox.Show(ResHelper.GetString("StepSite.ErrorEmptySiteName"), ResHelper.GetString("Warning.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Get site domain name
            Provider.SiteDomain = this.txtDomain.Text.Trim();
            if (Provider.SiteDomain == "")
            {
                MessageBox.Show(ResHelper.GetString("StepSite.ErrorEmptyDomain"), ResHelper.GetString("Warning.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Check if the site code name is not already used
            if (SiteInfoProvider.GetSiteInfo(Provider.SiteName) != null)
            {
                // Only a Yes answer continues; the deletion happens here, before any migration
                // runs, and this method does not restore the site if a later step fails.
                if (MessageBox.Show(ResHelper.GetString("StepSite.ErrorSiteExists"), ResHelper.GetString("Question.Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Delete all the site data
                    AttachmentManager.WebRootFullPath = Provider.TargetFolder;
                    // The web root was just pointed at Provider.TargetFolder, the value
                    // StepProjects.FinishStep stores, so the tree delete runs against the chosen
                    // target project folder.
                    DocumentHelper.DeleteSiteTree(Provider.SiteName, null);
                    // The document tree is removed before the site record, so the site still
                    // exists while its documents are deleted.
                    SiteInfoProvider.DeleteSite(Provider.SiteName);
                }
                else
                {
                    // Declining keeps the existing site and stops the step; the values entered
                    // above remain on the provider.
                    return false;
                }
            }

            return true;
        }
    }
}
