/*
 * Register returns an int, which BeginTrace and EndTrace take as eventID.
 */
using Microsoft.Xna.Framework;

namespace PrivaLix.Debug
{
	public interface IEventTrace
	{
		int Register(string label, Color color);

		void BeginTrace(int eventID);

		void EndTrace(int eventID); 

		void ResetFrame();
	}
}
