/*
 * Adds and finds Pattern rows through one shared PatternManager instance. Id lookups check the
 * Cache under its lock, and Unload clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class PatternManager : EntityManager<Pattern>
    {
        #region Static Fields

        private static readonly PatternManager _this;

        #endregion

        #region Static Constructors

        static PatternManager()
        {
            _this = new PatternManager();
        }

        #endregion

        #region Constructors

        private PatternManager()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// The pattern takes its document's id as its own id, so a document has at most one pattern
        /// row, and GetPatternById uses the document's id.
        /// </summary>
        public static Pattern AddPattern(Document document, int rows, int cols, double matchThreshold)
        {
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("id", document.Id);
            parameters.Add("rows", rows);
            parameters.Add("cols", cols);
            parameters.Add("match_threshold", matchThreshold);

            return _this.AddObject(parameters);
        }

        public static Pattern GetPatternById(int id)
        {
            lock (_this.Cache)
            {
                var value = _this.Cache.FirstOrDefault(it => it.Id == id);

                if (value != null)
                {
                    return value;
                }

                // First throws InvalidOperationException when no Pattern row has this id.
                return _this.ExecuteCommand("select * from [Pattern] where [id] = {0}", id).First();
            }
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }

        #endregion
    }
}
