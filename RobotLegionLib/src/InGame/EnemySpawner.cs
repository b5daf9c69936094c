/*
 * Turns a level's spawning schedule into enemy robots on the battlefield and tracks how many are
 * left. The constructor splits schedule entries into a timed list and an extra list for Time -1,
 * and counts them all. Initialize then builds one object pool per EnemyType, each wired to a
 * private CreateEnemy_ factory found by reflection, and it must run before Update. Update releases
 * timed entries one at a time in list order, each after its own delay since the previous spawn,
 * and only while the live count is under the density cap. OnEnemyDeath lowers that count, advances
 * the progress counter and meter given to SetProgressCounter, and reports achievement progress.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Input;
using PrivaLix.Actor;

namespace RobotLegionLib.InGame
{
    public class EnemySpawner
    {
        /// <summary>
        /// One pool per EnemyType, filled in Initialize. Factory methods read their own pool from
        /// here, so a type's pool must be added before anything is allocated from it.
        /// </summary>
        private Dictionary<EnemyType, Pool<EnemyRobotActor>> _enemyRobotPool;
        private PlayerRobotActor _heroRobot;
        private AssetPackage _inGameAssets;

        private Pool<ExplosionActor> _explosionPool;
        private Pool<CashActor> _cashPool;
        private Pool<PuddleActor> _puddlePool;
        private Pool<MineActor> _minePool;
        private SparkGenerator _sparkGenerator;
        private SparkGenerator _fizzleGenerator;

        /// <summary>
        /// Pending scheduled spawns in schedule order. Only index 0 is ever checked, and each Time
        /// is a delay measured from the previous spawn.
        /// </summary>
        private List<SpawningScheduleEntry> _timedSpawnRequests;
        /// <summary>
        /// Entries whose Time is -1. They count toward the total and size the pools in Initialize,
        /// but Update draws only from the timed list.
        /// </summary>
        private List<SpawningScheduleEntry> _extraSpawnRequests;

        /// <summary>
        /// Total enemies expected: every schedule entry plus each AddSpawnRequest or
        /// IncreaseSpawnCount call, minus the requests dropped by KillAll.
        /// </summary>
        private int _totalSpawnCount;
        private int _destroyedEnemyCount;
        /// <summary>
        /// Seconds since the last timed spawn, or since Initialize; compared against the Time of
        /// the head entry.
        /// </summary>
        private float _timeSinceLastSpawn;

        private CounterSpriteActor _progressCounter;
        private MeterSpriteActor _meterCounter;
        private BossHealthbar _bossHealthbar;

        /// <summary>
        /// Enemies placed by SpawnEnemy and not yet reported dead; KillAll walks this list.
        /// </summary>
        private List<EnemyRobotActor> _activeEnemies;

        /// <summary>
        /// Live enemy count against its cap. Update spawns only while _currentDensity &lt;
        /// _maxDensity, and a scheduled entry with a positive Density replaces the cap from that
        /// spawn on.
        /// </summary>
        private int _currentDensity;
        private int _maxDensity;

        /// <summary>
        /// _maxDensity starts at 100, so until an entry sets Density the cap is 100 live enemies.
        /// </summary>
        public EnemySpawner( SpawningSchedule spawningSchedule )
        {
            ParseSpawningSchedule( spawningSchedule );
            _destroyedEnemyCount = 0;

            _currentDensity = 0;
            _maxDensity = 100;
        }

        public BossHealthbar BossHealthbar
        {
            get { return _bossHealthbar; }
        }

        private void ParseSpawningSchedule( SpawningSchedule spawningSchedule )
        {
            _timedSpawnRequests = new List<SpawningScheduleEntry>( 128 );
            _extraSpawnRequests = new List<SpawningScheduleEntry>( 16 );

            // Every entry counts toward _totalSpawnCount whichever list it joins; for example, 30
            // timed entries and 2 with Time -1 give a total of 32.
            for( int i = 0; i < spawningSchedule.ScheduleEntries.Count; i++ )
            {
                // separate extra spawns from normal spawns
                if( spawningSchedule.ScheduleEntries[i].Time == -1.0f )
                {
                    _extraSpawnRequests.Add( spawningSchedule.ScheduleEntries[i] );
                }
                else
                {
                    _timedSpawnRequests.Add( spawningSchedule.ScheduleEntries[i] );
                }

                _totalSpawnCount++;
            }
        }

        /// <summary>
        /// Enemies not yet destroyed, including ones still queued; for example, a total of 32 with
        /// 10 destroyed gives 22.
        /// </summary>
        public int EnemiesToGo
        {
            get { return _totalSpawnCount - _destroyedEnemyCount; }
        }

        /// <summary>
        /// Must run after the constructor and before Update, because it creates _activeEnemies and
        /// the pools that SpawnEnemy uses. Pools are built in EnemyType declaration order, and the
        /// Boss and Carrier cases below depend on that order.
        /// </summary>
        public void Initialize( PlayerRobotActor heroRobot, AssetPackage inGameAssets, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, Pool<PuddleActor> puddlePool, Pool<MineActor> minePool, SparkGenerator fizzleGenerator )
        {
            _heroRobot = heroRobot;
            _inGameAssets = inGameAssets;

            _explosionPool = explosionPool;
            _cashPool = cashPool;
            _puddlePool = puddlePool;
            _minePool = minePool;
            _sparkGenerator = sparkGenerator;
            _fizzleGenerator = fizzleGenerator;

            _activeEnemies = new List<EnemyRobotActor>( 64 );

            _enemyRobotPool = new Dictionary<EnemyType, Pool<EnemyRobotActor>>( EnemyRobotActor.EnemyTypeCount );

            Enum[] enemyTypes = EnumUtil.GetValues( typeof( EnemyType ) );

            int carrierCount = 0;

            // iterate over the enumerated enemy types
            for( int i = 0; i < enemyTypes.Length; i++ )
            {
                // find the corresponding factory function
                System.Reflection.MethodInfo factoryFunction =
                    this.GetType().GetMethod( "CreateEnemy_" + ((EnemyType)enemyTypes[i]).ToString(),
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance );

                // create a matching object pool that uses said factory function
                // to create new enemy objects
                EnemyType currentType = (EnemyType)enemyTypes[i];

                // One preallocated enemy per schedule entry of this type, timed or extra; for
                // example, three Goof entries give three Goof objects up front.
                int preallocCount = 0;

                foreach( SpawningScheduleEntry entry in _timedSpawnRequests )
                {
                    if( entry.Type == currentType ) preallocCount++;
                }

                foreach( SpawningScheduleEntry entry in _extraSpawnRequests )
                {
                    if( entry.Type == currentType ) preallocCount++;
                }

                // The factory must be a private instance method named CreateEnemy_ plus the enum
                // member name. If none exists, GetMethod returns null and Delegate.CreateDelegate
                // throws, so every new EnemyType needs a matching method.
                Pool<EnemyRobotActor> pool =
                    new Pool<EnemyRobotActor>( (Func<EnemyRobotActor>)
                    Delegate.CreateDelegate( typeof( Func<EnemyRobotActor> ), this,
                    factoryFunction ) );
                // The pool is added to the dictionary before Preallocate because each factory
                // looks up its own pool in _enemyRobotPool when it builds an enemy.
                _enemyRobotPool.Add( currentType, pool );
                pool.Preallocate( preallocCount );

                // remember the preallocated count of carriers
                // so enemy bugs can be preallocated with a number that is
                // a multiple of the number of carriers
                if( currentType == EnemyType.Carrier )
                {
                    // Bug pool sizing waits until after the loop: carrierCount is known only once
                    // Carrier, declared after Bug, has been visited. It is then multiplied by
                    // CarrierRobotActor.BugCount. The Carrier factory reads the Bug pool, which
                    // already exists because Bug comes first.
                    carrierCount = preallocCount;
                }
                else if( currentType == EnemyType.Boss )
                {
                    // Boss is the last EnemyType, so every pool indexed here already exists when
                    // these fixed BossRobotActor counts are preallocated.
                    _enemyRobotPool[EnemyType.Warrior].Preallocate( BossRobotActor.WarriorPrealloc );
                    _enemyRobotPool[EnemyType.Bomber].Preallocate( BossRobotActor.BomberPrealloc );
                    _enemyRobotPool[EnemyType.Goof].Preallocate( BossRobotActor.GoofPrealloc );
                    _enemyRobotPool[EnemyType.Shielder].Preallocate( BossRobotActor.ShielderPrealloc );
                    _enemyRobotPool[EnemyType.Rammer].Preallocate( BossRobotActor.RammerPrealloc );
                    _enemyRobotPool[EnemyType.Slicer].Preallocate( BossRobotActor.SlicerPrealloc );
                    _enemyRobotPool[EnemyType.Teleporter].Preallocate( BossRobotActor.TeleporterPrealloc );
                }
            }

            // bug pool doesn't have direct pool activity since
            // they get created by carrier enemies.
            // still let's preallocate the carrier count times the bugs per carrier
            _enemyRobotPool[EnemyType.Bug].Preallocate( carrierCount*CarrierRobotActor.BugCount );

            // Starting the clock at zero here means the first timed entry's Time is measured from
            // Initialize.
            _timeSinceLastSpawn = 0.0f;
        }

        /// <summary>
        /// Clears every pool and drops the pool dictionary and some shared references. Update or
        /// any spawn after this needs Initialize to run again.
        /// </summary>
        public void Cleanup()
        {
            Enum[] enemyTypes = EnumUtil.GetValues( typeof( EnemyType ) );
            for( int i = 0; i < enemyTypes.Length; i++ )
            {
                _enemyRobotPool[(EnemyType)enemyTypes[i]].Clear();
            }

            _enemyRobotPool.Clear();
            _enemyRobotPool = null;
            _inGameAssets = null;
            _explosionPool = null;
        }

        /// <summary>
        /// At most one enemy spawns per call, and only the head request is checked, so a long delay
        /// at index 0 holds back all later entries. The timer keeps running while the cap is
        /// reached, so once an enemy dies, a request whose delay has already passed spawns on the
        /// next call.
        /// </summary>
        public void Update( float deltaSeconds )
        {
            // update time counter
            _timeSinceLastSpawn += deltaSeconds;

            // use current density to determine if max density is reached
            if( _currentDensity < _maxDensity )
            {
                if( _timedSpawnRequests.Count > 0 )
                {
                    // The test is strictly greater: with Time 2.0 and 0.5-second steps, the timer
                    // reaches 2.0 after four calls and the spawn happens on the fifth, at 2.5.
                    if( _timeSinceLastSpawn > _timedSpawnRequests[0].Time )
                    {
                        // spawn and remove entry from requests
                        SpawnEnemy( _timedSpawnRequests[0] );
                        _timedSpawnRequests.RemoveAt( 0 );
                        // Resetting to zero discards any overshoot (0.5 s in the example above),
                        // so the next delay counts from this frame.
                        _timeSinceLastSpawn = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the end of the timed queue, so timeDelay counts from the spawn just before it
        /// in the queue. A negative angle makes SpawnEnemy pick one at random.
        /// </summary>
        public void AddSpawnRequest( EnemyType enemyType, float timeDelay, int angle )
        {
            SpawningScheduleEntry spawnRequest = new SpawningScheduleEntry();
            spawnRequest.Type = enemyType;
            spawnRequest.Time = timeDelay;
            spawnRequest.Angle = angle;

            _timedSpawnRequests.Add( spawnRequest );

            IncreaseSpawnCount();
        }

        /// <summary>
        /// Takes an enemy from its type's pool, places it just outside the battlefield and
        /// registers it with the in-game actor list and _activeEnemies. It raises _currentDensity
        /// by one, and the caller removes the request.
        /// </summary>
        private EnemyRobotActor SpawnEnemy( SpawningScheduleEntry spawnRequest )
        {
            // A negative Angle means random: RobotGlobals.RNG.Next(360) supplies the angle
            // instead.
            float spawnAngle = spawnRequest.Angle < 0 ? RobotGlobals.RNG.Next( 360 ) : spawnRequest.Angle;
            EnemyType enemyType = spawnRequest.Type;
            if( spawnRequest.Density > 0 )
            {
                // A positive Density replaces the cap for every later spawn; zero or less leaves
                // the cap as it was.
                _maxDensity = spawnRequest.Density;
            }

            // activate enemy
            EnemyRobotActor robot = _enemyRobotPool[enemyType].GetFreeItem();
            float spawnDistance = robot.BoundingRadius + 20.0f; // arbitrary value is to have robots start off screen
            Vector2 spawnPosition = SelectEnemyPosition( spawnDistance, spawnAngle );

            // add to gamestate and list of active robots
            robot.Position = spawnPosition;
            RobotGlobals.InGameMain.ActorList.AddActor( robot );
            _activeEnemies.Add( robot );
            _currentDensity++;

            return robot;
        }

        /// <summary>
        /// Maps an angle in degrees onto the edge of the battlefield rectangle, grown by
        /// spawnDistance on every side and centred on the origin. Each 90-degree span walks one
        /// side linearly, with corners at multiples of 90, so this is not a true polar direction.
        /// </summary>
        private Vector2 SelectEnemyPosition( float spawnDistance, float angle )
        {
            // rotate clockwise, starting at top left corner
            float left      = -spawnDistance - RobotGlobals.InGameMain.Battlefield.Width * 0.5f;
            float right     = RobotGlobals.InGameMain.Battlefield.Width * 0.5f + spawnDistance;
            float top       = -spawnDistance - RobotGlobals.InGameMain.Battlefield.Height * 0.5f;
            float bottom    = RobotGlobals.InGameMain.Battlefield.Height * 0.5f + spawnDistance;

            Vector2 position = Vector2.Zero;

            // Worked example: an 800 by 600 battlefield with spawnDistance 40 gives left -440,
            // right 440, top -340 and bottom 340. Angle 45 yields (0, -340), the centre of the top
            // edge, and angle 135 yields (440, 0), the centre of the right edge.
            if( angle <= 90.0f )
            {
                position.X = left + (right-left)*angle/90.0f;
                position.Y = top;
            }
            else if( angle <= 180.0f )
            {
                position.X = right;
                position.Y = top + (bottom-top)*(angle-90.0f)/90.0f;
            }
            else if( angle <= 270.0f )
            {
                position.X = right - (right-left)*(angle-180.0f)/90.0f;
                position.Y = bottom;
            }
            else
            {
                position.X = left;
                position.Y = bottom - (bottom-top)*(angle-270.0f)/90.0f;
            }

            return position;
        }

        /// <summary>
        /// Public counterpart to the counting in ParseSpawningSchedule and AddSpawnRequest, so that
        /// enemies entering play by other routes are included in EnemiesToGo and in progress.
        /// </summary>
        public void IncreaseSpawnCount( )
        {
            _totalSpawnCount++;
        }

        /// <summary>
        /// Called once per death. SetProgressCounter must have run first, because the counter and
        /// meter are used without a null check.
        /// </summary>
        public void OnEnemyDeath( EnemyRobotActor deadRobot )
        {
            _currentDensity--;
            _destroyedEnemyCount++;
            RobotGlobals.InGameMain.SessionStats.EnemiesDestroyed++;
            RobotGlobals.Achievements.AddProgress( RobotAchievementType.FIRST_ENCOUNTER, 1 );
            RobotGlobals.Achievements.AddProgress( RobotAchievementType.WARMACHINE, 1 );
            RobotGlobals.Achievements.AddProgress( RobotAchievementType.EXTERMINATION, 1 );

            // Progress is destroyed over total: 7 of 20 gives 0.35, so the counter shows 35
            // (truncated, then clamped to 0–100) while the meter gets 0.35 unclamped.
            float progress = (float)_destroyedEnemyCount/(float)_totalSpawnCount;
            _progressCounter.SetValue( (int)MathHelper.Clamp( (float)((int)(100*progress)), 0.0f, 100.0f ) );
            _meterCounter.MeterValue = progress;

            // List.Remove does nothing for an enemy that is not in _activeEnemies.
            _activeEnemies.Remove( deadRobot );
        }

        /// <summary>
        /// Must be called before the first enemy death; both displays are reset to zero.
        /// </summary>
        public void SetProgressCounter( CounterSpriteActor counter, MeterSpriteActor meter )
        {
            _progressCounter = counter;
            _progressCounter.SetValue( 0 );

            _meterCounter = meter;
            _meterCounter.MeterValue = 0.0f;
        }

        public void SetBossHealthbar( BossHealthbar bossHealthbar )
        {
            _bossHealthbar = bossHealthbar;
        }

        /// <summary>
        /// Hits each active enemy for 1,000,000 damage, then drops every pending timed request and
        /// subtracts those requests from the total so that EnemiesToGo no longer includes them.
        /// Extra requests stay counted.
        /// </summary>
        public void KillAll()
        {
            foreach( EnemyRobotActor robot in _activeEnemies )
            {
                robot.TakeDamage( 1000000, Vector2.Zero, Vector2.UnitY );
            }

            int clearedSpawnRequestCount = _timedSpawnRequests.Count;
            _timedSpawnRequests.Clear();
            _totalSpawnCount -= clearedSpawnRequestCount;
        }

        /// <summary>
        /// Each CreateEnemy_ method is reached only through the reflection lookup in Initialize, so
        /// its name must match an EnemyType member exactly. Plain types share CreateEnemyInstance,
        /// while specialised ones receive extra pools such as puddles, mines or the Bug pool.
        /// </summary>
        private EnemyRobotActor CreateEnemy_Goof()
        {
            return CreateEnemyInstance( EnemyType.Goof );
        }

        private EnemyRobotActor CreateEnemy_Spitter()
        {
            return CreateEnemyInstance( EnemyType.Spitter );
        }

        private EnemyRobotActor CreateEnemy_Bat()
        {
            EnemyType enemyType = EnemyType.Bat;
            return new BatRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Oiler()
        {
            EnemyType enemyType = EnemyType.Oiler;
            return new OilerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _puddlePool, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_TwinShot()
        {
            EnemyType enemyType = EnemyType.TwinShot;
            return new TwinShotRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Shielder()
        {
            EnemyType enemyType = EnemyType.Shielder;
            return new ShielderRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Bomber()
        {
            EnemyType enemyType = EnemyType.Bomber;
            return new BomberRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Rocketeer()
        {
            EnemyType enemyType = EnemyType.Rocketeer;
            return new RocketeerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Warrior()
        {
            return CreateEnemyInstance( EnemyType.Warrior );
        }

        private EnemyRobotActor CreateEnemy_Miner()
        {
            EnemyType enemyType = EnemyType.Miner;
            return new MinerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _minePool, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Slicer()
        {
            EnemyType enemyType = EnemyType.Slicer;
            return new SlicerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Shotgunner()
        {
            EnemyType enemyType = EnemyType.Shotgunner;
            return new ShotgunnerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }
        
        private EnemyRobotActor CreateEnemy_Rammer()
        {
            EnemyType enemyType = EnemyType.Rammer;
            return new RammerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Teleporter()
        {
            EnemyType enemyType = EnemyType.Teleporter;
            return new TeleporterRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Bug()
        {
            return CreateEnemyInstance( EnemyType.Bug );
        }

        private EnemyRobotActor CreateEnemy_Carrier()
        {
            EnemyType enemyType = EnemyType.Carrier;
            return new CarrierRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _enemyRobotPool[EnemyType.Bug], _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Spinner()
        {
            EnemyType enemyType = EnemyType.Spinner;
            return new SpinnerRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        private EnemyRobotActor CreateEnemy_Boss()
        {
            EnemyType enemyType = EnemyType.Boss;
            return new BossRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
        }

        // encapsulated shortcut to call generic enemy
        private EnemyRobotActor CreateEnemyInstance( EnemyType enemyType )
        {
            // Builds a base EnemyRobotActor that gets only the shared pools and generators.
            EnemyRobotActor robot = new EnemyRobotActor( _heroRobot, _enemyRobotPool[enemyType], this, enemyType,
                _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _fizzleGenerator );
            return robot;
        }
    }
}
