/*
 * Loads the text resource for the selected language, splits it into lines and serves strings by
 * 1-based line number. A line can also be looked up relative to a "## name" section header
 * recorded by Filter. Initialize re-splits only when the file text changed, then refreshes every
 * LocalizedText that subscribed while it was uninitialized. Text segments written as
 * #singular|plural# are resolved by FilterPlural. GetCapitalized wraps uppercase characters in
 * size rich-text tags.
 */
using System.Collections.Generic;

using UnityEngine;

	public static class Localization
	{
        /// <summary>
        /// Holds the last loaded file text, so Initialize can skip re-splitting when the resource
        /// is unchanged.
        /// </summary>
        static string current = string.Empty;
        public static string[] texts;
        public static Dictionary<string, int> indexes;
        public const int langCount = 2;
        public static int currentLang = -1;

        public static bool rtl
        {
            get
            {
                return currentLang == 3; //Árabe
            }
        }

        public static bool Initialize()
        {
            bool refreshing = false;
            int selectedLang = Options.language.content;
            string file = FileName(selectedLang);
            TextAsset textAsset = Resources.Load("Localization/" + file) as TextAsset;

            string text = textAsset.text;

            // The split and index rebuild run only when the text differs from the last load; the
            // return value tells callers whether the content changed.
            if (text != current)
            {
                current = text;
                texts = text.Split('\n');
                Filter();
                refreshing = true;
            }

            currentLang = selectedLang;
            // This must be set before the loop below, so each subscriber's Refresh sets its text
            // instead of subscribing again.
            initialized = true;

            if (waitingInitialization != null)
            {
                for (int t = 0; t < waitingInitialization.Count; t++)
                {
                    if (waitingInitialization[t] != null)
                    {
                        waitingInitialization[t].Refresh();
                    }
                }
                waitingInitialization.Clear();
            }

            return refreshing;
        }

        public static int GetLang()
		{
            // A Spanish system language maps to 1 and everything else to 0, matching the cases in
            // FileName.
            return (Application.systemLanguage == SystemLanguage.Spanish ? 1 : 0);
		}

		public static string FileName(int _lang)
		{
            // Any value other than 1 falls back to the English file.
            string lang = "L_EN";
            switch (_lang)
            {
                case 0:
                    lang = "L_EN";
                    break;
                case 1:
                    lang = "L_ES";
                    break;
            }

			return lang;
		}

		
		/// <summary>
		/// Each line is trimmed at the end, which also drops a '\r' left by Split, and literal
		/// backslash-n becomes a newline. A "##" line maps its name (from the fourth character) to
		/// i + 2, the 1-based number of the next line. A header "## notifications" at index 10
		/// stores 12, and GetText("notifications", 0) returns texts[11]. A duplicate header name
		/// makes Dictionary.Add throw.
		/// </summary>
		static void Filter()
		{
            indexes = new Dictionary<string, int>();
            for (int i = 0; i < texts.Length; i++)
			{
                string onText = texts[i];

                texts[i] = onText.Replace("\\n", "\n").TrimEnd();

                if (onText.StartsWith("##"))
                {
                    indexes.Add(texts[i].Substring(3).TrimEnd(), i + 2);
                }
            }
		}

        public static string GetText(string _index, int _id, bool _plural = false)
        {
            if (texts == null)
            {
                Initialize();
            }
            if (string.IsNullOrEmpty(_index))
            {
                return GetText(_id, _plural);
            }
            else
            {
                // An unknown section name throws KeyNotFoundException from the dictionary indexer.
                int index = indexes[_index];
                return GetText(index + _id, _plural);
            }
        }

        public static string GetText(int _id, bool _plural = false)
		{
            // Ids are 1-based, so 0 is rejected with "ERR".
            if(_id == 0)
            {
                Debug.LogError("!!!");
                return "ERR";
            }
			if(texts == null)
			{
				Initialize();
			}
			string text ="NOT FOUND";
			// Ids past the last line give "NOT FOUND".
			if(texts.Length > _id - 1)
			{
				text = texts[_id - 1];
                text = FilterPlural(text, _plural);
            }
			return text;
		}

        public static bool initialized = false;

        /// <summary>
        /// Builds rich text where every character that ToUpper leaves unchanged, except newline and
        /// space, is wrapped in a size tag. Digits and punctuation therefore also get the tag. With
        /// _special the size is scaled by Screen.height/747, so 130 at a height of 1080 becomes
        /// round(187.95) = 188.
        /// </summary>
        public static string GetCapitalized(int _id, int _size, bool _special, string _index = "")
        {
            List<char> num = new List<char>();
            List<char> excluded = new List<char>();
            num.AddRange(new char[] { 'A', 'B', 'C', 'D', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'X', 'Y', 'Z', 'Ñ', 'Ç', '¡', '!', 'É' });
            excluded.AddRange(new char[] { '\n', ' ' });
            string str = GetText(_index, _id, false);
            string text = string.Empty;
            float size = _size;
            if (_special)
            {
                size = _size * ((float)Screen.height/747);
            }
            string text1 = string.Concat("<size=", Mathf.RoundToInt(size).ToString(), ">");
            for (int i = 0; i < str.Length; i++)
            {
                string text2 = string.Empty;
                if (str[i].ToString().ToUpper() == str[i].ToString() && !excluded.Contains(str[i]))
                {
                    text2 = string.Concat(text1, str[i].ToString(), "</size>");
                }
                else
                {
                    text2 = str[i].ToString();
                }
                text = string.Concat(text, text2);
            }
            return text;
        }

        /// <summary>
        /// Each pair of '#' marks a segment; it is resolved by PickPlural and then every occurrence
        /// of it is replaced. "1 #cat|cats#" with _plural true gives "1 cats". An unpaired last '#'
        /// is left as is.
        /// </summary>
        private static string FilterPlural(string _s, bool _plural)
        {
            if (!_s.Contains("#")) {
                return _s;
            }
            List<string> pluralMorcels = new List<string>();
            List<string> newMorcels = new List<string>();
            int keptIndex = -1;
            bool opened = false;
            for(int i = 0; i < _s.Length; i++) {
                if(_s[i] == '#') {
                    if(!opened) {
                        keptIndex = i;
                        opened = true;
                    }else {
                        string pluralMorce = _s.Substring(keptIndex, i + 1 - keptIndex);
                        pluralMorcels.Add(pluralMorce);
                        newMorcels.Add(PickPlural(pluralMorce, _plural));
                        opened = false;
                    }
                }
            }
            for(int i = 0; i < pluralMorcels.Count; i++) {
                _s = _s.Replace(pluralMorcels[i], newMorcels[i]);
            }
            return _s;
        }

        /// <summary>
        /// Uses the last '|' after the opening '#'; without one the segment is returned with its
        /// '#' marks. For "#cat|cats#" the separator is at 4: plural is Substring(5, 10 - 6) =
        /// "cats", singular is Substring(1, 3) = "cat".
        /// </summary>
        private static string PickPlural(string _morce, bool _plural)
        {
            int separatorIndex = -1;
            for(int i = 1; i < _morce.Length; i++) {
                if(_morce[i] == '|') {
                    separatorIndex = i;
                }
            }
            if(separatorIndex < 0) {
                return _morce;
            }
            string newMorce = string.Empty;
            if(_plural) {
                newMorce = _morce.Substring(separatorIndex + 1, _morce.Length - (2 + separatorIndex));
            }else {
                newMorce = _morce.Substring(1, separatorIndex - 1);
            }
            return newMorce;
        }

        static List<LocalizedText> waitingInitialization;

        /// <summary>
        /// The list is created lazily, duplicates are ignored, and Initialize clears it after
        /// refreshing its entries.
        /// </summary>
        public static void SubscribeInitialization(LocalizedText _text)
        {
            if(waitingInitialization == null) {
                waitingInitialization = new List<LocalizedText>(100);
            }
            if(!waitingInitialization.Contains(_text)) {
                waitingInitialization.Add(_text);
            }
        }
    }
