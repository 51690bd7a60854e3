/*
 * Binds a UI Text to a localized line. Start calls Initialize, which refreshes the text and
 * registers the component once in the static all list used by RefreshAll. Refresh defers to
 * Localization's subscriber list until localization is initialized. Otherwise it fetches the text
 * by section and id, optionally capitalized or uppercased, appends suffix and passes it to Set. In
 * right-to-left mode Set swaps rich-text tags for '|' markers and back around building a GUIStyle
 * from the text's font.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class LocalizedText : MonoBehaviour
{
    public int id = -1;
    public string index = string.Empty;
    private bool setup = false;
    public string suffix = string.Empty;
    public bool upperCase = false;
    public bool capitalized = false;
    public int capitalizedSize = 130;
    public bool capitalizedSP = false;
    public bool adapted = false;
    public bool special = false;
    private string lastText = string.Empty;
    private Text m_text = null;
    /// <summary>
    /// The Text component is fetched lazily, and its original best-fit flag is recorded on first
    /// access so Set can reapply it.
    /// </summary>
    public Text text
    {
        get
        {
            if(m_text == null)
            {
                m_text = GetComponent<Text>();
                bestFit = m_text.resizeTextForBestFit;
            }
            return m_text;
            
        }
    }

    void Start()
	{
        Initialize();        
	}

    public static List<LocalizedText> all;

    public void Initialize()
    {
        // A negative id, the default -1, means no refresh and no registration.
        if (id >= 0)
        {
            Refresh();
            // setup keeps a repeated Initialize call from adding this component to all twice.
            if(!setup)
            {
                if(all == null)
                {
                    all = new List<LocalizedText>();
                }
                all.Add(this);
                setup = true;
            }
        }
    }

    public void Refresh()
    {
        if(!Localization.initialized)
        {
            Localization.SubscribeInitialization(this);
        }else
        {
            if (id >= 0)
            {
                string localized = string.Empty;
                if(capitalized)
                {
                    localized = Localization.GetCapitalized(id, capitalizedSize, capitalizedSP, index);
                }else
                    localized = Localization.GetText(index, id);
                if(upperCase)
                {
                    localized = localized.ToUpper();
                }
                localized += suffix;
                Set(localized);
            }
        }
    }

    public void Set(string _text)
    {
        // lastText skips all work when the same string is set again; Append keeps it in sync.
        if(_text != lastText)
        {
            // Best-fit stays on only if the Text originally had it and the layout is left-to-right
            // or adapted is set.
            text.resizeTextForBestFit = bestFit && (!Localization.rtl || adapted);
            lastText = _text;

            if(Localization.rtl) 
            {
                bool hasRichText = false;
                if (text.supportRichText && _text.Contains("</")) {
                    hasRichText = true;
                    _text = Tags(_text);
                }
                
                GUIStyle gs = new GUIStyle();
                gs.font = text.font;
                gs.fontSize = text.fontSize;
                gs.fontStyle = text.fontStyle;
                                
                if (hasRichText) {
                    _text = RestoreTags(_text);
                }

            }

            if (text.text != _text)
            {
                text.text = _text;
            }
        }
    }

    /// <summary>
    /// In RTL mode the new text goes before the current text, otherwise after it. Appending "a" to
    /// "b" with ", " gives "b, a" left-to-right and "a, b" right-to-left.
    /// </summary>
    public void Append(string _text, string _separator)
    {
        if(Localization.rtl)
        {
            text.text = _text + _separator + text.text;
        }else
        {
            text.text = text.text + _separator + _text;
        }
        lastText = text.text;
    }

    List<string> markTags;
    private bool bestFit;

    /// <summary>
    /// Scans from the end and collects each &lt;...&gt; tag into markTags, last tag first,
    /// replacing it in place with '|'. Because edits move backward, the indexes still to be visited
    /// stay valid.
    /// </summary>
    private string Tags(string _original) {
        if (markTags == null) {
            markTags = new List<string>(10);
        }else {
            markTags.Clear();
        }
        bool found = false;
        int actualClose = -1;
        StringBuilder sb = new StringBuilder(_original);
        string searchString = _original;
        for(int i = searchString.Length - 1; i >= 0; i--) {
            if(!found && searchString[i] == '>') {
                actualClose = i;
                found = true;
            }else if(found && searchString[i] == '<') {
                markTags.Add(searchString.Substring(i, actualClose - i + 1));
                sb.Remove(i, actualClose - i + 1);
                sb.Insert(i, '|');
                found = false;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Also walks from the end, so the first '|' met takes markTags[0], the last tag in the string,
    /// restoring the order Tags recorded.
    /// </summary>
    private string RestoreTags(string _original) {
        int actualMark = 0;
        StringBuilder sb = new StringBuilder(_original);
        string searchString = _original;
        for(int i = searchString.Length - 1; i >= 0; i--) {
            if(searchString[i] == '|') {
                sb.Remove(i, 1);
                sb.Insert(i, markTags[actualMark]);
                actualMark++;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Iterates backward so removing destroyed components, which compare equal to null in Unity,
    /// doesn't shift entries not yet visited.
    /// </summary>
    public static void RefreshAll()
    {
        for (int i = all.Count - 1; i >= 0; i--)
        {
            if (all[i] != null)
                all[i].Refresh();
            else
            {
                all.RemoveAt(i);
            }

        }
    }
}
