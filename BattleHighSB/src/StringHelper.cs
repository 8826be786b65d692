using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace BattleHighSB
{
    public class StringHelper
    {
        /// <summary>
        /// Wraps a string that has already been built to fit within a specified constant width
        /// </summary>
        /// <param name="originalText"></param>
        /// <param name="font"></param>
        /// <param name="widthLimit"></param>
        /// <returns>The word-wrapped string if the original exceeds the designated width</returns>
        public static string WrapString(string originalText, SpriteFont font, float widthLimit)
        { string wrappedString; WrapString(ref originalText, font, widthLimit, out wrappedString); return wrappedString; }

        /// <summary>
        /// Breaks only at whitespace: a single word wider than the limit stays on one line, and
        /// every whitespace character, tabs and newlines included, becomes a single space.
        /// </summary>
        public static void WrapString(ref string originalText, SpriteFont font, float widthLimit, out string finalText)
        {
            char[] chars = originalText.ToCharArray();

            finalText = "";

            Vector2 measure;

            string buffer = "";


            foreach (char ch in chars)
            {
                if (!char.IsWhiteSpace(ch))
                {
                    buffer += ch;
                }
                else
                {
                    buffer += " ";

                    // Measures only the current line, the text after the last line break.
                    measure = font.MeasureString(finalText.Substring(finalText.LastIndexOf('\n') + 1) + buffer);


                    if (measure.X <= widthLimit)
                    {
                        finalText += buffer;
                    }
                    else
                    {
                        // The newline goes before the word that overflowed, so the line that
                        // fitted stays intact.
                        finalText += "\n" + buffer;

                    }


                    buffer = "";
                }


            }


            // The final word has no trailing whitespace to trigger a check inside the loop, so it
            // is measured and placed here.
            measure = font.MeasureString(finalText.Substring(finalText.LastIndexOf('\n') + 1) + buffer);


            if (measure.X <= widthLimit)
            {
                finalText += buffer;
            }
            else
            {
                finalText += "\n" + buffer;

            }

            buffer = "";

            chars = null;
        }
    }

}
