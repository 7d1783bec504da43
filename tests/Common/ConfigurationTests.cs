using System;
using System.IO;
using System.Text;
using CaldaVel.Common;
using Xunit;

namespace MiteTia.Tests.Common
{
	public class ConfigurationTests : IDisposable
	{
		/// <summary>
		/// xUnit creates the class anew for each test, so each test gets its own folder.
		/// </summary>
		private readonly string m_Folder = CommonTestSupport.NewFolder();

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		public ConfigurationTests()
		{
			// Loading a Configuration first runs the strong-name check; marking it done lets the
			// unsigned test build through.
			CommonTestSupport.PassSecurityCheck();
		}

		private string WriteEncodedConfiguration(string name, bool compress)
		{
			string file = Path.Combine(m_Folder, name);
			byte[] xml = Encoding.UTF8.GetBytes(
				"<service><port>8733</port><filter>warning</filter><readers><reader name=\"a\"/><reader name=\"b\"/></readers></service>");
			using (MemoryStream encoded = new EnDeCoder().EncodeStream(new MemoryStream(xml), compress))
			{
				File.WriteAllBytes(file, encoded.ToArray());
			}
			return file;
		}

		[Fact]
		public void LoadEncodedFileReadTypedValuesAndSave()
		{
			string file = WriteEncodedConfiguration("service.xml", true);

			Configuration config = Configuration.LoadFile(file);
			ConfigurationNode root = config.RootNode;
			Assert.Equal(8733, root.GetInt32("port"));
			Assert.Equal(Log.Category.Warning, root.GetEnum("filter", typeof(Log.Category)));
			Assert.Equal(2, root["readers"].GetNodes("reader").Count);
			// A missing value with a default gives the default instead of throwing.
			Assert.Equal(5, root.GetInt32("timeout", 5));

			root.AddValue("timeout", 30);
			root.AddNode("log").AddValue("folder", "logs");
			// Saving writes back to the loaded file, which stays compressed because it was read
			// compressed.
			config.SaveFile(Encoding.UTF8);

			Assert.True(EnDeCoder.IsCompressedEncodedFile(file));
			ConfigurationNode reloaded = Configuration.LoadFile(file).RootNode;
			Assert.Equal(30, reloaded.GetInt32("timeout"));
			Assert.Equal("logs", reloaded.GetString("log/folder"));
			Assert.Equal(8733, reloaded.GetInt32("port"));
		}

		[Fact]
		public void PlainFileLoadsButIsNotSaved()
		{
			string file = Path.Combine(m_Folder, "plain.xml");
			File.WriteAllText(file, "<service><port>1</port></service>");

			Configuration config = Configuration.LoadFile(file);
			Assert.Equal(1, config.RootNode.GetInt32("port"));

			// A file that was loaded as plain text is refused on save.
			CaldaVelException ex = Assert.Throws<CaldaVelException>(() => config.SaveFile(Encoding.UTF8));
			Assert.Contains("Non-secure Operation", ex.Message);
		}

		[Fact]
		public void MissingValueWithoutDefaultThrows()
		{
			ConfigurationNode root = Configuration.LoadFile(WriteEncodedConfiguration("service.xml", false)).RootNode;

			Assert.Throws<CaldaVelException>(() => root.GetInt32("timeout"));
			Assert.Throws<CaldaVelException>(() => root["missing"]);
			// The false argument turns a missing node into null instead of an exception.
			Assert.Null(root["missing", false]);
		}
	}
}
