/*
 * Holds the settings for one barcode region: its rectangle, expected orientation and type, flags
 * for inversion and for garbage and texture removal, and a rotation value.
 */
using System.Drawing;
namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class BarcodeRegion
  {
    /// <summary>
    /// Orientation and type start as Autodetect; the flags start false, the rectangle empty and the
    /// rotation 0, which are the field defaults.
    /// </summary>
    public BarcodeRegion()
    {
      m_BarcodeOrientation = BarcodeOrientationEnum.Autodetect;
      m_BarcodeType = BarcodeTypeEnum.Autodetect;
    }

    private BarcodeOrientationEnum m_BarcodeOrientation;
    public BarcodeOrientationEnum BarcodeOrientation
    {
      set { m_BarcodeOrientation = value; }
      get { return m_BarcodeOrientation; }
    }

    private BarcodeTypeEnum m_BarcodeType;
    public BarcodeTypeEnum BarcodeType
    {
      set { m_BarcodeType = value; }
      get { return m_BarcodeType; }
    }

    private bool m_Invert;
    public bool Invert
    {
      set { m_Invert = value; }
      get { return m_Invert; }
    }

    private Rectangle m_Rectangle;
    public Rectangle Rectangle
    {
      set { m_Rectangle = value; }
      get { return m_Rectangle; }
    }

    private bool m_RemoveGarbage;
    public bool RemoveGarbage
    {
      set { m_RemoveGarbage = value; }
      get { return m_RemoveGarbage; }
    }

    private bool m_RemoveTexture;
    public bool RemoveTexture
    {
      set { m_RemoveTexture = value; }
      get { return m_RemoveTexture; }
    }

    /// <summary>
    /// Stored as given, with no range check.
    /// </summary>
    private int m_Rotate;
    public int Rotate
    {
      set { m_Rotate = value; }
      get { return m_Rotate; }
    }
  }
}
