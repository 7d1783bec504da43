/*
 * Defines a document orientation enum, a document identifier enum and a mutable struct that groups
 * them with a skew angle and eight paired coefficients.
 */
using CaldaVel.Common.Imaging.Processing;

namespace CaldaVel.Common.Imaging.Processing
{
    public enum DocumentOrient
    {
        None = 0,

        Vertical = 1,

        Horizontal = 2
    }

    public enum DocumentId
    {
        ID1 = 1,

        ID2 = 2,

        ID3 = 3,

        IDNonICAO = 4,

        /// <summary>
        /// Unknown is zero, so a default OrientationData has DocId Unknown and DocumentOrientation
        /// None.
        /// </summary>
        Unknown = 0

    }

    public struct OrientationData
    {
        public DocumentOrient DocumentOrientation;

        public double DocumentSkewAngle;
        public double a0Const;
        public double a1Const;
        public double b0Const;
        public double b1Const;
        public double c0Const;
        public double c1Const;
        public double d0Const;
        public double d1Const;

        public DocumentId DocId;

    }
}
