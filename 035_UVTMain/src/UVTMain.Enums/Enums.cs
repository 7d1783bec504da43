/*
 * Declares small integer-backed option sets for history detail, event stage, date range unit and
 * pass/fail status, plus one combinable filter set.
 */
using System;

namespace UVTMain.Enums
{
    public enum HistoryLevel
    {
        Count = 0,
        Basic = 1,
        Detailed = 2
    }

    public enum enumEventSetting
    {
        Inserted = 0,
        Classified = 1,
        Completed = 2
    }

    public enum enumRangeType
    {
        Days = 0,
        Weeks = 1,
        Months = 2,
        Years = 3
    }

    /// <summary>
    /// Each value is a distinct bit, so filters combine with bitwise OR; None (0) means no filter
    /// bit is set.
    /// </summary>
    [Flags]
    public enum enumSettingsFilters
    {
        None = 0,
        UnClassified = 1,
        Generic = 2,
        FailedResult = 4,
        AttentionResult = 8,
        PassResult = 16
    }

    public enum enumStatusSetting
    {
        None = 0,
        Pass = 1,
        Fail = 2
    }
}
