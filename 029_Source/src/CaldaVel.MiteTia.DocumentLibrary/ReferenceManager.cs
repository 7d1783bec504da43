/*
 * Stores CLR types as Reference rows, writing a name string that Reference.Type can later pass to
 * Type.GetType. Rows are found by id through the cache first, then the Reference table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class ReferenceManager : EntityManager<Reference>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static ReferenceManager _this;
    static ReferenceManager() { _this = new ReferenceManager(); }

    private ReferenceManager() { }

    public static Reference AddReference(Type type)
    {
      if (type == null) { throw new ArgumentNullException(); }

      string typeString;
      // A generic type is written with each type argument assembly-qualified in its own brackets.
      // For example, List<int> becomes "System.Collections.Generic.List`1[[System.Int32, <assembly
      // of Int32>]]".
      if (type.IsGenericType)
      {
        StringBuilder tbuiler = new StringBuilder();
        tbuiler.AppendFormat("{0}[", type.GetGenericTypeDefinition().FullName);
        foreach (Type targType in type.GetGenericArguments())
        {
          tbuiler.AppendFormat("[{0}, {1}]", targType.FullName, GetAssemblyName(targType));
        }
        tbuiler.Append("]");
        typeString = tbuiler.ToString();
      }
      else
      {
        typeString = type.FullName;
      }

      var fargs = new Dictionary<string, object>();
      fargs.Add("name", typeString);
      // The outer type's assembly goes into its own column so that Reference can append it after
      // the name.
      fargs.Add("assembly", GetAssemblyName(type));
      return _this.AddObject(fargs, true);
    }

    public static Reference GetReferenceById(int id)
    {
      lock (_this.Cache)
      {
        var o = _this.Cache.FirstOrDefault(delegate (Reference it) { return it.Id == id; });
        if (o != null) { return o; }

        // First throws when no row has this id.
        return _this.ExecuteCommand("select * from [Reference] where [id] = {0}", id).First();
      }
    }

    internal static void Unload()
    {
      lock (_this.Cache)
      {
        _this.Cache.Clear();
      }
    }

    /// <summary>
    /// An assembly loaded from the global assembly cache is recorded by its full display name, with
    /// version, culture and public key token. Any other assembly is recorded by simple name only.
    /// </summary>
    private static String GetAssemblyName(Type type)
    {
      Assembly assembly = type.Assembly;
      if (assembly.GlobalAssemblyCache)
      {
        return assembly.FullName;
      }
      else
      {
        return assembly.GetName().Name;
      }
    }

    protected override Boolean CacheEnabled { get { return true; } }
  }
}
