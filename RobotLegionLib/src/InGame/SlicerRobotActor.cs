/*
 * Adds a sword to an enemy robot that switches between a calm phase and a slicing phase on a
 * random timer. The sword has its own Box2D body linked to a small SlicerRobotSwordActor, whose
 * collisions pass the owning robot's touch damage to the player. OnCreateByPool builds the mounted
 * sword sprite and that body once for each pooled robot. OnAddToActorList resets the phase each
 * time the robot is spawned, and UpdateSword flips phases from the idle and walking updates.
 * OnReleaseByPool unregisters the link and destroys the body.
 */
using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Misc;
using PrivaLix.Asset;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix.Collision;

using Box2D.XNA;

namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Actor linked to the sword's physics body; it holds only a reference to the robot whose touch
    /// damage it deals.
    /// </summary>
    public class SlicerRobotSwordActor : Actor
    {
        private SlicerRobotActor _ownerRobot;
        public SlicerRobotSwordActor(SlicerRobotActor owner)
            : base("SlicerRobotSword")
        {
            _ownerRobot = owner;
        }

        public override void OnCollision(Actor collider, Vector2 collisionNormal)
        {
            // Exact type match, so only a PlayerRobotActor itself takes the hit; the damage is
            // read from the owner at collision time rather than stored here.
            if (collider.GetType() == typeof(PlayerRobotActor))
            {
                ((PlayerRobotActor)collider).TakeTouchDamage(_ownerRobot.TouchDamage, _ownerRobot);
            }
        }
    }

	public class SlicerRobotActor : EnemyRobotActor
	{
        private SpriteMount _swordSpriteMount;
        private TextureRegion _swordOffTexture, _swordOnTexture;

        /// <summary>
        /// True during the slicing phase; UpdateSword flips it each time _slicingTimer passes
        /// _slicingTime.
        /// </summary>
        private bool _bSlicing;
        private float _slicingTime, _slicingTimer;
        /// <summary>
        /// Speed and damage captured at pool creation, restored when slicing ends or the robot is
        /// added again.
        /// </summary>
        private float _baseMovementSpeed;
        private int _baseTouchDamage;

        protected Fixture _slicingCollisionFixture;
        protected PhysicsLink _slicingCollisionPhysicsLink;
        private SlicerRobotSwordActor _slicingCollisionActor;

		// Constructor
        public SlicerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner,
            EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool,
            SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
		{
		}

        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            _swordOffTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("SlicerSword01");
            _swordOnTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("SlicerSword02");
            SpriteRenderingData swordSpriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic, _swordOffTexture,
                Vector2.Zero, 1, 0.575f);
            _swordSpriteMount = this.SpriteData.Mount(swordSpriteData);
            // Mounts the sword 8 units along the robot sprite's x axis; UpdateSword spins this
            // mount.
            _swordSpriteMount.Position = new Vector2(8, 0);

            _slicingCollisionActor = new SlicerRobotSwordActor(this);
                        _slicingCollisionFixture = (Fixture)(BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.CreateCircularBodyFromSprite(
                swordSpriteData, Vector2.Zero, _robotParameter.CollisionBodyScale * 2.25f, GetCollisionBodyType()));

            Filter filterData;
            _slicingCollisionFixture.GetFilterData(out filterData);
            filterData.categoryBits = (ushort)GetCollisionCategoryBits();
            _slicingCollisionFixture.SetFilterData(ref filterData);

            _slicingCollisionPhysicsLink = new PhysicsLinkActorToBox2D(_slicingCollisionFixture.GetBody());
            _slicingCollisionPhysicsLink.SetLinkedActor(_slicingCollisionActor);

            // Inactive until the first slicing phase turns it on.
            _slicingCollisionFixture.GetBody().SetActive(false);

            _baseMovementSpeed = _robotParameter.MovementSpeed;
            _baseTouchDamage = _enemyParameter.TouchDamage;
        }

        public override void OnReleaseByPool()
        {
            BriririoEngineComponent.Instance.PhysicsUpdater.UnregisterPhysicsLink(_slicingCollisionPhysicsLink);

            // The link is unregistered before the base release and the body destroyed after it.
            base.OnReleaseByPool();

            // The sword body lives as long as the pooled robot, like the robot's own body.
            BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World.DestroyBody(_slicingCollisionFixture.GetBody());
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            // A robot removed while slicing comes back in the normal phase.
            _bSlicing = false;
            _robotParameter.MovementSpeed = _baseMovementSpeed;
            _enemyParameter.TouchDamage = _baseTouchDamage;
            _swordSpriteMount.Sprite.SetTextureRegion(_swordOffTexture);
            // A phase lasts from 2.5 to just under 3.5 seconds, and the timer starts anywhere up
            // to 0.5 s short of that, so robots spawned together fall out of step. For a draw of
            // 0.4 the phase is 2.9 s and the timer starts below 2.4 s.
            _slicingTime = (float)RobotGlobals.RNG.NextDouble() * 1 + 2.5f;
            _slicingTimer = (float)RobotGlobals.RNG.NextDouble() * (_slicingTime - .5f);

            // Lets the sword body report collisions to the sword actor while the robot is live.
            BriririoEngineComponent.Instance.PhysicsUpdater.RegisterPhysicsLink(_slicingCollisionPhysicsLink);
        }

        public override void OnRemoveFromActorList()
        {
            // Turns the sword off physically when the robot leaves the list; the phase state is
            // reset on the next add.
            _slicingCollisionFixture.GetBody().SetActive(false);

            base.OnRemoveFromActorList();
        }

        protected override void Update_IDLE(float deltaSeconds)
        {
            base.Update_IDLE(deltaSeconds);

            // The sword is driven from this override and from Update_WALKING.
            UpdateSword(deltaSeconds);
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);

            UpdateSword(deltaSeconds);
        }

        private void UpdateSword(float deltaSeconds)
        {
            // Keeps the sword's collision actor ahead of the robot along its movement direction,
            // at the collision body offset.
            _slicingCollisionActor.Position = this.Position + _movementDirection * _robotParameter.CollisionBodyOffset;

            _slicingTimer += deltaSeconds;
            if (_slicingTimer > _slicingTime)
            {
                _bSlicing = !_bSlicing;
                // Subtracting keeps the overshoot: with a 3 s phase and the timer at 3.02, the
                // next phase starts at 0.02.
                _slicingTimer -= _slicingTime;
                _slicingTime = (float)RobotGlobals.RNG.NextDouble() * 1 + 2.5f;

                if (_bSlicing == true)
                {
                    _slicingCollisionFixture.GetBody().SetActive(true);
                    // Slicing raises speed to 155 and touch damage to 30 and shows the second
                    // sword texture.
                    _robotParameter.MovementSpeed = 155f;
                    _enemyParameter.TouchDamage = 30;

                    _swordSpriteMount.Sprite.SetTextureRegion(_swordOnTexture);
                }
                else
                {
                    _slicingCollisionFixture.GetBody().SetActive(false);
                    _robotParameter.MovementSpeed = _baseMovementSpeed;
                    _enemyParameter.TouchDamage = _baseTouchDamage;

                    _swordSpriteMount.Sprite.SetTextureRegion(_swordOffTexture);
                }
            }

            // Spins the sword half a turn per second in both phases.
            _swordSpriteMount.Rotation += MathHelper.Pi * deltaSeconds;
        }
    }
}
