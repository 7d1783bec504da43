/*
 * Lists travel document kinds with grouped numeric values, leaving gaps between the groups, and
 * uses int.MinValue as the Invalid marker.
 */
namespace MelmeVel.DLIDLib.TravelDocuments
{
    /// <summary>
    /// Types of travel documents.
    /// </summary>
    public enum TravelDocumentType
    {
        Unknown = 0,
        Passport = 1,
        PassportCard = 2,
        EnhancedDriversLicense = 3,
        Visa = 10,
        CrewMemberCertificate = 20,
        Invalid = int.MinValue
    }
}
