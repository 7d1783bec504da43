/*
 * Bridges callbacks from a COM event source to .NET delegates, and declares managed views of COM
 * interfaces and a coclass for document data, barcode reading, capture settings, RFID
 * authentication results and data groups. When the first handler is added, the event provider asks
 * the source object's connection point container for the connection point of the events interface.
 * It then registers one new sink helper per handler through Advise and keeps that helper, with its
 * cookie, in a shared list. The event source calls JobDone or Error on each advised sink, which
 * forwards the call to the delegate stored in it. Removing a handler unadvises its sink by cookie,
 * and removing the last sink releases the connection point, so the next add connects again from
 * scratch.
 */
#pragma warning disable CS1591

namespace FenlaRen
{
    /// <summary>
    /// Sink object handed to the connection point's Advise; the event source calls its JobDone and
    /// Error methods. FHidden hides it in type-library browsers, and ClassInterfaceType.None means
    /// COM sees only the events interface it implements, with no generated class interface. Each
    /// instance serves a single handler: add_JobDone fills only m_JobDoneDelegate and add_Error
    /// fills only m_ErrorDelegate.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IWorkflowManagerEvents_SinkHelper : FenlaRen._IWorkflowManagerEvents
    {
        
        /// <summary>
        /// Cookie returned by Advise for this sink. The remove_ methods pass it to Unadvise, so it
        /// must stay exactly as recorded for the sink to be disconnected.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Target for JobDone callbacks; it is null on sinks created by add_Error, which makes
        /// JobDone a no-op for them.
        /// </summary>
        public _IWorkflowManagerEvents_JobDoneEventHandler m_JobDoneDelegate;
        
        /// <summary>
        /// Target for Error callbacks; it is null on sinks created by add_JobDone, which makes
        /// Error a no-op for them.
        /// </summary>
        public _IWorkflowManagerEvents_ErrorEventHandler m_ErrorDelegate;
        
        /// <summary>
        /// Forwards the string from the event source unchanged. With no delegate the call returns
        /// without effect, so a sink registered for the other event ignores this one, as does a
        /// callback that arrives after Advise but before the delegate is assigned.
        /// </summary>
        public void JobDone(string a)
        {
            if ((this.m_JobDoneDelegate != null))
            {
                this.m_JobDoneDelegate.Invoke(a);
            }
        }
        
        /// <summary>
        /// b goes by reference through to the handler, so whatever the handler assigns to b is what
        /// the event source sees when the call returns. Without a delegate, b comes back exactly as
        /// it was sent.
        /// </summary>
        public void Error(int a, ref bool b)
        {
            if ((this.m_ErrorDelegate != null))
            {
                this.m_ErrorDelegate.Invoke(a, ref b);
            }
        }
        
        /// <summary>
        /// Internal, so sinks can be created only inside this assembly; the provider's add_ methods
        /// create one per registered handler.
        /// </summary>
        internal _IWorkflowManagerEvents_SinkHelper()
        {
            // Starts unregistered and with no handler; the add_ methods fill in the cookie and one
            // delegate after Advise returns.
            this.m_dwCookie = 0;
            this.m_JobDoneDelegate = null;
            this.m_ErrorDelegate = null;
        }
    }
    
    internal sealed partial class _IWorkflowManagerEvents_EventProvider : FenlaRen._IWorkflowManagerEvents_Event, global::System.IDisposable
    {
        
        /// <summary>
        /// Source object cast from the constructor argument. Init asks it for the events connection
        /// point each time the provider goes from having no sinks to having one.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Registered sink helpers in the order they were added. It is null until Init runs and
        /// null again after the last sink is removed, which is why the remove_ methods check it
        /// before scanning.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Connection point for the events interface. Null means not connected, and the add_
        /// methods call Init whenever they find it null.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = null;
        
