/*
 * Base control that each result panel extends to show a document's results.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.Windows.Forms;

namespace UVTMain
{
    public abstract class UVPanel : UserControl
    {
        public abstract void SetResults(Document D, RuleOverrideResult OV_RESULTS);
    }
}
