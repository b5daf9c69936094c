/*
 * Builds a nine-slice frame from nine texture regions, each named by a base name plus a
 * FrameSpriteRegion value name. SetupFrameAssets makes the CenterCenter region the actor's own
 * sprite and mounts the other eight regions on it. It keeps all nine sprites and their mounts in
 * lists indexed by region value. UpdateFrameMountPositions lays the sprites out on a 3x3 grid and
 * stretches the edges and center so the corners keep their size; it runs again whenever
 * FrameDimensions or FrameScale change. Changing TextureBaseName swaps textures in place, and both
 * updates do nothing until setup has filled the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaLix.Animation;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace PrivaLix.Actor
{
    ///<summary>
    /// Extension of SpriteActor, SpriteActor built from one of several 
    /// texture regions (9 of them) mounted around a center sprite in order 
    /// to give a frame-like appearance.
    ///</summary>
    public class FrameSpriteActor : SpriteActor
    {
        /// <summary>
        /// One sprite per cell of the 3x3 grid; both lists must hold exactly this many entries
        /// before any update runs.
        /// </summary>
        private const int FRAME_SPRITE_REGION_COUNT = 9;

        private TextureLibrary _textureLibrary; // The TextureLibrary the regions come from
        private Enum[] _frameRegions;            // Values of FrameSpriteRegion
        private string _baseTextureName;
        private Vector2 _frameDimensions;
        private Vector2 _frameScale;
        /// <summary>
        /// Filled in _frameRegions order but read by (int)FrameSpriteRegion, so that order must
        /// match the numeric enum values.
        /// </summary>
        private List<SpriteRenderingData> _edgeSprites;
        /// <summary>
        /// Runs parallel to _edgeSprites; the CenterCenter slot holds null because the center is
        /// the actor's own sprite, not a mounted one.
        /// </summary>
        private List<SpriteMount> _edgeSpriteMounts;

        public FrameSpriteActor(string name)
            : base(name)
        {
            _frameDimensions = Vector2.One;
            _frameScale = Vector2.One;
            _frameRegions = EnumUtil.GetValues(typeof(FrameSpriteRegion));
        }

        public bool IsValidFrame
        {
            get { return AreSpritesInstantiated(); }
        }

        public Vector2 FrameDimensions
        {
            get { return _frameDimensions; }
            set { _frameDimensions = value; UpdateFrameMountPositions(); }
        }

        public string TextureBaseName
        {
            get { return _baseTextureName; }
            set
            {
                if (_baseTextureName != value)
                {
                    _baseTextureName = value;
                    UpdateTextureRegions();
                }
            }
        }

        public Vector2 FrameScale
        {
            get { return _frameScale; }
            set { _frameScale = value; UpdateFrameMountPositions(); }
        }

        /// <summary>
        /// CenterCenter returns the actor's main sprite; the list exists only after
        /// SetupFrameAssets has run.
        /// </summary>
        public SpriteRenderingData GetFrameRegionSprite(FrameSpriteRegion frameRegion)
        {
            return _edgeSprites[(int)frameRegion];
        }

        public void SetupFrameAssets(TextureLibrary textureLibrary, string baseTextureName, float spriteDepth)
        {
            // Setup runs once; a frame that already has nine sprites is left unchanged.
            if (textureLibrary == null || IsValidFrame)
                return;

            _textureLibrary = textureLibrary;
            // Set on the field directly rather than through TextureBaseName, so no texture refresh
            // runs before the sprites exist.
            _baseTextureName = baseTextureName;
            _edgeSprites = new List<SpriteRenderingData>(FRAME_SPRITE_REGION_COUNT);
            _edgeSpriteMounts = new List<SpriteMount>(FRAME_SPRITE_REGION_COUNT);

            TextureRegion centerTexRegion = textureLibrary.GetTextureRegion(baseTextureName + FrameSpriteRegion.CenterCenter.ToString());
            SpriteRenderingData firstSprite = CreateSprite(centerTexRegion, spriteDepth);
            // The center becomes SpriteData, whose Size UpdateFrameMountPositions later uses as
            // the tile size.
            SetSpriteData(firstSprite);

            FrameSpriteRegion curRegion;
            TextureRegion curTexRegion;
            SpriteRenderingData curSprite;
            SpriteMount curMount;

            foreach (Enum regionValue in _frameRegions)
            {
                curRegion = (FrameSpriteRegion)regionValue;
                curTexRegion = textureLibrary.GetTextureRegion(baseTextureName + curRegion.ToString());
                curSprite = firstSprite;
                curMount = null;

                // The center entry reuses firstSprite and has no mount; every other region gets a
                // new sprite mounted on the center, so it follows the center's position, rotation,
                // scale and flips.
                if (curRegion != FrameSpriteRegion.CenterCenter)
                {
                    curSprite = CreateSprite(curTexRegion, spriteDepth);
                    curMount = firstSprite.Mount(curSprite);
                }

                _edgeSpriteMounts.Add(curMount);
                _edgeSprites.Add(curSprite);
            }

            // Places the new mounts at once, using the current dimensions and scale.
            UpdateFrameMountPositions();
        }

        private void UpdateTextureRegions()
        {
            // Before setup the lists are missing, so a base name change only stores the name.
            if (_edgeSprites == null || _edgeSprites.Count != FRAME_SPRITE_REGION_COUNT)
                return;

            FrameSpriteRegion curRegion;
            int index;

            foreach (Enum regionValue in _frameRegions)
            {
                curRegion = (FrameSpriteRegion)regionValue;
                index = (int)curRegion;
                _edgeSprites[index].SetTextureRegion(_textureLibrary.GetTextureRegion(_baseTextureName + curRegion.ToString()));
            }
        }

        private void UpdateFrameMountPositions()
        {
            if (_edgeSpriteMounts == null || _edgeSpriteMounts.Count != FRAME_SPRITE_REGION_COUNT)
                return;

            // Example with a 10x10 center texture, FrameDimensions (50,30) and FrameScale one:
            // frameSize is (50,30), horizontalScale is (50-20)/10 = 3 and verticalScale is
            // (30-20)/10 = 1. These are the factors that stretch one tile across the space left
            // between two corners.
            Vector2 frameSize = _frameDimensions * _frameScale;
            float horizontalScale = ((frameSize.X - (SpriteData.Size.X * 2f))) / SpriteData.Size.X;
            float verticalScale = ((frameSize.Y - (SpriteData.Size.Y * 2f))) / SpriteData.Size.Y;

            // Distance from the frame center to an outer tile's center, divided by the stretch
            // factors. The center sprite, parent of every mount, gets that same scale, and
            // SpriteMount multiplies offsets by the parent's scale. In the example this gives
            // (25-5)/3 ≈ 6.67 and (15-5)/1 = 10, which become world offsets of 20 and 10.
            Vector2 mountPositionIncrement = new Vector2(
                ((frameSize.X * 0.5f) - (SpriteData.Size.X * 0.5f)) / horizontalScale,
                ((frameSize.Y * 0.5f) - (SpriteData.Size.Y * 0.5f)) / verticalScale);
            Vector2 mountPosition = -mountPositionIncrement;

            FrameSpriteRegion curRegion;
            int index;

            // Grid cells are assigned in enumeration order, starting at the negative corner and
            // filling X first, then Y.
            foreach (Enum regionValue in _frameRegions)
            {
                curRegion = (FrameSpriteRegion)regionValue;
                index = (int)curRegion;

                if (_edgeSpriteMounts[index] != null)
                    _edgeSpriteMounts[index].Position = mountPosition;

                // Corners keep scale one; the upper and lower center edges stretch in X, the left
                // and right center edges stretch in Y, and the center, listed in both helpers,
                // stretches in both axes. In the example UpperCenter gets (3,1), widening 10 units
                // to the 30 between the corners.
                if (!IsCorner(curRegion))
                {
                    _edgeSprites[index].Scale = new Vector2(IsHorizontalEdge(curRegion) ? horizontalScale : 1f,
                        IsVerticalEdge(curRegion) ? verticalScale : 1f);
                }

                mountPosition.X += mountPositionIncrement.X;
                // After the third column, X passes the positive offset, so it wraps back and Y
                // moves to the next row: -6.67, 0, 6.67, then wrap.
                if (mountPosition.X > mountPositionIncrement.X)
                {
                    mountPosition.X = -mountPositionIncrement.X;
                    mountPosition.Y += mountPositionIncrement.Y;
                }
            }
        }

        private bool IsCorner(FrameSpriteRegion frameRegion)
        {
            return frameRegion == FrameSpriteRegion.UpperLeft
                || frameRegion == FrameSpriteRegion.UpperRight
                || frameRegion == FrameSpriteRegion.LowerLeft
                || frameRegion == FrameSpriteRegion.LowerRight;
        }

        private bool IsHorizontalEdge(FrameSpriteRegion frameRegion)
        {
            return frameRegion == FrameSpriteRegion.UpperCenter
                || frameRegion == FrameSpriteRegion.CenterCenter
                || frameRegion == FrameSpriteRegion.LowerCenter;
        }

        private bool IsVerticalEdge(FrameSpriteRegion frameRegion)
        {
            return frameRegion == FrameSpriteRegion.CenterLeft
                || frameRegion == FrameSpriteRegion.CenterCenter
                || frameRegion == FrameSpriteRegion.CenterRight;
        }

        private SpriteRenderingData CreateSprite(TextureRegion texture, float spriteDepth)
        {
            return SpriteRenderingData.Create(SpatialItemType.Dynamic, texture, Vector2.Zero, 1f, spriteDepth);
        }

        /// <summary>
        /// True only when SpriteData is set and all nine slots hold sprites; IsValidFrame reports
        /// this value.
        /// </summary>
        private bool AreSpritesInstantiated()
        {
            if (SpriteData == null)
                return false;

            if (_edgeSprites.Count != FRAME_SPRITE_REGION_COUNT)
                return false;

            for (int i = 0; i < FRAME_SPRITE_REGION_COUNT; i++)
            {
                if (_edgeSprites[i] == null)
                    return false;
            }

            return true;
        }
    }
}
