using System;
using System.IO;
using System.Text;

namespace CaldaVel.Common.Xml
{
	#region XmlLogFile
	/// <summary>
	/// A log file holding one XML document: a start tag, one node per entry and an end tag.
	/// </summary>
	/// <remarks>
	/// The end tag is rewritten after every node, so the file is a complete document at any time; reopening
	/// an existing log appends the new nodes before its end tag.  When <see cref="Encrypted"/> is set, each
	/// tag and node stands on its own line, encoded with <see cref="EnDeCoder.EncodeString"/>.
	/// </remarks>
	public abstract class XmlLogFile
	{
		#region Data Members

		private FileStream m_Stream;
		private string m_Filename = string.Empty;
		private bool m_Encrypted;
		/// <summary>
		/// This is the byte offset where the end tag starts. Every write begins here and overwrites
		/// the tag.
		/// </summary>
		private long m_EndTagPosition;
		private readonly EnDeCoder m_EnDeCoder = new EnDeCoder();

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new, closed log file.
		/// </summary>
		protected XmlLogFile()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The name of the open (or last opened) file.
		/// </summary>
		public string Filename
		{
			get { return m_Filename; }
		}

		/// <summary>
		/// Gets or sets whether the entries are written encoded.  Takes effect for the next opened file.
		/// </summary>
		public bool Encrypted
		{
			get { return m_Encrypted; }
			set { m_Encrypted = value; }
		}

		/// <summary>
		/// Indicates whether the file is open.
		/// </summary>
		public bool IsOpen
		{
			get { return m_Stream != null; }
		}

		/// <summary>
		/// The length of the open file in bytes (0 when closed).
		/// </summary>
		public long Length
		{
			get
			{
				lock (this)
				{
					return m_Stream != null ? m_Stream.Length : 0;
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Opens (or creates) the log file.  The file is held open for writing; others may read it.
		/// </summary>
		/// <param name="filename">The file to open.</param>
		/// <param name="truncate">True to clear an existing file.</param>
		/// <exception cref="CaldaVelException">A log file is already open.</exception>
		public void Open(string filename, bool truncate)
		{
			lock (this)
			{
				if (m_Stream != null)
				{
					throw new CaldaVelException("Log file [{0}] is already open", m_Filename);
				}

				// OpenOrCreate keeps existing content so new nodes are appended. FileShare.Read
				// lets other readers open the file while it is held.
				FileStream stream = new FileStream(filename, truncate ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
				try
				{
					// Find where to append before the file becomes the open log
					m_EndTagPosition = stream.Length == 0 ? 0 : FindEndTag(stream);
					m_Stream = stream;
					m_Filename = filename;

					// A new or emptied file gets its start tag. WriteText also writes the end tag,
					// so the file is a complete document from the first write.
					if (stream.Length == 0)
					{
						WriteText(GetXmlDocumentStartTag());
					}
				}
				catch
				{
					// On failure the log stays closed and the stream is released. m_Filename may
					// already hold the new name.
					m_Stream = null;
					stream.Close();
					throw;
				}
			}
		}

		/// <summary>
		/// Closes the log file.  Does nothing when it is not open.
		/// </summary>
		public void Close()
		{
			lock (this)
			{
				if (m_Stream != null)
				{
					m_Stream.Close();
					m_Stream = null;
				}
			}
		}

		/// <summary>
		/// Clears the open log file, leaving an empty document.
		/// </summary>
		/// <exception cref="CaldaVelException">The log file is not open.</exception>
		public void Truncate()
		{
			lock (this)
			{
				if (m_Stream == null)
				{
					throw new CaldaVelException("Log file is not open, cannot be truncated");
				}

				// After SetLength(0) the end tag offset must return to 0, or the start tag would
				// be written past the end of the empty file.
				m_Stream.SetLength(0);
				m_EndTagPosition = 0;
				WriteText(GetXmlDocumentStartTag());
			}
		}

		#endregion

		#region Protected Interface

		/// <summary>
		/// Returns the start tag of the document (written to a new or cleared file).
		/// </summary>
		protected abstract string GetXmlDocumentStartTag();

		/// <summary>
		/// Returns the end tag of the document.
		/// </summary>
		protected abstract string GetXmlDocumentEndTag();

		/// <summary>
		/// Appends a node to the document.  Does nothing when the file is not open.
		/// </summary>
		/// <param name="node">The XML text of the node.</param>
		protected void WriteNode(string node)
		{
			lock (this)
			{
				if (m_Stream != null)
				{
					WriteText(node);
				}
			}
		}

		#endregion

		#region Private Methods

		// Writes text where the end tag stands, then the end tag after it
		private void WriteText(string text)
		{
			m_Stream.Position = m_EndTagPosition;
			byte[] bytes = Encode(text);
			m_Stream.Write(bytes, 0, bytes.Length);
			// The offset is recorded before the end tag is written, so the next node overwrites
			// the tag.
			m_EndTagPosition = m_Stream.Position;

			byte[] endTag = Encode(GetXmlDocumentEndTag());
			m_Stream.Write(endTag, 0, endTag.Length);
			// This drops any bytes left past the new end tag, such as line breaks after the tag
			// found on reopen.
			m_Stream.SetLength(m_Stream.Position);
			// The file is flushed after every node so the file on disk is a complete document
			// after each write.
			m_Stream.Flush();
		}

		private byte[] Encode(string text)
		{
			if (m_Encrypted)
			{
				// Each encoded piece ends with CRLF so that FindEndTag can isolate the last line.
				text = m_EnDeCoder.EncodeString(text) + "\r\n";
			}
			return Encoding.UTF8.GetBytes(text);
		}

		// Returns the position of the end tag ending the file, or the end of the file when there is none
		private long FindEndTag(FileStream stream)
		{
			long length = stream.Length;
			// Only the last 4096 bytes are read. An end tag line longer than that is cut off, does
			// not match, and new nodes go to the end of the file.
			int tail = (int)Math.Min(length, 4096);
			byte[] buffer = new byte[tail];
			stream.Position = length - tail;
			int read = 0, count;
			while (read < tail && (count = stream.Read(buffer, read, tail - read)) > 0)
			{
				read += count;
			}

			// The last line, without its line break
			int end = read;
			// Trailing CR and LF bytes are skipped, so a final line break does not count as an
			// empty last line.
			while (end > 0 && (buffer[end - 1] == '\n' || buffer[end - 1] == '\r'))
			{
				end--;
			}
			int start = end;
			while (start > 0 && buffer[start - 1] != '\n')
			{
				start--;
			}

			string line = Encoding.UTF8.GetString(buffer, start, end - start);
			string endTag = GetXmlDocumentEndTag().Trim();
			// A last line that cannot be decoded is treated as having no end tag, and writing
			// starts at the end of the file. Decoding follows the current Encrypted setting, not
			// the one the file was written with.
			try
			{
				if (m_Encrypted)
				{
					line = m_EnDeCoder.DecodeString(line);
				}
			}
			catch (CaldaVelException)
			{
				return length;
			}

			// The buffer offset is mapped back to a file offset. Example: length 10000, tail 4096,
			// last line at buffer index 4000 gives 10000 - 4096 + 4000 = 9904.
			return line.Trim() == endTag ? length - tail + start : length;
		}

		#endregion
	}
	#endregion
}
