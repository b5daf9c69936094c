using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrivaLix;
using PrivaLix.Input;
using PrivaLix.Scene;
using RobotLegionLib;
using RobotLegionLib.Sound;
using RobotLegionLib.Scene;
using Microsoft.Xna.Framework.GamerServices;

namespace Itano
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ItanoGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        TrialModeCounter trialModeCounter;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public ItanoGame(string[] args)
        {
            // create the graphics device manager
            graphics = new GraphicsDeviceManager(this);

            // set the content root
            Content.RootDirectory = "Content";

            // check for trial mode
            if (args != null && args.Length > 0 && args[0].ToLower() == "trial")
            {
                // set shim for trial mode
                Guide.SimulateTrialMode = true;

                // install a trial mode time counter
                this.Components.Add(trialModeCounter = new TrialModeCounter(this));
            }

            // create engine configuration
            BriririoEngineConfiguration configuration = new BriririoEngineConfiguration();
            configuration.Gravity = Vector2.Zero;
            configuration.ShowSafeArea = false;
            configuration.ShowEventTrace = true;
            configuration.ShowFrametime = false;
            configuration.ShowFrametimeText = false;
            configuration.ShowScreenLog = true;

            // create the engine
            this.Components.Add(new BriririoEngineComponent(this, graphics, configuration));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // install the gamer services component after init
            base.Initialize();
            // XNA runs Initialize on components already in the collection when base.Initialize
            // runs, so this component is added only afterwards.
            Components.Add(new GamerServicesComponent(this));

            // set up the sound system
            SoundSystem.Initialize();

            // reset the globals
            RobotGlobals.Initialize(trialModeCounter);
            // The video file is reset to an empty name right after the globals are set up, so a
            // later scene must set it before anything plays.
            RobotGlobals.SetVideoFile("");

            // set up game scenes
            SetupGameScenes();

			// configure the input map
			ConfigureInputMap();
        }

        /// <summary>
        /// Sets up game scenes.
        /// </summary>
        private void SetupGameScenes()
        {
            // create global scene first
            RobotGlobals.GlobalScene = new GlobalScene();
            // The scene manager belongs to the engine component added in the constructor, so this
            // must run after base.Initialize has initialized that component.
            GameSceneManager sceneManager = BriririoEngineComponent.Instance.SceneManager;
            // Every scene set below lists "Global" as a foreground scene, so it is registered
            // first and stays in front under every state.
            sceneManager.RegisterScene("Global", RobotGlobals.GlobalScene);

            // create scenes individually
            sceneManager.RegisterScene("Logo", new CompanyLogoScene());
            sceneManager.RegisterScene("Title", new TitleScene());
            // Each name registered here is the key used by DefineSceneState below; a scene set
            // that names an unregistered key would have nothing to show.
            sceneManager.RegisterScene("TitleMenu", new TitleMenuScene());
            sceneManager.RegisterScene("OptionMenu", new OptionMenuScene());
            sceneManager.RegisterScene("HelpMenu", new HelpMenuScene());
            // The two upsell screens share one scene type and differ only in the title and short
            // code passed in, so each needs its own key.
            sceneManager.RegisterScene("UpsellLotrlMenu", new UpsellScene("Legend of the Rune Lords", "LotRL"));
            sceneManager.RegisterScene("UpsellRlMenu", new UpsellScene("Robot Legions", "RL"));
            sceneManager.RegisterScene("CreditsMenu", new CreditsMenuScene());
            sceneManager.RegisterScene("MainMenu", new MainMenuScene());
            sceneManager.RegisterScene("LevelSelect", new LevelSelectScene());
            sceneManager.RegisterScene("Upgrades", new UpgradeMenuScene());
            sceneManager.RegisterScene("Achievements", new AchievementScene());
            sceneManager.RegisterScene("LevelIntro", new LevelIntroScene());
            sceneManager.RegisterScene("Tutorial", new TutorialScene());
            sceneManager.RegisterScene("InGame", new InGameScene());
            sceneManager.RegisterScene("Pause", new PauseScene());
            sceneManager.RegisterScene("Victory", new VictoryScene());
            sceneManager.RegisterScene("EndGame", new EndGameScene());
            sceneManager.RegisterScene("Lose", new LoseScene());
            sceneManager.RegisterScene("Exit", new ExitScene());
            // The same scene type serves both between-level screens; true gives "NextLevel" and
            // false gives "RetryLevel".
            sceneManager.RegisterScene("NextLevel", new NextLevelScene(true));
            sceneManager.RegisterScene("RetryLevel", new NextLevelScene(false));

            // confirm menus
            sceneManager.RegisterScene("ConfirmExit", new ConfirmationMenuScene(ConfirmationMenuType.Exit));
            // All confirmation dialogs share one scene type; the ConfirmationMenuType chooses what
            // each one asks and does.
            sceneManager.RegisterScene("ConfirmNewGame", new ConfirmationMenuScene(ConfirmationMenuType.NewGame));
            sceneManager.RegisterScene("ConfirmRestartStage", new ConfirmationMenuScene(ConfirmationMenuType.RestartStage));
            sceneManager.RegisterScene("ConfirmExitStage", new ConfirmationMenuScene(ConfirmationMenuType.ExitStage));
            sceneManager.RegisterScene("ConfirmGotoTitle", new ConfirmationMenuScene(ConfirmationMenuType.GotoTitle));
            sceneManager.RegisterScene("ConfirmCancelOptions", new ConfirmationMenuScene(ConfirmationMenuType.CancelOptions));
            sceneManager.RegisterScene("ConfirmPurchaseGame", new ConfirmationMenuScene(ConfirmationMenuType.PurchaseGame));
            sceneManager.RegisterScene("ConfirmError", new ConfirmationMenuScene(ConfirmationMenuType.Error));

            // startup scene set - this takes us to title, with transitions
            sceneManager.DefineSceneState("Startup", "Global", GameSceneState.Foreground);
            // logo scene set - the global scene goes here once it is up, and the logo on to title
            sceneManager.DefineSceneState("Logo", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Logo", "Logo", GameSceneState.Foreground);
            // Under "Title" the title menu is already present as a background scene, so the move
            // to "TitleMenu" only swaps which of the two is in front.
            sceneManager.DefineSceneState("Title", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Title", "Title", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Title", "TitleMenu", GameSceneState.Background);

            // title menu scene set - when user is at title screen
            sceneManager.DefineSceneState("TitleMenu", "Global", GameSceneState.Foreground);
            // "Title" and "TitleMenu" name the same two scenes with their foreground and
            // background roles swapped.
            sceneManager.DefineSceneState("TitleMenu", "Title", GameSceneState.Background);
            sceneManager.DefineSceneState("TitleMenu", "TitleMenu", GameSceneState.Foreground);

            // goto title menu scene set - when user goes back to title from pause menu
            sceneManager.DefineSceneState("ConfirmGotoTitle", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmGotoTitle", "ConfirmGotoTitle", GameSceneState.Foreground);
            // Going back to the title from pause keeps the title menu behind the dialog rather
            // than the game level.
            sceneManager.DefineSceneState("ConfirmGotoTitle", "TitleMenu", GameSceneState.Background);

            // options menu scene set - when user enters options
            sceneManager.DefineSceneState("OptionMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("OptionMenu", "OptionMenu", GameSceneState.Foreground);

            // help menu scene set - when user enters help
            sceneManager.DefineSceneState("HelpMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("HelpMenu", "HelpMenu", GameSceneState.Foreground);

            // upsell menu scene set - when user enters upsell
            sceneManager.DefineSceneState("UpsellLotrlMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("UpsellLotrlMenu", "UpsellLotrlMenu", GameSceneState.Foreground);

            sceneManager.DefineSceneState("UpsellRlMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("UpsellRlMenu", "UpsellRlMenu", GameSceneState.Foreground);

            // credits menu scene set - when user views credits
            sceneManager.DefineSceneState("CreditsMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("CreditsMenu", "CreditsMenu", GameSceneState.Foreground);

            // main menu scene set - when user enters main menu
            sceneManager.DefineSceneState("MainMenu", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("MainMenu", "MainMenu", GameSceneState.Foreground);

            // level select scene set - when user enters level select
            sceneManager.DefineSceneState("LevelSelect", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("LevelSelect", "LevelSelect", GameSceneState.Foreground);

            // upgrades scene set - when user enters upgrades
            sceneManager.DefineSceneState("Upgrades", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Upgrades", "Upgrades", GameSceneState.Foreground);

            // achievements scene set - when user enters achievements
            sceneManager.DefineSceneState("Achievements", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Achievements", "Achievements", GameSceneState.Foreground);

            // tutorial scene set - when user plays through a tutorial
            sceneManager.DefineSceneState("Tutorial", "Global", GameSceneState.Foreground);
            // The tutorial overlays a background "InGame", so the level is kept behind it while
            // the tutorial is in front.
            sceneManager.DefineSceneState("Tutorial", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("Tutorial", "Tutorial", GameSceneState.Foreground);
 
            // level intro scene set - when user is starting a new level
            sceneManager.DefineSceneState("LevelIntro", "Global", GameSceneState.Foreground);
            // The intro overlays the level, so "InGame" is already in the set when play starts.
            sceneManager.DefineSceneState("LevelIntro", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("LevelIntro", "LevelIntro", GameSceneState.Foreground);

            // in game scene set - when the user is playing a level
            sceneManager.DefineSceneState("InGame", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("InGame", "InGame", GameSceneState.Foreground);
            // Pause is kept in the "InGame" set as a background scene, so switching to "Pause"
            // only changes the foreground roles of the same two scenes.
            sceneManager.DefineSceneState("InGame", "Pause", GameSceneState.Background);

            // pause game scene set - when the user has paused the game
            sceneManager.DefineSceneState("Pause", "Global", GameSceneState.Foreground);
            // Pause, lose and victory all keep "InGame" in the background so the level stays
            // behind the overlay.
            sceneManager.DefineSceneState("Pause", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("Pause", "Pause", GameSceneState.Foreground);

            // lose game scene set - when the user has lost the level
            sceneManager.DefineSceneState("Lose", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Lose", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("Lose", "Lose", GameSceneState.Foreground);

            // victory scene set - when the user has won the level
            sceneManager.DefineSceneState("Victory", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Victory", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("Victory", "Victory", GameSceneState.Foreground);

            // end game scene set - when the user has completed the game
            sceneManager.DefineSceneState("EndGame", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("EndGame", "EndGame", GameSceneState.Foreground);

            // upgrades from within a level
            sceneManager.DefineSceneState("UpgradesInGame", "Global", GameSceneState.Foreground);
            // The upgrade and achievement screens are reused inside a level under their own set
            // names, with "InGame" kept behind them.
            sceneManager.DefineSceneState("UpgradesInGame", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("UpgradesInGame", "Upgrades", GameSceneState.Foreground);

            // achievements within a level
            sceneManager.DefineSceneState("AchievementsInGame", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("AchievementsInGame", "InGame", GameSceneState.Background);
            sceneManager.DefineSceneState("AchievementsInGame", "Achievements", GameSceneState.Foreground);

            // next level scene set - for between levels
            sceneManager.DefineSceneState("NextLevel", "Global", GameSceneState.Foreground);
            // The between-level sets hold no "InGame" scene, so the level is not kept while they
            // show.
            sceneManager.DefineSceneState("NextLevel", "NextLevel", GameSceneState.Foreground);

            // retry level scene set - for between levels
            sceneManager.DefineSceneState("RetryLevel", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("RetryLevel", "RetryLevel", GameSceneState.Foreground);

            // exit game scene set - when the user exited
            sceneManager.DefineSceneState("ConfirmExit", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmExit", "ConfirmExit", GameSceneState.Foreground);

            // "Exit" and "ConfirmExit" are separate sets: the dialog asks first, and only the
            // "Exit" set shows the exit scene.
            sceneManager.DefineSceneState("Exit", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("Exit", "Exit", GameSceneState.Foreground);

            // new game scene set - when the user just started a new game
            sceneManager.DefineSceneState("ConfirmNewGame", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmNewGame", "ConfirmNewGame", GameSceneState.Foreground);

            // cancel options scene set
            sceneManager.DefineSceneState("ConfirmCancelOptions", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmCancelOptions", "ConfirmCancelOptions", GameSceneState.Foreground);

            // restart stage scene set
            sceneManager.DefineSceneState("ConfirmRestartStage", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmRestartStage", "ConfirmRestartStage", GameSceneState.Foreground);
            // The stage and purchase dialogs keep the level in the background, as pause does.
            sceneManager.DefineSceneState("ConfirmRestartStage", "InGame", GameSceneState.Background);

            // exit stage scene set
            sceneManager.DefineSceneState("ConfirmExitStage", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmExitStage", "ConfirmExitStage", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmExitStage", "InGame", GameSceneState.Background);

            // purchase game scene set
            sceneManager.DefineSceneState("ConfirmPurchaseGame", "Global", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmPurchaseGame", "ConfirmPurchaseGame", GameSceneState.Foreground);
            sceneManager.DefineSceneState("ConfirmPurchaseGame", "InGame", GameSceneState.Background);

            // error scene
            sceneManager.DefineSceneState("ConfirmError", "Global", GameSceneState.Foreground);
            // The error dialog set has no background scene, so nothing but the global scene shows
            // behind it.
            sceneManager.DefineSceneState("ConfirmError", "ConfirmError", GameSceneState.Foreground);

            // set the current scene set
            sceneManager.SetCurrentSceneSet("Startup");
        }

        /// <summary>
        /// Configure input via the input map.
        /// </summary>
        private void ConfigureInputMap()
        {
            // input map
            InputMap inputMap = BriririoEngineComponent.Instance.InputMap;

            // map inputs
            for (int i = 0; i < inputMap.PlayerCount; i++)
            {
                // movement
                inputMap.MapInput(i, InputThumbstick.Left, "Movement", true);

                // aiming
                inputMap.MapInput(i, InputThumbstick.Right, "Aiming", true);

                // right trigger
                inputMap.MapInput(i, Buttons.RightTrigger, "Fire");

                // right shift
                inputMap.MapInput(i, Keys.RightShift, "Fire");

                // navigate left
                inputMap.MapInput(i, Buttons.DPadLeft, "MenuSelectLeft");
                // Each gamepad button is paired with a keyboard key under the same action name, so
                // scenes check actions only and never a device.
                inputMap.MapInput(i, Keys.Left, "MenuSelectLeft");

                // navigate right
                inputMap.MapInput(i, Buttons.DPadRight, "MenuSelectRight");
                inputMap.MapInput(i, Keys.Right, "MenuSelectRight");

                // navigate up
                inputMap.MapInput(i, Buttons.DPadUp, "MenuSelectUp");
                inputMap.MapInput(i, Keys.Up, "MenuSelectUp");

                // navigate down
                inputMap.MapInput(i, Buttons.DPadDown, "MenuSelectDown");
                inputMap.MapInput(i, Keys.Down, "MenuSelectDown");
 
                // confirm
                inputMap.MapInput(i, Buttons.A, "MenuConfirm");
                inputMap.MapInput(i, Keys.Space, "MenuConfirm");

                // cancel
                inputMap.MapInput(i, Buttons.B, "MenuCancel");
                // Keys.Back is the Backspace key, not Escape.
                inputMap.MapInput(i, Keys.Back, "MenuCancel");

                // purchases
                inputMap.MapInput(i, Buttons.X, "MenuPurchase");
                inputMap.MapInput(i, Keys.X, "MenuPurchase");

                // pause
                inputMap.MapInput(i, Buttons.Start, "Pause");
                // On the keyboard, Enter pauses and Space confirms; on a gamepad, Start pauses and
                // A confirms.
                inputMap.MapInput(i, Keys.Enter, "Pause");
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // The post-process shader needs the graphics device, so it is loaded here and not in
            // Initialize; it is read from Content/Shaders/MainEffect.
            BriririoEngineComponent.Instance.PostProcessEffect.Shader = Content.Load<Effect>("Shaders/MainEffect");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // base.Update runs first so the engine, its input map and the trial counter are
            // updated for this frame before the globals, sound and purchase check read them.
            base.Update(gameTime);

            // update globals
            RobotGlobals.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // update the sound system
            SoundSystem.Update();

            // trial mode purchase check
            if (CurrentProfileHandler.IsTrialMode() &&
                RobotGlobals.MainControllerIndex != -1 &&
                BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuPurchase") &&
                CurrentProfileHandler.IsAbleToBuy())
            {
                // prompt us to purchase
                CurrentProfileHandler.AttemptPurchase();

                // Removes item after buy.
                RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayoutForceHideBuy();
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // clear the background
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // draw base scene - which draws via the engine
            base.Draw(gameTime);
        }

        /// <summary>
        /// Occurs when the game is exiting.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
        }
    }
}
