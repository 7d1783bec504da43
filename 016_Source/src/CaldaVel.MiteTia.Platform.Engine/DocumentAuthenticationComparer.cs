/*
 * Orders DocumentAuthentication items with nulls first, then by a numeric rank of their result in
 * ascending order. Two shared instances differ only in the rank table: AttentionPriority puts
 * Attention results first, and Default puts Fail first. Ties within one result use a
 * result-specific key. Attention items follow a fixed list of check names, Fail and
 * MissingSignatures items follow their scores, and the rest follow their names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class DocumentAuthenticationComparer : IComparer<DocumentAuthentication>, IComparer
    {
        /// <summary>
        /// Sets the order of equally ranked Attention results, matched case-insensitively. An
        /// entry's index is its sort key, so inserting or reordering entries changes the sort
        /// order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly string[] AttentionNames =
        {
            "Document Orientation",
            "Contactless Chip Presence",
            "Contactless Chip Read",
            "Contactless Chip Content",
            "Document Signer Revocation",
            "Country Signer Revocation",
            "Document Expired",
            "2D Barcode Read",
            "Magstripe Presence",
            "Magstripe Read"
        };

        private enum PriorityRuleType
        {
            Attention,
            Default
        }

        /// <summary>
        /// Private, so the two instances created in the static constructor are the only ones. The
        /// rule selects the rank table in GetResultPriority.
        /// </summary>
        private DocumentAuthenticationComparer(PriorityRuleType rule)
        {
            PriorityRule = rule;
        }

        #region IComparer<DocumentAuthentication> Members

        public int Compare(DocumentAuthentication x, DocumentAuthentication y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Lower ranks sort first. For Attention against Fail, the Attention rule gives 0
            // versus 1, so Attention comes first. The Default rule gives 3 versus 0, so Fail comes
            // first.
            int retValue = GetResultPriority(x).CompareTo(GetResultPriority(y));

            if (retValue == 0)
            {
                // Equal rank means x and y have the same result, except for None and unlisted
                // values. Those share rank 5 and both reach the default branch, so switching on x
                // alone is enough.
                switch (x.Result)
                {
                    case TransactionDocument.AuthenticationResult.Attention:
                        int xIndex = Array.FindIndex(AttentionNames, it => it.Equals(x.LibraryAuthentication.Name, StringComparison.InvariantCultureIgnoreCase));
                        // A name missing from the list gets index 10, one past the last entry. For
                        // example, Document Expired (6) sorts before Magstripe Read (9), which
                        // sorts before any unlisted name. Two unlisted names then fall back to a
                        // name comparison.
                        xIndex = xIndex == -1 ? AttentionNames.Length : xIndex;
                        int yIndex = Array.FindIndex(AttentionNames, it => it.Equals(y.LibraryAuthentication.Name, StringComparison.InvariantCultureIgnoreCase));
                        yIndex = yIndex == -1 ? AttentionNames.Length : yIndex;                        
                        retValue = xIndex.CompareTo(yIndex);

                        if (retValue == 0)
                        {
                            retValue = string.Compare(x.LibraryAuthentication.Name, y.LibraryAuthentication.Name, StringComparison.InvariantCultureIgnoreCase);
                        }
                        break;
                    case TransactionDocument.AuthenticationResult.Fail:
                    case TransactionDocument.AuthenticationResult.MissingSignatures:
                        // A null score counts as 0.0. Lower normalized scores come first, and the
                        // raw ZScore only breaks ties.
                        retValue = (x.NormalizedZScore ?? 0.0).CompareTo(y.NormalizedZScore ?? 0.0);

                        if (retValue == 0)
                        {
                            retValue = (x.ZScore ?? 0.0).CompareTo(y.ZScore ?? 0.0);
                        }
                        break;
                    default:
                        retValue = string.Compare(x.LibraryAuthentication.Name, y.LibraryAuthentication.Name, StringComparison.InvariantCultureIgnoreCase);
                        break;
                }
            }
            return retValue;
        }

        #endregion

        #region IComparer Members

        /// <summary>
        /// Two DocumentAuthentication arguments use the typed comparison. For any other pair, x
        /// must be IComparable, or an ArgumentException naming x is thrown.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            if ((x is DocumentAuthentication) && (y is DocumentAuthentication))
            {
                return Compare((DocumentAuthentication)x, (DocumentAuthentication)y);
            }

            if (!(x is IComparable))
            {
                throw new ArgumentException("Object does not implement the IComparable interface.", "x");
            }

            return ((IComparable)x).CompareTo(y);
        }

        #endregion

        public static DocumentAuthenticationComparer AttentionPriority { get; private set; }

        public static DocumentAuthenticationComparer Default { get; private set; }

        static DocumentAuthenticationComparer()
        {
            AttentionPriority = new DocumentAuthenticationComparer(PriorityRuleType.Attention);
            Default = new DocumentAuthenticationComparer(PriorityRuleType.Default);
        }

        /// <summary>
        /// Under the Attention rule, Attention ranks 0, Fail 1, MissingSignatures 2 and
        /// Inconclusive 3. Under the Default rule, Fail ranks 0, MissingSignatures 1, Inconclusive
        /// 2 and Attention 3. Both rules give Pass 4, and None or any other value 5.
        /// </summary>
        private int GetResultPriority(DocumentAuthentication authentication)
        {
            switch (authentication.Result)
            {
                case TransactionDocument.AuthenticationResult.Inconclusive:
                    return PriorityRule == PriorityRuleType.Attention ? 3 : 2;
                case TransactionDocument.AuthenticationResult.Pass:
                    return 4;
                case TransactionDocument.AuthenticationResult.Fail:
                    return PriorityRule == PriorityRuleType.Attention ? 1 : 0;
                case TransactionDocument.AuthenticationResult.None:
                    break;
                case TransactionDocument.AuthenticationResult.MissingSignatures:
                    return PriorityRule == PriorityRuleType.Attention ? 2 : 1;
                case TransactionDocument.AuthenticationResult.Attention:
                    return PriorityRule == PriorityRuleType.Attention ? 0 : 3;
                default:
                    break;
            }
            return 5;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PriorityRuleType PriorityRule { get; set; }
    }
}
