/*
 * Serves as an abstract base for menu scenes. It loads a menu asset package, registers its texture
 * regions, and gives subclasses factories for HUD sprites, text, frames, counters, buttons and
 * animated actors, recording each in one of three lists. Loading counts as complete once the
 * package has arrived and the texture library has finished. Each activated frame moves the menu
 * actor's selection from controller input, plays sounds, confirms or cancels, and switches to the
 * "ConfirmError" scene set on profile errors. Deactivation takes every recorded item out of the
 * actor list, HUD index and sequence updater and empties the lists.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using RobotLegionLib.Sound;
using RobotLegionLib.Menu;

using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Actor;
using PrivaLix.Scene;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix.Menu;
using PrivaLix.Debug;

namespace RobotLegionLib.Scene
{
    //#---------------------------------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public abstract class MenuSceneBase : GameScene
    {
        /// <summary>
        /// Loaded by StartLoading; a subclass can replace it before loading begins.
        /// </summary>
        protected String                _menuAssetPath              = "Menu/MenuAssets";
        protected bool                  _showGuide                  = true;
        /// <summary>
        /// Null until OnSceneAssetsLoaded runs; buttons and animated actors take behavior copies
        /// from it, so those factories need loading to have finished.
        /// </summary>
        protected AssetPackage          _menuAssets                 = null;

        protected SpriteFont            _menuButtonTextFont         = null;

        /// <summary>
        /// Renders strings into named textures in the engine texture library.
        /// </summary>
        private TextTextureWriter       _textWriter                 = null;

        /// <summary>
        /// Plain and text HUD sprites, removed from the HUD index on deactivation.
        /// </summary>
        private List<SpriteRenderingData> _sprites                  = null;
        /// <summary>
        /// Frames, counters and animated actors; each is removed from the HUD index and the actor
        /// list on deactivation.
        /// </summary>
        protected List<SpriteActor>       _spriteActors             = null;

        /// <summary>
        /// Buttons whose behavior sequences must be unregistered on deactivation.
        /// </summary>
        private List<RobotMenuItem>       _menuItems                = null;

        /// <summary>
        /// True maps up/down to selection; false maps left/right to selection and up/down to
        /// shifting.
        /// </summary>
        protected bool                  _verticalMenu               = true;
        /// <summary>
        /// Set by CreateMenuActor; UpdateActivated uses it without a null check, so a subclass must
        /// create it before activation.
        /// </summary>
        protected MenuActor             _menuActor                  = null;

        //#-----------------------------------------------------------------------------------------
        public MenuSceneBase() : base()
        {
            _textWriter     = new TextTextureWriter(BriririoEngineComponent.Instance.TextureLibrary);

            // The button font is fetched at construction, before the asset package loads.
            _menuButtonTextFont = RobotGlobals.FontCache.GetSpriteFont("Menu/MenuButtonFont");

            _sprites        = new List<SpriteRenderingData>(16);
            _spriteActors   = new List<SpriteActor>(16);

            _menuItems      = new List<RobotMenuItem>(32);

            _hasActivationTransition = true;
        }

        //#-----------------------------------------------------------------------------------------
        protected override void StartLoading()
        {
            // Loading is asynchronous; OnSceneAssetsLoaded receives the package later.
            BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>(_menuAssetPath, OnSceneAssetsLoaded);
        }

        //#-----------------------------------------------------------------------------------------
        void OnSceneAssetsLoaded(String assetPath, AssetPackage assetPackage)
        {
            // Regions are handed to the texture library before _menuAssets is set, so
            // IsLoadingComplete cannot see the package without the textures already queued.
            List<TextureRegion> menuTextures = assetPackage.GetAsset<List<TextureRegion>>("MenuTextures");
            BriririoEngineComponent.Instance.TextureLibrary.AddTextureRegionList(menuTextures);

            _menuAssets = assetPackage;
        }

        //#-----------------------------------------------------------------------------------------
        protected override Boolean IsLoadingComplete()
        {
            return (_menuAssets != null && !BriririoEngineComponent.Instance.TextureLibrary.IsLoadingTextures());
        }

        //#-----------------------------------------------------------------------------------------
        protected override void StartUnloading()
        {
            // Only the package reference is dropped, so unloading finishes at once.
            _menuAssets = null;
        }

        //#-----------------------------------------------------------------------------------------
        protected override Boolean IsUnloadingComplete()
        {
            return true;
        }

        //#-----------------------------------------------------------------------------------------
        protected override bool IsActivatingDone(float deltaSeconds)
        {
            // Activation lasts at least a quarter second in this state, even if the base
            // transition ends sooner.
            return (base.IsActivatingDone(deltaSeconds) && SecondsInCurrentState > 0.25f);
        }

        //#-----------------------------------------------------------------------------------------
        protected override void OnActivated()
        {
            base.OnActivated();

            if (_showGuide)
            {
                RobotGlobals.GlobalScene.ButtonGuide.Show();
                // Called right after Show so the guide's layout is refreshed on each activation.
                RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(true, true, true);
            }
            else
            {
                RobotGlobals.GlobalScene.ButtonGuide.Hide();
            }

            // Diagnostic counts of actors, sequences and sprite indices, logged on each
            // activation.
            ScreenLogComponent.AddLog("ActorList: " + BriririoEngineComponent.Instance.ActorList.ActorCount);
            ScreenLogComponent.AddLog("InGame ActorList: " + RobotGlobals.InGameMain.ActorList.ActorCount);
            ScreenLogComponent.AddLog("SequenceUpdater: " + BriririoEngineComponent.Instance.SequenceUpdater.RegisteredSequenceCount);
            ScreenLogComponent.AddLog("InGame SequenceUpdater: " + RobotGlobals.InGameMain.SequenceUpdater.RegisteredSequenceCount);
            ScreenLogComponent.AddLog("RearHudSpriteIndex: " + BriririoEngineComponent.Instance.RearHudSpriteIndex.ItemCount);
            ScreenLogComponent.AddLog("SpriteIndex: " + BriririoEngineComponent.Instance.SpriteIndex.ItemCount);
            ScreenLogComponent.AddLog("AdditiveSpriteIndex: " + BriririoEngineComponent.Instance.AdditiveSpriteIndex.ItemCount);
            ScreenLogComponent.AddLog("HudSpriteIndex: " + BriririoEngineComponent.Instance.HudSpriteIndex.ItemCount);
            ScreenLogComponent.AddLog("----------------------------------------");
        }

        //#-----------------------------------------------------------------------------------------
        protected override void OnDeactivated()
        {
            // Each button's sequences are unregistered before its frame actor leaves the actor
            // list.
            foreach (RobotMenuItem menuItem in _menuItems)
            {
                menuItem.DisposeOfAssets();
                BriririoEngineComponent.Instance.ActorList.RemoveActor(menuItem.DisplayActor);
            }
            _menuItems.Clear();

            // Null when the subclass never created a menu actor; the field keeps its value after
            // removal.
            if (_menuActor != null)
            {
                BriririoEngineComponent.Instance.ActorList.RemoveActor(_menuActor);
            }

            foreach (SpriteActor spriteActor in _spriteActors)
            {
                BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(spriteActor.SpriteData);

                // Sprite actors may have no behavior; frame and counter sprites never get one
                // here. This unregisters from the engine's updater, where SetupAnimatedSpriteActor
                // registers them.
                if (spriteActor.Behavior != null)
                {
                    spriteActor.Behavior.UnregisterNodesFromUpdater(BriririoEngineComponent.Instance.SequenceUpdater);
                }
                BriririoEngineComponent.Instance.ActorList.RemoveActor(spriteActor);
            }
            _spriteActors.Clear();

            // Drop shadows mounted on these text sprites are not in the list.
            foreach (SpriteRenderingData spriteData in _sprites)
            {
                BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(spriteData);
            }
            _sprites.Clear();

            // The base runs last, after this scene's items are gone.
            base.OnDeactivated();
        }

        //#-----------------------------------------------------------------------------------------
        protected override void UpdateActivated(float deltaSeconds)
        {
            // Taken before input is handled so a change of selection can be detected below.
            MenuItem selectedItem = _menuActor.GetSelectedItem();

            if (_verticalMenu)
            {
                // The else-if chain acts on at most one direction per frame.
                if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectUp"))
                {
                    _menuActor.SelectPrev();
                }
                else if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectDown"))
                {
                    _menuActor.SelectNext();
                }
            }
            else
            {
                if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectLeft"))
                {
                    _menuActor.SelectPrev();
                }
                else if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectRight"))
                {
                    _menuActor.SelectNext();
                }
                else if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectUp"))
                {
                    // In horizontal menus up/down shift rather than change the selection.
                    _menuActor.ShiftPrev();
                }
                else if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuSelectDown"))
                {
                    _menuActor.ShiftNext();
                }
            }

            // Compares item references, so a press that leaves the selection unchanged plays no
            // sound.
            if (_menuActor.GetSelectedItem() != selectedItem)
            {
                SoundSystem.Play(SoundDefs.rollover);
            }

            // Confirm wins if both buttons are pressed in the same frame.
            if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuConfirm"))
            {
                _menuActor.Decide();
            }
            else if (BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "MenuCancel"))
            {
                // The undo sound plays only when a subclass reports the back press as handled.
                if (OnBackButtonPressed())
                {
                    SoundSystem.Play(SoundDefs.undo);
                }
            }

            // Checked after input; comparing the current set name keeps the switch from being
            // requested again once it is active.
            if (IsInError() && BriririoEngineComponent.Instance.SceneManager.CurrentSceneSetName != "ConfirmError")
            {
                BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmError");
                return;
            }
        }
        //#-----------------------------------------------------------------------------------------
        protected bool IsInError()
        {
            // True on a profile change or on any gamer-services error status.
            return (CurrentProfileHandler.ProfileChangeDetected || CurrentProfileHandler.ErrorStatus != GamerErrorStatus.None);
        }

        //#-----------------------------------------------------------------------------------------
        protected virtual bool OnBackButtonPressed()
        {
            // Default: back does nothing and plays no sound.
            return false;
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteRenderingData CreateHudSprite(String textureLabel, Vector2 spritePos, float depth)
        {
            // Dynamic spatial type by default.
            return CreateHudSprite(textureLabel, spritePos, depth, SpatialItemType.Dynamic);
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteRenderingData CreateHudSprite(String textureLabel, Vector2 spritePos, float depth, SpatialItemType spatialType)
        {
            SpriteRenderingData spriteData = RobotGlobals.CreateHudSprite(spatialType, textureLabel, spritePos, depth);

            // Recorded so OnDeactivated removes it from the HUD sprite index.
            _sprites.Add(spriteData);

            return spriteData;
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteRenderingData CreateTextSprite(SpriteFont spriteFont, String text, Vector2 spritePos, float depth, Color textColor, Vector2 dropShadowAmount)
        {
            // Dynamic spatial type, with the given shadow offset.
            return CreateTextSprite(spriteFont, text, spritePos, depth, SpatialItemType.Dynamic, textColor, dropShadowAmount);
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteRenderingData CreateTextSprite(SpriteFont spriteFont, String text, Vector2 spritePos, float depth, SpatialItemType spatialType, Color textColor)
        {
            // No shadow, since a zero offset skips it.
            return CreateTextSprite(spriteFont, text, spritePos, depth, spatialType, textColor, Vector2.Zero);
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteRenderingData CreateTextSprite(SpriteFont spriteFont, String text, Vector2 spritePos, float depth, SpatialItemType spatialType, Color textColor, Vector2 dropShadowAmount)
        {
            // The texture name comes from the font's height and the text, so the same text in the
            // same font reuses one name.
            string textureName = CreateTextTexture(spriteFont, text);

            SpriteRenderingData textSpriteData = CreateHudSprite(textureName, spritePos, depth, spatialType);
            textSpriteData.SpriteColor = textColor;

            if (dropShadowAmount != Vector2.Zero)
            {
                // The shadow shares the text's texture region, offset by dropShadowAmount at scale
                // 1 and a depth 0.001 higher; e.g. text at 0.50 gives a shadow at 0.501.
                SpriteRenderingData dropShadowSpriteData = SpriteRenderingData.Create(spatialType, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(textureName), spritePos + dropShadowAmount, 1.0f, depth + 0.001f);

                // The shadow goes straight into the HUD index and is not added to _sprites; it
                // leaves the index with the text sprite it is mounted on.
                BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(dropShadowSpriteData);
                // Black tint turns the copied text into a shadow.
                dropShadowSpriteData.SpriteColor = Color.Black;
                // Mounting ties the shadow to the text sprite.
                textSpriteData.Mount(dropShadowSpriteData);
            }

            return textSpriteData;
        }

        //#-----------------------------------------------------------------------------------------
        protected String CreateTextTexture(SpriteFont spriteFont, String text)
        {
            // The name is derived first so the caller can reference the texture afterward.
            string textureName = GetTextTextureName(spriteFont, text);
            CreateTextTexture(spriteFont, textureName, text);
            return textureName;
        }

        //#-----------------------------------------------------------------------------------------
        protected void CreateTextTexture(SpriteFont spriteFont, String textureName, String text)
        {
            _textWriter.CreateTextSprite(spriteFont, textureName, text);
        }

        //#-----------------------------------------------------------------------------------------
        protected String GetTextTextureName(SpriteFont spriteFont, String text)
        {
            // Measured height followed by the text; e.g. a height of 24 and "Play" give "24Play".
            Vector2 strSize = spriteFont.MeasureString(text);
            return strSize.Y.ToString() + text;
        }

        //#-----------------------------------------------------------------------------------------
        protected void CreateCounterTexture(SpriteFont textFont, String counterBaseName)
        {
            // Also builds a single-space texture, named as GetTextTextureName gives it for this
            // font.
            CreateTextTexture(textFont, " ");

            for (int i = 0; i < 10; ++i)
            {
                // Digit textures are named base plus digit, e.g. "Score0" to "Score9", not by
                // GetTextTextureName.
                CreateTextTexture(textFont, counterBaseName + i, i.ToString());
            }
        }

        //#-----------------------------------------------------------------------------------------
        protected FrameSpriteActor CreateFrameSprite(String frameAssetName, Vector2 position, Vector2 dimensions, float depth)
        {
            // Static frames get no per-frame update by default.
            return CreateFrameSprite(frameAssetName, position, dimensions, depth, false);
        }

        //#-----------------------------------------------------------------------------------------
        protected FrameSpriteActor CreateFrameSprite(String frameAssetName, Vector2 position, Vector2 dimensions, float depth, bool updateEnabled)
        {
            // Built as MenuFrameSpriteActor but returned as its FrameSpriteActor base.
            FrameSpriteActor frameSprite = new MenuFrameSpriteActor(frameAssetName);
            frameSprite.UpdateEnabled = updateEnabled;
            // Frame assets are set up before the actor is listed and its sprite data indexed; size
            // and position are applied afterward.
            frameSprite.SetupFrameAssets(BriririoEngineComponent.Instance.TextureLibrary, frameAssetName, depth);
            BriririoEngineComponent.Instance.ActorList.AddActor(frameSprite);
            BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(frameSprite.SpriteData);
            frameSprite.FrameDimensions = dimensions;
            frameSprite.Position = position;

            // Recorded for removal in OnDeactivated.
            _spriteActors.Add(frameSprite);

            return frameSprite;
        }

        //#-----------------------------------------------------------------------------------------
        protected RobotMenuItem CreateButton(String buttonName, Color textColor, String buttonPayload, Vector2 position, Vector2 dimensions, float depth)
        {
            return CreateButton(buttonName, textColor, buttonPayload, position, dimensions, depth, "ButtonBehavior");
        }

        //#-----------------------------------------------------------------------------------------
        protected RobotMenuItem CreateButton(String buttonName, Color textColor, String buttonPayload, Vector2 position, Vector2 dimensions, float depth, String buttonBehaviorName)
        {
            // The ButtonNormal frame is drawn at 0.55 with updates on, so its behavior can animate
            // it.
            FrameSpriteActor buttonFrame = CreateFrameSprite("ButtonNormal", position, dimensions, 0.55f, true);
            // Text at 0.50 with a 1,1 drop shadow, created at Vector2.Zero and then mounted on the
            // frame's sprite data.
            SpriteRenderingData buttonNameData = CreateTextSprite(_menuButtonTextFont, buttonName, Vector2.Zero, 0.50f, SpatialItemType.Dynamic, textColor, new Vector2(1.0f, 1.0f));
            buttonFrame.SpriteData.Mount(buttonNameData);

            // Each button gets its own copy of the named behavior from the loaded package.
            RobotMenuItem robotMenuItem = new RobotMenuItem(buttonPayload, _menuAssets.GetAssetCopy<BehaviorNode>(buttonBehaviorName), buttonFrame, _menuAssets);
            _menuItems.Add(robotMenuItem);

            return robotMenuItem;
        }

        //#-----------------------------------------------------------------------------------------
        protected Vector2 EstimateButtonSize(String buttonName, Vector2 frameSpacing)
        {
            // e.g. text measuring 120x24 with spacing 40x16 gives a 160x40 estimate.
            Vector2 textSize = _menuButtonTextFont.MeasureString(buttonName);
            return textSize + frameSpacing;
        }

        //#-----------------------------------------------------------------------------------------
        protected void CreateMenuActor(String menuName, int capacity)
        {
            // The delegates point at the virtual handlers below, so subclasses react by overriding
            // them.
            _menuActor = new MenuActor(menuName, capacity);
            _menuActor.SetSelectionDelegate(OnSelectionDelegate);
            _menuActor.SetDecisionDelegate(OnDecisionDelegate);
            BriririoEngineComponent.Instance.ActorList.AddActor(_menuActor);
        }

        //#-----------------------------------------------------------------------------------------
        protected CounterSpriteActor CreateHudCounter(String counterName, Vector2 counterPosition, int digitCount, String baseTextureName, String digitTextureName)
        {
            CounterSpriteActor counterSprite = new CounterSpriteActor(counterName);
            // Digits are drawn at depth 0.50.
            counterSprite.SetupCounterAssets(BriririoEngineComponent.Instance.TextureLibrary, baseTextureName, digitTextureName, digitCount, 0.50f);
            counterSprite.Position = counterPosition;
            BriririoEngineComponent.Instance.ActorList.AddActor(counterSprite);
            BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(counterSprite.SpriteData);
            // Recorded for removal in OnDeactivated.
            _spriteActors.Add(counterSprite);
            return counterSprite;
        }

        //#-----------------------------------------------------------------------------------------
        protected MenuItem AddMenuButton(String buttonDisplayName, String buttonPayload, Vector2 position, Vector2 dimensions)
        {
            // White text and the default "ButtonBehavior"; the menu actor must already exist.
            MenuItem menuItem = CreateButton(buttonDisplayName, Color.White, buttonPayload, position, dimensions, 0.55f);
            _menuActor.AddMenuItem(menuItem);
            return menuItem;
        }

        //#-----------------------------------------------------------------------------------------
        protected void CreateAnimatedSpriteActor(SpriteRenderingData spriteData, Vector2 position, String behaviorName)
        {
            CreateAnimatedSpriteActor(spriteData, position, behaviorName, Color.White, true);
        }

        //#-----------------------------------------------------------------------------------------
        protected void CreateAnimatedSpriteActor(SpriteRenderingData spriteData, Vector2 position, String behaviorName, Color spriteColor, bool visibility)
        {
            // Caches three states for the named behavior to use.
            SpriteActor sprite = new SpriteActor("AnimatedSprite");
            sprite.CacheActorState(new ActorState("Displaying"));
            sprite.CacheActorState(new ActorState("Hiding"));
            sprite.CacheActorState(new ActorState("Looping"));
            SetupAnimatedSpriteActor(sprite, spriteData, position, behaviorName, spriteColor, visibility);
        }

        //#-----------------------------------------------------------------------------------------
        protected SpriteActor SetupAnimatedSpriteActor(SpriteActor spriteActor, SpriteRenderingData spriteData, Vector2 position, String behaviorName, Color spriteColor, bool visibility)
        {
            // Actor must be animated.
            spriteActor.UpdateEnabled = true;

            // Sprite data is attached before position, color and visibility are set.
            spriteActor.SetSpriteData(spriteData);

            // Setup Things.
            spriteActor.Position = position;
            spriteActor.Color = spriteColor;
            spriteActor.Visibility = visibility;

            BriririoEngineComponent.Instance.ActorList.AddActor(spriteActor);
            // Recorded so OnDeactivated unregisters its behavior and removes it.
            _spriteActors.Add(spriteActor);

            // A copy, so each actor owns its own behavior; its sequences go onto the engine
            // updater.
            BehaviorListNode spriteActorBehavior = _menuAssets.GetAssetCopy<BehaviorListNode>(behaviorName);
            spriteActorBehavior.InstantiateSequencesFromAssetLinks(spriteActor, BriririoEngineComponent.Instance.SequenceUpdater, _menuAssets);
            spriteActor.SetBehavior(spriteActorBehavior);

            // Every animated actor starts in the "Displaying" state.
            spriteActor.RequestStateChange(new ActorState("Displaying"));

            return spriteActor;
        }

        #region Menu Item Callbacks
        //#-----------------------------------------------------------------------------------------
        protected virtual void OnSelectionDelegate(MenuItem prevItem, MenuItem currItem)
        {
        }

        //#-----------------------------------------------------------------------------------------
        protected virtual void OnDecisionDelegate(MenuItem chosenItem)
        {
            // Overrides that skip the base call also skip the click.
            SoundSystem.Play(SoundDefs.click);
        }
        #endregion // Menu Item Callbacks
    }
}
