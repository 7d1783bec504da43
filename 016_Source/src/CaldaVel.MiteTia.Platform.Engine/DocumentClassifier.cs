/*
 * Picks the library Document that best fits one captured side of a document. The public Classify
 * either applies a preset type or scores eligible library documents against the side's image
 * pattern, sorts the candidates by score and hands them to the private Classify. That method walks
 * each candidate's ancestor chain from the root down, runs MRZ checks and validators, and narrows
 * the list to descendants of each match. Compile must run before Classify, as it fills the
 * decision tree root and the initial type list that Classify reads. LoadConfigData reads tuning
 * values from configuration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Document = CaldaVel.MiteTia.DocumentLibrary.Document;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;


namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentClassifier
    {
        private DocumentType m_ManualDocumentType;
        /// <summary>
        /// Static, so loading configuration on any instance changes the value seen through
        /// MaxSearchesPerLevel for all instances.
        /// </summary>
        private static int m_MaxSearchesPerLevel = 10;
        private ClassificationMode m_ClassifyMode = ClassificationMode.Image;
        private ClassifierDecisionNode m_RootNode;
        private List<Document> m_InitialTypes;

        private MiteTiaEngine m_Engine;

        private bool m_DuplexAllowClassify = false;
        private bool m_DuplexValidateBack = true;
        private bool m_DuplexClassifyUntrained = false;

        public DocumentClassifier(MiteTiaEngine engine)
        {
            m_Engine = engine;
        }


        // Returns the most-specific Document which can be matched.
        public Document Classify(DocumentContext document, DocumentSide side, bool primary)
        {
            Log.Debug("DocumentClassifier:  Classify called (with no document type), side={0}, primary={1}", side, primary);

            // Set first because the private Classify reads CurrentSide for image inversion, sizing
            // and the MRZ image lookup.
            document.CurrentSide = side;

            if ((m_ClassifyMode == ClassificationMode.Manual) || (m_ClassifyMode == ClassificationMode.EncodeManual))
            {
                // EncodeManual applies the preset type to this call only and then switches back to
                // Image mode, while Manual stays in force until the property is changed.
                if (m_ClassifyMode == ClassificationMode.EncodeManual)
                    m_ClassifyMode = ClassificationMode.Image;

                // With no preset type the root library document is used, so the result is the most
                // general type.
                Guid docTypeGuid = this.m_ManualDocumentType != null ? new Guid(this.m_ManualDocumentType.Guid) : DocumentLibraryManager.GetRootDocument().DocumentId;

                Document	manualDoc = DocumentLibraryManager.GetDocumentById(docTypeGuid);

                Log.Info("DocumentClassifier: Using manually-preset type {0}", manualDoc.FullName);
                document.SetLibraryDocument(side, manualDoc);

                IAuditEntry	cl = document.Audit.Add(Audit.Classification, outcome: AuditEntryOutcome.Success);
                cl.SetPropertyValue(Audit.Guid, docTypeGuid);
                cl.SetPropertyValue(Audit.DocumentId, manualDoc.DocumentId);
                cl.SetPropertyValue(Audit.Document, manualDoc.Name);

                return manualDoc;
            }


            DocumentPattern livePattern = document.GetDocumentPattern(side);
            // A missing front image is an error, while a missing back image just yields null and
            // leaves the back's library document unset.
            if (livePattern == null)
            {
                if (side == DocumentSide.Front)
                    throw new CaldaVelException("Document Classification error - required image unavailable.");

                return null;
            }

            bool	hasResolution = document.DeviceInfo.MeasuredResolution;

            Stopwatch	stopwatch = Stopwatch.StartNew();

            IEnumerable<Document> documents = null;
            
            // Secondary calls only consider concrete, enabled, active documents referenced by the
            // type already set for the opposite side, so that side must have been classified
            // first.
            if (primary)
                documents = m_InitialTypes;
            else
                documents = document.GetLibraryDocument(side == DocumentSide.Front ?  DocumentSide.Back : DocumentSide.Front).References
                    .Where(d => !d.IsAbstract)
                    .Where(d => d.Enabled)
                    .Where(d => d.Active);

            // With a measured resolution, documents are kept only if they support the measured
            // physical size; without it only documents with a known ActualSize remain, because the
            // private Classify then sizes the images from library sizes.
            if (hasResolution)
            {
                documents = documents
                    .Where(d => Classifier.IsDocumentSizeSupported(document.DocumentInfo.DocumentSize.Size.Millimeters, d));
            }
            else
            {
                documents = documents
                    .Where(d => !d.ActualSize.IsEmpty);
            }

            // Each library document may yield several candidates; sorting by Value descending puts
            // the best score first, which is the order the private Classify tries them in.
            List<Candidate> initialCandidates = documents
                .SelectMany(d => Classifier.ByDocumentPattern(livePattern, d))
                .OrderByDescending(c => c.Value)
                .ToList();

            stopwatch.Stop();
            Log.Debug("DocumentClassifier:  Generated candidate list, time={0} ms", stopwatch.ElapsedMilliseconds);

            Document    doc = Classify(document, initialCandidates);

            // No match, or a completion reached during validation, falls back to the decision
            // tree's root document.
            if ((doc == null) || (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Completed))
            {
                doc = m_RootNode.LibraryDocument;
            }

           document.SetLibraryDocument(side, doc);
            Log.Info("DocumentClassifier:  Classify complete, side={0}, primary={1} - '{2}' (series='{3}', id={4}, inverted={5})", side, primary, doc.Name, doc.Issue, doc.DocumentId,
                    document.IsImageInverted(side));

            return doc;
        }


        /// <summary>
        /// Tries candidates best first until the document reaches Completed, the validation budget
        /// runs out or no candidates remain. Each candidate's ancestors are validated from the root
        /// down. A pass on a concrete ancestor that is itself a candidate records it as the match
        /// and narrows the candidates to its descendants, so later passes can only refine it.
        /// Ancestors left unvalidated have their subtrees pruned.
        /// </summary>
        private Document Classify(DocumentContext document, IEnumerable<Candidate> initialCandidates)
        {
            IEnumerable<Candidate> candidates = initialCandidates;
            Log.Debug("DocumentClassifier: candidate count={0}", candidates.Count());

            Document        matchedDocument = null;
            bool            matchedInverted = false;
            SizeF           matchedSize = new SizeF();
            int             count = 0;
            bool            hasResolution = document.DeviceInfo.MeasuredResolution;
            // count rises once per ancestor whose validators run, not once per candidate, so this
            // caps validation rounds at 30 with a measured resolution and 50 without.
            int             maxIteration = hasResolution ? 30 : 50;
            DocumentImage   mrzImage = null;
            // An ancestor is skipped only if its key has passed before; a key that failed is
            // validated again if another candidate reaches it.
            ICollection<string> processedKeys = new HashSet<string>();
            ICollection<string> validatedKeys = new HashSet<string>();

            // For each candidate document...
            while ((document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.Completed) && (count < maxIteration) && candidates.Any())
            {
                // The filters below keep the list's order, so First is always the best remaining
                // score.
                Candidate   candidate = candidates.First();

                Log.Debug("DocumentClassifier: Candidate={0}, Series={1}, Inverted={2}, Value={3:f3}", candidate.Document.Name, candidate.Document.Issue, candidate.Inverted, candidate.Value);
                document.InvertImages(document.CurrentSide, candidate.Inverted);

                IEnumerable<Document> oldAncestors = Candidate.Ancestors(candidate.Document);

                List<SizeF>         sizes = new List<SizeF>();
                // Without a measured resolution, each distinct non-zero library size along the
                // chain is tried, from the candidate up to the root, and portrait A4 gets a zero
                // height. For a candidate sized 85.6 x 54 mm under a parent of the same size, only
                // one size is tried.
                if (hasResolution == false)
                {
                    foreach (Document doc in oldAncestors.Reverse())// Reverse until we get to the original detected document.
                    {
                        float   w = doc.ActualSize.Width;
                        float   h = doc.Size == StandardSize.PortraitA4 ? 0.0f : doc.ActualSize.Height;
                        SizeF   size = new SizeF(w, h);

                        if ((w != 0) || (h != 0))
                        {
                            if (!sizes.Contains(size))
                                sizes.Add(size);
                        }
                    }
                }
                else
                {
                    // A measured resolution needs no assumed size, so a single zero size runs the
                    // walk once.
                    sizes.Add(new SizeF(0.0f, 0.0f));
                }

                // Holds the ancestors not yet validated; whatever remains after the walk is pruned
                // from the candidates below.
                List<Document> ancestors = new List<Document>(oldAncestors);

                foreach (SizeF size in sizes)
                {
                    // Once this candidate is the match, its remaining sizes are not tried.
                    if (matchedDocument == candidate.Document)
                        break;

                    // Library sizes are in millimetres and the images take inches: 85.6 mm becomes
                    // about 3.37 in.
                    document.SetImagesSize(document.CurrentSide, (float)(size.Width / 25.4), (float)(size.Height / 25.4));

                    // Reset per size so the MRZ presence check runs at most once per size, while
                    // mrzImage is fetched once per classification.
                    bool?   mrzPresent = null;

                    // Start with the top-most ancestor, which is the detected document.  Walk down the document refinements to the most specific identifiable document.
                    foreach (Document ancestor in oldAncestors)
                    {
                        // Without a measured resolution the outcome depends on the assumed size,
                        // so the size is part of the key.
                        string  key = hasResolution ? string.Format("{0}-{1}", ancestor.DocumentId, candidate.Inverted) :
                            string.Format("{0}-{1}-{2}-{3}", ancestor.DocumentId, candidate.Inverted, size.Width, size.Height);

                        if (processedKeys.Contains(key) && validatedKeys.Contains(key))
                        {
                            ancestors.Remove(ancestor);

                            continue;
                        }

                        bool    hasMrz = true;

                        // Only TD1 and TD2 ancestors get the MRZ check; any other ancestor counts
                        // as MRZ compatible.
                        if ((ancestor.MrzType == MrzStandard.TD1) || (ancestor.MrzType == MrzStandard.TD2))
                        {
                            // First determine if an MRZ is present - skip the validation if not.
                            if (mrzImage == null)
                            {
                                CaldaVel.MiteTia.Common.DocumentCaptureProfile    profile = document.WaitForFirstAvailableImage(new CaldaVel.MiteTia.Common.DocumentCaptureProfile(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.IR)),
                                    new CaldaVel.MiteTia.Common.DocumentCaptureProfile(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.UV)));

                                // A reader of white light only (a TWAIN scanner) has the MRZ looked for in its white image, as MrzPresent allows.
                                mrzImage = document.GetImage(document.CurrentSide, profile != null ? profile.Lighting : new DocumentLighting(DocumentLighting.LightSpectrum.White));
                            }

                            if (mrzPresent == null)
                                mrzPresent = Classifier.MrzPresent(document, candidate.Document, mrzImage, document.Audit.Add(Audit.Classifier));

                            // With no MRZ present, a TD1 or TD2 ancestor fails without running its
                            // validators.
                            hasMrz = mrzPresent.Value ? Classifier.MrzMatch(document, ancestor, mrzImage) : false;
                        }

                        Log.Debug("DocumentClassifier: Validating Type={0}, Series={1}, Inverted={2}, MRZ Compatible={3}", ancestor.Name, ancestor.Issue, candidate.Inverted, hasMrz);

                        // An ancestor with no validators passes on MRZ compatibility alone.
                        bool    valResult = hasMrz;

                        if (hasMrz)
                        {
                            if (ancestor.Validations.Any())
                            {
                                ++count;

                                // All stops at the first validator that returns false, so
                                // validators after it add no audit entry.
                                valResult = ancestor.Validations.All(v =>
                                    {
                                        IAuditEntry     vl = document.Audit.Add(Audit.Validator);
                                        vl.SetPropertyValue(Audit.DocumentId, v.Document.DocumentId);
                                        vl.SetPropertyValue(Audit.Document, v.Document.FullName);
                                        vl.SetPropertyValue(Audit.Processor, v.Processor.Name);

                                        Stopwatch   w = Stopwatch.StartNew();
                                        Boolean     val = (v.Processor.Instance as IValidator).Validate(v, document, v.Document, vl);
                                        w.Stop();

                                        // A negative elapsed time is recorded as zero.
                                        vl.SetPropertyValue(Audit.Duration, w.Elapsed.Ticks < 0 ? TimeSpan.Zero : w.Elapsed);
                                        vl.SetPropertyValue(Audit.Ticks, w.Elapsed.Ticks < 0 ? 0L : w.Elapsed.Ticks);
                                        vl.SetPropertyValue(Audit.Result, val);
                                        return val;
                                    });
                            }

                            Log.Debug("DocumentClassifier: Validated Type={0}, Series={1}, Inverted={2}, Result={3}", ancestor.Name, ancestor.Issue, candidate.Inverted,
                                valResult ? "Passed" : "Failed");
                        }

                        processedKeys.Add(key);

                        // A failed ancestor ends the walk for this size, so its descendants on the
                        // chain stay unvalidated and are pruned below.
                        if (!valResult)
                            break;

                        validatedKeys.Add(key);
                        ancestors.Remove(ancestor);

                        // Only a known, concrete ancestor that is still a candidate with the same
                        // inversion becomes the match. The narrowing keeps only its descendants
                        // with that inversion, and because DescendantIds leaves out the ancestor
                        // itself, the match is not tried again.
                        if (!ancestor.IsUnknown && !ancestor.IsAbstract && candidates.FirstOrDefault(c => (c.Document == ancestor) && (c.Inverted == candidate.Inverted)) != null)
                        {
                            matchedDocument = ancestor;
                            matchedInverted = candidate.Inverted;
                            matchedSize = size;

                            var ids = Candidate.DescendantIds(ancestor);

                            candidates = candidates
                                .Where(c => c.Inverted == candidate.Inverted)
                                .Where(c => ids.Contains(c.Document.DocumentId));
                        }
                    }
                }

                // For each unvalidated ancestor, candidates with the same inversion and the same
                // ActualSize as the current candidate are dropped if they are that ancestor or one
                // of its descendants; candidates with another inversion or size keep their chance.
                foreach (Document ancestor in ancestors)
                {
                    var ids = Candidate.DescendantIds(ancestor);

                    candidates = candidates
                        .Where(c => c.Inverted != candidate.Inverted ||
                                (c.Document.DocumentId != ancestor.DocumentId && !ids.Contains(c.Document.DocumentId)) || c.Document.ActualSize != candidate.Document.ActualSize);
                }

                // The tried candidate is removed whether or not it matched.
                candidates = candidates
                    .Where(c => c != candidate)
                    .ToList(); //Need this else the candidate loop has unpredictable behaviour
            }

            // Restores the matched size and inversion, which the candidate loop changed; with no
            // match this sets a zero size and no inversion.
            document.SetImagesSize(document.CurrentSide, (float)(matchedSize.Width / 25.4), (float)(matchedSize.Height / 25.4));
            document.InvertImages(document.CurrentSide, matchedInverted);
            document.Document.ClearClassificationFields();

            // Null when nothing matched; the public Classify then falls back to the root document.
            return matchedDocument;
        }

        /// <summary>
        /// Builds the decision tree from the engine's root library document and caches the
        /// concrete, enabled, active, eligible and licensed documents that primary classification
        /// scores; calling it again rebuilds both.
        /// </summary>
        public void Compile()
        {
            Log.Debug("DocumentClassifier:  Compiling decision tree");
            m_RootNode = new ClassifierDecisionNode(m_Engine.RootLibraryDocument);
            m_RootNode.Compile();

            IEnumerable<Document>   documents = DocumentLibraryManager.GetDocuments();

            m_InitialTypes = documents
                .Where(d => !d.IsAbstract)
                .Where(d => d.Enabled)
                .Where(d => d.Active)
                .Where(d => d.IsEligible)
                .Where(d => d.Licensed)
                .ToList();

            Log.Debug("DocumentClassifier:  Compiled decision tree:");
            m_RootNode.Display(0);
        }


        #region Properties

        public ClassifierDecisionNode RootNode
        {
            get { return m_RootNode; }
        }

        public ClassificationMode ClassificationMode
        {
            get { return m_ClassifyMode; }
            set { m_ClassifyMode = value; }
        }

        /// <summary>
        /// Sets the document type manually, bypassing automatic classification.
        /// </summary>
        public DocumentType ManualDocumentType
        {
            get { return m_ManualDocumentType; }
            set { m_ManualDocumentType = value; }
        }

        /// <summary>
        /// Read-only here; LoadConfigData is what sets the shared value.
        /// </summary>
        public static int   MaxSearchesPerLevel
        {
            get { return m_MaxSearchesPerLevel; }
        }
        #endregion
        #region Configuration

        /// <summary>
        /// Each current value is passed as the default for its setting, and the resulting values
        /// are logged.
        /// </summary>
        public void LoadConfigData(ConfigurationNode sourceNode)
        {
            m_MaxSearchesPerLevel = sourceNode.GetInt32("maxSearchesPerLevel", m_MaxSearchesPerLevel);

            m_DuplexValidateBack = sourceNode.GetBoolean("duplexHandling/validateBack", m_DuplexValidateBack);
            m_DuplexAllowClassify = sourceNode.GetBoolean("duplexHandling/allowClassify", m_DuplexAllowClassify);
            m_DuplexClassifyUntrained = sourceNode.GetBoolean("duplexHandling/classifyUntrained", m_DuplexClassifyUntrained);

            Log.Info("DocumentClassifier settings:");
            Log.Info("     Max searches per level = {0}", m_MaxSearchesPerLevel);
            Log.Info("     Duplex handling:");
            Log.Info("          Validate back = {0}", m_DuplexValidateBack);
            Log.Info("          Allow classify = {0}", m_DuplexAllowClassify);
            Log.Info("          Classify untrained = {0}", m_DuplexClassifyUntrained);
        }

        public void SaveConfigData(ConfigurationNode targetNode)
        {
        }
        #endregion
    }
}
