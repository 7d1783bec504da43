namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the finger positions of fingerprints stored on a document chip.
    /// </summary>
    public enum ChipFingerPosition
    {
        /// <summary>
        /// Unknown finger position.
        /// </summary>
        Unknown,

        /// <summary>
        /// Left index finger.
        /// </summary>
        LeftIndexFinger,

        /// <summary>
        /// Left little finger.
        /// </summary>
        LeftLittleFinger,

        /// <summary>
        /// Left middle finger.
        /// </summary>
        LeftMiddleFinger,

        /// <summary>
        /// Left ring finger.
        /// </summary>
        LeftRingFinger,

        /// <summary>
        /// Left thumb.
        /// </summary>
        LeftThumb,

        /// <summary>
        /// Plain left four fingers.
        /// </summary>
        PlainLeftFourFingers,

        /// <summary>
        /// Plain left thumb.
        /// </summary>
        PlainLeftThumb,

        /// <summary>
        /// Plain right four fingers.
        /// </summary>
        PlainRightFourFingers,

        /// <summary>
        /// Plain right thumb.
        /// </summary>
        PlainRightThumb,

        /// <summary>
        /// Plain thumbs.
        /// </summary>
        PlainThumbs,

        /// <summary>
        /// Right index finger.
        /// </summary>
        RightIndexFinger,

        /// <summary>
        /// Right little finger.
        /// </summary>
        RightLittleFinger,

        /// <summary>
        /// Right middle finger.
        /// </summary>
        RightMiddleFinger,

        /// <summary>
        /// Right ring finger.
        /// </summary>
        RightRingFinger,

        /// <summary>
        /// Right thumb.
        /// </summary>
        RightThumb
    }
}
