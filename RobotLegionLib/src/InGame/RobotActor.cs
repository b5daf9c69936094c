/*
 * Base actor for robots, used as a pool item. OnCreateByPool builds everything once per pooled
 * instance from assets named after the base name: sprite, optional legs, physics body, behaviour,
 * bullet pool and revealer. OnReleaseByPool tears these down. OnAddToActorList and
 * OnRemoveFromActorList switch the sprite index entry, physics link and body on and off each time
 * the robot joins or leaves play, and reset HP. Each frame, Update turns movement and aim toward
 * their targets, fades the sprite in and counts down reload. Damage moves the state from
 * IDLE/WALKING to DYING, which after a short delay goes to DEAD and removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using PrivaLix;

using PrivaLix.Actor;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using PrivaLix.Collision;
using PrivaLix.Misc;
using PrivaLix.Input;
using PrivaLix.Asset;

using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
	public class RobotActor : BattlefieldSpriteActor, IPoolItem
	{
		//
		// RobotState
		//
		public static ActorState IDLE = new ActorState("IDLE");
		/// <summary>
		/// Shared state objects for every robot; each constructor registers them through
		/// CacheActorState.
		/// </summary>
		public static ActorState WALKING = new ActorState("WALKING");
		public static ActorState DYING = new ActorState("DYING");
		public static ActorState DEAD = new ActorState("DEAD");

		/// <summary>
		/// Used only by the revealer sprite actor, which caches these two states itself.
		/// </summary>
		public static ActorState REVEALER_ACTIVE = new ActorState("ACTIVE");
		public static ActorState REVEALER_INACTIVE = new ActorState("INACTIVE");
		
		//
		// RobotActor members
		//
		protected string _assetNameBase;
		protected AssetPackage _assetPackage;
		/// <summary>
		/// Set only when a "Leg01" texture exists for this robot. The movement and aim code
		/// branches on whether it is null.
		/// </summary>
		protected SpriteMount _legSpriteMount;
		/// <summary>
		/// When false, movement turns toward its target at TurnSpeed; when true, it snaps to the
		/// target. The aim flag below works the same way.
		/// </summary>
		protected bool _instantMovementUpdate;
		protected Vector2 _targetMovementDirection;
		protected Vector2 _movementDirection;
		protected bool _instantAimingUpdate;
		protected Vector2 _targetAimingDirection;
		protected Vector2 _aimingDirection;
		protected TextureRegion _currentBodyTextureRegion;
		protected bool _isFiring;
		private int _currentHp;
		private Fixture _collisionFixture;
		private PhysicsLink _collisionPhysicsLink;
		/// <summary>
		/// Seconds until the next shot. It is set from the last bullet spawned and counted down to
		/// exactly 0 in Update.
		/// </summary>
		protected float _reloadTimer;
		protected Pool<BulletActor> _bulletPool;
		private float _dyingTimeSeconds;
		private Pool<ExplosionActor> _explosionPool;

		protected RobotParameter _robotParameter;

		private SparkGenerator _sparkGenerator;

		/// <summary>
		/// Number of extra bullets per shot beyond the first.
		/// </summary>
		protected int _multiShotCount;
		
		private SpriteActor _revealer;
		
		/// <summary>
		/// Re-armed to true on every OnCreateByPool; EnterState_DYING spawns an explosion only when
		/// it is set.
		/// </summary>
		protected bool _bExplodeOnEnterDying;

		protected SparkGenerator _fizzleGenerator;


		public TextureRegion BodyTextureRegion
		{
			set
			{
				// Reference comparison: setting the same region again neither touches the sprite
				// nor raises OnBodyTextureChanged.
				if (_currentBodyTextureRegion!=value)
				{
					this.TextureRegion = value;
					_currentBodyTextureRegion = value;
					OnBodyTextureChanged();
				}
			}
		}

		public TextureRegion LegTextureRegion
		{
			set
			{
				_legSpriteMount.Sprite.SetTextureRegion(value);
			}
		}

		public int CurrentHp
		{
			get {return _currentHp;}
		}
		public int MaxHp
		{
			get {return _robotParameter.Hp;}
		}

		public bool IsAlive
		{
			// A robot with HP at 0 or below counts as dead even before its state reaches DYING.
			get {return _currentHp>0;}
		}

		public bool IsFiring
		{
			get {return _isFiring;}
		}
		public Vector2 AimingDirection
		{
			get {return _aimingDirection;}
		}

		public RobotActor(string name, string assetNameBase, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator) : base(name)
		{
			_assetNameBase = assetNameBase;
			_assetPackage = assetPackage;
			_explosionPool = explosionPool;
			_sparkGenerator = sparkGenerator;
			_instantMovementUpdate = false;
			_instantAimingUpdate = false;
			_multiShotCount = 0;
			_fizzleGenerator = fizzleGenerator;
			
			//
			// Actor states
			//
			this.UpdateEnabled = true;

			CacheActorState(IDLE);
			CacheActorState(WALKING);
			CacheActorState(DYING);
			CacheActorState(DEAD);
		}

		//
		// PoolItem handling
		//
		
		public virtual void OnCreateByPool()
		{
			//
			// Sprite
			//
			string spriteTextureName = _assetNameBase + "01"; // => RobotEnemyBug01, RobotHeroHeavy01
			// For example, a base of RobotEnemyBug looks up RobotEnemyBug01, RobotEnemyBugLeg01,
			// RobotEnemyBugRobotParameter and RobotEnemyBugRobotBehavior.
			string legTextureName = _assetNameBase + "Leg01";

			_bExplodeOnEnterDying = true;

			string robotParameterAssetName = _assetNameBase + "RobotParameter";
			// Loaded first because sprite origin, collision scale, bullet pool size and revealer
			// use all read it.
			_robotParameter = _assetPackage.GetAsset<RobotParameter>(robotParameterAssetName);

			// GetBodySpriteDepth is virtual and runs here from the pool callback, so subclass
			// overrides see fields set in their own constructors.
			SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(spriteTextureName), Vector2.Zero, 1.0f, this.GetBodySpriteDepth());
			spriteData.NormalizedOrigin = _robotParameter.SpriteOrigin;

			SetSpriteData(spriteData);

			_collisionFixture = BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.CreateCircularBodyFromSprite(spriteData, Vector2.Zero, _robotParameter.CollisionBodyScale, this.GetCollisionBodyType());

			Filter filter;
			_collisionFixture.GetFilterData(out filter);
			// Overrides only the category bits, keeping the fixture's other filter data.
			filter.categoryBits = this.GetCollisionCategoryBits();
			_collisionFixture.SetFilterData(ref filter);

			_collisionPhysicsLink = new PhysicsLinkActorToBox2D(_collisionFixture.GetBody(), _robotParameter.CollisionBodyOffset);
			_collisionPhysicsLink.SetLinkedActor(this);

			// The body stays inactive while pooled; OnAddToActorList activates it.
			_collisionFixture.GetBody().SetActive(false);

			if (BriririoEngineComponent.Instance.TextureLibrary.TextureRegionExists(legTextureName))
			{
				SpriteRenderingData legSpriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(legTextureName), Vector2.Zero, 1.0f, this.GetLegSpriteDepth());
				legSpriteData.NormalizedOrigin = _robotParameter.SpriteOrigin;

				_legSpriteMount = this.SpriteData.Mount(legSpriteData);
			}

			//
			// Robot behavior
			//
			string behaviorAssetName = _assetNameBase + "RobotBehavior";
			// A copy, not the shared asset, so each robot's behaviour nodes hold their own
			// sequence state.
			BehaviorNode behavior = _assetPackage.GetAssetCopy<BehaviorNode>(behaviorAssetName);

			behavior.InstantiateSequencesFromAssetLinks(this, RobotGlobals.InGameMain.SequenceUpdater, _assetPackage);
			SetBehavior(behavior);

			//
			// Collision detection
			//
			UpdateBoundingRadius(this.SpriteData.Size * _robotParameter.CollisionBodyScale);

			//
			// Bullets
			//
			if (this.HasBullets() == true)
			{
				// The field is assigned before Preallocate because CreateBullet hands _bulletPool
				// to each bullet it builds.
				_bulletPool = new Pool<BulletActor>(CreateBullet);
			
				_bulletPool.Preallocate(_robotParameter.BulletPoolSize);
			}

			//
			// Revealer
			//
			if (_robotParameter.UseRevealer == true)
			{
				_revealer = new SpriteActor(this.Name + "Revealer");

				_revealer.CacheActorState(REVEALER_ACTIVE);
				_revealer.CacheActorState(REVEALER_INACTIVE);
				_revealer.UpdateEnabled = true;

				SpriteRenderingData revealerSpriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("RobotRevealer1"), Vector2.Zero, 1.0f, 0.2f);
				_revealer.SetSpriteData(revealerSpriteData);

				// The revealer's sprite is mounted on this robot's sprite, so it follows the robot
				// while being updated as a separate actor.
				this.SpriteData.Mount(revealerSpriteData);

				// Revealer behavior
				string revealerBehaviorAssetName = "RobotRevealerBehavior";
				BehaviorNode revealerBehavior = _assetPackage.GetAssetCopy<BehaviorNode>(revealerBehaviorAssetName);

				revealerBehavior.InstantiateSequencesFromAssetLinks(_revealer, RobotGlobals.InGameMain.SequenceUpdater, _assetPackage);

				SetPropertyFromTextureSequenceNode revealerNode = revealerBehavior.GetFirstNodeByName("RevealerNode") as SetPropertyFromTextureSequenceNode;
				// Runs the revealer's keyframe sequence at twice its authored speed.
				revealerNode.KeyframeSequence.SetPlaybackSpeed(2.0f);

				_revealer.SetBehavior(revealerBehavior);
			}
		}

		private bool HasBullets()
		{
			return _robotParameter.BulletPoolSize>0;
		}

		protected virtual BulletActor CreateBullet()
		{
			BulletActor bullet = new BulletActor(_bulletPool, _assetNameBase, _assetPackage, _fizzleGenerator);
			return bullet;
		}

		/// <summary>
		/// Undoes OnCreateByPool: drops the bullet pool, detaches behaviour nodes from the sequence
		/// updater, destroys the physics body and leaves the actor list.
		/// </summary>
		public virtual void OnReleaseByPool()
		{
			if (this.HasBullets()==true)
			{
				_bulletPool.Clear();
				_bulletPool = null;
			}

			Behavior.UnregisterNodesFromUpdater(RobotGlobals.InGameMain.SequenceUpdater);

			BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World.DestroyBody(_collisionFixture.GetBody());

			RobotGlobals.InGameMain.ActorList.RemoveActor(this);
		}

		public override void OnAddToActorList()
		{
			if (_robotParameter.UseRevealer == true)
			{
				RobotGlobals.InGameMain.ActorList.AddActor(_revealer);
				_revealer.CurrentState = REVEALER_ACTIVE;
				_revealer.SpriteData.Scale = Vector2.One;
				// With a revealer the body starts fully transparent; Update then fades it back in.
				this.SpriteData.SpriteColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			}

			BriririoEngineComponent.Instance.SpriteIndex.AddItem(this.SpriteData);
			BriririoEngineComponent.Instance.PhysicsUpdater.RegisterPhysicsLink(_collisionPhysicsLink);
			_collisionFixture.GetBody().SetActive(true);
			// HP is reset on every entry, so a reused pool item starts at full health.
			_currentHp = _robotParameter.Hp;
			_invulnerable = false;

			this.RequestStateChange(IDLE);

			// The base call runs last, after HP, state and physics are ready.
			base.OnAddToActorList();
		}

		public override void OnRemoveFromActorList()
		{
			if (_robotParameter.UseRevealer == true)
			{
				_revealer.CurrentState = REVEALER_INACTIVE;
				_revealer.Behavior.UnregisterNodesFromUpdater(RobotGlobals.InGameMain.SequenceUpdater);
				RobotGlobals.InGameMain.ActorList.RemoveActor(_revealer);
			}

			base.OnRemoveFromActorList();

			// Removal mirrors OnAddToActorList in reverse. The body is deactivated rather than
			// destroyed, so the item can be reused.
			BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(this.SpriteData);
			_collisionFixture.GetBody().SetActive(false);
			BriririoEngineComponent.Instance.PhysicsUpdater.UnregisterPhysicsLink(_collisionPhysicsLink);
		}

		public override void Update(float deltaSeconds)
		{
			// Movement is updated before aim, so with legs the leg angle is taken against the body
			// rotation from before this frame's aim update.
			UpdateMovementVector(deltaSeconds);
			UpdateAimingVector(deltaSeconds);

			if (this.SpriteData.SpriteColor.A<255)
			{
				// Alpha rises by 2 per second: from 0 with deltaSeconds 0.1 it becomes 0.2, and a
				// full fade-in takes 0.5 s. All channels get the same value, so colour and alpha
				// scale together.
				float color = MathHelper.Clamp(this.SpriteData.SpriteColor.A / 255.0f + 2.0f*deltaSeconds, 0.0f, 1.0f);
				this.SpriteData.SpriteColor = new Color(color, color, color, color);
			}

			if (_reloadTimer>0.0f)
			{
				// Clamped with Max so that the timer lands exactly on 0, which ShouldFire tests
				// for.
				_reloadTimer = MathHelper.Max(_reloadTimer - deltaSeconds, 0.0f);
			}
			
			base.Update(deltaSeconds);
		}

		private void UpdateMovementVector(float deltaSeconds)
		{
			// Targets of length 0.25 or less are ignored, so the robot keeps its last heading and
			// rotation.
			if (_targetMovementDirection.Length()>0.25f)
			{
			    _movementDirection = _instantMovementUpdate ? _targetMovementDirection : RotateVectorToVectorWithRotationSpeed(_targetMovementDirection, _movementDirection, MathHelper.ToRadians(_robotParameter.TurnSpeed), deltaSeconds);

			    if (_legSpriteMount!=null)
			    {
			        // With legs, the legs face the movement direction relative to the body.
			        // Without legs, the whole body turns to face movement instead.
			        _legSpriteMount.Rotation =  MathUtil.Vector2ToRadians(_movementDirection) - this.SpriteData.Rotation;
			    }
			    else
			    {
			        this.SpriteData.Rotation =  MathUtil.Vector2ToRadians(_movementDirection);
			    }
			}
		}

		private void UpdateAimingVector(float deltaSeconds)
		{
			if (_targetAimingDirection.Length()>0.25f)
			{
				// Aim turns at a rate of 360 degrees, converted to radians, unless instant aiming
				// is on.
				_aimingDirection = _instantAimingUpdate ? _targetAimingDirection : RotateVectorToVectorWithRotationSpeed(_targetAimingDirection, _aimingDirection, MathHelper.ToRadians(360.0f), deltaSeconds);

				if (_aimingDirection != Vector2.Zero)
				{
					_aimingDirection.Normalize();
				}

				if (_legSpriteMount!=null)
				{
					// Only robots with legs rotate the body to the aim. Legless robots keep the
					// body on the movement direction.
					this.SpriteData.Rotation = MathUtil.Vector2ToRadians(_aimingDirection);
				}
			}
		}

		protected BulletActor SpawnBullet(Vector2 spawnOffset)
		{
			return SpawnBullet(spawnOffset, this.AimingDirection);
		}

		/// <summary>
		/// Returns null without firing when HP is 0 or below. Otherwise it returns the last bullet
		/// spawned, and needs a bullet pool, which exists only when BulletPoolSize is above 0.
		/// </summary>
		protected BulletActor SpawnBullet(Vector2 spawnOffset, Vector2 currentAimingDirection)
		{
			if (this.IsAlive==false)
			{
				return null;
			}

			if (currentAimingDirection==Vector2.Zero)
			{
				// A zero aim would give no direction, so bullets fall back to the +X axis.
				currentAimingDirection = Vector2.UnitX;
			}

			// generate first bullet
			BulletActor bullet = _bulletPool.GetFreeItem();
			bullet.Position = this.Position + spawnOffset;
			bullet.Direction = currentAimingDirection;
			bullet.Firer = this;
			bullet.VolleyIndex = this.GetVolleyIndex();
			bullet.IsMultiShot = false;
			
			RobotGlobals.InGameMain.ActorList.AddActor(bullet);

            // The first extra bullet turns to a random side; the sign then alternates, so extra
            // bullets fan out on both sides.
            float multiShotRotationSign = RobotGlobals.RNG.NextDouble() >= 0.5 ? 1 : -1;
            
			for (int i=0;i<_multiShotCount;++i)
			{
				// If multi shot, generate other bullets
				bullet = _bulletPool.GetFreeItem();
				bullet.Position = this.Position + spawnOffset;

				// Each extra bullet is offset from the aim by a whole number of degrees from
				// Next(3, 11), drawn again each time. For example, with an aim of 90° and a sign
				// of +1, a roll of 5 gives 95°, and the next extra bullet lands below 90°.
				float rotationAngleDeg = MathHelper.ToDegrees(MathUtil.Vector2ToRadians(currentAimingDirection)) + multiShotRotationSign*RobotGlobals.RNG.Next(3, 11);
			    bullet.Direction = MathUtil.RotateVector2(Vector2.UnitX, MathHelper.ToRadians(rotationAngleDeg));

				bullet.Firer = this;
				bullet.VolleyIndex = this.GetVolleyIndex();
				bullet.IsMultiShot = true;

				RobotGlobals.InGameMain.ActorList.AddActor(bullet);

                multiShotRotationSign *= -1;
            }
			
			// The reload time comes from the last bullet spawned, a multi-shot one when
			// _multiShotCount is above 0.
			_reloadTimer = bullet.ReloadSeconds;
			return bullet;
		}

		protected virtual int GetVolleyIndex()
		{
			return 0;
		}

		public virtual void BulletReportHit(int volleyIndex)
		{
			//no-op, override to get this information if your robot needs it
		}

		protected virtual void Update_WALKING(float deltaSeconds)
		{
			UpdateMovement(deltaSeconds);
		}
		
		protected virtual void EnterState_DYING()
		{
			if (_bExplodeOnEnterDying == true)
				SpawnExplosion(Vector2.Zero, 1);
			// Turning the body off at once stops further collisions while the death animation
			// plays.
			_collisionFixture.GetBody().SetActive(false);

			_dyingTimeSeconds = 0.0f;
		}

		// make ExplosionActor from factory
		protected void SpawnExplosion(Vector2 positionOffset, float scale)
		{
			SoundSystem.Play(this.GetExplosionSound());
			
			ExplosionActor explosion = _explosionPool.GetFreeItem();
			explosion.Position = this.Position + positionOffset;
			// Each explosion gets a random rotation between 0 and 2π.
			explosion.SpriteData.Rotation = (float)RobotGlobals.RNG.NextDouble()*MathHelper.TwoPi;
			explosion.SpriteData.Scale = Vector2.One*scale;

			RobotGlobals.InGameMain.ActorList.AddActor(explosion);
		}
		
		protected virtual void Update_DYING(float deltaSeconds)
		{
			_dyingTimeSeconds += deltaSeconds;
			
			if (IsDoneDying() == true)
				this.RequestStateChange(DEAD);
		}

		protected virtual bool IsDoneDying()
		{
			// Dying lasts just over 0.15 s before DEAD is requested; subclasses may override this.
			return _dyingTimeSeconds>0.15f;
		}

		protected virtual void EnterState_DEAD()
		{
			RobotGlobals.InGameMain.ActorList.RemoveActor(this);
		}

		protected void UpdateMovement(float deltaSeconds)
		{
			// Distance is speed times time along the current direction. For example, speed 100,
			// deltaSeconds 0.016 and a unit direction move the robot 1.6 units.
			this.Position += GetMovementSpeed()*deltaSeconds*_movementDirection;
		}

		protected virtual float GetMovementSpeed()
		{
			return _robotParameter.MovementSpeed;
		}

		protected virtual void SetMovementDirection(Vector2 movementDirection)
		{
			_targetMovementDirection = movementDirection;
			// The state follows the same 0.25 length threshold that UpdateMovementVector uses.
			this.RequestStateChange(_targetMovementDirection.Length()>0.25f ? WALKING : IDLE);
		}

		protected virtual void SetAimingDirection(Vector2 aimingDirection)
		{
			_targetAimingDirection = aimingDirection;
		}

		protected virtual void HealDamage(int healAmount)
		{
			// The result is clamped to the range 0 to MaxHp. For example, 8 HP healed by 5 with a
			// MaxHp of 10 gives 10.
			_currentHp = (int)MathHelper.Clamp((float)(_currentHp + healAmount), 0.0f, (float)this.MaxHp);
		}
		
		public virtual void TakeDamage(int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal)
		{
			// An invulnerable robot ignores the hit entirely, so no sound plays and no HP is lost.
			if (_invulnerable == true)
				return;
				
			SoundSystem.Play(this.GetHitSound());

			// HP still drops during DYING and DEAD, but sparks and the state change are skipped
			// then, so further hits do not restart dying.
			_currentHp -= damageAmount;

			if (this.CurrentState!=DYING && this.CurrentState!=DEAD)
			{
				_sparkGenerator.FireSparks(this.GetDamageSparkCount(), collisionPosition, collisionNormal, 240.0f);

				if (_currentHp <= 0)
					this.RequestStateChange(DYING);
			}
		}

		protected virtual int GetDamageSparkCount()
		{
			return 10;
		}

		protected virtual void OnBodyTextureChanged()
		{
		}

		protected virtual BodyType GetCollisionBodyType()
		{
			return BodyType.Static;
		}

		protected virtual SoundDefs GetHitSound()
		{
			return SoundDefs.robot_hit;
		}

		protected virtual SoundDefs GetExplosionSound()
		{
			return SoundDefs.robot_explosion;
		}

		protected virtual float GetBodySpriteDepth()
		{
			return 0.6f;
		}

		protected virtual float GetLegSpriteDepth()
		{
			return 0.65f;
		}

		protected virtual ushort GetCollisionCategoryBits()
		{
			return 4;
		}

		public override void OnCollision(Actor collider, Vector2 collisionNormal)
		{
			// Exact type comparison: only colliders whose runtime type is HeroBulletActor itself
			// deal damage, and subclasses do not match.
			if (collider.GetType() == typeof(HeroBulletActor))
			{
				BulletActor bulletActor = (BulletActor)collider;
				// The bullet's travel direction serves as the spark normal.
				TakeDamage(bulletActor.Damage, collider.Position, bulletActor.Direction);
			}
		}

		protected Vector2 GetColliderNormal(Actor collider)
		{
			// The normal points from the collider toward this robot. When both positions coincide
			// it falls back to UnitX.
			Vector2 colliderNormal = this.Position - collider.Position;
			if (colliderNormal != Vector2.Zero)
				colliderNormal.Normalize();
			else
				colliderNormal = Vector2.UnitX; // fall back to a safe normal

			return colliderNormal;
		}

	}
}
