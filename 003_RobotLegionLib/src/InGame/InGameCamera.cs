using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
  /// <summary>
  /// Follows the hero with a dead zone, smoothing and an optional random shake.
  /// </summary>
  public class InGameCamera
  {
    private const float CAMERA_SAFE_AREA_AMOUNT = 0.4f;
    private const float CAMERA_MOVEMENT_SPEED = 4f;
    private const float DEFAULT_CAMERA_ZOOM = 1.25f;
    private RobotActor _heroRobot;
    private Vector2 _SafeWidth;
    private Vector2 _SafeHeight;
    private float _shakeSeconds;
    private int _shakeStrength;

    public void Initialize(RobotActor heroRobot)
    {
      this._heroRobot = heroRobot;
      float width = (float) BriririoEngineComponent.Instance.Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
      float height = (float) BriririoEngineComponent.Instance.Game.GraphicsDevice.PresentationParameters.BackBufferHeight;
      // X and Y hold the left and right edges of the dead zone; at 1280 wide that is 512 and 768,
      // the middle 20 percent of the screen.
      this._SafeWidth = new Vector2(width * 0.4f, width - width * 0.4f);
      this._SafeHeight = new Vector2(height * 0.4f, height - height * 0.4f);
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Zoom = 1.25f;
    }

    public void Update(float deltaSeconds)
    {
      Camera activeCamera = BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera();
      // The hero is compared in screen space, so the dead zone holds at any zoom.
      Vector2 heroScreenPosition = Vector2.Transform(this._heroRobot.Position, activeCamera.TransformationMatrix);
      Vector2 targetPosition = activeCamera.Position;
      // The camera only moves by how far the hero is outside the dead zone.
      if ((double) heroScreenPosition.X < (double) this._SafeWidth.X)
        targetPosition.X += heroScreenPosition.X - this._SafeWidth.X;
      else if ((double) heroScreenPosition.X > (double) this._SafeWidth.Y)
        targetPosition.X += heroScreenPosition.X - this._SafeWidth.Y;
      if ((double) heroScreenPosition.Y < (double) this._SafeHeight.X)
        targetPosition.Y += heroScreenPosition.Y - this._SafeHeight.X;
      else if ((double) heroScreenPosition.Y > (double) this._SafeHeight.Y)
        targetPosition.Y += heroScreenPosition.Y - this._SafeHeight.Y;
      Vector2 shakeOffset = Vector2.Zero;
      if ((double) this._shakeSeconds > 0.0)
      {
        this._shakeSeconds -= deltaSeconds;
        // Random.Next's upper bound is exclusive, so the offset runs from -strength to strength-1.
        shakeOffset = new Vector2((float) RobotGlobals.RNG.Next(-this._shakeStrength, this._shakeStrength), (float) RobotGlobals.RNG.Next(-this._shakeStrength, this._shakeStrength));
      }
      Vector2 desiredPosition = targetPosition + shakeOffset;
      if (desiredPosition != activeCamera.Position)
      {
        // At 60 frames per second this closes about 6.7 percent of the gap each frame.
        float amount = 4f * deltaSeconds;
        // The shake offset is added after the lerp as well as to the target, so it shows at full
        // size.
        activeCamera.Position = shakeOffset + new Vector2(MathHelper.Lerp(activeCamera.Position.X, desiredPosition.X, amount), MathHelper.Lerp(activeCamera.Position.Y, desiredPosition.Y, amount));
      }
    }

    /// <summary>
    /// A new shake is ignored while one is still running, so it cannot be extended or made
    /// stronger.
    /// </summary>
    public void SetShake(float shakeSeconds, int shakeStrength)
    {
      if ((double) this._shakeSeconds > 0.0)
        return;
      this._shakeSeconds = shakeSeconds;
      this._shakeStrength = shakeStrength;
    }

    /// <summary>
    /// Restores the zoom and position the camera had before the level.
    /// </summary>
    public void Cleanup()
    {
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Zoom = 1f;
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Position = Vector2.Zero;
    }
  }
}
