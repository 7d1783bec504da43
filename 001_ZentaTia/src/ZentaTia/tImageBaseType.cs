namespace ZentaTia
{
    /// <summary>
    /// IBT_OVD is 4 and IBT_VISIBLE_CAM2 is 5, the reverse of tImageManagerFeature.
    /// </summary>
    public enum tImageBaseType
    {
        IBT_IR,
        IBT_VISIBLE,
        IBT_UV,
        IBT_COAXIAL,
        IBT_OVD,
        IBT_VISIBLE_CAM2
    }
}
