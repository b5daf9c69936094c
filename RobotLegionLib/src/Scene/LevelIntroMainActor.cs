/*
 * Sprite actor named LevelIntro that caches a Displaying and a Hiding state and offers three
 * public methods, each of which plays one swoosh cue through SoundSystem.
 */
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using RobotLegionLib.Sound;

namespace RobotLegionLib.Scene
{
    public class LevelIntroMainActor : SpriteActor
    {
        public LevelIntroMainActor()
            : base ("LevelIntro")
        {
            CacheActorState(new ActorState("Displaying"));
            CacheActorState(new ActorState("Hiding"));
        }

        public void PlayQuickSwooshSound()
        {
            SoundSystem.Play(SoundDefs.quick_swoosh);
        }
        public void PlaySwooshSound()
        {
            SoundSystem.Play(SoundDefs.swoosh);
        }

        public void PlaySwooshOutSound()
        {
            SoundSystem.Play(SoundDefs.swoosh_out);
        }

    }
}
