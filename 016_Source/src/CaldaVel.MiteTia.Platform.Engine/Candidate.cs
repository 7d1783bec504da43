/*
 * Holds one scored classification guess (a library Document, whether its image is inverted, and a
 * score) and supplies static walks over the Document tree through Parent and ChildDocuments, which
 * the classifier uses to order validation and to prune candidates.
 */
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
    class Candidate
    {
        public Candidate(Document document)
        {
            this.Document = document;
        }

        public Document Document { get; private set; }
        public bool Inverted { get; set; }
        /// <summary>
        /// Score that candidate lists are sorted by, highest first.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Walks Parent links up to the root, inserting each at the front, so the list runs root
        /// first and ends with the document itself: for a document under A under root R the result
        /// is R, A, document.
        /// </summary>
        public static IEnumerable<Document> Ancestors(Document document)
        {
            List<Document> list = new List<Document>();

            for (Document parent = document.Parent; parent != null; parent = parent.Parent)
            {
                list.Insert(0, parent);
            }
            list.Add(document);
            return list;
        }

        public static IEnumerable<Document> Descendants(Document document)
        {
            List<Document> descendants = new List<Document>();

            descendants.Add(document);

            foreach (Document child in document.ChildDocuments)
            {
                descendants.AddRange(Descendants(child));
            }

            return descendants;
        }

        /// <summary>
        /// Unlike Descendants, the document's own id is left out unless includeSelf is set.
        /// </summary>
        public static HashSet<Guid> DescendantIds(Document document, bool includeSelf = false)
        {
            HashSet<Guid>   descendants = new HashSet<Guid>();

            if (includeSelf)
                descendants.Add(document.DocumentId);

            AddDescendantIds(document, ref descendants);
            return descendants;
        }


        public static void AddDescendantIds(Document document, ref HashSet<Guid> descendants)
        {
            foreach (Document child in document.ChildDocuments)
            {
                descendants.Add(child.DocumentId);
                AddDescendantIds(child, ref descendants);
            }
        }

        /// <summary>
        /// Returns ids of all descendants without the document itself: first the direct children,
        /// then each child's subtree in turn.
        /// </summary>
        public static IEnumerable<Guid> Children(Document document)
        {
            List<Guid> children = new List<Guid>();

            children.AddRange(document.ChildDocuments.Select(d => d.DocumentId));

            foreach (Document child in document.ChildDocuments)
            {
                children.AddRange(Children(child));
            }

            return children;
        }
    }
}
