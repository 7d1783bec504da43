using System;
using System.Globalization;
using System.Windows.Forms;

using CaldaVel.Common.Resources;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// The localised texts of the program: one culture of a resource file (<see cref="ResourceFile"/>).
	/// </summary>
	public class ResourceBundle
	{
		/// <summary>
		/// Handles the <see cref="Loaded"/> event.
		/// </summary>
		public delegate void ResourceBundleHandler(object sender, EventArgs e);

		/// <summary>
		/// Raised each time a resource file and culture have been loaded.
		/// </summary>
		public event ResourceBundleHandler Loaded;

		/// <summary>
		/// Replaced only by Load, and only after the new file has opened.
		/// </summary>
		private ResourceFile m_File = new ResourceFile();
		private CultureInfo m_Culture = new CultureInfo("en");

		/// <summary>
		/// Gets the text of a resource in the current culture (else its neutral culture, else the default
		/// culture); the resource id when the file does not hold it.
		/// </summary>
		public string this[string id]
		{
			get
			{
				Resource resource = m_File.Resources[id];
				if (resource == null)
				{
					return id;
				}
				// Tries the full culture name, then its two-letter language, then the entry under
				// the empty name, then the id itself. For "pt-BR" the order is "pt-BR", "pt", the
				// empty name, id.
				return resource[m_Culture.Name] ?? resource[m_Culture.TwoLetterISOLanguageName] ?? resource[string.Empty] ?? id;
			}
		}

		/// <summary>
		/// Loads a resource file and selects a culture by its name or display name (the file's first culture
		/// when none is given or the file does not hold it).
		/// </summary>
		public void Load(string filename, string cultureName)
		{
			ResourceFile file = new ResourceFile();
			file.Open(filename);
			// If Open throws, this line is never reached, so the previous file and culture stay in
			// use.
			m_File = file;

			CultureInfo[] cultures = file.Cultures;
			CultureInfo culture = Array.Find(cultures, c => string.Equals(c.Name, cultureName, StringComparison.OrdinalIgnoreCase) || c.DisplayName == cultureName);
			if (culture == null && !string.IsNullOrEmpty(cultureName))
			{
				// Runs only when there is no exact match, so a request for "en-GB" can still
				// select a file culture "en".
				culture = Array.Find(cultures, c => cultureName.StartsWith(c.Name + "-", StringComparison.OrdinalIgnoreCase));
			}
			// A file with no cultures keeps the previous culture.
			m_Culture = culture ?? (cultures.Length > 0 ? cultures[0] : m_Culture);

			// Handlers see the new file and the new culture together.
			Loaded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The cultures of the loaded resource file.
		/// </summary>
		public CultureInfo[] Cultures
		{
			get { return m_File.Cultures; }
		}

		/// <summary>
		/// The culture of the texts.
		/// </summary>
		public CultureInfo CurrentCulture
		{
			get { return m_Culture; }
		}

		/// <summary>
		/// Whether the current culture is written from right to left.
		/// </summary>
		public RightToLeft RightToLeftCulture
		{
			get { return m_Culture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No; }
		}
	}
}
