namespace ELNONEX
{
    /// <summary>
    /// Names of the asset bundles the screens and sprites load from.
    /// </summary>
    public static class ConstAssetBundleName
    {
        public const string UI_PREFABS = "ui_prefabs";
        public const string UI_JOYSTICK = "ui_joystick";
    }
}
