/*
 * Scene wrapping a level: loading starts the game's load and polls until it completes, activation
 * fades in and starts action music, and each active frame updates the game and picks an exit to
 * the pause, victory or lose scene set. The chosen exit target then decides how long deactivation
 * keeps the game running and whether session stats are saved.
 */
using PrivaLix;
using PrivaLix.Scene;
using RobotLegionLib.Sound;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace RobotLegionLib.Scene
{
  public class InGameScene : GameScene
  {
    private InGameExitTarget _exitTarget;

    public InGameScene()
    {
      _hasActivationTransition = true;
      _hasDeactivationTransition = true;
    }

    protected override void StartLoading()
    {
      RobotGlobals.ExitMenus();
      RobotGlobals.SetVideoFile("");
      RobotGlobals.GlobalScene.ButtonGuide.Hide();
      RobotGlobals.InGameMain.StartLoad();
    }

    protected override bool IsLoadingComplete()
    {
      if (!RobotGlobals.InGameMain.IsLoadComplete())
        return false;
      // Start runs in the same call that first reports the load complete.
      RobotGlobals.InGameMain.Start();
      return true;
    }

    protected override void StartUnloading()
    {
      // The game is stopped before its unload begins.
      RobotGlobals.InGameMain.Stop();
      RobotGlobals.InGameMain.StartUnload();
    }

    protected override bool IsUnloadingComplete() => RobotGlobals.InGameMain.IsUnloadComplete();

    protected override void OnActivated()
    {
      RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0f;
      SoundSystem.Play(SoundDefs.music_action);
      RobotGlobals.GlobalScene.ButtonGuide.Hide();
      RobotGlobals.SetScreenShader(ScreenShader.Standard);
      RobotGlobals.InGameMain.ShowHud();
      base.OnActivated();
    }

    protected override bool IsActivatingDone(float deltaSeconds)
    {
      return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
    }

    protected override void OnDeactivated()
    {
      // Stops controller rumble when leaving the scene.
      GamePad.SetVibration(RobotGlobals.MainPlayerIndex, 0f, 0f);
      base.OnDeactivated();
      // Stats are applied only when the level ended; Victory marks them as a win. A pause ends
      // nothing.
      if (_exitTarget == InGameExitTarget.Unknown || _exitTarget == InGameExitTarget.Pause)
        return;
      RobotGlobals.SaveData.ApplySessionStats(RobotGlobals.InGameMain.SessionStats, _exitTarget == InGameExitTarget.Victory);
    }

    protected override void UpdateActivated(float deltaSeconds)
    {
      RobotGlobals.InGameMain.Update(deltaSeconds);
      // Pause is checked first, but if the level also completes in the same frame the victory
      // branch below overwrites the exit target and calls SetCurrentSceneSet again.
      if (Guide.IsVisible || BriririoEngineComponent.Instance.InputMap.IsButtonPressed(RobotGlobals.MainControllerIndex, "Pause"))
      {
        _exitTarget = InGameExitTarget.Pause;
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Pause");
      }
      if (RobotGlobals.InGameMain.IsLevelComplete())
      {
        _exitTarget = InGameExitTarget.Victory;
        RobotGlobals.InGameMain.HeroRobot.MarkVictory();
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Victory");
      }
      else
      {
        // While the hero lives and the level is unfinished, nothing changes.
        if (RobotGlobals.InGameMain.IsHeroAlive())
          return;
        _exitTarget = InGameExitTarget.Lose;
        BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Lose");
      }
    }

    protected override bool IsDeactivatingDone(float deltaSeconds)
    {
      // The game keeps updating while the scene waits to switch.
      RobotGlobals.InGameMain.Update(deltaSeconds);
      // A loss holds for 1.5 seconds and a victory for 2.5 before the switch; a pause or an
      // unknown exit switches at once.
      return _exitTarget == InGameExitTarget.Unknown || _exitTarget == InGameExitTarget.Pause || (_exitTarget != InGameExitTarget.Lose ? SecondsInCurrentState > 2.5 : SecondsInCurrentState > 1.5);
    }
  }
}
