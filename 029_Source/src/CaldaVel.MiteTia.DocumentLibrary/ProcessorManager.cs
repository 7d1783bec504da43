/*
 * Creates Processor rows and finds them by id. Id lookups are served from the manager's cache
 * before the Processor table is queried. One static instance, built by the static constructor,
 * backs every static method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class ProcessorManager : EntityManager<Processor>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static ProcessorManager _this;
    static ProcessorManager() { _this = new ProcessorManager(); }

    private ProcessorManager() { }

    public static Processor AddProcessor(ProcessorType type)
    {
      if (type == null) { throw new ArgumentNullException(); }

      // A new processor stores only its type id. setting_id starts null and is filled in later
      // through SetProcessorSettings.
      var fargs = new Dictionary<string, object>();
      fargs.Add("type_id", type.Id);
      fargs.Add("setting_id", null);
      return _this.AddObject(fargs, true);
    }

    public static Processor GetProcessorById(int id)
    {
      lock (_this.Cache)
      {
        var o = _this.Cache.FirstOrDefault(delegate (Processor it) { return it.Id == id; });
        if (o != null) { return o; }

        // First throws when no row has this id. The cache stays locked while the query runs.
        return _this.ExecuteCommand("select * from [Processor] where [id] = {0}", id).First();
      }
    }

    public static void SetProcessorSettings(Processor processor, Setting setting)
    {
      if (processor == null || setting == null) { throw new ArgumentNullException(); }

      _this.ExecuteCommand("update [Processor] set [setting_id] = {0} where [id] = {1}", setting.Id, processor.Id);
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
