/*
 * Holds one library document as a row of column values plus lazily loaded related objects, such as
 * anchors, fields, regions, properties, validations, parent, issuer and pattern, each fetched
 * through its manager class on first use and cached under a lock on the instance. Most list
 * getters merge the document's own items with its parent's list, which in turn includes the
 * grandparent's, so a document inherits everything up its chain. Equality and hashing use only the
 * row id. Pattern matching scores a live pattern against this document and all its descendants and
 * keeps the best score that clears the threshold. Export writes the document and its own items as
 * indented XML, and the license check decides visibility from feature options, position in the
 * tree, the ICAO property, the issuer and its region.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	/// <summary>
	/// Identity is the row id rather than the reference, so two instances loaded separately for the
	/// same row compare equal and hash alike.
	/// </summary>
	[DebuggerDisplay("Name = {FullName}")]
	public sealed class Document : IEquatable<Document>
	{
		/// <summary>
		/// Column names in the order their values sit in _data; every accessor finds its slot with
		/// IndexOf, so this order must match the order of values given to the data constructor.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<string> _columns;

		/// <summary>
		/// One value per column; nullable columns may hold DBNull, which the string getters turn
		/// into null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Authentication[] _authentications;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Anchor[] _anchors;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaptureProfile[] _captureProfiles;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Classification[] _classifications;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document[] _childDocuments;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ClassType _classType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Field[] _fields;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Inhibit[] _inhibits;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Issuer _issuer;
		/// <summary>
		/// Set only by the Active setter when the value actually changes; the other internal
		/// setters leave it alone, and ResetModified clears it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean _modified;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document _parent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DocumentPattern _pattern;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Property[] _properties;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DocumentReference[] _references;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Region[] _regions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Validation[] _validations;

		/// <summary>
		/// A separate flag is needed because a null issuer is a valid loaded result; without it a
		/// missing issuer_id would be looked up again on every read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean _issuerLoaded = false;
		/// <summary>
		/// Same role as _issuerLoaded, so a root document with no parent_id does not repeat the
		/// lookup.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean _parentLoaded = false;
		/// <summary>
		/// Caches the outcome of GetIsLicensed; Unknown means it has not been computed yet.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LicensedStatus _licenseStatus = LicensedStatus.Unknown;

		/// <summary>
		/// Unboxes the id column; a document made by the parameterless constructor has null there,
		/// so reading Id on it throws.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Int32 Id
		{
			get
			{
				return ((Int32)_data[_columns.IndexOf("id")]);
			}
		}

		/// <summary>
		/// Own inhibits come first, then the parent's full inherited list; the parent is locked
		/// while this instance's lock is held, so locks are taken child before parent.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Inhibit[] Inhibits
		{
			get
			{
				lock (this)
				{
					if (_inhibits == null)
					{
						List<Inhibit> list = new List<Inhibit>(InhibitManager.GetInhibitsByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Inhibits);
						_inhibits = list.ToArray();
					}
				}
				return (_inhibits);
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Boolean IsModified
		{
			get
			{
				lock (this)
				{
					return (_modified);
				}
			}
		}

		/// <summary>
		/// Builds the column list once; the count of names here sets the required length of every
		/// data array.
		/// </summary>
		static Document()
		{
			_columns = new List<String>();
			_columns.AddRange(new[]
			{
				"id",
				"document_id",
				"parent_id",
				"issuer_id",
				"class_type_id",
				"name",
				"issue",
				"issue_type",
				"class_code",
				"keesing_code",
				"size",
				"mrz_type",
				"enabled",
				"active",
				"abstract",
				"generic",
				"eligible",
				"side",
			});
		}
		/// <summary>
		/// Every column starts as null except the new DocumentId, so getters that unbox, such as
		/// Active or Enabled, throw until those columns are set.
		/// </summary>
		private Document() : this(new Object[_columns.Count])
		{
			DocumentId = Guid.NewGuid();
		}
		/// <summary>
		/// Rejects a data array whose length differs from the column count, for example 17 values
		/// against the 18 names.
		/// </summary>
		private Document(Object[] data)
		{
			if (data == null) throw new ArgumentNullException();
			if (_columns.Count != data.Length) throw new ArgumentException();
			_data = data;
		} 

		public Boolean Equals(Document other)
		{
			return (other != null && Id == other.Id);
		}
		/// <summary>
		/// The reference check comes first, so two nulls compare equal; otherwise both must be
		/// non-null and share an Id.
		/// </summary>
		public static Boolean operator==(Document obj1, Document obj2)
		{
			if (ReferenceEquals(obj1, obj2)) return (true);
			if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null)) return (false);
			return (obj1.Equals(obj2));
		}
		public static Boolean operator!=(Document obj1, Document obj2)
		{
			return (!(obj1 == obj2));
		}

		/// <summary>
		/// Returns Empty when either pattern is null, or when the better of the normal and inverted
		/// scores is below this document's MatchThreshold. For example, with a threshold of 0.7,
		/// scores 0.6 and 0.75 are kept because 0.75 clears it. The Object casts force reference
		/// null checks rather than any DocumentPattern operator.
		/// </summary>
		private DocumentPatternResult CompareDocumentPattern(DocumentPattern livePattern, Boolean checkForInvertedMatch)
		{
			if ((Object)livePattern == null || (Object)Pattern == null) return (DocumentPatternResult.Empty);
			DocumentPatternResult result;
			// With the inverted check, CompareUD supplies both scores; otherwise only the normal
			// Compare score is wrapped.
			if (checkForInvertedMatch)
			{
				result = livePattern.CompareUD(Pattern);
			}
			else
			{
				result = new DocumentPatternResult(livePattern.Compare(Pattern));
			}
			if (Math.Max(result.Result, result.InvertedResult) < Pattern.MatchThreshold) return (DocumentPatternResult.Empty);
			return (result);
		}
		/// <summary>
		/// Walks the subtree depth-first; a child's result replaces the current one only when
		/// strictly greater, so on a tie this document or the earlier child wins.
		/// </summary>
		public DocumentPatternResult CompareDocumentPatterns(DocumentPattern livePattern, Boolean checkForInvertedMatch)
		{
			DocumentPatternResult result = CompareDocumentPattern(livePattern, checkForInvertedMatch);
			foreach (Document document in ChildDocuments)
			{
				DocumentPatternResult subResult = document.CompareDocumentPatterns(livePattern, checkForInvertedMatch);
				if (Math.Max(subResult.Result, subResult.InvertedResult) > Math.Max(result.Result, result.InvertedResult))
				{
					result = subResult;
				}
			}
			return (result);
		}
		public override Boolean Equals(Object obj)
		{
			return (obj != null && obj is Document && Id == ((Document)obj).Id);
		}
		/// <summary>
		/// Searches the inherited field list for the first entry that overrides the given field;
		/// returns null when there is none.
		/// </summary>
		public Field GetFieldOverride(Field field)
		{
			if (field == null) throw new ArgumentNullException();
			return (Fields.FirstOrDefault(it => (it.Override != null && it.Override == field)));
		}
		/// <summary>
		/// Built from the same Id that Equals compares, keeping hashing consistent with equality.
		/// </summary>
		public override Int32 GetHashCode()
		{
			return ($"Document;Id={Id}".GetHashCode());
		}
		/// <summary>
		/// Compares through Object, so the match is by reference against each inhibit's target,
		/// including inhibits inherited from ancestors.
		/// </summary>
		public Boolean GetIsInhibited(Object libraryObject)
		{
			if (libraryObject == null) throw new ArgumentNullException();
			return (Inhibits.FirstOrDefault(it => (it.Object == libraryObject)) != null);
		}
		public Region GetRegionOverride(Region region)
		{
			if (region == null) throw new ArgumentNullException();
			return (Regions.FirstOrDefault(it => (it.Override != null && it.Override == region)));
		}
		/// <summary>
		/// The type test runs before the cast, and &amp;&amp; stops there for anchors of other
		/// kinds, so the cast cannot fail on them.
		/// </summary>
		public Anchor GetValidationAnchor(Validation validation)
		{
			if (validation == null) throw new ArgumentNullException();
			return (Anchors.FirstOrDefault(it => (it.Type == typeof(Validation) && (Validation)it.Object == validation)));
		}

		/// <summary>
		/// The only public setter, and the only one that marks the document modified, and only on a
		/// real change.
		/// </summary>
		public Boolean Active
		{
			get
			{
				lock (this)
				{
					return ((Boolean)_data[_columns.IndexOf("active")]);
				}
			}
			set
			{
				lock (this)
				{
					if (Active != value)
					{
						_data[_columns.IndexOf("active")] = value;
						_modified = true;
					}
				}
			}
		}
		/// <summary>
		/// Physical properties are scaled by 0.1, so PhysicalWidth 856 gives width 85.6. One
		/// non-zero dimension is enough and the other stays 0; when both are missing or zero, the
		/// standard size table is used. Because own properties precede inherited ones, the first
		/// match is this document's own value when it has one.
		/// </summary>
		public SizeF ActualSize
		{
			get
			{
				Property propertyWidth = Properties.Where(p => p.Name == "PhysicalWidth").FirstOrDefault();
				Property propertyHeight = Properties.Where(p => p.Name == "PhysicalHeight").FirstOrDefault();
				SizeF actualSize = new SizeF(0, 0);
				if (propertyWidth != null && (Int32)propertyWidth.Value != 0)
				{
					actualSize.Width = 0.1f * (Int32)propertyWidth.Value;
				}
				if (propertyHeight != null && (Int32)propertyHeight.Value != 0)
				{
					actualSize.Height = 0.1f * (Int32)propertyHeight.Value;
				}
				if (actualSize.Width != 0 || actualSize.Height != 0)
				{
					return actualSize;
				}
				else
				{
					return DocumentSize.GetActualSize(Size);
				}
			}
		}
		public Anchor[] Anchors
		{
			get
			{
				lock (this)
				{
					if (_anchors == null)
					{
						List<Anchor> list = new List<Anchor>(AnchorManager.GetAnchorsByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Anchors);
						_anchors = list.ToArray();
					}
					return (_anchors);
				}
			}
		}
		public Authentication[] Authentications
		{
			get
			{
				lock (this)
				{
					if (_authentications == null)
					{
						List<Authentication> list = new List<Authentication>(AuthenticationManager.GetAuthenticationsByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Authentications);
						_authentications = list.ToArray();
					}
					return (_authentications);
				}
			}
		}
		public CaptureProfile[] CaptureProfiles
		{
			get
			{
				lock (this)
				{
					if (_captureProfiles == null)
					{
						List<CaptureProfile> list = new List<CaptureProfile>(CaptureProfileManager.GetCaptureProfilesByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.CaptureProfiles);
						_captureProfiles = list.ToArray();
					}
					return (_captureProfiles);
				}
			}
		}
		/// <summary>
		/// Unlike most lists, classifications are not merged with the parent's.
		/// </summary>
		public Classification[] Classifications
		{
			get
			{
				lock (this)
				{
					if (_classifications == null)
					{
						_classifications = ClassificationManager.GetClassificationsByDocumentId(Id).ToArray();
					}
					return (_classifications);
				}
			}
		}
		/// <summary>
		/// Holds only direct children; deeper levels are reached through each child's own
		/// ChildDocuments.
		/// </summary>
		public Document[] ChildDocuments
		{
			get
			{
				lock (this)
				{
					if (_childDocuments == null)
					{
						_childDocuments = DocumentManager.GetDocumentsByParentId(Id).ToArray();
					}
					return (_childDocuments);
				}
			}
		}
		/// <summary>
		/// Resolved through the lazily loaded class type, so the first read triggers that lookup.
		/// </summary>
		public DocumentClass Class
		{
			get
			{
				return (ClassType.DocumentClass);
			}
		}
		public String ClassCode
		{
			get
			{
				lock (this)
				{
					Object value = _data[_columns.IndexOf("class_code")];
					if (Convert.IsDBNull(value)) return (null);
					return ((String)value);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("class_code")] = value;
				}
			}
		}
		/// <summary>
		/// Loaded once from class_type_id; an empty value there would fail the unboxing.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ClassType ClassType
		{
			get
			{
				lock (this)
				{
					if (_classType == null)
					{
						_classType = ClassTypeManager.GetClassTypeById((Int32)_data[_columns.IndexOf("class_type_id")]);
					}
					return (_classType);
				}
			}
		}
		public String ClassName
		{
			get
			{
				return (ClassType.DisplayName);
			}
		}
		public Guid DocumentId
		{
			get
			{
				lock (this)
				{
					return ((Guid)_data[_columns.IndexOf("document_id")]);
				}
			}
			private set
			{
				lock (this)
				{
					_data[_columns.IndexOf("document_id")] = value;
				}
			}
		}
		public Boolean Enabled
		{
			get
			{
				lock (this)
				{
					return ((Boolean)_data[_columns.IndexOf("enabled")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("enabled")] = value;
				}
			}
		}
		public Field[] Fields
		{
			get
			{
				lock (this)
				{
					if (_fields == null)
					{
						List<Field> list = new List<Field>(FieldManager.GetFieldsByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Fields);
						_fields = list.ToArray();
					}
					return (_fields);
				}
			}
		}
		/// <summary>
		/// Appends the issue in parentheses when present: name Passport with issue 2010 gives
		/// Passport (2010), and an empty issue gives just the name.
		/// </summary>
		public String FullName
		{
			get
			{
				lock (this)
				{
					if (String.IsNullOrEmpty(Issue)) return (Name);
					return ($"{Name} ({Issue})");
				}
			}
		}
		public Boolean IsEligible
		{
			get
			{
				lock (this)
				{
					return ((Boolean)_data[_columns.IndexOf("eligible")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("eligible")] = value;
				}
			}
		}
		public Boolean IsAbstract
		{
			get
			{
				lock (this)
				{
					return ((Boolean)_data[_columns.IndexOf("abstract")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("abstract")] = value;
				}
			}
		}
		public Boolean IsGeneric
		{
			get
			{
				lock (this)
				{
					return ((Boolean)_data[_columns.IndexOf("generic")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("generic")] = value;
				}
			}
		}
		public String Issue
		{
			get
			{
				lock (this)
				{
					if (Convert.IsDBNull(_data[_columns.IndexOf("issue")])) return (null);
					return ((String)_data[_columns.IndexOf("issue")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("issue")] = value;
				}
			}
		}
		public Issuer Issuer
		{
			get
			{
				lock (this)
				{
					if (!_issuerLoaded)
					{
						Object value = _data[_columns.IndexOf("issuer_id")];
						if (value != null && !Convert.IsDBNull(value))
						{
							_issuer = IssuerManager.GetIssuerById((Int32)value);
						}
						_issuerLoaded = true;
					}
					return (_issuer);
				}
			}
		}
		public String IssueType
		{
			get
			{
				lock (this)
				{
					Object value = _data[_columns.IndexOf("issue_type")];
					if (Convert.IsDBNull(value)) return (null);
					return ((String)value);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("issue_type")] = value;
				}
			}
		}
		/// <summary>
		/// True only for a root document, one with no parent.
		/// </summary>
		public Boolean IsUnknown
		{
			get
			{
				lock (this)
				{
					return (Parent == null);
				}
			}
		}
		public String KeesingCode
		{
			get
			{
				lock (this)
				{
					Object value = _data[_columns.IndexOf("keesing_code")];
					if (Convert.IsDBNull(value)) return (null);
					return ((String)value);
				}
			}
		}
		/// <summary>
		/// A root is level 0 and its child level 1; each read walks the whole ancestor chain.
		/// </summary>
		public Int32 Level
		{
			get
			{
				if (Parent == null) return (0);
				return (Parent.Level + 1);
			}
		}
		/// <summary>
		/// Computed once per instance; because GetIsLicensed reads each child's Licensed, every
		/// child caches its own result as a side effect.
		/// </summary>
		public Boolean Licensed
		{
			get
			{
				lock (this)
				{
					if (_licenseStatus == LicensedStatus.Unknown)
					{
						_licenseStatus = GetIsLicensed() ? LicensedStatus.Licensed : LicensedStatus.NotLicensed;
					}
					return (_licenseStatus == LicensedStatus.Licensed);
				}
			}
		}
		public MrzStandard MrzType
		{
			get
			{
				lock (this)
				{
					return ((MrzStandard)_data[_columns.IndexOf("mrz_type")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("mrz_type")] = value;
				}
			}
		}
		public String Name
		{
			get
			{
				lock (this)
				{
					return ((String)_data[_columns.IndexOf("name")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("name")] = value;
				}
			}
		}
		public Document Parent
		{
			get
			{
				lock (this)
				{
					if (!_parentLoaded)
					{
						Object value = _data[_columns.IndexOf("parent_id")];
						if (value != null && !Convert.IsDBNull(value))
						{
							_parent = DocumentManager.GetDocumentById((Int32)value);
						}
						_parentLoaded = true;
					}
					return (_parent);
				}
			}
		}
		/// <summary>
		/// Built from the stored pattern with the document's Id, its row and column counts cast to
		/// Int32, then cached.
		/// </summary>
		public DocumentPattern Pattern
		{
			get
			{
				lock (this)
				{
					if ((Object)_pattern == null)
					{
						Pattern storedPattern = PatternManager.GetPatternById(Id);
						_pattern = new DocumentPattern((Int32)storedPattern.Rows, (Int32)storedPattern.Cols, storedPattern.MatchThreshold, storedPattern.Features);
					}
					return (_pattern);
				}
			}
		}
		/// <summary>
		/// Own properties first, then the parent's inherited list; ActualSize and GetIsLicensed
		/// rely on this order when they take the first match.
		/// </summary>
		public Property[] Properties
		{
			get
			{
				lock (this)
				{
					if (_properties == null)
					{
						List<Property> list = new List<Property>(PropertyManager.GetPropertiesByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Properties);
						_properties = list.ToArray();
					}
					return (_properties);
				}
			}
		}
		/// <summary>
		/// Not cached itself: each read builds a new array from the cached reference records.
		/// </summary>
		public Document[] References
		{
			get
			{
				lock (this)
				{
					return (DocumentReferences.Select(it => it.Reference).ToArray());
				}
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DocumentReference[] DocumentReferences
		{
			get
			{
				lock (this)
				{
					if (_references == null)
					{
						_references = DocumentReferenceManager.GetDocumentReferencesByDocumentId(Id).ToArray();
					}
					return (_references);
				}
			}
		}
		public Region[] Regions
		{
			get
			{
				lock (this)
				{
					if (_regions == null)
					{
						List<Region> list = new List<Region>(RegionManager.GetRegionsByDocumentId(Id));
						if (Parent != null) list.AddRange(Parent.Regions);
						_regions = list.ToArray();
					}
					return (_regions);
				}
			}
		}
		/// <summary>
		/// Stored as a flag: false means Front and true means Rear.
		/// </summary>
		public DocumentSide Side
		{
			get
			{
				lock (this)
				{
					return (((Boolean)_data[_columns.IndexOf("side")]) == false ? DocumentSide.Front : DocumentSide.Rear);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("side")] = (value == DocumentSide.Front ? false : true);
				}
			}
		}
		public StandardSize Size
		{
			get
			{
				lock (this)
				{
					return ((StandardSize)_data[_columns.IndexOf("size")]);
				}
			}
			internal set
			{
				lock (this)
				{
					_data[_columns.IndexOf("size")] = value;
				}
			}
		}
		/// <summary>
		/// Sorted by Priority once at load time; not merged with the parent's validations.
		/// </summary>
		public Validation[] Validations
		{
			get
			{
				lock (this)
				{
					if (_validations == null)
					{
						_validations = ValidationManager.GetValidationsByDocumentId(Id).OrderBy(it => it.Priority).ToArray();
					}
					return (_validations);
				}
			}
		}
		/// <summary>
		/// Writes only items whose Document is this instance, so items inherited from ancestors are
		/// not duplicated; the parent is referenced by its DocumentId instead. Every collection
		/// section is written even when empty, in a fixed order.
		/// </summary>
		internal void Export(Stream stream)
		{
			XDocument document = new XDocument();
			XElement element = new XElement("Document");
			document.Add(element);
			// The "B" format wraps the GUID in braces, as used for the parent reference below.
			element.SetAttributeValue("id", DocumentId.ToString("B"));
			element.SetAttributeValue("abstract", IsAbstract);
			element.SetAttributeValue("class", Class);
			if (!String.IsNullOrEmpty(ClassCode)) element.SetAttributeValue("classCode", ClassCode);
			element.SetAttributeValue("enabled", Enabled);
			element.SetAttributeValue("generic", IsGeneric);
			element.SetAttributeValue("eligible", IsEligible);
			element.SetAttributeValue("side", Side);
			if (!String.IsNullOrEmpty(Issue)) element.SetAttributeValue("issue", Issue);
			if (!String.IsNullOrEmpty(IssueType)) element.SetAttributeValue("issueType", IssueType);
			element.SetAttributeValue("mrzType", MrzType);
			element.SetAttributeValue("name", Name);
			element.SetAttributeValue("size", Size);
			
			XElement anchors = new XElement("Anchors");
			element.Add(anchors);
			foreach (Anchor it in Anchors.Where(it => it.Document == this).OrderBy(it => it.Name))
			{
				it.Export(anchors);
			}
			
			XElement authentications = new XElement("Authentications");
			element.Add(authentications);
			foreach (Authentication it in Authentications.Where(it => it.Document == this).OrderBy(it => it.Name))
			{
				it.Export(authentications);
			}
			
			XElement captureProfiles = new XElement("CaptureProfiles");
			element.Add(captureProfiles);
			foreach (CaptureProfile it in CaptureProfiles.Where(it => it.Document == this).OrderBy(it => it.DocumentSide).ThenBy(it => it.LightSpectrum).ThenBy(it => it.LightAxis))
			{
				it.Export(captureProfiles);
			}
			
			XElement classifications = new XElement("Classifications");
			element.Add(classifications);
			// Classifications, references and validations are not inherited, so they need no owner
			// filter.
			foreach (Classification it in Classifications)
			{
				it.Export(classifications);
			}
			
			XElement fields = new XElement("Fields");
			element.Add(fields);
			foreach (Field it in Fields.Where(it => it.Document == this).OrderBy(it => it.Name))
			{
				it.Export(fields);
			}
			
			XElement inhibits = new XElement("Inhibits");
			element.Add(inhibits);
			foreach (Inhibit it in Inhibits.Where(it => it.Document == this))
			{
				it.Export(inhibits);
			}
			
			if (Issuer != null)
			{
				XElement issuer = new XElement("Issuer");
				element.Add(issuer);
				issuer.SetAttributeValue("code", Issuer.Code);
			}
			
			if (Parent != null)
			{
				XElement parent = new XElement("Parent");
				element.Add(parent);
				parent.SetAttributeValue("documentId", Parent.DocumentId.ToString("B"));
			}
			
			// The pattern element is produced by the stored pattern record, read again by Id,
			// rather than by the cached DocumentPattern.
			if ((Object)Pattern != null)
			{
				PatternManager.GetPatternById(Id).Export(element);
			}
			
			XElement properties = new XElement("Properties");
			element.Add(properties);
			foreach (Property it in Properties.Where(it => it.Document == this).OrderBy(it => it.Name))
			{
				it.Export(properties);
			}
			
			XElement references = new XElement("References");
			element.Add(references);
			foreach (DocumentReference it in DocumentReferences)
			{
				it.Export(references);
			}
			
			XElement regions = new XElement("Regions");
			element.Add(regions);
			foreach (Region it in Regions.Where(it => it.Document == this).OrderBy(it => it.Name))
			{
				it.Export(regions);
			}
			
			XElement validations = new XElement("Validations");
			element.Add(validations);
			foreach (Validation it in Validations.OrderBy(it => it.Name))
			{
				it.Export(validations);
			}
			
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// Disposing the writer flushes it; with default settings it leaves the stream open for
			// the caller.
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				document.Save(writer);
			}
		}
		internal void ResetModified()
		{
			lock (this)
			{
				_modified = false;
			}
		}

		/// <summary>
		/// Checks run in order and the first that passes returns true: the full library option,
		/// being a root, any licensed child, the ICAO options, the issuer's own option, then its
		/// regions.
		/// </summary>
		public Boolean GetIsLicensed()
		{
			if (SoftwareLicense.GetIsFeatureOptionEnabled("Library_Full"))
				return (true);
			if (Parent == null)
				return (true);
			foreach (Document childDocuments in ChildDocuments)
				if (childDocuments.Licensed)
					return (true);
			Property propertyICAOStandard = Properties.FirstOrDefault(it => it.Name == "ICAOStandard");
			// Value is unboxed as a Boolean, so the property must hold a bool when present.
			if (propertyICAOStandard != null && propertyICAOStandard.Value != null && (Boolean)propertyICAOStandard.Value)
			{
				// The generic ICAO option applies only when the ICAO property is defined on this
				// document itself, not inherited.
				if (SoftwareLicense.GetIsFeatureOptionEnabled("Library_ICAO_Full"))
					return (true);
				else if (IsGeneric && propertyICAOStandard.Document == this && SoftwareLicense.GetIsFeatureOptionEnabled("Library_ICAO_Generic")) // User can even see generic DGs
					return (true);
			}
			if (Issuer != null)
			{
				if (SoftwareLicense.GetIsFeatureOptionEnabled($"Library_DocumentIssuer_{Issuer.Code}"))
					return (true);
				GeographicRegion geographicRegion = Issuer.GeographicRegion;
				// Each region test needs every bit of that region's mask set in the issuer's
				// region flags before its feature option is consulted.
				if (geographicRegion != GeographicRegion.None)
				{
					if ((geographicRegion & GeographicRegion.AsiaPacificJapan) == GeographicRegion.AsiaPacificJapan && SoftwareLicense.GetIsFeatureOptionEnabled("Library_GeographicRegion_APAC"))
						return (true);
					else if ((geographicRegion & GeographicRegion.EuropeMiddleEastAfrica) == GeographicRegion.EuropeMiddleEastAfrica && SoftwareLicense.GetIsFeatureOptionEnabled("Library_GeographicRegion_EMEA"))
						return (true);
					else if ((geographicRegion & GeographicRegion.NorthAmerica) == GeographicRegion.NorthAmerica && SoftwareLicense.GetIsFeatureOptionEnabled("Library_GeographicRegion_NA"))
						return (true);
					else if ((geographicRegion & GeographicRegion.SouthAmerica) == GeographicRegion.SouthAmerica && SoftwareLicense.GetIsFeatureOptionEnabled("Library_GeographicRegion_SA"))
						return (true);
				}
			}
			return (false);
		}

		/// <summary>
		/// Unknown is the zero value, so a new instance starts with no cached license result.
		/// </summary>
		private enum LicensedStatus
		{
			Unknown = 0,
			NotLicensed = 1,
			Licensed = 2,
		}
	}
}
