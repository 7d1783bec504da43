namespace CaldaVel.MiteTia.LibraryCustomization
{
	partial class ChangeImportanceForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _nameLabel;
		private System.Windows.Forms.Label _importanceLabel;
		private System.Windows.Forms.NumericUpDown _importanceUpDown;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;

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
			this._nameLabel = new System.Windows.Forms.Label();
			this._importanceLabel = new System.Windows.Forms.Label();
			this._importanceUpDown = new System.Windows.Forms.NumericUpDown();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._importanceUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _nameLabel
			// 
			this._nameLabel.AutoEllipsis = true;
			this._nameLabel.Location = new System.Drawing.Point(12, 12);
			this._nameLabel.Name = "_nameLabel";
			this._nameLabel.Size = new System.Drawing.Size(270, 20);
			this._nameLabel.TabIndex = 0;
			// 
			// _importanceLabel
			// 
			this._importanceLabel.AutoSize = true;
			this._importanceLabel.Location = new System.Drawing.Point(12, 44);
			this._importanceLabel.Name = "_importanceLabel";
			this._importanceLabel.TabIndex = 1;
			this._importanceLabel.Text = "Importance (0 - 10):";
			// 
			// _importanceUpDown
			// 
			this._importanceUpDown.DecimalPlaces = 1;
			this._importanceUpDown.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
			this._importanceUpDown.Location = new System.Drawing.Point(162, 42);
			this._importanceUpDown.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this._importanceUpDown.Name = "_importanceUpDown";
			this._importanceUpDown.Size = new System.Drawing.Size(120, 20);
			this._importanceUpDown.TabIndex = 2;
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(126, 80);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 23);
			this._okButton.TabIndex = 3;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(207, 80);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(75, 23);
			this._cancelButton.TabIndex = 4;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// ChangeImportanceForm
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(294, 115);
			this.Controls.Add(this._nameLabel);
			this.Controls.Add(this._importanceLabel);
			this.Controls.Add(this._importanceUpDown);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeImportanceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change Importance";
			((System.ComponentModel.ISupportInitialize)(this._importanceUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
