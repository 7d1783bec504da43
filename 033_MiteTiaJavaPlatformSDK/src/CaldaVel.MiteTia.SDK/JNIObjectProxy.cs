/*
 * Manages the lifetime of the session proxy and passes session events on. Native callers identify
 * a proxy by an integer that is turned back into a GCHandle and resolved to the object. Every
 * event handler here hands its arguments to DispatchEvent unchanged. Disposal goes through
 * Dispose(bool): an explicit Dispose releases native state and stops finalization, while the other
 * path only releases native state.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK
{
	internal sealed partial class MiteTiaSessionProxy : IDisposable
	{
		/// <summary>
		/// Releases native state before suppressing finalization, so a finalizer cannot later run
		/// the release a second time on this object.
		/// </summary>
		private void Destroy()
		{
			ReleaseNative();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The handle is an int produced from a GCHandle; it goes through IntPtr back to the
		/// GCHandle, and its Target is cast to the proxy.
		/// </summary>
		public unsafe static MiteTiaSessionProxy FromHandle(JNIEnv_* env, int handle)
		{
			try
			{
				return (MiteTiaSessionProxy)((GCHandle)(IntPtr)handle).Target;
			}
			catch (Exception e)
			{
				// Any failure, such as a bad handle or a Target of another type, becomes a Java
				// exception built by Utility.GetException and raised through
				// JClass.ThrowException; the caller then gets null and should check for a pending
				// Java exception.
				JClass.ThrowException(env, Utility.GetException(env, e));
			}
			return null;
		}

		/// <summary>
		/// This handler and all those below forward their argument unchanged to DispatchEvent; they
		/// differ only in the event they stand for and the argument type they accept.
		/// </summary>
		private void OnDocumentAlertAdded(DocumentAlertEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentClassified(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentFirstSideClassified(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentComplete(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentError(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentFieldChanged(DocumentFieldEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentFinalize(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentFlip(MiteTiaSessionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentImageAdded(DocumentImageEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentNew(DocumentEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnDocumentRegionAdded(DocumentRegionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnPlatformError(PlatformErrorEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnPlatformStatusChanged(PlatformStatusEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnReaderDocumentInserted(MiteTiaSessionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnReaderDocumentRemoved(MiteTiaSessionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnReaderKeyRequest(ReaderKeyRequestEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnReaderStatusChanged(ReaderStatusEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnTransactionComplete(TransactionEventArgs args)
		{
			DispatchEvent(args);
		}

		private void OnTransactionNew(TransactionEventArgs args)
		{
			DispatchEvent(args);
		}

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// True means an explicit Dispose: the full Destroy path runs, which also suppresses
			// finalization.
			if (disposing)
			{
				Destroy();
				return;
			}
			// False, the finalizer path, only releases native state, as finalization is already
			// under way.
			ReleaseNative();
		}

		/// <summary>
		/// Calls Dispose(true), which already suppresses finalization inside Destroy; the second
		/// SuppressFinalize call leaves that state unchanged.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
