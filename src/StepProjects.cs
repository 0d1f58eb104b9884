/*
 * Collects the source and target project folders and hands them to the migration provider. The two
 * Browse buttons share one FolderBrowserDialog, which opens at the matching text box's path and
 * writes back only on OK. FinishStep stores both trimmed paths on Provider, checks each folder
 * through DirectoryHelper.CheckPermissions and then has the provider load its configuration. Each
 * failure shows a message box and returns false, so the remaining checks are skipped.
 */
using System;
using System.Windows.Forms;

using CMS.DirectoryUtilities;

namespace MigrationToolkit
{
    /// <summary>
    /// Wizard step for projects selection.
    /// </summary>
    public class StepProjects : AbstractStep
    {
        #region "System generated components"

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblSourceProject;
        private System.Windows.Forms.Label lblTargetFolder;
        private System.Windows.Forms.TextBox txtSourceFolder;
        private System.Windows.Forms.TextBox txtTargetFolder;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnBrowseSource;
        private System.Windows.Forms.Button btnBrowseTarget;
        /// <summary>
        /// Shared by both Browse buttons; each handler resets SelectedPath from its own text box
        /// before showing the dialog, so a choice made for one folder never carries over to the
        /// other.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;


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
            this.lblSourceProject = new System.Windows.Forms.Label();
            this.lblTargetFolder = new System.Windows.Forms.Label();
            this.txtSourceFolder = new System.Windows.Forms.TextBox();
            this.txtTargetFolder = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnBrowseSource = new System.Windows.Forms.Button();
            this.btnBrowseTarget = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // lblSourceProject
            // 
            this.lblSourceProject.AutoSize = true;
            this.lblSourceProject.Location = new System.Drawing.Point(21, 43);
            this.lblSourceProject.Name = "lblSourceProject";
            this.lblSourceProject.Size = new System.Drawing.Size(203, 13);
            this.lblSourceProject.TabIndex = 0;
            this.lblSourceProject.Text = "Source project folder (Kentico CMS 1.9a):";
            this.lblSourceProject.Click += new System.EventHandler(this.lblSourceProject_Click);
            // 
            // lblTargetFolder
            // 
            this.lblTargetFolder.AutoSize = true;
            this.lblTargetFolder.Location = new System.Drawing.Point(21, 105);
            this.lblTargetFolder.Name = "lblTargetFolder";
            this.lblTargetFolder.Size = new System.Drawing.Size(194, 13);
            this.lblTargetFolder.TabIndex = 1;
            this.lblTargetFolder.Text = "Target project folder (Kentico CMS 3.0):";
            // 
            // txtSourceFolder
            // 
            this.txtSourceFolder.Location = new System.Drawing.Point(24, 59);
            this.txtSourceFolder.Name = "txtSourceFolder";
            this.txtSourceFolder.Size = new System.Drawing.Size(445, 20);
            this.txtSourceFolder.TabIndex = 2;
            this.txtSourceFolder.Text = "C:\\Inetpub\\wwwroot";
            // 
            // txtTargetFolder
            // 
            this.txtTargetFolder.Location = new System.Drawing.Point(24, 121);
            this.txtTargetFolder.Name = "txtTargetFolder";
            this.txtTargetFolder.Size = new System.Drawing.Size(445, 20);
            this.txtTargetFolder.TabIndex = 3;
            this.txtTargetFolder.Text = "C:\\Inetpub\\wwwroot";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(21, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(267, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Please select the projects to use for migration";
            // 
            // btnBrowseSource
            // 
            this.btnBrowseSource.Location = new System.Drawing.Point(475, 57);
            this.btnBrowseSource.Name = "btnBrowseSource";
            this.btnBrowseSource.Size = new System.Drawing.Size(75, 23);
            this.btnBrowseSource.TabIndex = 5;
            this.btnBrowseSource.Text = "Browse ...";
            this.btnBrowseSource.UseVisualStyleBackColor = true;
            this.btnBrowseSource.Click += new System.EventHandler(this.btnBrowseSource_Click);
            // 
            // btnBrowseTarget
            // 
            this.btnBrowseTarget.Location = new System.Drawing.Point(475, 119);
            this.btnBrowseTarget.Name = "btnBrowseTarget";
            this.btnBrowseTarget.Size = new System.Drawing.Size(75, 23);
            this.btnBrowseTarget.TabIndex = 6;
            this.btnBrowseTarget.Text = "Browse ...";
            this.btnBrowseTarget.UseVisualStyleBackColor = true;
            this.btnBrowseTarget.Click += new System.EventHandler(this.btnBrowseTarget_Click);
            // 
            // StepProjects
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnBrowseTarget);
            this.Controls.Add(this.btnBrowseSource);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtTargetFolder);
            this.Controls.Add(this.txtSourceFolder);
            this.Controls.Add(this.lblTargetFolder);
            this.Controls.Add(this.lblSourceProject);
            this.Name = "StepProjects";
            this.Size = new System.Drawing.Size(606, 384);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #region "Properties"

        /// <summary>
        /// Name of the step (title above step area).
        /// </summary>
        public override string StepLabel
        {
            get
            {
                return ResHelper.GetString("StepProjects.Label");
            }
        }


        /// <summary>
        /// Description of the step.
        /// </summary>
        public override string StepDescription
        {
            get
            {
                return ResHelper.GetString("StepProjects.Description");
            }
        }
        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public StepProjects()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Perform the folders selection.
        /// </summary>
        public override bool FinishStep()
        {
            // Get folder paths from textboxes
            Provider.SourceFolder = this.txtSourceFolder.Text.Trim();
            // Both paths are stored on Provider before any check, so a rejected path still stays
            // there; surrounding whitespace is removed, and an empty path is passed on for
            // CheckPermissions to judge.
            Provider.TargetFolder = this.txtTargetFolder.Text.Trim();

            // Check if the source folder exists and has read permission for current user
            if (!DirectoryHelper.CheckPermissions(Provider.SourceFolder, true, false, false, false))
            {
                MessageBox.Show(ResHelper.GetString("StepProjects.ErrorPermissionReadSource"), ResHelper.GetString("Error.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The step returns at the first failed check, so a bad source folder keeps any
                // problem with the target from being reported.
                return false;
            }
            
            // Check if the target folder exists and has read/write permissions for current user
            if (!DirectoryHelper.CheckPermissions(Provider.TargetFolder, true, true, true, true))
            {
                MessageBox.Show(ResHelper.GetString("StepProjects.ErrorPermissionWriteTarget"), ResHelper.GetString("Error.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Load config files
            if (!Provider.LoadConfigs())
            {
                // Provider.LoadConfigs runs only after both folder checks pass, with the trimmed
                // paths already set; its own ErrorMessage is shown unchanged.
                MessageBox.Show(Provider.ErrorMessage, ResHelper.GetString("Error.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Browse source project path.
        /// </summary>
        private void btnBrowseSource_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current text; on any result other than OK the text box keeps
            // its value.
            folderBrowserDialog1.SelectedPath = txtSourceFolder.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtSourceFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }


        /// <summary>
        /// Browse target project path.
        /// </summary>
        private void btnBrowseTarget_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = txtTargetFolder.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtTargetFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void lblSourceProject_Click(object sender, EventArgs e)
        {

        }
    }
}
