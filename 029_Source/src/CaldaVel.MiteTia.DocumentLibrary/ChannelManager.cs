using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using System.Diagnostics;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// ChannelManager is the <see cref="EntityManager{T}"/> for <see cref="Channel"/> objects stored on a local database
    /// </summary>
    sealed class ChannelManager : EntityManager<Channel>
    {
        /// <summary>
        /// Method to create a <see cref="Channel"/>
        /// </summary>
        /// <param name="feature">
        /// The <see cref="Feature"/> that owns the <see cref="Channel"/> to create
        /// </param>
        /// <param name="channelType">
        /// A <see cref="ChannelType"/> that is the type of the <see cref="Channel"/> to create
        /// </param>
        /// <param name="channelData">
        /// The data of the <see cref="Channel"/> to create
        /// </param>
        /// <returns>
        /// The created <see cref="Channel"/>
        /// </returns>
        public static Channel CreateChannel(Feature feature, ChannelType channelType, byte[] channelData)
        {
            // Only the feature is checked. A null channelData is passed through as given.
            if (feature == null)
            {
                throw new ArgumentNullException();
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The keys use the Channel column names. No id is given, and the returned Channel is
            // whatever AddObject produces.
            parameters.Add("feature_id", feature.Id);
            parameters.Add("type", channelType);
            parameters.Add("data", channelData);
            return _this.AddObject(parameters, true);
        }
        /// <summary>
        /// Method to get the <see cref="Channel"/> objects of the <see cref="Feature"/> with the specified id
        /// </summary>
        /// <param name="featureId">
        /// An <see cref="Int32"/> identifying the <see cref="Feature"/> to get the <see cref="Channel"/> objects of
        /// </param>
        /// <returns>
        /// The <see cref="Channel"/> objects of the <see cref="Feature"/> with the specified id
        /// </returns>
        public static IEnumerable<Channel> GetChannelsByFeatureId(int featureId)
        {
            // The feature id is passed to ExecuteCommand as an argument to the format text, not
            // joined into the string here.
            return _this.ExecuteCommand("select * from [Channel] where [feature_id] = {0}", featureId);
        }
        //internal
        internal static void Unload()
        {
            // The clear runs under the cache lock, so it cannot overlap another block that holds
            // the same lock.
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }
        private ChannelManager()
        {
        }
        /// <summary>
        /// static constructor
        /// </summary>
        static ChannelManager()
        {
            // A single instance is created once by the type initializer, and every static method
            // works through it.
            _this = new ChannelManager();
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ChannelManager _this;
    }
}
