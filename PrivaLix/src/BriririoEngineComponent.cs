using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Input;
using PrivaLix.Animation;
using PrivaLix.Spatial;
using PrivaLix.Misc;
using PrivaLix.Scene;
using PrivaLix.Actor;
using PrivaLix.Collision;

namespace PrivaLix
{
	/// <summary>
	/// Game object which houses all of the core engine infrastructure. It is the starting
	/// point of the Briririo game framework, and its sub-systems can be accessed from anywhere
	/// in the engine.
	/// </summary>
	public class BriririoEngineComponent : DrawableGameComponent
	{
		/// <summary>
		/// Set by the constructor, so constructing a second component replaces the instance every
		/// subsystem reaches through this field.
		/// </summary>
		public static BriririoEngineComponent Instance = null;

		// Configuration data
		private BriririoEngineConfiguration _engineConfiguration;

		// Simplified way of loading XNB game assets.
		private ContentLoader _contentLoader;
		public ContentLoader ContentLoader
		{
			get{ return _contentLoader; }
		}

		// Reference to the XNA Game's graphics device manager
		private GraphicsDeviceManager _graphicsDeviceManager;
		public GraphicsDeviceManager GraphicsDeviceManager
		{
			get{ return _graphicsDeviceManager; }
		}

		// Used to queue and load texture files at runtime
		private TextureLibrary _textureLibrary;
		public TextureLibrary TextureLibrary
		{
			get{ return _textureLibrary; }
		}

		// Holds actively rendered sprites
		private SpatialIndex _spriteIndex;
		private SpatialIndex _additiveSpriteIndex;

		// Draws world spaces sprites
		private SpriteRenderer _spriteRenderer;

		// Views and spatial index for the world HUD
		private SpatialIndex _rearHudSpriteIndex;
		private SpatialIndex _hudSpriteIndex;

		// Draws HUD sprites
		private SpriteRenderer _hudSpriteRenderer;

		public SpatialIndex SpriteIndex
		{
			get{ return _spriteIndex; }
		}

		public SpatialIndex AdditiveSpriteIndex
		{
			get{ return _additiveSpriteIndex; }
		}

		public SpatialIndex RearHudSpriteIndex
		{
			get{ return _rearHudSpriteIndex; }
		}

		public SpatialIndex HudSpriteIndex
		{
			get{ return _hudSpriteIndex; }
		}

		public SpriteRenderer SpriteRenderer
		{
			get{ return _spriteRenderer; }
		}

		public SpriteRenderer HudSpriteRenderer
		{
			get{ return _hudSpriteRenderer; }
		}

		// Post processing
		PostProcessEffect _postProcessEffect;

		public PostProcessEffect PostProcessEffect
		{
			get{ return _postProcessEffect; }
		}

		// Used for timing
		private SequenceUpdater _sequenceUpdater;
		public SequenceUpdater SequenceUpdater
		{
			get{ return _sequenceUpdater; }
		}

		// Holds and renders game scenes
		private GameSceneManager _sceneManager;
		public GameSceneManager SceneManager
		{
			get{ return _sceneManager; }
		}

		// Holds all of the actors currently in use by the engine.
		private ActorList _actorList;
		public ActorList ActorList
		{
			get{ return _actorList; }
		}

		// Maps keys and buttons to in-game actions in a standardized way.
		private InputMap _inputMap;
		public InputMap InputMap
		{
			get{ return _inputMap; }
		}

		// Runs the physics engine and holds bodies that have been added into it.
		private PhysicsUpdater _physicsUpdater;
		public PhysicsUpdater PhysicsUpdater
		{
			get{ return _physicsUpdater; }
		}
		public PhysicsUpdaterBox2D PhysicsUpdaterBox2D
		{
			// Assumes the physics updater is the Box2D one, as InitializePhysicsUpdater creates;
			// any other updater type would throw an InvalidCastException here.
			get{ return (PhysicsUpdaterBox2D)_physicsUpdater; }
		}

		public BriririoEngineComponent(Game game, GraphicsDeviceManager graphics, BriririoEngineConfiguration engineConfiguration)
			: base(game)
		{
			Instance = this;

			_engineConfiguration = engineConfiguration;

			// Force the window size to 1280x720.
			graphics.PreferredBackBufferWidth = Camera.DEFAULT_VIEWPORT_WIDTH;
			graphics.PreferredBackBufferHeight = Camera.DEFAULT_VIEWPORT_HEIGHT;

			// Let Update() calls run at a variable time step
			game.IsFixedTimeStep = false;

			// Make the graphics device manager available to children
			_graphicsDeviceManager = graphics;
		}

