using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;
using CaldaVel.Common.Imaging.Ocr.Pcr;

namespace CaldaVel.Common.Imaging.OCR.RSOcr
{
    /// <summary>
    /// Wrapper around the RS OCR library
    /// </summary>
    public class Engine : IDisposable
    {
        /// <summary>
        /// This is the size of the result array handed to RS_ocr_process, so at most this many
        /// characters are read back from one clip.
        /// </summary>
        private const int MaxCharResults = 300;
        private const float CharacterWidth = 0.1f;    // character width in inches, used to calculate bitmap resolution
        private const float CharacterHeight = 0.112f; // character height in inches, used to calculate bitmap resolution
        private Profile m_Profile;
        private Bitmap m_Bitmap;
        private Bitmap m_BinarizedBitmap;
        private ArrayList m_ResultCharacters = new ArrayList();        
        private string m_ResultText = String.Empty;
        #region Native Methods
        [DllImport("kernel32.dll",
            EntryPoint = "RtlMoveMemory",
            SetLastError = true,
            ExactSpelling = true)]
        static extern void CopyMemory(
            IntPtr Destination,
            IntPtr Source,
            int Length);

        [DllImport("kernel32.dll",
            EntryPoint = "RtlFillMemory",
            SetLastError = true,
            ExactSpelling = true)]
        static extern void FillMemory(
            IntPtr Destination,
            int Length,
            Byte Fill);
        #endregion

        /// <summary>
        /// The RS engine is opened and closed inside each Recognize call, so no engine handle
        /// outlives a call.
        /// </summary>
        public Engine()
        {
        }
        ~Engine()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs a recognition on the given clip
        /// </summary>
        public void Recognize()
        {
            // Both Bitmap and Profile must be set first. CreateDDF throws without a profile and
            // ConvertToBIM throws without a bitmap.
            Log.Debug("RSOCR: Recognize entered");
            
            // clear previous results
            m_ResultText = "";
            m_ResultCharacters.Clear();
            
            // use a default resolution if the bitmap does not have one
            float bitmapResolution = m_Bitmap.HorizontalResolution < 100 ? 250.0f : m_Bitmap.HorizontalResolution;
            
            // calculate the exact width/height of a character
            float exactCharacterWidth = CharacterWidth * bitmapResolution;
            // At the 250 dpi default this gives 25.0 by 28.0 pixels. That rounds to charWidth 25
            // and charHeight 28.
            float exactCharacterHeight = CharacterHeight * bitmapResolution;

            // the width and height of a character are rounded to the nearest integer value
            int charWidth = (int) (exactCharacterWidth + 0.5);
            int charHeight = (int) (exactCharacterHeight + 0.5);

            // add whitespace on the left and right of the character so that the width of the bim is a
            // multiple of 8, and on the top and bottom
            int whitespacePaddingX = (charWidth+7)/8*8;
            // With charWidth 25, the X padding is (25+7)/8*8 = 32 pixels, which is 4 bytes of a
            // 1bpp row. The Y padding is 28 rows.
            int whitespacePaddingY = charHeight;
            
            // create the .DDF document file that will be used by the RS engine
            String documentFile = Path.GetTempPath() + "rsocr_doc.ddf";
            // The DDF must be written before RS_ocr_open, which reads it. Each call overwrites the
            // same file in the temp directory.
            CreateDDF(documentFile,whitespacePaddingX,whitespacePaddingY,exactCharacterWidth,exactCharacterHeight,m_Bitmap.Width,m_Bitmap.Height);

            // read the .DDF document file and open the RS engine
            Log.Internal("RSOCR: Calling RS_ocr_open");
            try
            {
                if (Import.RS_ocr_open(documentFile) == Import.RS_ERROR)
                    throw new CaldaVelException("RSOCR:  Engine failed to open.");
            }
            catch (Exception e)
            {
                // The DDF contents are logged so the layout that failed to open can be inspected.
                // The bare throw keeps the original exception.
                StreamReader ddfFile = new StreamReader(documentFile);
                String contentsOfDdfFile = ddfFile.ReadToEnd();
                ddfFile.Close();
                Log.Error(e,"RSOcrEngine: Error occurred calling RS_ocr_open on DDFFile [{0}])",contentsOfDdfFile);
                throw;
            }

            // RS_ocr_close sits in this finally, so the engine is closed even if building the BIM
            // throws.
            try
            {
                // calculate the BIM
                Log.Internal("RSOCR: Converting bitmap to BIM");                
                Import.BIM bim = ConvertToBIM(whitespacePaddingX,whitespacePaddingY);
                try
                {
                    // call RS_ocr_process
                    Log.Internal("RSOCR: Calling RS_ocr_process");
                    Import.ORESULT[] results = new Import.ORESULT[MaxCharResults];
                    if (Import.RS_ocr_process(ref bim, results) == Import.RS_ERROR)
                        throw new CaldaVelException("RSOCR:  Cannot invert bitmap.");
                    // parse the results
                    Log.Internal("RSOCR: Parsing results");
                    int index;
                    StringBuilder text = new StringBuilder(MaxCharResults);
                    for (index = 0; index < MaxCharResults; ++index)
                    {
                        // A NUL first choice marks the end of the results. A clip filling all 300
                        // slots simply stops at the array end.
                        if (results[index].c1 == '\0')
                            break;
                        Character result = new Character(results[index],charWidth,charHeight,whitespacePaddingX,whitespacePaddingY);
                        m_ResultCharacters.Add(result);
                        text.Append(result.FirstChoiceValue);
                    }
                    m_ResultText = text.ToString();
                    Log.Internal("RSOCR: Read [{0}]",m_ResultText);
                }
                catch (Exception e)
                {
                    Log.Error(e,"RSOSCR: Error occurred in RS_ocr_process");
                    throw;
                }
                finally
                {
                    // The BIM buffer is freed before the engine is closed. This runs whether or
                    // not processing succeeded.
                    FreeBIM(bim);
                }
            }
            finally
            {
                Import.RS_ocr_close();
            }
            Log.Debug("RSOCR: Recognize exit");
        }

