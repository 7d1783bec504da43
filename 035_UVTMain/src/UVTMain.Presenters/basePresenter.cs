/*
 * Holds the menu and content panel a presenter was last given, plus one NLog logger for
 * presenters.
 */
using System.Windows.Forms;
using NLog;

namespace UVTMain.Presenters
{
    public class basePresenter
    {
        private UserControl currentMenu;

        protected UserControl currentPanel;

        public basePresenter()
        {
        }

        public void SetMenu(UserControl newMenu)
        {
            currentMenu = newMenu;
        }

        public void SetContentPanel(UserControl panel)
        {
            currentPanel = panel;
        }

        /// <summary>
        /// Static, so this one logger, named for basePresenter, serves every derived presenter.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();

    }
}
