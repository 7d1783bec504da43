/*
 * Hosts an image with an overlaid wait indicator; the Wait property shows and animates the
 * indicator, or stops and collapses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DocumentSampleCollector
{
    public partial class WaitImage : UserControl
    {
        public WaitImage()
        {
            InitializeComponent();
        }

        public System.Windows.Controls.Image Image
        {
            get { return ImageControl; }
        }

        bool wait;
        public bool Wait
        {
            get { return wait; }
            set
            {
                // Acts only on a change, so setting true twice does not restart the animation.
                if (wait != value)
                {
                    wait = value;
                    if (wait)
                    {
                        WaitControl.Visibility = Visibility.Visible;
                        WaitControl.StartAnimation();
                    }
                    else
                    {
                        WaitControl.StopAnimation();
                        WaitControl.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