        /// <summary>
        /// Looks up the events connection point and creates an empty sink list; both callers
        /// already hold the lock on this provider. If FindConnectionPoint throws, m_ConnectionPoint
        /// stays null and no list is created, so the next add tries the lookup again.
        /// </summary>
        private void Init()
        {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint;
            global::System.Guid eventsIid;
            // Sixteen bytes that the Guid constructor reads as the ID of the events interface.
            // FindConnectionPoint looks the connection point up by this ID, so the bytes must
            // match an interface the source object offers connections for.
            byte[] bytes = new byte[16];
            bytes[0] = ((byte)(52));
            bytes[1] = ((byte)(44));
            bytes[2] = ((byte)(143));
            bytes[3] = ((byte)(3));
            bytes[4] = ((byte)(255));
            bytes[5] = ((byte)(129));
            bytes[6] = ((byte)(254));
            bytes[7] = ((byte)(69));
            bytes[8] = ((byte)(145));
            bytes[9] = ((byte)(111));
            bytes[10] = ((byte)(215));
            bytes[11] = ((byte)(162));
            bytes[12] = ((byte)(48));
            bytes[13] = ((byte)(232));
            bytes[14] = ((byte)(117));
            bytes[15] = ((byte)(69));
            eventsIid = new global::System.Guid(bytes);
            // An error result from the container surfaces here as an exception, which leaves the
            // provider unconnected and propagates out of the calling add_ method after the lock is
            // released.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsIid, out connectionPoint);
            this.m_ConnectionPoint = connectionPoint;
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }

