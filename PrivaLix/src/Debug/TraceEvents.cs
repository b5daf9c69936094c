using Microsoft.Xna.Framework;

namespace PrivaLix.Debug
{
    /// <summary>
    /// Ids of the core profiling events, valid only after Register has run.
    /// </summary>
    public static class TraceEvents
    {
        public static int FrameEventId { get; private set; }
        public static int UpdateEventId { get; private set; }
        public static int PhysicsEventId { get; private set; }
        public static int SequencesEventId { get; private set;  }
        public static int ActorsEventId { get; private set; }
        public static int ScenesEventId { get; private set; }
        public static int DrawEventId { get; private set; }

        /// <summary>
        /// Registers core supported events that can be traces using the IEventTrace interface
        /// This does not implement a performance counter.
        /// The performance counter must be implemented by the underlying platform.
        /// </summary>
        /// <param name="et"></param>
        public static void Register(IEventTrace et)
        {
            // Leading spaces in the names nest each event under the one above in trace output:
            // Update and Draw inside Frame, the subsystems inside Update.
            FrameEventId = et.Register("Frame", Color.Orange);
            UpdateEventId = et.Register("  Update", Color.Blue);
            PhysicsEventId = et.Register("    Physics", Color.Cyan);
            SequencesEventId = et.Register("    Sequences", Color.Yellow);
            ActorsEventId = et.Register("    Actors", Color.Green);
            ScenesEventId = et.Register("    Scenes", Color.Purple);
            DrawEventId = et.Register("  Draw", Color.Red);
        }
    }
}
