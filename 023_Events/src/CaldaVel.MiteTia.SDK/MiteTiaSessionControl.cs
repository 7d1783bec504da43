using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK
{
   /// <summary>
   /// The MiteTia Server session control.
   /// </summary>
   internal class MiteTiaSessionControl : Control, IMiteTiaSession
   {
      /// <summary>
      /// Start of the range Windows reserves for messages private to a window class.
      /// </summary>
      const int WM_USER = 0x0400; 
      /// <summary>
      /// A private window message in the application range: WM_USER + 1 = 0x0400 + 1 = 0x0401. Only
      /// WndProc in this class acts on it.
      /// </summary>
      const int WM_MITETIA_SERVICE_QUEUE = WM_USER + 1;

      /// <summary>
      /// PostMessage queues the message and returns at once; it does not wait for WndProc. A false
      /// return means the message was not queued.
      /// </summary>
      [DllImport("user32.dll")]
      // Post a message to another application's message queue
      private static extern bool PostMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, IntPtr lParam);

      /// <summary>
      /// The MiteTiaSessionBase that interfaces with the Service.
      /// </summary>
      MiteTiaSessionBase m_Base = new MiteTiaSessionBase();

      /// <summary>
      /// Default constructor.
      /// </summary>
      public MiteTiaSessionControl() 
         : base()
      {
         // This subscription is the only link from m_Base's event queue to this control. Each
         // OnEnqueueEvent posts a window message, and WndProc then drains the queue.
         m_Base.OnEnqueueEvent += new EventHandler(OnEnqueueEvent);
      }

      /// <summary>
      /// Destructor
      /// </summary>
      ~MiteTiaSessionControl()
      {
         // The null check stops a second release when Dispose(true) has already cleared m_Base.
         if (m_Base != null)
         {
            m_Base.Dispose();
         }
         m_Base = null;
      }
        
      /// <summary>
      /// IDisposable Standard Implementation for inherited types.
      /// </summary>
      /// <param name="disposing"></param>
      protected override void Dispose(bool disposing)
      {
         // m_Base is released only on the disposing path. base.Dispose runs last so the window is
         // torn down after m_Base.
         if (disposing)
         {
            if (m_Base != null)
            {
               m_Base.Dispose();
            }
            // After disposal m_Base is null, so any later member call on this control dereferences
            // null.
            m_Base = null;
         }
         // Finally
         base.Dispose(disposing);
      }

      /// <summary>
      /// This method will start the MiteTia Server Service.
      /// If the service is already start then this method does 
      /// nothing. 
      /// </summary>
      /// <exception cref="CaldaVel.MiteTia.SDK.MiteTiaException">Thrown if an unhandle exception occurs.</exception>
      public void StartService()
      {
         // Every service and session call forwards to m_Base with no checks here. Any
         // MiteTiaException comes from m_Base.
         m_Base.StartService();
      }

      /// <summary>
      /// This method stops the MiteTia Server Service.
      /// </summary>
      /// <exception cref="CaldaVel.MiteTia.SDK.MiteTiaException">Thrown if an unhandle exception occurs.</exception>
      public void StopService()
      {
         m_Base.StopService();
      }

      /// <summary>
      /// This method restarts the MiteTia Server Service.
      /// The method will free up the connection if the control
      /// is connected then stop and start the service.
      /// </summary>
      /// <exception cref="CaldaVel.MiteTia.SDK.MiteTiaException">Thrown if an unhandle exception occurs.</exception>
      public void RestartService()
      {
         m_Base.RestartService();
      }

      /// <summary>
      /// Open a session with MiteTia Server Service.
      /// As the time to open the service varies, it is best
      /// to call the Open Method at the program startup.
      /// </summary>
      /// <exception cref="CaldaVel.MiteTia.SDK.MiteTiaException">Thrown if an unable to open the session.</exception>
      public void Open()
      {
         // Open forwards to m_Base; no state is kept in this control.
         m_Base.Open();
      }

      /// <summary>
      /// Close a session with MiteTia Server Sevice. 
      /// This will invalidate the connection ID and clear the object model.
      /// </summary>
      public void Close()
      {
         m_Base.Close();
      }

      /// <summary>
      /// This method has been deprecated.  
      /// The Open method should be used in its place.
      /// </summary>
      [Obsolete("This method has been deprecated.  The Open method should be used in its place.", true)]
      public void Connect()
      {
         // Obsolete with error set to true: any new source that references this member fails to
         // compile.
         Open();
      }

      /// <summary>
      /// This method has been deprecated.  
      /// The Close method should be used in its place.
      /// </summary>
      [Obsolete("This method has been deprecated.  The Close method should be used in its place.", true)]
      public void Disconnect()
      {
         Close();
      }

      /// <summary>
      /// Property to indicate whether a session is open. 
      /// </summary>
      public bool IsConnected
      {
         // Read directly from m_Base each time, so the value reflects the session as m_Base
         // currently sees it.
         get { return m_Base.IsConnected; }
      }

      /// <summary>
      /// Property to indicate the current state of the MiteTia platform.
      /// One of three states can be returned:
      ///       Ready     
      ///       Busy      
      ///       Flipping  
      /// </summary>
      public PlatformState PlatformStatus
      {
         get
         {
            return m_Base.PlatformStatus;
         }
      }

      /// <summary>
      /// AutoDispose causes the control to automatically call the
      /// Dispose() method when the control is not being used after a 
      /// period of time. This is useful for client applications that
      /// only need to use MiteTia peirodically. 
      /// NOTE: You must call Open() before performing any
      ///       MiteTia operations.
      /// Default : False.
      /// </summary>
      public bool AutoDispose
      { 
         get 
         {
            // Stored only in m_Base; this control keeps no copy of the setting.
            return m_Base.AutoDispose;
         }
         set
         {
            m_Base.AutoDispose = value;
         }
      }

      /// <summary>
      /// This property has been deprecated. This functionality is no longer supported.
      /// </summary>
      [Obsolete("This property has been deprecated.  This functionality is no longer supported.", true)]
      [System.ComponentModel.Browsable(false)]
      public int PlatformListenerPort
      {
         get
         {
            // Obsolete as an error and hidden from the designer; both accessors still forward to
            // m_Base.
            return m_Base.PlatformListenerPort;
         }
         set
         {
            m_Base.PlatformListenerPort = value;
         }
      }

      /// <summary>
      /// Reset (reboot) the specified reader.
      /// </summary>
      /// <param name="deviceName"></param>
      public void ResetDevice(string deviceName)
      {
         m_Base.ResetDevice(deviceName);
      }

      /// <summary>
      /// Method to force the attached Reader into new document mode.
      /// After the Reader has read and processed the document the 
      /// Events for the document will be raised.
      /// If not in the correct state then will throw an error.
      /// </summary>
      public void TriggerNewDocument()
      {
         m_Base.TriggerNewDocument();
      }

      /// <summary>
      /// This method is used to emulate the reading of a document with the reader.
      /// Create a the stream of the information for the document.  The stream is normally
      /// generated by a document that has been persisted as a zip file.
      /// 
      /// The DocumentLoadFromSample events will be raised when the document is loaded and
      /// will correspond to the additional image, regions, alerts, and fields loaded on the document.
      /// </summary>
      /// <param name="stream">The input file stream.</param>
      /// <returns></returns>
      public void TriggerNewDocumentFromSample(Stream stream)
      {
         // The stream is passed to m_Base unchanged; this control neither reads nor closes it.
         m_Base.TriggerNewDocumentFromSample(stream);
      }

      /// <summary>
      /// This method is used to load the documrnt image in the reader.
      /// Create a the stream of the information for the document. The stream is normally
      /// generated by a document that has been persisted as a zip file.
      ///
      /// Returns the loaded document if successful otherwise will through.
      /// </summary>
      /// <param name="stream">The input file stream.</param>
      /// <returns></returns>
      public CaldaVel.MiteTia.SDK.TransactionDocument.Document LoadDocumentFromSample(Stream stream)
      {
         // Returns whatever m_Base returns; this control does not hold on to the document.
         return m_Base.LoadDocumentFromSample(stream);
      }

      /// <summary>
      /// There are transaction modes that a supported and exposed.
      /// The Transaction mode needs to be set in TransactionMode property before calling this method
      /// Once method has been called and a New Transaction has been created.
      /// The Current Transaction can be accessed. 
      /// </summary>
      public void NewTransaction()
      {
         // Per the summary, TransactionMode must be set before this call; the mode is read inside
         // m_Base.
         m_Base.NewTransaction();
      }

      /// <summary>
      /// Method to cancel the current document that has been processed by the MiteTia platform.  
      /// No further work will be done on the document.  
      /// This method should be called only when the Document is not in a flipping state or a DocumentError 
      /// was encountered.
      /// </summary>
      public void CancelDocument()
      {
         m_Base.CancelDocument();
      }

      /// <summary>
      /// Method to cancel the Document Flip.  To continue processing the same document anothe
      /// side then call the CancelDocumentFlip method will and not send to Finalize next.
      /// This method should be called only when PlatformStatus is DocumentFlip in DocumentFlip
      /// event.
      /// </summary>
      public void CancelDocumentFlip()
      {
         // Per the summary, valid only while PlatformStatus is DocumentFlip.
         m_Base.CancelDocumentFlip();
      }

      /// <summary>
      /// This method should be called when flipping a document to the other side.
      /// This method should be called only when PlatformStatus is DocumentFlip in DocumentFlip event.
      /// </summary>
      public void ContinueDocument()
      {
         // Per the summary, valid only while PlatformStatus is DocumentFlip.
         m_Base.ContinueDocument();
      }

      /// <summary>
      /// Contact-less chip read enabled.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public bool ContactlessChipReadEnabled
      {
         get
         {
            // Browsable(false) keeps this property out of the designer's property grid. The
            // control keeps no copy; every read and write goes to m_Base.
            return m_Base.ContactlessChipReadEnabled;
         }
         set
         {
            m_Base.ContactlessChipReadEnabled = value;
         }
      }

      /// <summary>
      /// Reader document trigger mode.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public DocumentTriggerType DocumentTriggerMode
      {
         get
         {
            return m_Base.DocumentTriggerMode;
         }
         set
         {
            m_Base.DocumentTriggerMode = value;
         }
      }

      /// <summary>
      /// Reader document detect enabled.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public bool DocumentDetectEnabled
      {
         get
         {
            return m_Base.DocumentDetectEnabled;
         }
         set
         {
            m_Base.DocumentDetectEnabled = value;
         }
      }

      /// <summary>
      /// Mode for the transaction to operate in.  After a transaction has been completed
      /// then next one will operate in the same mode.
      /// As of 5.0 only SingleDocumentTransaction are supported.
      /// The MultipleDocumentTransaction is no longer supported and will be removed.  
      /// </summary>
      [Obsolete("This member is obsolete as only SingleDocumentTransactions mode type is supported.")]
      [System.ComponentModel.Browsable(false)]
      public TransactionModeType TransactionMode
      {
         get
         {
            // Obsolete without the error flag, so a use produces only a compiler warning. The
            // value is stored and kept in m_Base.
            return m_Base.TransactionMode;
         }
         set
         {
            m_Base.TransactionMode = value;
         }
      }

      /// <summary>
      /// Authentication Sensitivity.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public AuthenticationSensitivityType AuthenticationSensitivity
      {
         get
         {
            return m_Base.AuthenticationSensitivity;
         }
         set
         {
            m_Base.AuthenticationSensitivity = value;
         }
      }

      /// <summary>
      /// Reader duplex mode.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public DuplexModeType DuplexMode
      {
         get
         {
            return m_Base.DuplexMode;
         }
         set
         {
            m_Base.DuplexMode = value;
         }
      }

      /// <summary>
      /// Property to query the staus of the reader. 
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public CaldaVel.MiteTia.SDK.ReaderStatus ReaderStatus
      {
         get
         {
            return m_Base.ReaderStatus;
         }
      }

      /// <summary>
      /// Readr information.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public ReaderInfo ReaderInfo
      {
         get
         {
            return m_Base.ReaderInfo;
         }
      }

      /// <summary>
      /// License information.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      public LicenseInfo LicenseInfo
      {
         get
         {
            return m_Base.LicenseInfo;
         }
      }

      /// <summary>
      /// The current trnasaction in the new transaction state.
      /// </summary>
      public CaldaVel.MiteTia.SDK.TransactionDocument.Transaction CurrentTransaction
      {
         get
         {
            return m_Base.CurrentTransaction;
         }
      }

      /// <summary>
      /// The current document being processed in the Server.
      /// </summary>
      public CaldaVel.MiteTia.SDK.TransactionDocument.Document CurrentDocument
      {
         get
         {
            return m_Base.CurrentDocument;
         }
      }

      /// <summary>
      /// Set the reader access key.
      /// </summary>
      /// <param name="key"></param>
      public void SetReaderAccessKey(string key)
      {
         // The key is passed straight to m_Base. Per the ReaderKeyRequest summary, setting a
         // different key causes a new key request.
         m_Base.SetReaderAccessKey(key);
      }

      /// <summary>
      /// This event has been deprecated.  PlatformStatusChanged event should be used in its place.
      /// </summary>
      [Obsolete("This event has been deprecated.  The PlatformStatusChanged event should be used in its place.", true)]
      public event MiteTiaSessionEventHandler PlatformReady
      {
         add
         {
            // Obsolete as an error; the handler is still attached to m_Base's event of the same
            // name.
            m_Base.PlatformReady += value;
         }
         remove
         {
            m_Base.PlatformReady -= value;
         }
      }

      /// <summary>
      /// This event has been deprecated.  PlatformStatusChanged event should be used in its place.
      /// </summary>
      [Obsolete("This event has been deprecated.  The PlatformStatusChanged event should be used in its place.", true)]
      public event MiteTiaSessionEventHandler PlatformBusy
      {
         add
         {
            m_Base.PlatformBusy += value;
         }
         remove
         {
            m_Base.PlatformBusy -= value;
         }
      }

      /// <summary>
      /// The platform status has changed.
      /// </summary>
      public event PlatformStatusEventHandler PlatformStatusChanged
      {
         add
         {
            // Handlers are stored on m_Base, not on this control. Adding the same delegate twice
            // subscribes it twice, following normal delegate combining.
            m_Base.PlatformStatusChanged += value;
         }
         remove
         {
            m_Base.PlatformStatusChanged -= value;
         }
      }

      /// <summary>
      /// Event to notify when the platform has encountered an error.
      /// The client will need to call the Reset() method.
      /// </summary>
      public event PlatformErrorEventHandler PlatformError
      {
         add
         {
            m_Base.PlatformError += value;
         }
         remove
         {
            m_Base.PlatformError -= value;
         }
      }

      /// <summary>
      /// Event to notify the client that a new document passed to the MiteTia platform. 
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentNew
      {
         add
         {
            m_Base.DocumentNew += value;
         }
         remove
         {
            m_Base.DocumentNew -= value;
         }
      }

      /// <summary>
      /// The document has been classified.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentClassified
      {
         add
         {
            m_Base.DocumentClassified += value;
         }
         remove
         {
            m_Base.DocumentClassified -= value;
         }
      }
        
      /// <summary>
      /// The document has been classified and alos has first size capabilities.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentFirstSideClassified
      {
         add
         {
            m_Base.DocumentFirstSideClassified += value;
         }
         remove
         {
            m_Base.DocumentFirstSideClassified -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when an image has been added to the document.  
      /// The ImageFormat in the EventArgs is set  to RAW.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentImageEventHandler DocumentImageAdded
      {
         add
         {
            m_Base.DocumentImageAdded += value;
         }
         remove
         {
            m_Base.DocumentImageAdded -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when an region has been added to the document.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentRegionEventHandler DocumentRegionAdded
      {
         add
         {
            m_Base.DocumentRegionAdded += value;
         }
         remove
         {
            m_Base.DocumentRegionAdded -= value;
         }
      }

      /// <summary>
      /// Event to nofity the client when a field has been added/changed to the document.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentFieldEventHandler DocumentFieldChanged
      {
         add
         {
            m_Base.DocumentFieldChanged += value;
         }
         remove
         {
            m_Base.DocumentFieldChanged -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when an alert has been added to the document.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentAlertEventHandler DocumentAlertAdded
      {
         add
         {
            m_Base.DocumentAlertAdded += value;
         }
         remove
         {
            m_Base.DocumentAlertAdded -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when the document has completed processing.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentFinalize
      {
         add
         {
            m_Base.DocumentFinalize += value;
         }
         remove
         {
            m_Base.DocumentFinalize -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when the document has been completed.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentComplete
      {
         add
         {
            m_Base.DocumentComplete += value;
         }
         remove
         {
            m_Base.DocumentComplete -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when there has been an error with the document.  
      /// The ould be caused by undercuts (the document was removed too fast) or
      /// for some processing error with the document data.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentError
      {
         add
         {
            m_Base.DocumentError += value;
         }
         remove
         {
            m_Base.DocumentError -= value;
         }
      }

      /// <summary>
      /// Event to notify (signal) the client that the document needs to be flipped, 
      /// requesting the document for the other side to be inserted.
      /// 
      /// This event will be called once after the trailing edge has reached the sensor.  
      /// Then platform state will be set to DocumentFlip.  Once the document has been flipped 
      /// call the ContinueDocument() method to continue the processing.  To cancel 
      /// the document flip call CancelDocumentFlip() will will then set the  platform 
      /// state to Ready.
      /// </summary>
      public event MiteTiaSessionEventHandler DocumentFlip
      {
         add
         {
            // Subscribers here are expected to call ContinueDocument or CancelDocumentFlip in
            // response, as the summary above describes.
            m_Base.DocumentFlip += value;
         }
         remove
         {
            m_Base.DocumentFlip -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when a new Transaction document has been created. 
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.TransactionEventHandler TransactionNew
      {
         add
         {
            m_Base.TransactionNew += value;
         }
         remove
         {
            m_Base.TransactionNew -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when a Transaction document has been completed. 
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.TransactionEventHandler TransactionComplete
      {
         add
         {
            m_Base.TransactionComplete += value;
         }
         remove
         {
            m_Base.TransactionComplete -= value;
         }
      }

      /// <summary>
      /// Event to notify the clients a true document  has been inserted into the Reader and not 
      /// with the ReadNewDocumentFromSample or ReadNewDocumentFromStream trigger methods.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentInserted
      {
         add
         {
            m_Base.ReaderDocumentInserted += value;
         }
         remove
         {
            m_Base.ReaderDocumentInserted -= value;
         }
      }

      /// <summary>
      /// Event to notify the client that a true document has been removed
      /// with the ReadNewDocumentFromSample or ReadNewDocumentFromStream trigger methods.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentRemoved
      {
         add
         {
            m_Base.ReaderDocumentRemoved += value;
         }
         remove
         {
            m_Base.ReaderDocumentRemoved -= value;
         }
      }

      /// <summary>
      /// Event to notify the client that the document may be removed in asynchronous mode.
      /// Asynchnonous mode is not currently supported.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentMayBeRemoved
      {
         add
         {
            m_Base.ReaderDocumentMayBeRemoved += value;
         }
         remove
         {
            m_Base.ReaderDocumentMayBeRemoved -= value;
         }
      }

      /// <summary>
      /// This event has been deprecated.  This functionality is no longer supported.
      /// </summary>
      [Obsolete("This event has been deprecated.  This functionality is no longer supported.", true)]
      public event ReaderLightingChangedEventHandler ReaderLightingChanged
      {
         add
         {
            m_Base.ReaderLightingChanged += value;
         }
         remove
         {
            m_Base.ReaderLightingChanged -= value;
         }
      }

      /// <summary>
      /// Event to notify the client when a reader access key is needed to operate the Reader.  
      /// This will be occur the first time the reader is attached, every 12 hours
      /// or when a SetReaderAccessKey is issued with a different key.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.ReaderKeyRequestEventHandler ReaderKeyRequest
      {
         add
         {
            m_Base.ReaderKeyRequest += value;
         }
         remove
         {
            m_Base.ReaderKeyRequest -= value;
         }
      }

      /// <summary>
      /// Event to notify the clients when the attached Reader status changes.
      /// This event will occur when the device is attached and updated.  When the 
      /// ReaderName in the Event Args are empty all readers.
      /// </summary>
      public event CaldaVel.MiteTia.SDK.Events.ReaderStatusEventHandler ReaderStatusChanged
      {
         add
         {
            m_Base.ReaderStatusChanged += value;
         }
         remove
         {
            m_Base.ReaderStatusChanged -= value;
         }
      }

      /// <summary>
      /// Internal queue handler from the Service
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      internal void OnEnqueueEvent(object sender, EventArgs e)
      {
         // Check to see if the message was posted
         if (!PostMessage(Handle, WM_MITETIA_SERVICE_QUEUE, IntPtr.Zero, IntPtr.Zero))
         {
            // A failed post is only logged. Items already in EventQueue stay there until a later
            // WM_MITETIA_SERVICE_QUEUE message is handled, because nothing else in this class
            // drains the queue.
            ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, "MiteTiaSessionControl: Error posting message");
         }
      }

      /// <summary>
      ///  Windows processing.
      /// </summary>
      /// <param name="m"></param>
      protected override void WndProc(ref System.Windows.Forms.Message m) 
      {  
         switch (m.Msg) 
         {
            // This message only signals that EventQueue may hold items. Its wParam and lParam are
            // always zero and are not read.
            case WM_MITETIA_SERVICE_QUEUE:
               int count;
               // The count is read under the queue's lock and the lock is released before any
               // event is dispatched. Handlers then run with the lock free, so code on another
               // thread that enqueues under the same SyncRoot is not held up while a handler runs.
               lock(m_Base.EventQueue.SyncRoot)
               {
                  count = m_Base.EventQueue.Count;
               }
               // One posted message can drain several events, because count is read again after
               // each dispatch. Events enqueued while a handler runs are handled in the same pass.
               // A later message may then find the queue already empty, and the loop body does not
               // run.
               while (count > 0)
               {
                  try
                  {
                     object o;
                     // The dequeue and the empty check share one lock, so the reset below sees the
                     // count left by this exact dequeue. If the queue is emptied elsewhere after
                     // count was read, Dequeue on an empty queue throws InvalidOperationException.
                     // The catch block below then reads a count of zero and ends the loop.
                     lock (m_Base.EventQueue.SyncRoot)
                     {
                        o = m_Base.EventQueue.Dequeue();
                        // EventSignal is reset only when this dequeue leaves the queue empty.
                        // While any item remains, the signal stays as it was.
                        if (m_Base.EventQueue.Count == 0)
                        {
                           // Queue is empty, reset the event that indicates events are present
                           m_Base.EventSignal.Reset();
                        }
                     }
                     // Check if instance of an event
                     if (o is MiteTiaSessionEventArgs)
                     {
                        // Only MiteTiaSessionEventArgs items are dispatched. DispatchEvent runs
                        // here in WndProc, on the thread that owns this control's window.
                        MiteTiaSessionEventArgs args = (MiteTiaSessionEventArgs) o;
                       
                        // Dispatch the event
                        m_Base.DispatchEvent(args);
                     }
                     else
                     {
                        // Items of any other type have already been dequeued. They are logged and
                        // dropped, not put back.
                        ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, "MiteTiaSessionControl: Ignoring invalid object of type [{0}] in the event queue", o.GetType().ToString());
                     }
                     // The count is read again after dispatch, under the lock, to decide whether
                     // to keep looping. When it reaches zero, EventEmptySignal is set so anything
                     // waiting for the queue to drain can proceed.
                     lock (m_Base.EventQueue.SyncRoot)
                     {
                        count = m_Base.EventQueue.Count;
                        if (count == 0)
                        {
                           m_Base.EventEmptySignal.Set();
                        }
                     }
                  }
                  catch(Exception e)
                  {
                     // An exception from one dispatch is logged and does not end the loop; the
                     // remaining events are still processed. The count is read again and
                     // EventEmptySignal is set here as well. Without this, a throwing handler on
                     // the last event would leave that signal unset.
                     ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, e);
                     lock (m_Base.EventQueue.SyncRoot)
                     {
                        count = m_Base.EventQueue.Count;
                        if (count == 0)
                        {
                           m_Base.EventEmptySignal.Set();
                        }
                     }
                  }
               }
               break;
            default:
               // All other messages must reach the base Control, or normal window behaviour such
               // as painting and handle lifetime would stop working.
               base.WndProc(ref m);
               break;
         }
      }

   }
}
