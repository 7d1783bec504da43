using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace MelmeVel.DLIDLib.UnitNormalization
{
  /// <summary>
  /// Encapsulation of embedded image data.
  /// </summary>
  public class Photo
  {

    #region private propertes
    /// <summary>
    /// The fallback decoder is static, so one assignment applies to every Photo.
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private static DecodePhotoDelegate decodePhotoDel;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private byte[] imageData = null;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private EmbeddedImageFormat expectedFormat;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private IIdentification id;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private Image decodedImage = null;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private EmbeddedImageFormat format = EmbeddedImageFormat.Unknown;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private bool imgDecodeComplete = false;


    #endregion

    /// <summary>
    /// The embedded image constructor
    /// </summary>
    /// <param name="imageData">The backing image data stream.</param>
    /// <param name="expectedFormat">The image data format used by the issuing authority.</param>
    /// <param name="source"></param>
    internal Photo(string imageData, EmbeddedImageFormat expectedFormat, IIdentification source)
    {
      // Null or empty image text throws, so imageData is never null after construction.
      if (String.IsNullOrEmpty(imageData))
        throw new ArgumentNullException("Image data not available; cannot construct photo");

      this.expectedFormat = expectedFormat;
      // The bytes are produced with Encoding.Default, so their content depends on the platform's
      // default encoding.
      this.imageData = Encoding.Default.GetBytes(imageData);
      this.id = source;

    }

    internal static DecodePhotoDelegate PhotoDecoder
    {
      get
      {
        return decodePhotoDel;
      }
      set
      {
        decodePhotoDel = value;
      }
    }

    #region properties

    /// <summary>Returns the embedded image's bitmap.</summary>
    public System.Drawing.Image Image
    {
      get
      {
        // Decoding is lazy and runs once. A decode exception reaches the caller here, unlike in
        // Format.
        if (!this.imgDecodeComplete)
          decodeImageData();

        return this.decodedImage;
      }
    }

    /// <summary>Returns the actual image format of the embedded image.</summary>
    public EmbeddedImageFormat Format
    {
      get
      {
        // Decode errors are swallowed, so Format returns Unknown when the image cannot be decoded.
        if (!this.imgDecodeComplete)
        {
          try
          {
            decodeImageData();
          }
          catch (Exception ex)
          {
            Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
            //Eat it - if the image doesn't decode, it's likely because the DL
            //is 'special'.
            Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
          }
        }

        return this.format;
      }
    }
    /// <summary>Returns the expected format of the image contained in the licence.</summary>
    public EmbeddedImageFormat ExpectedFormat
    {
      get
      {
        return this.expectedFormat;
      }
    }
    /// <summary> Returns the raw image data.</summary>
    public byte[] RawImage
    {
      get
      {
        return this.imageData;
      }
    }
    #endregion
    #region class methods
    #region helper methods

    /// <summary>
    /// Decodes the embedded image into a .NET Image object for use in applications.
    /// </summary>
    private void decodeImageData()
    {
      // The flag is set before decoding, so a failed decode is never retried and later reads
      // return whatever state it left.
      imgDecodeComplete = true;
      format = EmbeddedImageFormat.Unknown;

      try
      {
        // GDI+ requires the stream to stay open for the Bitmap's lifetime, so it is not disposed
        // here.
        MemoryStream ms = new MemoryStream(this.imageData);
        decodedImage = new Bitmap(ms);
        // Only JPEG is recognized. Other formats that GDI+ loads still leave the format as
        // Unknown.
        if (decodedImage.RawFormat.Equals(ImageFormat.Jpeg))
        {
          format = EmbeddedImageFormat.JPEG;
        }
      }
      catch (Exception ex)
      {
        Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
        //It's likely that the said photo was not a jpeg/bmp/etc.

          DecodePhotoDelegate photoDel = Photo.decodePhotoDel;
          if (photoDel != null)
          {
            // The delegate receives the expected format by reference and may update it to the
            // format it actually found.
            EmbeddedImageFormat decodedFormat = this.expectedFormat;
            try
            {
              decodedImage = Photo.decodePhotoDel.Invoke(ref decodedFormat, this.imageData, this.id);
              this.format = decodedFormat;
            }
            catch (Exception newEx)
            {
              Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(newEx);
              var e = new ParseException("image could not be decoded: " + newEx.Message, newEx);
                throw e;
            }
          }
          // Without a delegate, a GDI+ failure leaves the image null and raises no error.
          Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
        }

      }



    /// <summary>
    /// Describes the photo as a string.
    /// </summary>
    /// <returns>A textual description of the photo object.</returns>
    public override string ToString()
    {
      string result = null;

      // Format is read only after an image exists, so ToString never triggers decoding. Otherwise
      // it describes the expected format and the byte count.
      if (decodedImage != null)
      {
        result = string.Format((System.IFormatProvider)Defaults.Culture, Resources.Photo_Description1, new object[] { this.Format.ToString(), Image.Size.ToString() });
      }
      else
      {
        result = string.Format((System.IFormatProvider)Defaults.Culture, Resources.Photo_Description2, new object[] { expectedFormat, RawImage.Length });
      }
      return result;
    }
    #endregion
    #endregion
  }
}
