/*
 * Drives a boss health HUD whose bar is split into two halves of the boss's maximum HP, each
 * filling the whole bar in turn. Initialize leaves the bar full and the counter at 100 but hidden,
 * so Show must follow before anything appears.
 */
using PrivaLix.Actor;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
  public class BossHealthbar
  {
    private SpriteRenderingData _hudBG;
    private MeterSpriteActor _healthBar;
    private TextureRegion _healthBarTexture2;
    private SpriteRenderingData _labelSprite;
    private CounterSpriteActor _healthCounter;
    private SpriteRenderingData _counterPercent;

    public void Initialize(SpriteRenderingData bgSprite, MeterSpriteActor bossHealthbar, TextureRegion bossHealthbarTexture2, SpriteRenderingData labelSprite, CounterSpriteActor healthCounter, SpriteRenderingData counterPercent)
    {
      _hudBG = bgSprite;
      _healthBar = bossHealthbar;
      _healthBar.MeterValue = 1f;
      _healthBarTexture2 = bossHealthbarTexture2;
      _labelSprite = labelSprite;
      _healthCounter = healthCounter;
      _healthCounter.SetValue(100);
      _counterPercent = counterPercent;
      Hide();
    }

    public void Show()
    {
      _hudBG.Visibility = true;
      _healthBar.SpriteData.Visibility = true;
      _labelSprite.Visibility = true;
      _healthCounter.SpriteData.Visibility = true;
      _counterPercent.Visibility = true;
    }

    public void Hide()
    {
      _hudBG.Visibility = false;
      _healthBar.SpriteData.Visibility = false;
      _labelSprite.Visibility = false;
      _healthCounter.SpriteData.Visibility = false;
      _counterPercent.Visibility = false;
    }

    /// <summary>
    /// Above half HP the bar shows progress through the upper half on its first texture; at or
    /// below half it takes the second texture and shows the lower half. With MaxHp 200 (half 100),
    /// 150 HP gives 0.5 and 60 HP gives 0.6.
    /// </summary>
    public void UpdateBossMeter(BossRobotActor bossRobot)
    {
      int halfMaxHp = bossRobot.MaxHp / 2;
      if (bossRobot.CurrentHp > halfMaxHp)
      {
        _healthBar.MeterValue = (float)(bossRobot.CurrentHp - halfMaxHp) / halfMaxHp;
      }
      else
      {
        _healthBar.SpriteData.SetTextureRegion(_healthBarTexture2);
        _healthBar.MeterValue = (float)bossRobot.CurrentHp / halfMaxHp;
      }
      // The counter is the meter value truncated to a whole percent, so it reads per half: 60 of
      // 200 HP shows 60.
      _healthCounter.SetValue((int)(_healthBar.MeterValue * 100.0));
    }
  }
}
