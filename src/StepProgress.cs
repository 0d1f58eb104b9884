/*
 * Runs the site migration as a wizard step and shows its progress in a log text box and two
 * progress bars. RunStep sets Provider.ProgressLog to this step and then calls
 * Provider.MigrateSite on the UI thread; LogEvent refreshes the bars from Provider.Progress and
 * Provider.SubProgress and pumps pending window messages. A failed migration goes to an
 * Abort/Retry/Ignore loop, and the outcome is signalled through OnError or OnSuccess. Cancel sets
 * the mCancel flag, which RunStep reads after migration returns to decide whether OnSuccess is
 * raised.
 */
using System;
using System.Windows.Forms;

namespace MigrationToolkit
{
    /// <summary>
    /// Wizard step for migration progress display.
    /// </summary>
    public class StepProgress : AbstractStep, IProgressLog
    {
        #region "System generated components"

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtProgressLog;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar barProgress;
        private System.Windows.Forms.ProgressBar barSubProgress;
        private System.Windows.Forms.Panel panel2;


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
            this.txtProgressLog = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.barProgress = new System.Windows.Forms.ProgressBar();
            this.barSubProgress = new System.Windows.Forms.ProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // txtProgressLog
            // 
            this.txtProgressLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtProgressLog.Location = new System.Drawing.Point(10, 47);
            this.txtProgressLog.Multiline = true;
            this.txtProgressLog.Name = "txtProgressLog";
            this.txtProgressLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtProgressLog.Size = new System.Drawing.Size(620, 291);
            this.txtProgressLog.TabIndex = 6;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(10, 15);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(620, 32);
            this.lblInfo.TabIndex = 5;
            this.lblInfo.Text = "Site migration is in progress ...";
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(10, 366);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(620, 5);
            this.panel1.TabIndex = 8;
            // 
            // barProgress
            // 
            this.barProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barProgress.Location = new System.Drawing.Point(10, 371);
            this.barProgress.Name = "barProgress";
            this.barProgress.Size = new System.Drawing.Size(620, 23);
            this.barProgress.TabIndex = 7;
            // 
            // barSubProgress
            // 
            this.barSubProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barSubProgress.Location = new System.Drawing.Point(10, 349);
            this.barSubProgress.Name = "barSubProgress";
            this.barSubProgress.Size = new System.Drawing.Size(620, 17);
            this.barSubProgress.TabIndex = 9;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(10, 338);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(620, 11);
            this.panel2.TabIndex = 10;
            // 
            // StepProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.txtProgressLog);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.barSubProgress);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barProgress);
            this.Name = "StepProgress";
            this.Padding = new System.Windows.Forms.Padding(10, 15, 10, 10);
            this.Size = new System.Drawing.Size(640, 404);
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
                return ResHelper.GetString("StepProgress.Label");
            }
        }


        /// <summary>
        /// Description of the step.
        /// </summary>
        public override string StepDescription
        {
            get
            {
                return ResHelper.GetString("StepProgress.Description");
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public StepProgress()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Perform the run of the step.
        /// </summary>
        public override bool RunStep()
        {
            // mRunning stays true through the migration and the error loop; each exit path below
            // clears it before raising an event or returning.
            mRunning = true;
            mCancel = false;
            txtProgressLog.Text = "";

            // Setting this step as the provider's IProgressLog is what routes progress reports
            // into LogEvent.
            Provider.ProgressLog = this;

            // Lets the cleared log paint before MigrateSite, which runs on the UI thread, blocks
            // it.
            Application.DoEvents();

            // Migrate site if no error occured, else return error and omit OnSucces next step.
            if (!Provider.MigrateSite())
            {
                // User decides what to do
                bool end = false;
                bool recovered = false;
                // The dialog repeats until a choice ends it: a Retry or Ignore whose provider call
                // returns false shows the error again, with Provider.ErrorMessage and
                // Provider.LastObject read afresh each time.
                while (!end)
                {
                    switch (MessageBox.Show(Provider.ErrorMessage + "\n\n" + Provider.LastObject, ResHelper.GetString("Error.Title"), MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error))
                    {
                        case DialogResult.Retry:
                            // Retry passes false to ContinueMigration; end and recovered both take
                            // its result, so true ends the loop as a recovery.
                            end = recovered = Provider.ContinueMigration(false);
                            break;

                        case DialogResult.Abort:
                            end = true;
                            break;

                        case DialogResult.Ignore:
                            end = recovered = Provider.ContinueNextStep();
                            break;

                        default:
                            end = true;
                            break;
                    }
                }

                // Abort and a closed dialog end here: OnError is raised and the step returns false.
                // A Retry or Ignore that finishes the migration goes on below as a success.
                if (!recovered)
                {
                    this.mRunning = false;
                    this.RaiseOnError(this, null);
                    return false;
                }
            }

            this.mRunning = false;

            // Check if it hasn't been cancelled
            if (!this.mCancel)
            {
                // After a confirmed Cancel, mCancel is true, so OnSuccess is skipped while RunStep
                // still returns true and OnError is not raised.
                this.RaiseOnSuccess(this, null);
            }

            return true;
        }


        /// <summary>
        /// Log message to progress log textbox.
        /// </summary>
        /// <param name="message">Message to log</param>
        public void LogEvent(string message)
        {
            // New messages are prepended, so the newest line is on top; e.g. logging "A" then "B"
            // gives "B\r\nA\r\n".
            this.txtProgressLog.Text = message + "\r\n" + this.txtProgressLog.Text;
            this.SetProgress(Provider.Progress, Provider.SubProgress);
            // Pumping messages here keeps the window responsive during MigrateSite and lets queued
            // user input be handled between log entries.
            Application.DoEvents();
        }


        /// <summary>
        /// Set progress bars.
        /// </summary>
        /// <param name="progress">Main progress</param>
        /// <param name="subprogress">Sub progress</param>
        public void SetProgress(int progress, int subprogress)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum,
            // which the designer leaves at the default 0 to 100, so both values must stay in that
            // range.
            this.barProgress.Value = progress;
            this.barSubProgress.Value = subprogress;
        }


        /// <summary>
        /// Cancel current action (RunStep())
        /// </summary>
        /// <returns>Returns true if action was successfully cancelled</returns>
        public override bool Cancel()
        {
            // base.Cancel sets mCancel first; the answer below then sets its final value, and the
            // return value tells the caller whether the cancel was confirmed.
            base.Cancel();
            if (MessageBox.Show(this, ResHelper.GetString("StepProgress.ConfirmCancel"), ResHelper.GetString("Main.Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                LogEvent(ResHelper.GetString("StepProgress.Cancelled"));
                Provider.Cancel();
                mCancel = true;
            }
            else
            {
                mCancel = false;
            }

            return mCancel;
        }
    }
}
