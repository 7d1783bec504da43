using System;
using System.CodeDom.Compiler;
using System.IO;
using CaldaVel.EnterpriseServices;
using Microsoft.CSharp;
using Xunit;

namespace MiteTia.Tests.EnterpriseServices
{
	/// <summary>
	/// 026: the upload service loads each customer-experience plug-in by its file and reads it by reflection.
	/// </summary>
	public class CustomerExperienceClientTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test compiles into its own folder.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "cx-plugins-" + Guid.NewGuid().ToString("N"));

		public CustomerExperienceClientTests()
		{
			Directory.CreateDirectory(m_Folder);
		}

		public void Dispose()
		{
			// A folder that cannot be deleted is left behind rather than failing the test.
			try { Directory.Delete(m_Folder, true); } catch (IOException) { }
		}

		/// <summary>
		/// Compiles a plug-in assembly from source into the test folder and returns its path.
		/// </summary>
		private string CompilePlugin(string name, string source, params string[] references)
		{
			// The references are assembly paths handed to the compiler.
			var parameters = new CompilerParameters(references) { OutputAssembly = Path.Combine(m_Folder, name + ".dll") };
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
			// The compiler output is the failure message, so a build error shows its text.
			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
			return parameters.OutputAssembly;
		}

		[Fact]
		public void Plugin_IsLoadedByPath_AndReadByReflection()
		{
			// Written the way the audit plug-in implements the interface: an internal class.
			string file = CompilePlugin("AuditPlugin", @"
				using CaldaVel.EnterpriseServices;
				namespace Audit {
					public class Helper { }
					internal class AuditClient : ICustomerExperienceClient {
						public bool IsEnabled { get { return true; } }
						public CustomerExperienceType Type { get { return CustomerExperienceType.DocumentAudit; } }
						public string WorkingDirectory { get { return ""/var/audit""; } }
					}
				}", typeof(ICustomerExperienceClient).Assembly.Location);

			using var client = new CustomerExperienceClient(file);
			Assert.True(client.IsEnabled);
			Assert.Equal(CustomerExperienceType.DocumentAudit, client.Type);
			Assert.Equal("/var/audit", client.WorkingDirectory);
			Assert.Equal("AuditPlugin", client.Assembly.GetName().Name);
			client.Dispose();
			// After Dispose, members throw. The second Dispose at the end of the using scope must
			// do nothing.
			Assert.Throws<ObjectDisposedException>(() => client.IsEnabled);
		}

		[Fact]
		public void Plugin_BuiltAgainstAnotherCopyOfTheInterface_IsFoundByName()
		{
			// A plug-in built against another version of the services assembly: the interface and the
			// enum are matched by name, not by identity.
			string file = CompilePlugin("SamplePlugin", @"
				namespace Other {
					public enum CustomerExperienceType { DocumentAudit = 7, DocumentSample = 3 }
					public interface ICustomerExperienceClient { bool IsEnabled { get; } CustomerExperienceType Type { get; } string WorkingDirectory { get; } }
					public class SampleClient : ICustomerExperienceClient {
						public bool IsEnabled { get { return false; } }
						public CustomerExperienceType Type { get { return CustomerExperienceType.DocumentSample; } }
						public string WorkingDirectory { get { return ""samples""; } }
					}
				}");

			using var client = new CustomerExperienceClient(file);
			Assert.False(client.IsEnabled);
			Assert.Equal(CustomerExperienceType.DocumentSample, client.Type);
		}

		[Fact]
		public void Assembly_WithoutPlugin_IsRefused()
		{
			string file = CompilePlugin("NoPlugin", "namespace None { public class Nothing { } }");
			// An assembly with no implementing type fails in the constructor.
			Assert.Throws<InvalidOperationException>(() => new CustomerExperienceClient(file));
		}
	}
}
