using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// The authentication page: one box per test (the passed ones only when the settings ask) and per result
    /// rule that applied, with the result, disposition and description.
    /// </summary>
    public class _resultsAuthentication : UVPanel
    {
        private readonly Panel content;

        public _resultsAuthentication()
        {
            content = new Panel { Name = "content", Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(content);
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            content.Controls.Clear();
            // ToList copies the attentions, so appending the passed tests leaves
            // OVERRIDE_ATTENTIONS itself unchanged.
            var rows = OV_RESULTS.OVERRIDE_ATTENTIONS.ToList();
            if (Program.SETTINGS.showPassAuthInDetails)
            {
                rows.AddRange(D.Alerts.OfType<DocumentAlert>().Where(a => a.Result == AuthenticationResult.Passed)
                    .Select(a => new ResultOverrideDescriptor { Result = a.Result, Name = a.DisplayName, Disposition = a.Disposition, Description = a.Description }));
            }

            // Rows are walked last to first, the same order the biographics page uses when it adds
            // its boxes.
            foreach (var r in Enumerable.Reverse(rows))
            {
                // An alert or rule with no name still gets a box, with an empty title.
                RadPanel box = ResultsPanelFactory.CreateBaseContentPanel(r.Name ?? string.Empty, r.Result, null, 2,
                    r.Result.ToString(), ResultsPanelFactory._mapStatusColor(r.Result));
                box.Name = r.Name;
                // A missing disposition or description shows as empty text.
                ResultsPanelFactory.AddContentValue(box, "Disposition", r.Disposition ?? string.Empty, 1);
                ResultsPanelFactory.AddContentValue(box, "Description", r.Description ?? string.Empty, 2);
                content.Controls.Add(box);
                content.Controls.Add(ResultsPanelFactory.seperatorPanel);
            }
        }
    }
}
