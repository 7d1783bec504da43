/*
 * Holds shared JNI helpers: a process-wide cache of Java class references plus copies of byte
 * arrays and strings between managed and Java memory. GlobalInit fills the cache once by looking
 * up a fixed list of class names and keeping a global reference to each class found; GetClass only
 * reads that cache, and GlobalFree deletes the references and clears it. The string and byte
 * helpers copy data through unmanaged buffers that they always free in finally blocks, so those
 * buffers never outlive the call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK
{
	internal sealed class Utility
	{
		/// <summary>
		/// Maps slash-separated Java class names to global class references; null means GlobalInit
		/// has not run or GlobalFree has cleared the cache.
		/// </summary>
		private static IDictionary<string, IntPtr> _classes = null;

		private Utility()
		{
		}

		/// <summary>
		/// Copies arr into a new Java byte array of the same length, for example 3 bytes become a
		/// 3-element byte[]; a null arr throws at arr.Length before anything is allocated.
		/// </summary>
		public unsafe static _jbyteArray* GetByteArray(JNIEnv_* env, byte[] arr)
		{
			IntPtr source = IntPtr.Zero;
			_jbyteArray* jArr = null;
			try
			{
				// The bytes pass through an unmanaged buffer because SetByteArrayRegion reads from
				// a native pointer; the finally block frees that buffer even if a JNI call throws.
				source = Marshal.AllocHGlobal(arr.Length);
				Marshal.Copy(arr, 0, source, arr.Length);
				jArr = (_jbyteArray*)JNIEnvFunctions.NewByteArray(env, arr.Length);
				JNIEnvFunctions.SetByteArrayRegion(env, jArr, 0, arr.Length, (sbyte*)(void*)source);
			}
			finally
			{
				if (source != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(source);
				}
			}
			return jArr;
		}

		/// <summary>
		/// Never calls into Java: it returns null when the cache is null or the name is absent,
		/// including names whose FindClass failed during GlobalInit.
		/// </summary>
		public unsafe static _jclass* GetClass(JNIEnv_* env, string name)
		{
			_jclass* result = null;
			if (_classes != null)
			{
				IntPtr value = IntPtr.Zero;
				if (_classes.TryGetValue(name, out value))
				{
					result = (_jclass*)(void*)value;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a managed copy of a Java string; a null jstring maps to null.
		/// </summary>
		public unsafe static string GetString(JNIEnv_* env, _jstring* value)
		{
			if ((IntPtr)(void*)value == IntPtr.Zero)
			{
				return null;
			}
			char* chars = null;
			string result;
			try
			{
				// GetStringChars gives UTF-16 characters that PtrToStringUni copies into a managed
				// string; the finally block releases them even when the return sits inside the
				// try.
				chars = (char*)(void*)JNIEnvFunctions.GetStringChars(env, value, (byte*)null);
				result = Marshal.PtrToStringUni((IntPtr)(void*)chars);
				return result;
			}
			finally
			{
				if ((IntPtr)(void*)chars != IntPtr.Zero)
				{
					JNIEnvFunctions.ReleaseStringChars(env, value, (ushort*)(void*)chars);
				}
			}
		}

		/// <summary>
		/// Builds a new Java string from a managed one; null maps to null.
		/// </summary>
		public unsafe static _jstring* GetString(JNIEnv_* env, string value)
		{
			if (value == null)
			{
				return null;
			}
			IntPtr source = IntPtr.Zero;
			_jstring* result;
			try
			{
				// The string is copied into unmanaged UTF-16 memory because NewString takes a
				// native pointer; the length passed is the UTF-16 unit count, so "abc" gives 3,
				// and the buffer is freed once NewString has copied it.
				source = Marshal.StringToHGlobalUni(value);
				result = JNIEnvFunctions.NewString(env, (ushort*)(void*)source, value.Length);
			}
			finally
			{
				if (source != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(source);
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes every cached global class reference, then nulls the cache so that a later
		/// GlobalInit builds it again.
		/// </summary>
		public unsafe static void GlobalFree(JNIEnv_* env)
		{
			if (_classes != null)
			{
				foreach (IntPtr value in _classes.Values)
				{
					JNIEnvFunctions.DeleteGlobalRef(env, (_jobject*)(void*)value);
				}
				// Clearing after deletion stops GetClass from handing out references that were
				// already deleted.
				_classes = null;
			}
		}

		/// <summary>
		/// Fills the class cache only when it is null, so repeat calls do nothing until GlobalFree
		/// clears it.
		/// </summary>
		public unsafe static void GlobalInit(JNIEnv_* env)
		{
			if (_classes == null)
			{
				// The 44 class names whose references are cached; each must be unique, because
				// Dictionary.Add throws on a duplicate key.
				string[] classNames = new string[44]
				{
					"CaldaVel/MiteTia/SDK/MiteTiaException",
					"CaldaVel/MiteTia/SDK/AuthenticationSensitivityType",
					"CaldaVel/MiteTia/SDK/ClassificationMode",
					"CaldaVel/MiteTia/SDK/DocumentTriggerType",
					"CaldaVel/MiteTia/SDK/DuplexModeType",
					"CaldaVel/MiteTia/SDK/Events/MiteTiaSessionEventType",
					"CaldaVel/MiteTia/SDK/Events/DocumentAlertEvent",
					"CaldaVel/MiteTia/SDK/Events/DocumentEvent",
					"CaldaVel/MiteTia/SDK/Events/DocumentFieldEvent",
					"CaldaVel/MiteTia/SDK/Events/DocumentImageEvent",
					"CaldaVel/MiteTia/SDK/Events/DocumentRegionEvent",
					"CaldaVel/MiteTia/SDK/Events/PlatformErrorEvent",
					"CaldaVel/MiteTia/SDK/Events/PlatformStatusEvent",
					"CaldaVel/MiteTia/SDK/Events/ReaderKeyRequestEvent",
					"CaldaVel/MiteTia/SDK/Events/ReaderStatusEvent",
					"CaldaVel/MiteTia/SDK/Events/TransactionEvent",
					"CaldaVel/MiteTia/SDK/LicenseInfo",
					"CaldaVel/MiteTia/SDK/PlatformState",
					"CaldaVel/MiteTia/SDK/ReaderInfo",
					"CaldaVel/MiteTia/SDK/ReaderStatus",
					"CaldaVel/MiteTia/SDK/Text/DocumentRegionText",
					"CaldaVel/MiteTia/SDK/Text/TextCharacter",
					"CaldaVel/MiteTia/SDK/Text/TextLine",
					"CaldaVel/MiteTia/SDK/Text/TextParagraph",
					"CaldaVel/MiteTia/SDK/TransactionDocument/AuthenticationResult",
					"CaldaVel/MiteTia/SDK/TransactionDocument/Bitmap",
					"CaldaVel/MiteTia/SDK/TransactionDocument/Document",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentAlert",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentClass",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentCompletionStatus",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentDataSource",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentElement",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentField",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentImage",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentInfo",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentObject",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentProperty",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentRegion",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentSide",
					"CaldaVel/MiteTia/SDK/TransactionDocument/DocumentType",
					"CaldaVel/MiteTia/SDK/TransactionDocument/Transaction",
					"CaldaVel/MiteTia/SDK/TransactionDocument/TransactionInfo",
					"CaldaVel/MiteTia/SDK/TransactionDocument/ClassificationDetails",
					"CaldaVel/MiteTia/SDK/TransactionModeType"
				};
				_classes = new Dictionary<string, IntPtr>();
				foreach (string className in classNames)
				{
					_jclass* foundClass;
					// FindClass expects a native C string, so each name is copied into unmanaged
					// ANSI memory, which finally frees after every lookup.
					IntPtr ansiName = Marshal.StringToHGlobalAnsi(className);
					try
					{
						foundClass = (_jclass*)(void*)JNIEnvFunctions.FindClass(env, (sbyte*)(void*)ansiName);
						// A class that FindClass cannot find is skipped without error, and
						// GetClass then returns null for that name.
						if ((IntPtr)(void*)foundClass != IntPtr.Zero)
						{
							// FindClass returns a reference that is valid only during the current
							// native call; a global reference keeps the class usable across calls
							// until GlobalFree deletes it.
							IntPtr value = (IntPtr)(void*)JNIEnvFunctions.NewGlobalRef(env, (_jobject*)(void*)foundClass);
							_classes.Add(className, value);
						}
					}
					finally
					{
						Marshal.FreeHGlobal(ansiName);
					}
				}
			}
		}
	}
}
