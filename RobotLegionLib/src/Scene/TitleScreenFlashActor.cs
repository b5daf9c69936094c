/*
 * Title-screen sprite actor named ScreenFlash. It registers three states, Displaying, Hiding and
 * PressedStart, with no state handlers defined here. Its public methods each play one sound
 * through SoundSystem: the first thunder, a later thunder, or the menu music.
 */
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    /// <summary>
    /// Flash the title scene.
    /// </summary>
    public class TitleScreenFlashActor : SpriteActor
    {
        public TitleScreenFlashActor() : base("ScreenFlash")
        {
            // The states are created inline and not kept in fields, unlike the static state fields
            // of the actor classes.
            CacheActorState(new ActorState("Displaying"));
            CacheActorState(new ActorState("Hiding"));
            CacheActorState(new ActorState("PressedStart"));
        }

        public void PlayFirstThunderSound()
        {
            SoundSystem.Play(SoundDefs.first_thunder);
        }

        public void PlayThunderSound()
        {
            SoundSystem.Play(SoundDefs.thunder);
        }

        public void StartTitleMusic()
        {
            SoundSystem.Play(SoundDefs.music_menu);
        }
    }
}
