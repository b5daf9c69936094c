/*
 * Per-robot tuning: hit points, movement and turn speed, collision body offset and scale, sprite
 * origin, bullet pool size and revealer flag.
 */
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
    public struct RobotParameter
    {
        public int Hp;
        public float MovementSpeed;
        public Vector2 CollisionBodyOffset;
        public Vector2 CollisionBodyScale;
        public float TurnSpeed;
        public Vector2 SpriteOrigin;
        public int BulletPoolSize;
        public bool UseRevealer;
    }
}
