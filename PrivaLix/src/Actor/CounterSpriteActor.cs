using Microsoft.Xna.Framework;

using PrivaLix.Sprite;
using System.Collections.Generic;

namespace PrivaLix.Actor
{
    /// <summary>
    /// Sprite container for rendering a numeric counter, like a timer or a score
    /// 
    /// Outputs sprite trees with the following structure:
    ///     - CounterSprite (base counter) - baseSpriteTexture
    ///       - 0th Digit Sprite - digitSpriteTextureBase0
    ///         - ...
    ///       - Nth Digit Sprite - digitSpriteTextureBaseN
    ///     .
    /// </summary>
    public class CounterSpriteActor : SpriteActor
    {
        // constants
        const int RADIX = 10; // base 10
        /// <summary>
        /// Each digit gets a depth just off the base sprite and off its neighbours. With base depth
        /// 0.5, digit 0 gets 0.499 and digit 1 gets 0.498.
        /// </summary>
        const float DEPTH_OFFSET_PER_DIGIT = -0.001f;

        // sprite references
        List<TextureRegion> _digitTextures;

        // counter values
        int _currentValue;
        /// <summary>
        /// Largest displayable value, all nines: three digits give 999.
        /// </summary>
        int _maxValue;

        List<SpriteRenderingData> _digitSprites;
        List<SpriteMount> _digitSpriteMounts;

        // alignment mode
        CounterSpriteAlignment _counterAlignment;

        #region Properties
        /// <summary>
        /// Gets whether the counter is set up and ready for value display
        /// </summary>
        public bool IsValidCounter
        {
            get { return AreSpritesInstantiated(); }
        }

        /// <summary>
        /// Gets the number of colums in this counter
        /// </summary>
        public int DigitCount
        {
            get { return (_digitSprites == null) ? 0 : _digitSprites.Count; }
        }

        /// <summary>
        /// Gets the digit sprite collection
        /// </summary>
        public List<SpriteRenderingData> DigitSprites
        {
            get { return _digitSprites; }
        }

        /// <summary>
        /// Gets the current value of the counter
        /// </summary>
        public int CurrentValue
        {
            get { return _currentValue; }
        }

