/*
 * Declares whether output is saved as a transaction report or a sample file, plus a flag set of
 * document fields.
 */
using System;

namespace UVTMain
{
    public enum SaveToType
    {
        TransactionReport = 0,
        SampleFile = 1
    }

    /// <summary>
    /// Each member is a distinct power of two from 1 to 524288, so several fields can be combined
    /// into one value with bitwise OR.
    /// </summary>
    [Flags]
    public enum enumUVFields
    {
        DocumentClassCode = 1,
        DocumentClassName = 2,
        DocumentNumber = 4,
        IssuingStateName = 8,
        IssuingStateCode = 16,
        LastName = 32,
        FirstName = 64,
        TransactionDate = 128,
        IssueDate = 256,
        ExpirationDate = 512,
        DateOfBirth = 1024,
        Fullname = 2048,
        Sex = 4096,
        Address = 8192,
        HeightAndWeight = 16384,
        HairAndEye = 32768,
        NationalityAndBirthPlace = 65536,
        PortraitImage = 131072,
        IDFrontImage = 262144,
        OtherImages = 524288
    }
}
