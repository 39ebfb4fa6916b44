using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A text whose links, written as &lt;a href=name&gt;label&lt;/a&gt;, raise onHrefClick with the
/// link's name when their label is clicked. Glyph places are estimated: every glyph advances half
/// the font size, lines are 1.15 font sizes high, text starts at the upper left of the rect and
/// wraps at its width.
/// </summary>
public class LinkImageText : Text, IPointerClickHandler
{
    [Serializable]
    public class HrefClickEvent : UnityEvent<string>
    {
    }

    private const float GLYPH_ADVANCE = 0.5f;
    private const float LINE_HEIGHT = 1.15f;

    private static readonly Regex s_TagRegex = new Regex("<[^>]*>");
    private static readonly Regex s_HrefRegex = new Regex("^<a\\s+href\\s*=\\s*[\"']?([^\"'>\\s]+)[\"']?\\s*>$");

    [SerializeField]
    private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

    public HrefClickEvent onHrefClick
    {
        get { return m_OnHrefClick; }
        set { m_OnHrefClick = value; }
    }

    private class HrefInfo
    {
        public string name;
        public int startIndex;
        public int endIndex;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        List<HrefInfo> hrefs;
        string shown = ParseText(out hrefs);
        int index = GetCharIndexAt(shown, ScreenToLocalPoint(eventData.position));
        foreach (HrefInfo href in hrefs)
        {
            if (index >= href.startIndex && index < href.endIndex)
            {
                m_OnHrefClick.Invoke(href.name);
                return;
            }
        }
    }

    /// <summary>
    /// The text as shown, without tags, and the range of each link label in it.
    /// </summary>
    private string ParseText(out List<HrefInfo> hrefs)
    {
        hrefs = new List<HrefInfo>();
        string source = text;
        System.Text.StringBuilder shown = new System.Text.StringBuilder();
        HrefInfo open = null;
        int last = 0;
        foreach (Match tag in s_TagRegex.Matches(source))
        {
            shown.Append(source, last, tag.Index - last);
            last = tag.Index + tag.Length;
            Match href = s_HrefRegex.Match(tag.Value);
            if (href.Success)
            {
                open = new HrefInfo { name = href.Groups[1].Value, startIndex = shown.Length };
            }
            else if (tag.Value == "</a>" && open != null)
            {
                open.endIndex = shown.Length;
                hrefs.Add(open);
                open = null;
            }
        }
        shown.Append(source, last, source.Length - last);
        return shown.ToString();
    }

    private Vector2 ScreenToLocalPoint(Vector2 screenPoint)
    {
        Vector3 world = screenPoint;
        Camera eventCamera = (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay) ? canvas.worldCamera : null;
        if (eventCamera != null)
        {
            world = eventCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
        }
        return rectTransform.InverseTransformPoint(world);
    }

    /// <summary>
    /// Index in the shown text of the glyph at localPoint, or -1 when no glyph is there.
    /// </summary>
    private int GetCharIndexAt(string shown, Vector2 localPoint)
    {
        Rect rect = rectTransform.rect;
        float advance = fontSize * GLYPH_ADVANCE;
        float lineHeight = fontSize * LINE_HEIGHT;
        int charsPerLine = rect.width > 0 ? Mathf.Max(1, Mathf.FloorToInt(rect.width / advance)) : int.MaxValue;
        int line = Mathf.FloorToInt((rect.yMax - localPoint.y) / lineHeight);
        int column = Mathf.FloorToInt((localPoint.x - rect.xMin) / advance);
        if (line < 0 || column < 0 || column >= charsPerLine)
        {
            return -1;
        }

        int paragraphStart = 0;
        foreach (string paragraph in shown.Split('\n'))
        {
            int paragraphLines = paragraph.Length == 0 ? 1 : (paragraph.Length - 1) / charsPerLine + 1;
            if (line < paragraphLines)
            {
                int indexInParagraph = line * charsPerLine + column;
                return indexInParagraph < paragraph.Length ? paragraphStart + indexInParagraph : -1;
            }
            line -= paragraphLines;
            paragraphStart += paragraph.Length + 1;
        }
        return -1;
    }
}
