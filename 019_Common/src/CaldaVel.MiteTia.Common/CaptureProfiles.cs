using System;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Data Capture Profile.
	/// </summary>
	[Serializable]
	public class DataCaptureProfile : IConfigurable
	{
		/// <summary>
		/// Create a DataCaptureProfile.
		/// </summary>
		public DataCaptureProfile()
		{
		}
		
		/// <summary>
		/// Create a DataCaptureProfile.
		/// </summary>
		public DataCaptureProfile(string name)
		{
			m_Name = name;
		}
		
		/// <summary>
		/// Load the profile from an XML node.
		/// </summary>
		/// <param name="node">
		/// The node containing the profile.
		/// </param>
		public void LoadConfigData(ConfigurationNode node)
		{
			// The name has no setter. This method and the constructor are the only places it is
			// assigned.
			m_Name = node.GetString("name");
		}
		
		/// <summary>
		/// Save the profile to an XML node.
		/// </summary>
		/// <param name="node">
		/// The node in which the profile is to be saved.
		/// </param>
		public void SaveConfigData(ConfigurationNode node)
		{
		}
		/// <summary>
		/// Get the profile name.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
		}
		/// <summary>
		/// Internal instance variable holding the profile name.
		/// </summary>
		private string m_Name;
	}
	
	/// <summary>
	/// Collection of data capture profiles.
	/// </summary>
	[Serializable]
	public class DataCaptureProfileCollection : System.Collections.ICollection
	{
		/// <summary>
		/// Create a DataCaptureProfileCollection.
		/// </summary>
		public DataCaptureProfileCollection()
		{
		}
		
		/// <summary>
		/// Add a profile to the collection.
		/// </summary>
		/// <param name="d">
		/// A data capture profile to add.
		/// </param>
		public void Add(DataCaptureProfile d)
		{
			// Null and duplicate profiles are accepted. Remove takes out the first match, compared
			// by reference, since DataCaptureProfile does not override Equals.
			m_Profiles.Add(d);
		}
		
		/// <summary>
		/// Remove a profile from the collection.
		/// </summary>
		/// <param name="d">
		/// A data capture profile to remove.
		/// </param>
		public void Remove(DataCaptureProfile d)
		{
			m_Profiles.Remove(d);
		}
		
		/// <summary>
		/// Indexor to get profile at the specified position.
		/// </summary>
		public DataCaptureProfile this[int index]
		{
			// Every item comes in through the typed Add, so the cast succeeds. An index out of
			// range throws ArgumentOutOfRangeException.
			get { return (DataCaptureProfile)m_Profiles[index]; }
		}
		
		/// <summary>
		/// Get an enumerator for the collection.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_Profiles.GetEnumerator();
		}
		
		/// <summary>
		/// Copy the entire collection to a compatible one-dimensional 
		/// CaldaVel.Common.DataCaptureProfile[], starting at the specified index 
		/// of the target array. 
		/// </summary>
		/// <param name="array">
		/// The one-dimensional CaldaVel.Common.DataCaptureProfile[] that is the 
		/// destination of the elements copied from CaldaVel.Common.DataCaptureProfileCollection. 
		/// The CaldaVel.Common.DataCaptureProfile[] must have zero-based indexing.
		/// </param>
		/// <param name="index">
		/// The zero-based index in array at wich copying begins.
		/// </param>
		public void CopyTo(Array array, int index)
		{
			m_Profiles.CopyTo(array, index);
		}
		
		/// <summary>
		/// Get the number of elements actually contained in
		/// CaldaVel.Common.DataCaptureProfileCollection.
		/// </summary>
		public int Count
		{
			get { return m_Profiles.Count; }
		}
		
		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// This reports false even though SyncRoot is the inner list's root. Use across threads
			// needs every access to lock SyncRoot.
			get { return false; }
		}
		
		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot
		{
			get { return m_Profiles.SyncRoot; }
		}
		
		/// <summary>
		/// Internal instance variable to hold collection contents.
		/// </summary>
		private System.Collections.ArrayList m_Profiles = new System.Collections.ArrayList();
	}
	
	
	
	/// <summary>
	/// This class describes a document data capture profile, the combination of
	/// side, lighting, and settings.
	/// </summary>
	[Serializable]
	public class DocumentCaptureProfile : IConfigurable, ICloneable
	{
		/// <summary>
		/// Create a DocumentCaptureProfile.
		/// </summary>
		public DocumentCaptureProfile()
		{
			m_Side = DocumentSide.Front;
			// The default profile is the front side with default lighting and default settings.
			m_Lighting = new DocumentLighting();
			m_Settings = new DocumentCaptureSettings();
		}

		/// <summary>
		/// Create a DocumentCaptureProfile.
		/// </summary>
		/// <param name="side">
		/// The side of the document.
		/// </param>
		/// <param name="lighting">
		/// Details on the lighting to be used.
		/// </param>
		/// <param name="settings">
		/// Additional settings for processing.
		/// </param>
		public DocumentCaptureProfile(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			// Lighting and settings are stored as given, not copied, so the caller's objects are
			// shared. Clone gives independent copies.
			m_Side = side;
			m_Lighting = lighting;
			m_Settings = settings;
		}
		
		/// <summary>
		/// Create a DocumentCaptureProfile.
		/// </summary>
		/// <param name="side">
		/// The side of the document.
		/// </param>
		/// <param name="lighting">
		/// Details on the lighting to be used.
		/// </param>
		public DocumentCaptureProfile(DocumentSide side, DocumentLighting lighting)
		{
			m_Side = side;
			m_Lighting = lighting;
			m_Settings = new DocumentCaptureSettings();
		}
		
		/// <summary>
		/// Get/set the side of the document.
		/// </summary>
		/// <remarks>
		/// Valid values are front, back, and patch. Patch means
		/// that none of the lights have to be on (the operator must install
		/// a patch first).
		/// </remarks>
		public DocumentSide Side
		{
			get { return m_Side; }
			set { m_Side = value; }
		}
		
		/// <summary>
		/// Get/set the lighting settings.
		/// </summary>
		/// <remarks>
		/// Refer to the DocumentLighting class definition for further details.
		/// </remarks>
		public DocumentLighting Lighting
		{
			get { return m_Lighting; }
			set { m_Lighting = value; }
		}
		
		/// <summary>
		/// Get/set the additional settings.
		/// </summary>
		/// <remarks>
		/// These settings are generally from the Settings tab in the Document
		/// Capture Profile dialog.
		/// </remarks>
		public DocumentCaptureSettings Settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		/// <summary>
		/// Get the hash code.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is built from ToString, so the ToString of Lighting and Settings must
			// depend only on what their Equals compares. Otherwise equal profiles could hash
			// differently.
			return ToString().GetHashCode();
		}
		
		/// <summary>
		/// Override of base Equals method.
		/// </summary>
		public override bool Equals(object o)
		{
			return ((o != null) && (o is DocumentCaptureProfile) && Equals((DocumentCaptureProfile)o));
		}
		
		/// <summary>
		/// Compare two profiles. Profiles are not ordered, so none of the ordering operators are defined.
		/// </summary>
		public bool Equals(DocumentCaptureProfile profile)
		{
			// Lighting and Settings must not be null here, or the comparison throws
			// NullReferenceException.
			if (profile != null && Side == profile.Side && Lighting.Equals(profile.Lighting) && Settings.Equals(profile.Settings))
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// ToString method.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}", Side, Lighting, Settings);
		}
		
		/// <summary>
		/// Get a copy of this profile.
		/// </summary>
		public object Clone()
		{
			return new DocumentCaptureProfile(Side, (DocumentLighting)Lighting.Clone(), (DocumentCaptureSettings)Settings.Clone());
		}
		
		/// <summary>
		/// Load from an XML node.
		/// </summary>
		/// <param name="node">A configuration node containing the document
		/// capture profile information.</param>
		public void LoadConfigData(ConfigurationNode node)
		{
			m_Side = (DocumentSide)node.GetEnum("side", typeof(DocumentSide));
			// "lighting" is read with the plain indexer and "settings" with false, so only the
			// settings node may be absent.
			ConfigurationNode lightingNode = node["lighting"];
			// This loads into the existing lighting object. When that object was passed in by a
			// caller, the caller's object changes too.
			m_Lighting.LoadConfigData(lightingNode);
			ConfigurationNode settingsNode = node["settings", false];
			if (settingsNode != null)
			{
				m_Settings.LoadConfigData(settingsNode);
			}
			else
			{
				// A missing settings node resets the settings to defaults, so values from before
				// the load do not carry over.
				m_Settings = new DocumentCaptureSettings();
			}
		}
		
		/// <summary>
		/// Save to an XML node.
		/// </summary>
		/// <param name="node">A configuration node to save to.</param>
		public void SaveConfigData(ConfigurationNode node)
		{
			node.AddValue("side", m_Side);
			ConfigurationNode lightingNode = node.AddNode("lighting");
			m_Lighting.SaveConfigData(lightingNode);
			DocumentCaptureSettings dcs = new DocumentCaptureSettings();
			if (m_Settings != dcs)
			{
				ConfigurationNode settingsNode = node.AddNode("settings");
				m_Settings.SaveConfigData(settingsNode);
			}
		}
		
		/// <summary>
		/// Internal instance variable holding the document side.
		/// </summary>
		private DocumentSide m_Side;
		
		/// <summary>
		/// Internal instance variable holding the lighting settings.
		/// </summary>
		private DocumentLighting m_Lighting;
		
		/// <summary>
		/// Internal instance variable holding the document settings.
		/// </summary>
		private DocumentCaptureSettings m_Settings;
	}
}
