/*
 * Renders a string into a new texture sized to fit it and stores it in the texture library under a
 * given name, doing nothing and returning false when that name already exists. Optionally a
 * second, scaled string in another font is placed to the left of the text, and any number of drop
 * shadows are drawn behind it at fixed offsets. RenderTextTexture first computes extra room for
 * the left string and for the shadows, creates a transparent render target of the combined size,
 * then draws the left string, the shadows and the text in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace PrivaLix.Sprite
{
    public class TextWriterDropShadow
    {
        /// <summary>
        /// Offset of this shadow copy relative to the main text, in pixels; negative values push
        /// the text right or down inside the texture to make room.
        /// </summary>
        public Vector2 Offset;
        public Color Color;

        public TextWriterDropShadow(Vector2 offset, Color color)
        {
            Offset = offset;
            Color = color;
        }
    }

    public class TextTextureWriter
    {
        private TextureLibrary _textureLibrary;
        private SpriteBatch _spriteBatch;

        public TextTextureWriter(TextureLibrary textureLibrary)
        {
            _textureLibrary = textureLibrary;

            if (_textureLibrary.Graphics != null)
            {
                _spriteBatch = new SpriteBatch(_textureLibrary.Graphics);
            }
        }

        public bool CreateTextSprite(SpriteFont spriteFont, string textureRegionName, string textString)
        {
            // Plain white text with no left string and no shadows.
            return CreateTextSprite(spriteFont, textureRegionName, textString, Color.White, null);
        }

        public bool CreateTextSprite(SpriteFont spriteFont, string textureRegionName, string textString, Color textColor, List<TextWriterDropShadow> dropShadows)
        {
            // create the text sprite and put it into the texture library
            if (_textureLibrary.TextureRegionExists(textureRegionName) == false)
            {
                // Passing a null second font with an empty string and scale 1 skips the whole
                // left-string block, leaving its extents at zero.
                Texture2D textTexture = RenderTextTexture(spriteFont, textString, textColor, null, "", 1.0f, Vector2.Zero, dropShadows);
                _textureLibrary.AddTextureRegion(textureRegionName, textTexture);
                return true;
            }

            return false;
        }

        public bool CreateButtonGuideTextSprite(SpriteFont textSpriteFont, SpriteFont buttonGuideSpriteFont, string textureRegionName, string textString, string buttonGuideText, float buttonGuideScale, Vector2 buttonGuidePositionOffset)
        {
            return CreateButtonGuideTextSprite(textSpriteFont, buttonGuideSpriteFont, textureRegionName, textString, buttonGuideText, buttonGuideScale, buttonGuidePositionOffset, Color.White, null);
        }

        public bool CreateButtonGuideTextSprite(SpriteFont textSpriteFont, SpriteFont buttonGuideSpriteFont, string textureRegionName, string textString, string buttonGuideText, float buttonGuideScale, Vector2 buttonGuidePositionOffset, Color textColor, List<TextWriterDropShadow> dropShadows)
        {
            // create the text sprite and put it into the texture library
            if (_textureLibrary.TextureRegionExists(textureRegionName) == false)
            {
                Texture2D textTexture = RenderTextTexture(
                        textSpriteFont, 
                        textString, 
                        textColor, 
                        buttonGuideSpriteFont, 
                        buttonGuideText, 
                        buttonGuideScale, 
                        buttonGuidePositionOffset,
                        dropShadows);
                _textureLibrary.AddTextureRegion(textureRegionName, textTexture);
                return true;
            }

            return false;
        }

        private Texture2D RenderTextTexture(SpriteFont textSpriteFont, string textString, Color textColor, SpriteFont buttonGuideSpriteFont, string buttonGuideText, float buttonGuideScale, Vector2 buttonGuidePositionOffset, List<TextWriterDropShadow> dropShadows)
        {
            if (textSpriteFont != null)
            {
                // measure the size of the text
                Vector2 textExtents = textSpriteFont.MeasureString(textString);

                // create a render target, the size of the text plus room for button guide if desired
                // with a little padding
                float buttonGuideXPadding = 0.0f;
                Vector2 buttonGuideExtents = Vector2.Zero;
                if (buttonGuideSpriteFont != null)
                {
                    buttonGuideExtents = buttonGuideSpriteFont.MeasureString(buttonGuideText);
                    // Only the width is scaled; the height stays unscaled and is used later only
                    // to shift the left string upward.
                    buttonGuideExtents.X *= buttonGuideScale;

                    // include any offset as padding
                    buttonGuideExtents.X += System.Math.Abs(buttonGuidePositionOffset.X);
                    // Example: width 40 at scale 0.5 gives 20, plus |-4| gives 24 and padding 4;
                    // drawn at padding 4 plus offset -4, the left string starts at x 0 past the
                    // shadow shift, and the text at 24. With offset +4 the width is also 24,
                    // padding is 0 and the string starts at 4.
                    if (buttonGuidePositionOffset.X < 0.0f)
                    {
                        // if x is negative we'll need to offset the rendering
                        // capture the amount so we can use it when we draw the text.  
                        buttonGuideXPadding = -buttonGuidePositionOffset.X;
                    }

                    // Rounding up to a whole pixel keeps the later int cast from shaving a
                    // fractional column off the reserved width.
                    buttonGuideExtents.X = (float)System.Math.Ceiling(buttonGuideExtents.X);
                }

                Vector2 dropShadowOffset = Vector2.Zero;
                Vector2 dropShadowSize = Vector2.Zero;
                if (dropShadows != null)
                {
                    Vector2 shadowNegativeExtents = Vector2.Zero;
                    Vector2 shadowPositiveExtents = Vector2.Zero;

                    // Tracks the most negative and most positive offset on each axis separately;
                    // zero offsets change nothing, and an empty list leaves both at zero.
                    foreach (var shadow in dropShadows)
                    {
                        if (shadow.Offset.X < 0)
                        {
                            shadowNegativeExtents.X = System.Math.Min(shadowNegativeExtents.X, shadow.Offset.X);
                        }

                        if (shadow.Offset.Y < 0)
                        {
                            shadowNegativeExtents.Y = System.Math.Min(shadowNegativeExtents.Y, shadow.Offset.Y);
                        }

                        if (shadow.Offset.X > 0)
                        {
                            shadowPositiveExtents.X = System.Math.Max(shadowPositiveExtents.X, shadow.Offset.X);
                        }

                        if (shadow.Offset.Y > 0)
                        {
                            shadowPositiveExtents.Y = System.Math.Max(shadowPositiveExtents.Y, shadow.Offset.Y);
                        }
                    }

                    // Example: shadows (2, 2) and (-1, 3) give negative extents (-1, 0) and
                    // positive (2, 3), so content is shifted by (1, 0) and the target grows by (3,
                    // 3); the (-1, 3) shadow then lands at x 0 inside the texture.
                    dropShadowOffset.X = System.Math.Abs(shadowNegativeExtents.X);
                    dropShadowOffset.Y = System.Math.Abs(shadowNegativeExtents.Y);

                    // The target's width and height add these sizes to the text size, each term
                    // truncated to int separately; the height comes from the text and shadows
                    // alone, so the left string does not enlarge it.
                    dropShadowSize.X = System.Math.Abs(shadowNegativeExtents.X) + System.Math.Abs(shadowPositiveExtents.X);
                    dropShadowSize.Y = System.Math.Abs(shadowNegativeExtents.Y) + System.Math.Abs(shadowPositiveExtents.Y);
                }

                // create a render target of the desired size
                RenderTarget2D renderTarget = 
                    new RenderTarget2D(
                        _textureLibrary.Graphics, 
                        (int)textExtents.X + (int)buttonGuideExtents.X + (int)dropShadowSize.X,
                        (int)textExtents.Y + (int)dropShadowSize.Y);

                // Binding the new target redirects the following draws into it, and clearing to
                // transparent leaves uncovered pixels with zero alpha.
                _textureLibrary.Graphics.SetRenderTarget(renderTarget);
                _textureLibrary.Graphics.Clear(Color.Transparent);
                {
                    // draw text to render target
                    _spriteBatch.Begin(
                        SpriteSortMode.Immediate,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        null,
                        null);
                    {
                        // The left string is drawn in white regardless of textColor, raised by a
                        // quarter of its unscaled height times the scale.
                        if (buttonGuideSpriteFont != null)
                        {
                            _spriteBatch.DrawString(
                                buttonGuideSpriteFont,
                                buttonGuideText,
                                dropShadowOffset + new Vector2(buttonGuideXPadding, buttonGuideExtents.Y * -0.25f * buttonGuideScale) + buttonGuidePositionOffset,
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                buttonGuideScale,
                                SpriteEffects.None,
                                1f);
                        }

                        // Text starts after the full reserved left width, which already includes
                        // any offset and padding, plus the shadow shift.
                        Vector2 localTextOffset = dropShadowOffset + new Vector2(buttonGuideExtents.X, 0.0f);

                        if (dropShadows != null)
                        {
                            // Immediate mode draws in call order, so every shadow is painted
                            // before the main text and the text ends up on top.
                            foreach (var shadow in dropShadows)
                            {
                                _spriteBatch.DrawString(
                                    textSpriteFont,
                                    textString,
                                    localTextOffset + shadow.Offset,
                                    shadow.Color);
                            }
                        }

                        _spriteBatch.DrawString(
                            textSpriteFont,
                            textString,
                            localTextOffset,
                            textColor);
                    }
                    _spriteBatch.End();

                    // Unbinding returns drawing to the back buffer and lets the returned target be
                    // used as a texture.
                    _textureLibrary.Graphics.SetRenderTarget(null);

                    return renderTarget;
                }
            }

            return null;
        }
    }
}
