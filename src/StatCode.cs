/// <summary>
/// Event names, tab values and entrance codes for the statistics uploads. The strings are sent
/// verbatim, so renaming a value changes the reported data.
/// </summary>
public class StatCode
{
    public const string OPEN_GAME = "solitaire_game_open";
    public const string START_GAME = "solitaire_game_begin";
    public const string WIN_GAME_SCORE = "solitaire_game_win";
    public const string FAIL_GAME = "solitaire_game_fail";
    public const string CLICK_MAGIC_STICK = "solitaire_magic_click";
    public const string TOGGLE_SOUND_EFFECT = "solitaire_soundeffect";
    public const string TOGGLE_AUTO_HINT = "solitaire_autohint";
    public const string USE_MAGIC_STICK = "solitaire_magic_use";
    public const string WIN_GAME_TIME = "solitaire_win_time";
    public const string WIN_GAME_MOVE = "solitaire_win_move";
    public const string WIN_GAME_NO_MAGIC = "solitaire_win_cards";
    public const string HINT = "solitaire_hint";
    public const string UNDO = "solitaire_undo";
    public const string REPLAY = "solitaire_game_replay";
    public const string CLICK_PAY = "solitaire_pay_click";
    public const string BUY_PAY = "solitaire_pay_buy";
    public const string POINT_CLICK_SUCCEED = "solitaire_point_enter";
    public const string POINT_CLICK_FAIL = "solitaire_point_fail";
    public const string POINT_BUY = "solitaire_point_buy";
    public const string POINT_SHOW = "solitaire_point_show";
    public const string COINS_SHOW = "solitaire_coin";
    public const string REWARDED_VIDEO_READY = "solitaire_video_ready";
    public const string REWARDED_VIDEO_SHOW = "solitaire_video_start";
    public const string BACKDROP_UNLOCK = "solitaire_background_unlock";
    public const string BACKDROP_USE = "solitaire_background_use";
    public const string BACKDROP_REFRESH = "solitaire_theme_refresh";
    public const string CARDBACK_UNLOCK = "solitaire_cardback_unlock";
    public const string CARDBACK_USE = "solitaire_cardback_use";
    public const string CARDFACE_UNLOCK = "solitaire_cardface_unlock";
    public const string CARDFACE_USE = "solitaire_cardface_use";
    public const string THEME_UNLOCK = "solitaire_theme_unlock";
    public const string THEME_USE = "solitaire_theme_use";
    public const string CLICK_BOTTOM_MENU = "solitaire_bottom_click";
    public const string CHEST_REWARD = "solitaire_reward";
    public const string SHOW_WING_BOX = "solitaire_flybox_show";
    public const string CLICK_WING_BOX = "solitaire_flybox_click";
    public const string END_PRESET_GAME = "solitaire_newplayer_round";
    public const string DAILY_CHALLENGE_ENTER = "solitaire_daily_enter";
    public const string DAILY_CHALLENGE_REWARD = "solitaire_daily_reward";
    public const string DAILY_BUBBLE_SHOW = "solitaire_bubbles_show";
    public const string DIALOG_GAME_EVENT_PACK_SHOW = "solitaire_eventgift_show";
    public const string COINS_BALANCE_CHANGE_SRC = "solitaire_coin_change";
    public const string COINS_BALANCE_CHANGE_DST = "solitaire_coin_total";
    public const string REQUEST_REWARDED_VIDEO_MANUALLY = "solitaire_video_request"; //手动向服务器请求激励视频
    public const string REWARDED_VIDEO_NO_NETWORK = "solitaire_video_nonetwork"; //用户没有联网播放不了激励视频
    public const string SHOW_RATING_DIALOG = "solitaire_rate_show";
    public const string SHOW_FEEDBACK_DIALOG = "solitaire_feedback_show";
    public const string SHOW_STAR_DIALOG = "solitaire_star_show"; //星星评价框
    public const string JUMP_GP = "solitaire_star_gp"; //点击跳转谷歌商店
    public const string SEND_FEEDBACK = "solitaire_feedback_send"; //提交评价
    
    public const string NEW_GAME_TIME = "new_game_time";//新玩家游戏时长
    public const string DAILY_REWARD_GET = "solitaire_dailyreward_get";//每日签到
    public const string GAME_GIFT_SHOW = "solitaire_gamegift_show";//气泡礼包弹出
    public const string GAME_GIFT_CLICK = "solitaire_gamegift_click";//气泡礼包点击
    public const string GAME_GIFT_COLLECT = "solitaire_gamegift_collect_click";//气泡礼包领取
    public const string GAME_AUTO_COLLECT = "solitaire_autocollect_click";//气泡礼包自动奖励

