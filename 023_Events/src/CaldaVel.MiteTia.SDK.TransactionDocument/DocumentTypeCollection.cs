using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// The document types of the document library.
    /// </summary>
    [CollectionDataContract(Name = "v", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentType))]
    public class DocumentTypeCollection : List<DocumentType>
    {
        /// <summary>
        /// Gets a document type by its id or its name (the id is checked first), or null.
        /// </summary>
        public DocumentType this[string nameOrId]
        {
            get
            {
                // An id match always wins over a name match, so a type whose name equals another
                // type's id can only be reached by its own name. Returns null when neither
                // matches.
                return this.FirstOrDefault(t => t.Id == nameOrId) ?? this.FirstOrDefault(t => t.Name == nameOrId);
            }
        }
    }
}
