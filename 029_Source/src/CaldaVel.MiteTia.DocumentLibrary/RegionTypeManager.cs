/*
 * Adds region types by name and fetches them by id, checking the cache before querying the
 * RegionType table. The static constructor builds the single instance that the static methods use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class RegionTypeManager : EntityManager<RegionType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static RegionTypeManager _this;
    static RegionTypeManager() { _this = new RegionTypeManager(); }

    private RegionTypeManager() { }

    public static RegionType AddRegionType(string name)
    {
      if (name == null) { throw new ArgumentNullException(); }

      var fargs = new Dictionary<string, object>();
      fargs.Add("name", name);
      return _this.AddObject(fargs, true);
    }

    public static RegionType GetRegionTypeById(int id)
    {
      lock (_this.Cache)
      {
        var o = _this.Cache.FirstOrDefault(delegate (RegionType it) { return it.Id == id; });
        if (o != null) { return o; }

        // First throws when no row matches. The lock on the cache is held for the query.
        return _this.ExecuteCommand("select * from [RegionType] where [id] = {0}", id).First();
      }
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        // Clears under the same lock the lookups take, so no lookup reads the cache partway
        // through a clear.
        _this.Cache.Clear();
      }
    }

    protected override bool CacheEnabled { get { return true; } }
  }
}
