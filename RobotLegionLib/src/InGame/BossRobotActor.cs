/*
 * Drives a boss enemy through a cycle of phases, each a named actor state with EnterState_,
 * Update_ and LeaveState_ handlers. Base Update runs the current state and then the boss's own
 * per-frame work: keeping the leg/shield actor on its body, timed minion summons, the pre-fire
 * wait timer, and dropping into the danger phase once HP falls below half. The normal loop is
 * ENTER_BATTLEFIELD, SPIRAL_FIRE, SPREAD_FIRE, MOVE_TO_DEFENSE, DEFENSE and back to SPIRAL_FIRE;
 * after ENTER_DANGER it only alternates spiral and spread. Incoming damage is scaled by a
 * per-phase modifier and reported to the shared boss health bar. Dying is a timed chain of
 * explosions that ends once its counter reaches a fixed count.
 */
using System;
using Microsoft.Xna.Framework;
using PrivaLix.Asset;
using PrivaLix.Actor;
using PrivaLix.Misc;

namespace RobotLegionLib.InGame
{
    public class BossRobotActor : EnemyRobotActor
    {
        private const int BOSS_ENEMY_SPAWN_MULTIPLIER = 3;

        /// <summary>
        /// Spot the boss walks to before its first volley and before each defense phase; arrival
        /// means being within 4 units of it.
        /// </summary>
        private static Vector2 DEFENSE_POSITION = new Vector2( 0, -180 );

        /// <summary>
        /// Static, so every boss instance shares these state objects; the constructor caches each
        /// one before any state change is requested.
        /// </summary>
        private static ActorState ENTER_BATTLEFIELD = new ActorState( "ENTER_BATTLEFIELD" );
        private static ActorState SPIRAL_FIRE = new ActorState( "SPIRAL_FIRE" );
        private static ActorState SPREAD_FIRE = new ActorState( "SPREAD_FIRE" );
        private static ActorState MOVE_TO_DEFENSE = new ActorState( "MOVE_TO_DEFENSE" );
        private static ActorState DEFENSE = new ActorState( "DEFENSE" );
        private static ActorState ENTER_DANGER = new ActorState( "ENTER_DANGER" );

        /// <summary>
        /// Read by the public AttackType property and switched in each firing state's EnterState
        /// handler: Spiral, then Spread, then Rocket in DEFENSE.
        /// </summary>
        private BossAttackType _attackType;

        private BossLegActor _legActor;

        /// <summary>
        /// Moves None, then Danger (set on entering ENTER_DANGER), then Doomed (on dying); Update
        /// only triggers the danger phase while this is None, so that phase runs once per spawn.
        /// </summary>
        private BossDangerState _dangerState;

        private bool _shouldSpinShields;
        private float _shieldRotation;

        /// <summary>
        /// Used by both the danger and the dying explosion sequences; each EnterState handler
        /// resets these three values before its sequence starts.
        /// </summary>
        private int _explosionCount;
        private float _explosionTime;
        private float _explosionCounter;

        /// <summary>
        /// Counts down in Update; ShouldFire blocks shots until it has been clamped to exactly
        /// zero.
        /// </summary>
        private float _waitingToFireTimer;
        /// <summary>
        /// Incremented by FireSpiral and FireSpread; these counts, not elapsed time, end the two
        /// firing states.
        /// </summary>
        private int _spiralFiredNum;
        private int _spreadFiredNum;

        /// <summary>
        /// Turned on when the danger phase ends and off on dying; it drives the random single
        /// summons in UpdateDangerSummons.
        /// </summary>
        private bool _doDangerSummons;
        private float _summoningTimer;
        private float _summoningTime;
        private int _summonedNum;

        /// <summary>
        /// Multiplies all incoming damage: 0.1 while entering, 0.4 afterwards, 1.0 once the danger
        /// phase ends.
        /// </summary>
        private float _damageModifier;

        private BossHealthbar _bossHealthbar;

        public BossRobotActor( PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool,
            EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool,
            Pool<CashActor> cashPool, SparkGenerator sparkGenerator, SparkGenerator fizzleGenerator )
            : base( heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool,
            sparkGenerator, fizzleGenerator )
        {
            // Save our states
            CacheActorState( ENTER_BATTLEFIELD );
            // Each cached state has handler methods named after it further down (EnterState_X,
            // Update_X, LeaveState_X).
            CacheActorState( SPIRAL_FIRE );
            CacheActorState( SPREAD_FIRE );
            CacheActorState( MOVE_TO_DEFENSE );
            CacheActorState( DEFENSE );
            CacheActorState( ENTER_DANGER );
        }

