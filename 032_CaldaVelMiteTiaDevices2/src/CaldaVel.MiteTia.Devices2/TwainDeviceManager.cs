using CaldaVel.Common.Threading;
using System;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Windows form implementation for TWAIN capture device.
    /// </summary>
    internal class FormsTwainMessageHook : CaldaVel.Common.Devices2.Twain.ITwainMessageHook, IMessageFilter
    {
        #region Private Fields

        private TwainWindow _Window;
        private CaldaVel.Common.Devices2.Twain.FilterMessage _FilterMessageCallback;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Forwards the thread's window messages to the TWAIN callback and supplies the handle of
        /// the given window.
        /// </summary>
        public FormsTwainMessageHook(TwainWindow window)
        {
            this._Window = window;
        } // end constructor

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the callback to notify when messages are filtered.
        /// </summary>
        public CaldaVel.Common.Devices2.Twain.FilterMessage FilterMessageCallback
        {
            get
            {
                return this._FilterMessageCallback;
            } // end get

            // The filter is registered only on a change from null to non-null and removed only on
            // a change from non-null to null. Setting a different non-null callback while one is
            // set keeps the first. Message filters apply to the message loop of the thread that
            // adds them.
            set
            {
                if (this._FilterMessageCallback == null && value != null)
                {
                    this._FilterMessageCallback = value;
                    Application.AddMessageFilter(this);
                } // end if

                if (this._FilterMessageCallback != null && value == null)
                {
                    Application.RemoveMessageFilter(this);
                    this._FilterMessageCallback = value;
                } // end if
            } // end set
        } // end FilterMessageCallback

        /// <summary>
        /// Gets the window handle to relay messages to.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                return this._Window.Handle;
            } // end get
        } // end WindowHandle

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Filters windows messages before they are dispatched.
        /// </summary>
        /// <param name="m">A WinForms Message.</param>
        /// <returns>True if message was filtered, false otherwise.</returns>
        public bool PreFilterMessage(ref Message m)
        {
            if (this.FilterMessageCallback != null)
            {
                bool wasProcessed = false;
                this.FilterMessageCallback(m.HWnd, m.Msg, m.WParam, m.LParam, ref wasProcessed);
                return wasProcessed;
            } // end if
            return false;
        } // end PreFilterMessage

        #endregion Public Methods
    } // end class FormsTwainMessageHook

    /// <summary>
    /// Delegate worker that contains a hidden window for services.
    /// </summary>
    internal class FormsWindowedDelegateWorker : WindowedDelegateWorker
    {
        #region Private Fields

        private TwainWindow _Window;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Invoked when the window is to be created.
        /// </summary>
        protected override void CreateWindow()
        {
            this._Window = TwainWindow.Create();
        } // end CreateWindow

        /// <summary>
        /// Invoked when window is to be destroyed.
        /// </summary>
        protected override void DestroyWindow()
        {
            this._Window.Close();
            this._Window = null;
        } // end DestroyWindow

        /// <summary>
        /// Invoked when message queue should be serviced.
        /// </summary>
        protected override void OnServiceMessageQueue()
        {
            // This pumps pending messages on the worker's thread, so TWAIN messages reach the
            // message filter while work is waiting.
            Application.DoEvents();
        } // end OnServiceMessageQueue

        #endregion Protected Methods

        #region Public Properties

        public TwainWindow Window
        {
            get
            {
                return this._Window;
            } // end get
        } // end Window

        #endregion Public Properties
    } // end class FormsWindowedDelegateWorker
} // end namespace
