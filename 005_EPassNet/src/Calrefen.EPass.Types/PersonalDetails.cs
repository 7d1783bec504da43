/*
 * Holds the personal details section of a DG1 file as values passed to an internal constructor and
 * exposed through get-only properties. Nothing here parses, validates or changes the values, so
 * each property returns exactly what the constructor received, including null, and dates and
 * numbers stay as strings.
 */
namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the personal details section of the DG1 file
    /// </summary>
    public class PersonalDetails
    {
        private string fullName;
        private string[] otherNames;
        private string personalNumber;
        private string dateOfBirth;
        private string placeOfBirth;
        private string permanentAddress;
        private string telephoneNumber;
        private string profession;
        private string title;
        private string personalSummary;
        private string docNumber;
        private string tdNumbers;
        private byte[] proofOfCitizenship;
        private string custodyInfo;

        /// <summary>
        /// The last four parameters run docNumber, custodyInfo, tdNumbers, proofOfCitizenship,
        /// unlike the field order; because the first three are all strings, swapping custodyInfo
        /// and tdNumbers at a call site compiles and silently exchanges the two properties.
        /// </summary>
        internal PersonalDetails(string _fullName, string[] _otherNames, string _personalNumber,
            string _dateOfBirth, string _placeOfBirth, string _permanentAddress, string _telephoneNumber,
            string _profession, string _title, string _personalSummary, string _docNumber, string _custodyInfo, string _tdNumbers, byte[] _proofOfCitizenship)
        {
            this.fullName = _fullName;
            // The array reference is kept as received, not copied, so the caller and every reader
            // of OtherNames share the same elements.
            this.otherNames = _otherNames;
            this.personalNumber = _personalNumber;
            this.dateOfBirth = _dateOfBirth;
            this.placeOfBirth = _placeOfBirth;
            this.permanentAddress = _permanentAddress;
            this.telephoneNumber = _telephoneNumber;
            this.profession = _profession;
            this.title = _title;
            this.personalSummary = _personalSummary;
                this.docNumber = _docNumber;
                this.custodyInfo = _custodyInfo;
                this.tdNumbers = _tdNumbers;
                // Proof of citizenship is the only binary field; like otherNames it is stored and
                // returned as the same byte array.
                this.proofOfCitizenship = _proofOfCitizenship;
        }

        public string FullName
        {
            get { return this.fullName; }
        }

        /// <summary>
        /// The getter applies no default, so a null or empty array from the constructor comes back
        /// unchanged.
        /// </summary>
        public string[] OtherNames
        {
            get { return this.otherNames; }
        }

        public string PersonalNumber
        {
            get { return this.personalNumber; }
        }

        public string DateOfBirth
        {
            get { return this.dateOfBirth; }
        }

        public string PlaceOfBirth
        {
            get { return this.placeOfBirth; }
        }

        public string PermanentAddress
        {
            get { return this.permanentAddress; }
        }

        public string TelephoneNumber
        {
            get { return this.telephoneNumber; }
        }

        public string Profession
        {
            get { return this.profession; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public string PersonalSummary
        {
            get { return this.personalSummary; }
        }

        public string DocNumber
        {
            get { return this.docNumber; }
        }

        public string CustodyInfo
        {
            get { return this.custodyInfo; }
        }

        public string TDNumbers
        {
            get { return this.tdNumbers; }
        }

        public byte[] ProofOfCitizenship
        {
            get { return this.proofOfCitizenship; }
        }
    }
}