        /// <summary>
        /// Releases the bitmaps created by an RS analysis
        /// </summary>
        public void Clear()
        {
            // Afterwards Recognize cannot run until a bitmap and a profile are assigned again.
            m_Bitmap = null;
            m_BinarizedBitmap = null;
            m_Profile = null;
            m_ResultCharacters.Clear();
            m_ResultText = String.Empty;
        }

        /// <summary>
        /// Gets the source bitmap that was recognized
        /// </summary>
        public Bitmap Bitmap
        {
            get { return m_Bitmap; }
            set { m_Bitmap = value; }
        }

        /// <summary>
        /// Gets the bitmap created after recognition
        /// </summary>
        public Bitmap BinarizedBitmap
        {
            get { return m_BinarizedBitmap; }
        }

        /// <summary>
        /// Gets/sets the profile to be used for the analysis
        /// </summary>
        public Profile Profile
        {
            get { return m_Profile; }
            set { m_Profile = value; }
        }
        
        #region Recognition Results
        /// <summary>
        /// Returns the number of characters in the result
        /// </summary>
        public int ResultLength
        {
            get
            {
                if (m_ResultCharacters != null)
                    return m_ResultCharacters.Count;
                return 0;
            }
        }
        
        /// <summary>
        /// Returns the result character at the given index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Character GetResultCharacter(int index)
        {
            if ((m_ResultCharacters == null) || (index < 0) || (index >= m_ResultCharacters.Count))
                throw new CaldaVelException("Character index {0} out of range",index);
            return (Character) m_ResultCharacters[index];
        }

        /// <summary>
        /// Returns the result text, with any whitespace as a space
        /// </summary>
        public String ResultText
        {
            get { return m_ResultText; }
        }
        #endregion

        #region Internal Methods
        private void CreateDDF(string fileName,int whitespacePaddingX,int whitespacePaddingY,float exactCharWidth,float exactCharHeight, int regionWidth, int regionHeight)
        {
            if (m_Profile == null)
                throw new CaldaVelException("No profile has been specified");

            // create the file
             StreamWriter ddfFile = new StreamWriter(fileName,false,Encoding.ASCII);
             
            // write the document preamble
            ddfFile.WriteLine("Document=MiteTia");

            // create OCR templates (i.e. literal region masks)
            String ocrTemplate = new String('x',m_Profile.FieldFormat.Length);
            // The template has one 'x' per character of FieldFormat, so its length matches the OCR
            // Chars line written below.
            ddfFile.WriteLine("    {0}",ocrTemplate);            
            ddfFile.WriteLine("");
            
            // define an area
            ddfFile.WriteLine("Type=A");
            int charWidth = (int)(exactCharWidth+0.5);
            int charHeight = (int)(exactCharHeight+0.5);
            //handle compatibilty 
            int regionLen = (int)m_Profile.ExpectedClipWidth == 0 ? regionWidth - charWidth : (int)(exactCharWidth * m_Profile.FieldFormat.Length + 0.5);
            // The area starts half a character in and a quarter character down from the padding.
            // With padding 32/28 and a 25x28 character that is x = 32+13 = 45 and y = 28+7 = 35.
            ddfFile.WriteLine("Area={0} {1} {2} {3}",whitespacePaddingX + (charWidth+1)/2,whitespacePaddingY + (charHeight+2)/4,regionLen,charHeight);
    
        
            // define a single line area
            ddfFile.WriteLine("Lines:");
            ddfFile.WriteLine("    0 0 {0} {1}",regionLen,charHeight);
            ddfFile.WriteLine("");
            
           

            // specify font
            String fontName = AbsolutePath.GetAbsolutePath(m_Profile.FontName);
            ddfFile.WriteLine("Font={0}",fontName);
            ddfFile.WriteLine("");
            
            
            // specify charsets
            ddfFile.WriteLine("Charsets:");
            // Keys and values must both be strings, or the casts throw InvalidCastException.
            foreach(DictionaryEntry entry in m_Profile.Charsets)
            {
                string key = (string)entry.Key;
                string value = (string)entry.Value; 
                ddfFile.WriteLine("    {0}={1}",key,value);
            }
            ddfFile.WriteLine("");            
            

            // specify characters to accept
            ddfFile.WriteLine("OCR Chars:");
            ddfFile.WriteLine("    {0}",m_Profile.FieldFormat);            
            ddfFile.WriteLine("");            
           
            
            // specify confidence scales
            ddfFile.WriteLine("Confidence Levels:");
            foreach(DictionaryEntry entry in m_Profile.ConfidenceLevels)
            {
                String key = (string)entry.Key;
                // Values must be boxed Int32, or the unbox throws InvalidCastException.
                Int32 value = (Int32)entry.Value;
                ddfFile.WriteLine("    {0}={1}",key,value);
            }
            ddfFile.WriteLine("");            
            
            // specify confidence table
            ddfFile.WriteLine("OCR Confidence:");
            ddfFile.WriteLine("    {0}",m_Profile.Confidences);

            ddfFile.WriteLine("");
            ddfFile.WriteLine("================================================================");
            ddfFile.Flush();
            ddfFile.Close();
        }

