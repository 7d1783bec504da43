using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentAudit.Properties;
using System;
using System.Collections.Generic;
using CaldaVel.MiteTia.Platform;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.DocumentAudit
{
    public interface IAuditEntry
    {
        string Description { get; }
        int Version { get; }
        DateTime Timestamp { get; }
        IDictionary<string, object> Properties { get; }

        void SetPropertyValue(string property, object value);
    }
}
