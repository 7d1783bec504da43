namespace ZentaTia
{
    /// <summary>
    /// IMF_IMAGE_VISIBLE_CAM2 is 4 and IMF_IMAGE_OVD is 5, so tImageBaseType cannot be cast here.
    /// </summary>
    public enum tImageManagerFeature
    {
        IMF_IMAGE_IR,
        IMF_IMAGE_VISIBLE,
        IMF_IMAGE_UV,
        IMF_IMAGE_COAXIAL,
        IMF_IMAGE_VISIBLE_CAM2,
        IMF_IMAGE_OVD,
        IMF_RAYDIRECTIONCONTROL,
        IMF_GLAREREDUCTION
    }
}
