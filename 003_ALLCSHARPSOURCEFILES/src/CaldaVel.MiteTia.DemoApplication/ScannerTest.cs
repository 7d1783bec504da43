/*
 * Holds and runs scripted scanner test sequences, and saves them to a comma-separated text file.
 * ScannerTest keeps an ordered list of ScannerTestStep objects for one named scanner. Its RunStep
 * applies the step's device settings through DemoApplication, repeats the step's function for its
 * loop count, reports progress text to a TestScannersForm and records pass or fail on the step.
 * ScannersTestList keeps ScannerTest objects with unique names, offers copy and paste of single
 * steps or whole step lists through private clipboard fields, and writes or reads each scanner and
 * step as one line. Waits run on the calling thread, pumping window messages with
 * Application.DoEvents and checking the shared m_bRun flag so Stop can end a running step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace CaldaVel.MiteTia.DemoApplication
{
    /// <summary>
    /// Test script for one scanner: its step list, overall status and remark, and the index of the
    /// step currently or last run. Methods that take an index silently ignore out-of-range values
    /// instead of throwing.
    /// </summary>
    public class ScannerTest
    {
        // Members
        //  
        private enTestStatus m_enStatus;
        private string m_strScannerName;
        private string m_strRemark;
        /// <summary>
        /// Index of the active step: -1 from the constructor, 0 after Restart, and otherwise the
        /// argument of the last RunStep call; Stop uses it to mark that step canceled.
        /// </summary>
        private int m_iStep;
        private List<ScannerTestStep> m_Steps = new List<ScannerTestStep>();
        /// <summary>
        /// True only while RunStep is executing; it blocks re-entry, and every wait loop checks it,
        /// so clearing it through Stop ends those loops at their next check.
        /// </summary>
        private bool m_bRun;
        /// <summary>
        /// Both references are stored by RunStep and used by the private step functions; they are
        /// null until the first RunStep call.
        /// </summary>
        private TestScannersForm m_Parent;
        private DemoApplication m_DemoApp;

        // Properties
        //  
        public List<ScannerTestStep> Steps
        {
            // Returns the live list, so callers can change steps directly without the range checks
            // of the methods below.
            get { return m_Steps; }
        }
        public enTestStatus Status
        {
            get { return m_enStatus; }
            set { m_enStatus = value; }
        }
        public string ScannerName
        {
            get { return m_strScannerName; }
            set { m_strScannerName = value; }
        }
        public string Remark
        {
            get { return m_strRemark; }
            set { m_strRemark = value; }
        }
        public int Step
        {
            get { return m_iStep; }
            set { m_iStep = value; }
        }

        //
        // Public methods
        //
        public ScannerTest()
        {
            m_enStatus = enTestStatus.ScannerTestNotStarted;
            m_strScannerName = "";
            m_strRemark = "";
            // -1 means no step is selected yet; Restart uses 0 instead.
            m_iStep = -1;
            m_bRun = false;
        }
        /// <summary>
        /// Adds a new step to the end of steps list
        /// </summary>
        /// <param name="step"></param>
        public void AddStep(ScannerTestStep step)
        {
            // Null steps are ignored rather than added.
            if(step != null)
            {
                m_Steps.Add(step);
            }
        }
        /// <summary>
        /// Adds a new step at the specified position
        /// </summary>
        /// <param name="step"></param>
        /// <param name="iPosition"></param>
        public void InsertStep(ScannerTestStep step, int iPosition)
        {
            if (step != null)
            {
                // Clamps the position into 0..Count, so -3 becomes 0, and 99 on a 4-step list
                // becomes 4, which appends the step.
                iPosition = Math.Max(0, iPosition);
                iPosition = Math.Min(m_Steps.Count, iPosition);
                if (iPosition == m_Steps.Count)
                {
                    m_Steps.Add(step);
                }
                else
                {
                    m_Steps.Insert(iPosition, step);
                }
            }
        }
        /// <summary>
        /// Replaces a step at the specified position
        /// </summary>
        /// <param name="iStep"></param>
        /// <param name="step"></param>
        public void UpdateStep(int iStep, ScannerTestStep step)
        {
            // An out-of-range index or a null step leaves the list unchanged.
            if (step != null && (iStep >= 0 && iStep < m_Steps.Count)) 
            {
                m_Steps[iStep] = step;
            }
        }
        /// <summary>
        /// Replaces a step at the specified position changing its position
        /// </summary>
        /// <param name="iStep"></param>
        /// <param name="step"></param>
        /// <param name="iPosition"></param>
        public void UpdateStep(int iStep, ScannerTestStep step, int iPosition)
        {
            if (step != null && (iStep >= 0 && iStep < m_Steps.Count))
            {
                // The new step first replaces the old one in place, then a second reference is
                // inserted at the target and the old slot is removed; with [A,B,C,D], iStep 3 and
                // iPosition 1 this gives [A,B,C,S], then [A,S,B,C,S], then RemoveAt(4) leaves
                // [A,S,B,C].
                m_Steps[iStep] = step;
                iPosition = Math.Max(0, iPosition);
                // Clamps to 0..Count-1, an existing index, because the step moves and the list
                // does not grow.
                iPosition = Math.Min(m_Steps.Count - 1, iPosition);
                if (iStep != iPosition)
                {
                    if (iPosition < iStep)
                    {
                        // Moving up: the insert shifts the original one place to the right, hence
                        // RemoveAt(iStep + 1).
                        m_Steps.Insert(iPosition, step);
                        m_Steps.RemoveAt(iStep + 1);
                    }
                    else
                    {
                        // Moving down: inserting after the target first leaves the original at
                        // iStep, which is removed next; with [A,B,C,D], iStep 1 and iPosition 3
                        // this gives [A,S,C,D], then [A,S,C,D,S], then [A,C,D,S].
                        m_Steps.Insert(iPosition + 1, step);
                        m_Steps.RemoveAt(iStep);
                    }
                }
            }
        }
        /// <summary>
        /// Removes the step at the specified position
        /// </summary>
        /// <param name="iStep"></param>
        public void RemoveStep(int iStep)
        {
            if(iStep >= 0 && iStep < m_Steps.Count)
            {
                m_Steps.RemoveAt(iStep);
            }
        }
        /// <summary>
        /// Swaps the step with its predecessor; index 0 and out-of-range indexes are left alone.
        /// </summary>
        public void MoveStepUp(int iStep)
        {
            if (iStep > 0 && iStep < m_Steps.Count)
            {
                ScannerTestStep tmp = m_Steps[iStep-1];
                m_Steps[iStep-1] = m_Steps[iStep];
                m_Steps[iStep] = tmp;
            }
        }
        /// <summary>
        /// Swaps the step with its successor; the last step has none, so index Count-1 is ignored.
        /// </summary>
        public void MoveStepDown(int iStep)
        {
            if (iStep >= 0 && iStep < m_Steps.Count-1)
            {
                ScannerTestStep tmp = m_Steps[iStep];
                m_Steps[iStep] = m_Steps[iStep + 1];
                m_Steps[iStep + 1] = tmp;
            }
        }
        /// <summary>
        /// Removes all steps
        /// </summary>
        public void Clear()
        {
            // Only the steps are removed; status, remark and step index are left as they are.
            m_Steps.Clear();
        }
        /// <summary>
        /// Resets scanner test to start state
        /// </summary>
        public void Restart()
        {
            m_enStatus = enTestStatus.ScannerTestNotStarted;
            m_strRemark = "";
            // Unlike the constructor's -1, a restarted test points at the first step.
            m_iStep = 0;
            foreach (ScannerTestStep step in m_Steps)
            {
                step.Restart();
            }
        }
        /// <summary>
        /// Changes the status of a scanner test step
        /// </summary>
        /// <param name="iStep"></param>
        /// <param name="enStatus"></param>
        public void SetStepStatus(int iStep, enTestStatus enStatus, bool enforce=false)
        {
            if (iStep >= 0 && iStep < m_Steps.Count)
            {
                ScannerTestStep step = m_Steps[iStep];

                // With enforce, the status is written as given and bypasses the ShouldFail
                // inversion; RunStep uses this when Prepare4Test fails, so a failed preparation
                // always shows as fail.
                if (enforce)
                {
                    step.Status = enStatus;
                    return;
                }
                // A step whose ShouldFail is Checked is expected to fail, so Pass and Fail are
                // swapped: a function that reports fail is recorded as pass, and one that reports
                // pass is recorded as fail. Unchecked and Indeterminate keep the reported result.
                if (enStatus == enTestStatus.ScannerTestFail)
                {
                    step.Status = step.ShouldFail == CheckState.Checked ? enTestStatus.ScannerTestPass : enTestStatus.ScannerTestFail;
                }
                else if (enStatus == enTestStatus.ScannerTestPass)
                {
                    step.Status = step.ShouldFail == CheckState.Checked ? enTestStatus.ScannerTestFail : enTestStatus.ScannerTestPass;
                }
                else
                {
                    // Other statuses, such as ScannerTesting or ScannerTestCanceled, are stored
                    // unchanged.
                    step.Status = enStatus;
                }
            }
        }
        /// <summary>
        /// Returns the status of a scanner test step
        /// </summary>
        /// <param name="iStep"></param>
        /// <returns></returns>
        public enTestStatus GetStepStatus(int iStep)
        {
            if (iStep >= 0 && iStep < m_Steps.Count)
            {
                return m_Steps[iStep].Status;
            }
            // An out-of-range index reports not-started instead of throwing.
            return enTestStatus.ScannerTestNotStarted;
        }
        /// <summary>
        /// Changes the remark of a scanner test step
        /// </summary>
        /// <param name="iStep"></param>
        /// <param name="strRemark"></param>
        public void SetStepRemark(int iStep, string strRemark)
        {
            if (iStep >= 0 && iStep < m_Steps.Count)
            {
                m_Steps[iStep].Remark = strRemark;
            }
        }
        /// <summary>
        /// Returns the name of a scanner test step
        /// </summary>
        /// <param name="iStep"></param>
        /// <returns></returns>
        public string GetStepName(int iStep)
        {
            if (iStep >= 0 && iStep < m_Steps.Count)
            {
                return m_Steps[iStep].Name;
            }
            // An out-of-range index gives an empty name.
            return "";
        }
        /// <summary>
        /// Stops the scanner test
        /// </summary>
        public void Stop()
        {
            // Marks the active step canceled only while a step is running; the flag is cleared
            // either way. A canceled status passes through SetStepStatus without being inverted.
            if (m_bRun)
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestCanceled, false);
            }
            m_bRun = false;
        }
        /// <summary>
        /// Runs a scanner test step
        /// </summary>
        /// <param name="iStep"></param>
        public void RunStep(DemoApplication DemoApp, TestScannersForm Parent, int iStep)
        {
            // Rejects a nested call while a step is running, for example one made from a UI event
            // that Application.DoEvents processes inside a wait loop.
            if (m_bRun)
            {
                return;
            }
            m_DemoApp = DemoApp;
            m_Parent = Parent;
            m_iStep = iStep;
            m_bRun = true;
            m_enStatus = enTestStatus.ScannerTesting;
            // The step is marked as testing before any device setting is changed.
            SetStepStatus(m_iStep, enTestStatus.ScannerTesting, false);
            // Device settings are applied first. If any of them is rejected, the step's function
            // is not run and the step is forced to fail, whatever its ShouldFail setting.
            if (Prepare4Test())
            {
                RunStep();
            }
            else
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestFail, true);
                m_Parent.CallbackStatus("Prepare4Test fail");
            }
            // Cleared after the step finishes, whether it passed, failed or was stopped.
            m_bRun = false;
        }
        /// <summary>
        /// Enables/disables settings as requested by test step
        /// </summary>
        private bool Prepare4Test()
        {
            // Indexes m_iStep without a range check, so RunStep must be called with a valid step
            // index.
            ScannerTestStep step = m_Steps[m_iStep];
            m_Parent.CallbackStatus("Prepare4Test...");
            // Each tri-state option is applied only when it is Checked or Unchecked; Indeterminate
            // leaves that scanner setting alone. The checks run in a fixed order and stop at the
            // first setting DemoApplication rejects, so later settings stay unchanged.
            if (step.AutoTrigger != CheckState.Indeterminate)
            {
                if (!m_DemoApp.AutoTriggerEnabled(step.AutoTrigger == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            if (step.DocumentDetect != CheckState.Indeterminate)
            {
                if (!m_DemoApp.DocumentDetectEnabled(step.DocumentDetect == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            if (step.ContactlessChipRead != CheckState.Indeterminate)
            {
                if (!m_DemoApp.ContactlessChipReadEnabled(step.ContactlessChipRead == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            if (step.Duplex != CheckState.Indeterminate)
            {
                if (!m_DemoApp.DuplexEnabled(step.Duplex == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            if (step.OrientationCorrection != CheckState.Indeterminate)
            {
                if (!m_DemoApp.OrientationCorrectionEnabled(step.OrientationCorrection == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            if (step.PresentationCorrection != CheckState.Indeterminate)
            {
                if (!m_DemoApp.PresentationCorrectionEnabled(step.PresentationCorrection == CheckState.Checked ? true : false))
                {
                    return false;
                }
            }
            return true;
        }

        private void RunStep()
        {
            // Runs the step's function RequestedLoops times, and each pass records its own pass or
            // fail on the step, so the last completed loop sets the final status. A RequestedLoops
            // of zero or less runs nothing, and the step stays ScannerTesting.
            ScannerTestStep step = m_Steps[m_iStep];
            step.LoopIndex = 0;
            while (step.LoopIndex < step.RequestedLoops && m_bRun)
            {
                // The four special functions have their own handlers; all others go to DoRunStep,
                // which switches on the function again.
                switch (step.Function)
                {
                    case enTestFunctions.Connect_Scanner:
                        Connect_Scanner();
                        break;
                    case enTestFunctions.Restart_Service:
                        Restart_Service();
                        break;
                    case enTestFunctions.Execute_External:
                        Execute_External();
                        break;
                    case enTestFunctions.User_Operation:
                        User_Operation();
                        break;
                    default:
                        DoRunStep();
                        break;
                }
                // In case of more then 1 loop, wait between loops
                if (step.RequestedLoops > 1)
                {
                    // The delay runs only between loops, not after the last one: with 3 loops and
                    // LoopDelaySeconds 5, waits follow loops 0 and 1, about 10 seconds in total.
                    if (step.LoopIndex < step.RequestedLoops - 1)
                    {
                        int iSec = 0;
                        while (iSec < step.LoopDelaySeconds)
                        {
                            // Sleeping in one-second slices with DoEvents keeps the window
                            // responsive and lets Stop end the wait within about a second;
                            // returning here leaves LoopIndex unincremented.
                            Application.DoEvents();
                            if (!m_bRun)
                            {
                                return;
                            }
                            System.Threading.Thread.Sleep(1000);
                            iSec++;
                        }
                        GC.Collect();
                    }
                }
                step.LoopIndex++;
            }
        }

        private void Connect_Scanner()
        {
            ScannerTestStep step = m_Steps[m_iStep];
            // Polls every 500 ms until DemoApplication reports the named scanner as connected or
            // the run is stopped. There is no timeout, and a stopped wait sets no status here;
            // Stop marks the step canceled.
            bool verifyScanner = true;
            string strStatus = string.Format("Please connect {0}.", ScannerName);
            m_Parent.CallbackStatus(strStatus);
            while (verifyScanner && m_bRun)
            {
                if (m_DemoApp.IsScannerConnected(ScannerName))
                {
                    verifyScanner = false;
                    SetStepStatus(m_iStep, enTestStatus.ScannerTestPass, false);
                    strStatus = string.Format("Verify scanner pass, {0} connected.", ScannerName);
                    m_Parent.CallbackStatus(strStatus);
                }
                else
                {
                    System.Threading.Thread.Sleep(500);
                }
                // Lets window messages be handled between polls.
                Application.DoEvents();
            }
        }

        private void Restart_Service()
        {
            ScannerTestStep step = m_Steps[m_iStep];
            string strStatus = string.Format("{0}...", step.Function);
            m_Parent.CallbackStatus(strStatus);
            // A failed restart request fails the step at once; otherwise the step passes only
            // after the platform reports Ready.
            bool fResult = m_DemoApp.RestartService();
            if (fResult)
            {
                fResult = false;
                // Polls every 500 ms with no timeout until the platform is Ready or m_bRun is
                // cleared; a stopped wait sets no status here.
                while (m_bRun)
                {
                    if (m_DemoApp.GetPlatformState() == SDK.PlatformState.Ready)
                    {
                        fResult = true;
                        SetStepStatus(m_iStep, enTestStatus.ScannerTestPass, false);
                        strStatus = string.Format("{0} pass", step.Function);
                        m_Parent.CallbackStatus(strStatus);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                    if (fResult)
                    {
                        break;
                    }
                }
            }
            else
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestFail, false);
                strStatus = string.Format("{0} fail", step.Function);
                m_Parent.CallbackStatus(strStatus);
            }
        }
        private void User_Operation()
        {
            // Passes at once without any device call; with ShouldFail checked, SetStepStatus
            // records it as fail.
            ScannerTestStep step = m_Steps[m_iStep];
            string strNotification = string.Format("{0} pass", step.Name);
            m_Parent.CallbackStatus(strNotification);
            SetStepStatus(m_iStep, enTestStatus.ScannerTestPass, false);
        }
        private void Execute_External()
        {
            ScannerTestStep step = m_Steps[m_iStep];
            string strStatus = string.Format("{0}...", step.Function);
            m_Parent.CallbackStatus(strStatus);
            bool Status = false;
            // An empty path fails the step without starting anything.
            if (!String.IsNullOrEmpty(step.Path))
            {
                System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
                procInfo.FileName = step.Path;
                try
                {
                    // Waits for the started program to end. The step passes once it has exited,
                    // whatever its exit code, and fails if starting or waiting throws.
                    using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(procInfo))
                    {
                        proc.WaitForExit();
                        int ExitCode = proc.ExitCode;
                        Status = true;
                    }
                }
                catch (Exception)
                {
                    Status = false;
                }
            }
            if (Status)
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestPass, false);
                strStatus = string.Format("{0} pass", step.Function);
                m_Parent.CallbackStatus(strStatus);
            }
            else
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestFail, false);
                strStatus = string.Format("{0} fail", step.Function);
                m_Parent.CallbackStatus(strStatus);
            }
        }
        private bool TriggerFolderSamples(String foldername, int delaySeconds)
        {

            // Fails unless the platform is ready and the folder exists.
            if (m_DemoApp.IsPlatformStateReady() && !String.IsNullOrEmpty(foldername) && System.IO.Directory.Exists(foldername))
            {
                var directory = new System.IO.DirectoryInfo(foldername);
                // Files are sent in name order; an empty folder sends nothing and returns true.
                System.IO.FileInfo[] files = directory.GetFiles().OrderBy(x => x.Name).ToArray();
                int i = 0;
                int N = files.Count();
                foreach (System.IO.FileInfo file in files)
                {
                    // Stops at the first file the platform refuses and returns false.
                    if (!m_DemoApp.TriggerSampleFile(file.FullName))
                    {
                        return false;
                    }
                    i++;
                    // The delay is only between files: 3 files with delaySeconds 2 wait after the
                    // first and second, about 4 seconds, and stopping during a wait returns false.
                    if (i < N)
                    {
                        int iSec = 0;
                        while (iSec < delaySeconds)
                        {
                            Application.DoEvents();
                            if (!m_bRun)
                            {
                                return false;
                            }
                            System.Threading.Thread.Sleep(1000);
                            iSec++;
                        }
                        GC.Collect();
                    }
                }
                return true;
            }
            return false;
        }
        private void DoRunStep()
        {
            // Maps each remaining function to one DemoApplication call whose boolean result
            // becomes pass or fail; a function not listed in this switch leaves Status false and
            // fails.
            ScannerTestStep step = m_Steps[m_iStep];
            string strStatus = string.Format("{0}...", step.Function);
            m_Parent.CallbackStatus(strStatus);
            bool Status = false;
            switch (step.Function)
            {
                case enTestFunctions.Save_Sample:
                    Status = m_DemoApp.SaveSample(step.Path);
                    break;
                case enTestFunctions.Load_Sample:
                    Status = m_DemoApp.LoadSample(step.Path);
                    break;
                case enTestFunctions.Trigger_Sample:
                    Status = m_DemoApp.TriggerSample(step.Path);
                    break;
                case enTestFunctions.Session_Open:
                    Status = m_DemoApp.SessionOpen(true);
                    break;
                case enTestFunctions.Session_Close:
                    Status = m_DemoApp.SessionOpen(false);
                    break;
                case enTestFunctions.Stop_Service:
                    Status = m_DemoApp.StopService();
                    break;
                case enTestFunctions.Cancel_Document:
                    Status = m_DemoApp.CancelDocument();
                    break;
                case enTestFunctions.Reset_Device:
                    Status = m_DemoApp.ResetDevice(ScannerName);
                    break;
                case enTestFunctions.Scan_Unknown_Document:
                    Status = m_DemoApp.ScanUnknown(ScannerName);
                    break;
                case enTestFunctions.Trigger_Now_Document:
                    Status = m_DemoApp.TriggerNow(ScannerName);
                    break;
                case enTestFunctions.Reset_UI:
                    Status = m_DemoApp.ResetUI();
                    break;
                case enTestFunctions.View_English:
                case enTestFunctions.View_Spanish:
                    // The language index is the function's offset from View_English in the enum,
                    // so View_English gives 0.
                    Status = m_DemoApp.ViewLanguage((int)step.Function-(int)enTestFunctions.View_English);
                    break;
                case enTestFunctions.Select_Biographic_Tab:
                case enTestFunctions.Select_Fields_Tab:
                case enTestFunctions.Select_Regions_Tab:
                case enTestFunctions.Select_Authentications_Tab:
                case enTestFunctions.Select_DocumentInfo_Tab:
                case enTestFunctions.Select_Events_Tab:
                case enTestFunctions.Select_Images_Tab:
                    // The tab index is likewise the function's offset from Select_Biographic_Tab
                    // in the enum.
                    Status = m_DemoApp.SelectTab((int)step.Function-(int)enTestFunctions.Select_Biographic_Tab);
                    break;
                case enTestFunctions.Export_Tab_Data:
                    Status = m_DemoApp.ExportTabData(step.Path);
                    break;
                case enTestFunctions.Trigger_Folder_Samples:
                    // Uses StepDelaySeconds as the wait between files, separate from
                    // LoopDelaySeconds, which is used between loops.
                    Status = TriggerFolderSamples(step.Path, step.StepDelaySeconds);
                    break;
            }
            if (Status)
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestPass, false);
                strStatus = string.Format("{0} pass", step.Function);
                m_Parent.CallbackStatus(strStatus);
            }
            else
            {
                SetStepStatus(m_iStep, enTestStatus.ScannerTestFail, false);
                strStatus = string.Format("{0} fail", step.Function);
                m_Parent.CallbackStatus(strStatus);
            }
        }
    }

    /// <summary>
    /// Collection of scanner tests with unique ScannerName values, plus a one-step clipboard and a
    /// whole-list clipboard, and the text file format that stores them.
    /// </summary>
    public class ScannersTestList
    {
        // Members
        //  
        private List<ScannerTest> m_Scanners = new List<ScannerTest>();
        /// <summary>
        /// Null until the first ClipScannerStep; PasteScannerStep does nothing before then.
        /// </summary>
        private ScannerTestStep m_clipStep;
        /// <summary>
        /// Holds copies of a whole step list between ClipScannerSteps and PasteScannerSteps. It
        /// starts empty, so pasting before any clip just clears the destination.
        /// </summary>
        private ScannerTest m_clipScanner = new ScannerTest();

        // Properties
        //  
        public List<ScannerTest> Scanners
        {
            get { return m_Scanners; }
        }
        public ScannerTestStep ClipStep
        {
            get { return m_clipStep; }
        }

        //
        // Public methods
        //
        public ScannersTestList()
        {
        }
        /// <summary>
        /// Removes all scanner tests
        /// </summary>
        public void Clear()
        {
            m_Scanners.Clear();
        }
        /// <summary>
        /// Restarts all scanner tests
        /// </summary>
        public void Restart()
        {
            // Resets every scanner's status and remark and all of its steps.
            foreach (ScannerTest scanner in m_Scanners)
            {
                scanner.Restart();
            }
        }
        /// <summary>
        /// Stops all scanner tests
        /// </summary>
        public void Stop()
        {
            foreach (ScannerTest scanner in m_Scanners)
            {
                // Has an effect only on a scanner whose RunStep is in progress.
                scanner.Stop();
            }
        }
        
        /// <summary>
        /// Adds a new scanner for test
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public bool AddScanner(ScannerTest scanner)
        {
            // Names are compared exactly and case-sensitively; a duplicate is not added, and false
            // is returned.
            bool s = m_Scanners.Any(a => a.ScannerName == scanner.ScannerName);
            if (!s)
            {
                m_Scanners.Add(scanner);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns scanner test by scanner name
        /// </summary>
        /// <param name="scannerName"></param>
        /// <returns></returns>
        public ScannerTest GetScannerByName(string scannerName)
        {
            // Returns the first match or null.
            var s = m_Scanners.Where(a => a.ScannerName == scannerName);
            if (s.Count() > 0)
            {
                return s.First();
            }
            return null;
        }
        /// <summary>
        /// Remove a scanner test at the specified position
        /// </summary>
        /// <param name="iScanner"></param>
        public void RemoveAt(int iScanner)
        {
            if(iScanner >= 0 && iScanner < m_Scanners.Count)
            {
                m_Scanners.RemoveAt(iScanner);
            }
        }
        /// <summary>
        /// Move a scanner test up the list
        /// </summary>
        /// <param name="iScanner"></param>
        public void MoveScannerUp(int iScanner)
        {
            // Same swap rules as MoveStepUp, applied to scanners.
            if (iScanner > 0 && iScanner < m_Scanners.Count)
            {
                ScannerTest tmp = m_Scanners[iScanner-1];
                m_Scanners[iScanner-1] = m_Scanners[iScanner];
                m_Scanners[iScanner] = tmp;
            }
        }
        /// <summary>
        /// Move a scanner test down the list
        /// </summary>
        /// <param name="iScanner"></param>
        public void MoveScannerDown(int iScanner)
        {
            // Same swap rules as MoveStepDown, applied to scanners.
            if (iScanner >= 0 && iScanner < m_Scanners.Count - 1)
            {
                ScannerTest tmp = m_Scanners[iScanner];
                m_Scanners[iScanner] = m_Scanners[iScanner + 1];
                m_Scanners[iScanner + 1] = tmp;
            }
        }
        /// <summary>
        /// Copy scanner step
        /// </summary>
        /// <param name="scanner"></param>
        /// <param name="iStep"></param>
        public void ClipScannerStep(ScannerTest scanner, int iStep)
        {
            // An out-of-range index leaves the clipboard unchanged.
            if (iStep >= 0 && iStep < scanner.Steps.Count)
            {
                // The clipboard object is created once and then overwritten in place by Copy on
                // later clips.
                if (m_clipStep == null)
                {
                    m_clipStep = new ScannerTestStep();
                }
                m_clipStep.Copy(scanner.Steps[iStep]);
            }
        }
        /// <summary>
        /// Paste scanner step
        /// </summary>
        /// <param name="dstScanner"></param>
        public void PasteScannerStep(ScannerTest dstScanner)
        {
            if (m_clipStep != null)
            {
                // Each paste builds a new step object, so the pasted step and the clipboard are
                // separate objects, and repeated pastes append separate steps to the end.
                ScannerTestStep newStep = new ScannerTestStep();
                newStep.Copy(m_clipStep);
                dstScanner.AddStep(newStep);
            }
        }
        /// <summary>
        /// Copy scanner steps
        /// </summary>
        /// <param name="scanner"></param>
        public void ClipScannerSteps(ScannerTest scanner)
        {
            CopyPasteScannerSteps(scanner, m_clipScanner);
        }
        /// <summary>
        /// Paste scanner steps
        /// </summary>
        /// <param name="dstScanner"></param>
        public void PasteScannerSteps(ScannerTest dstScanner)
        {
            CopyPasteScannerSteps(m_clipScanner, dstScanner);
        }

        /// <summary>
        /// Copy & Paste scanner steps
        /// </summary>
        /// <param name="srcScanner"></param>
        /// <param name="dstScanner"></param>
        private void CopyPasteScannerSteps(ScannerTest srcScanner, ScannerTest dstScanner)
        {
            // Replaces rather than appends: the destination's steps are cleared and it is
            // restarted (status, remark, step index 0) before each source step is copied into a
            // new object.
            dstScanner.Clear();
            dstScanner.Restart();
            foreach (ScannerTestStep srcStep in srcScanner.Steps)
            {
                ScannerTestStep dstStep = new ScannerTestStep();
                dstStep.Copy(srcStep);
                dstScanner.AddStep(dstStep);
            }
        }
        public bool WriteTestFile(string strFileName)
        {
            try
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(strFileName);

                // Writes a Version header, then for each scanner a Scanner line with name, status,
                // step index and remark, followed by one Step line per step. Enum and CheckState
                // values are stored as integers, separated by comma and space.
                string strLine = string.Format("Version 1.0");
                sw.WriteLine(strLine);

                foreach (var scanner in m_Scanners)
                {
                    // The remark passes through Prepare4Write, so its commas and line breaks
                    // cannot split the record.
                    strLine = string.Format("Scanner, {0}, {1}, {2}, {3}",
                        scanner.ScannerName, Convert.ToInt32(scanner.Status), scanner.Step, Prepare4Write(scanner.Remark));
                    sw.WriteLine(strLine);
                    foreach (var step in scanner.Steps)
                    {
                        // Field order must match the 16-field branch of ReadTestFile: function,
                        // status, loops, loop delay, step delay, ShouldFail, six settings, name,
                        // path, remark.
                        strLine = string.Format("Step, {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}",
                            Convert.ToInt32(step.Function), Convert.ToInt32(step.Status), step.RequestedLoops, step.LoopDelaySeconds, 
                            step.StepDelaySeconds, Convert.ToInt32(step.ShouldFail), 
                            Convert.ToInt32(step.AutoTrigger), Convert.ToInt32(step.DocumentDetect), 
                            Convert.ToInt32(step.ContactlessChipRead), Convert.ToInt32(step.Duplex), Convert.ToInt32(step.OrientationCorrection), 
                            Convert.ToInt32(step.PresentationCorrection), Prepare4Write(step.Name), Prepare4Write(step.Path), Prepare4Write(step.Remark));
                        sw.WriteLine(strLine);
                    }
                }

                sw.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any I/O error is shown in a message box and reported as false.
                MessageBox.Show("An error occured writing test file!" + "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }
        public bool ReadTestFile(string strFileName)
        {
            string strError = "";
            int iLine = 0;
            System.IO.StreamReader sr = null;
            ScannerTest scanner = null;
            ScannerTestStep ts = null;
            try
            {
                sr = new System.IO.StreamReader(strFileName);
                // The current list is cleared before parsing, so a failed read keeps only the
                // scanners read before the error.
                Clear();

                string strLine = sr.ReadLine();
                if (strLine != null)
                {
                    iLine++;
                    // Only the Version prefix is checked, not the number after it. An empty file
                    // skips this and the loop, and returns true with an empty list.
                    if (!strLine.StartsWith("Version"))
                    {
                        strError = "Version header is missing";
                        return false;
                    }
                }
                while (strLine != null)
                {
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        iLine++;
                        
                        // Split on commas only; numeric fields keep their leading space, which
                        // Convert.ToInt32 accepts, while text fields are trimmed.
                        string[] fields = strLine.Split(',');
                        if (strLine.StartsWith("Scanner"))
                        {
                            // The Scanner tag plus name, status, step and remark need at least 5
                            // fields; any extra fields are ignored.
                            if (fields.Count() < 5)
                            {
                                strError = string.Format("Format error at line {0}", iLine);
                                return false;
                            }
                            int iField = 1;
                            scanner = new ScannerTest();
                            scanner.ScannerName = fields[iField++].Trim();
                            scanner.Status = (enTestStatus)Convert.ToInt32(fields[iField++]);
                            scanner.Step = Convert.ToInt32(fields[iField++]);
                            scanner.Remark = fields[iField++].Trim();
                            scanner.Remark = Prepare4Show(scanner.Remark);

                            AddScanner(scanner);
                        }
                        else if (strLine.StartsWith("Step"))
                        {
                            // Step lines before the first Scanner line are skipped without error.
                            if (scanner != null)
                            {
                                // Fewer than 15 fields is an error. Exactly 15 are read without
                                // setting StepDelaySeconds, and 16 or more use the layout
                                // WriteTestFile produces.
                                if (fields.Count() < 15)
                                {
                                    strError = string.Format("Format error at line {0}", iLine);
                                    return false;
                                }
                                if (fields.Count() == 15)
                                {
                                    int iField = 1;
                                    ts = new ScannerTestStep();
                                    ts.Function = (enTestFunctions)Convert.ToInt32(fields[iField++]);
                                    ts.Status = (enTestStatus)Convert.ToInt32(fields[iField++]);
                                    ts.RequestedLoops = Convert.ToInt32(fields[iField++]);
                                    ts.LoopDelaySeconds = Convert.ToInt32(fields[iField++]);
                                    ts.ShouldFail = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.AutoTrigger = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.DocumentDetect = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.ContactlessChipRead = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.Duplex = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.OrientationCorrection = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.PresentationCorrection = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.Name = fields[iField++].Trim();
                                    ts.Path = fields[iField++].Trim();
                                    ts.Remark = fields[iField++].Trim();
                                    ts.Remark = Prepare4Show(ts.Remark);

                                    scanner.AddStep(ts);
                                }
                                else
                                {
                                    int iField = 1;
                                    ts = new ScannerTestStep();
                                    ts.Function = (enTestFunctions)Convert.ToInt32(fields[iField++]);
                                    ts.Status = (enTestStatus)Convert.ToInt32(fields[iField++]);
                                    ts.RequestedLoops = Convert.ToInt32(fields[iField++]);
                                    ts.LoopDelaySeconds = Convert.ToInt32(fields[iField++]);
                                    ts.StepDelaySeconds = Convert.ToInt32(fields[iField++]);
                                    ts.ShouldFail = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.AutoTrigger = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.DocumentDetect = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.ContactlessChipRead = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.Duplex = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.OrientationCorrection = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.PresentationCorrection = (CheckState)Convert.ToInt32(fields[iField++]);
                                    ts.Name = fields[iField++].Trim();
                                    ts.Path = fields[iField++].Trim();
                                    ts.Remark = fields[iField++].Trim();
                                    ts.Remark = Prepare4Show(ts.Remark);

                                    scanner.AddStep(ts);
                                }
                            }
                        }
                        else
                        {
                            // Any line that starts with neither Scanner nor Step, including a
                            // blank line, ends the read with a format error.
                            strError = string.Format("Format error at line {0}", iLine);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strError = string.Format(" {0}, at line {1}", ex.Message.TrimEnd(new char[] { '.' }), iLine);
            }
            finally
            {
                // The finally block also runs for the early returns inside try, so those format
                // errors are shown here too and the reader is closed.
                if (!String.IsNullOrEmpty(strError))
                {
                    MessageBox.Show("An error occured reading test file!" + "\n\n" + strError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (sr != null)
                {
                    sr.Close();
                }
            }
            if (!String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Escapes text for the comma-separated file: commas become semicolons and CRLF becomes
        /// &lt;&gt;, so "a,b\r\nc" is written as "a;b&lt;&gt;c".
        /// </summary>
        string Prepare4Write(string str)
        {
            return str.Replace(',', ';').Replace("\r\n", "<>");
        }
        /// <summary>
        /// Reverses only the line-break escape: "a;b&lt;&gt;c" becomes "a;b\r\nc", and the
        /// semicolon stays.
        /// </summary>
        string Prepare4Show(string str)
        {
            return str.Replace("<>", "\r\n");
        }
    }
}
