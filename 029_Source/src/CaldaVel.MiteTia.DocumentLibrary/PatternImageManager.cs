using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Common;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Manager for pattern images. It keeps a size-bounded cache that is groomed whenever a missing
    /// image is loaded by id.
    /// </summary>
    sealed class PatternImageManager : EntityManager<PatternImage>
    {
        #region public methods
        /// <summary>
        /// Method to add a <see cref="PatternImage"/>
        /// </summary>
        /// <param name="imageStream">
        /// An image <see cref="Stream"/> of the <see cref="PatternImage"/> to add
        /// </param>
        /// <returns>
        /// The added <see cref="PatternImage"/>
        /// </returns>
        public static PatternImage AddPatternImage(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException();
            }
            // The buffer is sized from Length, which a stream that cannot seek does not support.
            byte[] data = new byte[imageStream.Length];
            imageStream.Read(data, 0, data.Length);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("stream", data);
            // New images start uncached. SavePatternImageCache sets the flag later, based on how
            // often each image was accessed.
            parameters.Add("cached", false);
            return _this.AddObject(parameters, true);
        }
        /// <summary>
        /// Method to get the <see cref="PatternImage"/> with the specified id
        /// </summary>
        /// <param name="id">
        /// An <see cref="Int32"/> identifying the <see cref="PatternImage"/> to get
        /// </param>
        /// <returns>
        /// The <see cref="PatternImage"/> with the specified id
        /// </returns>
        public static PatternImage GetPatternImageById(int id)
        {
            lock (_this.Cache)
            {
                // On a cache hit the same instance is returned and no query runs.
                PatternImage image = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (image == null)
                {
                    // First throws when no row has this id. Grooming runs before the new image is
                    // added, so this call never removes the new image, and the cache can exceed
                    // the limit by that image's size.
                    image = _this.ExecuteCommand("select * from [PatternImage] where [id] = {0}", id).First();
					//Important to always groom ...
                    _this.GroomCache();
                    _this.Cache.Add(image);
                }
                return image;
            }
        }
        /// <summary>
        /// Method to load the cached <see cref="PatternImage"/> objects
        /// </summary>
        public static void LoadPatternImageCache()
        {
            lock (_this.Cache)
            {
                // These are the rows flagged by the last SavePatternImageCache.
                IEnumerable<PatternImage> list = _this.ExecuteCommand("select * from [PatternImage] where [cached] = 1");
                foreach (PatternImage item in list)
                {
                    // GetBitmap is called and its result is disposed at once, with the item added
                    // to the cache inside that block.
                    using (item.GetBitmap())
                    {
                        _this.Cache.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Method to save the cached <see cref="PatternImage"/> objects
        /// </summary>
        public static void SavePatternImageCache()
        {
            lock (_this.Cache)
            {
                // All flags are cleared first, and then only images accessed at least once are
                // flagged again. Cached entries with an AccessCount of 0 are not reloaded next
                // time.
                _this.ExecuteCommand("update [PatternImage] set [cached] = 0");
                foreach (PatternImage item in _this.Cache.Where(it => it.AccessCount > 0))
                {
                    _this.ExecuteCommand("update [PatternImage] set [cached] = 1 where [id] = {0}", item.Id);
                }
            }
        }
        #endregion
        #region non-public methods
        internal static void Unload()
        {
            lock (_this.Cache)
            {
                foreach (PatternImage item in _this.Cache)
                {
                    // Items are disposed before the cache is cleared. The Unload methods of the
                    // other managers shown only clear their cache.
                    item.Dispose();
                }
                _this.Cache.Clear();
            }
        }
        #endregion
        #region non-public constructors
        private PatternImageManager()
        {
            // Grooming trims the cache to 80% of the maximum. 5 * 1024 * 1024 = 5,242,880 in the
            // units of PatternImage.Size.
            _groomPercent = 80;
            _maxCacheSize = 5 * 1024 * 1024;
        }
        #endregion
        #region non-public static constructors
        /// <summary>
        /// static constructor
        /// </summary>
        static PatternImageManager()
        {
            _this = new PatternImageManager();
        }
        #endregion
        #region non-public static fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static PatternImageManager _this;
        #endregion
        #region non-public fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _groomPercent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _maxCacheSize;
        #endregion
        #region non-public methods
        private void GroomCache()
        {
            // The total is recomputed from the entries on every call, not tracked incrementally.
            int currSize = _this.Cache.Sum(it => it.Size);
            //if greater than max cache size, then start removing pattern images from the cache until reach groom %
            //remove the least valuable images based on access count and last access date. 
            if (_maxCacheSize > 0 && currSize > _maxCacheSize)
            {
                // Integer arithmetic: (5,242,880 * 80) / 100 = 4,194,304. The product 419,430,400
                // still fits in an int.
                int grommSize = ((_maxCacheSize * _groomPercent) / 100);
                Log.Debug("Grooming pattern image cache - {0} size ({1} max, {2} groom level)", currSize, _maxCacheSize, grommSize);
                // One timestamp is used for every entry, so the groom factors can be compared with
                // each other.
                DateTime dt = DateTime.Now;
                foreach (PatternImage it in _this.Cache)
                {
                    it.UpdateGroomFactor(dt);
                }
                // Entries with the highest GroomFactor are removed first. ToList takes a snapshot,
                // so removing items from Cache inside the loop does not break the enumeration.
                foreach (PatternImage item in _this.Cache.OrderByDescending(it => it.GroomFactor).ToList())
                {
                    // A target of zero stops the loop instead of emptying the cache.
                    if (grommSize == 0)
                    {
                        break;
                    }
                    if (currSize <= grommSize)
                    {
                        break;
                    }
                    currSize = currSize - item.Size;
                    _this.Cache.Remove(item);
                    // Evicted images are disposed, so any other reference to one of them now
                    // points to a disposed object.
                    item.Dispose();
                }
            }
        }
        #endregion
    }
}
