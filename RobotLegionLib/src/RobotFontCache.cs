using System.Collections.Generic;
using PrivaLix.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RobotLegionLib
{
    /// <summary>
    /// Manages most loaded spritefonts.
    /// </summary>
    public class RobotFontCache
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RobotFontCache(Game game)
        {
            _game = game;
            _loadedSpriteFonts = new Dictionary<string, SpriteFont>(32);
        }

        /// <summary>
        /// Get the xnb file of the requested spritefont.
        /// </summary>
        /// <param name="fontPath">The path, relative to Content.</param>
        public SpriteFont GetSpriteFont(string fontPath)
        {
            SpriteFont spriteFont;
            // Fonts are keyed by exact path string, so different spellings of one path load twice.
            bool fontLoaded = _loadedSpriteFonts.TryGetValue(fontPath, out spriteFont);

            // Found already-loaded font.
            if (fontLoaded)
                return spriteFont;

            // Did not find already-loaded font, so load.
            spriteFont = _game.Content.Load<SpriteFont>(fontPath);
            // The load above throws if the asset is missing, so failed paths are never cached.
            _loadedSpriteFonts.Add(fontPath, spriteFont);

            return spriteFont;
        }

        private Game _game;
        private Dictionary<string, SpriteFont> _loadedSpriteFonts;
    }
}
