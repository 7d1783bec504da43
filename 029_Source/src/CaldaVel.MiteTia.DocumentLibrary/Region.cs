/*
 * Represents one document region: its stored geometry and flags, plus lazily loaded links to its
 * type, document, anchor, capture profile, processor, override region and image processes. Each
 * link is fetched through its manager and kept in a field under a lock on the instance. Two static
 * helpers convert points between bitmap pixels, counted from the top, and region millimeters,
 * counted from the bottom. Export writes the region to XML either in full or as a reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using CaldaVel.Common;
using static CaldaVel.Common.Measure;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  [DebuggerDisplay("Name = {Name}")]
  public sealed class Region : IEquatable<Region>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns = new List<string>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RegionType _regionType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Object[] _data;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Anchor _anchor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Boolean _anchorLoaded;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CaptureProfile _captureProfile;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Document _document;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ImageProcess[] _imageProcesses;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Region _override;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Boolean _overrideLoaded;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Processor _processor;

    static Region()
    {
      // Column order fixes each value's index in the row array. For example, "x" is index 9 and
      // "enabled" is index 14.
      _columns.AddRange(new string[] { "id", "document_id", "type_id", "override_id", "processor_id", "anchor_id", "capture_profile_id", "document_pattern_mask", "document_element", "x", "y", "width", "height", "orientation_angle", "enabled" });
    }

    private Region(object[] data)
    {
      if (data == null) { throw new ArgumentNullException(); }
      if (_columns.Count != data.Length) { throw new ArgumentException(); }

      _data = data;
    }

    public bool Equals(Region other) { return other != null && this.Id == other.Id; }

    /// <summary>
    /// Flips y so that the top bitmap row becomes the highest region row. With a bitmap height of
    /// 100, y 0 becomes 99 and y 99 becomes 0. The pixel point is then wrapped with the bitmap's
    /// horizontal resolution in dots per inch. Point is a struct, so the caller's value is
    /// unchanged.
    /// </summary>
    public static PointM ImageToRegion(System.Drawing.Bitmap image, System.Drawing.Point pointInImage)
    {
      // convert image y-coord to region y-coord
      pointInImage.Y = image.Height - pointInImage.Y - 1;
      return new PointM(pointInImage, image.HorizontalResolution, ResolutionUnit.DotPerInch);
    }

    public static bool operator ==(Region obj1, Region obj2) { if (Object.ReferenceEquals(obj1, obj2)) { return true; } if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null)) { return false; } else { return obj1.Equals(obj2); } }
    public static bool operator !=(Region obj1, Region obj2) { return !(obj1 == obj2); }

    /// <summary>
    /// Rebuilds the point from its millimeters at the bitmap's resolution to get pixels, then
    /// applies the same flip as ImageToRegion. Because height - y - 1 is its own inverse, a round
    /// trip returns the original pixel.
    /// </summary>
    public static System.Drawing.Point RegionToImage(System.Drawing.Bitmap image, PointM pointInRegion)
    {
      var point = new PointM(pointInRegion.Millimeters, MeasureUnit.Millimeter, image.HorizontalResolution, ResolutionUnit.DotPerInch);
      var ret = point.Pixels;
      // convert region y-coord to image y-coord
      ret.Y = image.Height - ret.Y - 1;
      point.Pixels = ret;
      return point.Pixels;
    }

    public override bool Equals(Object obj) { return obj != null && obj is Region && this.Id == ((Region)obj).Id; }
    public override int GetHashCode() { return String.Format("Region;Id={0}", this.Id).GetHashCode(); }

    /// <summary>
    /// anchor_id may be null in the database, so a separate loaded flag records that the lookup
    /// ran. A missing anchor then returns null without querying again.
    /// </summary>
    public Anchor Anchor { get { lock (this) { if (!_anchorLoaded) { var data = _data[_columns.IndexOf("anchor_id")]; if (!Convert.IsDBNull(data)) { _anchor = AnchorManager.GetAnchorById((Int32)data); } _anchorLoaded = true; } return _anchor; } } }
    /// <summary>
    /// capture_profile_id is required when a region is added, so a null field alone marks it as not
    /// loaded yet.
    /// </summary>
    public CaptureProfile CaptureProfile { get { lock (this) { if (_captureProfile == null) { _captureProfile = CaptureProfileManager.GetCaptureProfileById((Int32)_data[_columns.IndexOf("capture_profile_id")]); } return _captureProfile; } } }
    public Document Document { get { lock (this) { if (_document == null) { _document = DocumentManager.GetDocumentById((Int32)_data[_columns.IndexOf("document_id")]); } return _document; } } }
    public DocumentElement DocumentElement { get { return (DocumentElement)_data[_columns.IndexOf("document_element")]; } }
    public Boolean DocumentPatternMask { get { return (Boolean)_data[_columns.IndexOf("document_pattern_mask")]; } }
    public Boolean Enabled { get { return (Boolean)_data[_columns.IndexOf("enabled")]; } }
    public Double Height { get { return (Double)_data[_columns.IndexOf("height")]; } }
    /// <summary>
    /// Loaded once for this region's id and kept sorted by ascending Priority.
    /// </summary>
    public ImageProcess[] ImageProcesses { get { lock (this) { if (_imageProcesses == null) { _imageProcesses = ImageProcessManager.GetImageProcessesByRegionId(this.Id).OrderBy(delegate (ImageProcess it) { return it.Priority; }).ToArray(); } return _imageProcesses; } } }
    public String Name { get { return this.RegionType.Name; } }
    public Int32 OrientationAngle { get { return (Int32)_data[_columns.IndexOf("orientation_angle")]; } }
    /// <summary>
    /// processor_id may be null. Unlike Anchor there is no loaded flag, so for a region without a
    /// processor the column is checked again on every read, though no query runs.
    /// </summary>
    public Processor Processor { get { lock (this) { if (_processor == null) { var data = _data[_columns.IndexOf("processor_id")]; if (!Convert.IsDBNull(data)) { _processor = ProcessorManager.GetProcessorById((Int32)data); } } return _processor; } } }
    /// <summary>
    /// X and Y are stored in millimeters as doubles and narrowed to float here. Size does the same
    /// with Width and Height.
    /// </summary>
    public PointM RelativePosition { get { return new PointM() { Millimeters = new System.Drawing.PointF((float) this.X, (float) this.Y) }; } }
    public SizeM Size { get { return new SizeM() { Millimeters = new System.Drawing.SizeF((float) this.Width, (float) this.Height) }; } }
    public Double Width { get { return (Double)_data[_columns.IndexOf("width")]; } }
    public Double X { get { return (Double)_data[_columns.IndexOf("x")]; } }
    public Double Y { get { return (Double)_data[_columns.IndexOf("y")]; } }

    internal void Export(XElement element)
    {
      this.Export(element, false);
    }

    /// <summary>
    /// With reference set, only the name is written. The owning document's id is added when it
    /// differs from the id attribute on the XML root, which must carry one. Otherwise all stored
    /// values and the linked objects are written in full.
    /// </summary>
    internal void Export(XElement element, Boolean reference)
    {
      var region = new XElement("Region");
      element.Add(region);
      region.SetAttributeValue("name", this.Name);

      if (reference)
      {
        String documentId = this.Document.DocumentId.ToString("B");
        if (element.Document.Root.Attribute("id").Value != documentId)
        {
          region.SetAttributeValue("documentId", documentId);
        }
      }
      else
      {
        region.SetAttributeValue("documentElement", this.DocumentElement);
        region.SetAttributeValue("documentPatternMask", this.DocumentPatternMask);
        region.SetAttributeValue("enabled", this.Enabled);
        region.SetAttributeValue("height", this.Height);
        region.SetAttributeValue("orientationAngle", this.OrientationAngle);
        region.SetAttributeValue("width", this.Width);
        region.SetAttributeValue("x", this.X);
        region.SetAttributeValue("y", this.Y);

        // The anchor and capture profile are written in reference form. Image processes go under
        // an ImageProcesses child in Priority order.
        if (this.Anchor != null) { this.Anchor.Export(region, true); }
        this.CaptureProfile.Export(region, true);
        var imageProcesses = new XElement("ImageProcesses");
        region.Add(imageProcesses);
        foreach (var imageProcess in this.ImageProcesses.OrderBy(delegate (ImageProcess it) { return it.Priority; }))
        {
          imageProcess.Export(imageProcesses);
        }
        // The override region is nested in an Override element in reference form, so its own links
        // are not expanded.
        if (this.Override != null)
        {
          var regionOverride = new XElement("Override");
          region.Add(regionOverride);
          this.Override.Export(regionOverride, true);
        }
        if (this.Processor != null) { this.Processor.Export(region); }
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 Id { get { return (Int32)_data[_columns.IndexOf("id")]; } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Region Override { get { lock (this) { if (!_overrideLoaded) { var data = _data[_columns.IndexOf("override_id")]; if (!Convert.IsDBNull(data)) { _override = RegionManager.GetRegionById((Int32)data); } _overrideLoaded = true; } return _override; } } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RegionType RegionType { get { lock (this) { if (_regionType == null) { _regionType = RegionTypeManager.GetRegionTypeById((Int32)_data[_columns.IndexOf("type_id")]); } return _regionType; } } }
  }
}
