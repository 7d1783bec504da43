/*
 * Creates Region rows and looks them up by id or by document. A region's anchor and override are
 * set later by updating the Region table directly. A single static instance, built in the static
 * constructor, backs every method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class RegionManager : EntityManager<Region>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static RegionManager _this;
    static RegionManager() { _this = new RegionManager(); }

    private RegionManager() { }

    public static Region AddRegion(Document document, RegionType regionType, Processor processor, CaptureProfile captureProfile, Boolean documentPatternMask, DocumentElement documentElement, Double x, Double y, Double width, Double height, Int32 orientationAngle, Boolean enabled)
    {
      // document, regionType and captureProfile are required, but a null processor is stored as a
      // null processor_id. Anchor and override always start null and are filled in afterwards by
      // SetRegionAnchor and SetRegionOverride.
      if (document == null || regionType == null || captureProfile == null) { throw new ArgumentNullException(); }

      var fargs = new Dictionary<string, object>();
      fargs.Add("document_id", document.Id);
      fargs.Add("type_id", regionType.Id);
      fargs.Add("override_id", null);
      // The int? cast gives both branches of the conditional one type.
      fargs.Add("processor_id", (processor != null) ? processor.Id : (int?)null);
      fargs.Add("anchor_id", null);
      fargs.Add("capture_profile_id", captureProfile.Id);
      fargs.Add("document_pattern_mask", documentPatternMask);
      fargs.Add("document_element", documentElement);
      fargs.Add("x", x);
      fargs.Add("y", y);
      fargs.Add("width", width);
      fargs.Add("height", height);
      fargs.Add("orientation_angle", orientationAngle);
      fargs.Add("enabled", enabled);
      return _this.AddObject(fargs, true);
    }

    public static IEnumerable<Region> GetRegionsByDocumentId(int documentId)
    {
      // Goes straight to the database without looking in the cache.
      return _this.ExecuteCommand("select * from [Region] where [document_id] = {0}", documentId);
    }

    public static Region GetRegionById(int id)
    {
      lock (_this.Cache)
      {
        var o = _this.Cache.FirstOrDefault(delegate (Region it) { return it.Id == id; });
        if (o != null) { return o; }

        // First throws when no row has this id. The cache stays locked while the query runs.
        return _this.ExecuteCommand("select * from [Region] where [id] = {0}", id).First();
      }
    }

    public static void SetRegionAnchor(Region region, Anchor anchor)
    {
      if (region == null || anchor == null) { throw new ArgumentNullException(); }

      // Only the database row changes here. A Region instance whose Anchor was already read keeps
      // the value it loaded.
      _this.ExecuteCommand("update [Region] set [anchor_id] = {0} where [id] = {1}", anchor.Id, region.Id);
    }

    public static void SetRegionOverride(Region region, Region regionOverride)
    {
      if (region == null || regionOverride == null) { throw new ArgumentNullException(); }

      // Likewise, a Region whose Override was already read keeps its loaded value.
      _this.ExecuteCommand("update [Region] set [override_id] = {0} where [id] = {1}", regionOverride.Id, region.Id);
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        _this.Cache.Clear();
      }
    }

    protected override bool CacheEnabled { get { return true; } }
  }
}
