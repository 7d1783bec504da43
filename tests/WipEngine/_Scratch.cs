using Xunit;
namespace CaldaVel.Tests.Scratch
{
	public class Scratch
	{
		[Fact]
		public void BuildPatchedLibrary()
		{
			if (System.Environment.GetEnvironmentVariable("BUILD_LIB") == null) return;
			LibraryTestSupport.BuildLibrary("/tmp/libdata/DocumentLibrary.ats");
		}
	}
}
