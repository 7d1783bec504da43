using System.Collections.Generic;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace UVTMain
{
    /// <summary>
    /// The result of rules overrides from rule checking.
    /// </summary>
    public class RuleOverrideResult {
        /// <summary>
        /// Gets or sets all the attetion overrides.
        /// </summary>
        public List<ResultOverrideDescriptor> OVERRIDE_ATTENTIONS { get; set; }
        /// <summary>
        /// Gets or sets the overriden result.
        /// </summary>
        public AuthenticationResult OverrideResult { get; set; }
    }
}
