/*
 * Builds a document fingerprint as a list of gradient features over a rows x cols grid and scores
 * two fingerprints against each other. Load trims a margin and lets each feature read the trimmed
 * image. It also builds, once, a second pattern from the image passed through the Rotate90
 * operation with 180. Compare multiplies per-feature scores matched by Name. CompareUD also
 * reports the rotated pattern's score against the same input, which stays 0 until Load has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.Common.Imaging
{
    public sealed class DocumentPattern
    {
        /// <summary>
        /// Used when no other threshold is given; this class only stores it and exposes it through
        /// MatchThreshold.
        /// </summary>
        public static readonly Double DefaultMatchThreshold = 0.25;

        private Int32 m_Cols;
        private List<GradientFeature> m_Features;
        /// <summary>
        /// Set by InternalLoad when includeInverted is true and null until then; while it is null,
        /// CompareUD reports 0 for the inverted score.
        /// </summary>
        private DocumentPattern m_InvertedDocumentPattern;
        private Double m_MatchThreshold;
        private Int32 m_Rows;

        public DocumentPattern()
        {
            m_Rows = 8;
            m_Cols = 8;
            m_MatchThreshold = DefaultMatchThreshold;
            m_Features = new List<GradientFeature>();
        }

        public DocumentPattern(Int32 rows, Int32 cols, Double matchThreshold, IEnumerable<GradientFeature> features)
        {
            if (features == null)
            {
                throw new ArgumentNullException("features");
            }
            m_Rows = rows;
            m_Cols = cols;
            m_MatchThreshold = matchThreshold;
            m_Features = new List<GradientFeature>();
            m_Features.AddRange(features);
        }

        public DocumentPattern(Int32 rows, Int32 cols, Double matchThreshold, List<string> patternDefinition)
        {
            m_Rows = rows;
            m_Cols = cols;
            m_MatchThreshold = matchThreshold;
            m_Features = new List<GradientFeature>();
            var feature = new GradientFeature(rows, cols, FeatureType.RGB, patternDefinition);
            m_Features.Add(feature);
        }

        internal void InternalLoad(Bitmap bitmap, Boolean includeInverted, Double buffer)
        {
            // Trims buffer times each side from every edge. A 1000x800 bitmap with buffer 0.03
            // keeps an area starting near (30, 24) of about 940x752. A buffer of 0.5 or more
            // leaves no area, and nothing is loaded.
            var croppedRect = new Rectangle((Int32)(bitmap.Width * buffer), (Int32)(bitmap.Height * buffer), (Int32)(bitmap.Width * (1.0 - (2.0 * buffer))), (Int32)(bitmap.Height * (1.0 - (2.0 * buffer))));
            if (0 < croppedRect.Width && 0 < croppedRect.Height)
            {
                Bitmap target = null;
                Cut.Execute(bitmap, croppedRect, ref target, Rectangle.Empty);
                using (target)
                {
                    // A pattern without features gets one RGB feature on its grid, so the
                    // parameterless constructor still yields something to compare.
                    if (m_Features.Count == 0)
                    {
                        m_Features.Add(new GradientFeature(m_Rows, m_Cols, FeatureType.RGB));
                    }
                    foreach (GradientFeature lFeature in m_Features)
                    {
                        // The second argument is true only when buffer is 0, which chooses the
                        // resolution-based resize in GradientFeature.Load over the fixed
                        // 1000-pixel width.
                        lFeature.Load(target, buffer == 0);
                    }
                    if (includeInverted)
                    {
                        Bitmap lInvertedTarget = null;
                        try
                        {
                            // The rotated copy is made from the full bitmap and cropped by the
                            // same buffer in the nested call. That call passes includeInverted
                            // false, so the recursion stops after one level, and the cloned
                            // features let it fill its own descriptors.
                            var lRotation = new ImageOperations.Rotate90(180);
                            lRotation.Execute(bitmap, ref lInvertedTarget);
                            m_InvertedDocumentPattern = new DocumentPattern(m_Rows, m_Cols, m_MatchThreshold, m_Features.Select(f => f.Clone()));
                            m_InvertedDocumentPattern.InternalLoad(lInvertedTarget, false, buffer);
                        }
                        finally
                        {
                            if (lInvertedTarget != null)
                            {
                                lInvertedTarget.Dispose();
                            }
                        }
                    }
                }
            }
        }

        public Double Compare(DocumentPattern pattern)
        {
            var score = 0.0;
            if (m_Features != null && pattern.Features != null &&
                m_Features.Count > 0 && m_Features.Count == pattern.Features.Count())
            {
                score = 1;
                foreach (var feature in m_Features)
                {
                    // Single throws unless exactly one feature in pattern has this Name. Name
                    // depends only on feature type, so each side may hold at most one feature per
                    // type.
                    score *= feature.Compare(pattern.Features.Single(it => it.Name == feature.Name));
                }
            }
            return score;
        }

        public DocumentPatternResult CompareUD(DocumentPattern pattern)
        {
            var result = DocumentPatternResult.Empty;
            if (m_Features != null && pattern.Features != null &&
                m_Features.Count > 0 && m_Features.Count == pattern.Features.Count())
            {
                var score = 1.0;
                var invertedScore = m_InvertedDocumentPattern != null ? m_InvertedDocumentPattern.Compare(pattern) : 0.0;
                foreach (var feature in m_Features)
                {
                    score *= feature.Compare(pattern.Features.Single(it => it.Name == feature.Name));
                }
                result = new DocumentPatternResult(score, invertedScore);
            }
            return result;
        }

        public void Load(Bitmap bitmap, Double buffer = 0.03)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            InternalLoad(bitmap, true, buffer);
        }

        public Int32 Cols
        {
            get { return m_Cols; }
        }

        public IEnumerable<GradientFeature> Features
        {
            get { return m_Features; }
            set { m_Features = value.ToList(); }
        }

        public Double MatchThreshold
        {
            get { return m_MatchThreshold; }
        }

        public Int32 Rows
        {
            get { return m_Rows; }
        }

        /// <summary>
        /// Each feature is copied through its own Clone; rows, columns and threshold are those set
        /// by the parameterless constructor.
        /// </summary>
        public DocumentPattern Clone()
        {
            return new DocumentPattern()
            {
                Features = m_Features.Select(f => f.Clone()).ToList(),
            };
        }
    }
}
