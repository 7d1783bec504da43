using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.Windows.Controls;

namespace UVTMain
{
    public abstract class UVPanel : UserControl
    {
        public abstract void SetResults(Document D, RuleOverrideResult OV_RESULTS);
    }
}
