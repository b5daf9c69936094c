/*
 * Abstract base for the nodes of an actor behavior. Only ApplyToActor must be implemented; every
 * lifecycle, sequence and lookup hook is virtual and does nothing by default, so a subclass
 * overrides just the ones it needs.
 */
using PrivaLix.Animation;
using PrivaLix.Asset;

namespace PrivaLix.Actor
{
    /// <summary>
    /// Base node of an actor behavior
    /// </summary>
    public abstract class BehaviorNode
    {
        protected string _name;

        /// <summary>
        /// Each concrete node decides here what it does to the given actor.
        /// </summary>
        public abstract void ApplyToActor(Actor targetActor);

        public string NodeName { get { return _name; } set { _name = value; } }

        public virtual void Reset()
        {
        }

        public virtual void OnAddToActorList()
        {
        }

        public virtual void OnRemoveFromActorList()
        {
        }

        public virtual void OnBehaviorSet(Actor targetActor)
        {
        }

        public virtual void OnEnter(Actor targetActor)
        {
        }

        public virtual void OnLeave(Actor targetActor)
        {
        }

        public virtual void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
        {
        }

        public virtual void UnregisterNodesFromUpdater(SequenceUpdater sequenceUpdater)
        {
        }

        /// <summary>
        /// Returns this node if its name matches, otherwise null
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual BehaviorNode GetFirstNodeByName(string name)
        {
            // Names are compared by string value. This version checks only this node, and a null
            // name matches a node whose name was never set.
            if (NodeName == name)
                return this;

            return null;
        }
    }
}
