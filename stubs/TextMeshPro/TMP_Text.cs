// Stand-in for TextMeshPro's text components: the text and its settings as plain values, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = string.Empty;
        private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public float fontSize { get; set; } = 36f;

        public Material fontMaterial { get; set; }

        public int maxVisibleCharacters { get; set; } = 99999;

        // The characters as laid out: rich-text tags are left out and a <sprite> tag counts as one character.
        public TMP_TextInfo textInfo
        {
            get
            {
                // Rebuilt on read whenever the text has changed; TextMeshPro refreshes it only
                // when the mesh is regenerated.
                if (_textInfo == null || _textInfo.Source != _text)
                {
                    _textInfo = new TMP_TextInfo(_text);
                }
                return _textInfo;
            }
        }

        // Lays the characters out now.
        public void ForceMeshUpdate()
        {
            _textInfo = new TMP_TextInfo(_text);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public struct TMP_CharacterInfo
    {
        public char character;
    }

    public class TMP_TextInfo
    {
        public const char SpriteCharacter = '\uE000';

        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;

        internal string Source { get; }

        internal TMP_TextInfo(string source)
        {
            Source = source;
            var characters = new List<TMP_CharacterInfo>();
            for (int i = 0; i < source.Length; i++)
            {
                int end = source[i] == '<' ? source.IndexOf('>', i + 1) : -1;
                // Any run that starts with <letter, </ or <# is dropped as a tag here; TextMeshPro
                // drops only the tags it recognises.
                if (end > i + 1 && (char.IsLetter(source[i + 1]) || source[i + 1] == '/' || source[i + 1] == '#'))
                {
                    if (string.CompareOrdinal(source, i + 1, "sprite", 0, 6) == 0)
                    {
                        characters.Add(new TMP_CharacterInfo { character = SpriteCharacter });
                    }
                    i = end;
                    continue;
                }
                characters.Add(new TMP_CharacterInfo { character = source[i] });
            }
            characterInfo = characters.ToArray();
            characterCount = characterInfo.Length;
        }
    }
}