        public BossAttackType AttackType
        {
            get
            {
                return _attackType;
            }
        }

        public BossDangerState DangerState
        {
            get
            {
                return _dangerState;
            }
        }

        /// <summary>
        /// Write-only pass-through that tints the separate leg actor's sprite.
        /// </summary>
        public Color LegColor
        {
            set
            {
                _legActor.SpriteData.SpriteColor = value;
            }
        }

        public static int WarriorPrealloc
        {
            get
            {
                return 12;
            }
        }

        public static int BomberPrealloc
        {
            get
            {
                return 15;
            }
        }

        public static int GoofPrealloc
        {
            get
            {
                return 15;
            }
        }

        public static int ShielderPrealloc
        {
            get
            {
                return 9;
            }
        }

        public static int RammerPrealloc
        {
            get
            {
                return 6;
            }
        }

        public static int SlicerPrealloc
        {
            get
            {
                return 6;
            }
        }

        public static int TeleporterPrealloc
        {
            get
            {
                return 3;
            }
        }

        #region OVERRIDDEN ACTOR METHODS

        /// <summary>
        /// Runs once per pooled object rather than per spawn, so the leg actor is built here and
        /// reused across spawns until OnReleaseByPool releases it.
        /// </summary>
        public override void OnCreateByPool()
        {
            base.OnCreateByPool();

            // The boss plays its own explosion chain in DYING, so the base explosion on entering
            // that state is turned off.
            _bExplodeOnEnterDying = false;

            _legActor = new BossLegActor( this );
            _legActor.OnCreate( _legSpriteMount.Sprite );
        }


        /// <summary>
        /// Resets all per-spawn state, because a pooled boss keeps the values it had from its last
        /// use.
        /// </summary>
        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            _attackType = BossAttackType.Spiral;
            _dangerState = BossDangerState.None;

            // Handles any state change already pending before ENTER_BATTLEFIELD is requested.
            ProcessStateChange();

            RequestStateChange( ENTER_BATTLEFIELD );

            // Current and target directions both start as UnitY, so the boss neither turns nor
            // aims oddly on its first frame.
            _targetAimingDirection = Vector2.UnitY;
            _targetMovementDirection = Vector2.UnitY;
            _aimingDirection = _targetAimingDirection;
            _movementDirection = _targetMovementDirection;

            _shouldSpinShields = false;

            _doDangerSummons = false;

            // The leg actor is a separate actor and has to join the same list each spawn;
            // OnRemoveFromActorList takes it out again.
            OwningList.AddActor( _legActor );

            _legActor.Shielded = false;

            // Low modifier while entering: for example a hit of 5 becomes (int)(5 * 0.1) = 0, so
            // small hits do nothing until LeaveState_ENTER_BATTLEFIELD raises it.
            _damageModifier = 0.1f;

            // Grabbed each spawn from the spawner; every later Show, Hide and UpdateBossMeter call
            // goes through this reference.
            _bossHealthbar = _owningSpawner.BossHealthbar;
        }


        public override void OnRemoveFromActorList()
        {
            // The leg actor is removed through its own OwningList before the base removal runs for
            // the boss.
            _legActor.OwningList.RemoveActor( _legActor );

            base.OnRemoveFromActorList();
        }


        public override void OnReleaseByPool()
        {
            base.OnReleaseByPool();


            _legActor.OnRelease();
        }


        public override void Update( float deltaSeconds )
        {
            base.Update( deltaSeconds );

            UpdateLegSprite( deltaSeconds );

            UpdateDangerSummons( deltaSeconds );

            // Count down, then clamp to zero one frame after the timer reaches or passes zero;
            // e.g. 0.01 minus a 0.016 step gives -0.006, and the next frame sets it to 0, which is
            // when ShouldFire's exact-zero test can pass.
            if ( _waitingToFireTimer > 0.0f )
            {
                _waitingToFireTimer -= deltaSeconds;
            }
            else
            {
                _waitingToFireTimer = 0.0f;
            }

            // Fires only while the danger state is None; EnterState_ENTER_DANGER sets Danger and
            // DYING sets Doomed, so neither re-triggers it.
            if ( CurrentHp < ( MaxHp * 0.5f ) && _dangerState == BossDangerState.None )
            {
                RequestStateChange( ENTER_DANGER );
            }
        }


