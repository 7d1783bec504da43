/*
 * Builds and walks a tree of classification nodes that mirrors a library's document hierarchy.
 * Compile creates child nodes recursively for the enabled, active and licensed child documents.
 * Search validates the document against a node and scores every child with this node's
 * classifications. It then sorts the candidates best first and descends into them one by one,
 * possibly with images inverted, and returns the deepest library document that accepts the
 * document. Test and Classify run one classifier and record its timing and scores in the
 * document's audit, while Validate runs the node's validators in order; Search and Test expect the
 * caller to hold the document context's lock.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using Document = CaldaVel.MiteTia.DocumentLibrary.Document;

#endregion

namespace CaldaVel.MiteTia.Platform.Engine
{
	public class ClassifierDecisionNode
	{
		private static readonly SizeF ID1Size = new SizeF(85.6f, 54.0f);
		private static readonly SizeF ID2Size = new SizeF(105.0f, 74.0f);
		private static readonly SizeF ID3Size = new SizeF(125.0f, 88.0f);

		/// <summary>
		/// Child nodes, filled only by Compile; Search scores them in insertion order before
		/// sorting.
		/// </summary>
		private ClassifierDecisionNodeCollection m_DecisionNodes = new ClassifierDecisionNodeCollection();
		private Document m_LibraryDocument;

		public ClassifierDecisionNode(Document libraryDocument)
		{
			m_LibraryDocument = libraryDocument;
		}

		/// <summary>
		/// Compile
		/// </summary>
		public void Compile()
		{
            //
			// Create the decision nodes from the library
			//
			foreach (Document child in m_LibraryDocument.ChildDocuments.Where(it => it.Enabled && it.Active && it.Licensed))
			{
				// Each child is added before its own Compile call, so the subtree is built
				// depth-first; calling Compile again appends another set of children.
				ClassifierDecisionNode decisionNode = new ClassifierDecisionNode(child);
				this.ChildDecisionNodes.Add(decisionNode);
				decisionNode.Compile();
			}
		}

		/// <summary>
		/// Reads this node's Pattern and discards the value, then recurses into every child, so the
		/// getter runs for each node in the subtree.
		/// </summary>
		public void Optimize()
		{
			_ = m_LibraryDocument.Pattern;

            foreach (ClassifierDecisionNode node in ChildDecisionNodes)
			{
				node.Optimize();
			}
		}

		/// <summary>
		/// Search requires the lock.
		/// </summary>
		public Document Search(DocumentContext document)
		{
			Log.Info("ClassifierDecisionNode: Searching node '{0}' (series='{1}', id={2}, inverted={3})", m_LibraryDocument.Name, m_LibraryDocument.Issue, m_LibraryDocument.DocumentId, document.IsImageInverted(document.CurrentSide));

            // The context's type and size are set to this node before validation, so validators
            // see the candidate being checked; they stay set even when the node fails.
            document.DocumentInfo.Type = m_LibraryDocument;
			document.DocumentInfo.DocumentSize.SizeType = m_LibraryDocument.Size;

            // A node whose validators reject the document ends the search in this branch, and the
            // parent moves on to its next candidate.
            if (!Validate(document))
			{
				return null;
			}

			List<ClassifierDecisionNodeInfo> subNodes = new List<ClassifierDecisionNodeInfo>();

			foreach (ClassifierDecisionNode node in m_DecisionNodes)
			{
                //
                // URT - stop processing if the search has been canceled.
                //

                if (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Canceled)
                {
                    Log.Info("ClassifierDecisionNode:  Search cancelled");
                    return null;
                }

                // Both scores start at 1.0 and are multiplied by each classification's result, so
                // results of 0.8 and 0.5 give 0.4 and any single zero gives zero; with no
                // classifications a child keeps 1.0.
                double score = 1.0;
                double inverted = 1.0;

                foreach (Classification classification in m_LibraryDocument.Classifications)
                {
                    // Each child is tested with this node's classifications, not its own, so the
                    // parent decides how its children are ranked.
                    ClassifierResult result = node.Test(document, classification);
                    score *= result.Result;
                    inverted *= result.InvertedResult;

                    //
                    // URT - no need to continue if a zero score has been found.
                    //

                    if (score == 0d && inverted == 0d)
                    {
                        break;
                    }
                }

                // A child can be queued twice, once upright and once inverted, when both of its
                // scores are positive.
                if (score > 0.0)
				{
					subNodes.Add(new ClassifierDecisionNodeInfo(score, node, false));
				}
                
                // The inverted entry needs at least one classification, because with none the
                // inverted score would remain at its starting 1.0.
                if (inverted > 0.0 && m_LibraryDocument.Classifications.Length > 0)
				{
					subNodes.Add(new ClassifierDecisionNodeInfo(inverted, node, true));
				}
			}

			// Sorted highest score first, using ClassifierDecisionNodeInfo.CompareTo.
			subNodes.Sort();
			int searches = 0;

			//
			// Maximum searches per node level?
			//
			int searchMax;
			// A MaxSearches property applies only when it belongs to this library document itself;
			// otherwise the classifier-wide default is used.
			Property maxSearchesProperty = m_LibraryDocument.Properties.FirstOrDefault(it => it.Name == "MaxSearches");

			if (maxSearchesProperty != null && maxSearchesProperty.Document == m_LibraryDocument)
			{
				searchMax = (int)maxSearchesProperty.Value;
			}
			else
			{
				searchMax = DocumentClassifier.MaxSearchesPerLevel;
			}

			foreach (ClassifierDecisionNodeInfo node in subNodes)
			{
                // URT - stop processing if the search has been canceled.
                if (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Canceled)
				{
					Log.Info("ClassifierDecisionNode:  Search cancelled");
					return null;
				}

				// The current inversion is saved so that a failed branch can be restored before
				// the next candidate is tried.
				bool origInverted = document.IsImageInverted(document.CurrentSide);
				if (node.Inverted)
				{
					document.InvertImages(document.CurrentSide, node.Inverted);
				}

				// The recursion returns the first non-null match found below, so a deeper
				// accepting node wins over this one.
				Document result = node.Node.Search(document);

				if (result != null)
				{
					return result;
				}

				//
				// When an indeterminate result is returned, we must invert back to the orig.
				//
				document.InvertImages(document.CurrentSide, origInverted);

				//
				// Stop searching if we've hit our search limit per level.
				//
				if (++searches >= searchMax)
				{
					// The counter is checked after each attempt, so at least one candidate is
					// searched even when the limit is zero or negative; a limit of 3 tries the
					// best three.
					Log.Warning("Maximum search limit ({0}) reached.", searches);
					break;
				}
			}

			//
			// An abstract library document means don't treat this as a classification.
			//
			if (m_LibraryDocument.IsAbstract)
			{
				Log.Debug("Cannot classify as abstract type '{0}' (series='{1}', id={2})", m_LibraryDocument.Name, m_LibraryDocument.Issue, m_LibraryDocument.DocumentId);
				return null;
			}

			// Reached when this node validated but no child matched within the limit, so the
			// document is classified at this level.
			return m_LibraryDocument;
		}

		/// <summary>
		/// Tests the document in this node.  The caller is responsible for acquiring the context's lock.
		/// </summary>
		public ClassifierResult Test(DocumentContext document, Classification libraryClassification)
		{
			// Starts as Empty, so an exception from Classify leaves a 0.0 score, which zeroes the
			// parent's product.
			ClassifierResult result = ClassifierResult.Empty;

			Log.Debug("ClassifierDecisionNode: Testing node '{0}' (series='{1}', inverted={2})", m_LibraryDocument.Name, m_LibraryDocument.Issue, document.IsImageInverted(document.CurrentSide));
			document.DocumentInfo.Type = m_LibraryDocument;

			try
			{
				result = Classify(document, libraryClassification);
			}
			catch (Exception ex)
			{
				Log.Warning(ex);
			}

			Log.Debug("ClassifierDecisionNode: Tested node '{0}' (series='{1}', inverted={2}) result={3}", m_LibraryDocument.Name, m_LibraryDocument.Issue, document.IsImageInverted(document.CurrentSide), result);
			return result;
		}

		private ClassifierResult Classify(IDocument document, Classification libraryClassification)
		{
			try
			{
				// A processor whose instance is not an IClassifier gives an empty result instead
				// of throwing.
				IClassifier classifier = libraryClassification.Processor.Instance as IClassifier;

				if (classifier == null)
				{
					Log.Error("Missing or invalid classification processor");
                    return ClassifierResult.Empty;
				}
                
                IAuditEntry providerAudit;

                // The audit entry records the classification's own document and this node's
                // library document, which can differ because Search passes the parent's
                // classifications.
                providerAudit = document.Audit.Add(Audit.Classifier, 1);
                providerAudit.SetPropertyValue(Audit.DocumentId, libraryClassification.Document.DocumentId);
                providerAudit.SetPropertyValue(Audit.Document, libraryClassification.Document.FullName);
                providerAudit.SetPropertyValue(Audit.Processor, libraryClassification.Processor.Name);
                providerAudit.SetPropertyValue(Audit.LibraryDocumentId, m_LibraryDocument.DocumentId);
                providerAudit.SetPropertyValue(Audit.LibraryDocument, m_LibraryDocument.FullName);


                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

				ClassifierResult result = ClassifierResult.Empty;
				try
				{
					result = classifier.Classify(document, m_LibraryDocument, providerAudit);
				}
				finally
				{
					sw.Stop();
					// The finally block writes duration and scores even when the classifier
					// throws, and then it records the Empty 0.0 values; negative elapsed ticks are
					// stored as zero.
					providerAudit.SetPropertyValue(Audit.Duration, sw.Elapsed.Ticks < 0 ? TimeSpan.Zero : sw.Elapsed);
					providerAudit.SetPropertyValue(Audit.Ticks, sw.Elapsed.Ticks < 0 ? 0 : sw.Elapsed.Ticks);
					providerAudit.SetPropertyValue(Audit.Result, result.Result);
					providerAudit.SetPropertyValue(Audit.InvertedResult, result.InvertedResult);
				}

				return result;
			}
			catch (Exception ex)
			{
				// The wrapped exception reaches Test, which logs it and returns the empty result.
				throw new CaldaVelException("Error running classify", ex);
			}
		}

		internal bool Validate(DocumentContext document)
		{
			Log.Debug("DocumentClassifierDecisionNode: Validating '{0}' (series='{1}', id={2}, inverted={3})", m_LibraryDocument.Name, m_LibraryDocument.Issue, m_LibraryDocument.DocumentId, document.IsImageInverted(document.CurrentSide));
			bool validated = true;

			// One stopwatch is shared by all validators and reset before each run.
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

			// Validators run in library order and stop at the first rejection; a document with no
			// validations passes.
			foreach (Validation validation in m_LibraryDocument.Validations)
			{
				try
				{
					Processor processor = validation.Processor;

					if (null == processor || !(processor.Instance is IValidator))
					{
						Log.Error("Missing or invalid validation processor");
						return validated;
					}
					
					IValidator validator = (IValidator)processor.Instance;

                    IAuditEntry providerAudit;

                    providerAudit = document.Audit.Add(Audit.Validator, 1);
                    providerAudit.SetPropertyValue(Audit.DocumentId, m_LibraryDocument.DocumentId);
                    providerAudit.SetPropertyValue(Audit.Document, m_LibraryDocument.FullName);
                    providerAudit.SetPropertyValue(Audit.Processor, processor.Name);

                    sw.Reset();
                    sw.Start();
                    try
                    {
                        validated = validator.Validate(validation, document, m_LibraryDocument, providerAudit);
                    }
                    finally
                    {
                        sw.Stop();
                        providerAudit.SetPropertyValue(Audit.Duration, sw.Elapsed.Ticks < 0 ? TimeSpan.Zero : sw.Elapsed);
                        providerAudit.SetPropertyValue(Audit.Ticks, sw.Elapsed.Ticks < 0 ? 0 : sw.Elapsed.Ticks);
                        providerAudit.SetPropertyValue(Audit.Result, validated);
                    }

					Log.Debug("ClassifierDecisionNode: Validator '{0}' - result={1}", processor.Name, validated);
				}
				catch (Exception ex)
				{
					Log.Error(ex);
					// Any exception from a validator counts as a rejection.
					validated = false;
				}

				//
				// Fail faster.
				//
				if (!validated)
				{
					break;
				}
			}

			Log.Info("ClassifierDecisionNode: Validated '{0}' (series='{1}', id={2}, inverted={3}) - result={4}", m_LibraryDocument.Name, m_LibraryDocument.Issue, m_LibraryDocument.DocumentId, document.IsImageInverted(document.CurrentSide), validated);
			return validated;
		}

		/// <summary>
		/// Find node
		/// </summary>
		public ClassifierDecisionNode FindNode(Document libraryDocument)
		{
			// Depth-first and pre-order: this node is checked before its children, and the first
			// match is returned; null means the document is not in this subtree.
			if (this.LibraryDocument == libraryDocument)
			{
				return this;
			}

			foreach (ClassifierDecisionNode node in this.ChildDecisionNodes)
			{
				ClassifierDecisionNode resultNode = node.FindNode(libraryDocument);
				if (resultNode != null)
				{
					return resultNode;
				}
			}

			return null;
		}

		/// <summary>
		/// Display
		/// </summary>
		public void Display(int level)
		{
			// Each line starts with ": " plus ten spaces per level, so level 2 is indented by
			// twenty spaces.
			StringBuilder indent = new StringBuilder(": ");

			for (int i = 0; i < level; i++)
			{
				indent.Append(' ', 10);
			}
			indent.AppendFormat("{0} {1}", m_LibraryDocument.FullName, m_LibraryDocument.DocumentId.ToString("B"));

			Log.Debug(indent.ToString());

			foreach (ClassifierDecisionNode node in ChildDecisionNodes)
			{
				node.Display(level + 1);
			}
		}

		/// <summary>
		/// Setting this does not rebuild the child nodes; only Compile creates them.
		/// </summary>
		public Document LibraryDocument
		{
			get { return m_LibraryDocument; }
			set { m_LibraryDocument = value; }
		}

		public ClassifierDecisionNodeCollection ChildDecisionNodes
		{
			get { return m_DecisionNodes; }
		}
	}
}
