// Stands in for the game's Android activity (UnityPlayer.currentActivity): the members the game
// calls through JNI, and the host side of the message protocol of AppUtils.SendHostMessage, whose
// replies go back as Unity messages on the next frame.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace AndroidHost
{
    public class MainActivity
    {
        // Message codes, as the game's senders and handlers use them.
        public const int MSG_VERSION_CHECK = 4400;
        public const int MSG_VERSION_INFO = 4402;
        public const int MSG_OPEN_UPDATE_URL = 4403;
        public const int MSG_TOAST = 4103;
        public const int MSG_REDEEM_CODE = 4104;
        public const int MSG_REDEEM_RESULT = 4298;
        public const int MSG_OPEN_URL = 4105;
        public const int MSG_OPEN_STORE_PAGE = 4106;
        public const int MSG_BILLING_PURCHASE = 4004;
        public const int MSG_BILLING_RESULT = 4005;
        public const int MSG_BILLING_QUERY = 4006;
        public const int MSG_GDPR_CHECK = 4407;
        public const int MSG_GDPR_DELETE = 4405;
        public const int MSG_GDPR_DELETE_RESULT = 4499;

        // The objects and methods the replies are sent to.
        public const string GAME_OBJECT = "Game";
        public const string IAP_OBJECT = "IapManager";
        public const string GDPR_OBJECT = "GDPRController";
        public const string REDEEM_OBJECT = "DialogRedeemCode(Clone)";

        /// <summary>
        /// The host's own preference file, where it keeps the install and last-enter times.
        /// </summary>
        public const string HOST_PREFS = "host";

        /// <summary>
        /// Billing answers unpaid. Only a test sets this, to have every query and purchase answer
        /// paid; the host stand-in never does.
        /// </summary>
        public static bool billingAnswersPaid = false;

        private long mLastEnterTime;

        /// <summary>
        /// Like the activity's start: records the install time once, and the time of this enter
        /// after reading the previous one.
        /// </summary>
        public MainActivity()
        {
            SharedPreferences state = getSharedPreferences(HOST_PREFS, 0);
            long now = CurrentTimeMillis();
            if (state.GetLong("install_time", 0) == 0)
            {
                state.PutLong("install_time", now);
            }
            mLastEnterTime = state.GetLong("last_enter_time", 0);
            state.PutLong("last_enter_time", now);
        }

        internal static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        internal long installTime
        {
            get { return getSharedPreferences(HOST_PREFS, 0).GetLong("install_time", CurrentTimeMillis()); }
        }

        public bool isHost()
        {
            return true;
        }

        /// <summary>
        /// The game has started: the host answers with the subscription A/B scheme.
        /// </summary>
        public void launchFinish()
        {
            Host.SendToUnity(GAME_OBJECT, "LaunchFinish", HostSettings.GetString("abtestScheme", "a"));
        }

        /// <summary>
        /// Java time (ms since 1970) of the previous enter, 0 on the first.
        /// </summary>
        public long getLastEnterTime()
        {
            return mLastEnterTime;
        }

        public void sendMessage(int what, int arg1, int arg2)
        {
            sendMessage(what, arg1, arg2, null);
        }

        public void sendMessage(int what, int arg1, int arg2, string extra)
        {
            switch (what)
            {
                case MSG_VERSION_CHECK:
                    CheckVersion(arg2 == 1);
                    break;
                case MSG_OPEN_UPDATE_URL:
                case MSG_OPEN_URL:
                    Host.Print("open url " + extra);
                    break;
                case MSG_OPEN_STORE_PAGE:
                    Host.Print("open url " + HostSettings.GetString("playStoreUrl", string.Empty));
                    break;
                case MSG_TOAST:
                    Host.Print("toast " + extra);
                    break;
                case MSG_REDEEM_CODE:
                    Redeem(extra);
                    break;
                case MSG_BILLING_QUERY:
                    Host.SendToUnity(IAP_OBJECT, "HandleMessage", Host.MessageJson(MSG_BILLING_RESULT, arg1, billingAnswersPaid ? 1 : 0, null));
                    break;
                case MSG_BILLING_PURCHASE:
                    Purchase(arg1, extra);
                    break;
                case MSG_GDPR_CHECK:
                    Host.SendToUnity(GDPR_OBJECT, "HandleGDPRMessage", Host.MessageJson(MSG_GDPR_CHECK, HostSettings.GetBool("underGdpr", false) ? 1 : 0, 0, null));
                    break;
                case MSG_GDPR_DELETE:
                    Host.SendToUnity(GDPR_OBJECT, "HandleGDPRMessage", Host.MessageJson(MSG_GDPR_DELETE_RESULT, HostSettings.GetBool("gdprDeleteSucceeds", true) ? 1 : 0, 0, null));
                    break;
                default:
                    Host.Print("message " + what + " " + arg1 + " " + arg2 + (extra != null ? " " + extra : string.Empty));
                    break;
            }
        }

        /// <summary>
        /// The version info goes to the game when the player asked for it, or at launch only when a
        /// newer version exists. arg1 is the installed version code, extra the latest version as
        /// JSON (version_number, version_name, detail, url).
        /// </summary>
        private void CheckVersion(bool asked)
        {
            int installed = BuildConfig.VERSION_CODE;
            int latest = HostSettings.GetInt("latestVersion.version_number", installed);
            if (asked || latest > installed)
            {
                string info = HostSettings.GetString("latestVersion", "{}");
                Host.SendToUnity(GAME_OBJECT, "HandleMessage", Host.MessageJson(MSG_VERSION_INFO, installed, 0, info));
            }
        }

        /// <summary>
        /// Checks the code against the host's code table: arg1 1 with the reward type in extra and
        /// its value in arg2, else arg1 0 with the error text in extra.
        /// </summary>
        private void Redeem(string code)
        {
            JsonElement table = HostSettings.Get("redeemCodes");
            JsonElement entry;
            string reply;
            if (code != null && table.ValueKind == JsonValueKind.Object && table.TryGetProperty(code, out entry))
            {
                reply = Host.MessageJson(MSG_REDEEM_RESULT, 1, entry.GetProperty("value").GetInt32(), entry.GetProperty("type").GetString());
            }
            else
            {
                reply = Host.MessageJson(MSG_REDEEM_RESULT, 0, 0, HostSettings.GetString("redeemInvalidText", "Invalid code."));
            }
            Host.SendToUnity(REDEEM_OBJECT, "HandleRedeemCodeResult", reply);
        }

        /// <summary>
        /// A purchase by sku index or by sku name (index -1) answers its result.
        /// </summary>
        private void Purchase(int skuIndex, string skuName)
        {
            bool paid = billingAnswersPaid;
            Host.Print("purchase " + (skuIndex < 0 ? skuName : skuIndex.ToString()) + (paid ? " paid" : " unpaid"));
            Host.SendToUnity(IAP_OBJECT, "HandleMessage", Host.MessageJson(MSG_BILLING_RESULT, skuIndex, paid ? 1 : 0, skuName));
        }

        public SharedPreferences getSharedPreferences(string name, int mode)
        {
            return new SharedPreferences(name);
        }

        public JavaFile getFilesDir()
        {
            return new JavaFile(Application.persistentDataPath);
        }

        public AndroidResources getResources()
        {
            return new AndroidResources();
        }

        public PackageManager getPackageManager()
        {
            return new PackageManager();
        }

        public string getPackageName()
        {
            return HostSettings.GetString("packageName", string.Empty);
        }

        /// <summary>
        /// The loaded ad of an ad slot; ads are not run by the host here, so there is none.
        /// </summary>
        public object getAdObject(int vmid)
        {
            return null;
        }

        /// <summary>
        /// Digest of the bytes with the named algorithm; "SHA" (SHA-1) is the one the host knows.
        /// </summary>
        public byte[] dt(byte[] data, string algorithm)
        {
            if (algorithm != "SHA")
            {
                throw new ArgumentException("java.security.NoSuchAlgorithmException: " + algorithm);
            }
            return SHA1.HashData(data);
        }

        /// <summary>
        /// Bytes as upper-case hex text.
        /// </summary>
        public string bths(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// The host's signature value for the signing certificate; it is the host's own value from
        /// the settings, whatever the digest.
        /// </summary>
        public string sds(string hex)
        {
            return HostSettings.GetString("signature", string.Empty);
        }
    }
}
