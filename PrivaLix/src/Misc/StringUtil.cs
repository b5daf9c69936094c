using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PrivaLix.Misc
{
    /// <summary>
    /// Utility functions for strings.
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// Performs a word wrap.
        /// </summary>
        /// <param name="measureFont"></param>
        /// <param name="sourceString"></param>
        /// <param name="wrapWidth"></param>
        /// <returns></returns>
        public static string WrapString(SpriteFont measureFont, string sourceString, float wrapWidth)
        {
            string curLine = string.Empty;
            string returnString = string.Empty;

            // Loop on words
            string[] words = sourceString.Split(' ');
            foreach (string word in words)
            {
                // The check measures the current line with its trailing space plus the next word.
                // A first word wider than wrapWidth emits a blank line before it, and an overlong
                // word still gets a line to itself. Only spaces split words, and existing newlines
                // are not measured separately.
                if (measureFont.MeasureString(curLine + word).X > wrapWidth)
                {
                    returnString += curLine + "\n";
                    curLine = string.Empty;
                }

                curLine += word + ' ';
            }

            returnString += curLine;

            return returnString;
        }
    }
}