        /// <summary>
        /// Only the target direction is recorded here; _movementDirection itself is left untouched,
        /// unlike the paired assignment in OnAddToActorList.
        /// </summary>
        protected override void SetMovementDirection( Vector2 movementDirection )
        {
            _targetMovementDirection = movementDirection;
        }

        #endregion OVERRIDDEN ACTOR METHODS


        private void UpdateLegSprite( float deltaSeconds )
        {
            // The legs follow the body's position every frame rather than moving by themselves.
            _legActor.Position = this.Position;

            if ( _shouldSpinShields )
            {
                // Spins at 45 degrees per second while HP is positive and at -120 degrees per
                // second once HP has reached zero, e.g. during the dying explosions.
                _shieldRotation += CurrentHp > 0 ? 45.0f * deltaSeconds : -120.0f * deltaSeconds;
                if ( _shieldRotation > 360.0f )
                {
                    _shieldRotation -= 360;
                }

                // The mount rotation is offset by the negated body rotation, then the accumulated
                // shield spin is added in radians.
                _legSpriteMount.Rotation = -this.SpriteData.Rotation + MathHelper.ToRadians( _shieldRotation );
            }
            else
            {
                _legSpriteMount.Rotation = -this.SpriteData.Rotation;
            }

            // Called every frame whatever the spin setting, so the shield blackout keeps its own
            // timing.
            _legActor.UpdateShieldBlackout( deltaSeconds );
        }


        private void UpdateDangerSummons( float deltaSeconds )
        {
            if ( _doDangerSummons )
            {
                _summoningTimer += deltaSeconds;
                // Subtracting the interval instead of zeroing it keeps any overshoot. The first
                // summon comes 6 s after the danger phase ends, and later ones come at random
                // intervals in [2.5, 4.0) s, since NextDouble returns [0, 1).
                if ( _summoningTimer >= _summoningTime )
                {
                    _summoningTimer -= _summoningTime;
                    _summoningTime = ( float )RobotGlobals.RNG.NextDouble() * 1.5f + 2.5f;

                    EnemyType spawnedType = EnemyType.Warrior;
                    // Next(0, 6) returns 0 through 5, so every value hits one of the six cases
                    // below; the Warrior default only covers the declaration.
                    int rndSpawn = RobotGlobals.RNG.Next( 0, 6 );
                    switch ( rndSpawn )
                    {
                        case 0: spawnedType = EnemyType.Warrior; break;
                        case 1: spawnedType = EnemyType.Bomber; break;
                        case 2: spawnedType = EnemyType.Teleporter; break;
                        case 3: spawnedType = EnemyType.Shielder; break;
                        case 4: spawnedType = EnemyType.Slicer; break;
                        case 5: spawnedType = EnemyType.Rammer; break;
                    }

                    // One enemy per summon, at a random angle from 0 to 359 passed to the spawner.
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( spawnedType, 0.25f, RobotGlobals.RNG.Next( 0, 360 ) );
                }
            }
        }

        #region ENTER_BATTLEFIELD
        public void EnterState_ENTER_BATTLEFIELD()
        {
            _bossHealthbar.Show();
        }


        public void Update_ENTER_BATTLEFIELD( float deltaSeconds )
        {
            // Walks to the defense spot facing where it moves (aimAtHero false) and starts spiral
            // fire on arrival.
            MoveToDefenseSpot( deltaSeconds, SPIRAL_FIRE, false );
        }

        public void LeaveState_ENTER_BATTLEFIELD()
        {
            // Runs on leaving the entry walk, so from here until the danger phase hits land at
            // 40%, e.g. 25 damage becomes 10.
            _damageModifier = 0.4f;
        }
        #endregion ENTER_BATTLEFIELD


        #region Defense

