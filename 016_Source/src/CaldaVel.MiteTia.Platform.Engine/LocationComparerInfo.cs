/*
 * Holds the two regions and the X and Y distance bounds that LocationComparer checks, read once
 * from a setting collection in the constructor and exposed read-only.
 */
using System.Drawing;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using Region = CaldaVel.MiteTia.DocumentLibrary.Region;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Represents the info used by a <see cref="LocationComparer"/>.
    /// </summary>
    internal sealed class LocationComparerInfo
    {
        #region Constructors

        /// <summary>
        /// With null settings nothing is read: both regions stay null and all four bounds stay 0,
        /// so only a zero distance on both axes could pass.
        /// </summary>
        public LocationComparerInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                _region1 = settings.Get<Region>("region1");
                _region2 = settings.Get<Region>("region2");
                _minimumDistanceX = settings.Get<double>("minimumDistanceX");
                _maximumDistanceX = settings.Get<double>("maximumDistanceX");
                _minimumDistanceY = settings.Get<double>("minimumDistanceY");
                _maximumDistanceY = settings.Get<double>("maximumDistanceY");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reference region: LocationComparer measures Region2's position relative to it, and each
        /// region's processor settings drive its pattern match.
        /// </summary>
        public Region Region1
        {
            get
            {
                return _region1;
            }
        }

        public Region Region2
        {
            get
            {
                return _region2;
            }
        }

        /// <summary>
        /// The bounds are in the same unit as LocationComparer's pixel-over-resolution distances. A
        /// negative minimum allows region 2 to lie left of region 1.
        /// </summary>
        public double MinimumDistanceX
        {
            get
            {
                return _minimumDistanceX;
            }
        }

        public double MaximumDistanceX
        {
            get
            {
                return _maximumDistanceX;
            }
        }

        public double MinimumDistanceY
        {
            get
            {
                return _minimumDistanceY;
            }
        }

        public double MaximumDistanceY
        {
            get
            {
                return _maximumDistanceY;
            }
        }

        #endregion

        #region Fields

        private Region _region1;
        private Region _region2;
        private double _minimumDistanceX;
        private double _maximumDistanceX;
        private double _minimumDistanceY;
        private double _maximumDistanceY;

        #endregion
    }
}
