using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.SDK
{
   /// <summary>
   /// Windows Message Window Handler base on NativeWindow
   /// </summary>
   internal class MiteTiaSessionMessageWindow : NativeWindow
   {
      /// <summary>
      /// As parent, this value makes the window message-only: it receives posted messages but is
      /// never shown and gets no broadcasts.
      /// </summary>
      const int HWND_MESSAGE = -3;

      const int WM_USER = 0x0400; 
      /// <summary>
      /// Numbered above WM_USER so it cannot clash with messages the system defines.
      /// </summary>
      public const int WM_MITETIA_SERVICE_QUEUE = WM_USER + 1;

      [DllImport("user32.dll")]
      // Post a message to another application's message queue
      private static extern bool PostMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, IntPtr lParam);

      [DllImport("kernel32.dll")]
      // Get the last error.
      private static extern int GetLastError();

      /// <summary>
      /// Constructor
      /// </summary>
      public MiteTiaSessionMessageWindow()
         : base()
      {
         CreateParams cp = new CreateParams();
         // A message-only window where Windows has them; elsewhere a window that is never shown.
         if (Environment.OSVersion.Platform == PlatformID.Win32NT)
         {
            cp.Parent = (IntPtr)HWND_MESSAGE;
         }
         else
         {
            cp.Caption = string.Empty;
         }

         // The handle belongs to the constructing thread, so WndProc and the event run there, and
         // that thread must pump messages.
         CreateHandle(cp);

      }

      /// <summary>
      /// Post an Event Message.
      /// </summary>
      public void PostEventMessage()
      {
         // Check to see if the message was posted
         if (!PostMessage(Handle, WM_MITETIA_SERVICE_QUEUE, IntPtr.Zero, IntPtr.Zero))
         {
            // A failed post is only traced; the event is not raised and the caller is not told.
            int error = GetLastError();
            ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, "MiteTiaSessionMessageWindow: Error {0} posting message in PostEventMessage", error);
         }
      }

      /// <summary>
      /// Delegate signature to handle Event Messages from the Server.
      /// </summary>
      internal delegate void ServiceEventQueueHandler();

      /// <summary>
      /// Event Messages for Server. 
      /// </summary>
      public event ServiceEventQueueHandler ServiceEventQueue;

      /// <summary>
      /// Windows Procedure Message Handler
      /// </summary>
      /// <param name="m"></param>
      protected override void WndProc(ref Message m)
      {
         switch (m.Msg)
         {
            case (WM_MITETIA_SERVICE_QUEUE):
               if (ServiceEventQueue != null)
               {
                  ServiceEventQueue();
               }
               break;
            default:
               // Every other message gets default handling.
               DefWndProc(ref m);
               break;
         }
      }

   }
}