        private void MoveToDefenseSpot( float deltaSeconds, ActorState nextState, bool aimAtHero )
        {
            // The arrival check is done first, so the normalize below never runs on a vector
            // shorter than 4 units; the UnitY fallback only guards an exact zero.
            Vector2 defenseDirection = DEFENSE_POSITION - this.Position;
            if ( defenseDirection.Length() < 4.0f )
            {
                RequestStateChange( nextState );
                return;
            }
            defenseDirection = ( defenseDirection != Vector2.Zero ) ? Vector2.Normalize( defenseDirection ) : Vector2.UnitY;

            if ( aimAtHero )
            {
                Vector2 aimToHeroDir = _heroRobot.Position - Position;
                // If the boss stands exactly on the hero, the aim stays the zero vector instead of
                // being normalized.
                aimToHeroDir = ( aimToHeroDir != Vector2.Zero ) ? Vector2.Normalize( aimToHeroDir ) : aimToHeroDir;
                SetAimingDirection( aimToHeroDir );
            }
            else
            {
                _targetAimingDirection = defenseDirection;
            }
            _targetMovementDirection = defenseDirection;

            // Movement is driven from here only while walking to the defense spot; SPIRAL_FIRE
            // calls UpdateMovement itself, while SPREAD_FIRE and DEFENSE do not.
            UpdateMovement( deltaSeconds );
        }


        protected override bool ShouldFire()
        {
            // In addition to the base class' checks, don't fire if we're waiting to fire
            return ( base.ShouldFire() && _waitingToFireTimer == 0.0f );
        }

        protected override float AttackDistance()
        {
            // A fixed range passed to the base class's attack logic in place of the inherited
            // value.
            return 700.0f;
        }

        #endregion Defense
        #region Spiral

        #region SPIRAL_FIRE
        protected void EnterState_SPIRAL_FIRE()
        {
            _spiralFiredNum = 0;
            // Two seconds of wait before the first spiral in the normal loop; in the danger phase
            // the boss fires at once.
            _waitingToFireTimer = ( _dangerState == BossDangerState.Danger ) ? 0.0f : 2.0f;
            _attackType = BossAttackType.Spiral;
        }


        protected void Update_SPIRAL_FIRE( float deltaSeconds )
        {
            UpdateMovement( deltaSeconds );
            UpdateFromBehavior( deltaSeconds );

            // Waits both for three FireSpiral calls and for the current volley to finish
            // (_isFiring false) before moving on.
            if ( _spiralFiredNum >= 3 && !_isFiring )
            {
                RequestStateChange( SPREAD_FIRE );
            }
        }

        #endregion SPIRAL_FIRE


        #region SPREAD_FIRE

        protected void EnterState_SPREAD_FIRE()
        {
            _spreadFiredNum = 0;
            // The spread wait is shorter (1 s), and is also skipped in the danger phase.
            _waitingToFireTimer = ( _dangerState == BossDangerState.Danger ) ? 0.0f : 1.0f;
            _attackType = BossAttackType.Spread;
        }


        protected void Update_SPREAD_FIRE( float deltaSeconds )
        {
            UpdateFromBehavior( deltaSeconds );

            if ( _spreadFiredNum >= 7 && !_isFiring )
            {
                // Seven spread volleys end the phase. In the danger phase the loop goes straight
                // back to spiral fire; otherwise the boss walks back to the defense spot.
                RequestStateChange( ( _dangerState == BossDangerState.Danger ) ? SPIRAL_FIRE : MOVE_TO_DEFENSE );
            }
        }

        #endregion SPREAD_FIRE

        #endregion Spiral

        #region Move To Defense
        public void Update_MOVE_TO_DEFENSE( float deltaSeconds )
        {
            // Aims at the hero while walking back, then enters DEFENSE on arrival.
            MoveToDefenseSpot( deltaSeconds, DEFENSE, true );
        }

        #endregion Move To Defense


        #region Defense

        #region DEFENSE
        protected void EnterState_DEFENSE()
        {
            _waitingToFireTimer = 1.0f;
            // Rocket is the attack type only in DEFENSE, and the leg shield is raised until
            // LeaveState_DEFENSE lowers it.
            _attackType = BossAttackType.Rocket;

            _legActor.Shielded = true;

            _summonedNum = 0;

            // Starting the timer at 4 against the 9 s threshold in Update_DEFENSE makes the first
            // wave come after 5 s and later waves every 9 s.
            _summoningTimer = 4.0f;
        }