        /// <summary>
        /// Gets or sets the alignment mode for this counter
        /// </summary>
        public CounterSpriteAlignment CounterAlignment
        {
            get { return _counterAlignment; }
            set { _counterAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the color of this counter
        /// </summary>
        public Color CounterColor
        {
            get
            {
                return (_digitSprites == null || _digitSprites.Count <= 0) ? Color.White : _digitSprites[0].SpriteColor;
            }
            set
            {
                // set each digit sprite's color
                for (int i = 0; _digitSprites != null && i < _digitSprites.Count; i++)
                {
                    _digitSprites[i].SpriteColor = value;
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Counter sprite constructor
        /// </summary>
        /// <param name="name">The name of this actor</param>
        public CounterSpriteActor(string name)
            : base(name)
        {
            // Right alignment is the default. A change takes effect on the next SetValue call with
            // a different value.
            _counterAlignment = CounterSpriteAlignment.Right;
        }

        /// <summary>
        /// Generates and attaches the assets associated with this counter
        /// </summary>
        /// <param name="textureLibrary">Texture library to look up the counter assets in</param>
        /// <param name="baseSpriteTextureName">Texture name of the base counter sprite</param>
        /// <param name="digitSpriteTextureName">Texture name of the counter digit sprite</param>
        /// <param name="digitCount">Number of digits in this counter</param>
        /// <param name="spriteDepth">Sprite depth to use on the base sprite</param>
        public void SetupCounterAssets(TextureLibrary textureLibrary, string baseSpriteTextureName, string digitSpriteTextureName, int digitCount, float spriteDepth)
        {
            // Runs only once. While the counter is valid, further calls are ignored.
            if (textureLibrary != null && !IsValidCounter)
            {
                // set up base counter sprite first
                SpriteRenderingData baseCounterSprite = CreateSprite(textureLibrary.GetTextureRegion(baseSpriteTextureName), spriteDepth);

                // set up digit textures
                _digitTextures = new List<TextureRegion>(RADIX);
                for (int i = 0; i < RADIX; i++)
                {
                    // Digit textures are looked up as the digit name followed by 0 through 9.
                    // Index i holds the texture for digit i.
                    _digitTextures.Add(textureLibrary.GetTextureRegion(digitSpriteTextureName + i.ToString()));
                }

                _digitSprites = new List<SpriteRenderingData>(digitCount);
                _digitSpriteMounts = new List<SpriteMount>(digitCount);
                _maxValue = 0;

                // create sprite hierarchy
                for (int d = 0; d < digitCount; d++)
                {
                    // create digit sprite
                    SpriteRenderingData digitSprite = CreateSprite(_digitTextures[0], spriteDepth + (DEPTH_OFFSET_PER_DIGIT * (d + 1)));
                    // Digits are mounted on the base sprite, so they follow it. Index 0 is the
                    // leftmost, most significant digit.
                    SpriteMount digitMount = baseCounterSprite.Mount(digitSprite);

                    _digitSprites.Add(digitSprite);
                    _digitSpriteMounts.Add(digitMount);

                    // get max counter value
                    _maxValue *= RADIX;
                    _maxValue += 9;
                }

                // assign base counter sprite
                SetSpriteData(baseCounterSprite);

                // initialize actor values to something invalid so that we trigger an update in SetValue()
                _currentValue = 1;
                // _currentValue is primed with 1 so that SetValue(0) sees a change and lays out
                // the digits.
                SetValue(0);
            }
        }

        /// <summary>
        /// Releases all assets on this counter and detaches them from this actor
        /// </summary>
        public void ReleaseCounterAssets()
        {
            // only proceed if assets are set up and owned by this actor
            if (SpriteData != null && SpriteData.OwningIndex == null)
            {
                // Assets are released only while the base sprite has no owning spatial index.
                // SpatialIndex.RemoveItem clears that reference.
                SetSpriteData(null);

                _digitTextures = null;
                _digitSprites = null;
            }
        }

        /// <summary>
        /// Sets the current display value of this counter
        /// </summary>
        public void SetValue(int counterValue)
        {
            // Values outside the range are clamped: -5 shows 0, and 1234 on three digits shows
            // 999.
            int newCounterValue = (int)MathHelper.Clamp(counterValue, 0, _maxValue);

            // Layout runs only when the clamped value changes.
            if (newCounterValue != _currentValue)
            {
                _currentValue = newCounterValue;

                // update each counter sprite to its respective sprite
                float offset = 0.0f;
                int firstVisibleIndex = 0;

                // Walks from the ones digit leftwards, taking one decimal digit off the value at
                // each step.
                for (int i = _digitSprites.Count - 1; i >= 0; i--)
                {
                    // get digit texture
                    int digit = newCounterValue % RADIX;
                    
                    // detect visibility
                    bool bVisible = (i == _digitSprites.Count - 1 || newCounterValue > 0);

                    _digitSprites[i].SetTextureRegion(_digitTextures[digit]);
                    _digitSpriteMounts[i].Visibility = bVisible;

                    // move onto next digit
                    newCounterValue /= RADIX;

                    // offset sprite
                    _digitSpriteMounts[i].Position = new Vector2(-offset, _digitSpriteMounts[i].Position.Y);

                    if (bVisible)
                    {
                        firstVisibleIndex = i;
                        offset += _digitSprites[i].Size.X;
                    }
                }

                // align
                float counterAlignOffset = 0.0f;

                if (_counterAlignment == CounterSpriteAlignment.Right)
                {
                    // Shifts every digit right by the total visible width. Two visible digits 10
                    // wide move by 20.
                    counterAlignOffset = offset;
                }
                else if (_counterAlignment == CounterSpriteAlignment.Center)
                {
                    firstVisibleIndex = (int)MathHelper.Clamp(firstVisibleIndex / 2, 0, _digitSprites.Count);
                    // With a visible width of 30 and a chosen digit 10 wide, the shift is 15 - 5 =
                    // 10.
                    counterAlignOffset = (offset * 0.5f) - (_digitSprites[firstVisibleIndex].Size.X * 0.5f);
                }

                // Any other alignment leaves the ones digit at x 0 and the other digits at
                // negative x.
                if (counterAlignOffset != 0.0f)
                {
                    for (int i = _digitSprites.Count - 1; i >= 0; i--)
                    {
                        Vector2 mountOffset = _digitSpriteMounts[i].Position;
                        _digitSpriteMounts[i].Position = new Vector2(mountOffset.X + counterAlignOffset, mountOffset.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Creates and initializes a single sprite
        /// </summary>
        private SpriteRenderingData CreateSprite(TextureRegion texture, float spriteDepth)
        {
            // Counter sprites are created as dynamic spatial items.
            return SpriteRenderingData.Create(Spatial.SpatialItemType.Dynamic, texture, Vector2.Zero, 1f, spriteDepth);
        }

        /// <summary>
        /// Gets whether or not all sprites have been instantiated and assigned. This does not
        /// check the values of any sprites, only whether they have references
        /// </summary>
        private bool AreSpritesInstantiated()
        {
            // check if this object is instantiated
            if (SpriteData == null)
            {
                return false;
            }

            // validate references to texture data (single base sprite, many digits)
            if (_digitTextures == null || _digitTextures.Count != RADIX)
            {
                return false;
            }

            for (int i = 0; i < _digitTextures.Count; i++)
            {
                if (_digitTextures[i] == null)
                {
                    return false;
                }
            }

            // validate references to sprite data
            if (_digitSprites == null)
            {
                return false;
            }

            for (int i = 0; i < _digitSprites.Count; i++)
            {
                if (_digitSprites[i] == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
