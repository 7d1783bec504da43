using System.Collections.Specialized;
using System.Drawing;
using System.IO;

using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.Devices
{
	/// <summary>
	/// Encapsulate calibration image data.
	/// </summary>
	public class Calibration
	{
		private string m_CalibrationImagePath;
		private string m_SerialNumber;
		/// <summary>
		/// Keyed by lighting. Each entry holds a Bitmap, or a string marker once loading failed.
		/// </summary>
		private ListDictionary m_CalibrationImages = new ListDictionary();
		
		private Calibration() {}

		/// <summary>
		/// Initialize calibration data
		/// </summary>
		/// <param name="calibrationImagePath">Path where calibration files are located</param>
		/// <param name="idSerialNumber">Document reader's serial number</param>
		public Calibration(string calibrationImagePath, string idSerialNumber)
		{
			m_CalibrationImagePath = calibrationImagePath;
			m_SerialNumber = idSerialNumber;
		}

		/// <summary>
		/// Retrieves the calibration image for the specified lighting.
		/// </summary>
		/// <param name="lighting">DocumentLighting that specifie the calibration image</param>
		/// <returns>Calibration Bitmap or null if calibration image can't be found</returns>
		public Bitmap GetCalibrationImage(DocumentLighting lighting)
		{
			object cacheEntry = m_CalibrationImages[lighting];
			Bitmap calibrationBmp = null;

			// A missing file, or one Bitmap cannot read, is cached as a marker. Later calls then
			// return null without touching the disk again.
			if (cacheEntry == null)
			{
				// Read the calibration image from file
				// Not found in cache, load it up

				string calibrationFileName = GetCalibrationFileName(lighting, true);

				try
				{
					if (calibrationFileName != null && calibrationFileName.Length > 0)
					{
						calibrationBmp = new Bitmap(calibrationFileName);
					}
				}
				catch
				{
				}
				
				if (calibrationBmp == null)
				{
					Log.Warning("IdentifyDevice: No calibration image found for lighting {0}", lighting);
						
					cacheEntry = "Placeholder";
					m_CalibrationImages[lighting] = cacheEntry;
				}
				else
				{
					// The same cached Bitmap goes to every caller. Disposing it would leave a
					// disposed image in the cache.
					m_CalibrationImages[lighting] = calibrationBmp;
				}
			}
			else if (cacheEntry != null && cacheEntry is Bitmap) 
			{
				calibrationBmp = (Bitmap)cacheEntry;
			}

			return calibrationBmp;
		}
	
		/// <summary>
		/// Get the calibration file name for specifed lighting.
		/// </summary>
		/// <param name="lighting">DocumentLighting that specifies the calibration file</param>
		/// <param name="checkIfExists">Specify whether to ckeck the file existence.</param>
		/// <returns>File name of the calibration file or empty string is file does not exist</returns>
		public string GetCalibrationFileName(DocumentLighting lighting, bool checkIfExists)
		{
			// The lighting is cloned so that replacing a Default axis with Both does not change
			// the caller's object.
			DocumentLighting calibLighting = (DocumentLighting)lighting.Clone();
			if(calibLighting.Axis == DocumentLighting.LightAxis.Default)
			{
				calibLighting.Axis = DocumentLighting.LightAxis.Both;
			}
			// The name is the serial number, "-V7-" and the lighting text; for example, serial
			// "A1" gives "A1-V7-<lighting>.dat".
			string calibrationFileName = string.Format("{0}-V7-{1}.dat", m_SerialNumber, calibLighting);
			string calibrationFilePath = Path.Combine(m_CalibrationImagePath, calibrationFileName);

			// Without checkIfExists the path is returned whether or not the file exists.
			if (checkIfExists && !File.Exists(calibrationFilePath))
			{
				calibrationFilePath = string.Empty;
			}
			return calibrationFilePath;
		}
	}
}