        private Import.BIM ConvertToBIM(int bimwhitespacePaddingX,int bimwhitespacePaddingY)
        {

                        
            if (m_Bitmap == null)
                throw new CaldaVelException("No bitmap has been specified");
            
            // number of padding pixels must be a multiple of 8 so that RS can copy correctly on byte offsets
            if ((bimwhitespacePaddingX % 8) != 0)
                throw new CaldaVelException("Leading/trailing whitespace padding pixels must be a multiple of 8");
            
            // ocr is specified on an indexed bitmap, so convert the bitmap if needed
            if (m_Bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
                m_BinarizedBitmap = (Bitmap) m_Bitmap.Clone();
            else
            {
                // The PCR engine is disposed right after binarizing. Only the returned bitmap is
                // kept.
                using (PCREngine pcr = new PCREngine(AbsolutePath.GetAbsolutePath("pcr")))
                    m_BinarizedBitmap = pcr.Binarize(m_Bitmap,true);
            }

            // allocate a BIM with a large enough size to hold the bitmap and padding
            int bimWidth = m_BinarizedBitmap.Width + bimwhitespacePaddingX * 2;
            int bimHeight = m_BinarizedBitmap.Height + bimwhitespacePaddingY * 2;
            Import.BIM bim = AllocBIM(bimWidth,bimHeight);

            // copy the binarized bitmap into the BIM with whitespace padding around it
            BitmapData bitmapData = m_BinarizedBitmap.LockBits(new Rectangle(Point.Empty,m_BinarizedBitmap.Size),ImageLockMode.ReadWrite,m_BinarizedBitmap.PixelFormat);
            try
            {
                unsafe
                {
                    // The X offset is in bytes because the BIM is 1 bit per pixel, for example 32
                    // pixels of padding give 4 bytes. The Y offset skips whole padding rows.
                    int bimXOffset = bimwhitespacePaddingX / 8;
                    int bimYOffset = bimwhitespacePaddingY * bim.bpline;
                    // This is the number of bytes per source row, rounded up, for example 200
                    // pixels give 25 bytes.
                    int copyWidth = (bitmapData.Width + 7) / 8;
                    for (int y=0; y < bitmapData.Height; ++y)
                    {
                        CopyMemory((IntPtr)((Int64)bim.pix + (bim.bpline * y) + bimYOffset + bimXOffset+1),(IntPtr)((Int64)bitmapData.Scan0 + (bitmapData.Stride * y)+1),copyWidth-1);
                    }
                }
            }
            finally
            {
                m_BinarizedBitmap.UnlockBits(bitmapData);
            }
            return bim;
        }
        
        [CLSCompliant(false)]
        static Import.BIM AllocBIM(int cols,int rows)
        {
            Import.BIM bim = new Import.BIM();
            bim.rows=(Int16)rows;
            bim.cols=(Int16)cols;
            // The byte count per row is rounded up, for example 264 columns give 33 bytes. With 96
            // rows that makes a 3168-byte image.
            bim.bpline=(Int16)((cols+7)/8);
            int bimSize=bim.rows*bim.bpline;
            // nbytes is a ushort, so the image size must stay below 65536 bytes to fit it.
            if (bimSize >= 65536)  // not true for AMD64/IPT64
                throw new CaldaVelException("Cannot process clip ({0}, {1}) that is larger than 64KB",cols,rows);
            
            bim.nbytes=(ushort)bimSize;
            
            int allocsize=bimSize + 2048;   // IPP padding
            bim.pix = Ipp.ippMalloc(allocsize);
            // The whole buffer, spare bytes included, is zeroed. Only the bitmap area is copied in
            // afterwards, so all padding keeps this value.
            FillMemory(bim.pix,allocsize,0);

            return bim;
        }
        static void FreeBIM(Import.BIM bim)
        {
            // Freeing is skipped when no buffer was allocated.
            if (bim.pix != IntPtr.Zero) Ipp.ippFree(bim.pix);
            bim.rows=0;
            bim.cols=0;
            bim.bpline=0;
            bim.nbytes=0;
            bim.pix = IntPtr.Zero;
            
        }

        #endregion
    }
}
