using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using PrivaLix.Spatial;

// Contains classes that manage Sprites.
namespace PrivaLix.Sprite
{
	/// <summary>
    /// Performs sprite rending assuming the availability of a spatial index and a set of 
    /// sprite rendering data objects with complete data.
	/// </summary>
    public class SpriteRenderer 
    {
        /// <summary>
        /// The underlying framework SpriteBatch that draws the sprites.
        /// </summary>
        private SpriteBatch _spriteBatch;

        /// <summary>
        /// The default camera can never be removed, so the camera list is never empty and index 0
        /// is always valid.
        /// </summary>
        private Camera _defaultCamera;

        /// <summary>
        /// List of cameras this renderer can utilize.
        /// </summary>
        private List<Camera> _cameraList;
        /// <summary>
        /// Which camera this renderer is utilizing for rendering
        /// </summary>
        private int _activeCameraIndex;
        /// <summary>
        /// Sampler state to use on sprites.  The default is linear.
        /// </summary>
        private SamplerState _samplerState;
        /// <summary>
        /// Blend state to use on sprites.  The default is alpha blend.
        /// </summary>
        private BlendState _blendState;

        /// <summary>
        /// List of raw results yielded from the rendering query retrieved from
        /// the spatial index.  This list is re-used rather than reallocated
        /// to reduce overhead and garbage.
        /// </summary>
        private List<SpatialItem> _spriteToDrawList;

        /// <summary>
        /// List of post-culled sprite items that are actually relevant to be drawn.
        /// This list is used to re-use a list reducing overhead and garbage.
        /// </summary>
        private List<SpatialItem> _finalSpriteToDrawList;

        /// <summary>
        /// Creates a sprite renderer capable of rendering to the specified viewport.
        /// </summary>
        /// <param name="viewportWidth">Width in pixels of the viewport.</param>
        /// <param name="viewportHeight">Height in pixels of the viewport.</param>
        /// <param name="initialCapacity">Initial capacity of sprites to draw."</param>
        public SpriteRenderer(GraphicsDevice graphics, ContentManager content, int viewportWidth, int viewportHeight, int initialCapacity)
        {
            _samplerState = SamplerState.LinearClamp;
            _blendState = BlendState.AlphaBlend;

            SetupCameraList(viewportWidth, viewportHeight);

            _spriteToDrawList = new List<SpatialItem>(initialCapacity);
            _finalSpriteToDrawList = new List<SpatialItem>(initialCapacity);

            // After all properties have been loaded, hurl a sprite batch across the pipeline to 
            // force it into VRAM.
            if (graphics != null)
            {
                // When graphics is given, content must also be given and must hold
                // "Textures/DefaultTexture", otherwise this throws. Without graphics the batch
                // stays null, and RenderFromSpatialIndex then fails in DoSpriteRender.
                _spriteBatch = new SpriteBatch(graphics);
                Texture2D pixelTexture = content.Load<Texture2D>("Textures/DefaultTexture");
                _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                for (int i = 0; i < 50000; i++)
                {
                    _spriteBatch.Draw(pixelTexture, Vector2.Zero, Color.White);
                }
                _spriteBatch.End();
            }
        }

        /// <summary>
        /// Gets the number of cameras this sprite renderer supports.
        /// </summary>
        public int CameraCount
        {
            get
            {
                return _cameraList.Count;
            }
        }

        /// <summary>
        /// Gets or sets the index of the camera being used for rendering within
        /// camera list.
        /// </summary>
        public int ActiveCameraIndex
        {
            get
            {
                return _activeCameraIndex;
            }
            set
            {
                // Out-of-range values are clamped rather than rejected. With 3 cameras, 5 becomes
                // 2 and -1 becomes 0.
                _activeCameraIndex = value;

                if (_activeCameraIndex < 0)
                    _activeCameraIndex = 0;
                else if (_activeCameraIndex >= _cameraList.Count)
                    _activeCameraIndex = _cameraList.Count - 1;
            }
        }

        /// <summary>
        /// The sampler state for sprites.
        /// </summary>
        public SamplerState SamplerState
        {
            get { return _samplerState; }
            set { _samplerState = value; }
        }

        /// <summary>
        /// The blend state for sprites.
        /// </summary>
        public BlendState BlendState
        {
            get { return _blendState; }
            set { _blendState = value; }
        }

