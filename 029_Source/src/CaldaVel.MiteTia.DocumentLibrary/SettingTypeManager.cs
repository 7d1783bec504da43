/*
 * Stores setting types that tie a name to a Reference row, and reads them by id from the cache or
 * the SettingType table. All static methods share the one instance made in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class SettingTypeManager : EntityManager<SettingType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static SettingTypeManager _this;
    static SettingTypeManager() { _this = new SettingTypeManager(); }

    private SettingTypeManager() { }

    public static SettingType AddSettingType(Reference reference, String name)
    {
      if (reference == null || name == null) { throw new ArgumentNullException(); }

      var fargs = new Dictionary<string, object>();
      // Only the reference's id is stored. SettingType.TypeOf later resolves it back to a Type.
      fargs.Add("reference_id", reference.Id);
      fargs.Add("name", name);
      return _this.AddObject(fargs, true);
    }

    public static SettingType GetSettingTypeById(Int32 id)
    {
      lock (_this.Cache)
      {
        var o = _this.Cache.FirstOrDefault(delegate (SettingType it) { return it.Id == id; });
        if (o != null) { return o; }

        // First throws when no row has this id, and the cache stays locked during the query.
        return _this.ExecuteCommand("select * from [SettingType] where [id] = {0}", id).First();
      }
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        _this.Cache.Clear();
      }
    }

    protected override Boolean CacheEnabled { get { return true; } }
  }
}
