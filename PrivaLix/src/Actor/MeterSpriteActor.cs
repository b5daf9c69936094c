/*
 * A sprite actor whose horizontal scale follows a meter value, treated as a fraction of a fixed
 * full width. Setting the value or new sprite data recomputes the X scale and leaves the sprite's
 * Y scale unchanged.
 */
using Microsoft.Xna.Framework;

using PrivaLix.Sprite;

namespace PrivaLix.Actor
{
    /// <summary>
    /// MeterSpriteActor
    /// 
    /// Actor scaling its sprite width to the current meter value
    /// </summary>
    public class MeterSpriteActor : SpriteActor
    {
        float _meterValue;
        float _meterWidth;

        public MeterSpriteActor(string name, float initialValue, float meterWidth) : base(name)
        {
            _meterValue = initialValue;
            _meterWidth = meterWidth;
        }

        public float MeterValue
        {
            get { return _meterValue;  }
            set 
            {
                _meterValue = value;
                UpdateSpriteWidth();
            }
        }

        public float MeterWidth
        {
            // This is the current filled width: a full width of 200 with a value of 0.5 gives 100.
            get { return _meterWidth * _meterValue; }
        }

        public float FullMeterWidth
        {
            get { return _meterWidth; }
        }

        public override void SetSpriteData(SpriteRenderingData spriteData)
        {
            base.SetSpriteData(spriteData);

            UpdateSpriteWidth();
        }

        private void UpdateSpriteWidth()
        {
            // Without sprite data the value is only stored. It is applied later, when
            // SetSpriteData runs.
            if(SpriteData != null)
            {
                // determine width scale based off of the full meter width
                float scaleFromMeterWidth = FullMeterWidth / SpriteData.Size.X;

                // Example: a full width of 200 and a sprite Size.X of 50 give a factor of 4. A
                // value of 0.5 then sets the X scale to 2, so Size.X times the scale is 100,
                // matching MeterWidth.
                SpriteData.Scale = new Vector2(scaleFromMeterWidth * _meterValue, SpriteData.Scale.Y);
            }
        }
    }
}
