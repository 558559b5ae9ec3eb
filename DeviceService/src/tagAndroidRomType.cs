/*
 * ROM families counting up from NONE at -1, so XIAOMI is 0, SAMSUNG 14 and COUNT 18, the number of
 * members from XIAOMI to UNKNOW. GetAndroidRomType returns only SAMSUNG, HUAWEI, VIVO or XIAOMI.
 */
namespace DeviceService
{
    public enum tagAndroidRomType
    {
        TAG_ANDROID_ROM_TYPE_NONE = -1,
        TAG_ANDROID_ROM_TYPE_XIAOMI,
        TAG_ANDROID_ROM_TYPE_MEIZU,
        TAG_ANDROID_ROM_TYPE_HUAWEI,
        TAG_ANDROID_ROM_TYPE_OPPO,
        TAG_ANDROID_ROM_TYPE_VIVO,
        TAG_ANDROID_ROM_TYPE_SMARTISAN,
        TAG_ANDROID_ROM_TYPE_LG,
        TAG_ANDROID_ROM_TYPE_HTC,
        TAG_ANDROID_ROM_TYPE_GIONEE,
        TAG_ANDROID_ROM_TYPE_360OS,
        TAG_ANDROID_ROM_TYPE_NUBIA,
        TAG_ANDROID_ROM_TYPE_ONEPLUS,
        TAG_ANDROID_ROM_TYPE_YUNOS,
        TAG_ANDROID_ROM_TYPE_COOLPAD,
        TAG_ANDROID_ROM_TYPE_SAMSUNG,
        TAG_ANDROID_ROM_TYPE_SONY,
        TAG_ANDROID_ROM_TYPE_LENOVO,
        TAG_ANDROID_ROM_TYPE_UNKNOW,
        TAG_ANDROID_ROM_TYPE_COUNT
    };
}
