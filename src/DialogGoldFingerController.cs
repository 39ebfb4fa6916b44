/*
 * A debug command console. allowGoldFinger reads and caches a build flag, and OnClickOk runs the
 * typed command against the game, the coin store or PlayerPrefs before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogGoldFingerController : DialogController
{
    /// <summary>
    /// Message code used when an unknown command is forwarded to the host.
    /// </summary>
    private const int MSG_CODE = 15;

    #region UI
    [SerializeField]
    private InputField inputField;
    #endregion

    private static bool _allowGoldFinger;

    private static bool hasGetAllowGoldFingerValue = false;

    /// <summary>
    /// Reads the flag from the Android build config only once. Any SystemException, such as the
    /// class being missing off Android, gives false, and the value is still marked as read, so it
    /// is never retried.
    /// </summary>
    public static bool allowGoldFinger
    {
        get
        {
            if(!hasGetAllowGoldFingerValue)
            {
                try
                {
                    AndroidJavaClass buildConfigClass = new AndroidJavaClass(string.Format(
                        "com.jalmedex.card.solitairefree.BuildConfig"));
                    
                    _allowGoldFinger = buildConfigClass.GetStatic<bool>("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION");

                    print("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION = " + buildConfigClass.GetStatic<bool>("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION"));
                }
                catch (SystemException ex)
                {
                    _allowGoldFinger = false;
                    print(ex.Message);
                }
                hasGetAllowGoldFingerValue = true;
            }
                
            return _allowGoldFinger;
        }
    }

    public Game game { get; set; }

    public void OnClickOk()
    {
        Handle(inputField.text);
        Dismiss();
    }

    private void Handle(string cmd)
    {
        // The first space-separated word is the command. "addcoin" uses the second word as the
        // amount, and int.Parse throws if it is not a number. Words that do not match a command
        // send the whole text to the host.
        string[] arg = cmd.Split(' ');
        switch (arg[0])
        {
            case "win":
            {
                game.OneKeyWin();
                break;
            }
            case "addcoin":
            {
                if (arg.Length > 1)
                {
                    ResourceController.GetInstance().GainCoins(int.Parse(arg[1]), 1 /* cheat */);
                }
                break;
            }
            case "deadend":
            {
                game.OneKeyDeadend();
                break;
            }
            case "clear":
            {
                // Wipes every stored PlayerPrefs value.
                PlayerPrefs.DeleteAll();
                break;
            }
            default:
                AppUtils.SendHostMessage(MSG_CODE, 0, 0, cmd);
                break;
        }
    }
}
