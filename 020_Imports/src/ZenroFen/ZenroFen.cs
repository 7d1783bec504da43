/*
 * Connects managed code to COM event sources and COM objects. Each event provider subscribes to
 * its container's connection point only when needed: the first handler added looks up the
 * connection point by interface id, and every added handler gets its own sink helper with its own
 * Advise cookie. Removing the last helper unadvises it and releases the connection point. Sink
 * helpers receive the COM callbacks and pass each one to the single delegate they hold. The
 * ComImport classes and interfaces declare extern members whose bodies the runtime's COM interop
 * supplies; they return sizes with raw buffer pointers, flags, strings or further COM objects.
 */
namespace ZenroFen
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;
    using System.Threading;

    /// <summary>
    /// COM calls the interface methods of this class on the connection point.
    /// ClassInterfaceType.None means COM sees only _IRFIDManagerEvents, not a generated class
    /// interface, and FHidden keeps the type out of type-library browsers.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _IRFIDManagerEvents_SinkHelper : _IRFIDManagerEvents
    {
        /// <summary>
        /// Each add method on the provider creates a fresh helper and fills just one of these two
        /// delegates. The other stays null, so that helper ignores the other event.
        /// </summary>
        public _IRFIDManagerEvents_ReadingFinishedEventHandler m_ReadingFinishedDelegate;
        public _IRFIDManagerEvents_SetProgressEventHandler m_SetProgressDelegate;
        /// <summary>
        /// This is the cookie that Advise returned for this helper. The remove methods pass it to
        /// Unadvise so that exactly this subscription is detached.
        /// </summary>
        public int m_dwCookie;

        public void ReadingFinished()
        {
            // The check is needed because the connection point calls every sink method on every
            // advised helper, including helpers created only for SetProgress.
            if (this.m_ReadingFinishedDelegate != null)
            {
                this.m_ReadingFinishedDelegate();
            }
        }

        /// <summary>
        /// state and progress go to the delegate unchanged; no range check or conversion is done
        /// here.
        /// </summary>
        public void SetProgress(tRFIDManagerState state, double progress)
        {
            if (this.m_SetProgressDelegate != null)
            {
                this.m_SetProgressDelegate(state, progress);
            }
        }

        /// <summary>
        /// Only code in this assembly can create helpers, and the provider does so once per
        /// subscription. Each field starts cleared until Advise and the add method set them.
        /// </summary>
        internal _IRFIDManagerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReadingFinishedDelegate = null;
            this.m_SetProgressDelegate = null;
        }
    }

    internal sealed partial class _IRFIDManagerEvents_EventProvider : _IRFIDManagerEvents_Event, IDisposable
    {
        /// <summary>
        /// This holds the COM object given to the constructor. It is used only in Init to find the
        /// connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// The list is null before the first add and after the last remove. That is why the remove
        /// methods test for null before reading Count.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value means no active subscription. Each add method uses null as the signal to
        /// run Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init finds the connection point for the event interface id and starts an empty helper
        /// list. It is only ever called under the provider lock. Because remove clears both fields,
        /// an add that comes after all handlers are gone repeats this lookup.
        /// </summary>
        private void Init()
        {
            IConnectionPoint ppCP = null;
            // The Guid(byte[]) constructor treats the first three groups as little-endian, so
            // these bytes do not appear in the same order as the id's string form. Copy them
            // exactly as written.
            Guid riid = new Guid(new byte[] { 
                0x26, 0xb7, 0x51, 0xe0, 0xa4, 0x15, 0x10, 0x4e, 0x88, 0x44, 0xe0, 0x74, 0x5f, 0xba, 0x67, 0x38
             });
            // A failing HRESULT surfaces as an exception. When that happens m_ConnectionPoint
            // stays null, so the next add tries Init again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Every call makes a separate helper and a separate Advise. Adding the same delegate twice
        /// therefore gives two subscriptions, and the handler runs twice per event until it is
        /// removed twice.
        /// </summary>
        public void add_ReadingFinished(_IRFIDManagerEvents_ReadingFinishedEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                // The lockTaken overload lets the finally block exit the monitor only when it was
                // actually entered. Locking on this serializes all add and remove calls on this
                // provider.
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManagerEvents_SinkHelper item = new _IRFIDManagerEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, the helper is never added to the list, so the list and the
                // connection point stay as they were. The delegate is stored only after Advise
                // returns.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_ReadingFinishedDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes one matching helper, the first whose ReadingFinished delegate Equals the
        /// handler, meaning the same target and method. If nothing matches, or the list is null,
        /// nothing changes and no exception is thrown.
        /// </summary>
        public void remove_ReadingFinished(_IRFIDManagerEvents_ReadingFinishedEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is read before RemoveAt, so count == 1 means the list has just become
                    // empty. For example, with two helpers the first remove sees 2 and keeps the
                    // connection point, and the second sees 1 and releases it.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManagerEvents_SinkHelper helper = (_IRFIDManagerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_ReadingFinishedDelegate != null) && helper.m_ReadingFinishedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // The helper leaves the list before Unadvise runs. If Unadvise throws,
                            // the entry is already gone and the cookie is not tried again.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                // Releasing the connection point and clearing both fields returns
                                // the provider to its unsubscribed state, so the next add calls
                                // Init again.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Returning right after RemoveAt means the loop never goes on with the
                            // stale count or shifted indexes.
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// This follows the same steps as add_ReadingFinished. The helper receives both callbacks
        /// but forwards only SetProgress.
        /// </summary>
        public void add_SetProgress(_IRFIDManagerEvents_SetProgressEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManagerEvents_SinkHelper item = new _IRFIDManagerEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_SetProgressDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Only helpers made by add_SetProgress have a non-null m_SetProgressDelegate, so helpers
        /// for the other event are skipped even though they share the list.
        /// </summary>
        public void remove_SetProgress(_IRFIDManagerEvents_SetProgressEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManagerEvents_SinkHelper helper = (_IRFIDManagerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_SetProgressDelegate != null) && helper.m_SetProgressDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object does not support
        /// IConnectionPointContainer. Nothing is looked up here; the connection point is found only
        /// on the first add.
        /// </summary>
        public _IRFIDManagerEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs the finalization logic explicitly and then suppresses the finalizer, so the GC does
        /// not run that logic a second time.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This is the sink for the four-event interface. As with the other helper, one provider add
    /// fills exactly one delegate, and a callback whose delegate is null is silently ignored.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _IRFIDManager2Events_SinkHelper : _IRFIDManager2Events
    {
        public _IRFIDManager2Events_DataAvailableEventHandler m_DataAvailableDelegate;
        public _IRFIDManager2Events_LogMessageEventHandler m_LogMessageDelegate;
        public _IRFIDManager2Events_ReadingFinishedEventHandler m_ReadingFinishedDelegate;
        public _IRFIDManager2Events_SetProgressEventHandler m_SetProgressDelegate;
        /// <summary>
        /// This cookie is passed to Unadvise when the matching remove method detaches this helper.
        /// </summary>
        public int m_dwCookie;

        public void DataAvailable()
        {
            if (this.m_DataAvailableDelegate != null)
            {
                this.m_DataAvailableDelegate();
            }
        }

        /// <summary>
        /// Passing msg by ref means a handler that assigns msg changes the value seen through this
        /// parameter when LogMessage returns.
        /// </summary>
        public void LogMessage(ref string msg)
        {
            if (this.m_LogMessageDelegate != null)
            {
                this.m_LogMessageDelegate(ref msg);
            }
        }

        public void ReadingFinished()
        {
            if (this.m_ReadingFinishedDelegate != null)
            {
                this.m_ReadingFinishedDelegate();
            }
        }

        /// <summary>
        /// The progress value arrives here as i and reaches the delegate unchanged.
        /// </summary>
        public void SetProgress(tRFIDManagerState state, double i)
        {
            if (this.m_SetProgressDelegate != null)
            {
                this.m_SetProgressDelegate(state, i);
            }
        }

        /// <summary>
        /// Each delegate starts null, so until an add method stores one, the helper ignores every
        /// callback.
        /// </summary>
        internal _IRFIDManager2Events_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReadingFinishedDelegate = null;
            this.m_SetProgressDelegate = null;
            this.m_DataAvailableDelegate = null;
            this.m_LogMessageDelegate = null;
        }
    }

    internal sealed partial class _IRFIDManager2Events_EventProvider : _IRFIDManager2Events_Event, IDisposable
    {
        /// <summary>
        /// This is the COM object given to the constructor. It is read only by Init.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One list holds the helpers for all four events. It is null whenever no subscription is
        /// active.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value means unsubscribed. Every add method runs Init when it finds null here.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init works like the other provider's Init but uses the id of the four-event interface.
        /// The same lock and lifecycle rules apply.
        /// </summary>
        private void Init()
        {
            IConnectionPoint ppCP = null;
            Guid riid = new Guid(new byte[] { 
                0x9f, 0xe1, 0xa6, 0x2e, 0x89, 0xe0, 0xa1, 0x44, 0x81, 0x62, 230, 0xa2, 0x30, 190, 4, 60
             });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Creates and advises a helper that forwards only ReadingFinished, then records it in the
        /// shared list under the provider lock.
        /// </summary>
        public void add_ReadingFinished(_IRFIDManager2Events_ReadingFinishedEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManager2Events_SinkHelper item = new _IRFIDManager2Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_ReadingFinishedDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Only the first helper whose ReadingFinished delegate Equals the handler is unadvised.
        /// Each call undoes one earlier add.
        /// </summary>
        public void remove_ReadingFinished(_IRFIDManager2Events_ReadingFinishedEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManager2Events_SinkHelper helper = (_IRFIDManager2Events_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_ReadingFinishedDelegate != null) && helper.m_ReadingFinishedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same steps as the other add methods. The new helper carries only m_SetProgressDelegate.
        /// </summary>
        public void add_SetProgress(_IRFIDManager2Events_SetProgressEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManager2Events_SinkHelper item = new _IRFIDManager2Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_SetProgressDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Helpers for other events keep this delegate null, so they never match here.
        /// </summary>
        public void remove_SetProgress(_IRFIDManager2Events_SetProgressEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManager2Events_SinkHelper helper = (_IRFIDManager2Events_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_SetProgressDelegate != null) && helper.m_SetProgressDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// DataAvailable subscriptions get their own helper and cookie, just like the other events
        /// on this provider.
        /// </summary>
        public void add_DataAvailable(_IRFIDManager2Events_DataAvailableEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManager2Events_SinkHelper item = new _IRFIDManager2Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_DataAvailableDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one DataAvailable subscription, matched by Delegate.Equals on the handler.
        /// </summary>
        public void remove_DataAvailable(_IRFIDManager2Events_DataAvailableEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    // Because all event kinds share the list, count covers every helper. Removing
                    // the last DataAvailable handler keeps the connection point while, for
                    // example, a LogMessage handler is still registered.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManager2Events_SinkHelper helper = (_IRFIDManager2Events_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_DataAvailableDelegate != null) && helper.m_DataAvailableDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The helper created here forwards LogMessage with its ref string, and every other
        /// callback is ignored.
        /// </summary>
        public void add_LogMessage(_IRFIDManager2Events_LogMessageEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IRFIDManager2Events_SinkHelper item = new _IRFIDManager2Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_LogMessageDelegate = handler;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unadvises the first helper whose LogMessage delegate Equals the handler. The connection
        /// point is released only when that helper was the last of any kind.
        /// </summary>
        public void remove_LogMessage(_IRFIDManager2Events_LogMessageEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IRFIDManager2Events_SinkHelper helper = (_IRFIDManager2Events_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_LogMessageDelegate != null) && helper.m_LogMessageDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the container lacks IConnectionPointContainer.
        /// The subscription itself waits until the first add.
        /// </summary>
        public _IRFIDManager2Events_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs the finalization logic and then suppresses the finalizer, so it does not run again
        /// at collection.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Creating this class with new activates the COM class registered under its Guid, which
    /// FCanCreate allows. Every member is extern with InternalCall, so the runtime forwards calls
    /// to the COM object. The explicit ILDSObject and IDataGroup declarations give each interface
    /// view its own binding for the shared method names.
    /// </summary>
    [Guid("B1E86BAA-A9E2-4985-916C-EC91A4A125A2"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class BiometricDataGroupClass : IBiometricDataGroup, BiometricDataGroup, ILDSObject, IDataGroup
    {
        /// <summary>
        /// Called through an ILDSObject reference, this returns pSize and a buffer pointer for the
        /// given tag from the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ILDSObject.findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDataGroup.findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        /// <summary>
        /// The COM interface pointer that comes back is wrapped as a managed BiometricFeature
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern BiometricFeature getBiometricFeature([In] short index);
        /// <summary>
        /// The count is a short, the same type getBiometricFeature takes as its index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short getBiometricFeatureCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ILDSObject.getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDataGroup.getData(out int pSize, [Out] IntPtr ppDataBuffer);
        /// <summary>
        /// releaseDataBuffer takes the same IntPtr type that getData and findDataByTag produce, and
        /// it is declared separately for each interface view.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDataGroup.releaseDataBuffer([In] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ILDSObject.releaseDataBuffer([In] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void releaseDataBuffer([In] IntPtr ppDataBuffer);
        /// <summary>
        /// These properties are implemented only explicitly, so a caller must cast to IDataGroup to
        /// read them.
        /// </summary>
        extern bool IDataGroup.isActive { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern int IDataGroup.BytesRead { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern RFID_CHECK_RESULT IDataGroup.DGStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern int IDataGroup.DataSize { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern bool IDataGroup.isDataValid { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// The BStr return is converted into a managed string by the marshaler.
        /// </summary>
        extern string IDataGroup.ObjectName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        extern int IDataGroup.ReadTime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    /// <summary>
    /// ComConversionLoss marks type information that could not be fully expressed in these managed
    /// signatures. Like the other classes, new activates the COM class by its Guid.
    /// </summary>
    [ComConversionLoss, ClassInterface(ClassInterfaceType.None), Guid("EE4B6A74-F79E-42EF-BD6A-1BCD6B9DD740"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class BiometricFeatureClass : IBiometricFeature, BiometricFeature
    {
        /// <summary>
        /// getFeatureData reports the data through pSize and a raw pointer, using the same
        /// out-size, pointer pattern as the data-group classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void getFeatureData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }

    /// <summary>
    /// This is a creatable COM class. Besides the common buffer methods, it answers whether a given
    /// tDatagroup value is present.
    /// </summary>
    [Guid("09D5257D-F4FB-4754-9FA8-321D6F93C889"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class EF_COMClass : IEF_COM, EF_COM
    {
        /// <summary>
        /// The tDatagroup value is passed in as is, and the bool result is converted from the COM
        /// return value by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool containsDataGroup([In] tDatagroup index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }

    /// <summary>
    /// This is a creatable COM class with only the common tag lookup, raw data and buffer release
    /// methods.
    /// </summary>
    [ComImport, Guid("0B5CE225-1B96-44FA-87BB-8D42EA5FCAFA"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class EF_CVCAClass : IEF_CVCA, EF_CVCA
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }

    /// <summary>
    /// This is a creatable COM class exposing the same three buffer-oriented methods as
    /// EF_CVCAClass.
    /// </summary>
    [Guid("A61C1A8B-5436-4261-B5D6-B71BC284CEB2"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class EF_SODClass : IEF_SOD, EF_SOD
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }

    /// <summary>
    /// This interface is IUnknown-based, so methods map to vtable slots in declaration order after
    /// the IUnknown methods. Reordering or removing a member changes which native method each call
    /// reaches.
    /// </summary>
    [Guid("7E9561E5-D282-43FD-8B53-3E3BC9DEB25B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    public interface IBiometricDataGroup : IDataGroup
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);
        /// <summary>
        /// The result is marshaled as a COM interface and returned as a BiometricFeature wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        BiometricFeature getBiometricFeature([In] short index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        short getBiometricFeatureCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void getData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }

    /// <summary>
    /// This is also IUnknown-based with slot order fixed by declaration. ComConversionLoss marks
    /// signatures that the managed types do not capture completely.
    /// </summary>
    [Guid("34A5BF27-B321-4EA7-8320-F7EE851E227B"), ComConversionLoss, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    public interface IBiometricFeature
    {
        /// <summary>
        /// The feature bytes come back as a size and a pointer. releaseDataBuffer on this interface
        /// takes that same pointer type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void getFeatureData(out int pSize, [Out] IntPtr ppDataBuffer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void releaseDataBuffer([In] IntPtr ppDataBuffer);
    }
}
