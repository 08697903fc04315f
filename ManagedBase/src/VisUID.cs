/*
 * Declares three classes without members and a helper that keeps one geodetic reference point in
 * static fields.
 */
namespace ManagedBase
{
    public class SettingsMap
    {
    }

    public class AssetUIDHelper
    {
    }

    public class EulerConversion
    {
    }

    public class CSConversionHelpers
    {
        public static double GeodeticReference_Lat;
        public static double GeodeticReference_Lng;
        public static double GeodeticReference_Alt;

        /// <summary>
        /// Replaces all three values at once; before any call, each field reads 0.
        /// </summary>
        public static void SetGeodeticReference(double lat, double lng, double alt)
        {
            CSConversionHelpers.GeodeticReference_Lat = lat;
            CSConversionHelpers.GeodeticReference_Lng = lng;
            CSConversionHelpers.GeodeticReference_Alt = alt;
        }
    }
}
