using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CaldaVel.Common;
using Xunit;

namespace MiteTia.Tests.Common
{
	/// <summary>
	/// The log is one per process: these tests run one after another.
	/// </summary>
	[Collection("CaldaVel.Common.Log")]
	public class LogTests : IDisposable
	{
		private readonly string m_Folder = CommonTestSupport.NewFolder();

		public LogTests()
		{
			// Close any log an earlier test left open, so each test opens and checks its own file.
			Log.Close();
			Log.Filter = Log.Category.Error | Log.Category.Warning | Log.Category.Info;
			Log.RetentionDays = 0;
			Log.Encrypted = false;
		}

		public void Dispose()
		{
			Log.Close();
			Log.Encrypted = false;
			// The rollover test sets MaxLength to 1; putting it back to 0 keeps that limit out of
			// later tests.
			Log.MaxLength = 0;
			Directory.Delete(m_Folder, true);
		}

		// The entries this test wrote (other tests running meanwhile may log too): their texts start with "t:"
		private static XmlNode[] Entries(XmlDocument doc)
		{
			return doc.SelectNodes("/log/entry").Cast<XmlNode>().Where(n => n.InnerText.StartsWith("t:")).ToArray();
		}

		private static XmlNode[] Entries(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return Entries(doc);
		}

		[Fact]
		public void OpenWriteAndClose()
		{
			Log.Open(Path.Combine(m_Folder, "debug {0:yyyyMMdd}.xml"));
			string file = Log.Filename;
			// The characters < and & go through XML escaping and come back unchanged in InnerText.
			Log.Info("t:reader <{0}> & ready", "A1");
			// Debug is not in the filter the constructor sets, so Single below expects only the
			// Info entry.
			Log.Debug("t:not written: debug is filtered out");
			Log.Close();

			Assert.Equal(Path.Combine(m_Folder, string.Format("debug {0:yyyyMMdd}.xml", DateTime.Now)), file);
			XmlNode entry = Assert.Single(Entries(file));
			Assert.Equal("Info", entry.Attributes["type"].Value);
			Assert.Equal("t:reader <A1> & ready", entry.InnerText);
		}

		[Fact]
		public void ReopeningAppendsInsideTheDocument()
		{
			string file = Path.Combine(m_Folder, "service.xml");
			Log.Open(file);
			Log.Warning("t:first");
			Log.Close();
			// With false the entries are appended inside the existing <log> root, so the file
			// still loads as one document.
			Log.Open(file, false);
			Log.Error("t:second");
			Log.Close();

			Assert.Equal(new[] { "t:first", "t:second" }, Entries(file).Select(n => n.InnerText).ToArray());

			// With true the log starts over and the earlier entries are gone.
			Log.Open(file, true);
			Log.Close();
			Assert.Empty(Entries(file));
		}

		[Fact]
		public void OldLogsArePurgedOnOpen()
		{
			string old = Path.Combine(m_Folder, "debug 20200101.xml");
			string recent = Path.Combine(m_Folder, "debug 20200102.xml");
			File.WriteAllText(old, "<log/>");
			File.WriteAllText(recent, "<log/>");
			// Both names match the pattern, so only the age decides: 10 days is past the 5-day
			// retention and 1 day is not.
			File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
			File.SetLastWriteTime(recent, DateTime.Now.AddDays(-1));

			Log.RetentionDays = 5;
			Log.Open(Path.Combine(m_Folder, "debug {0:yyyyMMdd}.xml"));
			Log.Close();

			Assert.False(File.Exists(old));
			Assert.True(File.Exists(recent));
		}

		[Fact]
		public void EncryptedLogLinesDecodeToTheEntries()
		{
			string file = Path.Combine(m_Folder, "secure.log");
			Log.Encrypted = true;
			Log.Open(file);
			Log.Info("t:secret reader serial 123");
			Log.Close();
			Log.Open(file, false);
			Log.Info("t:second session");
			Log.Close();

			Assert.DoesNotContain("secret", File.ReadAllText(file));
			EnDeCoder coder = new EnDeCoder();
			// Each line decodes on its own. Joined, the lines of both sessions form one XML
			// document.
			string xml = string.Concat(File.ReadAllLines(file).Select(coder.DecodeString));
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			Assert.Equal(new[] { "t:secret reader serial 123", "t:second session" }, Entries(doc).Select(n => n.InnerText).ToArray());
		}

		[Fact]
		public void SizeRolloverGoesOnWhenTheLogCannotBeMoved()
		{
			// Another program writes roll.xml, so this log is roll_1.xml; the next numbered name is taken
			string file = Path.Combine(m_Folder, "roll.xml");
			File.WriteAllText(Path.Combine(m_Folder, "roll.3.xml"), "<log/>");
			using (File.Open(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
			{
				Log.MaxLength = 1;
				Log.Open(file);
				// This one long entry goes past MaxLength, so the next entry is written after the
				// rollover attempt.
				Log.Info("t:" + new string('x', 1100000));
				Log.Info("t:after rollover");
				Log.Close();
			}

			Assert.Equal("t:after rollover", Entries(Path.Combine(m_Folder, "roll_1.xml")).Last().InnerText);
		}

		[Fact]
		public void ManySuppressedThreadsStaySuppressed()
		{
			string file = Path.Combine(m_Folder, "quiet.xml");
			Log.Open(file);
			// Each barrier waits for all 20 threads. Every thread is suppressed before any of them
			// logs and stays suppressed until all have logged, so exactly 20 warnings and no Info
			// entries are expected.
			using (Barrier barrier = new Barrier(20))
			{
				Thread[] threads = Enumerable.Range(0, 20).Select(i => new Thread(() =>
				{
					Log.SuppressAllCategoriesExcept(Log.Category.Warning);
					barrier.SignalAndWait();
					Log.Info("t:suppressed");
					Log.Warning("t:warning");
					barrier.SignalAndWait();
					Log.ResumeAllCategories();
				})).ToArray();
				foreach (Thread thread in threads)
				{
					thread.Start();
				}
				foreach (Thread thread in threads)
				{
					thread.Join();
				}
			}
			Log.Close();

			Assert.Equal(Enumerable.Repeat("t:warning", 20).ToArray(), Entries(file).Select(n => n.InnerText).ToArray());
		}
	}
}
