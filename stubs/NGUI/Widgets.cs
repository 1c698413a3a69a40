// Stands in for NGUI 2.x's widgets (UIWidget, UILabel, UISprite, UITexture) and UIAtlas: they hold what would be drawn, and a label measures and wraps its text.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base of everything drawn. As in NGUI 2.x, a widget's size is its transform's localScale times
/// relativeSize, placed around the transform's position by its pivot.
/// </summary>
public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    private Color _color = Color.white;
    private Pivot _pivot = Pivot.Center;

    public Color color { get { return _color; } set { _color = value; } }

    public float alpha
    {
        get { return _color.a; }
        set { Color c = _color; c.a = value; _color = c; }
    }

    public Pivot pivot { get { return _pivot; } set { _pivot = value; } }

    /// <summary>Offset of the widget's top-left corner from its pivot, as a fraction of its size (y up).</summary>
    public Vector2 pivotOffset
    {
        get
        {
            Vector2 v = Vector2.zero;

            if (_pivot == Pivot.Top || _pivot == Pivot.Center || _pivot == Pivot.Bottom) v.x = -0.5f;
            else if (_pivot == Pivot.TopRight || _pivot == Pivot.Right || _pivot == Pivot.BottomRight) v.x = -1f;

            if (_pivot == Pivot.Left || _pivot == Pivot.Center || _pivot == Pivot.Right) v.y = 0.5f;
            else if (_pivot == Pivot.BottomLeft || _pivot == Pivot.Bottom || _pivot == Pivot.BottomRight) v.y = 1f;

            return v;
        }
    }

    /// <summary>Size in local units before the transform's scale; sprites and textures are 1x1.</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }
}

/// <summary>
/// Text widget. The stand-in font is monospaced: every glyph is half as wide as a line is tall,
/// so relativeSize is (longest line * 0.5, line count) in units of the font size, the label's
/// localScale.
/// </summary>
public class UILabel : UIWidget
{
    private const float GLYPH_WIDTH = 0.5f;
    private static readonly Regex _colorCodes = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

    private string _text = "";
    private int _lineWidth;
    private int _maxLineCount;

    public string text
    {
        get { return _text; }
        set { _text = string.IsNullOrEmpty(value) ? "" : value; }
    }

    /// <summary>Wrapping width in pixels (0 = no wrapping).</summary>
    public int lineWidth { get { return _lineWidth; } set { _lineWidth = value; } }

    /// <summary>Most lines shown (0 = unlimited); lines past it are dropped.</summary>
    public int maxLineCount { get { return _maxLineCount; } set { _maxLineCount = value; } }

    /// <summary>The text as printed: "\n" escapes turned into line breaks, wrapped and cut.</summary>
    public string processedText
    {
        get
        {
            string s = _text.Replace("\\n", "\n");
            float scale = transform.localScale.x;
            float maxWidth = (_lineWidth > 0 && scale > 0f) ? _lineWidth / scale : 0f;
            return wrap(s, maxWidth, _maxLineCount);
        }
    }

    public override Vector2 relativeSize
    {
        get
        {
            string s = processedText;
            if (s.Length == 0) return Vector2.one;

            string[] lines = s.Split('\n');
            float width = 0f;
            foreach (string line in lines) width = Mathf.Max(width, printedWidth(line));

            float scale = transform.localScale.x;
            if (_lineWidth > 0 && scale > 0f) width = Mathf.Max(width, _lineWidth / scale);
            return new Vector2(Mathf.Max(width, 1f), Mathf.Max(lines.Length, 1f));
        }
    }

    private static float printedWidth(string line)
    {
        return _colorCodes.Replace(line, "").Length * GLYPH_WIDTH;
    }

    // Greedy word wrap to maxWidth (0 = none); a word longer than a line is split by characters.
    private static string wrap(string s, float maxWidth, int maxLines)
    {
        List<string> lines = new List<string>();
        foreach (string paragraph in s.Split('\n'))
        {
            if (maxWidth <= 0f)
            {
                lines.Add(paragraph);
                continue;
            }
            StringBuilder line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (printedWidth(candidate) <= maxWidth)
                {
                    line.Length = 0;
                    line.Append(candidate);
                    continue;
                }
                if (line.Length > 0) lines.Add(line.ToString());
                line.Length = 0;
                string rest = word;
                while (rest.Length > 1 && printedWidth(rest) > maxWidth)
                {
                    int fit = Mathf.Max(1, (int)(maxWidth / GLYPH_WIDTH));
                    lines.Add(rest.Substring(0, Mathf.Min(fit, rest.Length)));
                    rest = rest.Substring(Mathf.Min(fit, rest.Length));
                }
                line.Append(rest);
            }
            lines.Add(line.ToString());
        }
        if (maxLines > 0 && lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
        return string.Join("\n", lines);
    }
}

/// <summary>Sprite widget: names a sprite of its atlas.</summary>
public class UISprite : UIWidget
{
    private string _spriteName;
    private float _fillAmount = 1f;

    public string spriteName { get { return _spriteName; } set { _spriteName = value; } }

    /// <summary>How much of a filled sprite shows, 0..1.</summary>
    public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

    /// <summary>The atlas entry of spriteName: none, as no sprite here is given an atlas.</summary>
    public UIAtlas.Sprite GetAtlasSprite()
    {
        return null;
    }
}

/// <summary>Widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
    private Texture _mainTexture;

    public Texture mainTexture { get { return _mainTexture; } set { _mainTexture = value; } }
}

/// <summary>
/// A sprite sheet; it holds the replacement atlas set when atlases are swapped for the screen's
/// resolution.
/// </summary>
public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public Rect outer;
    }

    public UIAtlas replacement { get; set; }
}
