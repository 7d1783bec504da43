/*
 * Full document sample: header data plus device details, binary data and images looked up by Guid
 * or by name, and saving to a stream.
 */
using System;
using System.IO;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Common
{
    public interface IDocumentSample : IDocumentSampleHeader, IDisposable
    {
        Guid Id { get; }

        byte[] GetBinary(Guid id);

        byte[] GetBinary(string dataIdentifier);

        FastBitmap GetImage(Guid id);

        FastBitmap GetImage(string side, string lighting);

        /// <summary>
        /// The contentType out value describes the format of the returned bytes.
        /// </summary>
        byte[] GetImageBytes(string side, string lighting, out string contentType);

        void Save(Stream stream);

        string DeviceClass { get; }
        string DeviceManufacturer { get; }
        string DeviceModel { get; }
        string DeviceName { get; }
        string DeviceSerialNumber { get; }
    }
}
