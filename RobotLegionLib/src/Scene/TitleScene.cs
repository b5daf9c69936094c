using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Input;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
  public class TitleScene : MenuSceneBase
  {
    private Actor _screenFlashActor;

    public TitleScene()
    {
      _menuAssetPath = "Menu/TitleAssets";
      _showGuide = false;
      _hasActivationTransition = true;
      _hasDeactivationTransition = true;
    }

    protected override void OnActivated()
    {
      RobotGlobals.SetVideoFile("");
      // Clearing the main controller here lets whoever presses start on this visit claim it.
      RobotGlobals.ResetMainControllerIndex();
      SpriteFont spriteFont = RobotGlobals.FontCache.GetSpriteFont("Menu/TitleFont");
      CreateHudSprite("TitleBGDark", Vector2.Zero, 0.96f);
      SpriteRenderingData bgSprite = CreateHudSprite("TitleBG", Vector2.Zero, 0.95f, SpatialItemType.Dynamic);
      SpriteRenderingData logoSprite = CreateHudSprite("TitleLogo", Vector2.Zero, 0.55f, SpatialItemType.Dynamic);
      SpriteRenderingData flashSprite = CreateHudSprite("ScreenFlash", Vector2.Zero, 0.050000004f, SpatialItemType.Dynamic);
      // Stretches the flash sprite to the default viewport; a 64 by 64 sprite on a 1280 by 720
      // viewport gets a scale of 20 by 11.25.
      flashSprite.Scale = new Vector2(Camera.DEFAULT_VIEWPORT_WIDTH / flashSprite.Size.X, Camera.DEFAULT_VIEWPORT_HEIGHT / flashSprite.Size.Y);
      SpriteRenderingData pressStartSprite = CreateTextSprite(spriteFont, "Press Start", Vector2.Zero, 0.55f, SpatialItemType.Dynamic, Color.White, Vector2.Zero);
      // The same text in black, with depth 0.001 apart from the white copy; its actor below is
      // offset by 3 on both axes so it shows as a shadow.
      SpriteRenderingData pressStartShadowSprite = CreateTextSprite(spriteFont, "Press Start", Vector2.Zero, 0.551f, SpatialItemType.Dynamic, Color.Black, Vector2.Zero);
      SpriteRenderingData copyrightSprite = CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/CopyrightFont"), "Copyright 2012-2013 Example Studio", Vector2.Zero, 0.55f, SpatialItemType.Dynamic, Color.LightGray, Vector2.Zero);
      SpriteRenderingData copyrightShadowSprite = CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/CopyrightFont"), "Copyright 2012-2013 Example Studio", Vector2.Zero, 0.551f, SpatialItemType.Dynamic, Color.Black, Vector2.Zero);
      // Kept in a field so UpdateActivated can send it the PressedStart state.
      _screenFlashActor = CreateScreenFlashActor(flashSprite, new Vector2(0.0f, 0.0f), "ScreenFlashBehavior", Color.Transparent, true);
      CreateAnimatedSpriteActor(bgSprite, new Vector2(0.0f, 0.0f), "BgBehavior", Color.Transparent, true);
      CreateAnimatedSpriteActor(logoSprite, new Vector2(220f, -140f), "LogoBehavior", Color.White, false);
      CreateAnimatedSpriteActor(pressStartSprite, new Vector2(220f, 90f), "PressStartBehavior", Color.Transparent, true);
      CreateAnimatedSpriteActor(pressStartShadowSprite, new Vector2(223f, 93f), "PressStartShadowBehavior", Color.Transparent, true);
      CreateAnimatedSpriteActor(copyrightSprite, new Vector2(220f, 280f), "LogoBehavior", Color.White, false);
      CreateAnimatedSpriteActor(copyrightShadowSprite, new Vector2(222f, 282f), "LogoBehavior", Color.Black, false);
      SoundSystem.Play(SoundDefs.music_wind);
      RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
      base.OnActivated();
    }

    protected SpriteActor CreateScreenFlashActor(SpriteRenderingData spriteData, Vector2 position, string behaviorName, Color spriteColor, bool visibility)
    {
      // Same setup as the other animated actors, but with a TitleScreenFlashActor as the actor.
      return SetupAnimatedSpriteActor(new TitleScreenFlashActor(), spriteData, position, behaviorName, spriteColor, visibility);
    }

    protected override void OnDeactivated()
    {
      base.OnDeactivated();
    }

    protected override bool IsDeactivatingDone(float deltaSeconds)
    {
      return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
    }

    protected override void UpdateActivated(float deltaSeconds)
    {
      InputMap inputMap = BriririoEngineComponent.Instance.InputMap;
      // Players are checked in index order and the loop breaks on the first press, so the lowest
      // index wins when several press in the same frame.
      for (int playerIndex = 0; playerIndex < inputMap.PlayerCount; ++playerIndex)
      {
        if (inputMap.IsButtonPressed(playerIndex, "MenuConfirm") || inputMap.IsButtonPressed(playerIndex, "Pause"))
        {
          RobotGlobals.SetMainControllerIndex(playerIndex);
          CurrentProfileHandler.ResetProfileChangeCheck();
          CurrentProfileHandler.EnableProfileAssignment();
          SoundSystem.Play(SoundDefs.thunder);
          BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("TitleMenu");
          _screenFlashActor.RequestStateChange(new ActorState("PressedStart"));
          RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1f;
          break;
        }
      }
    }
  }
}
