/*
 * Runs one level's play session: it loads assets, builds that level's actors, updates them each
 * frame, and tears them down again. The constructor builds the long-lived parts once. StartLoad
 * chains two content loads: the shared in-game package first, whose callback registers its
 * textures and requests the SelectedLevel package, whose callback creates the enemy spawner. The
 * caller polls IsLoadComplete, then calls Start, which builds the pools and the hero from the
 * loaded package and wires them into the spawner, camera and HUD. Update drives the session each
 * frame, and Stop undoes Start in reverse order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Animation;
using PrivaLix.Debug;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
	public class InGameMain 
	{
        /// <summary>
        /// True only between Start and Stop.
        /// </summary>
        bool _started;
        /// <summary>
        /// Null until the first load callback runs, and null again after StartUnload;
        /// IsLoadComplete checks it.
        /// </summary>
        AssetPackage _inGameAssets;

        // Actors
        ActorList _actorList;

        // Sprite animation
        SequenceUpdater _sequenceUpdater;

        // Background
        SpriteRenderingData _rearBackgroundSprite;
        /// <summary>
        /// Built in CreateBackground, which currently adds one sprite, and emptied in
        /// DestroyBackground.
        /// </summary>
        List<SpriteRenderingData> _backgroundSprites;

        // Hero
        PlayerRobotActor _heroRobot;

        // Pools
        Pool<ExplosionActor> _explosionPool;
        /// <summary>
        /// These pools, together with the explosion pool above, are created in Start and set to
        /// null in Stop, so they exist only while a level is running.
        /// </summary>
        Pool<CashActor> _cashPool;
        Pool<PuddleActor> _puddlePool;
        Pool<MineActor> _minePool;

        /// <summary>
        /// Initialized with the selected level in Start and cleaned up in Stop.
        /// </summary>
        InGameSessionStats _sessionStats;


        // Battlefield
        Battlefield _battlefield;

        // Spawner
        EnemySpawner _enemySpawner;

        // Camera
        InGameCamera _inGameCamera;

        // In game hud
        InGameHud _inGameHud;

        /// <summary>
        /// Two generators of the same type that differ only by the name passed to Initialize in
        /// Start ("Spark" and "Fizzle").
        /// </summary>
        SparkGenerator _sparkGenerator;
        SparkGenerator _fizzleGenerator;

		// Dev support
		public int SelectedLevel = 18;	// Initialized here since InGameMain will not be re-instantiated

		
		/// <summary>
		/// Capacities: 256 actors and 512 animation sequences. The spawner, pools and hero are
		/// created later, because they need the loaded asset packages.
		/// </summary>
		public InGameMain()
		{
			_actorList = new ActorList(256);
            _sequenceUpdater = new SequenceUpdater(512);
            _sequenceUpdater.TextureLibrary = BriririoEngineComponent.Instance.TextureLibrary;

            _battlefield = new Battlefield(800, 600, 800, 600);

            _inGameCamera = new InGameCamera();
            _inGameHud = new InGameHud();
            _sessionStats = new InGameSessionStats();

            _sparkGenerator = new SparkGenerator();
            _fizzleGenerator = new SparkGenerator();

            _started = false;
		}

        public PlayerRobotActor HeroRobot
        {
            get
            {
                return _heroRobot;
            }
        }

        public Battlefield Battlefield
        {
            get
            {
                return _battlefield;
            }
        }

        public ActorList ActorList
        {
            get
            {
                return _actorList;
            }
        }

        public SequenceUpdater SequenceUpdater
        {
            get
            {
                return _sequenceUpdater;
            }
        }

        public InGameSessionStats SessionStats
        {
            get
            {
                return _sessionStats;
            }
        }

        public InGameCamera Camera
        {
            get
            {
                return _inGameCamera;
            }
        }

        public EnemySpawner Spawner
        {
            get
            {
                return _enemySpawner;
            }
        }

        public bool IsStarted
        {
            get
            {
                return _started;
            }
        }

        /// <summary>
        /// True only when SelectedLevel is 18, the same value the field starts with.
        /// </summary>
        public bool IsBossLevel
        {
            get
            {
				return SelectedLevel == 18;
            }
        }

		/// <summary>
		/// Returns at once; the loading finishes in the two callbacks below.
		/// </summary>
		public void StartLoad()
		{
            ScreenLogComponent.AddLog("StartLoad");
            BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("InGame/InGameAssets", OnInGameAssetLoad);
		}

        /// <summary>
        /// The texture regions are added to the library before the level load is requested, so
        /// GetTextureRegion in Start can find them. With SelectedLevel 3, the next request is
        /// "Level/LevelAssets3".
        /// </summary>
        private void OnInGameAssetLoad(string assetPath, AssetPackage assetPackage)
        {
            List<TextureRegion> inGameTex = assetPackage.GetAsset<List<TextureRegion>>("InGameTextures");
            BriririoEngineComponent.Instance.TextureLibrary.AddTextureRegionList(inGameTex);

            _inGameAssets = assetPackage;

			// Start load for chosen in game level
			BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("Level/LevelAssets" + SelectedLevel, OnLevelAssetLoad);
        }

        /// <summary>
        /// Only the spawning schedule is taken from this package; the package itself is not kept.
        /// </summary>
        private void OnLevelAssetLoad(string assetPath, AssetPackage assetPackage)
        {
            // Create a spawner
            SpawningSchedule schedule = assetPackage.GetAsset<SpawningSchedule>("SpawningSchedule");
            _enemySpawner = new EnemySpawner(schedule);
        }


        /// <summary>
        /// Needs all three: the in-game package kept, no textures still loading, and the spawner
        /// created by the last callback in the chain.
        /// </summary>
        public bool IsLoadComplete()
        {
            return (_inGameAssets != null) &&
                   (!BriririoEngineComponent.Instance.TextureLibrary.IsLoadingTextures()) &&
                   (_enemySpawner != null);
        }

        /// <summary>
        /// Only drops the package reference, which is why IsUnloadComplete can return true at once.
        /// </summary>
        public void StartUnload()
        {
            _inGameAssets = null;
        }

        public bool IsUnloadComplete()
        {
            return true;
        }

        /// <summary>
        /// Order matters here. The explosion pool must exist before the mines and the hero, which
        /// receive it. The hero must exist before the spawner, camera and HUD are initialized with
        /// it. The forced garbage collection runs before the started flag is set, while play has
        /// not yet begun.
        /// </summary>
        public void Start()
        {
            ScreenLogComponent.AddLog("FinishLoad");
            CreateBackground();
            CreateExplosions();
            CreateCash();
            CreatePuddle();
            CreateMines();
            CreateHero();
            _sessionStats.Initialize(RobotGlobals.InGameMain.SelectedLevel);
            _enemySpawner.Initialize(_heroRobot, _inGameAssets, _explosionPool, _cashPool, _sparkGenerator, _puddlePool, _minePool, _fizzleGenerator);
            _inGameCamera.Initialize(_heroRobot);
            _inGameHud.LoadContent(_inGameAssets);
            _inGameHud.Initialize(_inGameAssets, _heroRobot, _enemySpawner, _sessionStats, IsBossLevel);
            _sparkGenerator.Initialize("Spark");
            _fizzleGenerator.Initialize("Fizzle");

			// Force garbage collection 
			GC.Collect();

			_started = true;
        }

        /// <summary>
        /// Tears down in roughly the reverse of Start. Setting the spawner to null makes
        /// IsLoadComplete false until another load creates a new spawner.
        /// </summary>
        public void Stop()
        {
            _started = false;
            _fizzleGenerator.Cleanup();
            _sparkGenerator.Cleanup();
            _inGameHud.Cleanup();
            _inGameCamera.Cleanup();
            _enemySpawner.Cleanup();
            _enemySpawner = null;
            _sessionStats.Cleanup();
            DestroyHero();
            DestroyMines();
            DestroyPuddle();
            DestroyCash();
            DestroyExplosions();
            DestroyBackground();
        }

        public void ShowHud()
        {
            _inGameHud.Show();
        }

        public void HideHud()
        {
            _inGameHud.Hide();
        }

        /// <summary>
        /// Only valid after Start, since the spawner is null before then and after Stop. Actors
        /// update before the camera that follows the hero.
        /// </summary>
        public void Update(float deltaSeconds)
        {		
            _actorList.Update(deltaSeconds);
            _sequenceUpdater.Update(deltaSeconds);
            _enemySpawner.Update(deltaSeconds);
            _inGameCamera.Update(deltaSeconds);
            _sparkGenerator.Update(deltaSeconds);
            _fizzleGenerator.Update(deltaSeconds);
		}

        public bool IsHeroAlive()
        {
            return _heroRobot.CurrentHp > 0;
        }

        /// <summary>
        /// True once the spawner's remaining enemy count reaches zero or drops below it.
        /// </summary>
        public bool IsLevelComplete()
        {
            return _enemySpawner.EnemiesToGo <= 0;
        }

        /// <summary>
        /// The hero gets the explosion pool, stats and both spark generators, so it has to be
        /// created after CreateExplosions.
        /// </summary>
        void CreateHero()
        {
            _heroRobot = new PlayerRobotActor(_inGameAssets, _explosionPool, _sessionStats, _sparkGenerator, _fizzleGenerator);
            RobotGlobals.InGameMain.ActorList.AddActor(_heroRobot);
        }

        void DestroyHero()
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(_heroRobot);
        }

        void CreateCash()
        {
        	// The pool calls the factory below to make each actor; Preallocate makes 256 of them
        	// up front.
        	_cashPool = new Pool<CashActor>(new Func<CashActor>(CreateCashActor));
            _cashPool.Preallocate(256);
        }

        /// <summary>
        /// Each cash actor is given its own pool and the in-game asset package.
        /// </summary>
        CashActor CreateCashActor()
        {
            CashActor cashItem = new CashActor(
                _cashPool,
                _inGameAssets);

            return cashItem;
        }

        /// <summary>
        /// Clear is called before the reference is dropped, and the next Start builds a fresh pool.
        /// </summary>
        void DestroyCash()
        {
            _cashPool.Clear();
            _cashPool = null;
        }

        void CreatePuddle()
        {
            _puddlePool = new Pool<PuddleActor>(new Func<PuddleActor>(CreatePuddleActor));
            _puddlePool.Preallocate(32);
        }

        PuddleActor CreatePuddleActor()
        {
            PuddleActor puddle = new PuddleActor(
                _puddlePool,
                _inGameAssets);

            return puddle;
        }

        void DestroyPuddle()
        {
            _puddlePool.Clear();
            _puddlePool = null;
        }

        void CreateMines()
        {
            _minePool = new Pool<MineActor>(new Func<MineActor>(CreateMineActor));
            _minePool.Preallocate(32);
        }

        MineActor CreateMineActor()
        {
            // Mines also receive the explosion pool, which is why CreateExplosions runs before
            // CreateMines in Start.
            MineActor mineActor = new MineActor(
                _minePool,
                _inGameAssets, _explosionPool);

            return mineActor;
        }

        void DestroyMines()
        {
            _minePool.Clear();
            _minePool = null;
        }

        void CreateExplosions()
        {
            _explosionPool = new Pool<ExplosionActor>(new Func<ExplosionActor>(CreateExplosionActor));
            _explosionPool.Preallocate(64);
        }

        ExplosionActor CreateExplosionActor()
        {
            ExplosionActor explosion = new ExplosionActor(
                _explosionPool,
                _inGameAssets);

            return explosion;
        }

        void DestroyExplosions()
        {
            _explosionPool.Clear();
            _explosionPool = null;
        }

        /// <summary>
        /// Builds two static layers at the origin with scale 1. "BgBack" goes into the rear HUD
        /// sprite index, and "Battlefield" goes into the main sprite index and the list. Both
        /// regions come from the textures registered in OnInGameAssetLoad.
        /// </summary>
        void CreateBackground()
        {
            _rearBackgroundSprite = SpriteRenderingData.Create(
				SpatialItemType.Static,
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("BgBack"),
                Vector2.Zero,
                1.0f,
                1.0f);
            BriririoEngineComponent.Instance.RearHudSpriteIndex.AddItem(_rearBackgroundSprite);

			_backgroundSprites = new List<SpriteRenderingData>(5);

			SpriteRenderingData sprite = SpriteRenderingData.Create(
				SpatialItemType.Static,
				BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Battlefield"),
				Vector2.Zero,
				1.0f,
				1.0f);
			BriririoEngineComponent.Instance.SpriteIndex.AddItem(sprite);
			_backgroundSprites.Add(sprite);
		}
		
		/// <summary>
		/// Removes every sprite that CreateBackground added and empties the list, so the next Start
		/// begins with no background sprites.
		/// </summary>
		void DestroyBackground()
		{
            BriririoEngineComponent.Instance.RearHudSpriteIndex.RemoveItem(_rearBackgroundSprite);
			foreach (SpriteRenderingData sprite in _backgroundSprites)
			{
				BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(sprite);
			}
			_backgroundSprites.Clear();
		}
	}
}
