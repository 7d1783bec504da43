/*
 * Starts and stops the storyboard keyed IndicatorStoryboard in the Indicator element's resources;
 * a missing or non-Storyboard resource makes either call throw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DocumentSampleCollector
{
    public partial class WaitIndicatorControl : UserControl
    {
        public WaitIndicatorControl()
        {
            InitializeComponent();
        }

        public void StartAnimation()
        {
            (Indicator.Resources["IndicatorStoryboard"] as Storyboard).Begin();
        }

        public void StopAnimation()
        {
            (Indicator.Resources["IndicatorStoryboard"] as Storyboard).Stop();
        }
    }
}
