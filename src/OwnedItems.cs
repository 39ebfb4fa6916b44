using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// How many of each item (theme, backdrop, card face, card back) the player owns, by item id; for
/// downloaded items the count holds the owned version. Read once from Prefs "owned_items", stored
/// as {"array":[{"id":..,"count":..}, ...]}; changes reach Prefs only through OutputToPrefs.
/// </summary>
public class OwnedItems
{
    private static OwnedItems sInstance;

    private Dictionary<int, int> mOwnedCounts = new Dictionary<int, int>();

    private OwnedItems()
    {
        JSONArray array = JSON.Parse(Prefs.Instance.GetString(Prefs.OWNED_ITEMS))["array"].AsArray;
        for (int i = 0; i < array.Count; i++)
        {
            mOwnedCounts[array[i]["id"].AsInt] = array[i]["count"].AsInt;
        }
    }

    public static OwnedItems GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new OwnedItems();
        }
        return sInstance;
    }

    /// <summary>
    /// 0 for an item never owned.
    /// </summary>
    public int GetOwnedCount(int id)
    {
        int count;
        return mOwnedCounts.TryGetValue(id, out count) ? count : 0;
    }

    public void SetOwnedCount(int id, int count)
    {
        mOwnedCounts[id] = count;
    }

    /// <summary>
    /// Writes all counts to Prefs with SetString, so the "owned_items" listeners hear of it.
    /// </summary>
    public void OutputToPrefs()
    {
        JSONArray array = new JSONArray();
        foreach (KeyValuePair<int, int> item in mOwnedCounts)
        {
            JSONObject each = new JSONObject();
            each["id"] = item.Key;
            each["count"] = item.Value;
            array.Add(each);
        }
        JSONObject root = new JSONObject();
        root["array"] = array;
        Prefs.Instance.SetString(Prefs.OWNED_ITEMS, root.ToString());
    }
}
