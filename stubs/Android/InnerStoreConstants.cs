// Stands in for com.jalmedex.card.store.InnerStoreConstants, the host's theme store constants:
// store types, list indexes, store and sub-store ids and the request header (values from the host
// settings, "store" and "phead").
namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.store.InnerStoreConstants")]
    public class InnerStoreConstants
    {
        public static int STORE_TYPE_THEME
        {
            get { return HostSettings.GetInt("store.STORE_TYPE_THEME", 1); }
        }

        public static int STORE_TYPE_BACKGOUND
        {
            get { return HostSettings.GetInt("store.STORE_TYPE_BACKGOUND", 2); }
        }

        public static int STORE_TYPE_CARDBACK
        {
            get { return HostSettings.GetInt("store.STORE_TYPE_CARDBACK", 3); }
        }

        public static int STORE_TYPE_CARDFACE
        {
            get { return HostSettings.GetInt("store.STORE_TYPE_CARDFACE", 4); }
        }

        public static int INDEX_LIST_ALL
        {
            get { return HostSettings.GetInt("store.INDEX_LIST_ALL", 0); }
        }

        public static int INDEX_LIST_HOT
        {
            get { return HostSettings.GetInt("store.INDEX_LIST_HOT", 1); }
        }

        public static int INDEX_LIST_NEW
        {
            get { return HostSettings.GetInt("store.INDEX_LIST_NEW", 2); }
        }

        /// <summary>
        /// The store (module) id of a store type, null for an unknown type.
        /// </summary>
        public static string getStoreId(int storeType)
        {
            return HostSettings.GetString("store.storeIds." + storeType, null);
        }

        /// <summary>
        /// The sub-store id of a list (all / hot / new) of a store, null when the store has no such
        /// list.
        /// </summary>
        public static string getSubStoreId(string storeId, int listIndex)
        {
            return HostSettings.GetString("store.subStoreIds." + storeId + "." + listIndex, null);
        }

        /// <summary>
        /// The request header (JSON text) the game adds to its store requests.
        /// </summary>
        public static string getPHead()
        {
            return HostSettings.GetString("phead", "{}");
        }
    }
}
