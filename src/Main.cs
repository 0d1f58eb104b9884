/*
 * Hosts the migration wizard: the four steps sit in one panel, and ShowStep shows one at a time
 * and sets the header and buttons from that step. The constructor gives every step the same
 * MigrationProvider and chains them through NextStep and PreviousStep, and Next and Back follow
 * that chain. Entering the progress step calls its RunStep, and its OnSuccess event moves on to
 * the finish step. Every close, from Cancel, the window's close box or Next on the last step,
 * passes through Main_FormClosing: mCloseConfirmed skips the prompt, and a running step is
 * cancelled instead of closing.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MigrationToolkit
{
    /// <summary>
    /// Main wizard window. Shows one step at a time and moves between the steps.
    /// </summary>
    public class Main : Form
    {
        #region "System generated components"

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblStepLabel;
        private System.Windows.Forms.Label lblStepDescription;
        private System.Windows.Forms.Panel pnlSteps;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblVersion;
        private MigrationToolkit.StepProjects stepProjects;
        private MigrationToolkit.StepSite stepSite;
        private MigrationToolkit.StepProgress stepProgress;
        private MigrationToolkit.Main.StepFinish stepFinish;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks all four steps to Fill inside pnlSteps, so they cover the same area. AcceptButton
        /// makes Enter act as Next.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblStepLabel = new System.Windows.Forms.Label();
            this.lblStepDescription = new System.Windows.Forms.Label();
            this.pnlSteps = new System.Windows.Forms.Panel();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblVersion = new System.Windows.Forms.Label();
            this.stepProjects = new MigrationToolkit.StepProjects();
            this.stepSite = new MigrationToolkit.StepSite();
            this.stepProgress = new MigrationToolkit.StepProgress();
            this.stepFinish = new MigrationToolkit.Main.StepFinish();
            this.pnlHeader.SuspendLayout();
            this.pnlSteps.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.Controls.Add(this.lblStepDescription);
            this.pnlHeader.Controls.Add(this.lblStepLabel);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(710, 60);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblStepLabel
            // 
            this.lblStepLabel.AutoSize = true;
            this.lblStepLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStepLabel.Location = new System.Drawing.Point(12, 10);
            this.lblStepLabel.Name = "lblStepLabel";
            this.lblStepLabel.Size = new System.Drawing.Size(0, 16);
            this.lblStepLabel.TabIndex = 0;
            // 
            // lblStepDescription
            // 
            this.lblStepDescription.Location = new System.Drawing.Point(24, 33);
            this.lblStepDescription.Name = "lblStepDescription";
            this.lblStepDescription.Size = new System.Drawing.Size(674, 20);
            this.lblStepDescription.TabIndex = 1;
            // 
            // pnlSteps
            // 
            this.pnlSteps.Controls.Add(this.stepProjects);
            this.pnlSteps.Controls.Add(this.stepSite);
            this.pnlSteps.Controls.Add(this.stepProgress);
            this.pnlSteps.Controls.Add(this.stepFinish);
            this.pnlSteps.Location = new System.Drawing.Point(12, 72);
            this.pnlSteps.Name = "pnlSteps";
            this.pnlSteps.Size = new System.Drawing.Size(686, 404);
            this.pnlSteps.TabIndex = 1;
            // 
            // stepProjects
            // 
            this.stepProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepProjects.Name = "stepProjects";
            // 
            // stepSite
            // 
            this.stepSite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepSite.Name = "stepSite";
            // 
            // stepProgress
            // 
            this.stepProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepProgress.Name = "stepProgress";
            this.stepProgress.OnSuccess += new System.EventHandler(this.stepProgress_OnSuccess);
            this.stepProgress.OnError += new System.EventHandler(this.stepProgress_OnError);
            // 
            // stepFinish
            // 
            this.stepFinish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepFinish.Name = "stepFinish";
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(461, 490);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 2;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(542, 490);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 3;
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(623, 490);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 495);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(0, 13);
            this.lblVersion.TabIndex = 5;
            // 
            // Main
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 525);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.pnlSteps);
            this.Controls.Add(this.pnlHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.pnlSteps.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        #region "Variables"

        /// <summary>
        /// Provider shared by all the steps.
        /// </summary>
        private MigrationProvider mProvider = null;

        /// <summary>
        /// Step being displayed.
        /// </summary>
        private AbstractStep mCurrentStep = null;

        /// <summary>
        /// True once the user confirmed closing (or finished the wizard), so the window closes without asking again.
        /// </summary>
        private bool mCloseConfirmed = false;

        #endregion


        #region "Properties"

        /// <summary>
        /// Step being displayed.
        /// </summary>
        public AbstractStep CurrentStep
        {
            get
            {
                return mCurrentStep;
            }
        }

        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public Main()
        {
            // Must run first, because it creates the controls whose texts are set below.
            InitializeComponent();

            this.Text = ResHelper.GetString("Main.WindowCaption");
            this.btnBack.Text = ResHelper.GetString("Main.btnBack");
            this.btnCancel.Text = ResHelper.GetString("Main.btnCancel");
            // The resource string is a format string that receives the executing assembly's
            // version.
            this.lblVersion.Text = String.Format(ResHelper.GetString("Main.Version"), Assembly.GetExecutingAssembly().GetName().Version);

            // One provider for the whole wizard
            mProvider = new MigrationProvider();
            // Only the steps listed here get the provider; a new step must be added to this array
            // or its Provider stays null.
            AbstractStep[] steps = new AbstractStep[] { stepProjects, stepSite, stepProgress, stepFinish };
            foreach (AbstractStep step in steps)
            {
                step.Provider = mProvider;
            }

            // Link the steps. The finish step has no previous step: a finished migration is not run again by Back.
            stepProjects.NextStep = stepSite;
            // stepProjects gets no PreviousStep, so ShowStep disables Back on the first step.
            stepSite.PreviousStep = stepProjects;
            stepSite.NextStep = stepProgress;
            stepProgress.PreviousStep = stepSite;
            stepProgress.NextStep = stepFinish;

            ShowStep(stepProjects);
        }


        #region "Steps"

        /// <summary>
        /// Hides the current step and displays the given one. The progress step starts its run right away.
        /// </summary>
        /// <param name="step">Step to display</param>
        private void ShowStep(AbstractStep step)
        {
            // mCurrentStep is null only on the first call, made from the constructor.
            if (mCurrentStep != null)
            {
                mCurrentStep.Visible = false;
            }
            mCurrentStep = step;

            lblStepLabel.Text = step.StepLabel;
            lblStepDescription.Text = step.StepDescription;
            btnNext.Text = step.ButtonNextText;
            // For example, the finish step has no previous step, so Back is disabled there.
            btnBack.Enabled = (step.PreviousStep != null);
            // Turned back on here because OnError or the progress step may have left Next
            // disabled.
            btnNext.Enabled = true;
            step.Visible = true;

            if (step == stepProgress)
            {
                // Back and Next stay off while the migration runs; Cancel stays on
                btnBack.Enabled = false;
                btnNext.Enabled = false;

                // If RunStep raises OnSuccess before it returns, the current step becomes the
                // finish step, and the check below leaves its buttons as ShowStep set them.
                step.RunStep();

                // Still here after the run (error or cancelled): the user may go back or cancel
                if (mCurrentStep == step)
                {
                    btnBack.Enabled = true;
                }
            }
        }


        /// <summary>
        /// Migration finished: go to the last step.
        /// </summary>
        private void stepProgress_OnSuccess(object sender, EventArgs e)
        {
            // The progress step's NextStep is the finish step, as linked in the constructor.
            ShowStep(stepProgress.NextStep);
        }


        /// <summary>
        /// Migration failed: the user stays on the step with Back and Cancel.
        /// </summary>
        private void stepProgress_OnError(object sender, EventArgs e)
        {
            // Next stays off so a failed run cannot be passed over; only Back or Cancel remain.
            btnNext.Enabled = false;
            btnBack.Enabled = true;
        }

        #endregion


        #region "Buttons"

        /// <summary>
        /// Next: finishes the current step and moves on when it succeeds; the last step closes the window.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // A step that cannot finish, for example because of invalid input, returns false and
            // the wizard stays on it.
            if (!mCurrentStep.FinishStep())
            {
                return;
            }

            mCurrentStep.Proceeded = true;
            if (mCurrentStep.NextStep != null)
            {
                ShowStep(mCurrentStep.NextStep);
            }
            else
            {
                // Set before Close so Main_FormClosing lets the window close without asking.
                mCloseConfirmed = true;
                this.Close();
            }
        }


        /// <summary>
        /// Back: displays the previous step.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            if (mCurrentStep.PreviousStep != null)
            {
                ShowStep(mCurrentStep.PreviousStep);
            }
        }


        /// <summary>
        /// Cancel: same as closing the window.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so Cancel gets the same running-step and confirmation
            // handling as the close box.
            this.Close();
        }


        /// <summary>
        /// Closing: a running step is cancelled instead; otherwise the user confirms.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mCloseConfirmed)
            {
                return;
            }

            // Cancelling the close keeps the window open while the step stops; the user can close
            // again afterwards.
            if ((mCurrentStep != null) && mCurrentStep.Running)
            {
                // The run stops after its current row or step, the window stays
                e.Cancel = true;
                mCurrentStep.Cancel();
                return;
            }

            // On Yes, the flag is set and the close goes ahead; on No, e.Cancel keeps the window
            // open.
            if (MessageBox.Show(this, ResHelper.GetString("Main.ConfirmClose"), ResHelper.GetString("Main.ConfirmClose.Caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                mCloseConfirmed = true;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion


        #region "Finish step"

        /// <summary>
        /// Last step of the wizard; its Next button closes the window.
        /// </summary>
        private class StepFinish : AbstractStep
        {
            /// <summary>
            /// Name of the step (title above step area).
            /// </summary>
            public override string StepLabel
            {
                get
                {
                    return ResHelper.GetString("StepFinish.Label");
                }
            }


            /// <summary>
            /// Description of the step.
            /// </summary>
            public override string StepDescription
            {
                get
                {
                    return ResHelper.GetString("Migration.Done");
                }
            }


            /// <summary>
            /// Constructor.
            /// </summary>
            public StepFinish()
            {
                // ShowStep puts this text on Next; since the finish step has no NextStep,
                // btnNext_Click closes the window.
                this.ButtonNextText = ResHelper.GetString("Main.Finish");
            }
        }

        #endregion
    }
}
