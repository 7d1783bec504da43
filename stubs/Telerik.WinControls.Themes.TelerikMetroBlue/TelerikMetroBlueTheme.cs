// Stand-in for Telerik UI for WinForms' Metro Blue theme component (Telerik.WinControls.Themes.TelerikMetroBlue.dll):
// placing it on a form registers the theme's colours with the theme service.
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Telerik.WinControls.Themes
{
	/// <summary>The Metro Blue theme, registered under the name "TelerikMetroBlue".</summary>
	public class TelerikMetroBlueTheme : Component
	{
		private const string Package = "<Theme Name=\"TelerikMetroBlue\"><Color Control=\"*\" Back=\"#FFFFFF\" Fore=\"#000000\"/><Color Control=\"Button\" Back=\"#119EDA\" Fore=\"#FFFFFF\"/></Theme>";

		public TelerikMetroBlueTheme()
		{
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(Package)))
			{
				ThemeResolutionService.LoadPackageStream(stream);
			}
		}

		public string ThemeName { get { return "TelerikMetroBlue"; } }
	}
}
