/*
 * Drives one reward card and holds the reward tables. The static side picks a reward by weight and
 * swaps a themed reward for a random unowned priced theme or for its coin fallback. It also scales
 * coins and redeems a reward into coins, owned items and saved counters. The instance side, once
 * Init is called, renders the front for its reward. Each frame it shows the front or back from
 * which way the card faces relative to the main camera, so rotating the card is what reveals it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using Kit;
using System.Collections.Generic;

public class RewardCardController : MonoBehaviour
{
       /// <summary>
       /// For themed types, rewardValue holds a theme id once chosen; fallback is the coin reward
       /// used when nothing of that type can be given.
       /// </summary>
       public class Reward : ICloneable
       {
              public RewardType rewardType;
              public int rewardValue;
              public int statTab;

              public Reward(RewardType rewardType, int rewardValue, int statTab, Reward fallback = null)
              {
                     this.rewardType = rewardType;
                     this.rewardValue = rewardValue;
                     this.statTab = statTab;
                     this.fallback = fallback;
              }

              public Reward fallback { get; private set; }

              public object Clone()
              {
                     // Shallow copy: the clone shares the original's fallback object, and callers
                     // change only rewardValue on the clone.
                     return MemberwiseClone();
              }
       }

       public enum RewardType
       {
              Coins,
              Backdrop,
              CardFace,
              CardBack,
       }

       /// <summary>
       /// GetRandomReward reads this table but edits only clones, so entries stay as listed. The
       /// third argument is the stat tab sent when the reward is redeemed.
       /// </summary>
       public static readonly Reward[] rewards = new Reward[]
       {
              new Reward(RewardType.Coins, 500, 1),
              new Reward(RewardType.Coins, 750, 2),
              new Reward(RewardType.Coins, 1000, 3),
              new Reward(RewardType.CardBack, 0, 4, new Reward(RewardType.Coins, 500, 4)),
              new Reward(RewardType.CardFace, 0, 5, new Reward(RewardType.Coins, 1000, 5)),
              new Reward(RewardType.Backdrop, 0, 6, new Reward(RewardType.Coins, 1000, 6)),
       };

       /// <summary>
       /// Weights parallel to rewards and summing to 1000: the three coin entries get 20%, 15% and
       /// 15%, card back 20%, and card face and backdrop 15% each.
       /// </summary>
       public static readonly int[] probabilityRewardOfType = new int[]
       {
              200,
              150,
              150,
              200,
              150,
              150,
       };

       [SerializeField]
       private GameObject cardBack;

       [SerializeField]
       private GameObject cardFront;

       [SerializeField]
       private RawImage imgFront;

       [SerializeField]
       private GameObject labelCoins;

       [SerializeField]
       private RawImage glow;

       [SerializeField]
       private Texture2D texCoins;

       [SerializeField]
       private Texture2D texBackdrop;

       [SerializeField]
       private Texture2D texCardface;

       [SerializeField]
       private Texture2D texCardback;

       private bool _selected;
       public bool selected
       {
              get
              {
                     return _selected;
              }

              set
              {
                     _selected = value;
                     // Selecting turns the glow white; clearing the flag leaves the glow color as
                     // it is.
                     if (value)
                     {
                            glow.color = Color.white;
                     }
              }
       }

       public Reward reward { get; private set; }
       public int statTab { get; private set; }

       /// <summary>
       /// Until Init runs, Update leaves both faces as they are.
       /// </summary>
       private bool inited = false;

       public static void InitRandomState()
       {
              // Seeds Unity's global generator with whole seconds since the Unix epoch, so
              // seedings within the same second give the same sequence.
              int seconds = (int)(System.DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
              UnityEngine.Random.InitState(seconds);
       }

       public static Reward GetRandomReward(Reward[] rewards, int[] probs, float times = 1)
       {
              int sum = 0;
              for (int i = 0; i < probs.Length; ++i)
              {
                     sum += probs[i];
              }
              // The int overload of Random.Range excludes the upper bound, so rand runs from 0 to
              // sum − 1. With the default weights, rand 420 passes totals 200 and 350 and stops at
              // 500, picking index 2. If every weight is 0, rand is 0, no total exceeds it and
              // index 0 is used.
              int rand = UnityEngine.Random.Range(0, sum);
              int runningTotal = 0;
              int resultIdx = 0;
              for (int i = 0; i < probs.Length; ++i)
              {
                     runningTotal += probs[i];
                     if (rand < runningTotal)
                     {
                            resultIdx = i;
                            break;
                     }
              }
              // rewards needs at least as many entries as probs.
              Reward reward = rewards[resultIdx];
              if (reward.rewardType != RewardType.Coins)
              {    // if the stuff is out of stock, then fallback to coins
                     // Candidates are themes of the matching type with a positive price and an
                     // owned count of zero.
                     List<ThemeBean> themeBeans = ThemeStore.Instance.GetResourceData(RewardType2ThemeConfigType(reward.rewardType)).allList;
                     List<int> buyableThemeIds = new List<int>();
                     for(int i = 0; i < themeBeans.Count; ++i)
                     {
                            if (themeBeans[i].price > 0 && OwnedItems.GetInstance().GetOwnedCount(themeBeans[i].id) == 0)
                            {
                                   buyableThemeIds.Add(themeBeans[i].id);
                            }
                     }
                     if (buyableThemeIds.Count > 0)
                     {
                            rand = buyableThemeIds[UnityEngine.Random.Range(0, buyableThemeIds.Count)];
                            // Cloned so the static table entry keeps its listed rewardValue.
                            reward = reward.Clone() as Reward;
                            reward.rewardValue = rand;
                            UnityEngine.Debug.Log("Reward Card type " + reward.rewardType + " id = " + reward.rewardValue);
                     }
                     else
                     {
                            UnityEngine.Debug.Log("Reward Card type " + reward.rewardType + " no stock, fallback to coins, coins value will be shown below this.");
                            // For the table's themed entries, the fallback is a coin reward, so it
                            // also goes through the coin scaling below.
                            reward = reward.fallback;
                     }
              }
              if (reward.rewardType == RewardType.Coins)
              {
                     reward = reward.Clone() as Reward;
                     // Coins are scaled and floored: 750 with times 1.5 gives 1125, and 500 with
                     // times 0.3 gives 150. Cloning again keeps the fallback or table entry
                     // unscaled.
                     reward.rewardValue = Mathf.FloorToInt(times * reward.rewardValue);
                     UnityEngine.Debug.Log("Reward Card type " + reward.rewardType + " value " + reward.rewardValue);
              }

              return reward;
       }

       public static void RedeemChestReward(Reward reward)
       {
              // The stat upload runs first for every type, using the reward's statTab.
              AppUtils.Upload101WithTab("solitaire_reward", string.Empty, reward.statTab);

              switch (reward.rewardType)
              {
                     case RewardType.Coins:
                            ResourceController.GetInstance().GainCoins(reward.rewardValue, StatCode.TAB_COINS_CHANGE_CHEST_REWARD);
                            print("RedeemReward Coins value = " + reward.rewardValue);
                            break;
                     // Each themed case sets the id's owned count to 1, persists OwnedItems, adds
                     // one to an unseen counter in Prefs, saves, and publishes a change event. The
                     // three cases differ only in key and event names.
                     case RewardType.Backdrop:
                            {
                                   int backdrop = reward.rewardValue;
                                   OwnedItems.GetInstance().SetOwnedCount(backdrop, 1);
                                   OwnedItems.GetInstance().OutputToPrefs();
                                   Prefs.Instance.SetInt("unseen_new_backdrop_count", Prefs.Instance.GetInt("unseen_new_backdrop_count") + 1);
                                   Prefs.Instance.Save();
                                   Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);
                                   print("RedeemReward Backdrop id = " + backdrop);
                            }
                            break;
                     case RewardType.CardFace:
                            {
                                   int cardface = reward.rewardValue;
                                   OwnedItems.GetInstance().SetOwnedCount(cardface, 1);
                                   OwnedItems.GetInstance().OutputToPrefs();
                                   Prefs.Instance.SetInt("unseen_new_cardface_count", Prefs.Instance.GetInt("unseen_new_cardface_count") + 1);
                                   Prefs.Instance.Save();
                                   Notification.Publisher.Instance.Publish("unseen_cardface_change", null);
                                   print("RedeemReward CardFace id = " + cardface);
                            }
                            break;
                     case RewardType.CardBack:
                            {
                                   int cardback = reward.rewardValue;
                                   OwnedItems.GetInstance().SetOwnedCount(cardback, 1);
                                   OwnedItems.GetInstance().OutputToPrefs();
                                   Prefs.Instance.SetInt("unseen_new_cardback_count", Prefs.Instance.GetInt("unseen_new_cardback_count") + 1);
                                   Prefs.Instance.Save();
                                   Notification.Publisher.Instance.Publish("unseen_cardback_change", null);
                                   print("RedeemReward CardBack id = " + cardback);
                            }
                            break;
              }
       }

       /// <summary>
       /// Looked up on each access; DrawRewardCard adds its click listener through this.
       /// </summary>
       public UnityEngine.UI.Button cardBackButton { get { return cardBack.GetComponent<UnityEngine.UI.Button>(); } }

       public static Reward[] CreateRandomRewards(int count, float coinTimes = 1)
       {
              // Reseeds on every call, so two calls within the same second return the same
              // rewards.
              InitRandomState();
              Reward[] rewardsToShow = new Reward[count];
              for (int i = 0; i < rewardsToShow.Length; ++i)
              {
                     rewardsToShow[i] = GetRandomReward(rewards, probabilityRewardOfType, coinTimes);
              }
              return rewardsToShow;
       }

       private static ThemeConfigType RewardType2ThemeConfigType(RewardType type)
       {
              // Coins maps to Undefined; GetRandomReward calls this only for non-coin types.
              ThemeConfigType ttype = ThemeConfigType.Undefined;
              switch (type)
              {
                     case RewardType.Backdrop:
                            ttype = ThemeConfigType.Backdrop;
                            break;
                     case RewardType.CardFace:
                            ttype = ThemeConfigType.CardFace;
                            break;
                     case RewardType.CardBack:
                            ttype = ThemeConfigType.CardBack;
                            break;
              }
              return ttype;
       }

       public void Init(Reward reward)
       {
              this.reward = reward;
              RenderFront();
              // Each Init turns the card to 180° around y, undoing any earlier flip so every deal
              // starts from the same orientation.
              transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
              inited = true;
       }

       private void Update()
       {
              if (inited)
              {
                     // A negative dot product means the card's forward axis points against the
                     // camera's, and that case shows the back. Camera.main must exist.
                     bool showBack = Vector3.Dot(transform.forward, Camera.main.transform.forward) < 0;
                     cardFront.gameObject.SetActive(!showBack);
                     cardBack.gameObject.SetActive(showBack);
              }
       }

       private void RenderFrontCoin()
       {
              imgFront.texture = texCoins;
              // Children are found by the names RawImage, X and Text under labelCoins. The icon
              // and X show for coins; for themes they are hidden and the label shows the type name
              // instead.
              labelCoins.transform.Find("RawImage").gameObject.SetActive(true);
              labelCoins.transform.Find("X").gameObject.SetActive(true);
              labelCoins.transform.Find("Text").GetComponent<Text>().text = reward.rewardValue.ToString();
       }

       private void RenderFrontTheme(Texture2D tex, string str)
       {
              labelCoins.transform.Find("RawImage").gameObject.SetActive(false);
              labelCoins.transform.Find("X").gameObject.SetActive(false);
              labelCoins.transform.Find("Text").GetComponent<Text>().text = str;
              imgFront.texture = tex;
       }

       private void RenderFront()
       {
              switch (reward.rewardType)
              {
                     case RewardType.Coins:
                            RenderFrontCoin();
                            break;
                     case RewardType.Backdrop:
                            RenderFrontTheme(texBackdrop, "Background");
                            break;
                     case RewardType.CardBack:
                            RenderFrontTheme(texCardback, "Card Back");
                            break;
                     case RewardType.CardFace:
                            RenderFrontTheme(texCardface, "Card Face");
                            break;
              }
       }
}
