/*
 * Gives static access to FieldType rows through one private manager instance with caching on.
 * Repeated GetFieldTypeById calls for one id return the same object until Unload clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class FieldTypeManager : EntityManager<FieldType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static FieldTypeManager _this;

    static FieldTypeManager()
    {
      _this = new FieldTypeManager();
    }

    private FieldTypeManager()
    {
      // Intentionally left blank.
    }

    public static FieldType AddFieldType(Reference reference, string name)
    {
      if ((reference == null) || (name == null))
      {
        throw new ArgumentNullException();
      }

      // With the id prepended, the values become { id, reference_id, name }, the column order
      // FieldType expects.
      return _this.AddObject(new Dictionary<string, object>
      {
        { "reference_id", reference.Id },
        { "name", name }
      }, identity: true);
    }

    public static FieldType GetFieldTypeById(int id)
    {
      lock (_this.Cache)
      {
        var fieldType = _this.Cache.FirstOrDefault(it => it.Id == id);
        if (fieldType != null)
        {
          return fieldType;
        }

        // Runs only on a cache miss and adds the loaded row to the cache; First throws
        // InvalidOperationException when no row exists.
        return _this.ExecuteCommand("select * from [FieldType] where [id] = {0}", id).First();
      }
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        _this.Cache.Clear();
      }
    }

    protected override bool CacheEnabled
    {
      get
      {
        return true;
      }
    }
  }
}
