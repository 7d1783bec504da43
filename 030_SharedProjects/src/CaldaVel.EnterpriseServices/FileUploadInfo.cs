/*
 * Read-only holder pairing a CustomerExperienceType with an upload address and a working
 * directory.
 */
using System;
namespace CaldaVel.EnterpriseServices
{
    internal sealed class FileUploadInfo
    {
        private CustomerExperienceType _type;
        private string _uploadAddress;
        private string _workingDirectory;
        /// <summary>
        /// The values are stored exactly as given, including null or empty strings, without any
        /// checks.
        /// </summary>
        public FileUploadInfo(CustomerExperienceType type, string uploadAddress, string workingDirectory)
        {
            _type = type;
            _uploadAddress = uploadAddress;
            _workingDirectory = workingDirectory;
        }
        public CustomerExperienceType Type
        {
            get { return _type; }
        }
        public string UploadAddress
        {
            get { return _uploadAddress; }
        }
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
        }
    }
}
