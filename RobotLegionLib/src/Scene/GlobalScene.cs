/*
 * Acts as the scene that stays loaded across the menus. It loads the "Menu/GlobalMenuAssets"
 * package and adds its texture regions to the texture library. On activation it sets up the button
 * guide, the screen fader and a popup for achievements, then switches the scene set to "Logo".
 * ShowAchievement adds achievements to a queue, and UpdateActivated shows them one at a time
 * whenever the popup actor is back in its hiding state. InitAchievementDisplay reads
 * _globalSceneAssets, so the package must have loaded before OnActivated runs. Deactivation takes
 * the popup off the HUD and out of the actor list before cleaning up the fader and the guide.
 */
using System;
using System.Collections.Generic;
using PrivaLix.Actor;
using PrivaLix.Achievements;
using PrivaLix.Sprite;
using PrivaLix.Input;
using PrivaLix;
using Microsoft.Xna.Framework;
using RobotLegionLib.Scene;
using RobotLegionLib.Sound;
using RobotLegionLib.Menu;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using Microsoft.Xna.Framework.Graphics;

namespace RobotLegionLib.Scene
{
    public class GlobalScene : MenuSceneBase
    {
        /// <summary>
        /// Stays null until OnSceneAssetsLoaded runs, and IsLoadingComplete treats null as not
        /// loaded yet.
        /// </summary>
        private AssetPackage _globalSceneAssets;
        private ButtonGuide _buttonGuide;
        private ScreenFader _screenFader;
        /// <summary>
        /// A first-in, first-out queue: ShowAchievement appends to the end and UpdateActivated
        /// removes from the front.
        /// </summary>
        private List<AchievementDefinition> _achievementDisplayQueue;
        private FrameSpriteActor _achievementDisplay;
        /// <summary>
        /// Entry i holds the generated title texture name for the RobotAchievementType cast from i,
        /// so DoShowAchievement can index this list by the enum's integer value.
        /// </summary>
        private List<string> _achievementTitleTextureNames;
        private List<TextureRegion> _achievementIconTextures;
        /// <summary>
        /// The text and icon sprites mounted on the popup frame; each shown achievement changes
        /// only their texture regions.
        /// </summary>
        private SpriteRenderingData _achievementTextSprite;
        private SpriteRenderingData _achievementIconSprite;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GlobalScene()
        {
            _buttonGuide = new ButtonGuide();
            _screenFader = new ScreenFader();
            _showGuide = false;
        }

        /// <summary>
        /// The ButtonGuide system.
        /// </summary>
        public ButtonGuide ButtonGuide
        {
            get { return _buttonGuide; }
        }

