namespace CaldaVel.MiteTia.LibraryCustomization
{
	partial class FindForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelMiddle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Button btnFind;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Label label54;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Label lbResFound;
		private System.Windows.Forms.ListBox listBoxRes;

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
			this.panelMiddle = new System.Windows.Forms.Panel();
			this.listBoxRes = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panelTop = new System.Windows.Forms.Panel();
			this.btnFind = new System.Windows.Forms.Button();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.label54 = new System.Windows.Forms.Label();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.lbResFound = new System.Windows.Forms.Label();
			this.panelMiddle.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMiddle
			// 
			this.panelMiddle.Controls.Add(this.listBoxRes);
			this.panelMiddle.Controls.Add(this.label1);
			this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMiddle.Location = new System.Drawing.Point(0, 58);
			this.panelMiddle.Name = "panelMiddle";
			this.panelMiddle.Padding = new System.Windows.Forms.Padding(5, 0, 5, 5);
			this.panelMiddle.Size = new System.Drawing.Size(373, 266);
			this.panelMiddle.TabIndex = 4;
			// 
			// listBoxRes
			// 
			this.listBoxRes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxRes.FormattingEnabled = true;
			this.listBoxRes.Location = new System.Drawing.Point(5, 13);
			this.listBoxRes.Name = "listBoxRes";
			this.listBoxRes.Size = new System.Drawing.Size(363, 248);
			this.listBoxRes.TabIndex = 14;
			this.listBoxRes.SelectedIndexChanged += new System.EventHandler(this.listBoxRes_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(5, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(45, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Results:";
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.btnFind);
			this.panelTop.Controls.Add(this.txtSearch);
			this.panelTop.Controls.Add(this.label54);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(373, 58);
			this.panelTop.TabIndex = 3;
			// 
			// btnFind
			// 
			this.btnFind.Location = new System.Drawing.Point(317, 23);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(53, 22);
			this.btnFind.TabIndex = 11;
			this.btnFind.Text = "Find";
			this.btnFind.UseVisualStyleBackColor = true;
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(8, 25);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(303, 20);
			this.txtSearch.TabIndex = 10;
			this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
			this.txtSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSearch_KeyPress);
			// 
			// label54
			// 
			this.label54.AutoSize = true;
			this.label54.Location = new System.Drawing.Point(5, 9);
			this.label54.Name = "label54";
			this.label54.Size = new System.Drawing.Size(56, 13);
			this.label54.TabIndex = 9;
			this.label54.Text = "Find what:";
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.lbResFound);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 324);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(373, 28);
			this.panelBottom.TabIndex = 5;
			// 
			// lbResFound
			// 
			this.lbResFound.AutoSize = true;
			this.lbResFound.Location = new System.Drawing.Point(5, 6);
			this.lbResFound.Name = "lbResFound";
			this.lbResFound.Size = new System.Drawing.Size(35, 13);
			this.lbResFound.TabIndex = 0;
			this.lbResFound.Text = "label1";
			// 
			// FindForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(373, 352);
			this.Controls.Add(this.panelMiddle);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.panelBottom);
			this.Name = "FindForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FindForm";
			this.Load += new System.EventHandler(this.FindForm_Load);
			this.panelMiddle.ResumeLayout(false);
			this.panelMiddle.PerformLayout();
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
