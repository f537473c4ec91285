/*
 * Small fixed, topmost dialog with a progress bar and a Cancel button, driven by ClsSampleEx from
 * its worker thread. ResetProgressBar and CloseEx post their work to the dialog's own thread with
 * BeginInvoke when called from another thread, and Cancel asks the owner to stop before closing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CSClsLibEx
{
    public class ProgressDlg : System.Windows.Forms.Form
    {
        private ClsSampleEx clsSampleEx = null;

        private System.Windows.Forms.Button btnCancel;
        public System.Windows.Forms.ProgressBar progressBar;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Delegate shapes used to marshal the bar update and the close onto the dialog's thread.
        /// </summary>
        public delegate void ProgressBarResetValue(object sender, int newValue, bool completed);
        public delegate void CloseForm(object sender);

        /// <summary>
        /// Without an owner, Cancel on this form only closes it.
        /// </summary>
        private ProgressDlg()
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            this.btnCancel.Select();
        }

        public ProgressDlg(ClsSampleEx clsSampleEx)
        {
            this.clsSampleEx = clsSampleEx;

            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            this.btnCancel.Select();
        }

        /// <summary>
        /// From another thread, the update is posted and the call returns at once; values above
        /// Maximum (100 by default, not changed in InitializeComponent) are dropped, since setting
        /// them would throw, and any exception here is ignored.
        /// </summary>
        public void ResetProgressBar(object sender, int value, bool completed)
        {
            try
            {
                if(this.progressBar.InvokeRequired == true)
                {
                    this.progressBar.BeginInvoke(new ProgressBarResetValue(this.ProgressBarResetValueMethod), sender, value, completed);
                }
                else
                {
                    if(value <= this.progressBar.Maximum)
                    {
                        this.progressBar.Value = value;
                    }
                }
            }
            catch(Exception e)
            {
            }
        }

        private void ProgressBarResetValueMethod(object sender, int newValue, bool completed)
        {
            if(newValue <= this.progressBar.Maximum)
            {
                this.progressBar.Value = newValue;
            }
        }

        /// <summary>
        /// Always posts, so the close runs later on the dialog's thread; a failure to post is
        /// ignored.
        /// </summary>
        public void CloseEx(object sender)
        {
            try
            {
                this.BeginInvoke(new CloseForm(this.CloseFormMethod), sender);
            }
            catch(Exception e)
            {
            }
        }

        private void CloseFormMethod(object sender)
        {
            this.Close();
        }

        /// <summary>
        /// Terminate lets the worker leave its loop, while closing here ends the Application.Run
        /// loop in RunWork at once.
        /// </summary>
        private void OnBtnCancel_Click(object sender, System.EventArgs e)
        {
            if(this.clsSampleEx != null)
            {
                this.clsSampleEx.Terminate();
            }
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 12);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(267, 23);
            this.progressBar.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(109, 44);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel_Click);
            // 
            // ProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 77);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ProgressDlg";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