        /// <summary>
        /// The ScreenFader instance.
        /// </summary>
        public ScreenFader ScreenFader
        {
            get { return _screenFader; }
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override void StartLoading()
        {

            // The result arrives through OnSceneAssetsLoaded, and IsLoadingComplete polls for it.
            BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("Menu/GlobalMenuAssets", OnSceneAssetsLoaded);

        }

        private void OnSceneAssetsLoaded(string assetPath, AssetPackage assetPackage)
        {
            List<TextureRegion> textureRegions = assetPackage.GetAsset<List<TextureRegion>>("GlobalTextures");
            // The texture regions are registered before the package is stored, so
            // IsLoadingComplete also waits for the texture library to finish loading them.
            BriririoEngineComponent.Instance.TextureLibrary.AddTextureRegionList(textureRegions);

            _globalSceneAssets = assetPackage;
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override bool IsLoadingComplete()
        {
            // Loading counts as complete only when the package has arrived and the texture library
            // reports no pending textures.
            return _globalSceneAssets != null && !BriririoEngineComponent.Instance.TextureLibrary.IsLoadingTextures();
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override void StartUnloading()
        {
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override bool IsUnloadingComplete()
        {
            // Unloading is done at once, because StartUnloading has nothing to release.
            return true;
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            _buttonGuide.Initialize();
            // The guide is initialized but starts hidden.
            _buttonGuide.Hide();
            _screenFader.Initialize();
            InitAchievementDisplay();

            // Setup scene set configuration.
            BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Logo");
        }

        /// <summary>
        /// Setup achievement display in the scene.
        /// </summary>
        private void InitAchievementDisplay()
        {
            Vector2 achievementFrameDimensions = ACHIEVEMENT_FRAME_DIMENSIONS;

            _achievementDisplay = new MenuFrameSpriteActor("ButtonNormal");
            _achievementDisplay.UpdateEnabled = true;
            _achievementDisplay.SetupFrameAssets(BriririoEngineComponent.Instance.TextureLibrary, "ButtonNormal", 0.1f);
            BriririoEngineComponent.Instance.ActorList.AddActor(_achievementDisplay);
            // The frame is added both as an actor, so it updates and runs its behavior, and as a
            // HUD sprite, so it draws; CleanupAchievementDisplay undoes both.
            BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(_achievementDisplay.SpriteData);
            _achievementDisplay.FrameDimensions = achievementFrameDimensions;
            _achievementDisplay.Position = ACHIEVEMENT_DISPLAY_POSITION;

            SpriteFont featAccomplishedFont = RobotGlobals.FontCache.GetSpriteFont("Menu/FeatAccomplishedFont");
            SpriteFont achievementFont = RobotGlobals.FontCache.GetSpriteFont("Menu/AchievementDisplayFont");

            // "Feat Accomplished!"
            SpriteRenderingData featTextSprite = CreateTextSprite(featAccomplishedFont, "Feat Accomplished!",
                Vector2.Zero, 0.05f, SpatialItemType.Dynamic, Color.White, Vector2.One);
            // Both the text sprite and its first mounted sprite use a left, vertically centered
            // origin, so the text extends to the right of its mount point.
            featTextSprite.NormalizedOrigin = new Vector2(0, 0.5f);
            featTextSprite.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0, 0.5f);
            SpriteMount featTextMount = _achievementDisplay.SpriteData.Mount(featTextSprite);
            // The offset is relative to the frame position.
            featTextMount.Position = new Vector2(-10.5f, -10);

            _achievementDisplayQueue = new List<AchievementDefinition>(4);

            // Setup achievement icons and text.
            System.Enum[] achievementTypes = EnumUtil.GetValues(typeof(RobotAchievementType));
            // One icon and one title texture are built for each value of the enum.
            int icons = achievementTypes.Length;

            _achievementTitleTextureNames = new List<string>(icons);
            _achievementIconTextures = new List<TextureRegion>(icons);

            for (int x = 0; x < icons; x++)
            {
                // The cast ties list index x to the enum value x.
                RobotAchievementType achievementType = (RobotAchievementType)x;
                // Each title is rendered into a texture once here, so showing an achievement later
                // only swaps textures.
                _achievementTitleTextureNames.Add(CreateTextTexture(achievementFont, RobotGlobals.Achievements.GetTitle(achievementType.ToString())));
                _achievementIconTextures.Add(BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("Icon_"+achievementType.ToString()));
            }

            // Dummy achievement label, to size the sprite accordingly.
            SpriteRenderingData dummyTextRendering = CreateTextSprite(achievementFont, RobotGlobals.Achievements.GetTitle(RobotAchievementType.BULLETSTORM.ToString()),
                Vector2.Zero, 0.05f, SpatialItemType.Dynamic, Color.White, Vector2.One);
            // The BULLETSTORM title only gives the sprite a starting texture; DoShowAchievement
            // replaces it.
            dummyTextRendering.NormalizedOrigin = new Vector2(0, 0.5f);
            dummyTextRendering.GetMount(0).Sprite.NormalizedOrigin = new Vector2(0, 0.5f);
            
            SpriteMount dummyTextMount = _achievementDisplay.SpriteData.Mount(dummyTextRendering);
            dummyTextMount.Position = new Vector2(-7.75f, 6);
            // The sprite is kept so DoShowAchievement can change its texture each time.
            _achievementTextSprite = dummyTextRendering;

            SpriteRenderingData achievementIconRendering = CreateHudSprite("Icon_"+RobotAchievementType.BULLETSTORM.ToString(),
                Vector2.Zero, 0.05f, SpatialItemType.Dynamic);
            SpriteMount achievementIconMount = _achievementDisplay.SpriteData.Mount(achievementIconRendering);
            achievementIconMount.Position = new Vector2(-9.25f, 6f);
            _achievementIconSprite = achievementIconRendering;

            // Cache the display states.
            _achievementDisplay.CacheActorState(ACHIEVEMENT_HIDING);
            // Both states are cached on the actor before the behavior is attached.
            _achievementDisplay.CacheActorState(ACHIEVEMENT_DISPLAYING);

            BehaviorListNode achievementBehavior = _globalSceneAssets.GetAssetCopy<BehaviorListNode>("AchievementDisplayBehavior");
            // The behavior's sequences are bound to this actor and driven by the engine's sequence
            // updater, with assets resolved from the global package.
            achievementBehavior.InstantiateSequencesFromAssetLinks(_achievementDisplay,
                BriririoEngineComponent.Instance.SequenceUpdater,
                _globalSceneAssets);
            _achievementDisplay.SetBehavior(achievementBehavior);
            // The popup starts in the hiding state, which UpdateActivated reads as ready to show
            // the next achievement.
            _achievementDisplay.RequestStateChange(ACHIEVEMENT_HIDING);
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override void OnDeactivated()
        {
            // The popup is removed before the fader and guide clean up, and the base class runs
            // last.
            CleanupAchievementDisplay();
            _screenFader.Cleanup();
            _buttonGuide.Cleanup();

            base.OnDeactivated();
        }

        private void CleanupAchievementDisplay()
        {
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_achievementDisplay.SpriteData);
            BriririoEngineComponent.Instance.ActorList.RemoveActor(_achievementDisplay);
        }

        /// <summary>
        /// SceneBase method implementation.
        /// </summary>
        protected override void UpdateActivated(float deltaSeconds)
        {
            // Update ScreenFader.
            _screenFader.Update(deltaSeconds);

            // Update achievement displays.
            if (_achievementDisplayQueue.Count > 0 && _achievementDisplay.CurrentState == ACHIEVEMENT_HIDING)
            {
                // At most one achievement leaves the queue per update, and only while the popup is
                // hiding, so popups never overlap; three queued achievements show one after
                // another.
                AchievementDefinition newAchievement = _achievementDisplayQueue[0];
                _achievementDisplayQueue.RemoveAt(0);
                DoShowAchievement(newAchievement);
            }
        }

        public void ShowAchievement(AchievementDefinition gottenAchievement)
        {
            // Nothing filters duplicates, so an achievement queued twice is shown twice.
            _achievementDisplayQueue.Add(gottenAchievement);
        }

        /// <summary>
        /// The label is parsed without regard to case, so a label of "bulletstorm" maps to
        /// BULLETSTORM; a label that matches no enum name throws from Enum.Parse.
        /// </summary>
        private void DoShowAchievement(AchievementDefinition gottenAchievement)
        {
            // Setup the sprite rendering to have the correct label.
            RobotAchievementType robotAchievement = (RobotAchievementType) Enum.Parse(typeof(RobotAchievementType), gottenAchievement.Label, true);

            TextureRegion achievementTitle = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(_achievementTitleTextureNames[(int)robotAchievement]);
            TextureRegion achievementIcon = _achievementIconTextures[(int)robotAchievement];

            _achievementTextSprite.SetTextureRegion(achievementTitle);
            // The mounted child sprite gets the same title region so both layers show the same
            // text.
            _achievementTextSprite.GetMount(0).Sprite.SetTextureRegion(achievementTitle);
            _achievementIconSprite.SetTextureRegion(achievementIcon);

            // Request the displaying state.
            _achievementDisplay.RequestStateChange(ACHIEVEMENT_DISPLAYING);

            // The sound plays when the display is requested, together with the state change.
            SoundSystem.Play(SoundDefs.achievement);
        }

        private static Vector2 ACHIEVEMENT_DISPLAY_POSITION = new Vector2(1300, 225);
        private static Vector2 ACHIEVEMENT_FRAME_DIMENSIONS = new Vector2(400, 85);
        /// <summary>
        /// UpdateActivated checks the state by comparing with these shared static instances.
        /// </summary>
        private static ActorState ACHIEVEMENT_DISPLAYING = new ActorState("Displaying");
        private static ActorState ACHIEVEMENT_HIDING = new ActorState("Hiding");
    }
}
