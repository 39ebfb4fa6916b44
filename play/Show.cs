// Stands in for looking at the phone's screen: the `show` printout of the open dialogs with their
// visible texts, the status bar's time, score and moves, the stock base's state, where the stock and
// foundations lie, the buttons shown over the table, the applied theme ids, and the table as
// GameView prints it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Show
{
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        DialogManager manager = Object.FindObjectOfType<DialogManager>();
        List<DialogController> dialogs = manager != null ? manager.dialogs : new List<DialogController>();
        if (dialogs.Count == 0)
        {
            sb.AppendLine("dialogs: none");
        }
        foreach (DialogController dialog in dialogs)
        {
            List<string> texts = VisibleTexts(dialog.gameObject);
            sb.AppendLine("dialog " + dialog.name.Replace("(Clone)", string.Empty) + (texts.Count > 0 ? ": " + string.Join(" | ", texts) : string.Empty));
        }
        Game game = Game.GetInstance();
        if (game == null)
        {
            sb.Append("no game");
            return sb.ToString();
        }
        sb.AppendLine(string.Join("  ", TextOf(game, "timeText"), TextOf(game, "scoreText"), TextOf(game, "moveCountText")));
        // The stock base's state and place, the foundations' place (hand mode), the buttons shown
        // over the table and a running hint.
        GameView view = game.gameView;
        List<string> table = new List<string>
        {
            "stock " + view.deckController.state + " at x " + view.deckController.cardbase0.transform.position.x.ToString("0.##"),
            "foundations at x " + view.foundationController.transform.Find("cardbase0").position.x.ToString("0.##")
        };
        foreach (string name in new[] { "ButtonAutoCollect", "ButtonSkipCelebrate", "GiftBox", "WingBox" })
        {
            if (GameObject.Find(name) != null)
            {
                table.Add(name);
            }
        }
        if (view.isRunningHintAnimate)
        {
            table.Add("hint");
        }
        sb.AppendLine(string.Join("  ", table));
        sb.AppendLine("theme " + GameTheme.instance.GetAppliedID(ThemeConfigType.MainTheme) + ", backdrop " + GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop)
            + ", card face " + GameTheme.instance.GetAppliedID(ThemeConfigType.CardFace) + ", card back " + GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack));
        try
        {
            sb.Append(game.gameView.ToString().TrimEnd('\n'));
        }
        catch (System.NullReferenceException)
        {
            sb.Append("table: empty");
        }
        return sb.ToString();
    }

    public static List<string> VisibleTexts(GameObject root)
    {
        List<string> texts = new List<string>();
        foreach (Text text in root.GetComponentsInChildren<Text>())
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text))
            {
                texts.Add(text.text.Replace("\n", "\\n"));
            }
        }
        return texts;
    }

    public static string TextOf(Game game, string field)
    {
        Text text = Scenes.Get<Text>(game, field);
        return text != null ? text.text : string.Empty;
    }
}
