using System;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines settings for OCR fonts.
    /// </summary>
    [Serializable]
    public class Font
    {
        /// <summary>
        /// Defines the letter spacings for the ocr font.
        /// </summary>
        public enum Spacing
        {
            /// <summary>
            /// Proportional spacing.
            /// </summary>
            Proportional,
            /// <summary>
            /// Fixed spacing.
            /// </summary>
            Fixed
        }

        /// <summary>
        /// Defines the print method for the ocr font.
        /// </summary>
        public enum PrintMethod
        {
            /// <summary>
            /// Typographic printing method.
            /// </summary>
            Typographic,
            /// <summary>
            /// Impact printing method.
            /// </summary>
            Impact,
            /// <summary>
            /// Dotmatrix printing method.
            /// </summary>
            Dotmatrix,
        }

        /// <summary>
        /// Defines the font style for the ocr font.
        /// </summary>
        public enum Style
        {
            /// <summary>
            /// Serif style.
            /// </summary>
            Serif,
            /// <summary>
            /// Sans serif style.
            /// </summary>
            SansSerif,
            /// <summary>
            /// Monospace style.
            /// </summary>
            Monospace,
        }

        /// <summary>
        /// Defines the cases for the ocr font.
        /// </summary>
        public enum Case
        {
            /// <summary>
            /// Mixed case.
            /// </summary>
            Mixed,
            /// <summary>
            /// Lower case.
            /// </summary>
            Lower,
            /// <summary>
            /// Upper case.
            /// </summary>
            Upper,
        }

        /// <summary>
        /// A new Font has a null Name, size 0, an empty color, the first member of each enum
        /// (Proportional, Typographic, Serif, Mixed) and both flags false.
        /// </summary>
        private string m_Name;
        private double m_Size;
        private System.Drawing.Color m_Color;
        private Spacing m_Spacing;
        private PrintMethod m_PrintMethod;
        private Style m_Style;
        private Case m_Case;
        private bool m_OneWord;
        private bool m_OneLine;

        /// <summary>
        /// Initializes a new instance of the <c>Font</c> class.
        /// </summary>
        public Font()
        {
        }

        /// <summary>
        /// Gets or sets the font name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // Null and empty names are stored as given.
                m_Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public double FontSize
        {
            get
            {
                return m_Size;
            }
            set
            {
                // There is no range check, so zero or negative sizes are stored as given.
                m_Size = value;
            }
        }

        /// <summary>
        /// Gets or sets the font color.
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get
            {
                return m_Color;
            }
            set
            {
                // The default is Color.Empty, not black; test IsEmpty to find an unset color.
                m_Color = value;
            }
        }

        /// <summary>
        /// Gets or sets the spacing for the font.
        /// </summary>
        public Spacing FontSpacing
        {
            get
            {
                return m_Spacing;
            }
            set
            {
                // The enum setters store any cast integer, including values that name no member.
                m_Spacing = value;
            }
        }

        /// <summary>
        /// Gets or sets the print method for the font.
        /// </summary>
        public PrintMethod FontPrintMethod
        {
            get
            {
                return m_PrintMethod;
            }
            set
            {
                m_PrintMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the style for the font.
        /// </summary>
        public Style FontStyle
        {
            get
            {
                return m_Style;
            }
            set
            {
                m_Style = value;
            }
        }

        /// <summary>
        /// Gets or sets the case for the font.
        /// </summary>
        public Case FontCase
        {
            get
            {
                return m_Case;
            }
            set
            {
                m_Case = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not matches against one word.
        /// </summary>
        public bool OneWord
        {
            get
            {
                return m_OneWord;
            }
            set
            {
                // OneWord and OneLine are independent; nothing here stops both being set.
                m_OneWord = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not matches against one line.
        /// </summary>
        public bool OneLine
        {
            get
            {
                return m_OneLine;
            }
            set
            {
                m_OneLine = value;
            }
        }
    }
}
