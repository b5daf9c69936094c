using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Sprite
{
    /// <summary>
    /// PostProcessEffect
    /// 
    /// Given a rectangle resolution, renders shader effects and scales to the displayed viewport.
    /// </summary>
    public class PostProcessEffect
    {
        GraphicsDevice _graphicsDevice;
        int _SourceWidth;
        int _SourceHeight;
        int _DestinationWidth;
        int _DestinationHeight;
        Effect _ShaderEffect;

        // self contained items only applicable if we have to render to a RT
        bool _UsesRenderTarget;
        RenderTarget2D _RenderTarget;
        SpriteBatch _SpriteBatch;
        Vector2 _ScaleVector;

        public PostProcessEffect(GraphicsDevice graphics, int displayDeviceWidth, int displayDeviceHeight)
        {
            _graphicsDevice = graphics;
            _SourceWidth = displayDeviceWidth;
            _SourceHeight = displayDeviceHeight;
            // Destination starts equal to the source and has no setter, so the size test alone
            // never calls for a render target.
            _DestinationWidth = _SourceWidth;
            _DestinationHeight = _SourceHeight;
            _ShaderEffect = null;

            UpdateRenderTargetUsage();
        }

        /// <summary>
        /// Each setter re-evaluates the need for a render target; a target that already exists
        /// keeps its old size and scale.
        /// </summary>
        public int SourceWidth { get { return _SourceWidth; } set { _SourceWidth = value; UpdateRenderTargetUsage(); } }
        public int SourceHeight { get { return _SourceHeight; } set { _SourceHeight = value; UpdateRenderTargetUsage(); } }
        public int DestinationWidth { get { return _DestinationWidth; } }
        public int DestinationHeight { get { return _DestinationHeight; } }
        public Effect Shader { get { return _ShaderEffect; } set { _ShaderEffect = value; UpdateRenderTargetUsage(); } }
        public bool UsesRenderTarget { get { return _UsesRenderTarget; } }

        private void UpdateRenderTargetUsage()
        {
            bool prevState = _UsesRenderTarget;
            _UsesRenderTarget = (_ShaderEffect != null ||
                                 _DestinationWidth != _SourceWidth || _DestinationHeight != _SourceHeight);

            // The target is created or dropped only when the need changes, not on every property
            // change.
            if (prevState != _UsesRenderTarget)
            {
                if (_UsesRenderTarget)
                    CreateRenderTarget();
                else
                    DisposeOfRenderTarget();
            }
        }

        /// <summary>
        /// Called internally when we want to switch from using RT to render.
        /// </summary>
        private void CreateRenderTarget()
        {
            // With no graphics device the flag can still be true while the target and batch stay
            // null.
            if (_graphicsDevice != null)
            {
                // Stretch factor from source to destination, e.g. 640x360 drawn to 1280x720 gives
                // 2 on both axes.
                _ScaleVector = new Vector2(_DestinationWidth / (float)_SourceWidth, _DestinationHeight / (float)_SourceHeight);
                _SpriteBatch = new SpriteBatch(_graphicsDevice);
                _RenderTarget = new RenderTarget2D(_graphicsDevice, _SourceWidth, _SourceHeight);
            }
        }

        /// <summary>
        /// Called internally when we want to switch between using RT to NOT render. Or, simply to destroy the RT when the application closes.
        /// </summary>
        private void DisposeOfRenderTarget()
        {
            // The GPU resources are disposed before the references are dropped.
            _ScaleVector = Vector2.One;
            if (_SpriteBatch != null) _SpriteBatch.Dispose();
            if (_RenderTarget != null) _RenderTarget.Dispose();
            _SpriteBatch = null;
            _RenderTarget = null;
        }

        /// <summary>
        /// Starts rendering to the RenderTarget, if applicable.
        /// </summary>
        public void StartRendering()
        {
            if (_UsesRenderTarget)
                _graphicsDevice.SetRenderTarget(_RenderTarget);
        }

        /// <summary>
        /// Stops rendering to the RenderTarget, if applicable. Otherwise, does nothing.
        /// </summary>
        public void FinishRendering()
        {
            if (_UsesRenderTarget)
                _graphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders our Rendertarget to the GraphicsDevice output. Uses shader effects and scales to GraphicsDevice display, if applicable. Otherwise, does nothing.
        /// </summary>
        public void RenderToScreen()
        {
            if (_UsesRenderTarget)
            {
                // render destination back to onto the display.
                _SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, _ShaderEffect);

                // Must follow FinishRendering, because a render target cannot be drawn while it is
                // still the active target.
                _SpriteBatch.Draw(_RenderTarget, Vector2.Zero, null, Color.White, 0, Vector2.Zero, _ScaleVector, SpriteEffects.None, 0);

                _SpriteBatch.End();
            }
        }
    }
}
