/*
 * Models a boss leg as an invulnerable static circle in the Box2D world, ringed by eight shield
 * actors whose on/off state it drives. The calls run in order: OnCreate builds the body and
 * shields, OnAddToActorList activates the body and adds the shields to the same actor list,
 * OnRemoveFromActorList undoes that, and OnRelease releases the shields and destroys the body.
 * Shielded sets every shield at once. Blackout leaves two adjacent shields open at a random spot,
 * and that spot moves every ten seconds as long as the owner calls UpdateShieldBlackout each
 * frame. Touching the leg hurts the player robot and destroys enemy robots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Collision;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RobotLegionLib.InGame
{
    public class BossLegActor : BattlefieldSpriteActor
    {
        /// <summary>
        /// Eight shields at 45-degree steps close the full circle around the leg; the wrap in
        /// RestartBlackout uses the list count, not this constant.
        /// </summary>
        private const int SHIELD_COUNT = 8;

        private BossRobotActor _owningBoss;

        private Fixture _collisionFixture;
        private PhysicsLink _collisionPhysicsLink;

        private bool _shielded;
        private bool _blackoutEnabled;
        /// <summary>
        /// The two neighbouring shield slots kept open while blackout runs; _blackoutCounter counts
        /// the seconds since they were chosen.
        /// </summary>
        private int _blackoutIndex;
        private int _blackoutIndex2;
        private float _blackoutCounter;

        private List<BossShieldActor> _shields;


        public BossLegActor(BossRobotActor owningBoss)
            : base("BossLeg")
        {
            _owningBoss = owningBoss;
        }

        public bool Shielded
        {
            get { return _shielded; }
            // Each assignment pushes the state to every shield, even when the value is unchanged.
            set
            {
                _shielded = value;
                UpdateShielding();
            }
        }

        public bool BlackoutEnabled
        {
            get { return _blackoutEnabled; }
            set
            {
                _blackoutEnabled = value;
                RestartBlackout();
                // Turning blackout off closes the gaps again.
                UpdateShielding();
            }
        }

        public void OnCreate(SpriteRenderingData legSprite)
        {
            _invulnerable = true;

            //physics
            _collisionFixture = BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.CreateCircularBodyFromSprite(legSprite, Vector2.Zero, Vector2.One * 0.5f, BodyType.Static);
            // Only the category bits are replaced; the other filter fields read back from the
            // fixture stay as they were.
            Filter fixtureFilter;
            _collisionFixture.GetFilterData(out fixtureFilter);
            fixtureFilter.categoryBits = 4;
            _collisionFixture.SetFilterData(ref fixtureFilter);

            _collisionPhysicsLink = new PhysicsLinkActorToBox2D(_collisionFixture.GetBody(), Vector2.Zero);
            _collisionPhysicsLink.SetLinkedActor(this);
            // The body stays inactive until the leg joins an actor list, so a leg that hasn't been
            // placed collides with nothing.
            _collisionFixture.GetBody().SetActive(false);

            SetSpriteData(legSprite);

            _shields = new List<BossShieldActor>(SHIELD_COUNT);
            // A step of π/4 places the eight shields 72 units from the leg centre at 0°, 45°, …
            // 315°.
            float deltaTheta = (float)Math.PI / 4;
            float theta = 0f;
            for (int i = 0; i < SHIELD_COUNT; ++i)
            {
                BossShieldActor actor = new BossShieldActor(this);
                // Shields receive the leg's sprite data, so SetSpriteData must run before this
                // loop.
                actor.OnCreate(SpriteData);
                _shields.Add(actor);

                actor.PositionOffset = MathUtil.RotateVector2(new Vector2(72f, 0f), theta);
                theta += deltaTheta;
            }
            // This runs after the list is filled, so every new shield starts unshielded.
            Shielded = false;
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            //physics
            BriririoEngineComponent.Instance.PhysicsUpdater.RegisterPhysicsLink(_collisionPhysicsLink);
            _collisionFixture.GetBody().SetActive(true);

            //Shield
            _blackoutEnabled = false;

            // The leg takes the boss's current position, and the link is refreshed at once so the
            // actor and the body agree from the start.
            Position = _owningBoss.Position;

            _collisionPhysicsLink.Update();

            for (int i = 0; i < _shields.Count; ++i)
            {
                // Shields join the same actor list as the leg.
                OwningList.AddActor(_shields[i]);
            }
        }

        public override void OnRemoveFromActorList()
        {
            for (int i = 0; i < _shields.Count; ++i)
            {
                // Each shield is removed through its own list before the leg's body is switched
                // off.
                _shields[i].OwningList.RemoveActor(_shields[i]);
            }

            _collisionFixture.GetBody().SetActive(false);
            BriririoEngineComponent.Instance.PhysicsUpdater.UnregisterPhysicsLink(_collisionPhysicsLink);

            base.OnRemoveFromActorList();
        }

        /// <summary>
        /// Run this after OnRemoveFromActorList: it empties the shield list and destroys the body
        /// instead of deactivating it.
        /// </summary>
        public void OnRelease()
        {
            for (int i = 0; i < _shields.Count; ++i)
            {
                _shields[i].OnRelease();
            }
            _shields.Clear();

            //destroy body from the world
            BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World.DestroyBody(_collisionFixture.GetBody());
        }

        public override void OnCollision(Actor collider, Vector2 collisionNormal)
        {
            // The player check matches the exact type only, while enemies match their type or any
            // subclass. The player takes 50 touch damage credited to the boss; an enemy takes
            // 10000 at the leg's position.
            if (collider.GetType() == typeof(PlayerRobotActor))
            {
                (collider as PlayerRobotActor).TakeTouchDamage(50, _owningBoss);
            }
            else if (collider.GetType() == typeof(EnemyRobotActor) || collider.GetType().IsSubclassOf(typeof(EnemyRobotActor)))
            {
                (collider as EnemyRobotActor).TakeDamage(10000, this.Position, Vector2.UnitY);
            }
        }

        private void UpdateShielding()
        {
            for (int i = 0; i < _shields.Count; ++i)
            {
                // Each slot follows Shielded unless blackout is running and the slot is one of the
                // two open ones, so blackout only opens gaps and never shields a slot.
                bool activeShield = _shielded;
                if (_blackoutEnabled)
                {
                    if (i == _blackoutIndex || i == _blackoutIndex2)
                    {
                        activeShield = false;
                    }
                }
                _shields[i].Shielded = activeShield;
            }
        }

        private void RestartBlackout()
        {
            if (_blackoutEnabled)
            {
                // Next(0, count) picks slot 0 to 7, and the neighbour wraps, so slot 7 pairs with
                // slot 0 (7 + 1 = 8, minus 8).
                _blackoutIndex = RobotGlobals.RNG.Next(0, _shields.Count);
                _blackoutIndex2 = _blackoutIndex + 1;
                if (_blackoutIndex2 >= _shields.Count)
                {
                    _blackoutIndex2 = _blackoutIndex2 - _shields.Count;
                }

                // Resetting the counter gives the new gap a full ten seconds.
                _blackoutCounter = 0f;
                UpdateShielding();
            }
        }

        public void UpdateShieldBlackout(float deltaSeconds)
        {
            if (_blackoutEnabled)
            {
                _blackoutCounter += deltaSeconds;
                // After ten seconds the gap jumps to a new random pair, which may be the same pair
                // again.
                if (_blackoutCounter >= 10f)
                {
                    RestartBlackout();
                }
            }
        }
    }
}
