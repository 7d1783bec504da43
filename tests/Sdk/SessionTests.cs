using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Sdk
{
	/// <summary>
	/// A real MiteTiaSession against a platform hosted over TCP on this machine.
	/// </summary>
	[Collection("Platform")]
	public class SessionTests
	{
		/// <summary>
		/// Returns an unopened session; the threading model and the port are set before Open.
		/// </summary>
		private static MiteTiaSession NewSession(int port, ThreadModel model)
		{
			MiteTiaSession session = new MiteTiaSession();
			session.ThreadingModel = model;
			// The port is an obsolete (compile-time error) member of the public surface.
			typeof(MiteTiaSession).GetProperty("PlatformListenerPort").SetValue(session, port);
			return session;
		}

		/// <summary>A field of the session's core (MiteTiaSessionBase).</summary>
		private static T Core<T>(MiteTiaSession session, string field)
		{
			// Fields are read by name, so a renamed field gives a NullReferenceException.
			object core = typeof(MiteTiaSession).GetField("m_Base", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session);
			return (T)core.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(core);
		}

		[Fact]
		public void SessionOpensReadsThePlatformReceivesEventsOnItsEventThreadAndCloses()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				string documentId = null, threadName = null;
				ManualResetEvent received = new ManualResetEvent(false);
				session.DocumentNew += e => { documentId = e.Document.DocumentInfo.Id; threadName = Thread.CurrentThread.Name; received.Set(); };

				session.Open();
				Assert.True(session.IsConnected);
				Assert.Equal(PlatformState.Ready, session.PlatformStatus);
				Assert.Equal("SampleReader", session.GetActiveReaders()[0].DeviceName);
				Assert.Equal(new Version(6, 0, 8, 48), session.SoftwareVersion);

				session.TriggerNewDocument();
				Assert.True(received.WaitOne(10000), "DocumentNew was not dispatched");
				Assert.Equal("D1", documentId);
				// The name of the session's event thread in the multi-threaded model.
				Assert.Equal("Platform SDK Event Thread", threadName);

				session.Close();
				Assert.True(platform.SessionClosed.WaitOne(5000));
				Assert.False(session.IsConnected);
				Assert.Equal(PlatformState.Disconnected, session.PlatformStatus);
			}
		}

		[Fact]
		public void IdleSessionStillReceivesEventsAfterThePlatformsReceiveTimeout()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				ManualResetEvent received = new ManualResetEvent(false);
				session.DocumentNew += e => received.Set();
				// The 40-second timeout and the 45-second sleep leave the channel idle past the
				// timeout, so this test takes at least 45 seconds.
				platform.SetReceiveTimeout(TimeSpan.FromSeconds(40));
				session.Open();

				Thread.Sleep(45000);
				platform.TriggerNewDocument("SampleReader");
				Assert.True(received.WaitOne(10000), "DocumentNew was not dispatched to the idle session");
			}
		}

		[Fact]
		public void PlatformIsAskedOnlyForTheEventTypesThatHaveHandlers()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				DocumentEventHandler onNew = e => { };
				ReaderStatusEventHandler onStatus = e => { };
				session.DocumentNew += onNew;
				session.ReaderStatusChanged += onStatus;
				session.Open();
				// Each removal sends the remaining set: first DocumentNew alone, then None. Close
				// adds no entry.
				session.ReaderStatusChanged -= onStatus;
				session.DocumentNew -= onNew;
				session.Close();

				Assert.Equal(new[] {
					MiteTiaSessionEventType.DocumentNew | MiteTiaSessionEventType.ReaderStatusChanged,
					MiteTiaSessionEventType.DocumentNew,
					MiteTiaSessionEventType.None }, platform.EventTypesReceived.ToArray());
			}
		}

		[Fact]
		public void SingleThreadedSessionDispatchesEventsOnTheThreadThatOpenedIt()
		{
			using (FakePlatform platform = new FakePlatform())
			{
				int uiThread = 0, statusThread = 0, documentThread = 0;
				PlatformState status = PlatformState.Disconnected;
				Exception failure = null;
				Thread ui = new Thread(() =>
				{
					try
					{
						uiThread = Thread.CurrentThread.ManagedThreadId;
						// Mono's Application.ExitThread quits the loop of the thread that first used Windows Forms only,
						// so this loop runs for a form and ends when the form closes.
						using Form form = new Form { ShowInTaskbar = false };
						MiteTiaSession session = NewSession(platform.Port, ThreadModel.SingleThreaded);
						session.PlatformStatusChanged += e => { status = e.NewPlatformStatus; statusThread = Thread.CurrentThread.ManagedThreadId; };
						// The handler closes the session and then the form, which ends
						// Application.Run.
						session.DocumentNew += e => { documentThread = Thread.CurrentThread.ManagedThreadId; session.Close(); form.Close(); };
						session.Open();
						session.TriggerNewDocument();
						// If no event arrives, the form closes after 10 seconds, so the thread
						// ends well inside Join's 20 seconds.
						using (System.Windows.Forms.Timer timeout = new System.Windows.Forms.Timer { Interval = 10000 })
						{
							timeout.Tick += (s, e) => form.Close();
							timeout.Start();
							// In the single-threaded model events are dispatched through this
							// thread's message loop.
							Application.Run(form);
						}
						session.Dispose();
					}
					catch (Exception ex)
					{
						failure = ex;
					}
				});
				// Windows Forms needs an STA thread.
				ui.SetApartmentState(ApartmentState.STA);
				UiThread.Claim();
				ui.Start();
				Assert.True(ui.Join(20000));
				Assert.Null(failure);
				// Busy comes from the status event that the platform raises just before
				// DocumentNew.
				Assert.Equal(PlatformState.Busy, status);
				Assert.Equal(uiThread, statusThread);
				Assert.Equal(uiThread, documentThread);
			}
		}

		[Fact]
		public void OpenSessionReportsTheStoppedServiceAndConnectsOnceItRunsAgain()
		{
			// The service cannot be started from this path. Open then returns with Stopped instead
			// of throwing, as it does when the variable is unset.
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", "/nonexistent/PlatformService.exe");
			try
			{
				int port = FakePlatform.FreePort();
				using (MiteTiaSession session = NewSession(port, ThreadModel.MultiThreaded))
				{
					session.Open();
					Assert.Equal(PlatformState.Stopped, session.PlatformStatus);
					using (new FakePlatform(port))
					{
						// Asking for the status connects to the platform now listening on the
						// port.
						Assert.Equal(PlatformState.Ready, session.PlatformStatus);
					}
					// The platform was disposed, so the status falls back to Stopped.
					Assert.Equal(PlatformState.Stopped, session.PlatformStatus);
					using (new FakePlatform(port))
					{
						Assert.Equal(PlatformState.Ready, session.PlatformStatus);
						Assert.True(session.IsConnected);
					}
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
			}
		}

		[Fact]
		public void RequestQueuedBehindOneThatTimedOutFailsWithAMiteTiaExceptionAndTheSessionConnectsAgain()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				session.Open();
				// The session's requests time out after two seconds instead of a minute.
				Core<IContextChannel>(session, "m_Platform").OperationTimeout = TimeSpan.FromSeconds(2);
				// Status requests now go unanswered.
				platform.Answering.Reset();
				// ToString only forces the property read on another thread.
				Thread unanswered = new Thread(() => session.PlatformStatus.ToString());
				unanswered.Start();
				// The half-second pause makes the status request outstanding before the next call
				// queues behind it.
				Thread.Sleep(500);

				Exception queued = Record.Exception(() => session.SoftwareVersion);
				// Released so the held request and its thread can end.
				platform.Answering.Set();
				Assert.IsType<MiteTiaException>(queued);
				Assert.True(unanswered.Join(10000));
				platform.Dispose();
				// A new platform on the same port; the next status request connects to it.
				using (new FakePlatform(platform.Port))
				{
					Assert.Equal(PlatformState.Ready, session.PlatformStatus);
					session.Close();
				}
			}
		}

		[Fact]
		public void OpenSessionWhosePlatformWentAwayConnectsAgainByItselfAndReportsTheStatus()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				ManualResetEvent ready = new ManualResetEvent(false);
				session.PlatformStatusChanged += e => { if (e.NewPlatformStatus == PlatformState.Ready) ready.Set(); };
				session.Open();
				Assert.True(ready.WaitOne(10000));
				// Reset so the wait below sees only the Ready of the reconnection.
				ready.Reset();
				// The session keeps itself open every half second instead of every 30 seconds, and its requests time out after
				// two seconds instead of a minute (Mono's aborted service host leaves the session's connection unanswered).
				Core<System.Threading.Timer>(session, "m_KeepAlive").Change(500, 500);
				Core<IContextChannel>(session, "m_Platform").OperationTimeout = TimeSpan.FromSeconds(2);
				platform.Dispose();
				using (new FakePlatform(platform.Port))
				{
					Assert.True(ready.WaitOne(10000), "The session did not connect again by itself");
					Assert.True(session.IsConnected);
				}
			}
		}

		[Fact]
		public void SessionOpenedWhileItsServiceIsStoppedConnectsByItselfOnceThePlatformRuns()
		{
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", "/nonexistent/PlatformService.exe");
			try
			{
				int port = FakePlatform.FreePort();
				using (MiteTiaSession session = NewSession(port, ThreadModel.MultiThreaded))
				{
					ManualResetEvent ready = new ManualResetEvent(false);
					session.PlatformStatusChanged += e => { if (e.NewPlatformStatus == PlatformState.Ready) ready.Set(); };
					session.Open();
					Assert.False(session.IsConnected);
					// The session keeps itself open every half second instead of every 30 seconds.
					Core<System.Threading.Timer>(session, "m_KeepAlive").Change(500, 500);
					using (new FakePlatform(port))
					{
						Assert.True(ready.WaitOne(10000), "The session did not connect by itself");
					}
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
			}
		}

		[Fact]
		public void SettingReadWhileThePlatformGoesAwayGivesTheKeptValue()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				session.Open();
				Core<IContextChannel>(session, "m_Platform").OperationTimeout = TimeSpan.FromSeconds(2);
				platform.Dispose();

				// DemoApplication reads it from its window's timer, which a MiteTiaException would end.
				Assert.Equal(DocumentTriggerType.ManualTrigger, session.DocumentTriggerMode);
				Assert.False(session.IsConnected);
			}
		}

		[Fact]
		public void SettingWhoseReplyCannotBeReadGivesTheKeptValueAndTheSessionConnectsAgain()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				session.Open();
				Assert.Equal(DocumentTriggerType.AutomaticTrigger, session.DocumentTriggerMode);
				// Only the next reply is replaced.
				platform.NextReplyUnreadable = 1;

				// DemoApplication reads it from its window's timer, which the proxy's NullReferenceException ended.
				Assert.Equal(DocumentTriggerType.ManualTrigger, session.DocumentTriggerMode);
				Assert.False(session.IsConnected);
				// The status request connects the session again.
				Assert.Equal(PlatformState.Ready, session.PlatformStatus);
				Assert.True(session.IsConnected);
			}
		}

		[Fact]
		public void StatusRequestToAPlatformThatDoesNotAnswerEndsBeforeTheBindingsMinute()
		{
			using (FakePlatform platform = new FakePlatform())
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				session.Open();
				// As a platform that ended, which Mono's channel does not notice
				platform.Answering.Reset();
				DateTime asked = DateTime.UtcNow;

				Assert.Equal(PlatformState.Disconnected, session.PlatformStatus);
				// 30 seconds is half of the binding's minute.
				Assert.InRange(DateTime.UtcNow - asked, TimeSpan.Zero, TimeSpan.FromSeconds(30));
				Assert.False(session.IsConnected);
				// Released so the platform's call thread ends before disposal.
				platform.Answering.Set();
			}
		}

		[Fact]
		public void SessionThatConnectsAgainKeepsTheDocumentItsClientHolds()
		{
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", "/nonexistent/PlatformService.exe");
			try
			{
				using (FakePlatform platform = new FakePlatform())
				using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
				{
					Document held = null;
					ManualResetEvent received = new ManualResetEvent(false);
					// With AutoDispose set, the document the handler holds must still survive the
					// reconnection and Close.
					session.AutoDispose = true;
					session.DocumentNew += e => { held = e.Document; received.Set(); };
					session.Open();
					session.TriggerNewDocument();
					Assert.True(received.WaitOne(10000), "DocumentNew was not dispatched");

					// The session ends its channel as it stops the service, and connects again when asked for the platform's status.
					session.StopService();
					Assert.Equal(PlatformState.Ready, session.PlatformStatus);
					Assert.NotNull(held.DocumentInfo);
					// DemoApplication's window still shows it after its Session Open menu closed the session.
					session.Close();
					Assert.NotNull(held.DocumentInfo);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
			}
		}

		[Fact]
		public void ChannelThatThePlatformDoesNotTakeIsGivenUpAndAnotherOpened()
		{
			// As Mono's net.tcp listener can: the first connection is held without an answer, then the platform listens.
			int port = FakePlatform.FreePort();
			// A plain TCP listener accepts the connection but never answers the net.tcp exchange.
			TcpListener front = new TcpListener(IPAddress.Loopback, port);
			front.Start();
			MiteTiaSession session = NewSession(port, ThreadModel.MultiThreaded);
			// Open blocks on the held connection, so it runs on a task.
			Task opening = Task.Run(() => session.Open());
			TcpClient held = front.AcceptTcpClient();
			// Stopping the listener frees the port for the platform. The accepted connection stays
			// open until the wait below ends.
			front.Stop();
			using (FakePlatform platform = new FakePlatform(port))
			using (session)
			{
				bool opened = opening.Wait(30000);
				held.Close();
				Assert.True(opened, "Open waits for the connection that was not taken");
				Assert.Equal(PlatformState.Ready, session.PlatformStatus);
			}
		}

		[Fact]
		public void CallThatWaitedForASessionThatFailedToOpenDoesNotGoOutOnItsChannel()
		{
			// RefuseSession starts unset, so OpenSession blocks until the test releases it.
			using (FakePlatform platform = new FakePlatform { RefuseSession = new ManualResetEvent(false) })
			using (MiteTiaSession session = NewSession(platform.Port, ThreadModel.MultiThreaded))
			{
				Task opening = Task.Run(() => session.Open());
				Assert.True(platform.SessionRequested.WaitOne(10000));
				// DemoApplication's window timer reads a setting meanwhile; it waits for the session to open.
				Task<Exception> call = Task.Run(() => Record.Exception(() => session.SoftwareVersion));
				// The half-second pause lets the call queue behind the pending Open before the
				// refusal is released.
				Thread.Sleep(500);

				platform.RefuseSession.Set();
				// Task.Wait wraps the failure in an AggregateException; its inner exception is the
				// session's.
				Assert.IsType<MiteTiaException>(Record.Exception(() => opening.Wait()).InnerException);
				Assert.True(call.Wait(10000), "The call went out on the channel that the session gave up, and waits for its answer");
				Assert.IsType<MiteTiaException>(call.Result);
				// Zero proves the queued call never reached the platform.
				Assert.Equal(0, platform.SoftwareVersionRequests);
			}
		}

		[Fact]
		public void OpenWithoutARunningPlatformFailsWithAMiteTiaException()
		{
			using (MiteTiaSession session = NewSession(FakePlatform.FreePort(), ThreadModel.MultiThreaded))
			{
				Assert.Throws<MiteTiaException>(() => session.Open());
				Assert.False(session.IsConnected);
				// Calls after a failed Open throw as well.
				Assert.Throws<MiteTiaException>(() => session.GetActiveReaders());
			}
		}
	}
}
