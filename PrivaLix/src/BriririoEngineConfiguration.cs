using Microsoft.Xna.Framework;

namespace PrivaLix
{
	/// <summary>
	/// Configuration values used when setting up the engine component.
	/// </summary>
	public class BriririoEngineConfiguration
	{
		// Color the screen is cleared to each frame
		public Color ClearColor;

		// Gravity applied to the physics world
		public Vector2 Gravity;

		// Debug display options
		public bool ShowSafeArea;
		/// <summary>
		/// Debug overlays; only ShowSafeArea, ShowScreenLog and the frametime displays are on by
		/// default.
		/// </summary>
		public bool ShowEventTrace;
		public bool ShowScreenLog;
		public bool ShowFrametime;
		public bool ShowFrametimeText;

		public BriririoEngineConfiguration()
		{
			ClearColor = Color.Black;
			// Negative Y is the default gravity direction for the physics world, passed straight
			// to Box2D at engine setup.
			Gravity = new Vector2(0.0f, -40.0f);
			ShowSafeArea = true;
			ShowEventTrace = false;
			ShowScreenLog = true;
			ShowFrametime = true;
			ShowFrametimeText = true;
		}
	}
}
