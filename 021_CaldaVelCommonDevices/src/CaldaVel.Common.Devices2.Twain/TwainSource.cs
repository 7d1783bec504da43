using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Devices2.Twain {
    /// <summary>
    /// Provides the client interface to a single TWAIN data source
    /// </summary>
    public class TwainSource : IDisposable {
        //The reference to the source manager is where all state is kept for the application.
        private TwainSourceManager m_SourceManager;

        private TwIdentity m_SourceIdentity = TwIdentity.New();
        private bool m_IsOpen;
        private bool m_ReadCustomDataOnAcquire = true;

        private TwEvent	m_EventMsg;

        /// <summary>
        /// Maps each TwCap to the TwType used to build and decode its container.
        /// </summary>
        private static Hashtable m_CapabilityTypeMap;

        /// <summary>
        /// The capability type map is built once per process and only read afterwards.
        /// </summary>
        static TwainSource() {
            m_CapabilityTypeMap = new Hashtable();
            InitializeCapabilityTypeMap();
        }

        internal TwainSource(TwainSourceManager sourceManager, TwIdentity sourceIdentity) {
            m_SourceManager = sourceManager;
            m_SourceIdentity = sourceIdentity;

            // allocate the native memory for the event message.
            m_EventMsg.EventPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinMsg)));
        }

        /// <summary>
        /// The finalizer and Dispose both release the event buffer. Dispose suppresses
        /// finalization, so the buffer is freed once.
        /// </summary>
        ~TwainSource() {
            Close();
			Marshal.FreeHGlobal(m_EventMsg.EventPtr);
			m_EventMsg.EventPtr = IntPtr.Zero;
        }

		#region Private Win32 Functions

		/// <summary>
		/// Native transfers and custom data come back as global memory handles, which have to be
		/// locked before reading and freed by the application.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="GlobalAlloc", ExactSpelling=true)]
		internal static extern IntPtr GlobalAlloc(int flags, int size);

		[DllImport("kernel32.dll", EntryPoint="GlobalLock", ExactSpelling=true)]
		internal static extern IntPtr GlobalLock(IntPtr handle);

		[DllImport("kernel32.dll", EntryPoint="GlobalUnlock", ExactSpelling=true)]
		internal static extern bool GlobalUnlock(IntPtr handle);

		[DllImport("kernel32.dll", EntryPoint="GlobalFree", ExactSpelling=true)]
		internal static extern IntPtr GlobalFree(IntPtr handle);

        [DllImport("user32.dll", EntryPoint = "GetMessagePos", ExactSpelling = true)]
        private static extern int GetMessagePos();

        [DllImport("user32.dll", EntryPoint = "GetMessageTime", ExactSpelling = true)]
        private static extern int GetMessageTime();

        [DllImport("kernel32.dll", EntryPoint="GetLastError", ExactSpelling=true)]
        internal static extern int GetLastError();

		#endregion

        #region Public Properties

        /// <summary>
        /// Returns the ACTUALE NAME of the twain source.
        /// </summary>
        public string ProductName {
            get { return m_SourceIdentity.ProductName; }
        }

        /// <summary>
        /// Product family of the source.
        /// </summary>
        public string ProductFamily {
            get { return m_SourceIdentity.ProductFamily; }
        }

        /// <summary>
        /// Scanner manufacturer
        /// </summary>
        public string Manufacturer {
            get { return m_SourceIdentity.Manufacturer; }
        }

        /// <summary>
        /// Major TWAIN Spec compliance version.
        /// </summary>
        public int ProtocolVersionMajor {
            get { return m_SourceIdentity.ProtocolMajor; }
        }

        /// <summary>
        /// Minor TWAIN Spec compliance version.
        /// </summary>
        public int ProtocolVersionMinor {
            get { return m_SourceIdentity.ProtocolMinor; }
        }

        /// <summary>
        /// Identifies the optional DATs supported by the Source
        /// </summary>
        public int SupportedGroups {
            get { return m_SourceIdentity.SupportedGroups; }
        }

        /// <summary>
        /// Driver version.
        /// </summary>
        public string ProductVersion {
            get {
                // For example, major 2 and minor 1 give "2.1".
                return String.Format("{0}.{1}", m_SourceIdentity.Version.MajorNum, m_SourceIdentity.Version.MinorNum);
            }
        }

        /// <summary>
        /// Gets or sets whether the vendor custom data is read after an acquisition.
        /// </summary>
        public bool ReadCustomDataOnAcquire {
            get { return m_ReadCustomDataOnAcquire; }
            set { m_ReadCustomDataOnAcquire = value; }
        }

        /// <summary>
        /// Returns true if the scanner supports image transfers while the driver UI is still displayed.
        /// </summary>
        public bool SupportsImageTransfersDuringAcquisition { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Establishes a logical connection between the source and the application.
        /// </summary>
        /// <returns>True if success, False if failure</returns>
        public bool Open() {
            // A source that reports CAP_DEVICEONLINE as false, does not support it, or cannot be
            // queried for it is closed again, and Open returns false.
            if (OpenDs() != TwRC.Success)
                return false;

            // We use this as a foundation for determining if it is actually valid.
            bool valid = GetCapabilityAsBool(TwCap.CAP_DEVICEONLINE, TwMSG.Get);

            if (!valid)
                Close();

            return valid;
        }

        /// <summary>
        /// Terminates the logical connection between the source and the application.
        /// </summary>
        public void Close() {
            // Close does nothing when the source is not open, so Dispose and the finalizer can
            // both call it.
            if (IsOpen) {
                try {
                    TwIdentity id = m_SourceManager.AppIdentity;
                    TwainSourceManager.DSMident(ref id, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.CloseDS, ref m_SourceIdentity);
                } finally {
                    // The identity and flag are cleared even if CloseDS throws, so a failed close
                    // still leaves the object reporting closed.
                    m_SourceIdentity.Id = (UInt32)IntPtr.Zero;
                    m_IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Returns true if the source is open
        /// </summary>
        public bool IsOpen {
            // Requires both that the source manager still holds an application identity and that
            // OpenDS succeeded.
            get { return m_SourceManager.AppIdentity.Id != (UInt32)IntPtr.Zero && m_IsOpen; }
        }

        /// <summary>
        /// Acquire an image from the source
        /// </summary>
        /// <param name="showUI"></param>
        /// <param name="modalUI"></param>
        /// <exception cref="CaldaVelException">If the source is not currently open</exception>
        public void Acquire(bool showUI, bool modalUI) {
            if (!IsOpen)
                throw new CaldaVelException("Cannot call Acquire when the Twain source is not open");

            // In TWAIN, -1 tells the source the application accepts any number of images.
            // SetCapability silently skips this on sources that report it unsupported.
            SetCapability(TwCap.CAP_XFERCOUNT, -1);
            // The callback must be in place before EnableDS, because the source signals XferReady
            // through window messages once it is enabled. On any failure in this method the
            // callback is removed again.
            m_SourceManager.MessageHook.FilterMessageCallback = FilterMessage;
            try {
                TwIdentity id = m_SourceManager.AppIdentity;
                TwUserInterface ui = new TwUserInterface();
                ui.ShowUI = (short)(showUI ? 1 : 0);
                ui.ModalUI = (short)(modalUI ? 1 : 0);
                ui.ParentHand = m_SourceManager.WindowHandle;

                //In case of Card Scanning Solutions check to see if the feeder is loaded before we acquire
                if ((ProductFamily == "ScanShell" && (ProductName != "SS1000B" && ProductName != "SS1000C")) ||
                    (ProductFamily == "i-Dentify" && ProductName == "i-Dentify ID-120")) {
                    // A CAP_FEEDERLOADED that is unsupported or cannot be read comes back as
                    // false, which also fails the acquire for these models.
                    if (GetCapabilityAsBool(TwCap.CAP_FEEDERLOADED, TwMSG.Get) == false) {
                        Log.Debug("Feeder is empty, acquire failed");
                        throw new CaldaVelException("Cannot call Acquire when feeder is not loaded");
                    }
                }

                // Success here does not mean images were acquired. Transfers happen later from
                // FilterMessage, and results arrive through ImageAcquired and AcquireCompleted.
                TwRC rc = DSuserif(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.UserInterface, TwMSG.EnableDS, ref ui);
                if (rc != TwRC.Success) {
                    TwCC conditionCode = TwCC.Success;
                    throw new TwainException(GetErrorMessage(rc, "EnableDS", out conditionCode), conditionCode);
                }
            } catch {
                m_SourceManager.MessageHook.FilterMessageCallback = null;
                throw;
            }
        }

        /// <summary>
        /// Raised when images have been received by the application.  Not all drivers support
        /// image transfer during acquisition, but this will be signaled after the acquisition
        /// has completed or canceled.
        /// </summary>
        public event EventHandler<ImageAcquiredEventArgs> ImageAcquired;

        /// <summary>
        /// Raised when all images have been acquired from the Twain source after an acquisition request (or when an error occurs).
        /// </summary>
        public event EventHandler<AcquireCompletedEventArgs> AcquireCompleted;

        /// <summary>
        /// Sets the Twain Capability associated with <paramref name="cap"/> to the value given
        /// in <paramref name="val"/>.
        /// </summary>
        /// <param name="cap">The capability to set</param>
        /// <param name="val">The value to set the capability to</param>
        public void SetCapability(TwCap cap, object val) {
            if (!IsOpen)
                throw new CaldaVelException("Cannot call SetCapability when the Twain source is not open");

            if (val == null)
                throw new CaldaVelException("TwainSource: Null value passed to SetCapability({0})", cap);

            // Determine the container type to use for this capability
            TwType type = GetCapabilityType(cap);

            // A float[] uses the array container. Every other value goes through Convert.ToInt32,
            // so a bool becomes 0 or 1 and an enum its numeric value, packed with the type from
            // the capability map.
            TwCapability capContainer;
            if (val is float[]) {
                capContainer = new TwCapability(cap, (float[])val);
            } else {
                capContainer = new TwCapability(cap, type, Convert.ToInt32(val));
            }

            try {
                TwIdentity id = m_SourceManager.AppIdentity;
                TwRC rc = DScap(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.Capability, TwMSG.Set, ref capContainer);
                if (rc != TwRC.Success) {
                    TwCC conditionCode = TwCC.Success;
                    string errorMsg = GetErrorMessage(rc, String.Format("SetCapability({0}, {1})", cap, type), out conditionCode);
                    // Unsupported or disallowed capabilities are logged and skipped, so the caller
                    // cannot tell from the result that nothing was set.
                    if (conditionCode == TwCC.CapUnsupported || conditionCode == TwCC.CapBadOperation) {
                        Log.Warning("Capability {0} not supported by the data source, ignoring", cap);
                        return;
                    }
                    throw new TwainException(errorMsg, conditionCode);
                }
            } finally {
                // The container holds native memory and is released whatever the outcome.
                capContainer.Dispose();
            }
        }

        /// <summary>
        /// Reads the current layout first so that fields other than the frame keep the source's
        /// values, then writes the four edges in the source's current units. Each edge gets a fresh
        /// TwainFix32 with only its whole part written, truncated to short. A failed Set throws;
        /// otherwise the result is always true.
        /// </summary>
        public bool SetLayout(int frameBottom, int frameTop, int frameLeft, int frameRight) {
            TwIdentity id = m_SourceManager.AppIdentity;

            TwainImageLayout TwLayout = new TwainImageLayout();
            TwRC rc = DSilayout(ref id,ref m_SourceIdentity, TwDG.Image, TwDAT.ImageLayout, TwMSG.Get, ref TwLayout);

            TwLayout.Frame.Top = new TwainFix32();
            TwLayout.Frame.Top.Whole = (short)(frameTop);
            TwLayout.Frame.Left = new TwainFix32();
            TwLayout.Frame.Left.Whole = (short)(frameLeft);
            TwLayout.Frame.Right = new TwainFix32();
            TwLayout.Frame.Right.Whole = (short)(frameRight);
            TwLayout.Frame.Bottom = new TwainFix32();
            TwLayout.Frame.Bottom.Whole = (short)(frameBottom);

            rc = DSilayout(ref id, ref m_SourceIdentity, TwDG.Image, TwDAT.ImageLayout, TwMSG.Set, ref TwLayout);

            if (rc != TwRC.Success) {
                TwCC conditionCode = TwCC.Success;
                throw new TwainException(GetErrorMessage(rc, "SetLayout", out conditionCode), conditionCode);
            }

            return true;
        }

        /// <summary>
        /// Gets the Twain Capability associated with <paramref name="cap"/> as an int value
        /// </summary>
        /// <param name="cap">The capability to get</param>
        public int GetCapabilityAsInt(TwCap cap, TwMSG getType) {
            // An unsupported capability, or any error swallowed by GetCapabilityAsObject, comes
            // back as 0 and cannot be told apart from a real zero.
            object v = GetCapabilityAsObject(cap, getType);
            if (v == null)
                return 0;
            if (!(v is int))
                throw new CaldaVelException("Twain.GetCapabilityAsInt: Type mismatch for capability {0} (expected=Int32, actual={1})", cap, v.GetType());
            return (int)v;
        }

        /// <summary>
        /// Gets the Twain Capability associated with <paramref name="cap"/> as a string value
        /// </summary>
        /// <param name="cap">The capability to get</param>
        public string GetCapabilityAsString(TwCap cap, TwMSG getType) {
            // Unsupported or swallowed failures come back as an empty string.
            object v = GetCapabilityAsObject(cap, getType);
            if (v == null)
                return string.Empty;
            if (!(v is string))
                throw new CaldaVelException("Twain.GetCapabilityAsString: Type mismatch for capability {0} (expected=String, actual={1})", cap, v.GetType());
            return (string)v;
        }

        /// <summary>
        /// Gets the Twain Capability associated with <paramref name="cap"/> as a bool value
        /// </summary>
        /// <param name="cap">The capability to get</param>
        public bool GetCapabilityAsBool(TwCap cap, TwMSG getType) {
            // Unsupported or swallowed failures come back as false.
            object v = GetCapabilityAsObject(cap, getType);
            if (v == null)
                return false;
            if (v is Int16 || v is Int32 || v is Int64 || v is UInt16 || v is UInt32 || v is UInt64) {
                v = (Int32)v != 0;
            }
            if (!(v is bool))
                throw new CaldaVelException("Twain.GetCapabilityAsInt: Type mismatch for capability {0} (expected=Boolean, actual={1})", cap, v.GetType());
            return (bool)v;
        }

        /// <summary>
        /// Gets the Twain Capability associated with <paramref name="cap"/> as a float value
        /// </summary>
        /// <param name="cap">The capability to get</param>
        public float GetCapabilityAsFloat(TwCap cap, TwMSG getType) {
            // Unsupported or swallowed failures come back as 0.0f.
            object v = GetCapabilityAsObject(cap, getType);
            if (v == null)
                return 0.0f;
            if (!(v is float))
                throw new CaldaVelException("Twain.GetCapabilityAsInt: Type mismatch for capability {0} (expected=Single, actual={1})", cap, v.GetType());
            return (float)v;
        }

        /// <summary>
        /// Gets the Twain Capability associated with <paramref name="cap"/> as an object. This
        /// method assumes a value of ONEVALUE and the type is determined by data type of the item.
        /// </summary>
        /// <param name="cap">The capability to get</param>
        public object GetCapabilityAsObject(TwCap cap, TwMSG getType) {
            // Returns a boxed value for a single item, float[] for a Fix32 array, and byte[],
            // Int16[] or Int32[] for an enumeration. Only the open check and an unmapped
            // capability throw. Every later error, including a TwainException from a failed call,
            // is logged and turned into null, as is an unsupported or disallowed capability.
            if (!IsOpen)
                throw new CaldaVelException("Cannot call GetCapabilityAsObject when the Twain source is not open");

            TwType type = GetCapabilityType(cap);

            TwCapability item = new TwCapability(cap);
            try {
                TwIdentity id = m_SourceManager.AppIdentity;
                TwRC rc = DScap(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.Capability, getType, ref item);
                if (rc != TwRC.Success) {
                    // Some sources return an error when you try to get a capability that is not
                    // supported instead of returning success with 0 items. We will ignore any errors
                    // on the capability getting specified.
                    TwCC conditionCode = TwCC.Success;
                    string errorMsg = GetErrorMessage(rc, String.Format("GetCapability({0})", cap), out conditionCode);
                    if (conditionCode == TwCC.CapUnsupported || conditionCode == TwCC.CapBadOperation) {
                        return null;
                    }
                    throw new TwainException(errorMsg, conditionCode);
                }

                // The container's memory is unlocked in the finally below, before the container
                // itself is disposed in the outer finally.
                IntPtr pCapData = GlobalLock(item.Handle);
				try {
					int structOffset = 0;
					switch ((TwOn)item.ConType) {
						case TwOn.Array: {
								// Marshal the Array
								TwArray arry = (TwArray)Marshal.PtrToStructure(pCapData, typeof(TwArray));
								// Items start at the ItemList field, each one SizeOf(TwFix32)
								// further on. With 4-byte items, for example, the third item sits
								// at ItemList + 8.
								structOffset = Marshal.OffsetOf(typeof(TwArray), "ItemList").ToInt32();
								switch ((TwType)arry.ItemType) {
									case TwType.Fix32: {
											// Process this data type rather than rely on ConvertToInteger (in the case that we support something like float)
											float[] data = new float[arry.NumItems];
											for (int i = 0; i < arry.NumItems; i++) {
												TwFix32 fix32 = (TwFix32)Marshal.PtrToStructure(IntPtr.Add(pCapData, structOffset + (i * Marshal.SizeOf(typeof(TwFix32)))), typeof(TwFix32));
												data[i] = fix32.ToFloat();
											}
											return data;
										}
									default:
										throw new CaldaVelException("TwainSource: Unsupported array data type {0} getting capability {1} (msg={2})", type, cap, getType);
								}
							}
						case TwOn.OneValue: 
							{
								// Marshal the single item
								TwOneValue value = (TwOneValue)Marshal.PtrToStructure(pCapData, typeof(TwOneValue));
								// QuerySupport returns a bit mask of supported operations, so the
								// single value is read as an integer whatever type the map holds.
								switch (getType == TwMSG.QuerySupport ? TwType.Int32 : type) {
									case TwType.Int8:
									case TwType.Int16:
									case TwType.Int32:
									case TwType.UInt8:
									case TwType.UInt16:
									case TwType.UInt32:
									case TwType.Bool:
										// All integer and Bool types are returned as the raw Item
										// field, not converted to their own width.
										return value.Item;

									case TwType.Fix32:
										return Fix32ToFloat(value.Item);

									case TwType.Str255: {
											// The string is re-read from the same pointer using
											// the string layout of the container.
											TwOneValueString str255Val = (TwOneValueString)Marshal.PtrToStructure(pCapData, typeof(TwOneValueString));
											return str255Val.Item;
										}

									default:
										throw new CaldaVelException("TwainSource: Unsupported one value data type {0} getting capability {1} (msg={2})", type, cap, getType);
								}
							}

						case TwOn.Enumeration: {
								// Marshal the Enumeration
								TwEnumeration enumeration = (TwEnumeration)Marshal.PtrToStructure(pCapData, typeof(TwEnumeration));
								// Enumeration items are read from directly after the TwEnumeration
								// header, at 1, 2 or 4 bytes per item by item type. Signed and
								// unsigned types of the same width share one reader.
								structOffset = Marshal.SizeOf(enumeration);
								switch ((TwType)enumeration.ItemType) {
									case TwType.Int8:
									case TwType.UInt8: {
											byte[] data = new byte[enumeration.NumItems];
											for (int i = 0; i < enumeration.NumItems; i++) {
												data[i] = Marshal.ReadByte(pCapData, structOffset + i);
											}
											return data;
										}
									case TwType.Int16:
									case TwType.UInt16: {
											Int16[] data = new Int16[enumeration.NumItems];
											for (int i = 0; i < enumeration.NumItems; i++) {
												data[i] = Marshal.ReadInt16(pCapData, structOffset + (i * 2));
											}
											return data;
										}
									case TwType.Int32:
									case TwType.UInt32: {
											Int32[] data = new Int32[enumeration.NumItems];
											for (int i = 0; i < enumeration.NumItems; i++) {
												data[i] = Marshal.ReadInt32(pCapData, structOffset + (i * 4));
											}
											return data;
										}
									default:
										throw new CaldaVelException("TwainSource: Unsupported enumeration data type {0} getting capability {1} (msg={2})", enumeration.ItemType, cap, getType);
								}
							}
						default:
							throw new CaldaVelException("TwainSource: Unsupported container type {0} getting capability {1} (msg={2})", item.ConType, cap, getType);
					}
				} catch (Exception ex) {
					Log.Error(ex, "TwainSource:  Exception occurred in GetCapabilityAsObject");
					// do nothing.
				} finally {
					if (GlobalUnlock(item.Handle)) {
						GetLastError();
					}
				}
            } catch (Exception ex) {
				Log.Error(ex, "TwainSource:  Exception occurred in GetCapabilityAsObject");
				// do nothing
            } finally {
				item.Dispose();
			}
			return null;
        }

        /// <summary>
        /// Unsupported capabilities and swallowed errors both map to TwQC.None.
        /// </summary>
        public TwQC QueryCapabilitySupport(TwCap cap) {
            object result = GetCapabilityAsObject(cap, TwMSG.QuerySupport);
            if (result == null)
                return TwQC.None;
            return (TwQC)Convert.ToInt32(result);
        }

        /// <summary>
        /// Every capability passed to SetCapability or the getters needs an entry in the map;
        /// otherwise this throws before the source is contacted.
        /// </summary>
        public static TwType GetCapabilityType(TwCap cap) {
            object type = m_CapabilityTypeMap[cap];
            if (type == null)
                throw new CaldaVelException("TwainSource:  Type not found for capability {0}", cap);
            return (TwType)type;
        }

        /// <summary>
        /// Sends the command as an ANSI string and reads the reply from a 1024-byte buffer as a
        /// null-terminated ANSI string. Both native buffers are freed on every path, including when
        /// the source returns an error.
        /// </summary>
        public string PassThru(string command) {
            IntPtr pCommand	= Marshal.StringToHGlobalAnsi(command);
            try {
                const int bufferSize = 1024;
                IntPtr pData = Marshal.AllocHGlobal(bufferSize);
                try {
                    TwPassThru passThrough = new TwPassThru();
                    passThrough.Command = pCommand;
                    passThrough.CommandBytes = command.Length;
                    passThrough.Direction = TwPassThruDirection.Get;
                    passThrough.Data = pData;
                    passThrough.DataBytes = bufferSize;
                    passThrough.DataBytesXfered = 0;

                    TwIdentity id = m_SourceManager.AppIdentity;
                    TwRC rc = DSpassthru(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.PassThru, TwMSG.PassThru, ref passThrough);
                    if (rc != TwRC.Success) {
                        TwCC conditionCode;
                        throw new TwainException(GetErrorMessage(rc, "PassThru", out conditionCode), conditionCode);
                    }
                    return Marshal.PtrToStringAnsi(pData);
                } finally {
                    Marshal.FreeHGlobal(pData);
                }
            } finally {
                Marshal.FreeHGlobal(pCommand);
            }
        }

        public void Dispose() {
            Close();
			Marshal.FreeHGlobal(m_EventMsg.EventPtr);
			m_EventMsg.EventPtr = IntPtr.Zero;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Installed as the message hook callback for the length of an acquisition. Every window
        /// message is offered to the source, and handled is set only for messages the source
        /// claims. The return value is always zero, and exceptions are logged rather than let into
        /// the message loop.
        /// </summary>
        private IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            try {
                handled = false;
                int pos = GetMessagePos();
                WinMsg w32Msg = new WinMsg();
                w32Msg.hWnd		= hwnd;
                w32Msg.message	= msg;
                w32Msg.wParam	= wParam;
                w32Msg.lParam	= lParam;
                w32Msg.time		= GetMessageTime();
                // GetMessagePos packs x into the low word and y into the high word. Casting to
                // short keeps negative coordinates on secondary monitors; for example, 0x00C80064
                // gives x=100, y=200.
                w32Msg.x		= (short)(pos);
                w32Msg.y		= (short)(pos >> 16);

                TwainCommand cmd = PassMessage(w32Msg);

                if (cmd != TwainCommand.Not) {
                    switch (cmd) {
                        // A close request and a close confirmation both end the acquisition and
                        // remove this callback.
                        case TwainCommand.CloseRequest:
                            EndAcquire();
                            break;
                        case TwainCommand.CloseOk:
                            EndAcquire();
                            break;
                        case TwainCommand.TransferReady:
                            TransferImages();
                            break;
                        // Device events are claimed so they do not reach the application, but
                        // nothing is done with them.
                        case TwainCommand.DeviceEvent:
                            break;
                    }
                    handled = true;
                }
            } catch (Exception ex) {
				Log.Error(ex, "TwainSource:  Exception occurred in PreFilterMessage");
            }


            return IntPtr.Zero;
        }

        private TwainCommand PassMessage(WinMsg winMsg) {
            if (!IsOpen)
                return TwainCommand.Not;

            // The native event buffer is allocated once in the constructor and overwritten for
            // every message. Message is cleared so a value from an earlier message is never read
            // back.
            Marshal.StructureToPtr(winMsg, m_EventMsg.EventPtr, false);
            m_EventMsg.Message = 0;
            TwIdentity id = m_SourceManager.AppIdentity; 
            // NotDSEvent means the message belongs to the application, not the source.
            if (DSevent(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.Event, TwMSG.ProcessEvent, ref m_EventMsg) == TwRC.NotDSEvent) 
                return TwainCommand.Not;
            if (m_EventMsg.Message == (short)TwMSG.XFerReady)
                return TwainCommand.TransferReady;
            if (m_EventMsg.Message == (short)TwMSG.CloseDSReq)
                return TwainCommand.CloseRequest;
            if (m_EventMsg.Message == (short)TwMSG.CloseDSOK)
                return TwainCommand.CloseOk;
            if (m_EventMsg.Message == (short)TwMSG.DeviceEvent)
                return TwainCommand.DeviceEvent;
            return TwainCommand.Null;
        }

        /// <summary>
        /// The return codes of both calls are ignored. The callback is cleared even if either call
        /// throws, so no further messages are routed to this source.
        /// </summary>
        private void EndAcquire() {
            try {
                TwIdentity id = m_SourceManager.AppIdentity;

                TwPendingXfers pendingXfers = new TwPendingXfers();
                DSpxfer(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.PendingXfers, TwMSG.Reset, ref pendingXfers);

                TwUserInterface ui = new TwUserInterface();
                DSuserif(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.UserInterface, TwMSG.DisableDS, ref ui);
            } finally {
                m_SourceManager.MessageHook.FilterMessageCallback = null;
            }
        }

        private void TransferImages() {
            // Transfers run only while the source is open; a closed source raises neither event.
            if (!IsOpen)
                return;

            Log.Debug("TwainSource:  Starting image transfer entered");

            TwIdentity id = m_SourceManager.AppIdentity;

            // Stays empty if the loop fails. On success it becomes null when
            // ReadCustomDataOnAcquire is off, or an empty string when the source's custom data
            // cannot be read.
            string customData = string.Empty;
            Exception loopError = null;
            // Note:  We need to transfer all pending images and we need to accumulate the images and only dispatch them when the source
            //        has finished.  The reason for this is we have to raise the image acquired event from the application context instead
            //        of the windows message context.  The windows message context can be terminated at any time by the source which leaves
            //        the Twain DSM in an unrecoverable state, so we must populate the event data in the message context but we cannot raise
            //        the event until the acquire has completed.
            var images = new List<FastBitmap>();
            // Zero-based index passed to ImageAcquired. It only advances after EndXfer succeeds,
            // while the log line below numbers images from 1 using the list size.
            int imageCount = 0;
            try {
                TwRC rc;
                TwPendingXfers pendingTransfer = new TwPendingXfers();
                // Each pass handles one image. EndXfer writes the number of images still pending
                // into pendingTransfer.Count, and the loop runs until that is 0. A count of -1 (an
                // unknown number remaining) therefore keeps it going.
                do {
                    // Clear the Xfer count so we do not send down an error to the device.
                    pendingTransfer.Count = 0;

                    // Get the image information for the next transfer.
                    TwImageInfo imageInfo = new TwImageInfo();
                    rc = DSiinf(ref id, ref m_SourceIdentity, TwDG.Image, TwDAT.ImageInfo, TwMSG.Get, ref imageInfo);
                    // If the image info cannot be read, the loop stops with that failure code,
                    // which leads to the reset and error path after the loop.
                    if (rc != TwRC.Success)
                        break;

                    #region Check the device is still connected for card scanners only
                    // For these manufacturers each image waits 100 ms and then checks that the
                    // device is still attached. A missing device ends the acquisition, closes the
                    // source and surfaces as an AcquireCompleted error.
                    if (Manufacturer == "Card Scanning Solutions" || Manufacturer == "Valridex") {
                        System.Threading.Thread.Sleep(100);
                        
                        WinDeviceManager winDeviceManager = new WinDeviceManager();
                        if (!winDeviceManager.IsDeviceConnected(ProductName, ProductName)) {
                            Log.Error("TwainSource:  Device '{0}' is disconnected during scan", ProductName);
                            rc = TwRC.Failure;
                            EndAcquire();
                            Close();
                            throw new CaldaVelException("TwainSource:  Acquisition cancelled");
                        }
                    }
                    #endregion

                    Log.Debug("TwainSource:  Transferring image {0} - size=({1},{2}), bits={3}, resolution=({4},{5})", images.Count + 1, imageInfo.ImageWidth, imageInfo.ImageLength, imageInfo.BitsPerPixel, imageInfo.XResolution, imageInfo.YResolution);

                    IntPtr hbitmap = IntPtr.Zero;

                    // With the flag off this is 0, and the pre-decrement in the loop condition
                    // makes it -1, so the transfer is tried exactly once. With the flag on there
                    // are up to 100 attempts, with a 100 ms pause after each failed one, so about
                    // 10 seconds in all before giving up.
                    int retries = SupportsImageTransfersDuringAcquisition ? 100 : 0;

                    // Retry the transfer while the image is not yet available before we give up.
                    do {
                        // Transfer the image to the native image handle (DIB handle format).
                        rc = DSixfer(ref id, ref m_SourceIdentity, TwDG.Image, TwDAT.ImageNativeXfer, TwMSG.Get, out hbitmap);
                        if (rc != TwRC.XferDone)
                            System.Threading.Thread.Sleep(100);
                    } while (--retries > 0 && rc != TwRC.XferDone);
                    // A transfer that never reaches XferDone leaves rc at the last failure code
                    // and goes to the reset and error path.
                    if (rc != TwRC.XferDone)
                        break;

                    // Make sure everything looks okay to us.
                    if (hbitmap.ToInt64() <= 0) {
                        // A zero or negative handle is treated as a failed transfer.
                        rc = TwRC.Failure;
                        break;
                    }

                    // Convert DIB in hbitmap to a System.Drawing.Bitmap
                    FastBitmap bitmap = null;
                    // After a native transfer the DIB handle belongs to the application, so it is
                    // freed in the finally below even when conversion throws. The bitmap already
                    // holds its own copy of the pixels by then.
                    try {
                        // Convert the bitmap
                        bitmap = ConvertDIBToBitmap(hbitmap, imageInfo.XResolution, imageInfo.YResolution);
                        // The same bitmap instance goes to ImageAcquired and later into the
                        // AcquireCompleted array.
                        images.Add(bitmap);
                    } finally {
                        // Free the dib handle.
                        GlobalFree(hbitmap);
                    }

                    // Note:  We need to dispatch the ImageCompleted event here in case the scanner does not like to 
                    //        continue to dispatch messages to us during the acquisition.
                    if (ImageAcquired != null)
                        ImageAcquired(this, new ImageAcquiredEventArgs(bitmap, imageCount));

                    // No error, we can indicate that we have completed the transfer of the image and attempt to transfer the 
                    // next pending image.
                    rc = DSpxfer(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.PendingXfers, TwMSG.EndXfer, ref pendingTransfer);
                    // A failed EndXfer stops the loop without advancing imageCount for the image
                    // already delivered.
                    if (rc != TwRC.Success)
                        break;

                    imageCount++;
                } while (pendingTransfer.Count != 0);

                // If we encountered an error, cancel the pending transfers.
                if (rc != TwRC.Success) {
                    // Every code other than Success reaches here, including Cancel. Pending
                    // transfers are reset and the source is disabled before the exception is
                    // thrown, so the catch below only has to report it. Cancel gets its own
                    // message; other failures carry the condition code read from the source
                    // manager.
                    Log.Error("TwainSource:  Error during transfer ({0}), cancelling transfer", rc);

                    DSpxfer(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.PendingXfers, TwMSG.Reset, ref pendingTransfer);
                    EndAcquire();

                    if (rc == TwRC.Cancel)
                        throw new CaldaVelException("TwainSource:  Acquisition cancelled");

                    TwStatus status = new TwStatus();
                    TwainSourceManager.DSMstatus(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.Status, TwMSG.Get, ref status);

                    throw new TwainException("TwainSource:  Acquisition failed", (TwCC)status.ConditionCode);
                }

                // End the acquire process.
                EndAcquire();

                // Check to see if they have implemented custom data.
                customData = m_ReadCustomDataOnAcquire ? GetCustomData() : null;

                Log.Debug("TwainSource:  Image transfer complete");
            } catch (Exception ex) {
                // Log the exception and report it to the caller.
                Log.Error(ex);
                // AcquireCompleted carries either the images and custom data or this error, never
                // both. Images delivered before the error were only reported through
                // ImageAcquired.
                loopError = ex;
            }

            // Dispatch the image acquired and acquire completed events
            if (AcquireCompleted != null) {
                if (loopError == null) {
                    AcquireCompleted(this, new AcquireCompletedEventArgs(images.ToArray(), customData));
                } else {
                    AcquireCompleted(this, new AcquireCompletedEventArgs(loopError));
                }
            }

            Log.Debug("TwainSource:  Starting image transfer exit");
        }

        /// <summary>
        /// Converts an image in the form of a DIB handle to a .Net bitmap
        /// </summary>
        /// <param name="dib">The handle of the DIB</param>
        /// <param name="xResolution">The x-Resolution (in DPI) of the image</param>
        /// <param name="yResolution">The y-Resolution (in DPI) of the image</param>
        /// <returns></returns>
        private static FastBitmap ConvertDIBToBitmap(IntPtr dib, int xResolution, int yResolution) {
            FastBitmap result = null;

            {
                // Locking turns the global handle into a readable pointer. The handle stays owned
                // by the caller, which frees it.
                IntPtr pDib = GlobalLock(dib);
                if (pDib == IntPtr.Zero) {
                    int nError = GetLastError();
                    throw new CaldaVelException("TwainSource:  Error {0} occurred calling GlobalLock on bitmap handle (dib={1})", nError, dib);
                }

                try {
                    BITMAPINFOHEADER bitmapInfo;
                    bitmapInfo = (BITMAPINFOHEADER)Marshal.PtrToStructure(pDib, typeof(BITMAPINFOHEADER));

                    BitmapData data = new BitmapData();
                    data.Width = bitmapInfo.biWidth;
                    data.Height = bitmapInfo.biHeight;

                    long colorSize = 0;
                    switch (bitmapInfo.biBitCount) {
                        case 1:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
                            colorSize = Marshal.SizeOf(typeof(int)) * 2;
                            break;

                        case 8:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
                            colorSize = Marshal.SizeOf(typeof(int)) * 256;
                            break;

                        case 15:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb555;
                            break;

                        case 16:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb565;
                            break;

                        case 24:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            break;

                        case 32:
                            data.PixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                            break;

                        default:
                            throw new CaldaVelException("TwainSource: Unsupported bit count ({0}) in ConvertDIBToBitmap", bitmapInfo.biBitCount);
                    }

                    // Pixel data follows the 40-byte header and the colour table. The table is 8
                    // bytes for 1-bit images (2 entries of 4 bytes), 1024 for 8-bit (256 entries),
                    // and nothing for higher depths.
                    data.Scan0 = (IntPtr)((long)pDib + Marshal.SizeOf(typeof(BITMAPINFOHEADER)) + colorSize);
                    // DIB rows are padded to a multiple of 4 bytes. Example: 101 pixels at 24 bits
                    // need 303 bytes, rounded up to 304.
                    data.Stride = ((data.Width * bitmapInfo.biBitCount / 8) + 3) & ~3;

                    result = new FastBitmap(data.Width, data.Height, data.PixelFormat);
                    // A resolution of zero or less from the source leaves the bitmap's default
                    // resolution unchanged.
                    if (xResolution > 0 && yResolution > 0) {
                        result.SetResolution(xResolution, yResolution);
                    }

                    // Only 8-bit indexed and 24-bit RGB are copied; the other depths accepted
                    // above still end in the exception below. The horizontal-axis mirror reverses
                    // the row order, because a DIB with positive height stores its bottom row
                    // first.
                    switch (result.Bits.PixelFormat) {
                        case PixelFormat.Format8bppIndexed:
                            Ipp.ippiMirror_8u_C1R(data.Scan0, data.Stride, result.Bits.Scan0, result.Bits.Stride, result.Size, Ipp.Axis.Horizontal);
                            break;

                        case PixelFormat.Format24bppRgb:
                            Ipp.ippiMirror_8u_C3R(data.Scan0, data.Stride, result.Bits.Scan0, result.Bits.Stride, result.Size, Ipp.Axis.Horizontal);
                            break;

                        default:
                            throw new CaldaVelException("TwainSource: Unsupported pixel format ({0}) in ConvertDIBToBitmap", result.Bits.PixelFormat);
                    }

                } finally {
                    if (GlobalUnlock(dib)) {
                        GetLastError();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the condition code from the source manager's status. The returned text names only
        /// the return code and the operation, so callers must pass the code on separately.
        /// </summary>
        private string GetErrorMessage(TwRC rc, string operation, out TwCC conditionCode) {
            TwIdentity id = m_SourceManager.AppIdentity;

            TwStatus status = new TwStatus();
            TwainSourceManager.DSMstatus(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.Status, TwMSG.Get, ref status);
            conditionCode = (TwCC)status.ConditionCode;
            return string.Format("TwainSource: Error '{0}' occurred performing operation {1}", rc, operation);
        }

        /// <summary>
        /// Custom data is read as a null-terminated ANSI string. The handle from the source is
        /// unlocked and freed here even if reading throws. A failed request is logged as a warning
        /// and yields an empty string.
        /// </summary>
        private string GetCustomData() {
            TwIdentity id = m_SourceManager.AppIdentity;

            TwCustomDSData dsData = new TwCustomDSData();
            TwRC rc = DScustomDSData(ref id, ref m_SourceIdentity, TwDG.Control, TwDAT.CustomDSData, TwMSG.Get, ref dsData);
            if (rc != TwRC.Success) {
                TwCC conditionCode = TwCC.Success;
                Log.Warning(new TwainException(GetErrorMessage(rc, "GetCustomDSData", out conditionCode), conditionCode));

                return string.Empty;
            }

            string customData = string.Empty;

            IntPtr pCustomData	= IntPtr.Zero;
            try {
                pCustomData = GlobalLock(dsData.Handle);
                customData = Marshal.PtrToStringAnsi(pCustomData);
            } finally {
                if (pCustomData != IntPtr.Zero) {
                    GlobalUnlock(dsData.Handle);
                }
                GlobalFree(dsData.Handle);
            }

            Log.Internal("TwainSource: CustomData='{0}'", customData);
            return customData;
        }


        private int FloatToFix32(float floater) {
            int Whole	= (int)(floater * 65536.0);
            short Frac	= (short)((Whole >> 16) & 0x0000ffff);
            return ((Whole << 16) & unchecked((int)0xffff0000)) | (Frac & 0x0000ffff);
        }

        /// <summary>
        /// The Item read from a TW_FIX32 has the whole part in its low 16 bits and the fraction in
        /// its high 16 bits. Swapping the halves and dividing by 65536 gives the value, and the
        /// short cast keeps the sign. Example: 2.5 is read as 0x80000002, swapped to 0x00028000 =
        /// 163840, and 163840 / 65536 = 2.5.
        /// </summary>
        private float Fix32ToFloat(int fix32) {
            short Frac	= (short)(fix32 & 0x0000ffff);
            ushort Whole = (ushort)((fix32 >> 16) & 0x0000ffff);
            fix32		= ((Frac << 16) & unchecked((int)0xffff0000)) | (Whole & 0x0000ffff);
            return (float)fix32 / 65536.0f;
        }

        /// <summary>
        /// While OpenDS runs, WM_NCDESTROY is posted to any dialog window the hook reports; other
        /// windows are left alone.
        /// </summary>
        private void TwainWindowHook_WindowCreated(object sender, TwainWindowHookEventArgs e) {
            //  Take the specified action
            if (e.IsDialog) {
                NativeMethods.PostMessage(e.WindowHandle, WindowMessageType.WM_NCDESTROY, (IntPtr)0L, (IntPtr)0L);
            }
        }

        /// <summary>
        /// Throws rather than reopening a source that is already open; m_IsOpen follows the OpenDS
        /// result.
        /// </summary>
        private TwRC OpenDs() {
            if (IsOpen)
                throw new CaldaVelException("Twain source is already open");

            TwRC rc = TwRC.Success;
            TwIdentity id = m_SourceManager.AppIdentity;
            // The hook is disposed as soon as OpenDS returns, so only windows created while the
            // source opens are affected.
            using (TwainWindowHook hook = new TwainWindowHook()) {
                hook.WindowCreated += TwainWindowHook_WindowCreated;  //Stop the native UI and catch all windows
                rc = TwainSourceManager.DSMident(ref id, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.OpenDS, ref m_SourceIdentity);
            }

            m_IsOpen = (rc == TwRC.Success);
            return rc;
        }

        private static void InitializeCapabilityTypeMap() {
            // The types listed here choose the container built by SetCapability and how single
            // values are decoded on read.
            m_CapabilityTypeMap[TwCap.CAP_XFERCOUNT] = TwType.Int16;
            // ICAP_COMPRESSION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_COMPRESSION] = TwType.UInt16;
            // ICAP_PIXELTYPE Set/Get Required
            m_CapabilityTypeMap[TwCap.ICAP_PIXELTYPE] = TwType.UInt16;
            // ICAP_UNITS Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_UNITS] = TwType.UInt16;
            // ICAP_XFERMECH Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_XFERMECH] = TwType.UInt16;
            // Only Str255 is decoded when reading a single value, so capabilities mapped to Str32
            // or Str128 read back as null.
            m_CapabilityTypeMap[TwCap.CAP_AUTHOR] = TwType.Str128;
            m_CapabilityTypeMap[TwCap.CAP_CAPTION] = TwType.Str255;
            m_CapabilityTypeMap[TwCap.CAP_FEEDERENABLED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_FEEDERLOADED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_TIMEDATE] = TwType.Str32;
            m_CapabilityTypeMap[TwCap.CAP_SUPPORTEDCAPS] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_EXTENDEDCAPS] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_AUTOFEED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_CLEARPAGE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_FEEDPAGE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_REWINDPAGE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_INDICATORS] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_SUPPORTEDCAPSEXT] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_PAPERDETECTABLE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_UICONTROLLABLE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_DEVICEONLINE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_AUTOSCAN] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_THUMBNAILSENABLED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_DUPLEX] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_DUPLEXENABLED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_ENABLEDSUIONLY] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_CUSTOMDSDATA] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_ENDORSER] = TwType.UInt32;
            m_CapabilityTypeMap[TwCap.CAP_JOBCONTROL] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_ALARMS] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_ALARMVOLUME] = TwType.Int32;
            m_CapabilityTypeMap[TwCap.CAP_AUTOMATICCAPTURE] = TwType.Int32;
            m_CapabilityTypeMap[TwCap.CAP_TIMEBEFOREFIRSTCAPTURE] = TwType.Int32;
            m_CapabilityTypeMap[TwCap.CAP_TIMEBETWEENCAPTURES] = TwType.Int32;
            m_CapabilityTypeMap[TwCap.CAP_CLEARBUFFERS] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_MAXBATCHBUFFERS] = TwType.UInt32;
            m_CapabilityTypeMap[TwCap.CAP_DEVICETIMEDATE] = TwType.Str32;
            m_CapabilityTypeMap[TwCap.CAP_POWERSUPPLY] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_CAMERAPREVIEWUI] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_DEVICEEVENT] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_SERIALNUMBER] = TwType.Str255;
            m_CapabilityTypeMap[TwCap.CAP_PRINTER] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_PRINTERENABLED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_PRINTERINDEX] = TwType.UInt32;
            m_CapabilityTypeMap[TwCap.CAP_PRINTERMODE] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_PRINTERSTRING] = TwType.Str255;
            m_CapabilityTypeMap[TwCap.CAP_PRINTERSUFFIX] = TwType.Str255;
            m_CapabilityTypeMap[TwCap.CAP_LANGUAGE] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_FEEDERALIGNMENT] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_FEEDERORDER] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_REACQUIREALLOWED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_BATTERYMINUTES] = TwType.Int32;
            m_CapabilityTypeMap[TwCap.CAP_BATTERYPERCENTAGE] = TwType.Int16;
            // End Capabilites with potential values

            // ICAP_AUTOBRIGHT Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_AUTOBRIGHT] = TwType.Bool;
            // ICAP_BRIGHTNESS Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BRIGHTNESS] = TwType.Fix32;
            // ICAP_CONTRAST Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_CONTRAST] = TwType.Fix32;
            // End Capabilites with potential value
            /////////////////////////////////////////////////////////////////
            // Capabilites with potential values
            /////////////////////////////////////////////////////////////////
            // ICAP_CUSTHALFTONE Only Get
            m_CapabilityTypeMap[TwCap.ICAP_CUSTHALFTONE] = TwType.UInt8;
            // ICAP_EXPOSURETIME Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_EXPOSURETIME] = TwType.Fix32;
            // ICAP_FILTER Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_FILTER] = TwType.UInt16;
            // ICAP_FLASHUSED Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_FLASHUSED] = TwType.Bool;
            // ICAP_GAMMA Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_GAMMA] = TwType.Fix32;
            // ICAP_HALFTONES
            m_CapabilityTypeMap[TwCap.ICAP_HALFTONES] = TwType.Str32;
            // ICAP_HIGHLIGHT
            m_CapabilityTypeMap[TwCap.ICAP_HIGHLIGHT] = TwType.Fix32;
            // ICAP_IMAGEFILEFORMAT Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_IMAGEFILEFORMAT] = TwType.UInt16;
            // ICAP_LAMPSTATE Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_LAMPSTATE] = TwType.Bool;
            // ICAP_LIGHTSOURCE Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_LIGHTSOURCE] = TwType.UInt16;
            // ICAP_ORIENTATION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_ORIENTATION] = TwType.UInt16;
            // ICAP_PHYSICALWIDTH Only Get
            m_CapabilityTypeMap[TwCap.ICAP_PHYSICALWIDTH] = TwType.Fix32;
            // ICAP_PHYSICALHEIGHT Only Get
            m_CapabilityTypeMap[TwCap.ICAP_PHYSICALHEIGHT] = TwType.Fix32;
            // ICAP_SHADOW Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_SHADOW] = TwType.Fix32;
            // ICAP_FRAMES
            m_CapabilityTypeMap[TwCap.ICAP_FRAMES] = TwType.Frame;
            // ICAP_XNATIVERESOLUTION Only Get
            m_CapabilityTypeMap[TwCap.ICAP_XNATIVERESOLUTION] = TwType.Fix32;
            // ICAP_YNATIVERESOLUTION Only Get
            m_CapabilityTypeMap[TwCap.ICAP_YNATIVERESOLUTION] = TwType.Fix32;
            // ICAP_XRESOLUTION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_XRESOLUTION] = TwType.Fix32;
            // ICAP_YRESOLUTION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_YRESOLUTION] = TwType.Fix32;
            // ICAP_MAXFRAMES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_MAXFRAMES] = TwType.UInt16;
            // ICAP_TILES Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_TILES] = TwType.Bool;
            // ICAP_BITORDER Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BITORDER] = TwType.UInt16;
            // ICAP_CCITTKFACTOR Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_CCITTKFACTOR] = TwType.UInt16;
            // ICAP_LIGHTPATH Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_LIGHTPATH] = TwType.UInt16;
            // ICAP_PIXELFLAVOR Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PIXELFLAVOR] = TwType.UInt16;
            // ICAP_PLANARCHUNKY Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PLANARCHUNKY] = TwType.UInt16;
            // ICAP_ROTATION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_ROTATION] = TwType.Fix32;
            // ICAP_SUPPORTEDSIZES Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_SUPPORTEDSIZES] = TwType.UInt16;
            // ICAP_THRESHOLD Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_THRESHOLD] = TwType.Fix32;
            // ICAP_XSCALING Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_XSCALING] = TwType.Fix32;
            // ICAP_YSCALING Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_YSCALING] = TwType.Fix32;
            // ICAP_BITORDERCODES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_BITORDERCODES] = TwType.UInt16;
            // ICAP_PIXELFLAVORCODES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_PIXELFLAVORCODES] = TwType.UInt16;
            // ICAP_JPEGPIXELTYPE Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_JPEGPIXELTYPE] = TwType.UInt16;
            // ICAP_TIMEFILL Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_TIMEFILL] = TwType.UInt16;
            // ICAP_BITDEPTH Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BITDEPTH] = TwType.UInt16;
            // ICAP_BITDEPTHREDUCTION Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_BITDEPTHREDUCTION] = TwType.UInt16;
            // ICAP_UNDEFINEDIMAGESIZE Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_UNDEFINEDIMAGESIZE] = TwType.Bool;
            // ICAP_IMAGEDATASET Only Get
            m_CapabilityTypeMap[TwCap.ICAP_IMAGEDATASET] = TwType.UInt32;
            // ICAP_EXTIMAGEINFO Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_EXTIMAGEINFO] = TwType.Bool;
            // ICAP_MINIMUMHEIGHT Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_MINIMUMHEIGHT] = TwType.Fix32;
            // ICAP_MINIMUMWIDTH Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_MINIMUMWIDTH] = TwType.Fix32;
            // ICAP_FLIPROTATION Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_FLIPROTATION] = TwType.UInt16;
            // ICAP_BARCODEDETECTIONENABLED Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODEDETECTIONENABLED] = TwType.Bool;
            // ICAP_SUPPORTEDBARCODETYPES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_SUPPORTEDBARCODETYPES] = TwType.UInt16;
            // ICAP_BARCODEMAXSEARCHPRIORITIES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODEMAXSEARCHPRIORITIES] = TwType.UInt32;
            // ICAP_BARCODESEARCHPRIORITIES Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODESEARCHPRIORITIES] = TwType.UInt16;
            // ICAP_BARCODESEARCHMODE Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODESEARCHMODE] = TwType.UInt16;
            // ICAP_BARCODEMAXRETRIES Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODEMAXRETRIES] = TwType.UInt32;
            // ICAP_BARCODETIMEOUT Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_BARCODETIMEOUT] = TwType.UInt32;
            // ICAP_ZOOMFACTOR Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_ZOOMFACTOR] = TwType.Fix32;
            // ICAP_PATCHCODEDETECTIONENABLED Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODEDETECTIONENABLED] = TwType.Bool;
            // ICAP_SUPPORTEDPATCHCODETYPES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_SUPPORTEDPATCHCODETYPES] = TwType.UInt16;
            // ICAP_PATCHCODEMAXSEARCHPRIORITIES Only Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODEMAXSEARCHPRIORITIES] = TwType.UInt32;
            // ICAP_PATCHCODESEARCHPRIORITIES Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODESEARCHPRIORITIES] = TwType.UInt16;
            // ICAP_PATCHCODESEARCHMODE Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODESEARCHMODE] = TwType.UInt16;
            // ICAP_PATCHCODEMAXRETRIES Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODEMAXRETRIES] = TwType.UInt32;
            // ICAP_PATCHCODETIMEOUT Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_PATCHCODETIMEOUT] = TwType.UInt32;
            // ICAP_FLASHUSED2 Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_FLASHUSED2] = TwType.UInt16;
            // ICAP_IMAGEFILTER Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_IMAGEFILTER] = TwType.UInt16;
            // ICAP_NOISEFILTER Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_NOISEFILTER] = TwType.UInt16;
            // ICAP_OVERSCAN Set/Get
            m_CapabilityTypeMap[TwCap.ICAP_OVERSCAN] = TwType.UInt16;
            // ICAP_AUTOMATICBORDERDETECTION Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_AUTOMATICBORDERDETECTION] = TwType.Bool;
            // ICAP_AUTOMATICDESKEW Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_AUTOMATICDESKEW] = TwType.Bool;
            // ICAP_AUTOMATICROTATE Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ICAP_AUTOMATICROTATE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.ICAP_JPEGQUALITY] = TwType.Int16;
            // End Capabilites with potential values
            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // Capabilites with potential values
            /////////////////////////////////////////////////////////////////
            // ACAP_AUDIOFILEFORMAT Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ACAP_AUDIOFILEFORMAT] = TwType.UInt16;
            // ACAP_XFERMECH Set/Get/GetD
            m_CapabilityTypeMap[TwCap.ACAP_XFERMECH] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.ICAP_EDGEFILLER] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.ICAP_INFRARED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_SELDEVICE] = TwType.Int16;
            m_CapabilityTypeMap[TwCap.CAP_SENSOR] = TwType.UInt16;
            m_CapabilityTypeMap[TwCap.CAP_SS_ISCALIBRATED] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_SS_CALIBRATE] = TwType.Bool;
            m_CapabilityTypeMap[TwCap.CAP_SS_CLEAN_DEVICE] = TwType.Bool;
        }

        /// <summary>
        /// Not means the message is not for the source. Null means the source consumed the message
        /// but issued no command.
        /// </summary>
        private enum TwainCommand {
            Not = -1,
            Null = 0,
            TransferReady = 1,
            CloseRequest = 2,
            CloseOk = 3,
            DeviceEvent = 4
        }

        /// <summary>
        /// Mirrors the Win32 MSG layout handed to the source with each event; the constructor sizes
        /// the native buffer from this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct WinMsg {
            public IntPtr	hWnd;
            public int		message;
            public IntPtr	wParam;
            public IntPtr	lParam;
            public int		time;
            public int		x;
            public int		y;
        }

        // Used to support the conversion of DIB to a Bitmap
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct BITMAPINFOHEADER {
            /// <summary>
            /// With these fields the header is 40 bytes, the offset ConvertDIBToBitmap adds before
            /// the colour table.
            /// </summary>
            public int		biSize;
            public int		biWidth;
            public int		biHeight;
            public short	biPlanes;
            public short	biBitCount;
            public int		biCompression;
            public int		biSizeImage;
            public int		biXPelsPerMeter;
            public int		biYPelsPerMeter;
            public int		biClrUsed;
            public int		biClrImportant;
        }

        #endregion

        #region Internal DLL Methods

        /// <summary>
        /// Destination is the Source or NULL (the Source Manager(SM) uses NULL 
        /// because it owns the default User Interface)
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="guif"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSuserif(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwUserInterface guif
        );

        /// <summary>
        /// Called when we are ready to handle callbacks from the data
        /// source. See Event Handling in DSM1.8 spec. section 7.2.6.
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="evt"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSevent(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwEvent evt
        );


        /// <summary>
        /// </summary>
        /// <param name="pOrigin">Identifies the application</param>
        /// <param name="pDest">Is the Source or NULL (the Source Manager(SM) uses NULL 
        /// because it owns the default User Interface)</param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="dsmstat"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSstatus(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwStatus dsmstat
        );

        /// <summary>
        /// Set/Get capabilities of a source
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="cap"></param>
        /// <returns>Returns TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DScap(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwCapability cap
        );

        /// <summary>
        /// Like the other twaindsm.dll imports here, this binds ordinal 1, the DSM entry point. The
        /// overloads differ only in the type of the final data argument.
        /// </summary>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DScustomDSData(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwCustomDSData customData
        );

        /// <summary>
        /// See Data Source Operation Triplets (section 5.5) and the description for the
        /// MSG Data Argument Type (See DSM 1.8 Spec Section 8.6)
        /// DAT_IMAGEINFO MSG_GET to query the image information that is available for transfer.
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="imginf"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSiinf(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwImageInfo imginf
        );

        /// <summary>
        /// DAT_IMAGENATIVEXFER MSG_GET The Source acquires the entire image, allocates a 
        /// global memory object, and transfers the image to that object. Native transfers can 
        /// be disabled when the ImageTransferMechanism capability is not TWSX_NATIVE
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="hBitmap"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSixfer(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            out IntPtr hBitmap
        );

        /// <summary>
        /// DAT_PENDINGXFERS MSG_STOPFEEDER to stop the ADF. (Jog the current Transfer a
        /// page.)
        /// DG_CONTROL/DAT_PENDINGXFERS/MSG_ENDXFER The Application can use this 
        /// command to find out which image will be transferred next. It lets the Application 
        /// abort the Source’s operation when the Source is transferring a multi-image file.
        /// </summary>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSpxfer(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwPendingXfers pxfr
        );

        /// <summary>
        /// DAT_PASSTHRU used to pass command directly to the source, bypassing the Source Manager.
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="passThru"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSpassthru(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwPassThru passThru
        );

        /// <summary>
        /// See the "Details" section of the TWAIN 1.9 Specification for a description of how the target
        /// device should behave with this call.
        /// </summary>
        /// <param name="pOrigin"></param>
        /// <param name="pDest"></param>
        /// <param name="dg"></param>
        /// <param name="dat"></param>
        /// <param name="msg"></param>
        /// <param name="layout"></param>
        /// <returns>TWRC code if successful</returns>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSilayout(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwainImageLayout layout
        );
        #endregion
    }
}
