/*
 * Wraps one FileTransfer for a device address. Add calls only forward tasks to it. When the form
 * becomes visible, it resets its controls and two ManualResetEvents and starts FileTransfer.Run on
 * a background thread. FileTransfer gets both events and this form, reports progress through the
 * four public delegates and calls ThreadFinished at the end. Cancel only sets the stop event.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using WeldeTor.Synchronisation.Base;

namespace WeldeTor.Synchronisation
{
    /// <summary>
    /// Progress dialog for the tasks queued for the GARRALIA270. ShowDialog runs them with
    /// FileTransfer on a worker thread and the dialog closes itself when they are done; p_result
    /// then tells whether all of them succeeded. After ClearFiles the same form can be shown again
    /// with new tasks.
    /// </summary>
    public class TransferForm : Form
    {
        #region member variables
        private ProgressBar progressBar;
        private ListBox lst_ProcessInfo;
        private Label lbl_Status;
        private Button btn_Cancel;

        /// <summary>
        /// Cancel sets this event, and both events are reset on each showing. Both are handed to
        /// FileTransfer in the constructor.
        /// </summary>
        private ManualResetEvent m_EventStop;
        private ManualResetEvent m_EventStopped;
        /// <summary>
        /// Created once per form, so every showing runs the tasks forwarded to this same object.
        /// </summary>
        private FileTransfer m_fileTransfer;

        // Called by FileTransfer through Invoke from the worker thread.
        public DelegateSetupProgressBar m_DelegateSetupProgressBar;
        public DelegateUpdateProgressBar m_DelegateUpdateProgressBar;
        public DelegateProcessInfo m_DelegateProcessInfo;
        public DelegateStatusBarText m_DelegateStatusBarText;

        private bool m_result;
        /// <summary>
        /// Outcome of the last run; FileTransfer sets it.
        /// </summary>
        public bool p_result
        {
            get { return m_result; }
            set { m_result = value; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// The second argument is passed false by every caller and changes nothing.
        /// </summary>
        public TransferForm(string ipAddress, bool x)
        {
            InitializeComponent();

            m_EventStop = new ManualResetEvent(false);
            m_EventStopped = new ManualResetEvent(false);
            m_fileTransfer = new FileTransfer(m_EventStop, m_EventStopped, this, ipAddress);

            // The delegates are assigned after FileTransfer gets this form. They are used only
            // once a run starts, when the form is shown.
            m_DelegateSetupProgressBar = new DelegateSetupProgressBar(this.SetupProgressBar);
            m_DelegateUpdateProgressBar = new DelegateUpdateProgressBar(this.UpdateProgressBar);
            m_DelegateProcessInfo = new DelegateProcessInfo(this.ProcessInfo);
            m_DelegateStatusBarText = new DelegateStatusBarText(this.StatusBarText);
        }
        #endregion

        #region tasks
        /// <summary>
        /// Tasks must be queued before ShowDialog, because the run starts as soon as the form
        /// becomes visible.
        /// </summary>
        public void AddUploadFile(string local, string remote) { m_fileTransfer.AddUploadFile(local, remote); }
        public void AddDownloadFile(string local, string remote) { m_fileTransfer.AddDownloadFile(local, remote); }
        public void AddProcess(string name) { m_fileTransfer.AddProcess(name); }
        public void AddCopyTask(string from, string to) { m_fileTransfer.AddCopyTask(from, to); }
        public void AddCommand(string cmd) { m_fileTransfer.AddCommand(cmd); }
        public void ClearFiles() { m_fileTransfer.ClearFiles(); }
        #endregion

        #region worker thread
        /// <summary>
        /// Each time the dialog becomes visible, its window exists and the queued tasks start on a
        /// new worker thread.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // VisibleChanged also fires when Close hides the dialog, so a run starts only on
            // becoming visible.
            if (this.Visible)
            {
                lst_ProcessInfo.Items.Clear();
                lbl_Status.Text = "Connecting to GARRALIA270...";
                progressBar.Value = progressBar.Minimum;
                // A ManualResetEvent stays set until it is reset, so without this a Cancel from
                // the previous showing would stay signalled into the new run.
                m_EventStop.Reset();
                m_EventStopped.Reset();

                Thread workerThread = new Thread(new ThreadStart(m_fileTransfer.Run));
                // A background thread does not keep the process alive on exit.
                workerThread.IsBackground = true;
                workerThread.Start();
            }
        }

        /// <summary>
        /// Called by FileTransfer when Run ends; closes the dialog so ShowDialog returns.
        /// </summary>
        public void ThreadFinished()
        {
            // Closing a form shown with ShowDialog hides it and does not dispose it, so the form
            // can be shown again.
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // The dialog stays open until FileTransfer calls ThreadFinished.
            m_EventStop.Set();
        }
        #endregion

        #region progress
        public void ProcessInfo(string s)
        {
            lst_ProcessInfo.Items.Add(s);
            // Scrolls so the newest line stays in view.
            lst_ProcessInfo.TopIndex = lst_ProcessInfo.Items.Count - 1;
            lbl_Status.Text = s;
        }

        private void StatusBarText(string s)
        {
            lbl_Status.Text = s;
        }

        private void SetupProgressBar(int min, int max, int value)
        {
            // ProgressBar throws if Value falls outside Minimum to Maximum, so Value is set last.
            // For example, (0, 100, 0) sets the range first and then a value of 0 within it.
            progressBar.Maximum = max;
            progressBar.Minimum = min;
            progressBar.Value = value;
        }

        private void UpdateProgressBar(int value)
        {
            // The value must lie within the range set last by SetupProgressBar, or the ProgressBar
            // throws.
            progressBar.Value = value;
        }
        #endregion

        #region layout
        /// <summary>
        /// With ControlBox false the dialog has no close box, so it ends only through
        /// ThreadFinished.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lst_ProcessInfo = new System.Windows.Forms.ListBox();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 12);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(460, 23);
            this.progressBar.TabIndex = 0;
            // 
            // lst_ProcessInfo
            // 
            this.lst_ProcessInfo.HorizontalScrollbar = true;
            this.lst_ProcessInfo.Location = new System.Drawing.Point(12, 45);
            this.lst_ProcessInfo.Name = "lst_ProcessInfo";
            this.lst_ProcessInfo.Size = new System.Drawing.Size(460, 160);
            this.lst_ProcessInfo.TabIndex = 1;
            // 
            // lbl_Status
            // 
            this.lbl_Status.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_Status.Location = new System.Drawing.Point(12, 215);
            this.lbl_Status.Name = "lbl_Status";
            this.lbl_Status.Size = new System.Drawing.Size(379, 23);
            this.lbl_Status.TabIndex = 2;
            this.lbl_Status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(397, 215);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 3;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // TransferForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 250);
            this.ControlBox = false;
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.lbl_Status);
            this.Controls.Add(this.lst_ProcessInfo);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TransferForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GARRALIA270 transfer";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