    /// <summary>
    /// Tab and entrance values are only unique within their own event, so equal numbers across
    /// groups (several 1s) are intended.
    /// </summary>
    public const int TAB_REWARDED_VIDEO_UNITY = 1;

    #region 支付位置tab的细化分类
    /// <summary>
    /// Tabs 1 to 6 cover purchase items, and 7 to 10 continue the same range for coin gains, so the
    /// two groups do not overlap.
    /// </summary>
    public const int TAB_PAY_REMOVE_ADS = 1;
    public const int TAB_PAY_COINS_2500 = 2;
    public const int TAB_PAY_COINS_5500 = 3;
    public const int TAB_PAY_COINS_10000 = 4;
    public const int TAB_PAY_COINS_27000 = 5;
    public const int TAB_PAY_BIG_PACK = 6;
    #endregion

    #region 获取金币的tab值
    public const int TAB_GAIN_COINS_ON_ENTER = 7;
    public const int TAB_GAIN_COINS_VIP = 8;
    public const int TAB_GAIN_COINS_VIP_LOGIN = 9;
    public const int TAB_GAIN_COINS_GIFT_BOX = 10;
    #endregion

    public const int TAB_POINTS_PAY_COINS_2500 = 1;

    public const int TAB_LOSE_PRESET_GAME = 0;
    public const int TAB_WIN_PRESET_GAME = 1;

    /// <summary>
    /// Entrance codes are strings because Upload101 and Upload103 send the entrance as text.
    /// </summary>
    public const string ENTRANCE_COIN_SHOW_CLICK = "1"; //顶部金币条,点击弹出金币商城
    public const string ENTRANCE_COIN_SHOW_LACK = "2"; //点击道具时金币不足弹出金币商城
    public const string ENTRANCE_POINTS_COIN_DIALOG = "1"; //金币图标处提示金币不足
    public const string ENTRANCE_PAY_FROM_DIALOG_GAME = "1";
    public const string ENTRANCE_PAY_FROM_CUSTOM_SCENE = "2";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_MAGIC_STICK = "1";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_CHEST = "2";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_WING_BOX = "3";
    /// <summary>
    /// Entrance values 4 and 6 are not defined here, so the sequence has gaps.
    /// </summary>
    public const string ENTRANCE_REWARDED_VIDEO_FROM_DAILY_REWARD = "5"; //签到
    public const string ENTRANCE_REWARDED_VIDEO_FROM_RESULT_EXTRA = "7"; //结算弹出翻倍激励
    public const string ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_COINS = "8"; //气泡弹窗金币奖励翻倍
    public const string ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_MAGIC = "9"; //气泡弹窗魔法棒奖励翻倍
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME = "1"; //结束对话框重玩按钮
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_DEAD_END = "2"; //无解对话框重玩按钮
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME_RESULT = "3"; //结算界面重玩按钮
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_SETTINGS = "4"; //设置界面重玩|新游戏按钮
    public const string ENTRANCE_OPEN_GAME_FROM_START_APP = "5"; //启动打开
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_PURCHASE = "1"; //购买直接解锁
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_REDEEM = "2"; //兑换直接解锁
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_CHEST = "3"; //宝箱直接解锁
    public const string ENTRANCE_SUBS_GAME_LAUNCH = "1";
    public const string ENTRANCE_SUBS_GAME_MENU = "2";
    public const string ENTRANCE_SUBS_THEME_STORE = "3";
    public const string DAILY_REWARD_GET_FREE = "1";
    public const string DAILY_REWARD_GET_VIDEO = "2";

    //皮肤下载
    public const string INNER_STORE_BACKDROP_GET_THUMB = "solitaire_background_preview";//背景缩略图拉取
    public const string INNER_STORE_BACKDROP_DOWNLOAD = "solitaire_background_download";//背景下载
    public const string INNER_STORE_THEME_GET_THUMB = "solitaire_theme_preview";//主题缩略图拉取
    public const string INNER_STORE_THEME_DOWNLOAD = "solitaire_theme_download";//主题下载
    public const string INNER_STORE_CARDBACK_GET_THUMB = "solitaire_cardback_preview";//牌背缩略图拉取
    public const string INNER_STORE_CARDBACK_DOWNLOAD = "solitaire_cardback_download";//牌背下载
    public const string INNER_STORE_CARDFACE_GET_THUMB = "solitaire_cardface_preview";//牌面缩略图拉取
    public const string INNER_STORE_CARDFACE_DOWNLOAD = "solitaire_cardface_download";//牌面下载

