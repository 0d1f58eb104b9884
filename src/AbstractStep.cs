using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace MigrationToolkit
{
    /// <summary>
    /// Abstract user control used for wizard steps.
    /// </summary>
    public class AbstractStep : UserControl
    {
        #region "System generated code"

        private System.ComponentModel.IContainer components;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AbstractStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "AbstractStep";
            this.Size = new System.Drawing.Size(148, 148);
            this.ResumeLayout(false);
        }

        #endregion


        #region "Properties"

        /// <summary>
        /// Migration provider on which the wizard is applied.
        /// </summary>
        public MigrationProvider Provider
        {
            get
            {
                return mProvider;
            }
            set
            {
                this.mProvider = value;
            }
        }


        /// <summary>
        /// Text which describes step for wizard.
        /// </summary>
        public virtual string StepLabel
        {
            get
            {
                // Base steps have no label or description; derived steps override both with
                // resource text.
                return "";
            }
        }


        /// <summary>
        /// Text which describes step for wizard to provide information to the user about step progress.
        /// </summary>
        public virtual string StepDescription
        {
            get
            {
                return "";
            }
        }


        /// <summary>
        /// Keys (user control names) to next steps depending on the state of actual step.
        /// </summary>
        public virtual Hashtable NextSteps
        {
            get
            {
                return mNextSteps;
            }
        }


        /// <summary>
        /// True when the step wat already executed.
        /// </summary>
        public bool Proceeded
        {
            get
            {
                return mProceeded;
            }
            set
            {
                this.mProceeded = value;
            }
        }


        /// <summary>
        /// True when Run() method of the step is being executed.
        /// </summary>
        public bool Running
        {
            get
            {
                return mRunning;
            }
        }


        /// <summary>
        /// Text which is apllied to next button for this step.
        /// </summary>
        public virtual string ButtonNextText
        {
            get
            {
                return this.mButtonNextText;
            }
            set
            {
                this.mButtonNextText = value;
            }
        }


        /// <summary>
        /// Step to be displayed after this one (it it was not provided by NextSteps).
        /// </summary>
        public virtual AbstractStep NextStep
        {
            get
            {
                return mNextStep;
            }
            set
            {
                this.mNextStep = value;
            }
        }


        /// <summary>	
        /// Step to be displayed before this one.
        /// </summary>	
        public virtual AbstractStep PreviousStep
        {
            get
            {
                return mPreviousStep;
            }
            set
            {
                this.mPreviousStep = value;
            }
        }

        #endregion


        #region "Public variables"

        protected AbstractStep mNextStep = null;
        protected AbstractStep mPreviousStep = null;

        /// <summary>
        /// Running has no public setter, so derived steps set mRunning themselves around the work
        /// done in RunStep.
        /// </summary>
        protected bool mRunning = false;
        protected bool mCancel = false;
        protected bool mProceeded = false;

        protected MigrationProvider mProvider = null;

        /// <summary>
        /// Resolved from resources once per instance at construction; derived steps override
        /// ButtonNextText or assign it to change the button caption.
        /// </summary>
        protected string mButtonNextText = ResHelper.GetString("Main.btnNext");
        /// <summary>
        /// Each step gets its own empty table; it stays empty unless a derived step fills it or
        /// overrides NextSteps.
        /// </summary>
        protected Hashtable mNextSteps = new Hashtable();

        #endregion


        #region "Migration step events"

        /// <summary>
        /// On error event (raised by Migration provider object when migration fails).
        /// </summary>
        public event EventHandler OnError;


        /// <summary>
        /// On success event (raised by Migration provider object when finishes migration).
        /// </summary>
        public event EventHandler OnSuccess;


        /// <summary>
        /// Constructor.
        /// </summary>
        public AbstractStep()
        {
            // Initialize control and set it invisible
            InitializeComponent();
            // Every step starts hidden, so only the step that something explicitly makes visible
            // is shown.
            this.Visible = false;
        }


        /// <summary>
        /// Method called when step finalizes. May be overriden in derived class.
        /// </summary>
        /// <returns>Returns true if successfull and false on error</returns>
        public virtual bool FinishStep()
        {
            // The base step accepts any state. The derived steps show a message before returning
            // false, so the user learns why the step did not finish.
            return true;
        }


        /// <summary>
        /// Method called when step is being executed (after FinishStep()). May be overriden in derived class.
        /// </summary>
        /// <returns>Returns true if successfull and false on error</returns>
        public virtual bool RunStep()
        {
            // Clearing the flag at the start of a run keeps a Cancel() from an earlier run from
            // affecting this one.
            mCancel = false;
            return true;
        }


        /// <summary>
        /// Cancel current action (RunStep())
        /// </summary>
        /// <returns>Returns true if action was successfully cancelled</returns>
        public virtual bool Cancel()
        {
            // Only the flag is set here. A running step notices cancellation only where it reads
            // mCancel.
            mCancel = true;
            return true;
        }


        /// <summary>
        /// Raise OnError event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        public void RaiseOnError(object sender, EventArgs e)
        {
            // Handlers run synchronously on the calling thread before this returns.
            if (this.OnError != null)
            {
                this.OnError(sender, e);
            }
        }


        /// <summary>
        /// Raise OnSuccess event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        public void RaiseOnSuccess(object sender, EventArgs e)
        {
            if (this.OnSuccess != null)
            {
                this.OnSuccess(sender, e);
            }
        }

        #endregion
    }
}
