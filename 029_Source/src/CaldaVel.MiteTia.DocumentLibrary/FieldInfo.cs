/*
 * Represents one Field row of a document as positional column values, with equality and hashing on
 * Id only. Its document, field type, processor, region, override, formatters and subfields are
 * fetched through their managers the first time each is read, then kept, each under the instance
 * lock. Name, display text and value type all come from the field type. Export writes the field to
 * XML either in full or as a reference. Only Active can be changed, and a change sets the modified
 * flag that ResetModified clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  [DebuggerDisplay("Name = {Name}")]
  public sealed class Field : IEquatable<Field>
  {
    /// <summary>
    /// Column names in row order; the constructor requires the row array to have exactly these ten
    /// entries.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Document _document;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FieldType _fieldType;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Formatter[] _formatters;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _modified;

    /// <summary>
    /// Override and region can stay null, so separate loaded flags record that the lookup has
    /// already run.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Field _override;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _overrideLoaded;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Processor _processor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Region _region;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _regionLoaded;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SubField[] _subFields;

    static Field()
    {
      _columns = new List<string>();
      _columns.AddRange(new string[] { "id", "document_id", "type_id", "override_id", "processor_id", "region_id", "custom", "enabled", "active", "hidden" });
    }

    /// <summary>
    /// Called through reflection by the entity manager with one row's values; a null array or one
    /// of the wrong length throws.
    /// </summary>
    private Field(object[] data)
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

    public bool Equals(Field other)
    {
      return (other != null) && (this.Id == other.Id);
    }

    public static bool operator ==(Field obj1, Field obj2)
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

    public static bool operator !=(Field obj1, Field obj2)
    {
      return !(obj1 == obj2);
    }

    public override bool Equals(object obj)
    {
      return (obj != null) && (obj is Field) && (this.Id == ((Field)obj).Id);
    }

    public override int GetHashCode()
    {
      // For Id 7 this hashes the text Field;Id=7, matching Equals, which compares only Id.
      return String.Format("Field;Id={0}", this.Id).GetHashCode();
    }

    internal void Export(XElement element)
    {
      Export(element, false);
    }

    /// <summary>
    /// In reference mode only the name is written, plus documentId when the field belongs to a
    /// document other than the one whose id is on the XML root. This requires element to sit in an
    /// XDocument whose root has an id attribute.
    /// </summary>
    internal void Export(XElement element, bool reference)
    {
      var field = new XElement("Field");
      element.Add(field);

      field.SetAttributeValue("name", this.Name);
      if (reference)
      {
        var documentId = this.Document.DocumentId.ToString("B");
        if (element.Document.Root.Attribute("id").Value != documentId)
        {
          field.SetAttributeValue("documentId", documentId);
        }
      }
      else
      {
        field.SetAttributeValue("custom", this.Custom);
        field.SetAttributeValue("enabled", this.Enabled);
        field.SetAttributeValue("hidden", this.Hidden);

        var formatters = new XElement("Formatters");
        field.Add(formatters);

        // Formatters are written in ascending Priority and subfields by Name, so the XML order
        // does not depend on query order.
        foreach (var formatter in this.Formatters.OrderBy(it => it.Priority))
        {
          formatter.Export(formatters);
        }

        if (this.Override != null)
        {
          var @override = new XElement("Override");
          field.Add(@override);

          // The override is exported in reference mode, so export does not recurse into the other
          // field's formatters, processor or subfields.
          this.Override.Export(@override, true);
        }

        this.Processor.Export(field);

        var subFields = new XElement("SubFields");
        field.Add(subFields);

        foreach (var subField in this.SubFields.OrderBy(it => it.Name))
        {
          subField.Export(subFields);
        }
      }
    }

    internal void ResetModified()
    {
      lock (this)
      {
        _modified = false;
      }
    }

    public bool Active
    {
      get
      {
        lock (this)
        {
          return (bool)_data[_columns.IndexOf("active")];
        }
      }
      set
      {
        lock (this)
        {
          // Only a real change marks the field modified, so assigning the current value again
          // leaves IsModified false.
          if (this.Active != value)
          {
            _data[_columns.IndexOf("active")] = value;

            _modified = true;
          }
        }
      }
    }

    public bool Custom
    {
      get
      {
        return (bool)_data[_columns.IndexOf("custom")];
      }
    }

    public string DisplayDescription
    {
      get
      {
        return this.FieldType.DisplayDescription;
      }
    }

    public string DisplayName
    {
      get
      {
        return this.FieldType.DisplayName;
      }
    }

    public Document Document
    {
      get
      {
        lock (this)
        {
          if (_document == null)
          {
            // The cast requires a non-null document_id; the document comes from the
            // DocumentManager cache when it is present there.
            _document = DocumentManager.GetDocumentById((int)_data[_columns.IndexOf("document_id")]);
          }

          return _document;
        }
      }
    }

    public bool Enabled
    {
      get
      {
        return (bool)_data[_columns.IndexOf("enabled")];
      }
    }

    public Formatter[] Formatters
    {
      get
      {
        lock (this)
        {
          if (_formatters == null)
          {
            // Sorted by Priority and stored; later reads return this same array.
            _formatters = FormatterManager.GetFormattersByFieldId(this.Id).OrderBy(it => it.Priority).ToArray();
          }

          return _formatters;
        }
      }
    }

    public bool Hidden
    {
      get
      {
        return (bool)_data[_columns.IndexOf("hidden")];
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Id
    {
      get
      {
        return (int)_data[_columns.IndexOf("id")];
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsModified
    {
      get
      {
        lock (this)
        {
          return _modified;
        }
      }
    }

    public string Name
    {
      get
      {
        return this.FieldType.Name;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Field Override
    {
      get
      {
        lock (this)
        {
          if (!_overrideLoaded)
          {
            var @override = _data[_columns.IndexOf("override_id")];
            // A null override_id arrives as DBNull, which leaves _override null.
            if (!Convert.IsDBNull(@override))
            {
              _override = FieldManager.GetFieldById((int)@override);
            }

            _overrideLoaded = true;
          }

          return _override;
        }
      }
    }

    public Processor Processor
    {
      get
      {
        lock (this)
        {
          if (_processor == null)
          {
            // Unlike region and override, processor_id is cast directly, so a DBNull value here
            // throws InvalidCastException.
            _processor = ProcessorManager.GetProcessorById((int)_data[_columns.IndexOf("processor_id")]);
          }

          return _processor;
        }
      }
    }

    public Region Region
    {
      get
      {
        lock (this)
        {
          if (!_regionLoaded)
          {
            var region = _data[_columns.IndexOf("region_id")];
            if (!Convert.IsDBNull(region))
            {
              _region = RegionManager.GetRegionById((int)region);
            }

            _regionLoaded = true;
          }

          return _region;
        }
      }
    }

    public SubField[] SubFields
    {
      get
      {
        lock (this)
        {
          if (_subFields == null)
          {
            // Filled once under the lock; later reads return the same array.
            _subFields = SubFieldManager.GetSubFieldsByFieldId(this.Id).ToArray();
          }
        }

        return _subFields;
      }
    }

    public Type Type
    {
      get
      {
        return this.FieldType.TypeOf;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FieldType FieldType
    {
      get
      {
        lock (this)
        {
          if (_fieldType == null)
          {
            // Comes through FieldTypeManager's cache, so fields with the same type_id share one
            // FieldType instance.
            _fieldType = FieldTypeManager.GetFieldTypeById((int)_data[_columns.IndexOf("type_id")]);
          }

          return _fieldType;
        }
      }
    }
  }
}
