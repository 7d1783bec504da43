using System;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// State of a scanner test or of one of its steps (stored as its number in test files).
	/// </summary>
	public enum enTestStatus
	{
		/// <summary>
		/// The member order fixes the numbers written to test files, so new states go only at the
		/// end.
		/// </summary>
		ScannerTestNotStarted,
		ScannerTesting,
		ScannerTestFail,
		ScannerTestPass,
		ScannerTestCanceled,
		ScannerTestProblem
	}

	/// <summary>
	/// What a scanner test step does (stored as its number in test files).
	/// </summary>
	public enum enTestFunctions
	{
		/// <summary>
		/// The member order fixes the numbers written to test files, so new functions go only at
		/// the end.
		/// </summary>
		Connect_Scanner,
		Restart_Service,
		Execute_External,
		User_Operation,
		Save_Sample,
		Load_Sample,
		Trigger_Sample,
		Session_Open,
		Session_Close,
		Stop_Service,
		Cancel_Document,
		Reset_Device,
		Scan_Unknown_Document,
		Trigger_Now_Document,
		Reset_UI,
		View_English,
		View_Spanish,
		Select_Biographic_Tab,
		Select_Fields_Tab,
		Select_Regions_Tab,
		Select_Authentications_Tab,
		Select_DocumentInfo_Tab,
		Select_Events_Tab,
		Select_Images_Tab,
		Export_Tab_Data,
		Trigger_Folder_Samples
	}

	/// <summary>
	/// One step of a scanner test: a function run a number of times, with the reader options it needs
	/// (an indeterminate option is left as it is).
	/// </summary>
	public class ScannerTestStep
	{
		// Properties
		//  
		public string Name { get; set; }
		public string Remark { get; set; }
		public string Path { get; set; }
		public enTestFunctions Function { get; set; }
		public enTestStatus Status { get; set; }
		public int RequestedLoops { get; set; }
		public int LoopDelaySeconds { get; set; }
		public int StepDelaySeconds { get; set; }
		public int Position { get; set; }
		public int LoopIndex { get; set; }
		public CheckState ShouldFail { get; set; }
		public CheckState AutoTrigger { get; set; }
		public CheckState DocumentDetect { get; set; }
		public CheckState ContactlessChipRead { get; set; }
		public CheckState Duplex { get; set; }
		public CheckState OrientationCorrection { get; set; }
		public CheckState PresentationCorrection { get; set; }

		//
		// Public methods
		//
		public ScannerTestStep()
		{
			Name = "";
			Remark = "";
			Path = "";
			Function = enTestFunctions.User_Operation;
			Status = enTestStatus.ScannerTestNotStarted;
			// A new step asks for one loop, and its delays, Position and LoopIndex keep their
			// default of 0.
			RequestedLoops = 1;
			ShouldFail = CheckState.Unchecked;
			// A new step leaves every reader option unchanged, while ShouldFail starts as a plain
			// "no".
			AutoTrigger = DocumentDetect = ContactlessChipRead = Duplex = OrientationCorrection = PresentationCorrection = CheckState.Indeterminate;
		}

		/// <summary>
		/// Takes over all values of another step.
		/// </summary>
		/// <param name="step"></param>
		public void Copy(ScannerTestStep step)
		{
			// Status, Position and LoopIndex are copied as well, so the copy also carries the
			// source's progress; Restart clears it. The step must not be null.
			Name = step.Name;
			Remark = step.Remark;
			Path = step.Path;
			Function = step.Function;
			Status = step.Status;
			RequestedLoops = step.RequestedLoops;
			LoopDelaySeconds = step.LoopDelaySeconds;
			StepDelaySeconds = step.StepDelaySeconds;
			Position = step.Position;
			LoopIndex = step.LoopIndex;
			ShouldFail = step.ShouldFail;
			AutoTrigger = step.AutoTrigger;
			DocumentDetect = step.DocumentDetect;
			ContactlessChipRead = step.ContactlessChipRead;
			Duplex = step.Duplex;
			OrientationCorrection = step.OrientationCorrection;
			PresentationCorrection = step.PresentationCorrection;
		}

		/// <summary>
		/// Resets the step to its start state
		/// </summary>
		public void Restart()
		{
			// Only the progress is reset; the configuration and Position stay as they are.
			Status = enTestStatus.ScannerTestNotStarted;
			LoopIndex = 0;
		}
	}
}
