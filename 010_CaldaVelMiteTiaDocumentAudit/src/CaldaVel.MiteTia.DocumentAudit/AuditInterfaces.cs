/*
 * Declares the entry contract that Audit stores and serializes (description, version, timestamp
 * and a property map) and the outcome enum whose name Audit.Add records.
 */
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentAudit.Properties;
using System;
using System.Collections.Generic;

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

    /// <summary>
    /// Outcome of the step an audit entry records.
    /// </summary>
    public enum AuditEntryOutcome
    {
        Success
    }
}
