/*
 * Builds a human-readable description of a document's type from a Document: issuer, type of issue,
 * class and issue values, each wrapped in a resource format string, plus one combined display
 * line. Update reads DocumentInfo first and, for four of the values, falls back to a named entry
 * in document.Fields, while Clear empties everything. Each property has a private setter that
 * raises a change notice only when the value differs, so repeating an update with the same
 * document causes no binding traffic.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using RevealID.Properties;

namespace RevealID.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DocumentTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Every property starts as an empty string rather than null, so bindings show nothing
        /// before the first Update.
        /// </summary>
        private string _IssuerName = string.Empty;
        public string IssuerName
        {
            get
            {
                return _IssuerName;
            }
            private set
            {
                if (value == _IssuerName)
                    return;

                _IssuerName = value;
                OnPropertyChanged("IssuerName");
            }
        } 

        private string _IssuerCode = string.Empty;
        public string IssuerCode
        {
            get
            {
                return _IssuerCode;
            }
            private set
            {
                if (value == _IssuerCode)
                    return;

                _IssuerCode = value;
                OnPropertyChanged("IssuerCode");
            }
        }

        private string _TypeOfIssue = string.Empty;
        public string TypeOfIssue
        {
            get
            {
                return _TypeOfIssue;
            }
            private set
            {
                if (value == _TypeOfIssue)
                    return;

                _TypeOfIssue = value;
                OnPropertyChanged("TypeOfIssue");
            }
        }

        private string _ClassName = string.Empty;
        public string ClassName
        {
            get
            {
                return _ClassName;
            }
            private set
            {
                if (value == _ClassName)
                    return;

                _ClassName = value;
                OnPropertyChanged("ClassName");
            }
        }

        private string _ClassCode = string.Empty;
        public string ClassCode
        {
            get
            {
                return _ClassCode;
            }
            private set
            {
                if (value == _ClassCode)
                    return;

                _ClassCode = value;
                OnPropertyChanged("ClassCode");
            }
        }

        private string _Issue = string.Empty;
        public string Issue
        {
            get
            {
                return _Issue;
            }
            private set
            {
                if (value == _Issue)
                    return;

                _Issue = value;
                OnPropertyChanged("Issue");
            }
        }

        private string _DisplayName = string.Empty;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            private set
            {
                if (value == _DisplayName)
                    return;

                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Each setter compares first, so only properties that held text raise a change notice
        /// here.
        /// </summary>
        public void Clear()
        {
            IssuerName = string.Empty;
            IssuerCode = string.Empty;
            TypeOfIssue = string.Empty;
            ClassName = string.Empty;
            ClassCode = string.Empty;
            Issue = string.Empty;
            DisplayName = string.Empty;
        }

        public void Update(Document document)
        {
            string issuerName = document.DocumentInfo.IssuerName;
            // The fallback runs for null or empty values; the null check covers a lookup that
            // yields no field, and the as-cast leaves null when the field's value is not a string.
            if (string.IsNullOrEmpty(issuerName))
            {
                var field = document.Fields["Issuing State Name"];
                if (field != null)
                    issuerName = field.Value as string;
            }

            string issuerCode = document.DocumentInfo.IssuerCode;
            if (string.IsNullOrEmpty(issuerCode))
            {
                var field = document.Fields["Issuing State Code"];
                if (field != null)
                    issuerCode = field.Value as string;
            }

            // Type of issue and issue have no fallback field and come only from DocumentInfo.
            string typeOfIssue = document.DocumentInfo.TypeOfIssue;

            string className = document.DocumentInfo.ClassName;
            if (string.IsNullOrEmpty(className))
            {
                var field = document.Fields["Document Class Name"];
                if (field != null)
                    className = field.Value as string;
            }

            string classCode = document.DocumentInfo.ClassCode;
            if (string.IsNullOrEmpty(classCode))
            {
                var field = document.Fields["Document Class Code"];
                if (field != null)
                    classCode = field.Value as string;
            }

            string issue = document.DocumentInfo.Issue;

            // Only non-empty values are formatted, so a missing part stays null or empty instead
            // of becoming a bare label from the format; Trim removes any spaces the format leaves
            // at the edges.
            if (!string.IsNullOrEmpty(issuerName))
                issuerName = string.Format(Resources.DocumentType_IssuerNameFormat, issuerName).Trim();

            if (!string.IsNullOrEmpty(issuerCode))
                issuerCode = string.Format(Resources.DocumentType_IssuerCodeFormat, issuerCode).Trim();

            if (!string.IsNullOrEmpty(typeOfIssue))
                typeOfIssue = string.Format(Resources.DocumentType_TypeOfIssueFormat, typeOfIssue).Trim();

            if (!string.IsNullOrEmpty(className))
                className = string.Format(Resources.DocumentType_ClassNameFormat, className).Trim();

            if (!string.IsNullOrEmpty(classCode))
                classCode = string.Format(Resources.DocumentType_ClassCodeFormat, classCode).Trim();

            if (!string.IsNullOrEmpty(issue))
                issue = string.Format(Resources.DocumentType_IssueFormat, issue).Trim();

            IssuerName = issuerName;
            IssuerCode = issuerCode;
            TypeOfIssue = typeOfIssue;
            // The comparison runs on the formatted, trimmed text; a match stores an empty string,
            // so the class name drops out of DisplayName as well.
            ClassName = className == "Other" || className == "Unknown" ? string.Empty : className;
            ClassCode = classCode;
            Issue = issue;

            // The format receives the six stored properties in this order, after the class-name
            // rule above, so empty or null parts leave gaps in the result.
            string displayName = string.Format(Resources.DocumentType_DisplayNameFormat, IssuerName, IssuerCode, TypeOfIssue, ClassName, ClassCode, Issue);
            // Collapsing each whitespace run to one space and then trimming closes those gaps: for
            // example, "A  B   C " becomes "A B C".
            var reSpaces = new Regex(@"\s+");
            displayName = reSpaces.Replace(displayName, " ").Trim();

            // DisplayName is set last, so its notice arrives after the six parts it summarizes
            // have already changed.
            DisplayName = displayName;
        }
    }
}
