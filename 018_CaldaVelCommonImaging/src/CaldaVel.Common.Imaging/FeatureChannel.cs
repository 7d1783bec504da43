/*
 * Pairs a ChannelType with raw bytes that GradientFeature reads two at a time as 16-bit values
 * divided by 10000.
 */
using System;

namespace CaldaVel.Common.Imaging
{
    public class FeatureChannel
    {
        private ChannelType _type;
        private byte[] _data;

        public FeatureChannel(ChannelType type, Byte[] data)
        {
            _type = type;
            _data = data;
        }

        public Byte[] Data
        {
            get { return _data; }
        }

        public ChannelType Type
        {
            get { return _type; }
        }
    }
}
