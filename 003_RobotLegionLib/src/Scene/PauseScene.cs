namespace RobotLegionLib.Scene
{
  /// <summary>
  /// Pause menu shown over the game in grayscale, with return, feats and main menu choices.
  /// </summary>
  public class PauseScene : MenuSceneBase
  {
    public PauseScene()
    {
      this._hasDeactivationTransition = true;
    }

    protected override void OnActivated()
    {
      base.OnActivated();
      RobotLegionLib.RobotGlobals.SetScreenShader(ScreenShader.Grayscale);
      Microsoft.Xna.Framework.Vector2 location1 = new Microsoft.Xna.Framework.Vector2(0.0f, -95f);
      this.CreateTextSprite(RobotLegionLib.RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont"), "Paused", location1 + new Microsoft.Xna.Framework.Vector2(0.0f, 2f), 0.55f, Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Vector2.One * 2f);
      this.CreateFrameSprite("MenuFrame", location1, new Microsoft.Xna.Framework.Vector2(400f, 60f), 0.6f);
      Microsoft.Xna.Framework.Vector2 padding1 = new Microsoft.Xna.Framework.Vector2(40f, 20f);
      // All three buttons get the size measured for the longest label so they line up.
      Microsoft.Xna.Framework.Vector2 vector2 = this.EstimateButtonSize("Return to Game", padding1);
      Microsoft.Xna.Framework.Vector2 location2 = new Microsoft.Xna.Framework.Vector2(0.0f, 100f);
      this.CreateFrameSprite("MenuFrame", location2, new Microsoft.Xna.Framework.Vector2(500f, 240f), 0.6f);
      // The 3 matches the three buttons added below.
      this.CreateMenuActor("PauseMenu", 3);
      // Buttons sit 75 units apart around the middle of the lower frame.
      this.AddMenuButton("Return to Game", "Unpause", location2 + new Microsoft.Xna.Framework.Vector2(0.0f, -75f), vector2);
      this.AddMenuButton("Feats", "Feats", location2 + new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), vector2);
      this.AddMenuButton("Main Menu", "MainMenu", location2 + new Microsoft.Xna.Framework.Vector2(0.0f, 75f), vector2);
      RobotLegionLib.RobotGlobals.GlobalScene.ButtonGuide.UpdateButtonLayout(false, true, true);
      // The in-game HUD is hidden while paused; the game scene shows it again on activation.
      RobotLegionLib.RobotGlobals.InGameMain.HideHud();
    }

    protected override void OnDeactivated() => base.OnDeactivated();

    protected override void UpdateActivated(float deltaSeconds)
    {
      base.UpdateActivated(deltaSeconds);
      // Pressing pause again on the main controller returns to the game.
      if (!PrivaLix.BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotLegionLib.RobotGlobals.MainControllerIndex, "Pause"))
        return;
      PrivaLix.BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("InGame");
    }

    protected override bool IsDeactivatingDone(float deltaSeconds)
    {
      return !RobotLegionLib.RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
    }

    protected override void OnDecisionDelegate(PrivaLix.Menu.MenuItem chosenItem)
    {
      base.OnDecisionDelegate(chosenItem);
      if (chosenItem.Payload == "Feats")
        PrivaLix.BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("AchievementsInGame");
      else if (chosenItem.Payload == "Unpause")
        PrivaLix.BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("InGame");
      else
      {
        if (!(chosenItem.Payload == "MainMenu"))
          return;
        // Main Menu first goes to an exit confirmation, not straight to the menu.
        PrivaLix.BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("ConfirmExitStage");
      }
    }
  }
}
