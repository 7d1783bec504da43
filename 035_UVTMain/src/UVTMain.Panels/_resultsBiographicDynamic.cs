using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// The biographics page: one box per field of the document, in the usual order, with its value and the
    /// value read from each source (visual zone, MRZ, barcode, chip ...).
    /// </summary>
    public class _resultsBiographicDynamic : UVPanel
    {
        private readonly Panel content;

        public _resultsBiographicDynamic()
        {
            content = new Panel { Name = "content", Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(content);
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            content.Controls.Clear();
            // There is one group per field name, and each entry in a group is the value from one
            // source. Names missing from PanelOrder sort as int.MaxValue, after every known name.
            // OrderBy is stable, so those names keep their document order.
            var groups = D.Fields.OfType<DocumentField>()
                .GroupBy(f => f.Name)
                .OrderBy(g => UVGlobals.PanelOrder.ContainsKey(g.Key) ? UVGlobals.PanelOrder[g.Key] : int.MaxValue)
                .ToList();

            // Docked to the top: the last added is shown first.
            foreach (var g in Enumerable.Reverse(groups))
            {
                // GroupBy never makes an empty group, so sources[0] always exists.
                var sources = g.ToList();
                RadPanel box = ResultsPanelFactory.CreateBaseContentPanel(sources[0].DisplayName ?? g.Key, AuthenticationResult.Unknown, null, sources.Count);
                box.Name = g.Key;
                // The factory's box must have a direct child named "__UVTable"; First throws
                // otherwise.
                var table = (TableLayoutPanel)box.Controls.Find("__UVTable", false).First();
                for (int i = 0; i < sources.Count; i++)
                {
                    // Bitmaps go into the table as images and other values as text. Source rows
                    // are numbered from 1.
                    if (sources[i].Value is Bitmap)
                        ResultsPanelFactory.AddContentImage(box, new BasicImage(sources[i]), i + 1, table);
                    else
                        ResultsPanelFactory.AddContentValue(box, sources[i].DataSource.ToString(), (sources[i].Value ?? string.Empty).ToString(), i + 1);
                }
                // Names containing "date" in any case, such as "Expiration Date", show the
                // document's value formatted with "d". Other fields show the first source's raw
                // value.
                ResultsPanelFactory.AddPrimaryValue(box, g.Key.ToLower().Contains("date") ? D.GetFieldValue(g.Key, "d") : (sources[0].Value ?? string.Empty).ToString(), table);
                content.Controls.Add(box);
                content.Controls.Add(ResultsPanelFactory.seperatorPanel);
            }
        }
    }
}
