/*
 * Validates a document by template pattern matching and can also serve as an anchor. Anchor runs
 * the match, converts the match offset inside the region into an absolute point and stores the
 * PatternMatcher in the anchor's Results. If the validation's anchor is already resolved on the
 * document, Validate reuses that stored matcher; otherwise it runs PerformMatch itself. The check
 * passes only when the matcher's score is exactly 1.0. An exception during matching fails the
 * check.
 */
using System;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class PatternMatchValidator : IValidator, IAnchorable
	{
		public PatternMatchValidator(ISettingCollection settings)
		{
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			Log.Internal("PatternMatchValidator:  Validate enter");
			PatternMatcher matcher = null;
			// If the library declares this validation as an anchor, the match made during
			// anchoring is reused instead of running the match again.
			Anchor anchor = libraryDocument.GetValidationAnchor(libraryValidation);
			if (anchor != null)
			{
				DocumentAnchor docAnchor = document.GetAnchor(anchor);
				if (docAnchor != null)
				{
					// Results is cast directly, so it must hold the PatternMatcher that Anchor
					// below stores there.
					matcher = (PatternMatcher)docAnchor.Results;
				}
			}
			if (matcher == null)
			{
				PatternMatcherInfo info = new PatternMatcherInfo(libraryValidation.Processor.Settings);
				try 
				{
					matcher = PerformMatch(libraryValidation, document, libraryDocument, info);
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Pattern Match Validator: Match failed.");
					return false;
				}
			}
			// Audit values come from the matcher, whether it was reused or freshly run.
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Orientation, matcher.AuditOrientation);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.MatchThreshold, matcher.AuditMatchThreshold);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.MatchCount, matcher.AuditMatchCount);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Median, matcher.AuditMedian);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Score, matcher.AuditScore);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.RawScore, matcher.AuditRawScore);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.DiffScore, matcher.AuditDiffScore);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.NormalResult, matcher.AuditNormalResult);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.GradientResult, matcher.AuditGradientResult);
			Log.Internal("PatternMatchValidator:  Validate exit");
			return matcher.Score == 1.0;
		}

		public DocumentAnchor Anchor(IDocument document, Anchor libraryAnchor)
		{
			Log.Internal("PatternMatchValidator:  Anchor enter");
			// The library anchor's object must be the validation it anchors; any other object
			// yields no anchor.
			Validation val = libraryAnchor.Object as Validation;
			if (val == null)
			{
				Log.Error("PatternMatchValidator: Invalid anchor object");
				return null;
			}
			Document libraryDocument = val.Document;
			Log.Internal("PatternMatchValidator: Setting anchor {0}", val.Name);
			PatternMatcherInfo info = new PatternMatcherInfo(val.Processor.Settings);
			PatternMatcher matcher = null;
			try 
			{
				matcher = PerformMatch(val, document, libraryDocument, info);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Pattern Match Validator anchor: Match failed.");
				return null;
			}
			DocumentAnchor docAnchor = new DocumentAnchor(libraryAnchor);
			// The region is looked up after matching. A missing region or bitmap yields no anchor,
			// even when the match succeeded.
			DocumentRegion docRegion = document.GetRegion(info.Region);
			if (docRegion == null || docRegion.Bitmap == null)
			{
				return null;
			}
			// The matcher's ROI is relative to the region, so the region's clip origin is added.
			// For example, a region at (100, 50) with an ROI at (12, 8) gives (112, 58).
			System.Drawing.Point matchPoint = docRegion.ClipRectangle.Location;
			matchPoint.Offset(matcher.Roi.X, matcher.Roi.Y);
			// The lock covers reading the bitmap's horizontal resolution, which is passed with the
			// position.
			lock (docRegion)
			{
				docAnchor.SetPosition(matchPoint, docRegion.Bitmap.HorizontalResolution);
			}
			docAnchor.Results = matcher;
			Log.Internal("PatternMatchValidator:  Anchor exit");
			return docAnchor;
		}
		/// <summary>
		/// Always creates a fresh matcher and runs it against libraryValidation.Document, not the
		/// libraryDocument argument. Exceptions from Execute reach the callers, which catch them.
		/// </summary>
		public PatternMatcher PerformMatch(Validation libraryValidation, IDocument document, Document libraryDocument, PatternMatcherInfo info)
		{
			Log.Internal("PatternMatchValidator:  PerformMatch enter");
			PatternMatcher matcher = new PatternMatcher();

			matcher.Execute(info, document, libraryValidation.Document);
			Log.Internal("PatternMatchValidator:  PerformMatch exit");
			return matcher;
		}
	}
}
