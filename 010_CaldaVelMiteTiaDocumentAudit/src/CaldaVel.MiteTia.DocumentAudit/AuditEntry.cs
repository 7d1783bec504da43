/*
 * Holds one audit step: a description, a version, the UTC time the entry was created and a mutable
 * name-to-value map. Audit.Save serializes that map and Audit.Parse refills it.
 */
using System;
using System.Collections.Generic;

namespace CaldaVel.MiteTia.DocumentAudit
{
    public class AuditEntry : IAuditEntry
    {
        public AuditEntry(string description, int version)
        {
            this.Properties = new Dictionary<string, object>();
            this.Description = description;
            this.Version = version;
            this.Timestamp = DateTime.UtcNow;
        }
        
        public string Description { get; private set; }
        public int Version { get; private set; }
        public DateTime Timestamp { get; private set; }
        public IDictionary<string, object> Properties { get; private set; }

        public void SetPropertyValue(string property, object value)
        {
            // Inserts or overwrites, so setting a name twice keeps only the last value instead of
            // throwing as Dictionary.Add would.
            if (Properties.ContainsKey(property))
            {
                Properties[property] = value;
            }
            else
            {
                Properties.Add(property, value);
            }
        }
    }
}