    //订阅页面
    public const string SUBS_SHOW = "solitaire_subscription_show";//订阅页面展示
    public const string SUBS_CLICK = "solitaire_subscription_click";//订阅页面点击按钮
    public const string SUBS_CLOSE = "solitaire_subscription_close";//订阅页面右上角关闭按钮

    //广告触发器:视频
    public const string TRIGGER_SHOW_VIDEO = "video_trigger_show";    
    //广告触发器:插页广告
    public const string TRIGGER_SHOW_INTERSTITIAL = "ad_full_trigger";

    /// <summary>
    /// Tab for inner-store downloads: 1 means success, 0 means failure.
    /// </summary>
    public const int INNER_STORE_TAB_SUCCESS = 1;
    public const int INNER_STORE_TAB_FAILURE = 0;

    //左右手模式切换
    public const string MODE_LEFT_HAND = "solitaire_lefthanded";
    /// <summary>
    /// Left-hand mode uses 1 for on and 2 for off, not 0 and 1.
    /// </summary>
    public const int TAB_MODE_LEFT_HAND_ON = 1;
    public const int TAB_MODE_LEFT_HAND_OFF = 2;

    //金币变化详情
    public const int TAB_COINS_CHANGE_IAP = 1;
    public const int TAB_COINS_CHANGE_CHEST_REWARD = 2;
    public const int TAB_COINS_CHANGE_REDEEM = 3;
    public const int TAB_COINS_CHANGE_BUY_BACKDROP = 4;
    public const int TAB_COINS_CHANGE_BUY_THEME = 5;
    public const int TAB_COINS_CHANGE_BUY_CARD_BACK = 6;
    public const int TAB_COINS_CHANGE_BUY_CARD_FACE = 7;

    //与排行榜的Action
    public const int REQUEST_AUTHORIZE_USER = 4600;
    public const int RESULT_AUTHORIZE_USER = 4601;
    public const int REQUEST_UPDATE_USER = 4602;
    public const int RESULT_UPDATE_USER = 4603;
    public const int REQUEST_RANK_INFO = 4604;
    public const int RESULT_RANK_INFO = 4605;
    public const int REQUEST_UPLOAD_SCORE = 4606;
    public const int RESULT_UPLOAD_SCORE = 4607;
    public const int REQUEST_FAIL = 4699;

    /// <summary>
    /// Daily challenge always maps to 7. Otherwise each scoring method takes two values split by
    /// draw count: draw 1 gives the odd value and any other count the even one, e.g. VEGAS with
    /// draw 3 gives 4. Unknown scoring gives 0.
    /// </summary>
    public static int GetTab(Game.Mode mode, ScoringMethod scoring, int drawCount)
    {
        if(mode == Game.Mode.DailyChallenge)
        {
            return 7;
        }

        switch(scoring)
        {
            case ScoringMethod.STANDARD:
                return 1 == drawCount ? 1 : 2;
            case ScoringMethod.VEGAS:
                return 1 == drawCount ? 3 : 4;
            case ScoringMethod.VEGAS_CUMULATIVE:
                return 1 == drawCount ? 5 : 6;
            default:
                break;
        }

        return 0;
    }

    /// <summary>
    /// The numbers match TAB_COINS_CHANGE_BUY_*: backdrop 4, theme 5, card back 6, card face 7.
    /// Other types give 0.
    /// </summary>
    public static int GetTab(ThemeConfigType themeType)
    {
        switch (themeType)
        {
            case ThemeConfigType.MainTheme:
                return TAB_COINS_CHANGE_BUY_THEME;
            case ThemeConfigType.Backdrop:
                return TAB_COINS_CHANGE_BUY_BACKDROP;
            case ThemeConfigType.CardFace:
                return TAB_COINS_CHANGE_BUY_CARD_FACE;
            case ThemeConfigType.CardBack:
                return TAB_COINS_CHANGE_BUY_CARD_BACK;
            default:
                break;
        }

        return 0;
    }
}