        protected void Update_DEFENSE( float deltaSeconds )
        {
            UpdateFromBehavior( deltaSeconds );

            _summoningTimer += deltaSeconds;
            if ( _summoningTimer >= 9.0f )
            {
                _summoningTimer -= 9.0f;
                _summonedNum++;

                // Spawn some warriors and goofs
                int warriorsToSpawn = RobotGlobals.RNG.Next( 1, 4 );
                // Next upper bounds are exclusive: warriors are 1 to 3, bombers 0 to 2 plus 2 more
                // when only one warrior was rolled, and goofs 1 to 4 plus the warrior and bomber
                // counts.
                int bombersToSpawn = RobotGlobals.RNG.Next( 0, 3 ) + ( ( warriorsToSpawn < 2 ) ? 2 : 0 );
                int goofsToSpawn = RobotGlobals.RNG.Next( 1, 5 ) + ( warriorsToSpawn + bombersToSpawn );
                int shieldersToSpawn = RobotGlobals.RNG.Next( 1, 3 );
                int rammersToSpawn = RobotGlobals.RNG.Next( 1, 2 );
                int slicersToSpawn = RobotGlobals.RNG.Next( 1, 2 );

                // Tell the spawner to create Warriors in these spots
                for ( int i = 0; i <= warriorsToSpawn; ++i )
                {
                    // Spawn angles for all the defense waves come from Next(180, 270), so 180 to
                    // 269 degrees.
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Warrior, 0.25f, RobotGlobals.RNG.Next( 180, 270 ) );
                }

                // Same for Bombers
                for ( int i = 0; i <= bombersToSpawn; ++i )
                {
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Bomber, 0.25f, RobotGlobals.RNG.Next( 180, 270 ) );
                }

