/*
 * Wraps database rows for settings, sub-fields, validations and their type tables. Each entity
 * holds one row as an object array whose slots follow its static column list, and it finds a
 * column's slot by name. Each entity pairs with a singleton manager derived from EntityManager
 * that inserts rows from a column-name dictionary, queries rows by id or by foreign key, and
 * empties its cache in Unload. Related rows are fetched through the matching manager on first
 * access and kept on the instance. Equality and hashing use only the Id column, and Export writes
 * entities as nested XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	[DebuggerDisplay("Name = {Name}")]
	public sealed class Setting : IEquatable<Setting>, CaldaVel.Common.ISetting
	{
		/// <summary>
		/// Column order of a Setting row. The constructor requires data to have exactly this many
		/// slots, and every property finds its slot with IndexOf, so reordering names here changes
		/// which slot each property reads.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SettingType _settingType;
		/// <summary>
		/// _value caches the result of Value. _valueLoaded separates "not read yet" from a loaded
		/// null, because a DBNull column leaves _value null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object _value;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _valueLoaded;

		static Setting()
		{
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "type_id", "parent_id", "priority", "value_capture_profile_id", "value_field_id", "value_pattern_image_id", "value_region_id", "value_boolean", "value_double", "value_integer", "value_string" });
		}

		/// <summary>
		/// Rejects a null row and a row whose length differs from the column list; for example, an
		/// 11-slot row throws ArgumentException because 12 columns are listed.
		/// </summary>
		private Setting(object[] data)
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

		public bool Equals(Setting other)
		{
			// other != null goes through the overloaded operator, which settles the null case with
			// reference checks before it reaches Equals, so this cannot recurse.
			return other != null && this.Id == other.Id;
		}

		public object Value
		{
			get
			{
				// Resolves the value once. Type selects which value_* column holds it, and an
				// entity-typed value is turned from its stored id into the object through that
				// entity's manager; a DBNull column gives null.
				if (!_valueLoaded)
				{
					if (Type == typeof(PatternImage))
					{
						object value = _data[_columns.IndexOf("value_pattern_image_id")];
						_value = !Convert.IsDBNull(value) ? PatternImageManager.GetPatternImageById((int)value) : null;
						return _value;
					}
					else if (Type == typeof(bool))
					{
						object value = _data[_columns.IndexOf("value_boolean")];
						_value = !Convert.IsDBNull(value) ? value : null;
					}
					else if (Type == typeof(double))
					{
						object value = _data[_columns.IndexOf("value_double")];
						_value = !Convert.IsDBNull(value) ? value : null;
					}
					else if (Type == typeof(int))
					{
						object value = _data[_columns.IndexOf("value_integer")];
						_value = !Convert.IsDBNull(value) ? value : null;
					}
					else if (Type.IsEnum)
					{
						// Enums are stored in the integer column and boxed back into the setting's
						// enum type; a stored 3 becomes the member of Type whose value is 3, or an
						// unnamed 3 if no member has it.
						object value = _data[_columns.IndexOf("value_integer")];
						_value = !Convert.IsDBNull(value) ? Enum.ToObject(Type, value) : null;
					}
					else if (Type == typeof(string))
					{
						object value = _data[_columns.IndexOf("value_string")];
						_value = !Convert.IsDBNull(value) ? value : null;
					}
					else if (Type == typeof(CaptureProfile))
					{
						object value = _data[_columns.IndexOf("value_capture_profile_id")];
						_value = !Convert.IsDBNull(value) ? CaptureProfileManager.GetCaptureProfileById((int)value) : null;
					}
					else if (Type == typeof(Field))
					{
						object value = _data[_columns.IndexOf("value_field_id")];
						_value = !Convert.IsDBNull(value) ? FieldManager.GetFieldById((int)value) : null;
					}
					else if (Type == typeof(Region))
					{
						object value = _data[_columns.IndexOf("value_region_id")];
						_value = !Convert.IsDBNull(value) ? RegionManager.GetRegionById((int)value) : null;
					}
					else if (Type == typeof(SettingCollection<Setting>))
					{
						// A collection setting reads no value column. Its items are the settings
						// whose parent_id is this Id, and the collection is named after this
						// setting.
						_value = new SettingCollection<Setting>(Name, SettingManager.GetSettingsByParentId(Id));
					}
					else
					{
						// Any Type outside these branches throws here, so a new setting type needs
						// a branch here, in Export and in AddSetting's column mapping.
						throw new InvalidOperationException("Invalid setting type");
					}
					_valueLoaded = true;
				}
				return _value;
			}
		}

		public static bool operator ==(Setting obj1, Setting obj2)
		{
			// The reference check covers both-null and same-instance first; the casts to object
			// below compare with null without re-entering this operator.
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static bool operator !=(Setting obj1, Setting obj2)
		{
			return !(obj1 == obj2);
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is Setting && this.Id == ((Setting)obj).Id;
		}

		public override int GetHashCode()
		{
			// Hashes a string built from Id, such as "Setting;Id=5", so instances that are equal
			// by Id also hash alike.
			return String.Format("Setting;Id={0}", Id).GetHashCode();
		}

		public string Name
		{
			get { return SettingType.Name; }
		}

		public byte Priority
		{
			// Unboxing to byte needs the stored object to be a byte; any other numeric type throws
			// InvalidCastException.
			get { return (byte)_data[_columns.IndexOf("priority")]; }
		}

		public Type Type
		{
			// Name and Type both come from the lazily loaded SettingType, so the first use of
			// either costs a lookup by type_id.
			get { return SettingType.TypeOf; }
		}

		/// <summary>
		/// Appends one Setting element carrying this setting's name. An entity value writes itself
		/// inside that element, a collection recurses so that child settings nest, and any other
		/// value becomes the element text through ToString, so a double's text follows the current
		/// culture.
		/// </summary>
		internal void Export(XElement element)
		{
			var settingElem = new XElement("Setting");
			element.Add(settingElem);
			settingElem.SetAttributeValue("name", Name);
			if (Value != null)
			{
				if (Type == typeof(CaptureProfile))
				{
					((CaptureProfile)Value).Export(settingElem, true);
				}
				else if (Type == typeof(Field))
				{
					((Field)Value).Export(settingElem, true);
				}
				else if (Type == typeof(PatternImage))
				{
					((PatternImage)Value).Export(settingElem);
				}
				else if (Type == typeof(Region))
				{
					((Region)Value).Export(settingElem, true);
				}
				else if (Type == typeof(SettingCollection<Setting>))
				{
					// Each child exports into this Setting element, so collections of collections
					// nest to any depth.
					foreach (var subSetting in (SettingCollection<Setting>)Value)
					{
						subSetting.Export(settingElem);
					}
				}
				else
				{
					settingElem.Value = Value.ToString();
				}
			}
			else
			{
				// A null CaptureProfile, Field or Region still gets an empty child element; a null
				// value of any other type leaves the Setting element empty.
				if (Type == typeof(CaptureProfile))
				{
					settingElem.Add(new XElement("CaptureProfile"));
				}
				else if (Type == typeof(Field))
				{
					settingElem.Add(new XElement("Field"));
				}
				else if (Type == typeof(Region))
				{
					settingElem.Add(new XElement("Region"));
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int Id
		{
			get { return (int)_data[_columns.IndexOf("id")]; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SettingType SettingType
		{
			get
			{
				// Locks the instance so concurrent first reads resolve the type under one lock;
				// later reads return the stored reference.
				lock (this)
				{
					if (_settingType == null)
					{
						_settingType = SettingTypeManager.GetSettingTypeById((int)_data[_columns.IndexOf("type_id")]);
					}
					return _settingType;
				}
			}
		}
	}

	/// <summary>
	/// Singleton manager for Setting rows; the static members all work through the single _this
	/// instance.
	/// </summary>
	internal sealed class SettingManager : EntityManager<Setting>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static SettingManager _this;

		static SettingManager()
		{
			_this = new SettingManager();
		}

		private SettingManager()
		{
		}

		/// <summary>
		/// Fills only the value column that matches value's runtime type and sets the rest to null;
		/// for example, 2.5 sets value_double and leaves the other seven value columns null. A
		/// value that matches none of them, a collection included, leaves all eight null. An enum
		/// goes into value_integer, and Value later turns it back with Enum.ToObject.
		/// </summary>
		public static Setting AddSetting(SettingType type, Setting parent, byte priority, object value)
		{
			if (type == null)
			{
				throw new ArgumentNullException();
			}
			var data = new Dictionary<string, object>();
			data.Add("type_id", type.Id);
			// A null parent stores a null parent_id. A child row points at its parent so that the
			// parent's collection Value can find it.
			data.Add("parent_id", parent != null ? parent.Id : (int?)null);
			data.Add("priority", priority);
			data.Add("value_capture_profile_id", value is CaptureProfile ? ((CaptureProfile)value).Id : (int?)null);
			data.Add("value_field_id", value is Field ? ((Field)value).Id : (int?)null);
			data.Add("value_pattern_image_id", value is PatternImage ? ((PatternImage)value).Id : (int?)null);
			data.Add("value_region_id", value is Region ? ((Region)value).Id : (int?)null);
			data.Add("value_boolean", value is bool ? value : null);
			data.Add("value_double", value is double ? value : null);
			data.Add("value_integer", value is int || value is Enum ? value : null);
			data.Add("value_string", value is string ? value : null);
			return _this.AddObject(data, true);
		}

		public static IEnumerable<Setting> GetSettingsByParentId(int parentId)
		{
			// Returns the child settings of one parent; this query is what fills a collection
			// setting's Value.
			return _this.ExecuteCommand(@"select * from [Setting] where [parent_id] = {0}", parentId);
		}

		public static Setting GetSettingById(int id)
		{
			// Scans the cache under its lock before querying; First throws
			// InvalidOperationException when the query yields no row for id.
			lock (_this.Cache)
			{
				var setting = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (setting != null)
				{
					return setting;
				}
				return _this.ExecuteCommand(@"select * from [Setting] where [id] = {0}", id).First();
			}
		}

		internal static void Unload()
		{
			// Takes the same lock as the id lookups, so a clear cannot overlap a cache scan.
			lock (_this.Cache)
			{
				_this.Cache.Clear();
			}
		}
	}

	/// <summary>
	/// A sub-field type row holding only an id and a name; SubField takes its Name from it.
	/// </summary>
	internal sealed class SubFieldType : IEquatable<SubFieldType>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;

		static SubFieldType()
		{
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "name" });
		}

		/// <summary>
		/// Same row check as the other entities: a null row throws ArgumentNullException, and a row
		/// that does not have exactly two slots throws ArgumentException.
		/// </summary>
		private SubFieldType(object[] data)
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

		public bool Equals(SubFieldType other)
		{
			return other != null && this.Id == other.Id;
		}

		public static bool operator ==(SubFieldType obj1, SubFieldType obj2)
		{
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static bool operator !=(SubFieldType obj1, SubFieldType obj2)
		{
			return !(obj1 == obj2);
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is SubFieldType && this.Id == ((SubFieldType)obj).Id;
		}

		public override int GetHashCode()
		{
			// The type prefix in the hashed text keeps hashing tied to Id in the same way Equals
			// is.
			return String.Format("SubFieldType;Id={0}", Id).GetHashCode();
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Id
		{
			get { return (int)_data[_columns.IndexOf("id")]; }
		}

		public string Name
		{
			get { return (string)_data[_columns.IndexOf("name")]; }
		}
	}

	internal sealed class SubFieldTypeManager : EntityManager<SubFieldType>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static SubFieldTypeManager _this;

		static SubFieldTypeManager()
		{
			_this = new SubFieldTypeManager();
		}

		private SubFieldTypeManager()
		{
		}

		public static SubFieldType AddSubFieldType(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException();
			}
			var data = new Dictionary<string, object>();
			data.Add("name", name);
			return _this.AddObject(data, true);
		}

		/// <summary>
		/// Checks the cache under its lock first, then queries; First throws when no row has this
		/// id.
		/// </summary>
		public static SubFieldType GetSubFieldTypeById(int id)
		{
			lock (_this.Cache)
			{
				var subFieldType = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (subFieldType != null)
				{
					return subFieldType;
				}
				return _this.ExecuteCommand(@"select * from [SubFieldType] where [id] = {0}", id).First();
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
		/// Returns true here, as ValidationTypeManager and ValidationManager also do;
		/// SettingManager and SubFieldManager keep the base class's value.
		/// </summary>
		protected override bool CacheEnabled
		{
			get { return true; }
		}
	}

	/// <summary>
	/// A sub-field of a Field, described by its position and length plus optional begin and end
	/// delimiters; its name comes from its SubFieldType.
	/// </summary>
	[DebuggerDisplay("Name = {Name}")]
	public sealed class SubField : IEquatable<SubField>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SubFieldType _subFieldType;

		static SubField()
		{
			_columns = new List<string>();
			// Column order of a SubField row; the constructor requires exactly seven slots.
			_columns.AddRange(new string[] { "id", "field_id", "type_id", "position", "length", "begin_delimiter", "end_delimiter" });
		}

		private SubField(object[] data)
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

		public bool Equals(SubField other)
		{
			return other != null && this.Id == other.Id;
		}

		public static bool operator ==(SubField obj1, SubField obj2)
		{
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static bool operator !=(SubField obj1, SubField obj2)
		{
			return !(obj1 == obj2);
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is SubField && this.Id == ((SubField)obj).Id;
		}

		public override int GetHashCode()
		{
			return String.Format("SubField;Id={0}", Id).GetHashCode();
		}

		public string BeginDelimiter
		{
			get
			{
				// A DBNull column means there is no delimiter and maps to null, which Export
				// treats as "omit the attribute".
				object value = _data[_columns.IndexOf("begin_delimiter")];
				return !Convert.IsDBNull(value) ? (string)value : null;
			}
		}

		public string EndDelimiter
		{
			get
			{
				object value = _data[_columns.IndexOf("end_delimiter")];
				return !Convert.IsDBNull(value) ? (string)value : null;
			}
		}

		public short Length
		{
			// Position and Length unbox as short, so the row must hold Int16 values in those slots
			// or the cast throws.
			get { return (short)_data[_columns.IndexOf("length")]; }
		}

		public string Name
		{
			get { return SubFieldType.Name; }
		}

		public short Position
		{
			get { return (short)_data[_columns.IndexOf("position")]; }
		}

		/// <summary>
		/// Always writes name, position and length, and writes each delimiter only when it is
		/// present; a sub-field with only an end delimiter gets endDelimiter and no beginDelimiter
		/// attribute.
		/// </summary>
		internal void Export(XElement element)
		{
			var subFieldElem = new XElement("SubField");
			element.Add(subFieldElem);
			subFieldElem.SetAttributeValue("name", Name);
			subFieldElem.SetAttributeValue("position", Position);
			subFieldElem.SetAttributeValue("length", Length);
			if (BeginDelimiter != null)
			{
				subFieldElem.SetAttributeValue("beginDelimiter", BeginDelimiter);
			}
			if (EndDelimiter != null)
			{
				subFieldElem.SetAttributeValue("endDelimiter", EndDelimiter);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int Id
		{
			get { return (int)_data[_columns.IndexOf("id")]; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SubFieldType SubFieldType
		{
			get
			{
				// Locks the instance while the type is resolved once from type_id.
				lock (this)
				{
					if (_subFieldType == null)
					{
						_subFieldType = SubFieldTypeManager.GetSubFieldTypeById((int)_data[_columns.IndexOf("type_id")]);
					}
					return _subFieldType;
				}
			}
		}
	}

	internal sealed class SubFieldManager : EntityManager<SubField>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static SubFieldManager _this;

		static SubFieldManager()
		{
			_this = new SubFieldManager();
		}

		private SubFieldManager()
		{
		}

		/// <summary>
		/// Field and type must be non-null. Position, length and both delimiters are stored as
		/// given, so a null delimiter goes into the row as null.
		/// </summary>
		public static SubField AddSubField(Field field, SubFieldType type, short position, short length, string beginDelimiter, string endDelimiter)
		{
			if ((field == null) || (type == null))
			{
				throw new ArgumentNullException();
			}
			var data = new Dictionary<string, object>();
			data.Add("field_id", field.Id);
			data.Add("type_id", type.Id);
			data.Add("position", position);
			data.Add("length", length);
			data.Add("begin_delimiter", beginDelimiter);
			data.Add("end_delimiter", endDelimiter);
			return _this.AddObject(data, true);
		}

		public static IEnumerable<SubField> GetSubFieldsByFieldId(int fieldId)
		{
			// Returns every sub-field row whose field_id matches.
			return _this.ExecuteCommand(@"select * from [SubField] where [field_id] = {0}", fieldId);
		}

		internal static void Unload()
		{
			lock (_this.Cache)
			{
				_this.Cache.Clear();
			}
		}
	}

	/// <summary>
	/// A validation type row holding an id and a name; Validation takes its Name from it.
	/// </summary>
	internal sealed class ValidationType : IEquatable<ValidationType>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;

		static ValidationType()
		{
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "name" });
		}

		private ValidationType(object[] data)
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

		public bool Equals(ValidationType other)
		{
			return other != null && this.Id == other.Id;
		}

		public static bool operator ==(ValidationType obj1, ValidationType obj2)
		{
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static bool operator !=(ValidationType obj1, ValidationType obj2)
		{
			return !(obj1 == obj2);
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is ValidationType && this.Id == ((ValidationType)obj).Id;
		}

		public override int GetHashCode()
		{
			// The hash comes from the Id text, which keeps it consistent with Equals.
			return String.Format("ValidationType;Id={0}", Id).GetHashCode();
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Id
		{
			get { return (int)_data[_columns.IndexOf("id")]; }
		}

		public string Name
		{
			get { return (string)_data[_columns.IndexOf("name")]; }
		}
	}

	internal sealed class ValidationTypeManager : EntityManager<ValidationType>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static ValidationTypeManager _this;

		static ValidationTypeManager()
		{
			_this = new ValidationTypeManager();
		}

		private ValidationTypeManager()
		{
		}

		public static ValidationType AddValidationType(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException();
			}
			var data = new Dictionary<string, object>();
			data.Add("name", name);
			return _this.AddObject(data, true);
		}

		public static ValidationType GetValidationTypeById(int id)
		{
			lock (_this.Cache)
			{
				var validationType = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (validationType != null)
				{
					return validationType;
				}
				// When the cache has no entry, this queries by id; First throws when no row
				// matches.
				return _this.ExecuteCommand(@"select * from [ValidationType] where [id] = {0}", id).First();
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
			get { return true; }
		}
	}

	/// <summary>
	/// Links a document to a processor under a named validation type with a priority.
	/// </summary>
	[DebuggerDisplay("Name = {Name}")]
	public sealed class Validation : IEquatable<Validation>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document _document;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Processor _processor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ValidationType _validationType;

		static Validation()
		{
			_columns = new List<string>();
			// Column order of a Validation row; the constructor requires exactly five slots.
			_columns.AddRange(new string[] { "id", "document_id", "type_id", "processor_id", "priority" });
		}

		private Validation(object[] data)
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

		public bool Equals(Validation other)
		{
			return other != null && this.Id == other.Id;
		}

		public static bool operator ==(Validation obj1, Validation obj2)
		{
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static bool operator !=(Validation obj1, Validation obj2)
		{
			return !(obj1 == obj2);
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is Validation && this.Id == ((Validation)obj).Id;
		}

		public override int GetHashCode()
		{
			return String.Format("Validation;Id={0}", Id).GetHashCode();
		}

		public Document Document
		{
			get
			{
				// Resolved from document_id on the first read and kept for later reads.
				if (_document == null)
				{
					_document = DocumentManager.GetDocumentById((int)_data[_columns.IndexOf("document_id")]);
				}
				return _document;
			}
		}

		public string Name
		{
			get { return ValidationType.Name; }
		}

		public byte Priority
		{
			get { return (byte)_data[_columns.IndexOf("priority")]; }
		}

		public Processor Processor
		{
			get
			{
				// Locks the instance while processor_id is resolved once.
				lock (this)
				{
					if (_processor == null)
					{
						_processor = ProcessorManager.GetProcessorById((int)_data[_columns.IndexOf("processor_id")]);
					}
					return _processor;
				}
			}
		}

		internal void Export(XElement element)
		{
			Export(element, false);
		}

		/// <summary>
		/// With reference false, the element carries the full processor export. With reference
		/// true, it carries only the name, plus documentId when this validation belongs to a
		/// document other than the one being exported.
		/// </summary>
		internal void Export(XElement element, bool reference)
		{
			var validationElem = new XElement("Validation");
			element.Add(validationElem);
			validationElem.SetAttributeValue("name", Name);
			if (reference)
			{
				// The comparison reads the root's id attribute, so element must sit in an
				// XDocument whose root has an id. That attribute must also use the same "B" format
				// text, or every reference gets a documentId.
				string documentId = Document.DocumentId.ToString("B");
				if (element.Document.Root.Attribute("id").Value != documentId)
				{
					validationElem.SetAttributeValue("documentId", documentId);
				}
			}
			else
			{
				Processor.Export(validationElem);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int Id
		{
			get { return (int)_data[_columns.IndexOf("id")]; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ValidationType ValidationType
		{
			get
			{
				lock (this)
				{
					if (_validationType == null)
					{
						_validationType = ValidationTypeManager.GetValidationTypeById((int)_data[_columns.IndexOf("type_id")]);
					}
					return _validationType;
				}
			}
		}
	}

	internal sealed class ValidationManager : EntityManager<Validation>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static ValidationManager _this;

		static ValidationManager()
		{
			_this = new ValidationManager();
		}

		private ValidationManager()
		{
		}

		/// <summary>
		/// Document, type and processor must be non-null; their Ids become the row's foreign keys,
		/// stored with the given priority.
		/// </summary>
		public static Validation AddValidation(Document document, ValidationType type, Processor processor, byte priority)
		{
			if ((document == null) || (type == null) || (processor == null))
			{
				throw new ArgumentNullException();
			}
			var data = new Dictionary<string, object>();
			data.Add("document_id", document.Id);
			data.Add("type_id", type.Id);
			data.Add("processor_id", processor.Id);
			data.Add("priority", priority);
			return _this.AddObject(data, true);
		}

		public static IEnumerable<Validation> GetValidationsByDocumentId(int documentId)
		{
			// Returns all validations whose document_id matches.
			return _this.ExecuteCommand(@"select * from [Validation] where [document_id] = {0}", documentId);
		}

		public static Validation GetValidationById(int id)
		{
			lock (_this.Cache)
			{
				// Scans the cache under its lock, then falls back to a query whose First throws
				// when no row matches.
				var validation = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (validation != null)
				{
					return validation;
				}
				return _this.ExecuteCommand(@"select * from [Validation] where [id] = {0}", id).First();
			}
		}

		internal static void Unload()
		{
			lock (_this.Cache)
			{
				// Clears under the same lock that GetValidationById holds while it scans.
				_this.Cache.Clear();
			}
		}

		protected override bool CacheEnabled
		{
			get { return true; }
		}
	}
}
