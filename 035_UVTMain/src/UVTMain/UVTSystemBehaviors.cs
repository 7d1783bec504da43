/*
 * Works out the effective authentication status of a scanned document from user settings, and
 * decides whether a document matches result filters. ApplyDocumentStatusRules_OverrideResultCode
 * loads settings and injects expiring-soon and under-age descriptors. It then mutes configured
 * expired-ID alerts through ApplyDocumentStatusRules_AttentionSuppression and folds everything
 * into one result and a deduplicated alert list. PassesFilters checks a scan's timestamp against
 * an optional date window and its result against filter flags, and ShouldTakeReport and
 * ShouldTakeSample gate it on an auto-collect switch. AR translates a filter flag into the result
 * it stands for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.ComponentModel;
using Newtonsoft.Json;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Vintasoft.Imaging;
using Telerik.WinControls;

namespace UVTMain
{
    public static class DocumentSettingBehaviors
    {
        #region #############################  INTERFACE
        /// <summary>
        /// Returns the alerts to mute, and only the alert named "Document Expired" can be muted,
        /// only when acceptExpiredId is on. With no accept range it is muted outright. With a range
        /// it is muted only if the document's expiration date is on or after the cutoff, so an ID
        /// with no readable expiration date keeps its alert.
        /// </summary>
        private static List<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert> ApplyDocumentStatusRules_AttentionSuppression(CaldaVel.MiteTia.SDK.TransactionDocument.Document DOC)
        {                        

            UVSettings cfg = UVSettingMgr.Load();

            List<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert> ATTENTIONS = DOC.Alerts.OfType<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert>().ToList();
            List<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert> SUPPRESSED = new List<DocumentAlert>();

            if (cfg.acceptExpiredId)
            { 
                var Expired = ATTENTIONS.FirstOrDefault((a) => { return a.Name == "Document Expired"; });
                if (Expired != null)
                {
                    // ====[1. Expired IDs to mute] Are we suppressing this alert?
                    if (cfg.expiredIdAcceptRange != null)
                    {                                                
                        // Calculate Cutoff.
                        DateTime cutoffTime = UVTUtility.calcCutoffDate(cfg.expiredIdAcceptRangeType, -1 * cfg.expiredIdAcceptRange.GetValueOrDefault(0));

                        // The range is negated before calcCutoffDate, so a range of 30 is passed
                        // as -30.
                        DateTime? expirationDate = DOC.GetFieldValueDate("Expiration Date");

                        // Check configured range to suppress.                    
                        if (expirationDate != null)
                        {
                            // CompareTo returning zero or more means expiration on or after the
                            // cutoff, so an expiration exactly at the cutoff is muted too.
                            if (expirationDate.Value.CompareTo(cutoffTime) >= 0)
                            {
                                SUPPRESSED.Add(Expired);
                            }
                        }                                 
                    }
                    else
                    { SUPPRESSED.Add(Expired); }
                }
            }

            return SUPPRESSED;
        }
        /// <summary>
        /// Produces the effective result and the descriptors shown for it. A document whose engine
        /// result is Unknown skips every rule and returns Unknown with an empty list. Otherwise
        /// injected rule descriptors go into LIST first, then the engine's own Attention or Failed
        /// alerts, then any remaining alerts.
        /// </summary>
        public static RuleOverrideResult ApplyDocumentStatusRules_OverrideResultCode(CaldaVel.MiteTia.SDK.TransactionDocument.Document DOC)
        {
            if (DOC.DocumentInfo.Result == AuthenticationResult.Unknown) 
            {
                return new RuleOverrideResult { OverrideResult = AuthenticationResult.Unknown , OVERRIDE_ATTENTIONS = new List<ResultOverrideDescriptor> { } };
            }

            UVSettings cfg = UVSettingMgr.Load();            

            List<ResultOverrideDescriptor> LIST = new List<ResultOverrideDescriptor>();

            #region [1. Expiring Soon] - we found a new status that we need to inject into the Attention List To Report            
            if (cfg.reportExpiringId)
            {                                 
                // Unlike the suppression rule, the range is used as given, and a null range
                // becomes 0.
                DateTime cutoffTime  = UVTUtility.calcCutoffDate(cfg.expiringIdReportRangeType, cfg.expiringIdReportRange.GetValueOrDefault(0));                              
                DateTime? expirationDate = DOC.GetFieldValueDate("Expiration Date");
                // Only IDs that have not yet expired qualify, so an already expired ID is left to
                // the engine's alerts and the suppression rule.
                if (expirationDate != null && expirationDate > DateTime.Now)
                {                    
                    // Reported when expiration falls on or before the cutoff, and the descriptor's
                    // result comes from the configured status flag through AR.
                    if (expirationDate.Value.CompareTo(cutoffTime) <= 0)
                    { 
                        LIST.Add(new ResultOverrideDescriptor 
                        {
                            Result      = AR(cfg.expiringIdReportStatusValue),
                            Name        = "Id Expires Soon",
                            Disposition = "ID is expiring soon.",
                            Description = string.Format("The ID is expiring within {0} {1}", cfg.expiringIdReportRange.GetValueOrDefault(0), cfg.expiringIdReportRangeType.ToString()),
                            isOverride  = true
                        });
                    }
                }
            }
            #endregion

            #region [2. Under Age Limit] - we found a new status that we need to inject into the Attention List To Report
            if (cfg.reportOnAgeLimit)
            {                
                DateTime? birthDate = DOC.GetFieldValueDate("Birth Date");                
                if (birthDate != null)
                {                    
                    // A missing birth date skips the rule. A null age limit becomes 0, and the
                    // comparison is strict, so a limit of 21 flags ages up to 20.
                    int Age = birthDate.Value.Age();
                    if (Age < cfg.reportAgeLimitValue.GetValueOrDefault(0))
                    { 
                         LIST.Add(new ResultOverrideDescriptor 
                        {
                            Result      = AR(cfg.reportAgeAsStatus),
                            Name        = "Bearer Under-Age",
                            Disposition = "Bearer is under age limit.",
                            Description = string.Format("The Bearer is under the age limit of {0}.", cfg.reportAgeLimitValue.GetValueOrDefault(0)),
                            isOverride  = true
                        });
                    }
                }
            }
            #endregion

            #region [3. Attention Suppression]
            // Only Attention and Failed engine results add engine alerts in this step, while Pass
            // adds nothing here.
            AuthenticationResult OverrideResult = DOC.DocumentInfo.Result;
            if (OverrideResult == AuthenticationResult.Attention)
            {                                
                var ATTENTIONS  = DOC.Alerts.OfType<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert>().Where((a)=>{ return a.Result == AuthenticationResult.Attention;  }).ToList<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert>();
                var SUPPRESSED  = ApplyDocumentStatusRules_AttentionSuppression(DOC);

                //
                // Clear the Status Code if all the filtered messages are on the Supression List
                if (SUPPRESSED.Count == ATTENTIONS.Count())
                { 
                    // Counts are compared, not identities: with one Attention alert that is the
                    // muted Document Expired, 1 equals 1 and no engine attention descriptors are
                    // added. Unless an injected rule fired, the final status then comes out as
                    // Pass.
                    OverrideResult = AuthenticationResult.Pass;
                }
                else
                { 
                    // Each Attention alert not matched by Id in the muted list becomes a
                    // non-override descriptor carrying the alert's own texts.
                    foreach (var aa in ATTENTIONS)
                    { 
                        if(SUPPRESSED.Any(sa => sa.Id == aa.Id)) continue;
                        LIST.Add(new ResultOverrideDescriptor 
                        { 
                            Result      = aa.Result, 
                            Name        = aa.DisplayName, 
                            Disposition = aa.Disposition, 
                            Description = aa.Description,
                            isOverride  = false
                        });
                    }
                }
 
            }
            else if (OverrideResult == AuthenticationResult.Failed)
            {                
                // The descriptor takes the Failed result plus the texts of the first alert whose
                // own result is Failed.
                var FAILEDS  = DOC.Alerts.OfType<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert>().Where((a)=>{ return a.Result == AuthenticationResult.Failed;  });
                LIST.Add(new ResultOverrideDescriptor 
                { 
                    Result      = OverrideResult, 
                    Name        = FAILEDS.First().DisplayName, 
                    Disposition = FAILEDS.First().Disposition, 
                    Description = FAILEDS.First().Description,
                    isOverride  = false
                });
            }
            #endregion
            
            // [#] COMPUTE THE EFFECTIVE STATUS
            RuleOverrideResult RET = null;
            // Severity order: any Failed descriptor, injected or from the engine, makes the whole
            // result Failed. Descriptors that AR mapped to Unknown never decide the outcome.
            if (LIST.Any((p) => { return p.Result == AuthenticationResult.Failed; }))
            {
                RET = new RuleOverrideResult { OverrideResult = AuthenticationResult.Failed, OVERRIDE_ATTENTIONS = LIST.ToList() };                    
            }
            else if (LIST.Any((p) => { return p.Result == AuthenticationResult.Attention; }))
            {
                // 2018.08.14 - add this to include either its really an Attention or just an empty List because we don't want to show the Attention List.                    
                if (cfg.reportAttentionResultsAsPassOrFail == Enums.enumStatusSetting.Fail)
                {
                    // reportAttentionResultsAsPassOrFail remaps an Attention outcome. Fail turns
                    // it into Failed and keeps the list, Pass turns it into Pass with an empty
                    // list, and any other setting keeps Attention with the list.
                    RET = new RuleOverrideResult { OverrideResult = AuthenticationResult.Failed, OVERRIDE_ATTENTIONS = LIST.ToList() };                    
                }
                else if (cfg.reportAttentionResultsAsPassOrFail == Enums.enumStatusSetting.Pass)
                {
                    RET = new RuleOverrideResult { OverrideResult = AuthenticationResult.Pass, OVERRIDE_ATTENTIONS = new List<ResultOverrideDescriptor> { } };
                }
                else  // preserve the Attention Display                    
                {
                    RET = new RuleOverrideResult { OverrideResult = AuthenticationResult.Attention, OVERRIDE_ATTENTIONS = LIST.ToList() };
                }
            }
            else
            {
                // With no Failed or Attention descriptors the result is Pass, and its empty list
                // is still filled by the remaining-alerts step below.
                RET = new RuleOverrideResult { OverrideResult = AuthenticationResult.Pass, OVERRIDE_ATTENTIONS = new List<ResultOverrideDescriptor> { } };                    
            }


            // Remaining - not Pass
            var SUPPRESSED_ALL = ApplyDocumentStatusRules_AttentionSuppression(DOC);
            // Adds every engine alert that is neither Pass nor muted, and drops Attention alerts
            // when the final result is Pass, so a Pass can still list Failed or Unknown alerts.
            // Suppression is evaluated again here because step 3 ran it only for Attention
            // documents.
            var remaining = DOC.Alerts.OfType<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert>().Where((a) => { return a.Result != AuthenticationResult.Pass && !SUPPRESSED_ALL.Any(sa => sa.Id == a.Id)
                    && !(RET.OverrideResult == AuthenticationResult.Pass && a.Result == AuthenticationResult.Attention); })
                .Select((a) => { return new ResultOverrideDescriptor { Result = a.Result, Name = a.DisplayName, Disposition = a.Disposition, Description = a.Description, isOverride  = false }; });
            RET.OVERRIDE_ATTENTIONS.AddRange(remaining);

            // Alerts already added in step 3 show up again in remaining. Grouping on Name and
            // Disposition and keeping each group's first entry drops those copies. Because GroupBy
            // keeps first-seen order, LIST's injected entries stay first and win over later
            // duplicates.
            var ret = RET.OVERRIDE_ATTENTIONS.GroupBy(a => new { a.Name, a.Disposition }).Select(g => g.First()).ToList();
            RET.OVERRIDE_ATTENTIONS = ret;

            // FINALLY 
            return RET;
        }
        #endregion        
        
        #region [ZZZ] Document Status Evaluation Rules      
        /// <summary>
        /// Overload with no date window, which filters on the document timestamp, the name of its
        /// overridden result and its generic flag.
        /// </summary>
        public static bool PassesFilters(CaldaVel.MiteTia.SDK.TransactionDocument.Document DOC, Enums.enumSettingsFilters filters)
        {
            return PassesFilters(DOC.DocumentInfo.Timestamp, DOC.OverriddenResult().OverrideResult.ToString(), DOC.DocumentInfo.IsGenericType, filters, null, null);
        }
        public static  bool PassesFilters(DateTime scanDate, string strResult, bool isGeneric, Enums.enumSettingsFilters filters, DateTime? pStart, DateTime? pEnd)
        {                                                        
            try
            {
                // With either bound set, a missing end becomes now and a missing start becomes
                // DateTime.MinValue. A given end is moved to 23:59:59 of its day so that scans
                // later on the end day still count.
                if (pEnd != null || pStart != null)
                {
                    // Get Time Ranges.                                                                                                                                                                
                    if (pEnd != null)
                    { pEnd = pEnd.Value.Date.Add(new TimeSpan(23, 59, 59)); }
                    else 
                    { pEnd = DateTime.Now; }

                    if (pStart == null)
                    { 
                        pStart = DateTime.MinValue;
                    }

                    // Both bounds are inclusive, and a scan outside the window fails regardless of
                    // the filter flags.
                    if (!(scanDate >= pStart && scanDate <= pEnd))
                    { return false; }
                }
                

                Enums.enumSettingsFilters seek  = default(Enums.enumSettingsFilters);

                // The enum's default zero value means no result filter, so any scan inside the
                // window passes.
                if (filters == seek)
                { return true; }

                // strResult must be an AuthenticationResult name. A string that does not parse
                // throws, is caught by the empty catch below, and the method returns false.
                AuthenticationResult      found = (AuthenticationResult)Enum.Parse(typeof(AuthenticationResult), strResult);

                // [1.] Generics have not determinable result, therefore they will never be able to trigger the rules below, 
                // so we need to treat them separately to include if need be.
                if (isGeneric && filters.HasFlag(Enums.enumSettingsFilters.Generic))
                { return true; } 
                
                //  [2.] Check for all the Statuses
                else if ((found == AuthenticationResult.Pass) && filters.HasFlag(Enums.enumSettingsFilters.PassResult))
                { return true; }
                else if ((found == AuthenticationResult.Attention) && filters.HasFlag(Enums.enumSettingsFilters.AttentionResult))
                { return true; }
                else if ((found == AuthenticationResult.Failed) && filters.HasFlag(Enums.enumSettingsFilters.FailedResult))
                { return true; }
                else if ((found == AuthenticationResult.Unknown) && filters.HasFlag(Enums.enumSettingsFilters.UnClassified))
                { return true; }
            }
            catch(Exception) { }

            // Reached when no selected flag matches the result, or when an exception was
            // swallowed.
            return false;
        }
        /// <summary>
        /// Returns false whenever auto-collection is off, without evaluating the filters.
        /// </summary>
        public static bool ShouldTakeReport(CaldaVel.MiteTia.SDK.TransactionDocument.Document DOC, bool reportAutoCollect, Enums.enumSettingsFilters reportFilters)
        {
            if (!reportAutoCollect) return false;
            return PassesFilters(DOC, reportFilters);            
        }
        /// <summary>
        /// Same gate as ShouldTakeReport, applied with the sample switch and sample filters.
        /// </summary>
        public static bool ShouldTakeSample(CaldaVel.MiteTia.SDK.TransactionDocument.Document DOC, bool sampleAutoCollect, Enums.enumSettingsFilters sampleFilters)
        {
            var cfg = UVSettingMgr.Load();
            if (!sampleAutoCollect) return false;
            return PassesFilters(DOC, sampleFilters);
        }
        #endregion
        
        /// <summary>
        /// Maps a single filter flag to a result. Generic and UnClassified both map to Unknown, as
        /// does any combined or unlisted value, and Unknown never counts as Failed or Attention in
        /// the status computation.
        /// </summary>
        private  static AuthenticationResult AR(Enums.enumSettingsFilters V)
        {
            switch (V)
            {                
                case Enums.enumSettingsFilters.UnClassified: return AuthenticationResult.Unknown;
                case Enums.enumSettingsFilters.Generic: return AuthenticationResult.Unknown;
                case Enums.enumSettingsFilters.FailedResult: return AuthenticationResult.Failed;
                case Enums.enumSettingsFilters.AttentionResult: return AuthenticationResult.Attention;
                case Enums.enumSettingsFilters.PassResult: return AuthenticationResult.Pass;
                default: return AuthenticationResult.Unknown;
            }
        }

    } // end of class
}    // end of namespace
