namespace RobotLegionLib.Scene
{
  /// <summary>
  /// Title screen that waits for any connected player to press start, then hands off to the title
  /// menu scene set.
  /// </summary>
  public class TitleScene : MenuSceneBase
  {
    private PrivaLix.Actor.Actor _screenFlashActor;

    public TitleScene()
    {
      this._menuAssetPath = "Menu/TitleAssets";
      this._showGuide = false;
      this._hasActivationTransition = true;
      this._hasDeactivationTransition = true;
    }

    protected override void OnActivated()
    {
      RobotLegionLib.RobotGlobals.SetVideoFile("");
      RobotLegionLib.RobotGlobals.ResetMainControllerIndex();
      // The same title font serves both the white text and its black shadow copy.
      Microsoft.Xna.Framework.Graphics.SpriteFont spriteFont = RobotLegionLib.RobotGlobals.FontCache.GetSpriteFont("Menu/TitleFont");
      this.CreateHudSprite("TitleBGDark", Microsoft.Xna.Framework.Vector2.Zero, 0.96f);
      PrivaLix.Sprite.SpriteRenderingData spriteData2 = this.CreateHudSprite("TitleBG", Microsoft.Xna.Framework.Vector2.Zero, 0.95f, PrivaLix.Spatial.SpatialItemType.Dynamic);
      PrivaLix.Sprite.SpriteRenderingData spriteData3 = this.CreateHudSprite("TitleLogo", Microsoft.Xna.Framework.Vector2.Zero, 0.55f, PrivaLix.Spatial.SpatialItemType.Dynamic);
      PrivaLix.Sprite.SpriteRenderingData spriteData4 = this.CreateHudSprite("ScreenFlash", Microsoft.Xna.Framework.Vector2.Zero, 0.050000004f, PrivaLix.Spatial.SpatialItemType.Dynamic);
      // Stretches the flash sprite to cover a 1280x720 screen; for a 64x64 texture the scale is 20
      // by 11.25.
      spriteData4.Scale = new Microsoft.Xna.Framework.Vector2(1280f / spriteData4.Size.X, 720f / spriteData4.Size.Y) * 1f;
      PrivaLix.Sprite.SpriteRenderingData spriteRenderingData1 = this.CreateTextSprite(spriteFont, "Press Start", Microsoft.Xna.Framework.Vector2.Zero, 0.55f, PrivaLix.Spatial.SpatialItemType.Dynamic, Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Vector2.Zero);
      // The black copy at depth 0.551 sits just behind the white text at 0.55 and is offset three
      // pixels to read as a drop shadow.
      PrivaLix.Sprite.SpriteRenderingData spriteRenderingData2 = this.CreateTextSprite(spriteFont, "Press Start", Microsoft.Xna.Framework.Vector2.Zero, 0.551f, PrivaLix.Spatial.SpatialItemType.Dynamic, Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Vector2.Zero);
      PrivaLix.Sprite.SpriteRenderingData spriteRenderingData3 = this.CreateTextSprite(RobotLegionLib.RobotGlobals.FontCache.GetSpriteFont("Menu/CopyrightFont"), "Copyright 2012-2013 Example Studio", Microsoft.Xna.Framework.Vector2.Zero, 0.55f, PrivaLix.Spatial.SpatialItemType.Dynamic, Microsoft.Xna.Framework.Color.LightGray, Microsoft.Xna.Framework.Vector2.Zero);
      PrivaLix.Sprite.SpriteRenderingData spriteRenderingData4 = this.CreateTextSprite(RobotLegionLib.RobotGlobals.FontCache.GetSpriteFont("Menu/CopyrightFont"), "Copyright 2012-2013 Example Studio", Microsoft.Xna.Framework.Vector2.Zero, 0.551f, PrivaLix.Spatial.SpatialItemType.Dynamic, Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Vector2.Zero);
      // The flash actor is kept in a field so the start press can switch it to its PressedStart
      // state.
      this._screenFlashActor = this.CreateScreenFlashActor(spriteData4, new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), "ScreenFlashBehavior", Microsoft.Xna.Framework.Color.Transparent, true);
      this.CreateAnimatedSpriteActor(spriteData2, new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), "BgBehavior", Microsoft.Xna.Framework.Color.Transparent, true);
      this.CreateAnimatedSpriteActor(spriteData3, new Microsoft.Xna.Framework.Vector2(220f, -140f), "LogoBehavior", Microsoft.Xna.Framework.Color.White, false);
      this.CreateAnimatedSpriteActor(spriteRenderingData1, new Microsoft.Xna.Framework.Vector2(220f, 90f), "PressStartBehavior", Microsoft.Xna.Framework.Color.Transparent, true);
      this.CreateAnimatedSpriteActor(spriteRenderingData2, new Microsoft.Xna.Framework.Vector2(223f, 93f), "PressStartShadowBehavior", Microsoft.Xna.Framework.Color.Transparent, true);
      this.CreateAnimatedSpriteActor(spriteRenderingData3, new Microsoft.Xna.Framework.Vector2(220f, 280f), "LogoBehavior", Microsoft.Xna.Framework.Color.White, false);
      this.CreateAnimatedSpriteActor(spriteRenderingData4, new Microsoft.Xna.Framework.Vector2(222f, 282f), "LogoBehavior", Microsoft.Xna.Framework.Color.Black, false);
      RobotLegionLib.Sound.SoundSystem.Play(RobotLegionLib.Sound.SoundDefs.music_wind);
      // Fades the screen in on arrival; the start press sets it back to 1 to fade out.
      RobotLegionLib.RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
      base.OnActivated();
    }

    protected PrivaLix.Actor.SpriteActor CreateScreenFlashActor(PrivaLix.Sprite.SpriteRenderingData spriteData, Microsoft.Xna.Framework.Vector2 position, string behaviorName, Microsoft.Xna.Framework.Color spriteColor, bool visibility)
    {
      return this.SetupAnimatedSpriteActor(new TitleScreenFlashActor(), spriteData, position, behaviorName, spriteColor, visibility);
    }

    protected override void OnDeactivated()
    {
      base.OnDeactivated();
    }

    /// <summary>
    /// Deactivation waits for the fade to black started by the start press to finish.
    /// </summary>
    protected override bool IsDeactivatingDone(float deltaSeconds)
    {
      return !RobotLegionLib.RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
    }

    protected override void UpdateActivated(float deltaSeconds)
    {
      PrivaLix.Input.InputMap inputMap = PrivaLix.BriririoEngineComponent.Instance.InputMap;
      // Any player may press start; whoever presses first becomes the main controller and the loop
      // stops there.
      for (int playerIndex = 0; playerIndex < inputMap.PlayerCount; ++playerIndex)
      {
        if (inputMap.IsButtonPressed(playerIndex, "MenuConfirm") || inputMap.IsButtonPressed(playerIndex, "Pause"))
        {
          // Must come before the profile calls so later input and profile checks follow this
          // controller.
          RobotLegionLib.RobotGlobals.SetMainControllerIndex(playerIndex);
          RobotLegionLib.CurrentProfileHandler.ResetProfileChangeCheck();
          RobotLegionLib.CurrentProfileHandler.EnableProfileAssignment();
          RobotLegionLib.Sound.SoundSystem.Play(RobotLegionLib.Sound.SoundDefs.thunder);
          PrivaLix.BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
          this._screenFlashActor.RequestStateChange(new PrivaLix.Actor.ActorState("PressedStart"));
          RobotLegionLib.RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1f;
          break;
        }
      }
    }
  }
}
