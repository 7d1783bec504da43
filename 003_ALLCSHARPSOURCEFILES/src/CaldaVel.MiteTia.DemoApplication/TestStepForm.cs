/*
 * A modal dialog that edits a ScannerTestStep in place. On load it copies the step's fields into
 * the controls. OK parses the numeric boxes and, only if all four parse, writes every value back
 * into the same step object. Cancel leaves the step untouched. The Browse button opens a folder,
 * save or open dialog depending on the selected function.
 */
namespace CaldaVel.MiteTia.DemoApplication
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
		
	/// <summary>
	/// Summary description for TestStepForm.
	/// </summary>
	public class TestStepForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The caller's step object. Edits are written straight into it, and only on a successful
		/// OK, so the caller reads the result from its own reference.
		/// </summary>
		ScannerTestStep m_Step;
		private System.Windows.Forms.TextBox StepRemark;
		private System.Windows.Forms.Label labelStepRemark;
		private System.Windows.Forms.TextBox StepName;
		private System.Windows.Forms.Label labelStepName;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.Label labelStepPath;
		private System.Windows.Forms.CheckBox ShouldFail;
		private System.Windows.Forms.TextBox StepPath;
		private System.Windows.Forms.Button BrowseButton;
		private System.Windows.Forms.ComboBox comboBoxFunctions;
		private System.Windows.Forms.Label labelFunction;
		private System.Windows.Forms.CheckBox Duplex;
		private System.Windows.Forms.CheckBox AutoTrigger;
		private System.Windows.Forms.CheckBox DocumentDetect;
		private System.Windows.Forms.CheckBox ContactlessChipRead;
		private System.Windows.Forms.CheckBox PresentationCorrection;
		private System.Windows.Forms.CheckBox OrientationCorrection;
		private System.Windows.Forms.Label labelStepLoops;
		private System.Windows.Forms.Label labelStepDelay;
		private System.Windows.Forms.TextBox StepLoops;
		private System.Windows.Forms.TextBox StepDelay;
		private System.Windows.Forms.TextBox StepPosition;
		private System.Windows.Forms.Label labeLPossition;
		private System.Windows.Forms.TextBox LoopDelay;
		private System.Windows.Forms.Label labelLoopDelay;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The step must not be null, because the Load handler dereferences it for every field.
		/// </summary>
		public TestStepForm(ScannerTestStep step)
		{
			m_Step = step;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestStepForm));
			this.StepRemark = new System.Windows.Forms.TextBox();
			this.labelStepRemark = new System.Windows.Forms.Label();
			this.StepName = new System.Windows.Forms.TextBox();
			this.labelStepName = new System.Windows.Forms.Label();
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.labelStepPath = new System.Windows.Forms.Label();
			this.ShouldFail = new System.Windows.Forms.CheckBox();
			this.StepPath = new System.Windows.Forms.TextBox();
			this.BrowseButton = new System.Windows.Forms.Button();
			this.comboBoxFunctions = new System.Windows.Forms.ComboBox();
			this.labelFunction = new System.Windows.Forms.Label();
			this.Duplex = new System.Windows.Forms.CheckBox();
			this.AutoTrigger = new System.Windows.Forms.CheckBox();
			this.DocumentDetect = new System.Windows.Forms.CheckBox();
			this.ContactlessChipRead = new System.Windows.Forms.CheckBox();
			this.PresentationCorrection = new System.Windows.Forms.CheckBox();
			this.OrientationCorrection = new System.Windows.Forms.CheckBox();
			this.labelStepLoops = new System.Windows.Forms.Label();
			this.labelStepDelay = new System.Windows.Forms.Label();
			this.StepLoops = new System.Windows.Forms.TextBox();
			this.StepDelay = new System.Windows.Forms.TextBox();
			this.StepPosition = new System.Windows.Forms.TextBox();
			this.labeLPossition = new System.Windows.Forms.Label();
			this.LoopDelay = new System.Windows.Forms.TextBox();
			this.labelLoopDelay = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// StepRemark
			// 
			this.StepRemark.Location = new System.Drawing.Point(88, 146);
			this.StepRemark.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepRemark.Multiline = true;
			this.StepRemark.Name = "StepRemark";
			this.StepRemark.Size = new System.Drawing.Size(358, 70);
			this.StepRemark.TabIndex = 4;
			// 
			// labelStepRemark
			// 
			this.labelStepRemark.AutoSize = true;
			this.labelStepRemark.Location = new System.Drawing.Point(10, 146);
			this.labelStepRemark.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelStepRemark.Name = "labelStepRemark";
			this.labelStepRemark.Size = new System.Drawing.Size(69, 20);
			this.labelStepRemark.TabIndex = 11;
			this.labelStepRemark.Text = "Remark:";
			// 
			// StepName
			// 
			this.StepName.Location = new System.Drawing.Point(88, 35);
			this.StepName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepName.Name = "StepName";
			this.StepName.Size = new System.Drawing.Size(358, 26);
			this.StepName.TabIndex = 2;
			// 
			// labelStepName
			// 
			this.labelStepName.AutoSize = true;
			this.labelStepName.Location = new System.Drawing.Point(10, 35);
			this.labelStepName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelStepName.Name = "labelStepName";
			this.labelStepName.Size = new System.Drawing.Size(55, 20);
			this.labelStepName.TabIndex = 9;
			this.labelStepName.Text = "Name:";
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(334, 486);
			this.OKButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(112, 35);
			this.OKButton.TabIndex = 0;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CancelButton
			// 
			this.CancelButton.Location = new System.Drawing.Point(213, 486);
			this.CancelButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Size = new System.Drawing.Size(112, 35);
			this.CancelButton.TabIndex = 1;
			this.CancelButton.Text = "Cancel";
			this.CancelButton.UseVisualStyleBackColor = true;
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// labelStepPath
			// 
			this.labelStepPath.AutoSize = true;
			this.labelStepPath.Location = new System.Drawing.Point(10, 238);
			this.labelStepPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelStepPath.Name = "labelStepPath";
			this.labelStepPath.Size = new System.Drawing.Size(46, 20);
			this.labelStepPath.TabIndex = 14;
			this.labelStepPath.Text = "Path:";
			// 
			// ShouldFail
			// 
			this.ShouldFail.AutoSize = true;
			this.ShouldFail.Location = new System.Drawing.Point(14, 371);
			this.ShouldFail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ShouldFail.Name = "ShouldFail";
			this.ShouldFail.Size = new System.Drawing.Size(114, 24);
			this.ShouldFail.TabIndex = 8;
			this.ShouldFail.Text = "Should Fail";
			this.ShouldFail.UseVisualStyleBackColor = true;
			// 
			// StepPath
			// 
			this.StepPath.Location = new System.Drawing.Point(88, 234);
			this.StepPath.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepPath.Name = "StepPath";
			this.StepPath.Size = new System.Drawing.Size(358, 26);
			this.StepPath.TabIndex = 5;
			// 
			// BrowseButton
			// 
			this.BrowseButton.Location = new System.Drawing.Point(465, 231);
			this.BrowseButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.BrowseButton.Name = "BrowseButton";
			this.BrowseButton.Size = new System.Drawing.Size(36, 35);
			this.BrowseButton.TabIndex = 16;
			this.BrowseButton.Text = "...";
			this.BrowseButton.UseVisualStyleBackColor = true;
			this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// comboBoxFunctions
			// 
			this.comboBoxFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFunctions.FormattingEnabled = true;
			this.comboBoxFunctions.Location = new System.Drawing.Point(88, 92);
			this.comboBoxFunctions.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.comboBoxFunctions.Name = "comboBoxFunctions";
			this.comboBoxFunctions.Size = new System.Drawing.Size(358, 28);
			this.comboBoxFunctions.TabIndex = 3;
			// 
			// labelFunction
			// 
			this.labelFunction.AutoSize = true;
			this.labelFunction.Location = new System.Drawing.Point(10, 97);
			this.labelFunction.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelFunction.Name = "labelFunction";
			this.labelFunction.Size = new System.Drawing.Size(75, 20);
			this.labelFunction.TabIndex = 18;
			this.labelFunction.Text = "Function:";
			// 
			// Duplex
			// 
			this.Duplex.AutoSize = true;
			this.Duplex.Location = new System.Drawing.Point(291, 408);
			this.Duplex.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Duplex.Name = "Duplex";
			this.Duplex.Size = new System.Drawing.Size(84, 24);
			this.Duplex.TabIndex = 12;
			this.Duplex.Text = "Duplex";
			this.Duplex.ThreeState = true;
			this.Duplex.UseVisualStyleBackColor = true;
			// 
			// AutoTrigger
			// 
			this.AutoTrigger.AutoSize = true;
			this.AutoTrigger.Location = new System.Drawing.Point(140, 371);
			this.AutoTrigger.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.AutoTrigger.Name = "AutoTrigger";
			this.AutoTrigger.Size = new System.Drawing.Size(122, 24);
			this.AutoTrigger.TabIndex = 9;
			this.AutoTrigger.Text = "Auto Trigger";
			this.AutoTrigger.ThreeState = true;
			this.AutoTrigger.UseVisualStyleBackColor = true;
			// 
			// DocumentDetect
			// 
			this.DocumentDetect.AutoSize = true;
			this.DocumentDetect.Location = new System.Drawing.Point(291, 371);
			this.DocumentDetect.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.DocumentDetect.Name = "DocumentDetect";
			this.DocumentDetect.Size = new System.Drawing.Size(161, 24);
			this.DocumentDetect.TabIndex = 10;
			this.DocumentDetect.Text = "Document Detect";
			this.DocumentDetect.ThreeState = true;
			this.DocumentDetect.UseVisualStyleBackColor = true;
			// 
			// ContactlessChipRead
			// 
			this.ContactlessChipRead.AutoSize = true;
			this.ContactlessChipRead.Location = new System.Drawing.Point(14, 408);
			this.ContactlessChipRead.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ContactlessChipRead.Name = "ContactlessChipRead";
			this.ContactlessChipRead.Size = new System.Drawing.Size(198, 24);
			this.ContactlessChipRead.TabIndex = 11;
			this.ContactlessChipRead.Text = "Contactless Chip Read";
			this.ContactlessChipRead.ThreeState = true;
			this.ContactlessChipRead.UseVisualStyleBackColor = true;
			// 
			// PresentationCorrection
			// 
			this.PresentationCorrection.AutoSize = true;
			this.PresentationCorrection.Location = new System.Drawing.Point(291, 443);
			this.PresentationCorrection.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.PresentationCorrection.Name = "PresentationCorrection";
			this.PresentationCorrection.Size = new System.Drawing.Size(202, 24);
			this.PresentationCorrection.TabIndex = 14;
			this.PresentationCorrection.Text = "Presentation Correction";
			this.PresentationCorrection.ThreeState = true;
			this.PresentationCorrection.UseVisualStyleBackColor = true;
			// 
			// OrientationCorrection
			// 
			this.OrientationCorrection.AutoSize = true;
			this.OrientationCorrection.Location = new System.Drawing.Point(14, 443);
			this.OrientationCorrection.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.OrientationCorrection.Name = "OrientationCorrection";
			this.OrientationCorrection.Size = new System.Drawing.Size(190, 24);
			this.OrientationCorrection.TabIndex = 13;
			this.OrientationCorrection.Text = "Orientation Correction";
			this.OrientationCorrection.ThreeState = true;
			this.OrientationCorrection.UseVisualStyleBackColor = true;
			// 
			// labelStepLoops
			// 
			this.labelStepLoops.AutoSize = true;
			this.labelStepLoops.Location = new System.Drawing.Point(6, 285);
			this.labelStepLoops.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelStepLoops.Name = "labelStepLoops";
			this.labelStepLoops.Size = new System.Drawing.Size(57, 20);
			this.labelStepLoops.TabIndex = 19;
			this.labelStepLoops.Text = "Loops:";
			// 
			// labelStepDelay
			// 
			this.labelStepDelay.AutoSize = true;
			this.labelStepDelay.Location = new System.Drawing.Point(188, 322);
			this.labelStepDelay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelStepDelay.Name = "labelStepDelay";
			this.labelStepDelay.Size = new System.Drawing.Size(126, 20);
			this.labelStepDelay.TabIndex = 20;
			this.labelStepDelay.Text = "Step Delay (sec)";
			// 
			// StepLoops
			// 
			this.StepLoops.Location = new System.Drawing.Point(88, 282);
			this.StepLoops.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepLoops.Name = "StepLoops";
			this.StepLoops.Size = new System.Drawing.Size(83, 26);
			this.StepLoops.TabIndex = 6;
			// 
			// StepDelay
			// 
			this.StepDelay.Location = new System.Drawing.Point(322, 319);
			this.StepDelay.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepDelay.Name = "StepDelay";
			this.StepDelay.Size = new System.Drawing.Size(124, 26);
			this.StepDelay.TabIndex = 7;
			// 
			// StepPosition
			// 
			this.StepPosition.Location = new System.Drawing.Point(88, 322);
			this.StepPosition.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.StepPosition.Name = "StepPosition";
			this.StepPosition.Size = new System.Drawing.Size(83, 26);
			this.StepPosition.TabIndex = 21;
			// 
			// labeLPossition
			// 
			this.labeLPossition.AutoSize = true;
			this.labeLPossition.Location = new System.Drawing.Point(9, 326);
			this.labeLPossition.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labeLPossition.Name = "labeLPossition";
			this.labeLPossition.Size = new System.Drawing.Size(69, 20);
			this.labeLPossition.TabIndex = 22;
			this.labeLPossition.Text = "Position:";
			// 
			// LoopDelay
			// 
			this.LoopDelay.Location = new System.Drawing.Point(322, 282);
			this.LoopDelay.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.LoopDelay.Name = "LoopDelay";
			this.LoopDelay.Size = new System.Drawing.Size(124, 26);
			this.LoopDelay.TabIndex = 23;
			// 
			// labelLoopDelay
			// 
			this.labelLoopDelay.AutoSize = true;
			this.labelLoopDelay.Location = new System.Drawing.Point(186, 286);
			this.labelLoopDelay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelLoopDelay.Name = "labelLoopDelay";
			this.labelLoopDelay.Size = new System.Drawing.Size(128, 20);
			this.labelLoopDelay.TabIndex = 24;
			this.labelLoopDelay.Text = "Loop Delay (sec)";
			// 
			// TestStepForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(516, 555);
			this.Controls.Add(this.LoopDelay);
			this.Controls.Add(this.labelLoopDelay);
			this.Controls.Add(this.StepPosition);
			this.Controls.Add(this.labeLPossition);
			this.Controls.Add(this.StepDelay);
			this.Controls.Add(this.StepLoops);
			this.Controls.Add(this.labelStepDelay);
			this.Controls.Add(this.labelStepLoops);
			this.Controls.Add(this.PresentationCorrection);
			this.Controls.Add(this.OrientationCorrection);
			this.Controls.Add(this.ContactlessChipRead);
			this.Controls.Add(this.DocumentDetect);
			this.Controls.Add(this.AutoTrigger);
			this.Controls.Add(this.Duplex);
			this.Controls.Add(this.labelFunction);
			this.Controls.Add(this.comboBoxFunctions);
			this.Controls.Add(this.BrowseButton);
			this.Controls.Add(this.StepPath);
			this.Controls.Add(this.labelStepPath);
			this.Controls.Add(this.ShouldFail);
			this.Controls.Add(this.StepRemark);
			this.Controls.Add(this.labelStepRemark);
			this.Controls.Add(this.StepName);
			this.Controls.Add(this.labelStepName);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MaximizeBox = false;
			this.Name = "TestStepForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Step Properties";
			this.Load += new System.EventHandler(this.TestStepForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void TestStepForm_Load(object sender, System.EventArgs e)
		{
			StepName.Text = m_Step.Name;
			StepRemark.Text = m_Step.Remark;
			StepPath.Text = m_Step.Path;
			StepLoops.Text = Convert.ToString(m_Step.RequestedLoops);
			LoopDelay.Text = Convert.ToString(m_Step.LoopDelaySeconds);
			StepDelay.Text = Convert.ToString(m_Step.StepDelaySeconds);
			// Position is stored zero-based but shown one-based, so a step at Position 0 shows
			// "1". OKButton_Click subtracts the 1 again.
			StepPosition.Text = Convert.ToString(m_Step.Position +1);

			// Assigning CheckState rather than Checked keeps the indeterminate state of these
			// three-state boxes, and OK copies it back unchanged.
			ShouldFail.CheckState = m_Step.ShouldFail;
			AutoTrigger.CheckState = m_Step.AutoTrigger;
			DocumentDetect.CheckState = m_Step.DocumentDetect;
			ContactlessChipRead.CheckState = m_Step.ContactlessChipRead;
			Duplex.CheckState = m_Step.Duplex;
			OrientationCorrection.CheckState = m_Step.OrientationCorrection;
			PresentationCorrection.CheckState = m_Step.PresentationCorrection;

			// Names are added in enum-value order, and OK casts SelectedIndex straight back to
			// enTestFunctions. The index therefore matches the function only while the enum values
			// run 0, 1, 2… without gaps.
			comboBoxFunctions.Items.AddRange(Enum.GetNames(typeof(enTestFunctions)));
			// A function value outside the list falls back to the first entry, so the combo never
			// starts with nothing selected.
			if ((int) m_Step.Function >= 0 && (int) m_Step.Function < comboBoxFunctions.Items.Count)
			{
				comboBoxFunctions.SelectedIndex = (int) m_Step.Function;
			}
			else
			{
				comboBoxFunctions.SelectedIndex = 0;
			}
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			int loops, loopDelay, stepDelay, position;
			// The || short-circuits, so the first box that fails to parse (for example "2.5" or
			// empty) stops the check. The step is then left unmodified and the dialog stays open
			// for correction.
			if (!int.TryParse(StepLoops.Text, out loops) || !int.TryParse(LoopDelay.Text, out loopDelay) ||
				!int.TryParse(StepDelay.Text, out stepDelay) || !int.TryParse(StepPosition.Text, out position))
			{
				MessageBox.Show(this, "Loops, delays and position must be whole numbers.", "Edit Step Properties", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			m_Step.Name = StepName.Text;
			m_Step.Remark = StepRemark.Text;
			m_Step.Path = StepPath.Text;
			m_Step.RequestedLoops = loops;
			m_Step.LoopDelaySeconds = loopDelay;
			m_Step.StepDelaySeconds = stepDelay;
			// Converts the one-based entry back to zero-based: typing 3 stores Position 2.
			m_Step.Position = position - 1;
		
			m_Step.ShouldFail = ShouldFail.CheckState;
			m_Step.AutoTrigger = AutoTrigger.CheckState;
			m_Step.DocumentDetect = DocumentDetect.CheckState;
			m_Step.ContactlessChipRead = ContactlessChipRead.CheckState;
			m_Step.Duplex = Duplex.CheckState;
			m_Step.OrientationCorrection = OrientationCorrection.CheckState;
			m_Step.PresentationCorrection = PresentationCorrection.CheckState;
			m_Step.Function = (enTestFunctions)comboBoxFunctions.SelectedIndex;

			// DialogResult is set before Close so that ShowDialog returns OK to the caller.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			// Nothing is written to the step on this path, so the step keeps its values from
			// before the dialog opened.
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void BrowseButton_Click(object sender, System.EventArgs e)
		{
			// Trigger_Folder_Samples takes a directory. Every other function takes a single file.
			enTestFunctions function = (enTestFunctions) comboBoxFunctions.SelectedIndex;
			if (function == enTestFunctions.Trigger_Folder_Samples)
			{
				BrowseFolder();
			}
			else
			{
				this.BrowseFile();
			}
		}

		private void BrowseFolder()
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				// An empty or whitespace selection leaves the current path as it is.
				if (dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
				{
					StepPath.Text = dialog.SelectedPath;
				}
			}
		}
		private void BrowseFile()
		{
			// Save_Sample and Export_Tab_Data get a save dialog so the user can name a file that
			// does not exist yet. Every other function gets an open dialog.
			FileDialog fileDialog = null;
			enTestFunctions function = (enTestFunctions) comboBoxFunctions.SelectedIndex;
			if (function == enTestFunctions.Save_Sample || function == enTestFunctions.Export_Tab_Data)
			{
				fileDialog = new SaveFileDialog();
			}
			else
			{
				fileDialog = new OpenFileDialog();
			}
			fileDialog.Title = "Step Path";			
			string filePath = StepPath.Text;
			// Pre-fills the dialog from the current path: "C:\data\a.sample" gives FileName
			// "a.sample" and InitialDirectory "C:\data".
			if (!string.IsNullOrEmpty(filePath))
			{
				fileDialog.FileName = Path.GetFileName(filePath);
				fileDialog.InitialDirectory = Path.GetDirectoryName(filePath);
			}

			// Three filter pairs of name and pattern. The first, "All", is the one active when the
			// dialog opens.
			fileDialog.Filter = "All|*.*|Sample|*.sample|Batch|*.bat";
			if (fileDialog.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(fileDialog.FileName))
			{
				StepPath.Text = fileDialog.FileName;
			}
		}
	}
}
