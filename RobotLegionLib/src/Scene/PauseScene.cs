/*
 * Pause menu scene: on activation it grays the screen, hides the game HUD and builds a title frame
 * and a three-button menu. Pressing Pause again returns to the game, a chosen button picks the
 * next scene set, and deactivation waits for the screen fader to finish.
 */
using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Menu;

namespace RobotLegionLib.Scene
{
  public class PauseScene : MenuSceneBase
  {
    public PauseScene()
    {
      _hasDeactivationTransition = true;
    }

    protected override void OnActivated()
    {
      base.OnActivated();
      RobotGlobals.SetScreenShader(ScreenShader.Grayscale);
      Vector2 titlePosition = new Vector2(0.0f, -95f);
      CreateTextSprite(RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), "Paused", titlePosition + new Vector2(0.0f, 2f), 0.55f, Color.White, Vector2.One * 2f);
      CreateFrameSprite("MenuFrame", titlePosition, new Vector2(400f, 60f), 0.6f);
      Vector2 padding = new Vector2(40f, 20f);
      // The longest label sizes all three buttons, so they share one size.
      Vector2 buttonSize = EstimateButtonSize("Return to Game", padding);
      Vector2 menuPosition = new Vector2(0.0f, 100f);
      CreateFrameSprite("MenuFrame", menuPosition, new Vector2(500f, 240f), 0.6f);
      CreateMenuActor("PauseMenu", 3);
      // Buttons sit 75 apart around the menu frame's centre at Y 100, at Y 25, 100 and 175.
      AddMenuButton("Return to Game", "Unpause", menuPosition + new Vector2(0.0f, -75f), buttonSize);
      AddMenuButton("Feats", "Feats", menuPosition + new Vector2(0.0f, 0.0f), buttonSize);
      AddMenuButton("Main Menu", "MainMenu", menuPosition + new Vector2(0.0f, 75f), buttonSize);
      RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(false, true, true);
      RobotGlobals.InGameMain.HideHud();
    }

    protected override void OnDeactivated() => base.OnDeactivated();

    protected override void UpdateActivated(float deltaSeconds)
    {
      base.UpdateActivated(deltaSeconds);
      if (!BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "Pause"))
        return;
      BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("InGame");
    }

    protected override bool IsDeactivatingDone(float deltaSeconds)
    {
      return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
    }

    protected override void OnDecisionDelegate(MenuItem chosenItem)
    {
      base.OnDecisionDelegate(chosenItem);
      // The chosen item's payload selects the scene set; Main Menu goes to a confirmation scene
      // set first, and any other payload does nothing.
      if (chosenItem.Payload == "Feats")
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("AchievementsInGame");
      else if (chosenItem.Payload == "Unpause")
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("InGame");
      else
      {
        if (chosenItem.Payload != "MainMenu")
          return;
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmExitStage");
      }
    }
  }
}
