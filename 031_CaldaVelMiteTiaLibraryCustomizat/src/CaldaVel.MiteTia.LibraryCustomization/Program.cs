using System;
using System.IO;
using System.Windows.Forms;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	/// <summary>
	/// Starts the Library Customization tool over the document library installed beside it.
	/// </summary>
	internal static class Program
	{
		private const string Title = "MiteTia Library Customization";

		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			try
			{
				DocumentLibraryManager.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DocumentLibrary.ats"));
			}
			catch (Exception ex)
			{
				CaldaVel.Common.Log.Error(ex);
				MessageBox.Show(ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try
			{
				Application.Run(new MainForm());
			}
			finally
			{
				DocumentLibraryManager.Unload();
			}
		}
	}
}