        /// <summary>
        /// Adds the specified camera to the list of cameras supported by the
        /// sprite renderer.
        /// </summary>
        /// <param name="newCamera">New camera to add.</param>
        public void AddCamera(Camera newCamera)
        {
            // Contains uses the camera's equality, so adding the same camera twice keeps one
            // entry.
            if (!_cameraList.Contains(newCamera))
            {
                _cameraList.Add(newCamera);
            }
        }

        /// <summary>
        /// Removes the specified camera from the list of supporteedactive
        /// cameras.
        /// </summary>
        /// <param name="delCamera">Camera to remove.</param>
        public void RemoveCamera(Camera delCamera)
        {
            // The default camera that came with the sprite renderer by default
            // never leaves.
            if (!Object.ReferenceEquals(delCamera, _defaultCamera))
            {
                // Removing a camera listed before the active one shifts the list. The same index
                // may then point at a different camera; the reassignment below only clamps it.
                _cameraList.Remove(delCamera);
                // Force an update to ensure the active camera is valid.
                ActiveCameraIndex = ActiveCameraIndex;
            }
        }

        /// <summary>
        /// Gets a reference to the camera at the assigned index.
        /// </summary>
        /// <param name="index">Camera index to get.</param>
        /// <returns></returns>
        public Camera GetCamera(int index)
        {
            // An index outside 0 to CameraCount - 1 throws ArgumentOutOfRangeException.
            return _cameraList[index];
        }

        /// <summary>
        /// Gets a reference to the currently active camera, index by the the 
        /// active camera index.
        /// </summary>
        /// <returns>Currently active camera.</returns>
        public Camera GetActiveCamera()
        {
            return _cameraList[_activeCameraIndex];
        }

        /// <summary>
        /// Sets up the camera list used to render the scene.
        /// </summary>
        private void SetupCameraList(int viewportWidth, int viewportHeight)
        {
            // The sprite renderer initializes with one camera by default.
            _defaultCamera = new Camera(viewportWidth, viewportHeight);
            _cameraList = new List<Camera>(8);
            _cameraList.Add(_defaultCamera);
            _activeCameraIndex = 0;
        }

        /// <summary>
        /// Renders the objects from the spatial index within the current
        /// viewport.
        /// </summary>
        /// <param name="spriteIndex">Spatial index to pull objects from.</param>
        public void RenderFromSpatialIndex(SpatialIndex spriteIndex)
        {
            Camera currentCamera = GetActiveCamera();
            spriteIndex.GetItemsInRect(ref _spriteToDrawList, currentCamera.BoundingRect);

            // Reset the next list and add all sprites with set to draw.
            _finalSpriteToDrawList.Clear();
            // The foreach casts each SpatialItem to SpriteRenderingData. Any other item type in
            // the index throws InvalidCastException.
            foreach (SpriteRenderingData renderData in _spriteToDrawList)
            {
                if (renderData.Visibility)
                {
                    // Only visible sprites are kept. This list is cleared and refilled each call
                    // so it can be reused without allocating.
                    _finalSpriteToDrawList.Add(renderData);
                }
            }

            DoSpriteRender(currentCamera, _finalSpriteToDrawList);
        }

        /// <summary>
        /// Performs the actual drawing of the sprites with a specified set
        /// of sprites to draw and the render state settings of the sprite
        /// renderer.  This can be overriden to provide custom behavior when
        /// rendering a set of sprites as a total set of sprites.
        /// </summary>
        /// <param name="spriteList"></param>
        protected virtual void DoSpriteRender(Camera currentCamera, List<SpatialItem> spriteList)
        {
            // Performing the spriting via spriting batch here.
            _spriteBatch.Begin(SpriteSortMode.BackToFront, _blendState, _samplerState,
                null, null, null, currentCamera.TransformationMatrix);
            // BackToFront sorts by Depth when the batch ends, so the list order does not decide
            // overlap. Larger depths are drawn first, behind smaller ones.
            foreach (SpriteRenderingData renderData in spriteList)
            {
                _spriteBatch.Draw(renderData.Texture, renderData.Position, renderData.SourceRect, renderData.SpriteColor,
                                  renderData.Rotation, renderData.Origin, renderData.Scale, renderData.SpriteEffect, renderData.Depth);
            }
            _spriteBatch.End();
        }        
    }
}
