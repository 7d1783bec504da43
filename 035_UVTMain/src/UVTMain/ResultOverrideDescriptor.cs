/*
 * Carries one entry of a result breakdown: a result, its display texts, and whether a settings
 * rule injected it.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace UVTMain
{
    public class ResultOverrideDescriptor
    {
        public AuthenticationResult Result { get; set; }
        public string Name { get; set; }
        public string Disposition { get; set; }
        public string Description { get; set; }
        public bool isOverride { get; set; }
    }
}
