using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentAudit;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class AuditTests
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "mitetia-audit-" + Guid.NewGuid().ToString("N"));

		public AuditTests()
		{
			Directory.CreateDirectory(m_Folder);
			// The customer experience programme is opt-in: the test opts in, as the user would.
			Type settings = typeof(Audit).Assembly.GetType("CaldaVel.MiteTia.Platform.SystemSettings");
			object instance = settings.GetProperty("Default").GetValue(null);
			settings.GetProperty("CustomerExperienceEnabled").SetValue(instance, true);
		}

		/// <summary>Reads an audit file: magic bytes, version, length, then the encoded gzip XML (which the decoder inflates).</summary>
		private static XDocument ReadAuditFile(string file)
		{
			using (var reader = new BinaryReader(File.OpenRead(file)))
			{
				// The 8-byte header must match exactly.
				Assert.Equal(new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x22, 0x4A, 0xD2, 0x71 }, reader.ReadBytes(8));
				Assert.Equal(1, reader.ReadInt32());
				// A length prefix gives the exact count of encoded bytes that follow.
				byte[] encoded = reader.ReadBytes(reader.ReadInt32());
				using (Stream decoded = new EnDeCoder().DecodeStream(new MemoryStream(encoded)))
					return XDocument.Load(decoded);
			}
		}

		/// <summary>Each entry as "description:name=value;..." over its properties and array values.</summary>
		private static string[] Values(XDocument audit)
		{
			return audit.Root.Elements("Entry")
				.Select(entry => entry.Attribute("Description").Value + ":" + string.Join(";",
					entry.Descendants().Select(it => (string)it.Attribute("Name") + "=" + (string)it.Attribute("Value"))))
				.ToArray();
		}

		[Fact]
		public void SavesAnAuditEncodedAndParsesItBack()
		{
			string hash = Audit.ComputeHash(new object[] { "L898902C3", new DateTime(1974, 8, 12) });
			var audit = new Audit(Guid.NewGuid(), hash);
			IAuditEntry info = audit.Add(Audit.DocumentInfo, 2);
			info.SetPropertyValue(Audit.DocumentNumber, "L898902C3");
			info.SetPropertyValue(Audit.RiskFactor, 0.25);
			info.SetPropertyValue(Audit.ResultValues, new[] { 3, 5 });
			audit.Add(Audit.Classifier, 1).SetPropertyValue(Audit.Score, 97);

			string file = Path.Combine(m_Folder, "audit.bin");
			audit.TrySave(file);
			XDocument saved = ReadAuditFile(file);
			Assert.Equal(hash, saved.Root.Attribute("Hash").Value);
			// The document number appears in the file only in encoded form.
			Assert.DoesNotContain("L898902C3", File.ReadAllText(file));

			Audit parsed = Audit.Parse(saved);
			string copy = Path.Combine(m_Folder, "copy.bin");
			// Parsing and saving again must keep the id and every entry value unchanged.
			parsed.TrySave(copy);
			XDocument reread = ReadAuditFile(copy);

			Assert.Equal(saved.Root.Attribute("Id").Value, reread.Root.Attribute("Id").Value);
			Assert.Equal(Values(saved), Values(reread));
			Assert.Contains("DocumentInfo:DocumentNumber=L898902C3;RiskFactor=0.25;ResultValues=;=3;=5", Values(reread));
		}
	}
}
