/*
 * Converts one entry of the native recognition output into a read-only character with two
 * candidate readings, each with its character, its box in source-bitmap coordinates and a
 * confidence scaled down by 1000. Engine creates one for each returned entry and exposes them
 * through GetResultCharacter.
 */
using System.Drawing;

namespace CaldaVel.Common.Imaging.OCR.RSOcr
{
    public class Character
    {
        /// <summary>
        /// The native engine reports a space as this marker, and both choices map it back to ' '.
        /// </summary>
        private const char spaceCharacter = '|';
        
        private char m_FirstChoiceValue;
        private Rectangle m_FirstChoiceRoi;
        private float m_FirstChoiceConfidence;
        private char m_SecondChoiceValue;
        private Rectangle m_SecondChoiceRoi;
        private float m_SecondChoiceConfidence;
        
        internal Character(Import.ORESULT result,int charWidth,int charHeight,int whitespacePaddingX,int whitespacePaddingY)
        {
            if (result.c1 == spaceCharacter)
                m_FirstChoiceValue = ' ';
            else
                m_FirstChoiceValue = (char)result.c1;
            // Native coordinates include the padding Engine adds around the bitmap, so it is
            // subtracted: x1 = 40 with 24 pixels of padding gives a box at x = 16.
            m_FirstChoiceRoi = new Rectangle(result.x1 - whitespacePaddingX,result.y1 - whitespacePaddingY,charWidth,charHeight);
            // For example, q1 = 850 becomes 0.85.
            m_FirstChoiceConfidence = result.q1 / 1000.0f;
            if (result.c2 == spaceCharacter)
                m_SecondChoiceValue = ' ';
            else
                m_SecondChoiceValue = (char) result.c2;
            m_SecondChoiceRoi = new Rectangle(result.x2 - whitespacePaddingX, result.y2 - whitespacePaddingY, charWidth, charHeight);
            m_SecondChoiceConfidence = result.q2 / 1000.0f;
        }

        public char FirstChoiceValue
        {
            get { return m_FirstChoiceValue; }
        }

        public Rectangle FirstChoiceRoi
        {
            get { return m_FirstChoiceRoi; }
        }

        public float FirstChoiceConfidence
        {
            get { return m_FirstChoiceConfidence; }
        }

        public char SecondChoiceValue
        {
            get { return m_SecondChoiceValue; }
        }

        public Rectangle SecondChoiceRoi
        {
            get { return m_SecondChoiceRoi; }
        }

        public float SecondChoiceConfidence
        {
            get { return m_SecondChoiceConfidence; }
        }   
    }
}
