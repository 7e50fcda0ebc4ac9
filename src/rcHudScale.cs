#if !SHOW_OGRE3D_ONLY
using System;

public class rcHudScale
{
    public enum HUDSize
    {
        Normal,
        Half,
        ThreeQuater,
        Double,
    }

    public static HUDSize useHUDSize = HUDSize.Normal;
    public static bool applyFadeChav = false;

}
#endif
