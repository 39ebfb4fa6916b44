/*
 * Turns Unity PlayerPrefs into a lazily created singleton that seeds defaults, stores typed values
 * and notifies listeners for each key. Creating the instance runs Init. Init writes a default only
 * for keys PlayerPrefs does not yet hold, migrates a few older values, and then builds the
 * listener table and subscribes a coin-total upload. After that, every SetInt, SetBool or
 * SetString writes the value, flushes PlayerPrefs to disk and then calls the listeners registered
 * for that key. Booleans are kept as the ints 1 and 0, and GetJson/SetJson store JSON objects as
 * strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// This class is a wrapper of unity PlayerPrefs.
/// We use it for saving and holding user's settings.
/// </summary>
public class Prefs
{
    /// <summary>
    /// Filled on the first read of Instance. The constructor is private, so Instance is the only
    /// way to obtain a Prefs.
    /// </summary>
    private static Prefs sInstance = null;

    // Extra prefs key
    public const string STORE_VERSION_BACKDROP = "store_version_backdrop";
    public const string STORE_VERSION_CARDFACE = "store_version_cardface";
    public const string STORE_VERSION_CARDBACK = "store_version_cardback";
    public const string STORE_VERSION_THEME = "store_version_theme";
    public const string DRAW_MODE = "draw_mode";
    public const string VEGAS = "vegas";
    public const string VEGAS_CUMULATIVE = "vegas_cumulative";
    public const string VEGAS_CUMULATIVE_SCORE = "vegas_cumulative_score";
    public const string AUTO_HINT = "auto_hint";
    public const string SOUND_EFFECT = "sound_effect";
    public const string HIGH_SCORE_STANDARD = "high_score_standard";
    public const string HIGH_SCORE_VEGAS = "high_score_vegas";
    public const string HIGH_SCORE_VEGAS_CUMULATIVE = "high_score_vegas_cumulative";
    public const string COIN = "coin";
    public const string SELECTED_BACKGROUND = "selected_background"; // No longer used.
    public const string SELECTED_THEME = "selected_theme";
    public const string OWNED_ITEMS = "owned_items";
    public const string GAME_COUNT = "game_count";
    public const string WIN_COUNT = "win_count";
    public const string GET_REWARD_COUNT_FREE = "get_reward_count_free";
    public const string GET_REWARD_COUNT_DAILY = "get_reward_count_daily";
    public const string GET_REWARD_TIME_LAST = "get_reward_time_last";
    public const string HAS_REDEEMED_NEW_BACKDROP = "has_redeem_new_backdrop";
    public const string UNSEEN_NEW_BACKDROP_COUNT = "unseen_new_backdrop_count";
    public const string UNSEEN_NEW_CARDFACE_COUNT = "unseen_new_cardface_count";
    public const string UNSEEN_NEW_CARDBACK_COUNT = "unseen_new_cardback_count";
    public const string UNSEEN_NEW_THEME_COUNT = "unseen_new_theme_count";
    public const string DAILY_CHALLENGE_RECORD = "daily_challenge_record";
    public const string TOTAL_WIN_TOKEN = "total_win_token";
    public const string VALID_WIN_TOKEN = "valid_win_token";
    public const string DAILY_CHALLENGE_CHEST_3 = "daily_chest_3";
    public const string DAILY_CHALLENGE_CHEST_5 = "daily_chest_5";
    public const string DAILY_CHALLENGE_CHEST_7 = "daily_chest_7";
    public const string START_GAME_TIME_LAST = "start_game_time_last";
    public const string ENTER_DAILY_CHALLENGE_TIME_LAST = "enter_daily_challenge_time_last";
    /// <summary>
    /// 0:右手模式   1：左手模式
    /// </summary>
    public const string LEFT_HAND_MODE = "left_hand_mode";
    /// <summary>
    /// 上次存储客户端版本号（未使用）
    /// </summary>
    public const string CLIENT_VERSION = "client_version";
    /// <summary>
    /// 互斥活动开关,用"|"分割开关名,例如(freegift|welcome)
    /// </summary>
    public const string ACTIVITY_MUTEX = "activity_mutexs";
    /// <summary>
    /// 运营 五星好评间隔时间(秒)
    /// </summary>
    public const string RATING_GUIDE_LAST_SHOW = "rating_guide_last_show";
    /// <summary>
    /// 运营 五星好评弹出次数
    /// </summary>
    public const string RATING_GUIDE_SHOW_COUNT = "rating_guide_show_count";
    [Obsolete]
    public const string INSTALL_TIME_ONLY_USED_IN_EDITOR = "install_time_used_in_editor";
    public const string UNDER_GDPR = "under_gdpr";
    public const string VIP_LV = "vip";
    public const string SUBS_PROMPT_TIME = "subs_pt";
    public const string LOGIN_TIME = "log_t";
    public const string GIFT_BOX_SHOWN = "gb_s";
    public const string INGAME_SCORE = "ingame_score";
    public const string INGAME_MOVECOUNT = "ingame_movecount";
    public const string INGAME_TIME = "ingame_time";
    public const string INGAME_SHOWBOX = "ingame_showbox";
    public const string INGAME_MAGICCOUNT = "ingame_magiccount";
    public const string INGAME_MAGICUSE = "ingame_magicuse";
    public const string INGAME_REVEAL_COUNT = "ingame_reveal_count";
    public const string INGAME_REVEAL_COLLECT = "ingame_reveal_collect";
    public const string INGAME_MAGIC_VIDEO = "magic_video";
    public const string ALLWINNING = "all_winning";
    public const string THREE_CARDS_COUNT_WIN = "three_cards_count_win";
    public const string THREE_CARDS_COUNT_ALL = "three_cards_count_all";
    public const string ONE_CARD_COUNT_WIN = "one_card_count_win";
    public const string ONE_CARD_COUNT_ALL = "one_card_count_all";
    public const string ALL_PLAY_COUNT = "all_play_count";
    //积分成绩
    public const string WIN_STEAL_COUNT = "win_steal_count";
    public const string WIN_STEAL_COUNT_BEST = "win_steal_count_best";
    public const string CUR_DRAW_MODE = "cur_draw_mode";
    public const string ONE_CARD_BEST_SCORE = "one_card_best_score";
    public const string ONE_CARD_FEWEST_MOVES = "one_card_fewest_moves";
    public const string ONE_CARD_SHORTEST_TIME = "one_card_shortest_time";
    public const string THREE_CARDS_BEST_SCORE = "three_cards_best_score";
    public const string THREE_CARDS_FEWEST_MOVES = "three_cards_fewest_moves";
    public const string THREE_CARDS_SHORTEST_TIME = "three_cards_shortest_time";
    public const string ONE_CARD_TIME_PLAYED = "one_card_time_played";
    public const string THREE_CARDS_TIME_PLAYED = "three_cards_time_played";
    public const string MY_AVATAR = "my_avatar";
    public const string MY_NAME = "my_name";
    public const string GAME_IS_END = "game_is_end";
    public const string KEY_DOWNLOADED_ASSET_NEWEST = "local_asset_newest";
    public const string THEME_ONLINE_VERSION = "theme_online_version";//在线theme版本

    /// <summary>
    /// Init seeds the fewest-moves and shortest-time keys for both draw modes with this value
    /// instead of 0.
    /// </summary>
    public const int MAXNUM = 99999;

    private Prefs()
    {
        // Init runs inside the constructor, before Instance has stored the object. Nothing Init
        // calls may read Prefs.Instance, which is still null here and would build a second object.
        // The setter fields below are initialized before this body runs, so Init can already use
        // them.
        Init();
    }

    public static Prefs Instance
    {
        get
        {
            if (null == sInstance)
            {
                sInstance = new Prefs();
            }
            return sInstance;
        }
    }

    // 暂时没地方用
    void SetPreviousValues1()
    {
        SetInt(DRAW_MODE, 1);
        SetBool(VEGAS, false);
        SetBool(VEGAS_CUMULATIVE, false);
        SetInt(VEGAS_CUMULATIVE_SCORE, 0);
        SetBool(AUTO_HINT, false);
        SetBool(SOUND_EFFECT, true);
        SetInt(GAME_COUNT, 0);
        SetInt(COIN, Prefs.MAXNUM);
        SetInt(SELECTED_BACKGROUND, 10006);
        SetInt(WIN_COUNT, 0);
        SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        SetInt(GET_REWARD_COUNT_FREE, 0);
        SetInt(GET_REWARD_COUNT_DAILY, 0);
        SetString(GET_REWARD_TIME_LAST, "-1");
    }

    // 暂时没地方用
    void SetPreviousValues2()
    {
        SetInt(DRAW_MODE, 1);
        SetBool(VEGAS, false);
        SetBool(VEGAS_CUMULATIVE, false);
        SetInt(VEGAS_CUMULATIVE_SCORE, 0);
        SetBool(AUTO_HINT, false);
        SetBool(SOUND_EFFECT, true);
        SetInt(GAME_COUNT, 0);
        SetInt(COIN, 0);
        SetInt(SELECTED_THEME, 90002);
        SetString(OWNED_ITEMS, "{\"array\":[{\"id\":10000, \"count\":1}, {\"id\":90000, \"count\":1}, {\"id\":90002, \"count\":1}, {\"id\":90006, \"count\":1}]}");
        SetInt(WIN_COUNT, 0);
        SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        SetInt(GET_REWARD_COUNT_FREE, 0);
        SetInt(GET_REWARD_COUNT_DAILY, 0);
        SetString(GET_REWARD_TIME_LAST, "-1");
        SetString(Prefs.DAILY_CHALLENGE_RECORD, "{\"array\":[]}");
        SetInt(Prefs.TOTAL_WIN_TOKEN, 2);
        SetInt(Prefs.VALID_WIN_TOKEN, 2);
        SetInt(Prefs.DAILY_CHALLENGE_CHEST_3, 0);
        SetInt(Prefs.DAILY_CHALLENGE_CHEST_5, 0);
        SetInt(Prefs.DAILY_CHALLENGE_CHEST_7, 0);
        SetString(Prefs.START_GAME_TIME_LAST, "0-00-00");
        SetString(Prefs.ENTER_DAILY_CHALLENGE_TIME_LAST, "0-00-00");
    }

	/// <summary>
	/// These delegates hold the raw PlayerPrefs writes. SetDefaultValue calls them directly, so
	/// defaults skip Save and listeners. SetInt, SetBool and SetString wrap the same writes with
	/// both.
	/// </summary>
	System.Action<string,int> intSetter = PlayerPrefs.SetInt;
	System.Action<string,string> stringSetter = PlayerPrefs.SetString;
	/// <summary>
	/// true is stored as 1 and false as 0, which matches GetBool, where only 1 reads as true.
	/// </summary>
	System.Action<string,bool> boolSetter = (key,value) => PlayerPrefs.SetInt(key, value? 1 : 0);

    void Init()
    {
        // Each call writes only when the key is missing, so values a player has already changed
        // survive every launch, and a fresh install gets this whole set at once.
        SetDefaultValue<int>(DRAW_MODE, 1, intSetter);
		SetDefaultValue<bool>(VEGAS, false, boolSetter);
		SetDefaultValue<bool>(VEGAS_CUMULATIVE, false, boolSetter);
        SetDefaultValue<int>(VEGAS_CUMULATIVE_SCORE, 0, intSetter);
		SetDefaultValue<bool>(AUTO_HINT, false, boolSetter);
		SetDefaultValue<bool>(SOUND_EFFECT, true, boolSetter);
        SetDefaultValue<int>(GAME_COUNT, 0, intSetter);
        SetDefaultValue<int>(COIN, 0, intSetter);
        SetDefaultValue<int>(SELECTED_THEME, 1000000, intSetter);
        // OWNED_ITEMS holds an object with an "array" of id/count entries. The default lists the
        // same id as the SELECTED_THEME default, with count 1.
        SetDefaultValue<string>(OWNED_ITEMS, "{\"array\":[{\"id\":1000000, \"count\":1}]}", stringSetter);
        SetDefaultValue<int>(WIN_COUNT, 0, intSetter);
		SetDefaultValue<bool>(HAS_REDEEMED_NEW_BACKDROP, false, boolSetter);
        SetDefaultValue<int>(GET_REWARD_COUNT_FREE, 0, intSetter);
        SetDefaultValue<int>(GET_REWARD_COUNT_DAILY, 0, intSetter);
        SetDefaultValue<string>(GET_REWARD_TIME_LAST, "-1", stringSetter);
        SetDefaultValue<string>(Prefs.DAILY_CHALLENGE_RECORD, "{\"array\":[]}", stringSetter);
        SetDefaultValue<int>(Prefs.TOTAL_WIN_TOKEN, 0, intSetter);
        SetDefaultValue<int>(Prefs.VALID_WIN_TOKEN, 0, intSetter);
        SetDefaultValue<int>(Prefs.DAILY_CHALLENGE_CHEST_3, 0, intSetter);
        SetDefaultValue<int>(Prefs.DAILY_CHALLENGE_CHEST_5, 0, intSetter);
        SetDefaultValue<int>(Prefs.DAILY_CHALLENGE_CHEST_7, 0, intSetter);
        SetDefaultValue<string>(Prefs.START_GAME_TIME_LAST, "0-00-00", stringSetter);
        SetDefaultValue<string>(Prefs.ENTER_DAILY_CHALLENGE_TIME_LAST, "0-00-00", stringSetter);
        SetDefaultValue<int>(Prefs.STORE_VERSION_BACKDROP, 0, intSetter);
        SetDefaultValue<int>(Prefs.STORE_VERSION_CARDFACE, 0, intSetter);
        SetDefaultValue<int>(Prefs.STORE_VERSION_CARDBACK, 0, intSetter);
        SetDefaultValue<int>(Prefs.STORE_VERSION_THEME, 0, intSetter);
        SetDefaultValue<bool>(Prefs.LEFT_HAND_MODE, false, boolSetter);
        SetDefaultValue<int>(Prefs.CLIENT_VERSION, 0, intSetter);
        SetDefaultValue<string>(Prefs.ACTIVITY_MUTEX, string.Empty, stringSetter);
        SetDefaultValue<bool>(Prefs.UNDER_GDPR, false, boolSetter);
        SetDefaultValue<int>(Prefs.VIP_LV, 0, intSetter);
        SetDefaultValue<string>(Prefs.SUBS_PROMPT_TIME, string.Empty, stringSetter);
        SetDefaultValue<int>(Prefs.LOGIN_TIME, -1, intSetter);
        SetDefaultValue<bool>(Prefs.GIFT_BOX_SHOWN, false, boolSetter);

        SetDefaultValue<int>(INGAME_SCORE, 0, intSetter);
        SetDefaultValue<int>(INGAME_MOVECOUNT, 0, intSetter);
        SetDefaultValue<int>(INGAME_TIME, 0, intSetter);
        SetDefaultValue<bool>(INGAME_SHOWBOX, false, boolSetter);
        SetDefaultValue<int>(INGAME_MAGICCOUNT, 0, intSetter);
        SetDefaultValue<bool>(INGAME_MAGICUSE, false, boolSetter);
        SetDefaultValue<int>(INGAME_REVEAL_COUNT, 0, intSetter);
        SetDefaultValue<int>(INGAME_REVEAL_COLLECT, 0, intSetter);
        SetDefaultValue<int>(INGAME_MAGIC_VIDEO, 0, intSetter);
        SetDefaultValue<bool>(ALLWINNING, false, boolSetter);
        SetDefaultValue<int>(THREE_CARDS_COUNT_WIN, 0, intSetter);
        SetDefaultValue<int>(THREE_CARDS_COUNT_ALL, 0, intSetter);
        SetDefaultValue<int>(ONE_CARD_COUNT_WIN, 0, intSetter);
        SetDefaultValue<int>(ONE_CARD_COUNT_ALL, 0, intSetter);
        SetDefaultValue<int>(ALL_PLAY_COUNT, 0, intSetter);
        SetDefaultValue<int>(WIN_STEAL_COUNT, 0, intSetter);
        SetDefaultValue<int>(WIN_STEAL_COUNT_BEST, 0, intSetter);

        SetDefaultValue<int>(CUR_DRAW_MODE, 0, intSetter);

        SetDefaultValue<int>(ONE_CARD_BEST_SCORE, 0, intSetter);
        // Best-score and time-played keys start at 0, while fewest-moves and shortest-time keys
        // start at MAXNUM.
        SetDefaultValue<int>(ONE_CARD_FEWEST_MOVES, MAXNUM, intSetter);
        SetDefaultValue<int>(ONE_CARD_SHORTEST_TIME, MAXNUM, intSetter);
        SetDefaultValue<int>(ONE_CARD_TIME_PLAYED, 0, intSetter);
        SetDefaultValue<int>(THREE_CARDS_BEST_SCORE, 0, intSetter);
        SetDefaultValue<int>(THREE_CARDS_FEWEST_MOVES, MAXNUM, intSetter);
        SetDefaultValue<int>(THREE_CARDS_SHORTEST_TIME, MAXNUM, intSetter);
        SetDefaultValue<int>(THREE_CARDS_TIME_PLAYED, 0, intSetter);
        SetDefaultValue<int>(MY_AVATAR, 0, intSetter);
        SetDefaultValue<string>(MY_NAME, "Player", stringSetter);

        SetDefaultValue<bool>(GAME_IS_END, false, boolSetter);
        // This key keeps its list under "arr", not the "array" name used by OWNED_ITEMS and
        // DAILY_CHALLENGE_RECORD.
        SetDefaultValue<string>(KEY_DOWNLOADED_ASSET_NEWEST, "{\"arr\":[]}", stringSetter);
        SetDefaultValue<int>(THEME_ONLINE_VERSION, 1, intSetter);

        //new version add   	
        if (GetBool(HAS_REDEEMED_NEW_BACKDROP))
        {
            // When HAS_REDEEMED_NEW_BACKDROP is true, the unseen-backdrop count is seeded with 1,
            // but only if that count key is still absent. The flag is then cleared, so later
            // launches take the else branch unless the flag is set true again. The else branch
            // does nothing once the count key exists.
            SetDefaultValue<int>(UNSEEN_NEW_BACKDROP_COUNT, 1, intSetter);
            // SetBool calls Save and OnValueChange here, but listeners is still null at this point
            // in Init, so no callback runs.
            SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        }
        else
        {
            SetDefaultValue<int>(UNSEEN_NEW_BACKDROP_COUNT, 0, intSetter);
        }

        SetDefaultValue<int>(UNSEEN_NEW_CARDBACK_COUNT, 0, intSetter);
        SetDefaultValue<int>(UNSEEN_NEW_CARDFACE_COUNT, 0, intSetter);
        // Both rating-guide values are copied from AppUtils.GetSharedPreferences only when
        // PlayerPrefs lacks them, with 0 as the fallback. The last-show value is read under the
        // separate name "rating_guide_last_time_show".
        if (!ContainsKey(RATING_GUIDE_SHOW_COUNT))
        {
            SetInt(RATING_GUIDE_SHOW_COUNT, AppUtils.GetSharedPreferences(RATING_GUIDE_SHOW_COUNT, 0));
        }
        if (!ContainsKey(RATING_GUIDE_LAST_SHOW))
        {
            SetInt(RATING_GUIDE_LAST_SHOW, AppUtils.GetSharedPreferences("rating_guide_last_time_show", 0));
        }
        // The table is created only after every default and migration write, so those writes reach
        // OnValueChange with listeners null and notify no one. AddOnValueChangeListener and
        // RemoveOnValueChangeListener read it without a null check, so they depend on Init having
        // finished.
        listeners = new Dictionary<string, List<Action<string>>>();
        // From here on, every SetInt or SetString on COIN uploads the stored total through
        // AppUtils.Upload101WithEntrance. This happens after Save, so GetInt already returns the
        // new value.
        this.AddOnValueChangeListener(COIN,(key)=>{
            AppUtils.Upload101WithEntrance("solitaire_coin_total",GetInt(COIN).ToString(),string.Empty);
        });
    }

    public bool ContainsKey(string key)
    {
        // Reports only whether the key exists; a key stored with 0 or an empty string still counts
        // as present.
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// Prefs中的值在debug模式下被修改重启游戏恢复原始值,
    /// 在此类中提供此方法使默认值setter无效,
    /// 直接删除缓存键值对可达到目的(如IS_FIRST方法)
    /// </summary>
    public void RemoveKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// only call this method before Prefs's instance initialized
    /// </summary>
    private void SetDefaultValue<T>(string key, T value, Action<string,T> setter){
        // When forceSetDefault is true the default overwrites any stored value; otherwise only
        // absent keys are written. No Save and no listener call happen here.
        if( forceSetDefault || ! PlayerPrefs.HasKey(key)){
            setter(key, value);
        }
    }

    public void SetInt(string key, int value)
    {
		// The order is write, flush, notify. Listeners run after Save, so reading the key inside a
		// callback returns the new value. They are also called when the value written equals the
		// old one.
		intSetter (key, value);
        Save();
        OnValueChange(key);
    }

    public int GetInt(string key)
    {
        // PlayerPrefs returns 0 for a missing key.
        return PlayerPrefs.GetInt(key);
    }

    public void SetBool(string key, bool value)
    {
		boolSetter (key, value);
        Save();
        OnValueChange(key);
    }

    public bool GetBool(string key)
    {
        // Any stored int other than 1 reads as false, including the 0 that PlayerPrefs returns for
        // a missing key.
        int value = PlayerPrefs.GetInt(key);
        return value == 1;
    }

    public string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public JSONObject GetJson(string key)
    {
        // A missing key is parsed as an empty object.
        string data = PlayerPrefs.GetString(key, "{}");
        return JSON.Parse(data).AsObject;
    }

    public void SetJson(string key, JSONObject JSON)
    {
        // Unlike SetInt, SetBool and SetString, this writes without calling Save or OnValueChange,
        // so no listener for the key is told of the change.
        PlayerPrefs.SetString(key, JSON.ToString());
    }

    public void SetString(string key, string value)
    {
		stringSetter (key, value);
        Save();
        OnValueChange(key);
    }

    /// <summary>
    /// Read only by SetDefaultValue; while it is false, defaults never replace stored values.
    /// </summary>
    private bool forceSetDefault = false;

    #region On value change callback
    private Dictionary<string, List<Action<string>>> listeners;

    private void OnValueChange(string key)
    {
        // The null check covers writes made during Init, before the table exists.
        if (listeners != null)
        {
            List<Action<string>> callbacks = null;
            if (listeners.TryGetValue(key, out callbacks))
            {
                // Callbacks run in the order they were added. Because this is a foreach over the
                // list, a callback must not add or remove a listener for the same key while it
                // runs, or the list enumerator throws InvalidOperationException.
                foreach (var cb in callbacks)
                {
                    cb(key);
                }
            }
        }
    }

    public void AddOnValueChangeListener(string key, Action<string> listener)
    {
        List<Action<string>> callbacks = null;
        // The same delegate can be added more than once and is then called once per entry on each
        // change.
        if (!listeners.TryGetValue(key, out callbacks))
        {
            callbacks = new List<Action<string>>();
            callbacks.Add(listener);
            listeners.Add(key, callbacks);
        }
        else
        {
            callbacks.Add(listener);
            listeners[key] = callbacks;
        }
    }

    public void RemoveOnValueChangeListener(string key, Action<string> listener)
    {
        List<Action<string>> callbacks = null;
        if (listeners.TryGetValue(key, out callbacks))
        {
            // List.Remove drops only the first matching entry, so a listener added twice must be
            // removed twice. An emptied list stays in the table, and an unknown key is ignored.
            callbacks.Remove(listener);
            listeners[key] = callbacks;
        }
    }
    #endregion

    #region Additional Methods
    public ScoringMethod GetScoringMethod()
    {
        // VEGAS_CUMULATIVE is consulted only when VEGAS is true. For example, VEGAS false with
        // VEGAS_CUMULATIVE true still yields STANDARD.
        if (GetBool(VEGAS))
        {
            return GetBool(Prefs.VEGAS_CUMULATIVE)
                ? ScoringMethod.VEGAS_CUMULATIVE
                : ScoringMethod.VEGAS;
        }
        else
        {
            return ScoringMethod.STANDARD;
        }
    }

    public static string GetBestScoreKey(ScoringMethod scoringMethod)
    {
        // A value outside the three cases returns this empty string. The three high-score keys get
        // no default in Init, so GetInt on them returns 0 until a score is written.
        string bestScoreKey = string.Empty;
        switch (scoringMethod)
        {
            case ScoringMethod.STANDARD:
                bestScoreKey = Prefs.HIGH_SCORE_STANDARD;
                break;
            case ScoringMethod.VEGAS:
                bestScoreKey = Prefs.HIGH_SCORE_VEGAS;
                break;
            case ScoringMethod.VEGAS_CUMULATIVE:
                bestScoreKey = Prefs.HIGH_SCORE_VEGAS_CUMULATIVE;
                break;
        }

        return bestScoreKey;
    }
    #endregion

    /// <summary>
    /// Due to performance’s consideration, you can call this method
    /// only when you want to save the data. 
    /// </summary>
    public void Save()
    {
        // SetInt, SetBool and SetString already call this, so each of those writes is flushed to
        // disk immediately.
        PlayerPrefs.Save();
    }

}
