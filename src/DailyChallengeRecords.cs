/*
 * Keeps won daily-challenge days in memory as year/month/day triples, loaded from a JSON string in
 * Prefs when Instance is first read. HasRecord checks the list one entry at a time, AddRecord
 * appends only days not yet present, and OutputToPrefs turns the whole list back into JSON, so
 * additions stay in memory until it is called.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The days whose daily challenge has been won. Read once from Prefs "daily_challenge_record",
/// stored as {"array":[{"year":..,"month":..,"day":..}, ...]}; new records reach Prefs only
/// through OutputToPrefs.
/// </summary>
public class DailyChallengeRecords
{
    private static DailyChallengeRecords sInstance;

    /// <summary>
    /// Each entry is an int[3] in the order year, month, day; HasRecord and OutputToPrefs index it
    /// by that order.
    /// </summary>
    private List<int[]> mRecords = new List<int[]>();

    private DailyChallengeRecords()
    {
        JSONArray array = JSON.Parse(Prefs.Instance.GetString(Prefs.DAILY_CHALLENGE_RECORD))["array"].AsArray;
        for (int i = 0; i < array.Count; i++)
        {
            // Values are kept as read, with no check of their range.
            mRecords.Add(new int[] { array[i]["year"].AsInt, array[i]["month"].AsInt, array[i]["day"].AsInt });
        }
    }

    public static DailyChallengeRecords Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new DailyChallengeRecords();
            }
            return sInstance;
        }
    }

    public bool HasRecord(int year, int month, int day)
    {
        return mRecords.Exists(r => r[0] == year && r[1] == month && r[2] == day);
    }

    /// <summary>
    /// A day already recorded is not added twice.
    /// </summary>
    public void AddRecord(int year, int month, int day)
    {
        if (!HasRecord(year, month, day))
        {
            mRecords.Add(new int[] { year, month, day });
        }
    }

    public void OutputToPrefs()
    {
        JSONArray array = new JSONArray();
        foreach (int[] record in mRecords)
        {
            JSONObject each = new JSONObject();
            each["year"] = record[0];
            each["month"] = record[1];
            each["day"] = record[2];
            array.Add(each);
        }
        JSONObject root = new JSONObject();
        root["array"] = array;
        // Replaces the whole stored value with the full list.
        Prefs.Instance.SetString(Prefs.DAILY_CHALLENGE_RECORD, root.ToString());
    }
}
