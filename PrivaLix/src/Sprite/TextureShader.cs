/*
 * Bakes a pixel shader into a new texture: it draws an existing texture region through the shader
 * into a render target the size of that region and stores the result in the texture library under
 * a derived name. The SpriteBatch is created only when the library has a graphics device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Sprite
{
    public class TextureShader
    {
        private TextureLibrary _textureLibrary;
        private SpriteBatch _spriteBatch;

        public TextureShader(TextureLibrary textureLibrary)
        {
            _textureLibrary = textureLibrary;

            if (_textureLibrary.Graphics != null)
            {
                _spriteBatch = new SpriteBatch(_textureLibrary.Graphics);
            }
        }

        /// <summary>
        /// Returns false and renders nothing when the source region or the shader is missing, or the
        /// shaded name is already taken. Repeat calls therefore reuse the first result.
        /// </summary>
        public bool CreateShadedTexture(string textureName, Microsoft.Xna.Framework.Graphics.Effect pixelShader, string textureNameExtension)
        {
            if (_textureLibrary.TextureRegionExists(textureName) == true && pixelShader != null)
            {
                // The derived name is the source name, a dot, then the extension, so "hero" with
                // "glow" gives "hero.glow".
                string shadedTextureName = string.Format("{0}.{1}", textureName, textureNameExtension);

                if (_textureLibrary.TextureRegionExists(shadedTextureName) == false)
                {
                    Texture2D renderTarget = RenderTextureWithShader(_textureLibrary.GetTextureRegion(textureName), pixelShader);
                    _textureLibrary.AddTextureRegion(shadedTextureName, renderTarget);

                    return true;
                }
            }

            return false;
        }

        private Texture2D RenderTextureWithShader(TextureRegion sourceTextureRegion, Effect shader)
        {
            if (shader != null)
            {
                // Size comes from the region's SourceRect when set, else the whole texture; a
                // 64x32 region of a 512x512 sheet yields a 64x32 target.
                int renderTargetWidth = sourceTextureRegion.SourceRect.HasValue ? sourceTextureRegion.SourceRect.Value.Width : sourceTextureRegion.Texture.Width;
                int renderTargetHeight = sourceTextureRegion.SourceRect.HasValue ? sourceTextureRegion.SourceRect.Value.Height : sourceTextureRegion.Texture.Height;

                RenderTarget2D renderTarget = new RenderTarget2D(_textureLibrary.Graphics, renderTargetWidth, renderTargetHeight);

                _textureLibrary.Graphics.SetRenderTarget(renderTarget);
                // Clearing to transparent leaves any pixel the draw does not cover with zero
                // alpha.
                _textureLibrary.Graphics.Clear(Color.Transparent);
                {
                    _spriteBatch.Begin(
                        SpriteSortMode.Texture,
                        null,
                        null,
                        null,
                        null,
                        shader);
                    {
                        // Drawing the SourceRect at Vector2.Zero puts the region at the target's
                        // top-left, filling it exactly.
                        _spriteBatch.Draw(
                            sourceTextureRegion.Texture,
                            Vector2.Zero,
                            sourceTextureRegion.SourceRect,
                            Color.White);
                    }
                    _spriteBatch.End();

                    // The target is unbound from the device before being returned, so it can be
                    // sampled as a texture; RenderTarget2D derives from Texture2D.
                    _textureLibrary.Graphics.SetRenderTarget(null);

                    return renderTarget;
                }
            }

            return null;
        }
    }       
}
