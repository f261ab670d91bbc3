using System.Globalization;
using System.Text;

namespace DorsaRen
{
    internal static class Utils
    {
        /// <summary>
        /// With AppState's TranslateChars option on, gives the text in plain ASCII letters for
        /// scoreboards ("MÜLLER Jörg" becomes "MULLER Jorg"); with it off, the text unchanged.
        /// </summary>
        public static string TranslateChars(string text)
        {
            if (string.IsNullOrEmpty(text) || AppState.Instance == null || !AppState.Instance.TranslateChars)
                return text;

            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (c < 128)
                    builder.Append(c);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                else
                    builder.Append(Translate(c));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Letters that have no plain form after their accents are taken off
        /// </summary>
        private static string Translate(char c)
        {
            switch (c)
            {
                case 'ß': return "ss";
                case 'Æ': return "AE";
                case 'æ': return "ae";
                case 'Œ': return "OE";
                case 'œ': return "oe";
                case 'Ø': return "O";
                case 'ø': return "o";
                case 'Ł': return "L";
                case 'ł': return "l";
                case 'Đ': return "D";
                case 'đ': return "d";
                case 'ı': return "i";
                default: return "?";
            }
        }
    }
}
