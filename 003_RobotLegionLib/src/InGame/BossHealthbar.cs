using PrivaLix.Actor;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
  /// <summary>
  /// Boss health shown as two bars, each covering half of the max HP, with a percentage counter.
  /// </summary>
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
      this._hudBG = bgSprite;
      this._healthBar = bossHealthbar;
      this._healthBar.MeterValue = 1f;
      this._healthBarTexture2 = bossHealthbarTexture2;
      this._labelSprite = labelSprite;
      this._healthCounter = healthCounter;
      this._healthCounter.SetValue(100);
      this._counterPercent = counterPercent;
      // Stays hidden until Show is called.
      this.Hide();
    }

    public void Show()
    {
      this._hudBG.Visibility = true;
      this._healthBar.SpriteData.Visibility = true;
      this._labelSprite.Visibility = true;
      this._healthCounter.SpriteData.Visibility = true;
      this._counterPercent.Visibility = true;
    }

    public void Hide()
    {
      this._hudBG.Visibility = false;
      this._healthBar.SpriteData.Visibility = false;
      this._labelSprite.Visibility = false;
      this._healthCounter.SpriteData.Visibility = false;
      this._counterPercent.Visibility = false;
    }

    public void UpdateBossMeter(BossRobotActor bossRobot)
    {
      // Half the max HP; with 1000 max HP it is 500.
      int num = bossRobot.MaxHp / 2;
      if (bossRobot.CurrentHp > num)
      {
        // In the first half the bar drains from full to empty: 750 of 1000 HP shows 0.5.
        this._healthBar.MeterValue = (float) (bossRobot.CurrentHp - num) / (float) num;
      }
      else
      {
        // In the second half the bar swaps to the second texture and fills again from the HP left:
        // 250 of 1000 shows 0.5.
        this._healthBar.SpriteData.SetTextureRegion(this._healthBarTexture2);
        this._healthBar.MeterValue = (float) bossRobot.CurrentHp / (float) num;
      }
      // The counter shows the current bar's fill, not overall health, so it runs 100 to 0 twice.
      this._healthCounter.SetValue((int) ((double) this._healthBar.MeterValue * 100.0));
    }
  }
}
