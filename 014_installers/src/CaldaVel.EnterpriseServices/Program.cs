using System;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  internal static class Program
  {
    /// <summary>
    /// The main entry point of the customer experience admin program.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // Both calls must come before the first window is created.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new MainForm());
    }
  }
}
