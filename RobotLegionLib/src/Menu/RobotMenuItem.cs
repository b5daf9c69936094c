/*
 * Wraps an actor as a menu entry whose look is driven by a behavior. The constructor builds the
 * behavior's sequences on the engine-wide sequence updater, attaches the behavior and caches three
 * named states. The selection callbacks ask the actor to change to the matching state.
 * DisposeOfAssets takes the sequences off the updater again, and MenuSceneBase calls it for each
 * button on deactivation before removing the actor.
 */
using System;

using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Menu;
using PrivaLix.Asset;

using RobotLegionLib.Sound;

namespace RobotLegionLib.Menu
{
    //#---------------------------------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public class RobotMenuItem : MenuItem
    {
        //#-----------------------------------------------------------------------------------------
        public RobotMenuItem(String payload, 
                               BehaviorNode actorBehavior,
                               Actor displayActor,
                                AssetPackage assetPackage)
            : base(payload, displayActor)
        {
            // These sequences stay registered with the shared updater until DisposeOfAssets
            // removes them.
            actorBehavior.InstantiateSequencesFromAssetLinks(_displayActor, BriririoEngineComponent.Instance.SequenceUpdater, assetPackage);
            _displayActor.SetBehavior(actorBehavior);
            // The cached names are the same ones requested by OnSelected, OnUnselected and
            // OnChosen below.
            _displayActor.CacheActorState(new ActorState("OnSelected"));
            _displayActor.CacheActorState(new ActorState("OnUnselected"));
            _displayActor.CacheActorState(new ActorState("OnChosen"));
        }

        //#-----------------------------------------------------------------------------------------
        public void DisposeOfAssets()
        {
            _displayActor.Behavior.UnregisterNodesFromUpdater(BriririoEngineComponent.Instance.SequenceUpdater);
        }

        //#-----------------------------------------------------------------------------------------
        public override void OnSelected()
        {
            _displayActor.RequestStateChange(new ActorState("OnSelected"));
        }

        //#-----------------------------------------------------------------------------------------
        public override void OnUnselected()
        {
            _displayActor.RequestStateChange(new ActorState("OnUnselected"));
        }

        //#-----------------------------------------------------------------------------------------
        public override void OnChosen()
        {
            _displayActor.RequestStateChange(new ActorState("OnChosen"));
        }
    }
}
