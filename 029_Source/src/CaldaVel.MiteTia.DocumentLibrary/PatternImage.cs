using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Xml.Linq;
using CaldaVel.Common.Imaging;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// IDV image with pattern rimage
    /// </summary>
    /// 
    public sealed class PatternImage : IDisposable, IEquatable<PatternImage>
    {
        #region instance methods
        /// <summary>
        /// Destructor, ensures the <see cref="Dispose()"/> method is called
        /// </summary>
        ~PatternImage()
        {
            // To make sure memory (unmanaged resources) is cleaned up!!
            Dispose(false);
        }
        /// <summary>
        /// Disposes of the resources (other than memory) used by this class
        /// </summary>
        public void Dispose()
        {
            // To make sure memory (unmanaged resources) is cleaned up!!
            Dispose(true); //true: call explicitly
            //take this object of the finalization queue, not needed anymore
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Value indicates if this <see cref="PatternImage"/> is identical to the specified <see cref="PatternImage"/>
        /// </summary>
        /// <param name="other">
        /// A <see cref="PatternImage"/> to compare to this <see cref="PatternImage"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="PatternImage"/> is identical to this <see cref="PatternImage"/>; otherwise <b>false</b>.
        /// </returns>
        public bool Equals(PatternImage other)
        {
            // Two images with the same id are equal even if only one of them has decoded its
            // bitmap.
            return (other != (object)null) && (Id == other.Id);
        }
        /// <summary>
        /// Determines if two instances of <see cref="PatternImage"/> are equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="PatternImage"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="PatternImage"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="PatternImage"/> are equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator ==(PatternImage obj1, PatternImage obj2)
        {
            if ((object)obj1 == (object)obj2)
            {
                return true;
            }
            if (((object)obj1 == (object)null) || ((object)obj2 == (object)null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Determines if two instances of <see cref="PatternImage"/> are not equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="PatternImage"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="PatternImage"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="PatternImage"/> are not equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator !=(PatternImage obj1, PatternImage obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Value indicates if this <see cref="PatternImage"/> is identical to a specified <see cref="Object"/>
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare to this <see cref="PatternImage"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="Object"/> is identical to this <see cref="PatternImage"/>; otherwise <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is PatternImage) && (Id == ((PatternImage)obj).Id);
        }
        /// <summary>
        /// Gets a <see cref="Bitmap"/> representing this <see cref="PatternImage"/>
        /// </summary>
        /// <returns>
        /// A <see cref="Bitmap"/> representing this <see cref="PatternImage"/>
        /// </returns>
        public Bitmap GetBitmap()
        {
            // The decoded bitmap is built once and kept until Dispose; the lock keeps concurrent
            // first calls from decoding twice.
            lock (this)
            {
                if (_bitmap == null)
                {
                    // The stream wraps the stored encoded bytes and is closed after decoding, so
                    // the cached bitmap must not depend on it.
                    using (MemoryStream stream = new MemoryStream(Stream))
                    {
                        // JPEG 2000 data is checked first and goes through its own loader;
                        // everything else goes through GDI+.
                        if (Jpeg2000Image.IsJp2Stream(stream))
                        {
                            _bitmap = Jpeg2000Image.Load(stream);
                        } else
                        {
                            // GDI+ needs its source stream to stay open for the life of the
                            // Bitmap, so the pixels are copied into a FastBitmap and the temporary
                            // Bitmap is disposed while the stream is still open.
                            using (Bitmap image = (Bitmap)Bitmap.FromStream(stream))
                            {
                                _bitmap = new FastBitmap(image);
                            }
                        }
                    }
                    // Records the decoded size, e.g. a stride of 3000 bytes and a height of 1000
                    // rows give 3,000,000 bytes.
                    _size = this._bitmap.Bits.Stride * this._bitmap.Bits.Height; ;
                }
                // Every call, including the one that decodes, counts as an access and refreshes
                // the timestamp used by UpdateGroomFactor.
                _accessCount++;
                _lastAccess = DateTime.Now;
                return _bitmap.ToBitmap();
            }
        }
        /// <summary>
        /// A hash code for this <see cref="PatternImage"/>
        /// </summary>
        /// <returns>
        /// The hash code for this <see cref="PatternImage"/>
        /// </returns>
        public override int GetHashCode()
        {
            return ("PatternImage;Id=" + Id).GetHashCode();
        }
        #endregion
        #region non-public instance methods
        /// <summary>
        /// Writes the stored encoded bytes, not the decoded bitmap, so export never forces a
        /// decode.
        /// </summary>
        internal void Export(XElement element)
        {
            XElement elementPatternImage = new XElement("PatternImage");
            element.Add(elementPatternImage);
            elementPatternImage.SetValueBase64Wrapped(Stream);
        }
        /// <summary>
        /// The factor is idle seconds per access, e.g. 120 s since the last access with 4 accesses
        /// gives 30. An image never accessed keeps its previous factor, which starts at 0.
        /// </summary>
        internal void UpdateGroomFactor(DateTime value)
        {
            lock (this)
            {
                if (_accessCount > 0)
                {
                    TimeSpan age = value - _lastAccess;
                    _groomFactor = age.TotalSeconds / _accessCount;
                }
            }
        }
        #endregion
        #region instance constructors
        //constructor:
        private PatternImage(object[] data)
        {
            // The array must hold exactly one cell per entry in _columns, in that order.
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
        #endregion
        #region instance properties
        internal int AccessCount
        {
            get
            {
                return _accessCount;
            }
        }
        internal double GroomFactor
        {
            get
            {
                return _groomFactor;
            }
        }
        internal int Id
        {
            get
            {
                return (int)_data[_columns.IndexOf("id")];
            }
        }
        internal DateTime LastAccess
        {
            get
            {
                return _lastAccess;
            }
        }
        internal int Size
        {
            get
            {
                // Until the first decode this reports the encoded byte count; afterwards it
                // reports the decoded buffer size, and Dispose does not reset it.
                if (_size <= 0)
                {
                    return Stream.Length;
                }
                return _size;
            }
        }
        internal byte[] Stream
        {
            get
            {
                return (byte[])_data[_columns.IndexOf("stream")];
            }
        }
        #endregion
        #region non-public static fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;
        #endregion
        #region non-public static constructors
        //static initializer
        static PatternImage()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] { "id", "stream", "cached" });
        }
        #endregion
        #region non-public instance fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _accessCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FastBitmap _bitmap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _groomFactor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _lastAccess;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _size;
        #endregion
        #region non-public instance methods
        //actual implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            // Both the finalizer and Dispose release the cached bitmap, and the null check makes
            // repeated calls do nothing; a later GetBitmap decodes again.
            lock (this)
            {
                if (_bitmap != null)
                {
                    _bitmap.Dispose();
                    _bitmap = null;
                }
            }
        }
        #endregion
    }
}
