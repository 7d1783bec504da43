/*
 * A modal dialog that activates the license key passed to its constructor, using a license file
 * and a numeric activation code the user enters. Each text change re-checks the inputs and enables
 * OK only when the file exists and the code has reached the box's maximum length. Pressing OK
 * closes the form, and the FormClosing handler does the actual activation. If it fails, the error
 * is logged and shown, and the close is cancelled so the user can correct the input and try again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using CaldaVel.MiteTia.LicenseActivator.Properties;
using CaldaVel.Common;
using CaldaVel.Common.Security;

namespace CaldaVel.MiteTia.LicenseActivator
{
    //--------------------------------------------------------------------------

    /// <summary>
    /// A dialog to activate a volume license.
    /// </summary>
    internal class VolumeLicense : Form
    {
        //----------------------------------------------------------------------

        public VolumeLicense(string licenseKey)
        {
            _licenseKey = licenseKey;

            InitializeComponent();
            // The as-cast yields null when the image is not a Bitmap, so the transparency step is
            // skipped instead of throwing; otherwise every white pixel of the picture becomes
            // transparent.
            Bitmap image = (formPictureBox.Image as System.Drawing.Bitmap);
            if (image != null) image.MakeTransparent(Color.White);
        }

        //----------------------------------------------------------------------
        private void VolumeLicenseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Work happens only for an OK close; any other result lets the dialog close without
            // touching the license.
            if (this.DialogResult == DialogResult.OK)
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // The path is validated before the file is opened, so anything it throws is
                    // reported through the same catch below as a failed activation.
                    PathValidity.Validate(licenseFileTextBox.Text);

                    // The file is opened read-only, and the stream stays open only for the
                    // duration of the Activate call.
                    using (FileStream stream = new FileStream(licenseFileTextBox.Text, FileMode.Open, FileAccess.Read))
                    {
                        Log.Debug("VolumeLicenseForm_FormClosing - User request Activate license key.");

                        SoftwareLicense.Activate(
                            _licenseKey,
                            stream,
                            activationCodeTextBox.Text);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());

                    MessageBox.Show(ex.Message, Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    // Cancelling the close keeps the dialog and its entered values on screen after
                    // a failure, so OK can be pressed again.
                    e.Cancel = true;
                }
                finally
                {
                    // Restores the cursor on both success and failure paths.
                    this.Cursor = Cursors.Default;
                }
            }
        }

        //----------------------------------------------------------------------
        private void FormTextBox_KeyUp(
            object sender,
            KeyEventArgs e)
        {
            // Both text boxes have ShortcutsEnabled set to false, so the Ctrl shortcuts are
            // carried out here by hand.
            TextBox textBox = (sender as TextBox);

            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.A:
                        textBox.SelectAll();
                        break;

                    case Keys.C:
                        textBox.Copy();
                        break;

                    case Keys.V:
                        textBox.Paste();
                        break;

                    case Keys.X:
                        textBox.Cut();
                        break;

                    case Keys.Z:
                        // Clearing the undo buffer right after undoing means a second Ctrl+Z has
                        // nothing left to undo, so it cannot toggle the edit back.
                        textBox.Undo();
                        textBox.ClearUndo();
                        break;
                }
            }
        }

        //----------------------------------------------------------------------
        private void FormTextBox_TextChanged(object sender, EventArgs e)
        {
            // For example, if the code box's MaxLength is 20, typing 19 digits leaves OK disabled,
            // and an empty or missing path also fails File.Exists.
            okButton.Enabled = (File.Exists(licenseFileTextBox.Text) &&
                (activationCodeTextBox.Text.Length == activationCodeTextBox.MaxLength));
        }

        //----------------------------------------------------------------------
        #region Event Handlers

        /// <summary>
        /// Useful for restricting input to a control based on the KeyChar.
        /// </summary>
        private void ActivationCodeTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass through so editing still works, while
            // letters, spaces and punctuation are swallowed.
            if ((char.IsControl(e.KeyChar) == false) &&
                (char.IsDigit(e.KeyChar) == false))
            {
                // This text will be ignored
                e.Handled = true;
            }
        }

        //----------------------------------------------------------------------
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = Resources.FileDialog_OpenVolumeLicense;
                fileDialog.Filter = Resources.FileDialog_LicenseFileFilter;
                fileDialog.FilterIndex = 1;
                fileDialog.CheckPathExists = true;

                // Setting the text fires TextChanged, which re-evaluates whether OK should be
                // enabled.
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    licenseFileTextBox.Text = fileDialog.FileName;
                }
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VolumeLicense));
            licenseFileTextBox = new TextBox();
            activationCodeTextBox = new TextBox();
            licenseFileLabel = new Label();
            browseButton = new Button();
            activationCodeLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            formPictureBox = new PictureBox();
            messageLabel = new Label();
            GroupBox formGroupBox = new GroupBox();
            formGroupBox.SuspendLayout();
            ((ISupportInitialize)formPictureBox).BeginInit();
            this.SuspendLayout();
            // 
            // formGroupBox
            // 
            formGroupBox.Controls.Add(licenseFileTextBox);
            formGroupBox.Controls.Add(activationCodeTextBox);
            formGroupBox.Controls.Add(licenseFileLabel);
            formGroupBox.Controls.Add(browseButton);
            formGroupBox.Controls.Add(activationCodeLabel);
            resources.ApplyResources(formGroupBox, "FormGroupBox");
            formGroupBox.Name = "FormGroupBox";
            formGroupBox.TabStop = false;
            // 
            // licenseFileTextBox
            // 
            resources.ApplyResources(licenseFileTextBox, "licenseFileTextBox");
            licenseFileTextBox.Name = "licenseFileTextBox";
            licenseFileTextBox.ShortcutsEnabled = false;
            licenseFileTextBox.TextChanged += new EventHandler(FormTextBox_TextChanged);
            licenseFileTextBox.KeyUp += new KeyEventHandler(FormTextBox_KeyUp);
            // 
            // activationCodeTextBox
            // 
            resources.ApplyResources(activationCodeTextBox, "activationCodeTextBox");
            activationCodeTextBox.Name = "activationCodeTextBox";
            activationCodeTextBox.ShortcutsEnabled = false;
            activationCodeTextBox.TextChanged += new EventHandler(FormTextBox_TextChanged);
            activationCodeTextBox.KeyPress += new KeyPressEventHandler(ActivationCodeTextBox_KeyPress);
            activationCodeTextBox.KeyUp += new KeyEventHandler(FormTextBox_KeyUp);
            // 
            // licenseFileLabel
            // 
            resources.ApplyResources(licenseFileLabel, "licenseFileLabel");
            licenseFileLabel.Name = "licenseFileLabel";
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            browseButton.Name = "browseButton";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new EventHandler(BrowseButton_Click);
            // 
            // activationCodeLabel
            // 
            resources.ApplyResources(activationCodeLabel, "activationCodeLabel");
            activationCodeLabel.Name = "activationCodeLabel";
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // formPictureBox
            // 
            formPictureBox.Image = Resources.UnlockBitmap;
            resources.ApplyResources(formPictureBox, "formPictureBox");
            formPictureBox.Name = "formPictureBox";
            formPictureBox.TabStop = false;
            // 
            // messageLabel
            // 
            resources.ApplyResources(messageLabel, "messageLabel");
            messageLabel.Name = "messageLabel";
            // 
            // VolumeLicense
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(formGroupBox);
            this.Controls.Add(formPictureBox);
            this.Controls.Add(messageLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VolumeLicense";
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(VolumeLicenseForm_FormClosing);
            formGroupBox.ResumeLayout(false);
            formGroupBox.PerformLayout();
            ((ISupportInitialize)formPictureBox).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Supplied by the constructor and passed unchanged to SoftwareLicense.Activate.
        /// </summary>
        private string _licenseKey;
        private IContainer components = null;
        private Button browseButton;
        private Label activationCodeLabel;
        private TextBox activationCodeTextBox;
        private Button okButton;
        private Button cancelButton;
        private PictureBox formPictureBox;
        private Label messageLabel;
        private TextBox licenseFileTextBox;
        private Label licenseFileLabel;
    }

    //--------------------------------------------------------------------------
}
