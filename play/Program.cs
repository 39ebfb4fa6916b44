// Stands in for Unity's player on the phone: registers the scenes, loads Splash, runs frames of
// 1/60 s and delivers the input read from standard input, one command a line:
//   wait <seconds> | click <object> | tap <card> | drag <card> <target> | type <object> <text>
//   key escape | show
// Exceptions thrown by the game's scripts are printed and the game goes on. Frames keep to real
// time, so that the servers' answers arrive while they run. Unless env SOLITAIRE_STORE_DOMAIN names
// the game's servers, their stand-in runs in this process and the store domain and remote-config
// URL point at it.
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // Frames run after an input so that its animations settle.
    private const int SettleFrames = 30;
    private const int LaunchFrames = 180;

    public static int Main(string[] args)
    {
        Console.InputEncoding = new UTF8Encoding(false);
        Console.OutputEncoding = new UTF8Encoding(false);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN")))
        {
            string server = StartServer();
            Environment.SetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN", server);
            Environment.SetEnvironmentVariable("SOLITAIRE_CONFIG_URL", server + "/");
        }
        Scenes.RegisterAll();
        SceneManager.LoadScene("Splash");
        // The launch runs for 3 s before the first command is read, so the first game is dealt.
        RunFrames(LaunchFrames);
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("exception: " + Describe(e));
            }
            PrintExceptions();
        }
        Application.Quit();
        return 0;
    }

    // The stand-in's own port 9001 when it is free, so that the store's URLs (and the thumbnails
    // cached by them) stay the same from one launch to the next; a free port otherwise.
    private static string StartServer()
    {
        try
        {
            return GameServer.StoreServer.Start(9001);
        }
        catch (System.Net.HttpListenerException)
        {
            return GameServer.StoreServer.Start(0);
        }
    }

    private static void Execute(string line)
    {
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string command = parts[0];
        string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (command)
        {
            case "wait":
                float seconds;
                if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("error: wait needs seconds");
                    return;
                }
                RunFrames(Mathf.RoundToInt(seconds * 60));
                return;
            case "click":
                GameObject target = FindObject(rest);
                if (target != null)
                {
                    PointerInput.Click(target);
                    RunFrames(SettleFrames);
                }
                return;
            case "tap":
                CardController card = FindCard(rest, true);
                if (card != null)
                {
                    PointerInput.Tap(card.gameObject);
                    RunFrames(SettleFrames);
                }
                return;
            case "drag":
                Drag(rest);
                return;
            case "type":
                string[] typed = rest.Split(' ', 2);
                GameObject fieldObject = FindObject(typed[0]);
                if (fieldObject == null)
                {
                    return;
                }
                InputField field = fieldObject.GetComponentInChildren<InputField>();
                if (field == null)
                {
                    Console.WriteLine("error: no input field in " + typed[0]);
                    return;
                }
                field.text = typed.Length > 1 ? typed[1] : string.Empty;
                RunFrames(SettleFrames);
                return;
            case "key":
                if (rest != "escape")
                {
                    Console.WriteLine("error: unknown key " + rest);
                    return;
                }
                Input.PressKey(KeyCode.Escape);
                RunFrames(SettleFrames);
                return;
            case "show":
                Console.WriteLine(Show.Describe());
                return;
            default:
                Console.WriteLine("error: unknown command " + command);
                return;
        }
    }

    // The card is dropped on a card's or an object's position (a column base, e.g. Tableau/cardbase3).
    private static void Drag(string rest)
    {
        string[] names = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (names.Length != 2)
        {
            Console.WriteLine("error: drag needs a card and a target");
            return;
        }
        CardController card = FindCard(names[0], true);
        if (card == null)
        {
            return;
        }
        CardController onCard = FindCard(names[1], false);
        GameObject target = onCard != null ? onCard.gameObject : FindObject(names[1]);
        if (target == null)
        {
            return;
        }
        PointerInput.Drag(card.gameObject, target.transform.position, 10);
        RunFrames(SettleFrames);
    }

    private static void RunFrames(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.RunFrame();
            PrintExceptions();
            Thread.Sleep(Math.Max(0, (int)((i + 1) * 1000L / 60 - clock.ElapsedMilliseconds)));
        }
    }

    private static GameObject FindObject(string name)
    {
        GameObject go = name.Length > 0 ? GameObject.Find(name) : null;
        if (go == null)
        {
            Console.WriteLine("error: no active object " + name);
        }
        return go;
    }

    /// <summary>
    /// The card on the table whose model prints as the name, with or without the face sign
    /// ("10♥", "+10♥", "-K♠").
    /// </summary>
    private static CardController FindCard(string name, bool report)
    {
        string wanted = name.TrimStart('+', '-');
        foreach (CardController card in UnityEngine.Object.FindObjectsOfType<CardController>())
        {
            if (card.data != null && card.data.ToString().Substring(1) == wanted)
            {
                return card;
            }
        }
        if (report)
        {
            Console.WriteLine("error: no card " + name);
        }
        return null;
    }

    private static void PrintExceptions()
    {
        foreach (Exception e in EngineLoop.Exceptions.ToArray())
        {
            Console.WriteLine("exception: " + Describe(e));
        }
        EngineLoop.Exceptions.Clear();
    }

    // The exception and the first method of the game (not of the engine stand-in) it passed through.
    private static string Describe(Exception e)
    {
        foreach (StackFrame frame in new StackTrace(e).GetFrames())
        {
            Type type = frame.GetMethod() != null ? frame.GetMethod().DeclaringType : null;
            if (type != null && !(type.Namespace ?? string.Empty).StartsWith("UnityEngine") && !(type.Namespace ?? string.Empty).StartsWith("System"))
            {
                return e.GetType().Name + ": " + e.Message + " (at " + type.Name + "." + frame.GetMethod().Name + ")";
            }
        }
        return e.GetType().Name + ": " + e.Message;
    }
}
