/*
 * Builds the in-game HUD and ties its meters and counters to the game objects that update them.
 * LoadContent runs once, rendering each label, symbol and digit to a texture and packing them with
 * the static art. Initialize runs before each play: it creates static sprites and meter and
 * counter actors, hands them to the hero, enemy spawner, session stats and, on boss levels, a boss
 * health bar, then hides everything until Show. Cleanup undoes Initialize, and since Initialize
 * allocates fresh lists it must run before the next Initialize or the previous items stay
 * registered.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RobotLegionLib.InGame;

// specilized class that is responsible for displaying the in-game HUD
// also serve as bridge to tie various hud elements to actors
//
public class InGameHud
{
    // for pooling
    private const int HUD_SPRITE_COUNT = 16;
    /// <summary>
    /// These are initial list capacities, not limits: Initialize makes 6 actors and 7 plain
    /// sprites, or 8 and 10 on boss levels, and the label list in LoadContent grows to 21.
    /// </summary>
    private const int HUD_SPRITE_ACTOR_COUNT = 8;

    // assets
    public const string INGAME_HUD_BG = "HudBase";

    // meter sprite actors
    private const float HUD_METER_WIDTH = 232f;
    /// <summary>
    /// Texture labels looked up in CreateHudMeter; both main meters share HUD_METER_WIDTH.
    /// </summary>
    public const string INGAME_HUD_HEALTHBAR = "HealthBar";
    public const string INGAME_HUD_PROGRESSBAR = "ProgressBar";


    // text label sprite actors
public const string INGAME_HUD_PLAYER_LABEL = "InGameHud.PlayerLabel";
    public const string INGAME_HUD_PLAYER_LABEL_TEXT = "Armor:";
    public const string INGAME_HUD_PROGRESS_LABEL = "InGameHud.ProgressLabel";
    public const string INGAME_HUD_PROGRESS_LABEL_TEXT = "Progress:";
    public const string INGAME_HUD_CASH_ICON = "CashMedium";
    public const string INGAME_HUD_CASH_LABEL = "InGameHud.CashLabel";
    public const string INGAME_HUD_CASH_LABEL_TEXT = "Cash:";
    /// <summary>
    /// Blank and digit textures are what every counter draws from; the digits are registered as the
    /// Number label followed by 0 to 9.
    /// </summary>
    public const string INGAME_HUD_BLANK = "InGameHud.Blank";
    public const string INGAME_HUD_SEPERATOR = "InGameHud.Seperator";
    public const string INGAME_HUD_PERCENT = "InGameHud.Percent";
    public const string INGAME_HUD_NUMBER = "InGameHud.Number";

    // positions
    private Vector2 BG_POS = new Vector2(0f, -266f);

    /// <summary>
    /// The main HUD elements sit near −256 to −271 on Y, and the boss bar mirrors them near +256 to
    /// +271.
    /// </summary>
    private Vector2 INGAME_HUD_HEALTHBAR_POS = new Vector2(-345f, -256f);
    private Vector2 INGAME_HUD_PROGRESSBAR_POS = new Vector2(-99f, -256f);

    private Vector2 PLAYER_LABEL_POS = new Vector2(-300f, -271f);
    private Vector2 INGAME_LABEL_POS = new Vector2(-28f, -271f);
    private Vector2 CASH_ICON_POS = new Vector2(155f, -268f);
    private Vector2 CASH_LABEL_POS = new Vector2(204f, -267f);

    private Vector2 PLAYER_HEALTH_POS = new Vector2(-200f, -271f);
    private Vector2 PLAYER_HEALTH_SEPERATOR_POS = new Vector2(-180f, -271f);
    private Vector2 PLAYER_HEALTH_MAX_POS = new Vector2(-130f, -271f);
    private Vector2 PROGRESS_POS = new Vector2(97f, -271f);
    private Vector2 PROGRESS_PERCENT_POS = new Vector2(117f, -271f);
    private Vector2 CASH_POS = new Vector2(340f, -267f);


    // boss bar hud
    public const string INGAME_BOSS_BG = "BossHealthHud";
    /// <summary>
    /// Boss meter width, used in place of HUD_METER_WIDTH.
    /// </summary>
    private const float BOSS_HUD_METER_WIDTH = 503f;
    public const string BOSS_HUD_HEALTHBAR = "BossHealthBar1";
    /// <summary>
    /// Second boss bar texture, fetched as a region and passed to BossHealthbar rather than placed
    /// as a sprite.
    /// </summary>
    public const string BOSS_HUD_HEALTHBAR2 = "BossHealthBar2";
    public const string BOSS_LABEL = "InGameHud.BossLabel";
    public const string BOSS_LABEL_TEXT = "Boss:";


    private Vector2 BOSS_BG_POS = new Vector2(0f, 266f);
    private Vector2 BOSS_HUD_HEALTHBAR_POS = new Vector2(-251f, 271f);
    private Vector2 BOSS_HP_LABEL_POS = new Vector2(-28f, 256);
    private Vector2 BOSS_HP_COUNTER_POS = new Vector2(97f, 256f);
    private Vector2 BOSS_HP_PERCENT_POS = new Vector2(117f, 256f);
    

    private List<SpriteRenderingData> _sprites;
    /// <summary>
    /// Meter and counter actors, each added to both the actor list and the HUD sprite index.
    /// </summary>
    private List<SpriteActor> _spriteActors;

#region Load & Cleanup
    // loads all assets used for this module, and adds them to package passed in.
    // no dynamic loading during gameplay, so memory contraint will not be broken
    public void LoadContent(AssetPackage inGameAssets)
    {
        // add these assets to package for loading
        List<string> textureLabelsToPack = new List<string>(HUD_SPRITE_COUNT);

        // Each text sprite is created under its label by a writer bound to the texture library,
        // and the same label joins the pack list.
        SpriteFont uiFont = RobotGlobals.FontCache.GetSpriteFont("InGame/InGameFont");
        TextTextureWriter textWriter = new TextTextureWriter(BriririoEngineComponent.Instance.TextureLibrary);

        // base _assetPackage
        textureLabelsToPack.Add(INGAME_HUD_BG);

        // progress bar
        textureLabelsToPack.Add(INGAME_HUD_HEALTHBAR);
        textureLabelsToPack.Add(INGAME_HUD_PROGRESSBAR);

        textWriter.CreateTextSprite(uiFont, INGAME_HUD_PLAYER_LABEL, INGAME_HUD_PLAYER_LABEL_TEXT);
        textureLabelsToPack.Add(INGAME_HUD_PLAYER_LABEL);
        textWriter.CreateTextSprite(uiFont, INGAME_HUD_PROGRESS_LABEL, INGAME_HUD_PROGRESS_LABEL_TEXT);
        textureLabelsToPack.Add(INGAME_HUD_PROGRESS_LABEL);

        // cash label
        textWriter.CreateTextSprite(uiFont, INGAME_HUD_CASH_LABEL, INGAME_HUD_CASH_LABEL_TEXT);
        textureLabelsToPack.Add(INGAME_HUD_CASH_LABEL);

        // level target label
        textWriter.CreateTextSprite(uiFont, BOSS_LABEL, BOSS_LABEL_TEXT);
        textureLabelsToPack.Add(BOSS_LABEL);

        // counter sprites
        textWriter.CreateTextSprite(uiFont, INGAME_HUD_BLANK, " ");
        textureLabelsToPack.Add(INGAME_HUD_BLANK);
        textWriter.CreateTextSprite(uiFont, INGAME_HUD_SEPERATOR, "/");
        textureLabelsToPack.Add(INGAME_HUD_SEPERATOR);
        textWriter.CreateTextSprite(uiFont, INGAME_HUD_PERCENT, "%");
        textureLabelsToPack.Add(INGAME_HUD_PERCENT);
        // Yields labels "InGameHud.Number0" to "InGameHud.Number9", the digit set counters are
        // pointed at by prefix in CreateHudCounter.
        for (int i = 0; i < 10; i++)
        {
            textWriter.CreateTextSprite(uiFont, INGAME_HUD_NUMBER + i.ToString(), i.ToString());
            textureLabelsToPack.Add(INGAME_HUD_NUMBER + i.ToString());
        }

        // boss bar hud
        textureLabelsToPack.Add(INGAME_BOSS_BG);

        // add all the pending textures
        BriririoEngineComponent.Instance.TextureLibrary.PackTextures(textureLabelsToPack);
    }

    // called before each play, this is when sprites, sprite actors are created
    public void Initialize(AssetPackage inGameAssets, 
                            PlayerRobotActor heroRobot,
                            EnemySpawner enemySpawner,
                            InGameSessionStats sessionStats,
                            bool isBossLevel)
    {
        _sprites = new List<SpriteRenderingData>(HUD_SPRITE_COUNT);
        _spriteActors = new List<SpriteActor>(HUD_SPRITE_ACTOR_COUNT);

        // base sprite
        CreateHudSprite(INGAME_HUD_BG, BG_POS, 0.5f);


        // hud meters
        MeterSpriteActor heroHpBar = CreateHudMeter(INGAME_HUD_HEALTHBAR,
                                                        INGAME_HUD_HEALTHBAR_POS,
                                                        1f, 0.45f, HUD_METER_WIDTH);
        MeterSpriteActor levelProgressBar = CreateHudMeter(INGAME_HUD_PROGRESSBAR,
                                                        INGAME_HUD_PROGRESSBAR_POS,
                                                        0.5f, 0.45f, HUD_METER_WIDTH);
        CreateHudSprite(INGAME_HUD_PLAYER_LABEL, PLAYER_LABEL_POS, 0.45f);
        CreateHudSprite(INGAME_HUD_PROGRESS_LABEL, INGAME_LABEL_POS, 0.45f);
        CreateHudSprite(INGAME_HUD_CASH_ICON, CASH_ICON_POS, 0.45f);
        CreateHudSprite(INGAME_HUD_CASH_LABEL, CASH_LABEL_POS, 0.45f);

        // Health counters get three digit slots, as does progress; cash gets six.
        CounterSpriteActor currentHp = CreateHudCounter("PlayerHealth",
                                PLAYER_HEALTH_POS, 3);
        CreateHudSprite(INGAME_HUD_SEPERATOR, PLAYER_HEALTH_SEPERATOR_POS, 0.45f);
        CounterSpriteActor maxHp = CreateHudCounter("PlayerHealthMax",
                                PLAYER_HEALTH_MAX_POS, 3);
        
        // The hero receives the current health counter and bar, while max health is written once
        // here and not touched again by this class.
        heroRobot.SetHealthCounter(currentHp, heroHpBar);
        maxHp.SetValue(heroRobot.MaxHp);

        CounterSpriteActor levelProgressDisplay = CreateHudCounter("Progress",
                                PROGRESS_POS, 3);
        CreateHudSprite(INGAME_HUD_PERCENT, PROGRESS_PERCENT_POS, 0.45f);
        // The spawner receives both the progress counter and the progress bar.
        enemySpawner.SetProgressCounter(levelProgressDisplay, levelProgressBar);

        // cash
        CounterSpriteActor cashCounter = CreateHudCounter("Cash", CASH_POS, 6);
        sessionStats.SetCashCounter(cashCounter);

        // Boss parts are built with the same helpers, so they land in the same lists and are
        // shown, hidden and cleaned up with the rest.
        if (isBossLevel)
        {
            // create boss bar hud
            BossHealthbar bossHealthbar = new BossHealthbar();
            bossHealthbar.Initialize(CreateHudSprite(INGAME_BOSS_BG, BOSS_BG_POS, 0.5f),
                CreateHudMeter(BOSS_HUD_HEALTHBAR, BOSS_HUD_HEALTHBAR_POS, 1f, 0.45f, BOSS_HUD_METER_WIDTH),
                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(BOSS_HUD_HEALTHBAR2),
                CreateHudSprite(BOSS_LABEL, BOSS_HP_LABEL_POS, 0.45f),
                CreateHudCounter("BossHealthCounter", BOSS_HP_COUNTER_POS, 3),
                CreateHudSprite(INGAME_HUD_PERCENT, BOSS_HP_PERCENT_POS, 0.45f));

            enemySpawner.SetBossHealthbar(bossHealthbar);
        }

        // Everything starts hidden; Show must be called to display the HUD.
        Hide();
    }


    /// <summary>
    /// Only records the sprite for visibility and cleanup; placement and depth are handled by
    /// RobotGlobals.CreateHudSprite.
    /// </summary>
    private SpriteRenderingData CreateHudSprite(string textureLabel, Vector2 spritePos, float depth)
    {
        SpriteRenderingData spriteData = RobotGlobals.CreateHudSprite(SpatialItemType.Static,
                                                                        textureLabel, spritePos, depth);
        _sprites.Add(spriteData);

        return spriteData;
    }

    /// <summary>
    /// Meter sprites are Dynamic, unlike the Static plain sprites, and use origin (0, 0.5); the
    /// actor is registered in both the HUD sprite index and the actor list.
    /// </summary>
    private MeterSpriteActor CreateHudMeter(string textureLabel,
                                                Vector2 spritePos,
                                                float initialValue, float depth, float meterWidth)
    {
        TextureRegion tRegion = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(textureLabel);
        SpriteRenderingData spriteData = new SpriteRenderingData(SpatialItemType.Dynamic,
                                                                    tRegion.Texture, tRegion.SourceRect,
                                                                    spritePos,
                                                                    0f, new Vector2(0f, 0.5f), Vector2.One, Color.White, depth);
        MeterSpriteActor meterSprite = new MeterSpriteActor(textureLabel, initialValue, meterWidth);
        meterSprite.SetSpriteData(spriteData);
        BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(spriteData);
        RobotGlobals.InGameMain.ActorList.AddActor(meterSprite);

        _spriteActors.Add(meterSprite);
        return meterSprite;
    }

    /// <summary>
    /// Counters are left aligned at depth 0.45 and draw from the blank and digit textures made in
    /// LoadContent, so LoadContent must have run first.
    /// </summary>
    private CounterSpriteActor CreateHudCounter(string counterName, Vector2 counterPosition, int digitCount)
    {
        CounterSpriteActor counter = new CounterSpriteActor(counterName);
        counter.SetupCounterAssets(BriririoEngineComponent.Instance.TextureLibrary, INGAME_HUD_BLANK, INGAME_HUD_NUMBER, digitCount, 0.45f);
        counter.Position = counterPosition;
        counter.CounterAlignment = CounterSpriteAlignment.Left;
        RobotGlobals.InGameMain.ActorList.AddActor(counter);
        BriririoEngineComponent.Instance.HudSpriteIndex.AddItem(counter.SpriteData);

        _spriteActors.Add(counter);

        return counter;
    }

    // cleanup all sprites, called after each play
    public void Cleanup()
    {
        // Actors come out of both the index and the actor list, mirroring how the create helpers
        // added them.
        foreach (SpriteActor spriteActor in _spriteActors)
        {
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(spriteActor.SpriteData);
            RobotGlobals.InGameMain.ActorList.RemoveActor(spriteActor);
        }
        _spriteActors.Clear();

        // Plain sprites were never added to the actor list here, so only their index entry is
        // removed.
        foreach (SpriteRenderingData s in _sprites)
        {
            BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(s);
        }
        _sprites.Clear();
    }
#endregion

#region Visibility

    public void Show()
    {
        ChangeVisibility(true);
    }

    public void Hide()
    {
        ChangeVisibility(false);
    }

    /// <summary>
    /// Initialize must have run, since the lists this walks are created there.
    /// </summary>
    private void ChangeVisibility(bool visibility)
    {
        foreach (SpriteActor spriteActor in _spriteActors)
        {
            spriteActor.SpriteData.Visibility = visibility;
        }
        foreach (SpriteRenderingData s in _sprites)
        {
            s.Visibility = visibility;
        }
    }
#endregion

}
