/*
 * Builds a vertical slider labelled A to Z plus a wildcard, one label per section, and maps the
 * slider's 0 to 1 value to a section index through focus. Start creates the labels once and sizes
 * the slider to fit below the first cell; sections can be marked inactive, which dims their
 * labels.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIAlphanumericSlider : MonoBehaviour
{
    /// <summary>
    /// Last of the 27 sections, at index 26.
    /// </summary>
    public const string WILDCARD = "#";

    public UILabel ItemPrefab;
    public UIGrid Grid;
    public UISlider Slider;

    public UISprite BaseSprite;
    public UISprite Background;

    /// <summary>
    /// Static, so every slider instance and the static lookups share one section list.
    /// </summary>
    private static List<string> _sections = new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", WILDCARD };

    private List<UILabel> _items;
    private float _height;
    private bool[] _sectionActive;
    private bool _postInit;

    public static int SectionCount { get { return _sections.Count; } }
    public bool isPressed { get { return Slider.isPressed; } }

    public int focus
    {
        get
        {
            // Scales by Count-1 as the setter divides by it, so a section reads back as set: with 27
            // sections, 0 to 1 gives 0 to 26.
            return Mathf.RoundToInt(Slider.sliderValue * (_sections.Count - 1));
        }
        // Endpoints are set exactly; other sections divide by Count-1, so section 13 of 27 gives
        // 13/26 = 0.5.
        set
        {
            float step = 0.0f;
            if (value == 0) step = 0.0f;
            else if (value == _sections.Count-1) step = 1.0f;
            else step = (float)value / Mathf.Max((_sections.Count - 1), 1);
            
            Slider.SetSilent(step);
        }
    }

    void Start()
    {
        _items = new List<UILabel>();
        _sectionActive = new bool[_sections.Count];

        Redraw();
    }

    /// <summary>
    /// Returns -1 for null, empty or unlisted strings; the match is case sensitive, so a lowercase
    /// a gives -1.
    /// </summary>
    public static int GetSection(string s)
    {
        int index = -1;

        if (!string.IsNullOrEmpty(s))
        {
            index = _sections.IndexOf(s);
        }

        return index;
    }

    /// <summary>
    /// Indexes at or past the end return null.
    /// </summary>
    public static string GetSection(int i)
    {
        string section = null;

        if (i < _sections.Count)
        {
            section = _sections[i];
        }

        return section;
    }

    /// <summary>
    /// Inactive labels are drawn at half alpha; the two checks are separate since labels only exist
    /// once drawSections has run.
    /// </summary>
    public void SetSectionActive(int section, bool isActive=true)
    {
        if (section < _sectionActive.Length)
        {
            _sectionActive[section] = isActive;
        }

        if (section < _items.Count)
        {
            _items[section].alpha = isActive ? 1.0f : 0.5f;
        }
    }

    public bool IsSectionActive(int section)
    {
        return section < _sectionActive.Length && _sectionActive[section];
    }

    /// <summary>
    /// Labels are created only on the first call; later calls just resize and place the slider.
    /// </summary>
    public void Redraw()
    {
        // get slider height
        _height = BaseSprite.transform.localScale.y;

        // initialize labels
        if (!_postInit) drawSections();

        // update slider
        Slider.numberOfSteps = _sections.Count;
        Vector3 pos = Slider.transform.localPosition;
        // The track starts half a cell below the grid's position and is one cell shorter than the
        // sprite: a height of 540 gives 20 per cell and a 520 tall track.
        pos.y = Grid.transform.localPosition.y - (Grid.cellHeight * 0.5f);
        Slider.transform.localPosition = pos;

        Vector3 scale = Slider.foreground.localScale;
        scale.y = _height - Grid.cellHeight;
        Slider.foreground.localScale = scale;

        BoxCollider hitbox = Slider.GetComponent<BoxCollider>();
        hitbox.size = scale;
        // The collider matches the track, centred at half its height and offset to z = -1.
        hitbox.center = new Vector3(0, scale.y * 0.5f, -1);

        Slider.ForceUpdate();
    }

    private void drawSections()
    {
        // get size for each section
        float itemSize = _height / _sections.Count;
        Grid.cellHeight = itemSize;

        for (int i = 0, count = _sections.Count; i < count; i++)
        {
            GameObject item = NGUITools.AddChild(Grid.gameObject, ItemPrefab.gameObject);
            UILabel label = item.GetComponent<UILabel>();

            label.text = _sections[i];
            label.transform.localScale = new Vector3(itemSize, itemSize, 1);

            _items.Add(label);
        }

        Grid.Reposition();
        _postInit = true;
    }
}
