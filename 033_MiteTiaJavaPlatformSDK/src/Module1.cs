/*
 * Exposes a .NET session object to Java through JNI entry points. Java calls alloc to root a
 * MiteTiaSessionProxy behind a GCHandle and keeps the returned int as a token. It passes that
 * token to every other MiteTiaSession entry, and finally calls free to dispose the proxy and
 * release the handle. Those other entries resolve the token with MiteTiaSessionProxy.FromHandle,
 * and each returns null, 0 or nothing when no proxy comes back. The remaining members handle
 * module startup and teardown: a GCHandle message slot that names the failing stage, a
 * reference-counted lock, encoded exit-list buffers, and a DomainUnload handler that tears down
 * once.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CaldaVel.MiteTia.SDK;
using b;

internal partial class Module1 {
	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address for the life of the app
	/// domain, so native code holding a pointer to one keeps seeing the same storage; the
	/// Progress.State fields return to Progress.State.Initial through the matching Reset methods
	/// below.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State InitializedVtables;
	/// <summary>
	/// ResetIsDefaultDomain sets this back to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsDefaultDomain;
	[FixedAddressValueType]
	internal static Progress.State InitializedNative;
	[FixedAddressValueType]
	internal static Progress.State InitializedPerProcess;
	/// <summary>
	/// DomainUnload swaps this to 1 atomically the first time it runs its teardown, so any later or
	/// concurrent unload event finds 1 and skips it; ResetUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int Uninitialized;
	/// <summary>
	/// DomainUnload does nothing while this is 0, so teardown happens only after something has set
	/// it non-zero; ResetInitialized clears it again.
	/// </summary>
	[FixedAddressValueType]
	internal static int Initialized;
	[FixedAddressValueType]
	internal static Progress.State InitializedPerAppDomain;
	/// <summary>
	/// Capacity of the app-domain exit list in entries; _initatexit_app_domain sets 32 for a
	/// 256-byte buffer, which is 256 / 32 = 8 bytes per entry, the size of a function pointer in a
	/// 64-bit process.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;
	/// <summary>
	/// Start of the app-domain exit list, kept only in the form returned by EncodePointer, so it
	/// must go through DecodePointer before being dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;
	/// <summary>
	/// End of the same list; _initatexit_app_domain sets it equal to the start when the buffer is
	/// created, before anything has been added.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;
	/// <summary>
	/// Count of AddLockRef calls not yet matched by RemoveLockRef; when RemoveLockRef brings it to
	/// 0 it calls sh.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;
	/// <summary>
	/// Raw value of a GCHandle for the lock, or null; GetLockHandle turns a non-null value back
	/// into a GCHandle, and ConstructLock clears it before calling sf.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;
	/// <summary>
	/// Windows API that reverses EncodePointer within the same process, returning the original
	/// pointer.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* Ptr);
	/// <summary>
	/// Windows API that encodes a pointer with a per-process secret; both exit-list initializers
	/// below store their buffers only in this encoded form.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern unsafe void* EncodePointer(void* Ptr);
	/// <summary>
	/// JNI Throw marks p1 as the pending Java exception on env p0 and returns 0 on success; it does
	/// not unwind native code, so a caller has to return right after it, as alloc and getVersion
	/// do.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Throw(JNIEnv_* p0, _jthrowable* p1);
	/// <summary>
	/// Detaches a thread attached with AttachCurrentThread; the JNIEnv obtained for that thread is
	/// invalid afterwards.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DetachCurrentThread(JavaVM_* p0);
	/// <summary>
	/// Looks up an instance method by modified UTF-8 name p2 and signature p3; on failure JNI
	/// returns null and leaves an exception pending.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jmethodID* GetMethodID(JNIEnv_* p0, _jclass* p1, sbyte* p2, sbyte* p3);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jclass* GetObjectClass(JNIEnv_* p0, _jobject* p1);
	/// <summary>
	/// A global reference stays valid across native calls and threads until DeleteGlobalRef
	/// releases it; each NewGlobalRef needs exactly one matching delete.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jobject* NewGlobalRef(JNIEnv_* p0, _jobject* p1);
	/// <summary>
	/// Reserves room for at least p1 local references; every successful push needs a PopLocalFrame,
	/// which frees the frame's locals and can carry one reference out.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int PushLocalFrame(JNIEnv_* p0, int p1);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteGlobalRef(JNIEnv_* p0, _jobject* p1);
	/// <summary>
	/// Attaches the calling native thread to the VM and writes its JNIEnv into p1; a JNIEnv is per
	/// thread, so a thread other than the caller must get its own here.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int AttachCurrentThread(JavaVM_* p0, void** p1, void* p2);
	/// <summary>
	/// Frees all locals of the current frame and returns a new local for p1 in the enclosing frame,
	/// or null when p1 is null.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jobject* PopLocalFrame(JNIEnv_* p0, _jobject* p1);
	/// <summary>
	/// Writes the JavaVM pointer into p1; unlike a JNIEnv, that pointer can be used from any
	/// thread, for example to call AttachCurrentThread later.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetJavaVM(JNIEnv_* p0, JavaVM_** p1);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jobject* GetStaticObjectField(JNIEnv_* p0, _jclass* p1, _jfieldID* p2);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jfieldID* GetStaticFieldID(JNIEnv_* p0, _jclass* p1, sbyte* p2, sbyte* p3);
	/// <summary>
	/// Releases a local reference before the native method returns, which matters in loops that
	/// create many locals.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteLocalRef(JNIEnv_* p0, _jobject* p1);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SetObjectArrayElement(JNIEnv_* p0, _jobjectArray* p1, int p2, _jobject* p3);
	/// <summary>
	/// Creates a Java array of p1 elements of class p2, each set to p3; SetObjectArrayElement then
	/// fills individual slots.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jobjectArray* NewObjectArray(JNIEnv_* p0, int p1, _jclass* p2, _jobject* p3);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jmethodID* GetStaticMethodID(JNIEnv_* p0, _jclass* p1, sbyte* p2, sbyte* p3);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jclass* FindClass(JNIEnv_* p0, sbyte* p1);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ReleaseStringChars(JNIEnv_* p0, _jstring* p1, ushort* p2);
	/// <summary>
	/// Returns the string's UTF-16 code units, not guaranteed to end with a terminator; p2 receives
	/// whether a copy was made, and each call must be paired with ReleaseStringChars on the same
	/// string.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ushort* GetStringChars(JNIEnv_* p0, _jstring* p1, byte* p2);
	/// <summary>
	/// Builds a Java string from p2 UTF-16 code units starting at p1.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jstring* NewString(JNIEnv_* p0, ushort* p1, int p2);
	/// <summary>
	/// Mode p3 decides what happens: 0 copies back and frees the buffer, JNI_COMMIT copies back and
	/// keeps it, JNI_ABORT frees it without copying back.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ReleaseByteArrayElements(JNIEnv_* p0, _jbyteArray* p1, sbyte* p2, int p3);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* GetByteArrayElements(JNIEnv_* p0, _jbyteArray* p1, byte* p2);
	/// <summary>
	/// Returns the pending Java exception as a local reference, or null when none is pending.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jthrowable* ExceptionOccurred(JNIEnv_* p0);
	/// <summary>
	/// Copies p3 bytes from p4 into the array starting at index p2; a range outside the array
	/// leaves an ArrayIndexOutOfBoundsException pending.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SetByteArrayRegion(JNIEnv_* p0, _jbyteArray* p1, int p2, int p3, sbyte* p4);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _jbyteArray* NewByteArray(JNIEnv_* p0, int p1);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();
	/// <summary>
	/// C runtime routine that reports a runtime error by its code p0 and ends the process.
	/// </summary>
	[DllImport("msvcr100.dll", EntryPoint = "_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int p0);
	/// <summary>
	/// Initializes the C runtime's stack-buffer security cookie.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();
	/// <summary>
	/// Blocks the calling thread for p0 milliseconds.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);
	/// <summary>
	/// Runs the C runtime's termination procedures, such as atexit handlers, without ending the
	/// process.
	/// </summary>
	[DllImport("msvcr100.dll", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();
	[DllImport("msvcr100.dll", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
	/// <summary>
	/// Entry for MiteTiaSession.alloc: wraps env and the Java object obj in a new
	/// MiteTiaSessionProxy and returns an int token that the other entries turn back into that
	/// proxy.
	/// </summary>
	internal static unsafe int Java_CaldaVel_MiteTia_SDK_MiteTiaSession_alloc(JNIEnv_* env, _jclass* __unnamed001, _jobject* obj)
	{
		IntPtr gcHandle = default(IntPtr);
		int result;
		try
		{
			// The GCHandle roots the proxy while Java holds only a number, which the garbage
			// collector cannot follow as a reference.
			gcHandle = (IntPtr)GCHandle.Alloc((object)new MiteTiaSessionProxy(env, obj));
			// The handle's pointer value is cast to int; free and FromHandle rebuild the GCHandle
			// from this same number.
			result = (int)((IntPtr)gcHandle).ToPointer();
		}
		catch (global::System.Exception ex)
		{
			// Any failure, including in the proxy constructor, becomes a pending Java exception
			// built by Utility.GetException; the JVM raises it once this method returns, and -1 is
			// the value returned with it.
			Throw(env, Utility.GetException(env, ex));
			return -1;
		}
		return result;
	}
	/// <summary>
	/// Like every session entry from here on except free, resolves the token with FromHandle and
	/// does nothing when that yields null, so a void operation on a missing session just returns.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_cancelDocument(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.CancelDocument();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_cancelDocumentFlip(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.CancelDocumentFlip();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_continueDocument(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ContinueDocument();
		}
	}
	/// <summary>
	/// Only calls Close on the proxy; the GCHandle and its token stay allocated until free is
	/// called.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_close(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.Close();
		}
	}
	/// <summary>
	/// Entry for MiteTiaSession.free: disposes the proxy and releases the GCHandle that alloc
	/// created, ending the token's life.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_free(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		// Every exception here, whether from the cast, Dispose or Free, is caught and dropped, so
		// free never leaves a Java exception pending.
		try
		{
			// Turning the int back into an IntPtr and then a GCHandle rebuilds the handle that
			// alloc produced.
			GCHandle gcHandle = (GCHandle)(IntPtr)handle;
			MiteTiaSessionProxy miteTiaSessionProxy = (MiteTiaSessionProxy)gcHandle.Target;
			// A null Target skips Dispose, but the handle is still freed below.
			if (miteTiaSessionProxy != null)
			{
				((IDisposable)miteTiaSessionProxy).Dispose();
			}
			// Free comes after Dispose so the proxy stays reachable through the handle while it
			// disposes; once freed, the token must not be passed to any entry again.
			gcHandle.Free();
		}
		catch (global::System.Exception)
		{
		}
	}
	/// <summary>
	/// Getters return a JNI null reference, or 0 for boolean results, when the token resolves to no
	/// proxy; no Java exception is raised here for that case.
	/// </summary>
	internal static unsafe _jobjectArray* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getActiveReaders(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobjectArray*)null;
		}
		return miteTiaSessionProxy.GetActiveReaders();
	}

	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getAuthenticationSensitivity(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.AuthenticationSensitivity;
	}
	/// <summary>
	/// The byte result is a Java boolean; the proxy's value is cast to byte with no other
	/// conversion.
	/// </summary>
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getAutoDispose(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.AutoDispose;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getClassificationMode(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.ClassificationMode;
	}
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getContactlessChipReadEnabled(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.ContactlessChipReadEnabled;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getCurrentDocument(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobject*)null;
		}
		return miteTiaSessionProxy.CurrentDocument;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getCurrentTransaction(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobject*)null;
		}
		return miteTiaSessionProxy.CurrentTransaction;
	}
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getDocumentDetectEnabled(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.DocumentDetectEnabled;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getDocumentTriggerMode(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.DocumentTriggerMode;
	}
	internal static unsafe _jobjectArray* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getDocumentTypes(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobjectArray*)null;
		}
		return miteTiaSessionProxy.GetDocumentTypes();
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getDuplexMode(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.DuplexMode;
	}
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getIsConnected(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.IsConnected;
	}
	/// <summary>
	/// Returns the proxy's own LibraryVersion string, separate from Module.getVersion, which
	/// reports this assembly's version.
	/// </summary>
	internal static unsafe _jstring* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getLibraryVersion(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jstring*)null;
		}
		return miteTiaSessionProxy.LibraryVersion;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getLicenseInfo(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobject*)null;
		}
		return miteTiaSessionProxy.LicenseInfo;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getManualDocumentType(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.ManualDocumentType;
	}
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getOrientationCorrection(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.OrientationCorrection;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getPlatformStatus(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.PlatformStatus;
	}
	internal static unsafe byte Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getPresentationCorrection(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return 0;
		}
		return (byte)miteTiaSessionProxy.PresentationCorrection;
	}
	/// <summary>
	/// The Java string reader is passed through as a raw JNI reference; the proxy receives it
	/// unconverted.
	/// </summary>
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getReaderInfo(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* reader)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.GetReaderInfo(reader);
	}
	internal static unsafe _jstring* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getSoftwareVersion(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jstring*)null;
		}
		return miteTiaSessionProxy.SoftwareVersion;
	}
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_getTransactionMode(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return null;
		}
		return miteTiaSessionProxy.TransactionMode;
	}
	/// <summary>
	/// Returns the proxy's result as a Java object, whereas triggerNewDocumentFromSample takes the
	/// same kind of stream argument and returns nothing.
	/// </summary>
	internal static unsafe _jobject* Java_CaldaVel_MiteTia_SDK_MiteTiaSession_loadDocumentFromSample(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* stream)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy == null)
		{
			return (_jobject*)null;
		}
		return miteTiaSessionProxy.LoadDocumentFromSample(stream);
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_newTransaction(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.NewTransaction();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_open(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.Open();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_resetDevice(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* deviceName)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ResetDevice(deviceName);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_restartService(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.RestartService();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_scanUnknownDocument(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ScanUnknownDocument();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_scanUnknownDocumentOnDevice(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* deviceName)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ScanUnknownDocumentOnDevice(deviceName);
		}
	}
	/// <summary>
	/// Setters pass the JNI reference or Java boolean byte through unchanged, and do nothing when
	/// the token resolves to no proxy.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setAuthenticationSensitivity(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.AuthenticationSensitivity = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setAutoDispose(JNIEnv_* env, _jclass* __unnamed001, int handle, byte value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.AutoDispose = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setClassificationMode(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ClassificationMode = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setContactlessChipReadEnabled(JNIEnv_* env, _jclass* __unnamed001, int handle, byte value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ContactlessChipReadEnabled = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDocumentDetectEnabled__IZ(JNIEnv_* env, _jclass* __unnamed001, int handle, byte value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.DocumentDetectEnabled = value;
		}
	}
	/// <summary>
	/// Overload with the signature (int, String, boolean): Ljava_lang_String_2 encodes
	/// Ljava/lang/String; with _ for / and _2 for ;, and it targets one reader instead of the
	/// session-wide setting.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDocumentDetectEnabled__ILjava_lang_String_2Z(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* reader, byte enable)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.SetDocumentDetectEnabled(reader, enable);
		}
	}
	/// <summary>
	/// Overload (int, DocumentTriggerType) for the session-wide trigger mode, mangled the same way
	/// as the setDocumentDetectEnabled pair.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDocumentTriggerMode__ILCaldaVel_MiteTia_SDK_DocumentTriggerType_2(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.DocumentTriggerMode = value;
		}
	}
	/// <summary>
	/// Overload (int, String, DocumentTriggerType) that sets the trigger mode for the named reader
	/// through SetDocumentTriggerMode.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDocumentTriggerMode__ILjava_lang_String_2LCaldaVel_MiteTia_SDK_DocumentTriggerType_2(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* reader, _jobject* mode)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.SetDocumentTriggerMode(reader, mode);
		}
	}
	/// <summary>
	/// Overload (int, DuplexModeType) assigning the session-wide DuplexMode property.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDuplexMode__ILCaldaVel_MiteTia_SDK_DuplexModeType_2(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.DuplexMode = value;
		}
	}
	/// <summary>
	/// Overload (int, String, DuplexModeType) that sets duplex mode for the named reader through
	/// SetDuplexMode.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setDuplexMode__ILjava_lang_String_2LCaldaVel_MiteTia_SDK_DuplexModeType_2(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* reader, _jobject* mode)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.SetDuplexMode(reader, mode);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setManualDocumentType(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.ManualDocumentType = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setOrientationCorrection(JNIEnv_* env, _jclass* __unnamed001, int handle, byte value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.OrientationCorrection = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setPresentationCorrection(JNIEnv_* env, _jclass* __unnamed001, int handle, byte value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.PresentationCorrection = value;
		}
	}
	/// <summary>
	/// The Java string key goes to SetReaderAccessKey as a raw JNI reference.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setReaderAccessKey(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* key)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.SetReaderAccessKey(key);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_setTransactionMode(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* value)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.TransactionMode = value;
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_startService(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.StartService();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_stopService(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.StopService();
		}
	}
	/// <summary>
	/// subscribeEvent and unsubscribeEvent pass the Java event-type object through unchanged.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_subscribeEvent(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* type)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.SubscribeEvent(type);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_triggerNewDocument(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.TriggerNewDocument();
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_triggerNewDocumentFromSample(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* stream)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.TriggerNewDocumentFromSample(stream);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_triggerNewDocumentOnDevice(JNIEnv_* env, _jclass* __unnamed001, int handle, _jstring* deviceName)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.TriggerNewDocumentOnDevice(deviceName);
		}
	}
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_MiteTiaSession_unsubscribeEvent(JNIEnv_* env, _jclass* __unnamed001, int handle, _jobject* type)
	{
		MiteTiaSessionProxy miteTiaSessionProxy = MiteTiaSessionProxy.FromHandle(env, handle);
		if (miteTiaSessionProxy != null)
		{
			miteTiaSessionProxy.UnsubscribeEvent(type);
		}
	}
	/// <summary>
	/// Unlike session free, this frees the GCHandle without disposing its target, and it also drops
	/// any exception, so a bad token produces no Java error.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_TransactionDocument_Bitmap_free(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		try
		{
			GCHandle gcHandle = (GCHandle)(IntPtr)handle;
			gcHandle.Free();
		}
		catch (global::System.Exception)
		{
		}
	}
	/// <summary>
	/// Same as Bitmap_free: the handle is freed and the target is not disposed.
	/// </summary>
	internal static unsafe void Java_CaldaVel_MiteTia_SDK_TransactionDocument_Document_free(JNIEnv_* env, _jclass* __unnamed001, int handle)
	{
		try
		{
			GCHandle gcHandle = (GCHandle)(IntPtr)handle;
			gcHandle.Free();
		}
		catch (global::System.Exception)
		{
		}
	}
	/// <summary>
	/// AssemblyResolve handler: for the one assembly name it recognises, loads that DLL from the
	/// requesting assembly's directory. For example, if the requester sits in directory D, it loads
	/// D plus the file name with .dll appended.
	/// </summary>
	internal static global::System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		try
		{
			AssemblyName requestedName = new AssemblyName(args.Name);
			// String.Compare is case-sensitive, so a request differing only in letter case falls
			// through to null.
			if (global::System.String.Compare(requestedName.Name, "CaldaVel.MiteTia.Platform.SDK") == 0)
			{
				// A null RequestingAssembly or Location makes GetDirectoryName or Combine throw,
				// and the catch below turns that into a null result.
				global::System.String directoryName = global::System.IO.Path.GetDirectoryName(args.RequestingAssembly.Location);
				global::System.String fileName = global::System.String.Format("{0}.dll", new object[1] { requestedName.Name });
				global::System.Reflection.Assembly assembly = global::System.Reflection.Assembly.LoadFrom(global::System.IO.Path.Combine(directoryName, fileName));
				if (assembly.GetName().Version >= requestedName.Version)
				{
					return assembly;
				}
			}
		}
		catch (global::System.Exception)
		{
		}
		// Returning null tells the runtime this handler could not supply the assembly.
		return null;
	}
	/// <summary>
	/// Entry for Module.getVersion: returns this assembly's version as a Java string.
	/// </summary>
	internal static unsafe _jstring* Java_CaldaVel_MiteTia_SDK_Module_getVersion(JNIEnv_* env, _jclass* __unnamed001)
	{
		try
		{
			global::System.String version = global::System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
			return Utility.GetString(env, version);
		}
		catch (global::System.Exception ex)
		{
			// Failures become a pending Java exception, and a null string is returned with it.
			Throw(env, Utility.GetException(env, ex));
			return (_jstring*)null;
		}
	}
	/// <summary>
	/// Returns true whenever __native_dllmain_reason holds any value other than -1, the value that
	/// marks code running outside DllMain.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		byte b;
		if ((int)__native_dllmain_reason == -1)
		{
			b = 0;
		}
		else
		{
			b = 1;
		}
		return (byte)b != 0;
	}
	/// <summary>
	/// True only for reason 1, the Windows DLL_PROCESS_ATTACH code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return (byte)(((int)__native_dllmain_reason == 1) ? 1u : 0u) != 0;
	}
	/// <summary>
	/// True only for reason 0, the Windows DLL_PROCESS_DETACH code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return (byte)(((int)__native_dllmain_reason == 0) ? 1u : 0u) != 0;
	}
	/// <summary>
	/// Returns true outside DllMain; inside it returns true only when the reason is neither process
	/// attach (1) nor detach (0). For example, reason 2 gives true and reason 1 gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		byte b;
		if ((int)__native_dllmain_reason == -1)
		{
			b = 0;
		}
		else
		{
			b = 1;
		}
		if ((byte)b == 0)
		{
			return true;
		}
		byte b2;
		// Same tests as IsInProcessAttach and IsInProcessDetach, inlined.
		if ((byte)(((int)__native_dllmain_reason == 1) ? 1u : 0u) == 0 && (byte)(((int)__native_dllmain_reason == 0) ? 1u : 0u) == 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}
		return (byte)b2 != 0;
	}
	/// <summary>
	/// Wraps both exceptions so the original load failure stays visible even though cleanup then
	/// failed too.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(global::System.Exception innerException, global::System.Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException(("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n"), innerException, nestedException);
	}
	internal static void ThrowModuleLoadException(global::System.String errorMessage)
	{
		throw new ModuleLoadException((global::System.String)(errorMessage));
	}
	internal static void ThrowModuleLoadException(global::System.String errorMessage, global::System.Exception innerException)
	{
		throw new ModuleLoadException((global::System.String)(errorMessage), (global::System.Exception)(innerException));
	}
	/// <summary>
	/// Adds handler to ModuleUninitializer._ModuleUninitializer; InitializeUninitializer registers
	/// DomainUnload this way.
	/// </summary>
	internal static void RegisterModuleUninitializer(global::System.EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}
	/// <summary>
	/// Ignores cookie and returns 0.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int DoNothing(void* cookie)
	{
		GC.KeepAlive((object)int.MaxValue);
		return 0;
	}
	/// <summary>
	/// Returns true when qy() is true and mx is false, or when qz() is true, na is false and
	/// __native_startup_state is 0; every other combination returns false.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		byte b;
		if ((!qy() || mx) && (!qz() || na || (int)__native_startup_state != 0))
		{
			b = 0;
		}
		else
		{
			b = 1;
		}
		return (byte)b != 0;
	}
	/// <summary>
	/// Reports mz as it stands.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsUninitialization()
	{
		return mz;
	}
	/// <summary>
	/// Each Reset method returns one field to its starting value and changes nothing else.
	/// </summary>
	internal static void ResetInitialized()
	{
		Initialized = 0;
	}
	internal static void ResetUninitialized()
	{
		Uninitialized = 0;
	}
	internal static void ResetIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}
	internal static void ResetInitializedVtables()
	{
		InitializedVtables = Progress.State.Initial;
	}
	internal static void ResetInitializedPerProcess()
	{
		InitializedPerProcess = Progress.State.Initial;
	}
	internal static void ResetInitializedPerAppDomain()
	{
		InitializedPerAppDomain = Progress.State.Initial;
	}
	internal static void ResetInitializedNative()
	{
		InitializedNative = Progress.State.Initial;
	}
	/// <summary>
	/// Records the stage message in languageSupport before calling rc, so any error later read from
	/// that message slot names this stage.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* languageSupport)
	{
		SetMessage((bn*)languageSupport, ("The C++ module failed to load while attempting to initialize the default appdomain.\n"));
		rc();
	}
	/// <summary>
	/// Records its stage message first, then registers DomainUnload so that unload events run the
	/// teardown.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void InitializeUninitializer(LanguageSupport* languageSupport)
	{
		SetMessage((bn*)languageSupport, ("The C++ module failed to load during registration for the unload events.\n"));
		RegisterModuleUninitializer((global::System.EventHandler)(DomainUnload));
	}
	[SecurityCritical]
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}
	/// <summary>
	/// Calls _exit_callback and clears mx; _cexit runs, the startup state returns to
	/// __uninitialized and nj is cleared, but only while nj is set; na is cleared last, and the
	/// result is 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int UninitializeDefaultDomainCallback(void* cookie)
	{
		_exit_callback();
		mx = false;
		if (nj)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			nj = false;
		}
		na = false;
		return 0;
	}
	/// <summary>
	/// Teardown runs once: it requires a non-zero Initialized, and the atomic exchange lets only
	/// the first caller that finds Uninitialized at 0 continue.
	/// </summary>
	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, global::System.EventArgs arguments)
	{
		if (Initialized != 0 && Interlocked.Exchange(ref Uninitialized, 1) == 0)
		{
			// nb is decremented before UninitializeAppDomain so the decision to call rt does not
			// depend on what that call does; rt runs only for the caller that brings nb to 0.
			bool flag = Interlocked.Decrement(ref nb) == 0;
			UninitializeAppDomain();
			if (flag)
			{
				rt();
			}
		}
	}
	/// <summary>
	/// Undoes the nb increment from InitializeLanguageSupport and runs app-domain teardown after a
	/// failed load; innerException is the failure that led here.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(LanguageSupport* languageSupport, global::System.Exception innerException)
	{
		// Same decrement-then-teardown order as DomainUnload, with rt only when nb reaches 0.
		try
		{
			bool flag = Interlocked.Decrement(ref nb) == 0;
			UninitializeAppDomain();
			if (flag)
			{
				rt();
			}
			return;
		}
		catch (global::System.Exception ex)
		{
			// A cleanup failure is reported together with innerException, so the first error is
			// not lost.
			ThrowNestedModuleLoadException(innerException, ex);
			return;
		}
		catch
		{
			// This catch takes thrown objects that are not System.Exception, so there is no nested
			// exception to pass.
			ThrowNestedModuleLoadException(innerException, null);
			return;
		}
	}
	/// <summary>
	/// Gives languageSupport a fresh message slot and returns the same pointer.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* languageSupport)
	{
		ConstructMessageRoot((bn*)languageSupport);
		return languageSupport;
	}
	/// <summary>
	/// Frees the message slot created by ConstructLanguageSupport.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void DestructLanguageSupport(LanguageSupport* languageSupport)
	{
		DestructMessageRoot((bn*)languageSupport);
	}
	/// <summary>
	/// Increments nb, then calls rq; on any failure it undoes the increment if it happened and
	/// rethrows as ModuleLoadException carrying the last stage message stored in languageSupport.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void InitializeLanguageSupport(LanguageSupport* languageSupport)
	{
		bool flag = false;
		// The constrained region makes the increment and flag assignment below run together; an
		// asynchronous abort cannot land between them.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMessage((bn*)languageSupport, ("The C++ module failed to load.\n"));
			// The empty try with the work inside finally is what gives that guarantee, since
			// finally blocks in a constrained region are not interrupted.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref nb);
				flag = true;
			}
			// Stage methods called from here can overwrite the message set just above, so a
			// failure reports the most recent stage.
			rq(languageSupport);
			return;
		}
		catch (global::System.Exception ex)
		{
			// flag is true only if nb was incremented, so Cleanup never decrements a count that
			// was not raised.
			if (flag)
			{
				Cleanup(languageSupport, ex);
			}
			// GetMessage reads whatever stage message was stored last in languageSupport.
			ThrowModuleLoadException(GetMessage((bn*)languageSupport), ex);
			return;
		}
		catch
		{
			if (flag)
			{
				Cleanup(languageSupport, null);
			}
			ThrowModuleLoadException(GetMessage((bn*)languageSupport), null);
			return;
		}
	}
	/// <summary>
	/// Allocates a GCHandle with a null target and stores its value as a 64-bit integer in the
	/// first 8 bytes of root; SetMessage, GetMessage and DestructMessageRoot all read the handle
	/// from there.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static bn* ConstructMessageRoot(bn* root)
	{
		IntPtr val = (IntPtr)GCHandle.Alloc((object)null);
		*(long*)root = (long)val.ToPointer();
		return root;
	}
	/// <summary>
	/// Frees the handle and then zeroes the first 8 bytes of root; it must run only once, after
	/// every SetMessage and GetMessage on this root.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void DestructMessageRoot(bn* root)
	{
		IntPtr val = new IntPtr(*(long*)root);
		GCHandle val2 = (GCHandle)val;
		val2.Free();
		*(long*)root = 0L;
	}
	/// <summary>
	/// Replaces the handle's target, so the new string is kept alive and the previous one is no
	/// longer held by the slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static bn* SetMessage(bn* root, global::System.String errorMessage)
	{
		IntPtr val = new IntPtr(*(long*)root);
		GCHandle val2 = (GCHandle)val;
		val2.Target = (object)errorMessage;
		return root;
	}
	/// <summary>
	/// Returns null if no message has been stored since ConstructMessageRoot.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static global::System.String GetMessage(bn* root)
	{
		IntPtr val = new IntPtr(*(long*)root);
		GCHandle val2 = (GCHandle)val;
		return (global::System.String)val2.Target;
	}
	/// <summary>
	/// Returns the lock's GCHandle boxed as a ValueType, or null when lockHandle is null; the
	/// ValueType return is what allows that null.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe global::System.ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			IntPtr intPtr = new IntPtr(lockHandle);
			return GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}
	/// <summary>
	/// Clears lockHandle first, so sf starts from an empty handle and value becomes the lock
	/// object.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void ConstructLock(object value)
	{
		lockHandle = (void*)0;
		sf(value);
	}
	/// <summary>
	/// Treats the lock as initialized whenever sg() returns non-null.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		return sg() != null;
	}
	/// <summary>
	/// The first call creates the lock and resets the count, so two calls leave lockRefCount at 2;
	/// later calls only add 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddLockRef()
	{
		if (!IsLockInitialized())
		{
			ConstructLock((object)new global::System.Object());
			lockRefCount = 0;
		}
		lockRefCount = lockRefCount + 1;
	}
	/// <summary>
	/// Each call subtracts 1; at exactly 0, sh is called. Calls must match AddLockRef, since
	/// nothing here keeps the count from going below 0.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RemoveLockRef()
	{
		lockRefCount = lockRefCount - 1;
		if (lockRefCount == 0)
		{
			sh();
		}
	}
	/// <summary>
	/// Monitor.Enter on the object from sg(); the same thread must later call ExitLock, or
	/// Monitor.Exit throws SynchronizationLockException.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterLock()
	{
		Monitor.Enter(sg());
	}
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(sg());
	}
	/// <summary>
	/// Enters only if the lock exists and returns whether it did, so the caller knows whether a
	/// matching TryExitLock is owed.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Exits only if the lock exists; it still assumes this thread holds the monitor.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Adds a reference, creating the lock if needed, then reports whether the lock now exists.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static bool InitializeLock()
	{
		AddLockRef();
		return IsLockInitialized();
	}
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void UninitializeLock()
	{
		RemoveLockRef();
	}
	/// <summary>
	/// Returns 1 after setting up the exit list, or 0 if the lock did not initialize; pe and pf
	/// both get the encoded buffer, and pd gets 32 entries.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (InitializeLock() == flag)
		{
			// 256 bytes hold 32 entries of 8 bytes each; AllocHGlobal throws OutOfMemoryException
			// rather than returning zero.
			IntPtr val = Marshal.AllocHGlobal(256);
			pe = (delegate*<void>*)EncodePointer(((IntPtr)val).ToPointer());
			pf = pe;
			pd = 32uL;
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Same setup for the app-domain list fields, but it returns 1 even when InitializeLock reports
	/// no lock and the buffer is never allocated.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (InitializeLock() == flag)
		{
			IntPtr val = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(((IntPtr)val).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}
	/// <summary>
	/// Handle of the module containing the ThisModule type, used by ResolveMethod to resolve
	/// tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static global::System.ModuleHandle ThisModuleHandle()
	{
		global::System.ModuleHandle result = typeof(ThisModule).Module.ModuleHandle;
		return result;
	}
	/// <summary>
	/// Treats the pointer value of methodToken as a metadata method token, cast to int, resolves it
	/// within this module, and returns the native entry point as a function pointer.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		IntPtr intPtr = ThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
		return (delegate*<void*>)((IntPtr)intPtr).ToPointer();
	}
}