        /// <summary>
        /// Registers handler by creating a dedicated sink and advising it on the connection point.
        /// Adding the same delegate twice creates two sinks, two Advise calls and two list entries,
        /// so the handler runs twice per JobDone event until it has been removed twice.
        /// </summary>
        public void add_JobDone(_IWorkflowManagerEvents_JobDoneEventHandler handler)
        {
            FenlaRen._IWorkflowManagerEvents_SinkHelper sinkHelper;
            int cookie = default;
            bool lockTaken = default;
            try
            {
                // The lock on this provider serialises all add and remove calls. lockTaken lets
                // the finally block release the lock only if Enter actually acquired it.
                global::System.Threading.Monitor.Enter(this, ref lockTaken);
                // Connects lazily on first use, and again after the last handler was removed and
                // the connection point released.
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                sinkHelper = new FenlaRen._IWorkflowManagerEvents_SinkHelper();
                cookie = 0;
                // The sink is advised before its delegate is stored. If Advise throws, the sink
                // never reaches the list, so nothing is left behind to unadvise.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_JobDoneDelegate = handler;
                // A sink is listed only after Advise succeeds, so every listed sink carries a
                // valid cookie.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Finds the first sink whose JobDone delegate equals handler, drops it from the list and
        /// unadvises it. A handler that was never added, or a provider with no list, leaves
        /// everything unchanged. Example: with sinks [A(JobDone h), B(Error e), C(JobDone h)],
        /// removing h matches A at index 0, removes it and stops, so C still delivers h.
        /// </summary>
        public void remove_JobDone(_IWorkflowManagerEvents_JobDoneEventHandler handler)
        {
            int count = default;
            int index = default;
            FenlaRen._IWorkflowManagerEvents_SinkHelper sinkHelper;
            bool lockTaken = default;
            try
            {
                global::System.Threading.Monitor.Enter(this, ref lockTaken);
                // A null list means no sink is registered, either before the first add or after
                // the last removal.
                if ((this.m_aEventSinkHelpers != null))
                {
                    // count is captured once and the loop leaves through break right after the
                    // list shrinks, so the stale count is never used to index the shortened list.
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < count))
                    {
                        do
                        {
                            sinkHelper = ((FenlaRen._IWorkflowManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Delegate equality compares target and method, so a separate delegate
                            // instance wrapping the same method on the same object also matches.
                            // Sinks registered for Error have a null JobDone delegate and are
                            // skipped.
                            if ((!((sinkHelper.m_JobDoneDelegate == null))
                                        && (((global::System.Delegate)(sinkHelper.m_JobDoneDelegate)).Equals(handler) == true)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // count is the size before removal, so 1 means the list is now
                                // empty. The connection point is then released and both fields
                                // reset to null, which makes the next add run Init again. Example:
                                // with two sinks, removing one sees count 2 and stays connected;
                                // removing the other sees count 1 and disconnects.
                                if ((count == 1))
                                {
                                    // ReleaseComObject drops the runtime wrapper's reference to
                                    // the connection point immediately, rather than waiting for
                                    // garbage collection.
                                    global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Only one sink is removed per call, even when several hold an
                                // equal delegate.
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < count));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same steps as add_JobDone, but the delegate goes into m_ErrorDelegate. JobDone and Error
        /// handlers therefore each get their own sink and cookie while sharing one connection point
        /// and one list.
        /// </summary>
        public void add_Error(_IWorkflowManagerEvents_ErrorEventHandler handler)
        {
            FenlaRen._IWorkflowManagerEvents_SinkHelper sinkHelper;
            int cookie = default;
            bool lockTaken = default;
            try
            {
                global::System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                sinkHelper = new FenlaRen._IWorkflowManagerEvents_SinkHelper();
                cookie = 0;
                // As in add_JobDone, a sink whose Advise throws is never listed.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ErrorDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Mirrors remove_JobDone but matches on m_ErrorDelegate. Because the list holds sinks of
        /// both kinds and count covers all of them, removing the last Error handler disconnects
        /// only when no JobDone sink remains either.
        /// </summary>
        public void remove_Error(_IWorkflowManagerEvents_ErrorEventHandler handler)
        {
            int count = default;
            int index = default;
            FenlaRen._IWorkflowManagerEvents_SinkHelper sinkHelper;
            bool lockTaken = default;
            try
            {
                global::System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null))
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < count))
                    {
                        do
                        {
                            sinkHelper = ((FenlaRen._IWorkflowManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((!((sinkHelper.m_ErrorDelegate == null))
                                        && (((global::System.Delegate)(sinkHelper.m_ErrorDelegate)).Equals(handler) == true)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Release happens only when the removed sink was the last one of
                                // either kind.
                                if ((count == 1))
                                {
                                    global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < count));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if a does not implement IConnectionPointContainer.
        /// No connection is made until the first handler is added.
        /// </summary>
        public _IWorkflowManagerEvents_EventProvider(object a)
        {
            this.m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(a));
        }

        /// <summary>
        /// Runs Finalize directly for its cleanup, then calls SuppressFinalize so the garbage
        /// collector does not run Finalize a second time.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            global::System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Managed face of the COM class whose CLSID is given by the Guid attribute. With ComImport,
    /// creating an instance asks COM for the object, and the runtime dispatches every extern method
    /// below to it. ComConversionLoss marks that some type-library detail could not be expressed in
    /// these managed signatures.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("F8EEFAB5-6A2B-4F8B-AB0F-3EC8E9515014")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(2))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute((short)(0))]
    [global::System.Runtime.InteropServices.ComConversionLossAttribute()]
    public class DocumentDataClass : FenlaRen.IDocumentData, FenlaRen.DocumentData
    {

        /// <summary>
        /// MarshalAs Interface returns the result as a COM interface pointer wrapped in a runtime
        /// callable wrapper typed as IDocumentImage. imageType is passed in only.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern FenlaRen.IDocumentImage getImage([global::System.Runtime.InteropServices.InAttribute()] uint imageType);

        /// <summary>
        /// Returned as an interface wrapper in the same way as getImage; no input is needed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern FenlaRen.IMRZData getMRZData();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern FenlaRen.IRFIDTag2 getDetectedRFIDTag();

        /// <summary>
        /// getBarcodeCount and getBarcodeAt take and return int, in the same form as the pair with
        /// these names on IBarcodeReader.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getBarcodeCount();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern FenlaRen.IBarcode getBarcodeAt([global::System.Runtime.InteropServices.InAttribute()] int index);

        /// <summary>
        /// pSize is written by the callee. ppImage is an IntPtr passed by value under Out, so the
        /// callee receives the pointer value itself; anything it produces is written through that
        /// address, not back into the caller's variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void getFeatureImageAsBMP([global::System.Runtime.InteropServices.InAttribute()] FenlaRen.tDatagroup index, [global::System.Runtime.InteropServices.InAttribute()] short featureIndex, out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] System.IntPtr ppImage);
    }

    /// <summary>
    /// Declared InterfaceIsIUnknown, so calls go through vtable slots in declaration order and the
    /// DispId values do not route them; reordering members would call the wrong native method.
    /// Status, Time and Algorithm are declared here in full even though the interface derives from
    /// IEPassportSecurityResult, because an imported interface's slots come from its own member
    /// list.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("B60A2BF0-DB38-4881-9DD4-5081184FCFA5")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IActiveAuthenticationResult : FenlaRen.IEPassportSecurityResult
    {

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        FenlaRen.RFID_CHECK_RESULT Status
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int Time
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// BStr marshaling turns the returned BSTR into a managed string and frees the native copy.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        string Algorithm
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Returned by getBarcodeAt on both DocumentDataClass and IBarcodeReader. It holds raw barcode
    /// data, position, type and recognition time, and its methods sit in vtable slots in the order
    /// declared.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.ComConversionLossAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("9234245B-8296-4B82-9D82-FD3FD22A3DC0")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IBarcode
    {

        /// <summary>
        /// ppDataBuffer is an nint passed by value under Out, which is the same form
        /// releaseDataBuffer takes as its input.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void getBarcodeData(out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void releaseDataBuffer([global::System.Runtime.InteropServices.InAttribute()] nint ppDataBuffer);

        /// <summary>
        /// Four doubles written by the callee: the left, top, width and height of the barcode's
        /// position.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void getBarcodePosition(out double pLeft, out double pTop, out double pWidth, out double pHeight);

        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        FenlaRen.tBarcodeType BarcodeType
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Read-only int, filled by the native object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        int RecognitionTime
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// Reader with init and unInit entries alongside recognition and enumeration. Nothing in these
    /// managed declarations enforces an order between init, recogBarcode and unInit; any required
    /// order is kept by the native object.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("30FA6EC0-A424-40AF-8C1B-DB2DBF39A8FF")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IBarcodeReader
    {

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void init();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void unInit();

        /// <summary>
        /// Width, height and stride are shorts, so each must lie within -32768 to 32767. pBuffer is
        /// passed by reference, so passing ref buffer[0] hands the native side the address of the
        /// first byte of a managed array, pinned for the duration of the call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void recogBarcode([global::System.Runtime.InteropServices.InAttribute()] short WidthPixel, [global::System.Runtime.InteropServices.InAttribute()] short HeightPixel, [global::System.Runtime.InteropServices.InAttribute()] short Stride, [global::System.Runtime.InteropServices.InAttribute()] FenlaRen.tColorType ColorType, [global::System.Runtime.InteropServices.InAttribute()] ref byte pBuffer);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int getBarcodeCount();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        FenlaRen.IBarcode getBarcodeAt([global::System.Runtime.InteropServices.InAttribute()] int index);

        /// <summary>
        /// Turns detection on or off for one barcode type per call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableDetection([global::System.Runtime.InteropServices.InAttribute()] FenlaRen.tBarcodeType BarcodeType, [global::System.Runtime.InteropServices.InAttribute()] bool enable);

        /// <summary>
        /// Read-write; the setter's value is marshaled in only.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        FenlaRen.tPreProcessingMode preprocessingMode
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: global::System.Runtime.InteropServices.In()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            set;
        }
    }

    /// <summary>
    /// Starts with the same Status and Time slots as the other authentication results, then has
    /// three BSTR string properties where they have Algorithm.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("C9898F53-FE4F-402F-BDFC-EABD8DA965A4")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IBasicAccessControlResult : FenlaRen.IEPassportSecurityResult
    {

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        FenlaRen.RFID_CHECK_RESULT Status
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int Time
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Each of the three strings is returned as a BSTR and converted to a managed string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        string documentNumber
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        string dateOfBirth
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        string dateOfExpiry
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }
    
    /// <summary>
    /// Repeats IDataGroup's ten members in the same order and with the same DispIds before adding
    /// two of its own, so its first slots line up with IDataGroup's. A change to either list needs
    /// the same change in the other.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("7E9561E5-D282-43FD-8B53-3E3BC9DEB25B")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IBiometricDataGroup : FenlaRen.IDataGroup
    {

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void getData(out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        bool isActive
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        bool isDataValid
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        string ObjectName
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        int DataSize
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        int BytesRead
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        int ReadTime
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// tagID is a short, so a tag value must fit within -32768 to 32767.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void findDataByTag([global::System.Runtime.InteropServices.InAttribute()] short tagID, out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void releaseDataBuffer([global::System.Runtime.InteropServices.InAttribute()] nint ppDataBuffer);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        FenlaRen.RFID_CHECK_RESULT DGStatus
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The count is a short and getBiometricFeature takes a short index, so both sides use the
        /// same range.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short getBiometricFeatureCount();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        FenlaRen.IBiometricFeature getBiometricFeature([global::System.Runtime.InteropServices.InAttribute()] short index);
    }

    /// <summary>
    /// Returned by getBiometricFeature. It carries raw feature data and three enum properties
    /// describing its format and type.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.ComConversionLossAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("34A5BF27-B321-4EA7-8320-F7EE851E227B")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IBiometricFeature
    {

        /// <summary>
        /// Same buffer form as the data groups: an out size and an nint passed by value under Out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void getFeatureData(out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        FenlaRen.tCBEFFFormat CBEFF_Format
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        FenlaRen.tFeatureType FeatureType
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        FenlaRen.tFeatureDataFormat FeatureDataFormat
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Takes the nint in the same form that getFeatureData uses for ppDataBuffer.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void releaseDataBuffer([global::System.Runtime.InteropServices.InAttribute()] nint ppDataBuffer);
    }

    /// <summary>
    /// Capture parameters that combine read-only limits with a writable start position, integration
    /// time and glare mode. The ushort properties cover 0 to 65535, while OffsetX and OffsetY are
    /// signed shorts and can be negative.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("94CC1B49-4CE5-4A0E-9FFC-2B637BBF154C")]
    public interface ICaptureSettings
    {

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        string ImageTypeName
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        FenlaRen.tImageBaseType ImageBaseType
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// StartXPosition and StartYPosition are read-write ushorts, so a negative start cannot be
        /// expressed.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        ushort StartXPosition
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: global::System.Runtime.InteropServices.In()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            set;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        ushort StartYPosition
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: global::System.Runtime.InteropServices.In()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            set;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        ushort RelativeIntegrationTime
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: global::System.Runtime.InteropServices.In()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Unlike the properties, the ray direction can only be set, through this method, and has
        /// no getter. theta and phi are doubles with no range checked on the managed side.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setRayDirection([global::System.Runtime.InteropServices.InAttribute()] ushort positionX, [global::System.Runtime.InteropServices.InAttribute()] ushort positionY, [global::System.Runtime.InteropServices.InAttribute()] double theta, [global::System.Runtime.InteropServices.InAttribute()] double phi);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        FenlaRen.tGlareReductionMode GlareReductionMode
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: global::System.Runtime.InteropServices.In()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            set;
        }
        
        /// <summary>
        /// MaxWidthPixel and MaxHeightPixel occupy separate slots from MaxWidth and MaxHeight, so
        /// each pair is read through its own properties.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        ushort MaxWidthPixel
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        ushort MaxHeightPixel
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        ushort MaxWidth
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        ushort MaxHeight
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        short OffsetX
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        short OffsetY
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// Same three members and DispIds as IActiveAuthenticationResult but under a different
    /// interface ID, so a wrapper can be cast to either one only if the native object answers
    /// QueryInterface for that ID.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("890AEA08-A129-4BA9-A525-121E2E7877FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IChipAuthenticationResult : FenlaRen.IEPassportSecurityResult
    {

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        FenlaRen.RFID_CHECK_RESULT Status
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int Time
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        string Algorithm
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Base shape of the data-group objects, derived from ILDSObject. getData, findDataByTag and
    /// releaseDataBuffer all pass the buffer as an nint by value, and the order of members here
    /// fixes their vtable slots.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)(384))]
    [global::System.Runtime.InteropServices.GuidAttribute("026FDF80-BBCA-4B51-B6A1-367D7784E9D1")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute((short)(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown))]
    public interface IDataGroup : FenlaRen.ILDSObject
    {

        /// <summary>
        /// pSize is written by the callee; ppDataBuffer goes out as a pointer value, not as a
        /// managed reference.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void getData(out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        bool isActive
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        bool isDataValid
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        string ObjectName
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        int DataSize
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        int BytesRead
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        int ReadTime
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Looks up data by a short tag, returning a size and buffer in the same form as getData.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void findDataByTag([global::System.Runtime.InteropServices.InAttribute()] short tagID, out int pSize, [global::System.Runtime.InteropServices.OutAttribute()] nint ppDataBuffer);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void releaseDataBuffer([global::System.Runtime.InteropServices.InAttribute()] nint ppDataBuffer);
        
        /// <summary>
        /// DGStatus comes last in slot order even though it is a property, so new members must go
        /// after it to keep existing slots in place.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        FenlaRen.RFID_CHECK_RESULT DGStatus
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
