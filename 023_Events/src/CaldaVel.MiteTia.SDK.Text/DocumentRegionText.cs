using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Text
{
    /// <summary>
    /// A piece of text read from a document, with where it stands and how sure the reading is.
    /// </summary>
    [DataContract(Name = "a", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    [KnownType(typeof(DocumentRegionText))]
    [KnownType(typeof(TextParagraph))]
    [KnownType(typeof(TextLine))]
    [KnownType(typeof(TextCharacter))]
    [KnownType(typeof(Rectangle))]
    public abstract class TextItem
    {
        [DataMember(Name = "a")]
        private string m_Text;
        /// <summary>
        /// Stored as given; no range is enforced here.
        /// </summary>
        [DataMember(Name = "b")]
        private double m_Confidence;
        /// <summary>
        /// Rectangle is a struct, so the getter returns a copy. To move an item, assign a whole new
        /// rectangle rather than changing a field of the returned one.
        /// </summary>
        [DataMember(Name = "c")]
        private Rectangle m_Rectangle;

        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public double Confidence
        {
            get { return m_Confidence; }
            set { m_Confidence = value; }
        }

        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
            set { m_Rectangle = value; }
        }

        public override string ToString()
        {
            // Null text prints as an empty string.
            return m_Text ?? string.Empty;
        }
    }

    /// <summary>
    /// The text of a document region, by paragraphs.
    /// </summary>
    [DataContract(Name = "b", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    [KnownType(typeof(TextParagraphCollection))]
    [KnownType(typeof(TextParagraph))]
    public class DocumentRegionText : TextItem
    {
        /// <summary>
        /// The initializer runs only for new instances. Deserialization skips it, so this is null
        /// if the incoming data omits the member.
        /// </summary>
        [DataMember(Name = "a")]
        private TextParagraphCollection m_Paragraphs = new TextParagraphCollection();

        public TextParagraphCollection Paragraphs
        {
            get { return m_Paragraphs; }
        }
    }

    /// <summary>
    /// Text nests as region, then paragraphs, then lines, then characters. Every level also carries
    /// its own text, confidence and rectangle from TextItem.
    /// </summary>
    [DataContract(Name = "c", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    [KnownType(typeof(TextLineCollection))]
    [KnownType(typeof(TextLine))]
    public class TextParagraph : TextItem
    {
        [DataMember(Name = "a")]
        private TextLineCollection m_Lines = new TextLineCollection();

        public TextLineCollection Lines
        {
            get { return m_Lines; }
        }
    }

    [DataContract(Name = "d", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    [KnownType(typeof(TextCharacterCollection))]
    [KnownType(typeof(TextCharacter))]
    public class TextLine : TextItem
    {
        [DataMember(Name = "a")]
        private TextCharacterCollection m_Characters = new TextCharacterCollection();

        public TextCharacterCollection Characters
        {
            get { return m_Characters; }
        }
    }

    [DataContract(Name = "e", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    public class TextCharacter : TextItem
    {
        /// <summary>
        /// A single character, held besides the inherited Text string. Nothing here keeps the two
        /// in step.
        /// </summary>
        [DataMember(Name = "a")]
        private char m_Char;

        public char Char
        {
            get { return m_Char; }
            set { m_Char = value; }
        }
    }

    /// <summary>
    /// These collection contract names are part of the wire format. A plain List would serialize
    /// under a different name.
    /// </summary>
    [CollectionDataContract(Name = "f", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    public class TextParagraphCollection : List<TextParagraph>
    {
    }

    [CollectionDataContract(Name = "g", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    public class TextLineCollection : List<TextLine>
    {
    }

    [CollectionDataContract(Name = "h", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK/Text")]
    public class TextCharacterCollection : List<TextCharacter>
    {
    }
}
