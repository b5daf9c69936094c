/*
 * Drives a circular shield that sits on a boss leg, follows it, and grows or shrinks with its on
 * state. OnCreate builds the sprite and a static Box2D body linked to this actor, and leaves the
 * body inactive. OnAddToActorList puts the sprite into the leg's spatial index and turns physics
 * on, and OnRemoveFromActorList undoes that in reverse order. OnRelease destroys the body, so it
 * must come last. Shielded only sets a target scale; Update eases the sprite toward it each frame
 * while pinning the shield to the leg's rotated offset.
 */
using System;

using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using PrivaLix.Collision;

using Box2D.XNA;

namespace RobotLegionLib.InGame
{
	public class BossShieldActor : BattlefieldSpriteActor
	{
        /// <summary>
        /// The leg whose sprite supplies the position, rotation and spatial index this shield uses.
        /// </summary>
        private BossLegActor _owningLeg;

        private Fixture _collisionFixture;
        private PhysicsLink _collisionPhysicsLink;

        private bool _shielded;

        /// <summary>
        /// Offset in the leg's local frame; Update rotates it by the leg's rotation before adding
        /// it to the leg's position.
        /// </summary>
        private Vector2 _positionOffset;

        /// <summary>
        /// Either 1 or 0, set by Shielded; Update eases the actual sprite scale toward it.
        /// </summary>
        private float _targetScale;

		// Constructor
        public BossShieldActor(BossLegActor owningLeg)
            : base("BossShield")
        {
            _owningLeg = owningLeg;

            this.UpdateEnabled = true;
        }


        // Accessors
        public Vector2 PositionOffset
        {
            get { return _positionOffset; }
            set { _positionOffset = value; }
        }

        public bool Shielded
        {
            get { return _shielded; }
            set
            {
                _shielded = value;

                _invulnerable = !_shielded;
            
                _targetScale = _shielded ? 1.0f : 0.0f;
            }
        }


        // Event Handlers
        public void OnCreate(SpriteRenderingData legSprite)
        {
            const float SHIELD_RADIUS = 0.53f;

            SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Shield"),
                Vector2.Zero, 1.0f, SHIELD_RADIUS);
            _collisionFixture = (Fixture)(BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.CreateCircularBodyFromSprite(
                spriteData, Vector2.Zero, Vector2.One * 0.65f, BodyType.Static));

            Filter filterData;
            _collisionFixture.GetFilterData(out filterData);
            // Puts the shield body in collision category 4 so collision filters can tell it apart
            // from other bodies.
            filterData.categoryBits = 4;
            _collisionFixture.SetFilterData(ref filterData);

            _collisionPhysicsLink = new PhysicsLinkActorToBox2D(_collisionFixture.GetBody(), Vector2.Zero);
            _collisionPhysicsLink.SetLinkedActor(this);

            // The body stays inactive until the actor joins the actor list.
            _collisionFixture.GetBody().SetActive(false);

            SetSpriteData(spriteData);

            // Starts unshielded, so the target scale is 0.
            this.Shielded = false;
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            (_owningLeg.SpriteData).OwningIndex.AddItem(this.SpriteData);
            // Scale starts at zero so the shield grows in from nothing once Shielded becomes true.
            this.SpriteData.Scale = Vector2.Zero;

            BriririoEngineComponent.Instance.PhysicsUpdater.RegisterPhysicsLink(_collisionPhysicsLink);

            _collisionFixture.GetBody().SetActive(true);
        }

        public override void OnRemoveFromActorList()
        {
            // Deactivated before the link is unregistered and the sprite leaves the index,
            // mirroring the add order.
            _collisionFixture.GetBody().SetActive(false);

            BriririoEngineComponent.Instance.PhysicsUpdater.UnregisterPhysicsLink(_collisionPhysicsLink);

            (_owningLeg.SpriteData).OwningIndex.RemoveItem(this.SpriteData);

            base.OnRemoveFromActorList();
        }

        public void OnRelease()
        {
            // Destroys the body that the fixture and physics link refer to, so call this only
            // after OnRemoveFromActorList.
            BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World.DestroyBody(_collisionFixture.GetBody());
        }

        public override void Update(float deltaSeconds)
        {
            base.Update(deltaSeconds);

            Vector2 offsetRotated = MathUtil.RotateVector2(_positionOffset, _owningLeg.SpriteData.Rotation);
            this.Position = _owningLeg.SpriteData.Position + offsetRotated;

            float currentScale = this.SpriteData.Scale.X;

            const float LERP_SCALE_RATE = 8.0F;
            float CLAMP_DELTA = 0.01f;

            // Each frame closes a fraction 8 × deltaSeconds of the gap, then snaps once within
            // 0.01. At 60 fps that fraction is about 0.133, so growing from 0 reaches about 0.133
            // on the first frame and 0.25 on the second.
            if (Math.Abs(currentScale - _targetScale) > CLAMP_DELTA)
            {
                currentScale = MathHelper.Lerp(currentScale, _targetScale, LERP_SCALE_RATE * deltaSeconds);
            }
            else
            {
                currentScale = _targetScale;
            }

            this.SpriteData.Scale = Vector2.One * currentScale;
        }

        public override void OnCollision(Actor collider, Vector2 collisionNormal)
        {
            // Exact type test, so subclasses of HeroBulletActor do not match; the sound plays only
            // while shielded.
            if (collider.GetType() == typeof(HeroBulletActor))
            {
                if (this.Shielded)
                {
                    Sound.SoundSystem.Play(Sound.SoundDefs.forcefield);
                }
            }
        }
	}
}
