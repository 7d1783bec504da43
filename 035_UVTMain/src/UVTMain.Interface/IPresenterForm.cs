/*
 * Contract letting a host form swap its menu and content user controls.
 */
using System.Windows.Forms;

namespace UVTMain.Interface
{
    public interface IPresenterForm
    {
        void SetMenuPanel(UserControl newMenu);
        void SetContentPanel(UserControl newPanel);
    }
}
