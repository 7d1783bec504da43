using System.Windows.Forms;

using UVTMain.FileUtil;



namespace UVTMain.Panels
{
    public class baseSettingPanel : UserControl
    {

        #region "Panel functions"
        public baseSettingPanel()
        {
            
        }


        #endregion



    }
}
