/*
 * Fixed product identifiers, the database version, the store page, and the item and software IDs,
 * each returned as a constant from a read-only static property.
 */
namespace TalsaRo.Core.Helpers
{
    public static class TalsaRoConst
    {
        public static string PRODUCT_ID
        {
            get { return "PRODUCT_ID_PLACEHOLDER"; }
        }

        public static string PRODUCT_INIT
        {
            get { return "ULT"; }
        }

        public static decimal DB_VER
        {
            // A decimal literal, so version comparisons are exact.
            get { return 1.15m; }
        }

        public static string ProductPageUrl
        {
            get
            {
                return "market://details?id=com.mitevel.ult";
            }
        }

        public static int ITEM_ID
        {
            get { return 429; }
        }

        public static string SOFTWARE_ID
        {
            get { return "0000-0000-0000-0000"; }
        }
    }
}
