using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Sprite
{
    /// <summary>
    /// Copies several textures into one, row by row, so they can be drawn from a single texture.
    /// </summary>
    public static class TexturePacker
    {
        private const int MAX_ROW_WIDTH = 1024;

        /// <summary>
        /// Packs the textures into a new texture and appends, in order, the rectangle each one
        /// takes in it to sourceRects.
        /// </summary>
        public static Texture2D PackSprites(GraphicsDevice graphicsDevice, List<Texture2D> textures, List<Rectangle> sourceRects)
        {
            int rowWidth = MAX_ROW_WIDTH;
            foreach (Texture2D texture in textures)
            {
                rowWidth = Math.Max(rowWidth, texture.Width);
            }

            // Lay the textures out left to right, starting a new row when one does not fit.
            int x = 0, y = 0, rowHeight = 0, packedWidth = 1;
            int firstRect = sourceRects.Count;
            foreach (Texture2D texture in textures)
            {
                if (x + texture.Width > rowWidth)
                {
                    x = 0;
                    y += rowHeight;
                    rowHeight = 0;
                }
                sourceRects.Add(new Rectangle(x, y, texture.Width, texture.Height));
                x += texture.Width;
                rowHeight = Math.Max(rowHeight, texture.Height);
                packedWidth = Math.Max(packedWidth, x);
            }
            int packedHeight = Math.Max(1, y + rowHeight);

            Texture2D packedTexture = new Texture2D(graphicsDevice, packedWidth, packedHeight);
            for (int i = 0; i < textures.Count; i++)
            {
                Rectangle rect = sourceRects[firstRect + i];
                Color[] pixels = new Color[rect.Width * rect.Height];
                textures[i].GetData(pixels);
                packedTexture.SetData(0, rect, pixels, 0, pixels.Length);
            }

            return packedTexture;
        }
    }
}
