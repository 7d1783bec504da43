/*
 * Holds a document's alerts in a list that is serialized as a data member, exposes them through
 * ICollection, and lets callers look them up by position or by Id or Name; Dispose disposes every
 * alert and then empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

namespace CaldaVel.MiteTia.SDK.TransactionDocument {
    /// <summary>
    /// Represents container for document alerts.
    /// </summary>
    [DataContractAttribute(Name = "d", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class DocumentAlertCollection : ICollection, IDisposable {
        [DataMemberAttribute(Name = "a")] 
        private readonly List<DocumentAlert> m_Alerts = new List<DocumentAlert>();

        public void Dispose() {
            m_Alerts.ForEach(d => d.Dispose());
            m_Alerts.Clear();
            GC.SuppressFinalize(this);
        }

        public IEnumerator GetEnumerator() {
            return m_Alerts.GetEnumerator();
        }

        public int Count {
            get {
                return m_Alerts.Count;
            }
        }

        public bool IsSynchronized {
            get { 
                return ((ICollection)m_Alerts).IsSynchronized; 
            }
        }

        public object SyncRoot {
            get {
                return ((ICollection)m_Alerts).SyncRoot; 
            }
        }

        public void CopyTo(Array array, int index) {
            ((ICollection)m_Alerts).CopyTo(array, index);
        }

        public DocumentAlert this[int index] {
            get { 
                return m_Alerts[index]; 
            }
        }

        /// <summary>
        /// Returns the first alert whose Id or Name equals the key, or null when none does, which
        /// lets Document.GetDocumentObject fall through to the next collection.
        /// </summary>
        public DocumentAlert this[string nameOrId] {
            get {
                return m_Alerts.FirstOrDefault(alert => alert.Id == nameOrId || alert.Name == nameOrId);
            }
        }

        public void Add(DocumentAlert alert) {
            if (alert == null) {
                throw new MiteTiaException("Cannot add null alert to DocumentAlertCollection");
            }
            // An alert whose Id is already present is silently ignored, so the first one added
            // wins; DocumentFieldCollection replaces instead.
            if (!m_Alerts.Any(a => a.Id == alert.Id)) {
                m_Alerts.Add(alert);
            }
        }
    }

}
