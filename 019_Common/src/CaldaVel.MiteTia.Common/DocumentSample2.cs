/*
 * Holds a document sample read from XML. Field images are decoded into bitmaps at once, location
 * images are kept as raw bytes and decoded only when a side is first asked for, and the SDK
 * document text is stored as is. LoadSample2 builds an instance after the base InitializeSample
 * has filled the inherited data. GetLocationImage turns stored bytes into cached FastBitmaps, and
 * Dispose releases both kinds of image. The sealed description classes are immutable and are set
 * only through their constructors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Common
{
	public class DocumentSample2 : DocumentSample, IDocumentSample2
	{
		internal DocumentSample2()
		{
			FieldBitmaps = new Dictionary<string, Bitmap>();
			LocationImageBytes = new Dictionary<LocationImageDescription, byte[]>();
		}

		/// <summary>
		/// Releases the field bitmaps and only those location images already decoded by
		/// GetLocationImage, since raw bytes need no disposal; base disposal runs last.
		/// </summary>
		public override void Dispose()
		{
			foreach (Bitmap tmp in FieldBitmaps.Values)
			{
				tmp.Dispose();
			}
			foreach (FastBitmap tmp in LocationImages.Values)
			{
				tmp.Dispose();
			}
			base.Dispose();
		}

		public IDictionary<string, Bitmap> FieldBitmaps { get; private set; }
		public IDictionary<LocationImageDescription, byte[]> LocationImageBytes { get; private set; }
		/// <summary>
		/// Cache of decoded location images, filled lazily by GetLocationImage; its entries are
		/// owned here and disposed in Dispose.
		/// </summary>
		readonly IDictionary<DocumentSide, FastBitmap> LocationImages = new Dictionary<DocumentSide, FastBitmap>();

		public string SdkDocument { get; internal set; }

		/// <summary>
		/// Returns the cached image for the side, or else decodes the first stored bytes whose Side
		/// text matches the enum name ignoring case, e.g. DocumentSide.Front matches "front". When
		/// no bytes match it returns null and caches nothing, so the scan repeats on later calls.
		/// </summary>
		public FastBitmap GetLocationImage(DocumentSide _side)
		{
			FastBitmap loadedImg = null;
			var locationImg = LocationImages.FirstOrDefault(it => it.Key == _side);
			if (locationImg.Value == null)
			{
				// A linear scan is used because LocationImageDescription has no equality override,
				// so a newly built key would never match an existing one.
				var locationImgProps = LocationImageBytes.FirstOrDefault(it => it.Key.Side.Equals(_side.ToString(), StringComparison.InvariantCultureIgnoreCase));

				if (locationImgProps.Value != null)
				{
					loadedImg = LoadImage(locationImgProps.Value);
					LocationImages.Add(_side, loadedImg);
				}
			}
			else
			{
				loadedImg = locationImg.Value;
			}

			return loadedImg;
		}

		/// <summary>
		/// Field Ids must parse as Guids and contents as Base64, or a FormatException is thrown; a
		/// repeated field Id throws on Add.
		/// </summary>
		internal static DocumentSample2 LoadSample2(XDocument xDocument)
		{
			DocumentSample2 sample = new DocumentSample2();

			InitializeSample(sample, xDocument);

			XElement xFieldsElement = xDocument.XPathSelectElement("/Sample/Document/Fields");
			if (xFieldsElement != null)
			{
				foreach (XElement xFieldElement in xFieldsElement.Elements("Field"))
				{
					var fieldId = new Guid(xFieldElement.Attribute("Id").Value);
					var fieldContentType = xFieldElement.Attribute("ContentType").Value;
					string fieldNodeFind = string.Format("/Sample/Document/Fields/Field[@Id='{0}']", fieldId);
					// The FastBitmap is an intermediate: its ToBitmap result is kept in the
					// sample, and the using block disposes the FastBitmap itself.
					using (FastBitmap fieldBitmap = LoadImage(Convert.FromBase64String(xFieldElement.Value)))
					{
						sample.FieldBitmaps.Add(fieldId.ToString(), fieldBitmap.ToBitmap());
					}
				}
			}

			XElement xLocationImagesElement = xDocument.XPathSelectElement("/Sample/LocationImages");
			if (xLocationImagesElement != null)
			{
				foreach (XElement xImageElement in xLocationImagesElement.Elements("LocationImage"))
				{
					var locationImageSide = xImageElement.Attribute("Side").Value;
					var locationContentType = xImageElement.Attribute("ContentType").Value;


					// Location images are only Base64-decoded here, and image decoding waits for
					// GetLocationImage. Each entry gets a fresh key object, so two images for the
					// same side are both added without a duplicate-key error.
					var imageValue = Convert.FromBase64String(xImageElement.Value);
					var locationImageDescr = new LocationImageDescription(locationImageSide, locationContentType);
					sample.LocationImageBytes.Add(locationImageDescr, imageValue);
				}
			}

			// Unlike Fields and LocationImages, this element is read without a null check, so it
			// must be present in every sample.
			XElement xSdkDocumentElement = xDocument.XPathSelectElement("/Sample/SdkDocument");
			sample.SdkDocument = xSdkDocumentElement.Value;
			return sample;
		}


	}

	public sealed class BinaryDescription
	{
		public Guid Id { get; private set; }
		public string DataSource { get; private set; }
		public string Location { get; private set; }

		public BinaryDescription(Guid id, string dataSource, string location)
		{
			Id = id;
			DataSource = dataSource;
			Location = location;
		}

		/// <summary>
		/// Shorter constructors default Id to Guid.Empty, and the one-argument form also leaves
		/// Location null.
		/// </summary>
		public BinaryDescription(string dataSource, string location) : this(Guid.Empty, dataSource, location)
		{ }

		public BinaryDescription(string dataSource) : this(Guid.Empty, dataSource, null)
		{ }
	}

	public sealed class ImageDescription
	{
		public Guid Id { get; private set; }
		public string Lighting { get; private set; }
		public string Side { get; private set; }
		public string ContentType { get; private set; }
		public string Location { get; private set; }

		public ImageDescription(Guid id, string side, string lighting, string contentType, string location)
		{
			Id = id;
			Side = side;
			Lighting = lighting;
			ContentType = contentType;
			Location = location;
		}

		public ImageDescription(string side, string lighting, string contentType, string location) : this(Guid.Empty, side, lighting, contentType, location)
		{ }
	}

	/// <summary>
	/// Has no equality override, so dictionary keys of this type match by reference only.
	/// </summary>
	public sealed class LocationImageDescription
	{
		public string Side { get; private set; }
		public string ContentType { get; private set; }

		public LocationImageDescription(string side, string contentType)
		{
			Side = side;
			ContentType = contentType;
		}
	}

	public sealed class RegionDescription
	{
		public Guid Id { get; private set; }
		public string ContentType { get; private set; }
		public string Location { get; private set; }


		public RegionDescription(Guid id, string contentType, string location)
		{
			Id = id;
			ContentType = contentType;
			Location = location;
		}
	}
}
