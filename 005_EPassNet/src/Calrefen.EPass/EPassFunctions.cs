using System;
using System.Runtime.InteropServices;
using Calrefen.EPass.Certificates;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
   /// <summary>
   /// Managed calls of the native ePass API (<see cref="EpassNative"/>): checks every result code
   /// and copies the data the API returns out of the native buffers, which are released with
   /// <c>EPassFree</c> through the data handle that comes with them.
   /// </summary>
   internal sealed class EPassFunctions
   {
      /// <summary>
      /// Created together with the type; the private constructor keeps it the only instance.
      /// </summary>
      private static readonly EPassFunctions instance = new EPassFunctions();

      private EPassFunctions()
      {
      }

      /// <summary>
      /// The single instance.
      /// </summary>
      public static EPassFunctions Instance
      {
         get { return instance; }
      }

      #region Framework and Readers
      /// <summary>
      /// Initializes the native framework.
      /// </summary>
      public void InitializeFramework(ApiSettings settings)
      {
         // A null settings object passes zero flags. The first two arguments are always null and
         // zero.
         EpassNative.Assert(EpassNative.EPassFrameworkInit(null, 0, (int)(settings == null ? 0 : settings.Value)));
      }

      /// <summary>
      /// Releases the native framework.
      /// </summary>
      public void FinalizeFramework()
      {
         EpassNative.Assert(EpassNative.EPassFrameworkDestroy());
      }

      /// <summary>
      /// Gets the names of the attached chip readers.
      /// </summary>
      public string[] GetPassportReaders()
      {
         int count;
         IntPtr readers, dataHandle;
         EpassNative.Assert(EpassNative.EPassGetPassportReaders(out count, out readers, out dataHandle));
         // TakeStrings frees dataHandle even when copying fails, so the readers pointer must not
         // be used after this call.
         return TakeStrings(readers, count, dataHandle);
      }

      /// <summary>
      /// Gets the identifiers of the chips present on a reader.
      /// </summary>
      public string[] GetPassports(string reader, ShareMode shareMode)
      {
         int count;
         IntPtr passports, dataHandle;
         // The third argument is always zero here.
         EpassNative.Assert(EpassNative.EPassGetPassports(reader, (int)shareMode, 0, out count, out passports, out dataHandle));
         return TakeStrings(passports, count, dataHandle);
      }
      #endregion

      #region Passport
      /// <summary>
      /// Opens a chip; the handle is released with <see cref="FreePassport"/>.
      /// </summary>
      public IntPtr InitPassport(string passportID, ShareMode shareMode)
      {
         IntPtr passport;
         EpassNative.Assert(EpassNative.EPassInitPassport(passportID, (int)shareMode, 0, out passport));
         return passport;
      }

      /// <summary>
      /// Performs basic access control with the key of the machine readable zone.
      /// </summary>
      public void PerformBac(IntPtr passport, string mrz)
      {
         EpassNative.Assert(EpassNative.EPassPerformBac(passport, mrz));
      }

      /// <summary>
      /// Gets the mask of the data groups present on the chip (bit n set for data group n).
      /// </summary>
      public int GetDatagroups(IntPtr passport)
      {
         int mask;
         EpassNative.Assert(EpassNative.EPassGetDatagroups(passport, 0, out mask));
         return mask;
      }

      /// <summary>
      /// Reads a data group.
      /// </summary>
      public byte[] GetDatagroup(IntPtr passport, int datagroup)
      {
         int size;
         IntPtr data, dataHandle;
         EpassNative.Assert(EpassNative.EPassGetDatagroup(passport, datagroup, out size, out data, out dataHandle));
         return TakeBytes(data, size, dataHandle);
      }

      /// <summary>
      /// Reads an elementary file.
      /// </summary>
      public byte[] GetFile(IntPtr passport, FileType type)
      {
         int size;
         IntPtr data, dataHandle;
         EpassNative.Assert(EpassNative.EPassGetFile(passport, (int)type, out size, out data, out dataHandle));
         return TakeBytes(data, size, dataHandle);
      }

      /// <summary>
      /// Closes a chip.
      /// </summary>
      public void FreePassport(IntPtr passport, DisconnectMode mode)
      {
         EpassNative.Assert(EpassNative.EPassFreePassport(passport, (int)mode));
      }
      #endregion

      #region Certificates
      /// <summary>
      /// Adds the certificate to the API's store first if it has no reference yet. The key is
      /// returned as a managed copy.
      /// </summary>
      public byte[] GetPrivateKey(Certificate certificate)
      {
         int size;
         IntPtr data, dataHandle;
         // In this call data comes before size, unlike EPassGetDatagroup and EPassGetFile.
         EpassNative.Assert(EpassNative.EPassGetPrivateKey(GetReference(certificate), out data, out size, out dataHandle));
         return TakeBytes(data, size, dataHandle);
      }

      /// <summary>
      /// Uses RawData when it is set, otherwise fetches the encoding through the reference. CV
      /// certificates yield CvCertificateInformation and all others X509CertificateInformation.
      /// </summary>
      public CertificateInformation GetCertificateInformation(Certificate certificate)
      {
         byte[] raw = certificate.RawData ?? GetRawCertificate(certificate.Reference);
         if (certificate.CertificateType == CertificateType.CV)
         {
            IntPtr authority, holder, country, effective, expiration, hash, dataHandle;
            int terminalType, holderRole, keyLength;
            EpassNative.Assert(EpassNative.EPassGetCVCertificateInfo(raw, raw.Length, out authority, out holder, out country, out effective, out expiration, out terminalType, out holderRole, out hash, out keyLength, out dataHandle));
            // Every string is copied before dataHandle is freed, because the pointers are invalid
            // after EPassFree.
            try
            {
               return new CvCertificateInformation(Marshal.PtrToStringAnsi(authority), Marshal.PtrToStringAnsi(holder), Marshal.PtrToStringAnsi(country),
                  Marshal.PtrToStringAnsi(effective), Marshal.PtrToStringAnsi(expiration), (TerminalType)terminalType, (CertificateHolderRole)holderRole,
                  Marshal.PtrToStringAnsi(hash), keyLength);
            }
            finally
            {
               EpassNative.EPassFree(dataHandle);
            }
         }

         // The strings belong to the API until its next call.
         IntPtr subject, issuer, countryCode;
         EpassNative.Assert(EpassNative.EPassGetX509CertificateInfo(raw, raw.Length, out subject, out issuer, out countryCode));
         return new X509CertificateInformation(Marshal.PtrToStringAnsi(subject), Marshal.PtrToStringAnsi(issuer), Marshal.PtrToStringAnsi(countryCode));
      }

      /// <summary>
      /// keyData must not be null, because its whole length is passed.
      /// </summary>
      public void SetCVCertificateKey(CvCertificate certificate, byte[] keyData)
      {
         EpassNative.Assert(EpassNative.EPassSetCVCertificateKey(GetReference(certificate), keyData, keyData.Length));
      }

      public int GetCvCertificateCount(CvCertificate certificate)
      {
         int count;
         EpassNative.Assert(EpassNative.EPassGetCVCertificateCount(GetReference(certificate), out count));
         return count;
      }

      /// <summary>
      /// The child comes back with its own API reference and a copy of its encoding, so
      /// GetReference never adds it to the store again.
      /// </summary>
      public CvCertificate GetCvCertificate(CvCertificate certificate, int index)
      {
         IntPtr child;
         EpassNative.Assert(EpassNative.EPassGetCVCertificate(GetReference(certificate), index, out child));
         return new CvCertificate(child, GetRawCertificate(child));
      }

      public int GetX509CertificateCount(X509Certificate certificate)
      {
         int count;
         EpassNative.Assert(EpassNative.EPassGetX509CertificateCount(GetReference(certificate), out count));
         return count;
      }

      public X509Certificate GetX509Certificate(X509Certificate certificate, int index)
      {
         IntPtr child;
         EpassNative.Assert(EpassNative.EPassGetX509Certificate(GetReference(certificate), index, out child));
         return new X509Certificate(child, GetRawCertificate(child));
      }

      /// <summary>
      /// Registers the master list on first use and caches the reference on the object, so later
      /// calls reuse it.
      /// </summary>
      public string GetMasterListInfo(MasterList masterList)
      {
         if (masterList.Reference == IntPtr.Zero)
         {
            IntPtr reference;
            EpassNative.Assert(EpassNative.EPassAddMasterList(masterList.RawData, masterList.RawData.Length, out reference));
            masterList.Reference = reference;
         }
         IntPtr info;
         EpassNative.Assert(EpassNative.EPassGetMasterListInfo(masterList.Reference, out info));
         return Marshal.PtrToStringAnsi(info);
      }

      /// <summary>
      /// Gets the API's reference of a certificate, adding the certificate to the API's
      /// certificate store when it has none yet.
      /// </summary>
      private static IntPtr GetReference(Certificate certificate)
      {
         // Zero means the certificate is not registered yet. The reference is cached on the
         // object, so the same object is added at most once.
         if (certificate.Reference == IntPtr.Zero)
         {
            IntPtr reference;
            if (certificate.CertificateType == CertificateType.CV)
               EpassNative.Assert(EpassNative.EPassAddCVCertificate(certificate.RawData, certificate.RawData.Length, out reference));
            else
               EpassNative.Assert(EpassNative.EPassAddX509Certificate(certificate.RawData, certificate.RawData.Length, out reference));
            certificate.Reference = reference;
         }
         return certificate.Reference;
      }

      /// <summary>
      /// Returns a managed copy of the encoding; the native buffer is freed by TakeBytes.
      /// </summary>
      private static byte[] GetRawCertificate(IntPtr reference)
      {
         int size;
         IntPtr data, dataHandle;
         EpassNative.Assert(EpassNative.EPassGetRawCertificate(reference, out data, out size, out dataHandle));
         return TakeBytes(data, size, dataHandle);
      }
      #endregion

      #region Marshalling
      /// <summary>
      /// Copies size bytes and always frees dataHandle, also when allocating or copying throws. A
      /// size of zero gives an empty array and data is not read. A negative size throws, and the
      /// handle is still freed.
      /// </summary>
      private static byte[] TakeBytes(IntPtr data, int size, IntPtr dataHandle)
      {
         try
         {
            byte[] result = new byte[size];
            if (size > 0)
               Marshal.Copy(data, result, 0, size);
            return result;
         }
         finally
         {
            EpassNative.EPassFree(dataHandle);
         }
      }

      /// <summary>
      /// The array holds count pointers to ANSI strings, read at pointer-size steps; in a 64-bit
      /// process the third pointer is at offset 16. A null entry gives a null string. The handle is
      /// always freed.
      /// </summary>
      private static string[] TakeStrings(IntPtr array, int count, IntPtr dataHandle)
      {
         try
         {
            string[] result = new string[count];
            for (int i = 0; i < count; i++)
               result[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(array, i * IntPtr.Size));
            return result;
         }
         finally
         {
            EpassNative.EPassFree(dataHandle);
         }
      }
      #endregion
   }
}