		public override void Initialize()
		{
			// Loads run inline in Update: MonoGame creates graphics resources on the game's thread,
			// which a loading thread holding the job list would wait on while Update waits for it.
			_contentLoader = new ContentLoader(Game.Content, false);

			// The world, additive and HUD indices are all built with the same arguments, 64, 1024
			// and 1024.
			_spriteIndex = new SpatialIndex(64, 1024, 1024);
			_additiveSpriteIndex = new SpatialIndex(64, 1024, 1024);
			// Renderers and the post-process target are sized from the viewport at Initialize time
			// and are not resized afterwards here.
			_spriteRenderer = new SpriteRenderer(Game.GraphicsDevice, Game.Content, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height, 1024);

			_rearHudSpriteIndex = new SpatialIndex(64, 1024, 1024);
			_hudSpriteIndex = new SpatialIndex(64, 1024, 1024);
			_hudSpriteRenderer = new SpriteRenderer(Game.GraphicsDevice, Game.Content, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height, 1024);

			_textureLibrary = new TextureLibrary(Game.GraphicsDevice, _contentLoader);
			_sceneManager = new GameSceneManager();
			_sequenceUpdater = new SequenceUpdater(256);
			// Texture sequence nodes read this library when they build texture keyframe sequences.
			_sequenceUpdater.TextureLibrary = _textureLibrary;
			_actorList = new ActorList(64);

			_postProcessEffect = new PostProcessEffect(Game.GraphicsDevice, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height);

			InitializeInputMap();
			InitializePhysicsUpdater();

			// GamerServicesComponent provides the Guide that InputSourceGamepad.IsConnected
			// checks.
			Game.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(Game));

			base.Initialize();
		}

		private void InitializeInputMap()
		{
			// Player slots 0 to 3, each with its own gamepad.
			int localPlayerCount = 4;

			_inputMap = new InputMap(localPlayerCount);

			InputSourceKeyboard keyboardInputSource = new InputSourceKeyboard();
			keyboardInputSource.SetVirtualThumbstick(InputThumbstick.Left, Keys.W, Keys.S, Keys.A, Keys.D);
			keyboardInputSource.SetVirtualThumbstick(InputThumbstick.Right, Keys.Up, Keys.Down, Keys.Left, Keys.Right);
			// Only player 0 also receives the keyboard, with WASD as the left virtual stick and
			// the arrow keys as the right.
			_inputMap.AddInputSource(0, keyboardInputSource);

			for (int i = 0; i < localPlayerCount; ++i)
			{
				_inputMap.AddInputSource(i, new InputSourceGamepad(i, GamePadDeadZone.Circular));
			}
		}

		private void InitializePhysicsUpdater()
		{
			Vector2 gravity = _engineConfiguration.Gravity;
			// Lets resting Box2D bodies sleep; links that drive bodies from actors wake them each
			// update.
			bool doSleep = true;
			_physicsUpdater = new PhysicsUpdaterBox2D(new Box2D.XNA.World(gravity, doSleep));
		}

		protected override void LoadContent()
		{
			base.LoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			_contentLoader.Update();

			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Physics runs first, so actors and scenes updated later this frame see positions from
			// the new step.
			_physicsUpdater.Update(elapsedSeconds);
			_sequenceUpdater.Update(elapsedSeconds);
			// Input is sampled after physics and sequences but before actors and scenes, so actor
			// logic reads this frame's input.
			_inputMap.Update();
			_actorList.Update(elapsedSeconds);
			_sceneManager.Update(elapsedSeconds);

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// The rear HUD, world and additive sprites all render into the post-process target and
			// are therefore affected by the effect.
			_postProcessEffect.StartRendering();

			GraphicsDevice.Clear(_engineConfiguration.ClearColor);

			// The rear HUD is drawn first, so it sits behind the world sprites.
			_hudSpriteRenderer.RenderFromSpatialIndex(_rearHudSpriteIndex);
			_spriteRenderer.BlendState = BlendState.AlphaBlend;
			_spriteRenderer.RenderFromSpatialIndex(_spriteIndex);
			// The additive pass follows the alpha pass so glows add light on top of the normally
			// blended sprites.
			_spriteRenderer.BlendState = BlendState.Additive;
			_spriteRenderer.RenderFromSpatialIndex(_additiveSpriteIndex);
			_postProcessEffect.FinishRendering();

			_postProcessEffect.RenderToScreen();
			// The front HUD is drawn after the post-process result reaches the screen, so it stays
			// unaffected by the effect.
			_hudSpriteRenderer.RenderFromSpatialIndex(_hudSpriteIndex);

			base.Draw(gameTime);
		}
	}
}
