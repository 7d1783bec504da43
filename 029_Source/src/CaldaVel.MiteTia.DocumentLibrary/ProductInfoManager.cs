/*
 * Adds and reads the single product information record. Inputs are checked before the column
 * values are handed to the base manager's AddObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class ProductInfoManager : EntityManager<ProductInfo>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static ProductInfoManager _this;
    static ProductInfoManager() { _this = new ProductInfoManager(); }

    private ProductInfoManager() { }

    public static ProductInfo AddProductInfo(String name, String version, DateTime buildDate, String engineVersion)
    {
      if (name == null || version == null || engineVersion == null) { throw new ArgumentNullException(); }
      // Only UTC dates are stored. ProductInfo.BuildDate turns them back into local time when
      // read.
      if (buildDate.Kind != DateTimeKind.Utc) { throw new ArgumentException(); }

      var fargs = new Dictionary<string, object>();
      fargs.Add("name", name);
      fargs.Add("version", version);
      fargs.Add("build_date", buildDate);
      fargs.Add("engine_version", engineVersion);
      return _this.AddObject(fargs, true);
    }

    public static ProductInfo GetProductInfo()
    {
      // Single throws when the table holds no row or more than one, so exactly one record must
      // exist.
      return _this.ExecuteCommand("select * from [ProductInfo]").Single();
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        _this.Cache.Clear();
      }
    }
  }
}
