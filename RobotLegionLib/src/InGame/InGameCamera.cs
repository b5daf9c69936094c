/*
 * Makes the camera follow the hero with a dead zone: while the hero stays inside the central
 * screen band the camera holds still, and once the hero leaves it the camera eases toward the
 * position that puts the hero back on the band's edge. A shake timer adds random jitter.
 * Initialize must run before Update, and Cleanup resets zoom and position.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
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
      _heroRobot = heroRobot;
      float width = BriririoEngineComponent.Instance.Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
      float height = BriririoEngineComponent.Instance.Game.GraphicsDevice.PresentationParameters.BackBufferHeight;
      // Each vector holds a band's low and high edge in back-buffer pixels; with a 1280-wide
      // buffer the X band spans 512 to 768.
      _SafeWidth = new Vector2(width * CAMERA_SAFE_AREA_AMOUNT, width - width * CAMERA_SAFE_AREA_AMOUNT);
      _SafeHeight = new Vector2(height * CAMERA_SAFE_AREA_AMOUNT, height - height * CAMERA_SAFE_AREA_AMOUNT);
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Zoom = DEFAULT_CAMERA_ZOOM;
    }

    public void Update(float deltaSeconds)
    {
      Camera activeCamera = BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera();
      Vector2 heroScreenPosition = Vector2.Transform(_heroRobot.Position, activeCamera.TransformationMatrix);
      Vector2 targetPosition = activeCamera.Position;
      // The hero's overshoot past the nearer edge is added to the camera position, so a hero at
      // screen X 400 moves the target 112 left.
      if (heroScreenPosition.X < _SafeWidth.X)
        targetPosition.X += heroScreenPosition.X - _SafeWidth.X;
      else if (heroScreenPosition.X > _SafeWidth.Y)
        targetPosition.X += heroScreenPosition.X - _SafeWidth.Y;
      if (heroScreenPosition.Y < _SafeHeight.X)
        targetPosition.Y += heroScreenPosition.Y - _SafeHeight.X;
      else if (heroScreenPosition.Y > _SafeHeight.Y)
        targetPosition.Y += heroScreenPosition.Y - _SafeHeight.Y;
      Vector2 shakeOffset = Vector2.Zero;
      if (_shakeSeconds > 0.0)
      {
        _shakeSeconds -= deltaSeconds;
        // Random.Next excludes its upper bound, so each axis gets an offset from -strength to
        // strength-1.
        shakeOffset = new Vector2(RobotGlobals.RNG.Next(-_shakeStrength, _shakeStrength), RobotGlobals.RNG.Next(-_shakeStrength, _shakeStrength));
      }
      Vector2 desiredPosition = targetPosition + shakeOffset;
      if (desiredPosition != activeCamera.Position)
      {
        // The blend fraction is four times the frame time, so at 60 frames per second the camera
        // covers about 6.7 percent of the gap each frame.
        float amount = CAMERA_MOVEMENT_SPEED * deltaSeconds;
        activeCamera.Position = shakeOffset + new Vector2(MathHelper.Lerp(activeCamera.Position.X, desiredPosition.X, amount), MathHelper.Lerp(activeCamera.Position.Y, desiredPosition.Y, amount));
      }
    }

    public void SetShake(float shakeSeconds, int shakeStrength)
    {
      // A new shake is ignored while one is still running.
      if (_shakeSeconds > 0.0)
        return;
      _shakeSeconds = shakeSeconds;
      _shakeStrength = shakeStrength;
    }

    public void Cleanup()
    {
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Zoom = 1f;
      BriririoEngineComponent.Instance.SpriteRenderer.GetActiveCamera().Position = Vector2.Zero;
    }
  }
}
