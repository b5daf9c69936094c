/*
 * Draws a full-screen coloured quad on the HUD and moves its alpha toward a target at a fixed rate
 * per second, to fade scenes in and out. Initialize must run first: it adds the quad and starts it
 * opaque black with a target of 1, so the screen stays covered until TargetAlpha is lowered.
 * Update then steps the alpha each frame, and Cleanup removes the quad.
 */
using PrivaLix;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RobotLegionLib.Menu
{
    public class ScreenFader
    {
        private const string FADER_QUAD = "FaderQuad";

        private SpriteRenderingData _faderQuad;

        private Color _faderColor;
        private float _faderAlpha;
        private float _targetAlpha;
        private float _fadeRate;

        public ScreenFader()
        {
        }

        public Color FaderColor
        {
            get { return _faderColor; }
            set { _faderColor = value;  }
        }

        public float TargetAlpha
        {
            get { return _targetAlpha; }
            // The value is clamped to 0..1, so a target of 1.5 becomes 1.
            set { _targetAlpha = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        public float FadeRate
        {
            get { return _fadeRate; }
            set { _fadeRate = value; }
        }

        public bool IsTransitioning
        {
            // An exact comparison works here because Update clamps the last step onto the target.
            get { return (_targetAlpha != _faderAlpha); }
        }

        public void Initialize()
        {
            TextureRegion faderTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(FADER_QUAD);
            // The scale on each axis is the viewport size divided by the texture size, so the quad
            // covers the default viewport whatever the texture's dimensions.
            Vector2 relativeScale = new Vector2((float)Camera.DEFAULT_VIEWPORT_WIDTH / faderTexture.Texture.Width, (float)Camera.DEFAULT_VIEWPORT_HEIGHT / faderTexture.Texture.Height);

            _faderQuad = SpriteRenderingData.Create(SpatialItemType.Static, faderTexture, Vector2.Zero, relativeScale, 0.15f);
            BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(_faderQuad);

            _faderColor = Color.Black;
            _faderAlpha = 1.0f;
            _fadeRate = 1.0f;
            _targetAlpha = 1.0f;

            UpdateQuadColor();
        }

        public void Cleanup()
        {
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_faderQuad);
            _faderQuad = null;
        }

        public void Update(float deltaSeconds)
        {
            if (_faderAlpha != _targetAlpha)
            {
                // Example: with rate 1, alpha 0.1, target 0 and a 0.25 s frame, the step of -0.25
                // gives -0.15, which is clamped to 0. A zero or negative rate leaves the alpha
                // where it is.
                float alphaDiff = _fadeRate * deltaSeconds;
                if (_faderAlpha >= _targetAlpha)
                {
                    alphaDiff *= -1;
                }

                // Kept between the current alpha and the target, so the last step lands on it.
                _faderAlpha = MathHelper.Clamp(_faderAlpha + alphaDiff, MathHelper.Min(_faderAlpha, _targetAlpha), MathHelper.Max(_faderAlpha, _targetAlpha));
                UpdateQuadColor();
            }
        }

        private void UpdateQuadColor()
        {
            // Multiplying the colour by alpha scales all four channels, and a fully transparent
            // quad is hidden.
            _faderQuad.SpriteColor = _faderColor * _faderAlpha;
            _faderQuad.Visibility = (_faderAlpha > 0.0f);
        }
    }
}
