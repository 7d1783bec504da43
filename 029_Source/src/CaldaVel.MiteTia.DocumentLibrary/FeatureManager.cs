/*
 * Gives static access to Feature rows through one private manager instance. CacheEnabled is not
 * overridden, so each query builds new Feature objects instead of sharing cached ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class FeatureManager : EntityManager<Feature>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static FeatureManager _this;

    static FeatureManager()
    {
      _this = new FeatureManager();
    }

    private FeatureManager()
    {
      // Intentionally left blank.
    }

    /// <summary>
    /// Inserts a feature under the pattern and returns it built as { id, pattern_id, type }; a null
    /// pattern throws ArgumentNullException.
    /// </summary>
    public static Feature AddFeature(Pattern pattern, CaldaVel.Common.Imaging.FeatureType featureType)
    {
      if (pattern == null)
      {
        throw new ArgumentNullException();
      }

      return _this.AddObject(new Dictionary<string, object>
      {
        { "pattern_id", pattern.Id },
        { "type", featureType }
      }, identity: true);
    }

    public static IEnumerable<Feature> GetFeaturesByPatternId(int patternId)
    {
      return _this.ExecuteCommand("select * from [Feature] where [pattern_id] = {0}", patternId);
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