                // Same for Goofs
                for ( int i = 0; i <= goofsToSpawn; ++i )
                {
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Goof, 0.25f, RobotGlobals.RNG.Next( 180, 270 ) );
                }

                // Shielders
                for ( int i = 0; i <= shieldersToSpawn; ++i )
                {
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Shielder, 0.25f, RobotGlobals.RNG.Next( 180, 270 ) );
                }

                // Rammers
                for ( int i = 0; i <= rammersToSpawn; ++i )
                {
                    // Rammers and slicers use 0.0 instead of the 0.25 the other types pass.
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Rammer, 0.0f, RobotGlobals.RNG.Next( 180, 270 ) );
                }

                // Slicers
                for ( int i = 0; i <= slicersToSpawn; ++i )
                {
                    RobotGlobals.InGameMain.Spawner.AddSpawnRequest( EnemyType.Slicer, 0.0f, RobotGlobals.RNG.Next( 180, 270 ) );
                }
            }

            // Done defending?
            if ( _summonedNum >= 4 && !_isFiring )
            {
                RequestStateChange( SPIRAL_FIRE );
            }
        }


        protected void LeaveState_DEFENSE()
        {
            _legActor.Shielded = false;
        }
        #endregion DEFENSE

        #endregion Defense


        #region ENTER_DANGER

        /// <summary>
        /// Starts the one-time danger transition: the boss can't be hurt while its explosion
        /// sequence plays.
        /// </summary>
        protected void EnterState_ENTER_DANGER()
        {
            _dangerState = BossDangerState.Danger;
            _explosionCount = 0;
            _explosionTime = 0.9f;
            _explosionCounter = 0.0f;

            _invulnerable = true;
        }


        protected void Update_ENTER_DANGER( float deltaSeconds )
        {
            _explosionCounter += deltaSeconds;
            // Fixed 0.35 s spacing with the counter reset to zero; eight explosions take about 8 *
            // 0.35 = 2.8 s before spiral fire resumes.
            if ( _explosionCounter >= 0.35f )
            {
                RobotGlobals.StartVibration( InGameVibrationType.Weak );
                RobotGlobals.InGameMain.Camera.SetShake( 2.8f, 5 );
                // Random offsets from Next(-70, 70) fall in -70 to 69 on each axis around the
                // boss.
                SpawnExplosion( new Vector2( ( float )( RobotGlobals.RNG.Next( -70, 70 ) ),
                    ( float )( RobotGlobals.RNG.Next( -70, 70 ) ) ), 1.0f );
                _explosionCounter = 0.0f;
                _explosionCount++;
            }

            if ( _explosionCount >= 8 )
            {
                RequestStateChange( SPIRAL_FIRE );
            }
        }


        protected void LeaveState_ENTER_DANGER()
        {
            // From here hits land at full strength, and the spinning, blackout-enabled shield plus
            // timed single summons stay on until dying.
            _damageModifier = 1.0f;
            _invulnerable = false;
            _shouldSpinShields = true;
            _legActor.Shielded = true;
            _legActor.BlackoutEnabled = true;
            _doDangerSummons = true;
            _summoningTimer = 0.0f;
            // The first danger summon waits 6 s; UpdateDangerSummons then rerolls each later
            // interval.
            _summoningTime = 6.0f;
        }

        #endregion ENTER_DANGER


        #region DYING

        protected override void EnterState_DYING()
        {
            _explosionCount = 0;
            _explosionTime = 0.9f;
            _explosionCounter = 0.0f;

            // Doomed keeps Update from requesting ENTER_DANGER while HP is low during the death
            // sequence.
            _dangerState = BossDangerState.Doomed;
            _doDangerSummons = false;
            _legActor.Shielded = false;

            _bossHealthbar.Hide();

            // Boss fields are reset before the base handler runs.
            base.EnterState_DYING();
        }


        protected override void Update_DYING( float deltaSeconds )
        {
            _explosionCounter += deltaSeconds;
            // Each explosion gap shrinks by 15%: 0.9, 0.765, 0.650 s and so on. Subtracting the
            // gap carries leftover time forward, so 16 explosions take about 0.9 * (1 - 0.85^16) /
            // 0.15, roughly 5.6 s.
            if ( _explosionCounter > _explosionTime )
            {
                RobotGlobals.StartVibration( InGameVibrationType.Strong );
                RobotGlobals.InGameMain.Camera.SetShake( 5.0f, 9 );
                SpawnExplosion( new Vector2( ( float )( RobotGlobals.RNG.Next( -70, 70 ) ),
                    ( float )( RobotGlobals.RNG.Next( -70, 70 ) ) ), 1.0f );
                _explosionCounter -= _explosionTime;
                _explosionTime *= 0.85f;
                _explosionCount++;

                // The first death explosion calls KillAll on the spawner; later ones don't.
                if ( _explosionCount == 1 )
                {
                    RobotGlobals.InGameMain.Spawner.KillAll();
                }
            }

            base.Update_DYING( deltaSeconds );
        }


        protected override bool IsDoneDying()
        {
            // Sixteen explosions, counted in Update_DYING, decide when dying is done.
            return ( _explosionCount >= 16 );
        }


        protected override void EnterState_DEAD()
        {
            // Achievement: Liberator
            RobotGlobals.Achievements.Unlock( RobotAchievementType.LIBERATOR.ToString() );

            // A final double-scale explosion at the boss's own position after the achievement
            // unlock.
            SpawnExplosion( Vector2.Zero, 2.0f );
            base.EnterState_DEAD();
        }

        #endregion DYING


        #region WEAPONS

        public void FireSpiral()
        {
            // Counted per call, not per bullet; Update_SPIRAL_FIRE reads this count.
            _spiralFiredNum++;

            // We want to fire two bullets, starting points are from the guns
            SpawnSpiralBullet( MathUtil.RotateVector2( new Vector2( 50.0f, -25.0f ), this.SpriteData.Rotation ), 1.0f );
            // The two gun offsets mirror across the body axis and get opposite spiral directions
            // (1 and -1), so the two bullets curve apart.
            SpawnSpiralBullet( MathUtil.RotateVector2( new Vector2( 50.0f, 25.0f ), this.SpriteData.Rotation ), -1.0f );
        }


        public void FireSpread()
        {
            // Counted once per eleven-bullet fan; Update_SPREAD_FIRE ends the phase after seven.
            _spreadFiredNum++;

            // Define the start point (relative to the boss' center)
            Vector2 startPoint = new Vector2( 70.0f, 0.0f );

            // Define the angle we'll use for our spread
            float angle = MathHelper.ToRadians( ( float )( RobotGlobals.RNG.Next( 8, 24 ) ) );

            // Bullet 1
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation - ( angle * 5.0f ) ) );

            // Bullet 2
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation - ( angle * 4.0f ) ) );

            // Bullet 3
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation - ( angle * 3.0f ) ) );

            // Bullet 4
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation - ( angle * 2.0f ) ) );

            // Bullet 5
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation - angle ) );

            // Bullet 6
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation ) );

            // Bullet 7
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation + angle ) );

            // Bullet 8
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation + ( angle * 2.0f ) ) );

            // Bullet 9
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation + ( angle * 3.0f ) ) );

            // Bullet 10
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation + ( angle * 4.0f ) ) );

            // Bullet 11
            SpawnSpreadBullet( MathUtil.RotateVector2( startPoint, this.SpriteData.Rotation ),
                MathUtil.RotateVector2( Vector2.UnitX, this.SpriteData.Rotation + ( angle * 5.0f ) ) );
        }


        /// <summary>
        /// Same two gun offsets as FireSpiral; this method keeps no counter, since DEFENSE ends by
        /// summon waves instead.
        /// </summary>
        public void FireRocket()
        {
            // Need to spawn a Rocket starting at the guns
            SpawnRocketBullet( MathUtil.RotateVector2( new Vector2( 50.0f, -25.0f ), this.SpriteData.Rotation ) );
            SpawnRocketBullet( MathUtil.RotateVector2( new Vector2( 50.0f, 25.0f ), this.SpriteData.Rotation ) );
        }


        /// <summary>
        /// Every bullet built here is a BossBulletActor, and the casts in the three Spawn methods
        /// below depend on that.
        /// </summary>
        protected override BulletActor CreateBullet()
        {

            BulletActor bullet = new BossBulletActor( _bulletPool, _assetNameBase, _assetPackage, _heroRobot, 90.0f, _fizzleGenerator );
            return bullet;
        }


        protected void SpawnSpiralBullet( Vector2 spawnOffset, float spiralDir )
        {
            // SpawnBullet may return null, and then nothing is configured and the reload timer is
            // left as it was.
            BulletActor bullet = SpawnBullet( spawnOffset );
            if ( bullet != null )
            {
                BossBulletActor bossBullet = ( BossBulletActor )bullet;
                bossBullet.SpiralDir = spiralDir;
                bossBullet.SetBulletType( BossBulletType.Spiral );
                // Reload time comes from the bullet just spawned, so with two bullets per volley
                // the second one sets it.
                _reloadTimer = bullet.ReloadSeconds;
            }
        }


        protected void SpawnSpreadBullet( Vector2 spawnOffset, Vector2 fireDirection )
        {
            // The spread overload takes an explicit fire direction, because each bullet in the fan
            // has its own angle.
            BulletActor bullet = SpawnBullet( spawnOffset, fireDirection );
            if ( bullet != null )
            {
                BossBulletActor bossBullet = ( BossBulletActor )bullet;
                bossBullet.SetBulletType( BossBulletType.Spread );
                _reloadTimer = bullet.ReloadSeconds;
            }
        }


        protected void SpawnRocketBullet( Vector2 spawnOffset )
        {
            BulletActor bullet = SpawnBullet( spawnOffset );
            if ( bullet != null )
            {
                BossBulletActor bossBullet = ( BossBulletActor )bullet;
                bossBullet.SetBulletType( BossBulletType.Rocket );
                _reloadTimer = bullet.ReloadSeconds;
            }
        }

        #endregion WEAPONS


        /// <summary>
        /// Damage is scaled before the base class sees it and truncated by the int cast, e.g. 7 *
        /// 0.4 = 2.8 becomes 2. The health bar is refreshed after every hit, even when the scaled
        /// damage is zero.
        /// </summary>
        public override void TakeDamage( int damageAmount, Vector2 collisionPosition, Vector2 collisionNormal )
        {
            base.TakeDamage( ( ( int )( damageAmount * _damageModifier ) ), collisionPosition, collisionNormal );

            _bossHealthbar.UpdateBossMeter( this );
        }

        /// <summary>
        /// Fixed draw depths for the boss body and legs, kept separate from whatever the base enemy
        /// returns.
        /// </summary>
        protected override float GetBodySpriteDepth()
        {
            return 0.52f;
        }

        protected override float GetLegSpriteDepth()
        {
            return 0.54f;
        }
    }
}
