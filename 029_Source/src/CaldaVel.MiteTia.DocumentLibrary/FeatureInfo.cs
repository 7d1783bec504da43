/*
 * Represents one Feature row as an array of column values read by position. Equality and hashing
 * use only the Id column, so the manager cache can merge rows into one instance. Its channels are
 * loaded through ChannelManager on first access and then kept, and Export writes the feature and
 * its channels to XML.
 */
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class Feature : IEquatable<Feature>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<FeatureChannel> _channels;

    static Feature()
    {
      _columns = new List<string>();
      _columns.AddRange(new string[] { "id", "pattern_id", "type" });
    }

    private Feature(object[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException();
      }

      if (_columns.Count != data.Length)
      {
        throw new ArgumentException();
      }

      _data = data;
    }

    public bool Equals(Feature other)
    {
      return (other != null) && (this.Id == other.Id);
    }

    public static bool operator ==(Feature obj1, Feature obj2)
    {
      if ((object)obj1 == (object)obj2)
      {
        return true;
      }

      if (((object)obj1 == null) || ((object)obj2 == null))
      {
        return false;
      }

      return obj1.Equals(obj2);
    }

    public static bool operator !=(Feature obj1, Feature obj2)
    {
      return !(obj1 == obj2);
    }

    public override bool Equals(object obj)
    {
      return (obj != null) && (obj is Feature) && (this.Id == ((Feature)obj).Id);
    }

    public override int GetHashCode()
    {
      // For Id 5 this hashes the text Feature;Id=5, which stays consistent with Equals comparing
      // only Id.
      return String.Format("Feature;Id={0}", this.Id).GetHashCode();
    }

    public IEnumerable<FeatureChannel> Channels
    {
      get
      {
        // Loaded once under the instance lock; each ChannelManager record is copied into a new
        // FeatureChannel from its type and data.
        lock (this)
        {
          if (_channels == null)
          {
            _channels = new List<FeatureChannel>();

            foreach (var channel in ChannelManager.GetChannelsByFeatureId(this.Id))
            {
#pragma warning disable CA1416 // Validate platform compatibility
              _channels.Add(new FeatureChannel(channel.Type, channel.Data));
#pragma warning restore CA1416 // Validate platform compatibility
            }
          }
        }

        return _channels;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id
    {
      get
      {
        return (int)_data[_columns.IndexOf("id")];
      }
    }

    public FeatureType Type
    {
      get
      {
        return (FeatureType)_data[_columns.IndexOf("type")];
      }
    }

    internal void Export(XElement element)
    {
      var feature = new XElement("Feature");
      element.Add(feature);

      feature.SetAttributeValue("type", this.Type);

      var channels = new XElement("Channels");
      feature.Add(channels);

      // Reads the channels from ChannelManager again rather than using the loaded Channels list,
      // producing a Feature element with a type attribute and a Channels child.
      foreach (var channel in ChannelManager.GetChannelsByFeatureId(this.Id))
      {
        channel.Export(channels);
      }
    }
  }
}
