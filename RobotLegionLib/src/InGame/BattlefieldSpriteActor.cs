/*
 * Keeps a battlefield sprite actor's drawn sprite in step with its battlefield position, and gives
 * subclasses helpers for collision size, distance and turning. Setting the position converts it to
 * screen space through the battlefield held by RobotGlobals.InGameMain. The bounding radius starts
 * at a fixed default until a subclass derives one from a collision size. The turning helper moves
 * a heading toward a target direction by at most a set angular speed per frame.
 */
using System;

using Microsoft.Xna.Framework;

using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Misc;

namespace RobotLegionLib.InGame
{
    public class BattlefieldSpriteActor : SpriteActor
    {
        /// <summary>
        /// Stays 64 until UpdateBoundingRadius replaces it with half of a collision size's
        /// diagonal.
        /// </summary>
        private float _BoundingRadius = 64.0f;

        protected bool  _invulnerable = false;              // Certain actors cannot be destroyed.


        public BattlefieldSpriteActor(String name) : base(name)
        {

        }
        
        public float BoundingRadius
        {
            get { return _BoundingRadius; }
        }

        public bool Invulnerable
        {
            get { return _invulnerable; }
        }

        /// <summary>
        /// Diagonal of the sprite's scaled size times the given factor; e.g. size 40x30 at scale 1
        /// has diagonal 50, and a factor of 0.5 gives 25.
        /// </summary>
        protected float CalculateCollisionDistance(SpriteRenderingData spriteData, float scaleRelativeToSprite)
        {
            Vector2 worldSize = new Vector2(spriteData.Size.X * spriteData.Scale.X, spriteData.Size.Y * spriteData.Scale.Y);
            return (worldSize.Length() * scaleRelativeToSprite);
        }
        
        protected float DistanceToTarget(RobotActor targetRobot)
        {
            // Centre-to-centre distance; neither actor's bounding radius is subtracted.
            return (targetRobot.Position - this.Position).Length();
        }
        
        protected void UpdateBoundingRadius(Vector2 collisionSize)
        {
            // Half the diagonal; e.g. a 60x80 collision size gives length 100 and radius 50.
            _BoundingRadius = collisionSize.Length() * 0.50f;
        }

        protected override void OnSetPosition(Vector2 position)
        {
            // The sprite is drawn in screen coordinates, so each position change is converted
            // through the battlefield before drawing.
            SpriteData.Position = RobotGlobals.InGameMain.Battlefield.ToScreenPos(Position);
        }
        //#-----------------------------------------------------------------------------------------
        protected Vector2 RotateVectorToVectorWithRotationSpeed(Vector2 targetVector, Vector2 currentVector, float rotationSpeedRadians, float deltaSeconds)
        {
            // Snaps exactly to the target once the heading is within the threshold.
            return RotateVectorToVectorWithRotationSpeed(targetVector, currentVector, rotationSpeedRadians, deltaSeconds, true);
        }

        //#-----------------------------------------------------------------------------------------
        protected Vector2 RotateVectorToVectorWithRotationSpeed(Vector2 targetVector, Vector2 currentVector, float rotationSpeedRadians, float deltaSeconds, bool bSnapToTarget)
        {
            // Both headings become angles so the turn can be stepped in radians.
            float targetRadians = MathUtil.Vector2ToRadians(targetVector);
            float currentRadians = MathUtil.Vector2ToRadians(currentVector);

            // Only apply rotation if we're at least 5.625 degrees off...
            // Noticing some nasty flopping behavior when our angle is way off. This should fix it!
            if (Math.Abs(targetRadians - currentRadians) > 0.09817477f)
            {
                // Atan2 of the sine and cosine wraps the difference into -pi..pi, so its sign
                // picks the shorter way round; e.g. target 0.1 and current 6.2 differ by -6.1,
                // which wraps to about +0.18, so the turn is positive.
                float direction = (float)Math.Atan2(Math.Sin(targetRadians - currentRadians), Math.Cos(targetRadians - currentRadians));

                // A fixed step of speed times frame time, whatever the remaining gap; e.g. 3 rad/s
                // over 1/60 s turns 0.05 rad.
                float offset = direction > 0 ? rotationSpeedRadians * deltaSeconds : -rotationSpeedRadians * deltaSeconds;
                currentRadians += offset;

                // The result is rebuilt from Vector2.UnitX at the new angle, so the length of
                // currentVector is not kept.
                Vector2 rotatedVector = MathUtil.RotateVector2(Vector2.UnitX, currentRadians);
                if (rotatedVector != Vector2.Zero)
                {
                    rotatedVector.Normalize();
                }                

                return rotatedVector;
            }

            // Inside the threshold the caller chooses between holding the current heading and
            // taking the target vector exactly as passed in.
            if (!bSnapToTarget)
            {
                return currentVector;
            }

            return targetVector;
        }
        
    }
}
