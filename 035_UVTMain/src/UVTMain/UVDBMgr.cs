/*
 * Stores transaction history and export templates in one LiteDB file under the common application
 * data folder, in two named collections. Each call opens its own LiteDatabase and disposes it
 * before returning, so no connection or cached state is kept between calls. Inserts write one
 * HistoryDocument per transaction, holding as many fields as the chosen history level allows.
 * Reads return export templates, or history records filtered in memory through
 * DocumentSettingBehaviors.PassesFilters. PurgeTransactionData deletes history older than a cutoff
 * from UVTUtility.calcCutoffDate.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UVTMain
{
    static class UVDBMgr
    {
        static readonly string HistoryDBFileName;

        /// <summary>
        /// Rebuilt on every access from three parts: the common application data path plus
        /// \PALIDIN\Data, and the file name read once in the static constructor. These go through
        /// FileName.PrepareDirectoryAndFilename and the full path is returned.
        /// </summary>
        static string dbName
        {
            get
            {
                string programDataFolder = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData);
                var dbFile = FileName.PrepareDirectoryAndFilename(
                    programDataFolder + "\\PALIDIN\\Data", HistoryDBFileName, true);
                return dbFile.FullName;
            }
        }

        static UVDBMgr()
        {
            HistoryDBFileName = Properties.Settings.Default.HistoryDBFileName;
        }

        /// <summary>
        /// Builds the record from the transaction id and timestamp, adds document fields according
        /// to level, and inserts it as a new document. It returns true whenever it finishes; any
        /// exception from LiteDB or the field lookups reaches the caller.
        /// </summary>
        public static bool InsertTransaction(Document D, TransactionInfo T, Enums.HistoryLevel level)
        {
            using (var db = new LiteDatabase(dbName))
            {
                var docs = db.GetCollection<HistoryDocument>("history_documents");

                HistoryDocument hd = new HistoryDocument();
                hd.TransactionInfoId = T.Id;
                hd.TransactionDate = T.Timestamp;

                // Basic and Detailed both store the document type, the overridden result, and the
                // class, number, issuing state and date fields. Any other level stores only the
                // transaction id and date.
                if (level == Enums.HistoryLevel.Detailed || level == Enums.HistoryLevel.Basic)
                {
                    hd.IsGenericType = D.DocumentInfo.IsGenericType;
                    hd.Result = D.OverriddenResult().OverrideResult.ToString();

                    hd.DocumentClassCode = D.GetFieldValue("Document Class Code", "d");
                    hd.DocumentClassName = D.GetFieldValue("Document Class Name", "d");
                    hd.DocumentNumber = D.GetFieldValue("Document Number", "d");
                    hd.IssuingStateName = D.GetFieldValue("Issuing State Name", "d");
                    hd.IssuingStateCode = D.GetFieldValue("Issuing State Code", "d");
                    hd.IssueDate = D.GetFieldValueDate("Issue Date");
                    hd.ExpirationDate = D.GetFieldValueDate("Expiration Date");
                }

                // Only Detailed adds the personal, physical and address fields and the alert
                // names.
                if (level == Enums.HistoryLevel.Detailed)
                {
                    hd.Surname = D.GetFieldValue("Surname", "d");
                    hd.FirstName = D.GetFieldValue("Given Name", "d");
                    hd.BirthDate = D.GetFieldValueDate("Birth Date");
                    hd.Sex = D.GetFieldValue("Sex", "d");
                    hd.EyeColor = D.GetFieldValue("Eye Color", "d");
                    hd.HairColor = D.GetFieldValue("Hair Color", "d");
                    hd.Height = D.GetFieldValue("Height", "d");
                    hd.Weight = D.GetFieldValue("Weight", "d");

                    hd.AddressLine1 = D.GetFieldValue("Address Line 1", "d");
                    hd.AddressCity = D.GetFieldValue("Address City", "d");
                    hd.AddressState = D.GetFieldValue("Address State", "d");
                    hd.AddressPostalCode = D.GetFieldValue("Address Postal Code", "d");

                    var oVerrides = D.OverriddenResult().OVERRIDE_ATTENTIONS;
                    // Alert names are copied only when the override result lists at least one
                    // attention.
                    if(oVerrides.Any())
                    {
                        hd.Alerts.AddRange(oVerrides.Select(a => a.Name));
                    }

                }

                //insert
                docs.Insert(hd);
            }
            return true;
        }

        public static bool UpsertExportTemplate(ExportTemplate T)
        {
            using (var db = new LiteDatabase(dbName))
            {
                var coll = db.GetCollection<ExportTemplate>("export_templates");

                coll.Upsert(T);

                var results = coll.Find(Query.All("Name", Query.Ascending)).ToList();
            }
            return true;
        }

        public static List<ExportTemplate> GetExportTemplates()
        {
            using (var db = new LiteDatabase(dbName))
            {
                // ToList runs the query while the database is still open; returning the lazy
                // FindAll sequence would enumerate after the using block has disposed it.
                return db.GetCollection<ExportTemplate>("export_templates").FindAll().ToList();
            }
        }

        public static ExportTemplate GetExportTemplateById(string id)
        {
            using (var db = new LiteDatabase(dbName))
            {
                // The id must be the string form of a LiteDB ObjectId, or the constructor throws
                // before the collection is touched.
                var oid = new ObjectId(id);
                var coll = db.GetCollection<ExportTemplate>("export_templates");
                return coll.FindById(oid);
            }
        }

        public static bool DeleteExportTemplateById(string id)
        {
            using (var db = new LiteDatabase(dbName))
            {
                var oid = new ObjectId(id);
                var coll = db.GetCollection<ExportTemplate>("export_templates");
                return coll.Delete(oid);
            }
        }

        public static List<HistoryDocument> GetHistoryDocuments(ExportTemplate template, DateTime start, DateTime end)
        {
            using (var db = new LiteDatabase(dbName))
            {
                // Every history record is loaded and tested in memory against the template's
                // filters and the start and end dates. ToList finishes the filtering before the
                // database is disposed.
                return db.GetCollection<HistoryDocument>("history_documents")
                    .FindAll().Where(d => DocumentSettingBehaviors.PassesFilters(
                    d.TransactionDate, d.Result, d.IsGenericType,
                    template.Filters, start, end)
                    ).ToList();
            }
        }

        /// <summary>
        /// Deletes history records whose transaction date is strictly before the cutoff and returns
        /// how many were removed. A number below 1 returns 0 without opening the file. Example: 90
        /// with Days is negated to -90, so the cutoff is now minus 90 days and a record from 91
        /// days ago is removed.
        /// </summary>
        public static int PurgeTransactionData(int historyNumber, Enums.enumRangeType rtype)
        {
            if (historyNumber < 1) { return 0; }

            int delCt = 0;

            //calculated begining date, to compare in query below
            DateTime oldestDay = UVTUtility.calcCutoffDate(rtype, historyNumber*-1);

            using (var db = new LiteDatabase(dbName))
            {
                delCt = db.GetCollection<HistoryDocument>("history_documents")
                    .DeleteMany(hd => hd.TransactionDate < oldestDay);
            }
            return delCt;
        }
    }
}
