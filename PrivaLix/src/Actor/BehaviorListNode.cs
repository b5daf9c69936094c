/*
 * Groups behavior nodes into an ordered list and passes each call on to every child in list order,
 * so a whole subtree acts as one node. The lifecycle calls (reset, adding to and removing from the
 * actor list, behavior set) run the base step on this node first and then on each child. Sequence
 * instantiation and updater unregistration reach the children first and this node last. Enter,
 * leave and apply only go to the children and never run the base versions. Name lookup walks the
 * tree depth-first and tests this node before its children.
 */
using System.Collections.Generic;
using PrivaLix.Animation;
using PrivaLix.Asset;
using Microsoft.Xna.Framework;

namespace PrivaLix.Actor
{
    public class BehaviorListNode : BehaviorNode
    {
        /// <summary>
        /// Children in call order; ChildNodes hands out and replaces this same list object.
        /// </summary>
        private List<BehaviorNode> _childNodes;

        public BehaviorListNode()
            : base()
        {
            _childNodes = new List<BehaviorNode>(0);
        }

        public BehaviorListNode(int initialCapacity)
            : base()
        {
            _childNodes = new List<BehaviorNode>(initialCapacity);
        }

        public List<BehaviorNode> ChildNodes
        {
            get { return _childNodes; }
            // Takes the caller's list as it is, so the duplicate check in AddChild is skipped and
            // later edits to that list show up here.
            set { _childNodes = value; }
        }

        public int ChildCount
        {
            get { return _childNodes.Count; }
        }

        public override void Reset()
        {
            base.Reset();
            foreach (BehaviorNode childNode in _childNodes)
                childNode.Reset();
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();
            foreach (BehaviorNode childNode in _childNodes)
                childNode.OnAddToActorList();
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();
            foreach (BehaviorNode childNode in _childNodes)
                childNode.OnRemoveFromActorList();
        }

        public override void OnBehaviorSet(Actor targetActor)
        {
            base.OnBehaviorSet(targetActor);
            foreach (BehaviorNode childNode in _childNodes)
                childNode.OnBehaviorSet(targetActor);
        }

        public void AddChild(BehaviorNode childNode)
        {
            // Contains uses the list's equality check, so adding a node that is already present is
            // ignored.
            if (!_childNodes.Contains(childNode))
                _childNodes.Add(childNode);
        }

        /// <summary>
        /// Unlike the lifecycle overrides, this makes no base call, so only the children react on
        /// enter, leave and apply.
        /// </summary>
        public override void OnEnter(Actor targetActor)
        {
            foreach (BehaviorNode childNode in _childNodes)
                childNode.OnEnter(targetActor);
        }

        public override void OnLeave(Actor targetActor)
        {
            foreach (BehaviorNode childNode in _childNodes)
                childNode.OnLeave(targetActor);
        }

        public override void ApplyToActor(Actor targetActor)
        {
            foreach (BehaviorNode childNode in _childNodes)
                childNode.ApplyToActor(targetActor);
        }

        public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, AssetPackage sourcePackage)
        {
            foreach (BehaviorNode childNode in _childNodes)
                childNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);

            // The base step runs after the children, the reverse of the base-first order used by
            // the lifecycle overrides.
            base.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
        }

        public override void UnregisterNodesFromUpdater(SequenceUpdater sequenceUpdater)
        {
            foreach (BehaviorNode childNode in _childNodes)
                childNode.UnregisterNodesFromUpdater(sequenceUpdater);

            base.UnregisterNodesFromUpdater(sequenceUpdater);
        }

        /// <summary>
        /// Returns this node on a match, otherwise the first hit from the children in list order,
        /// each searching its own subtree; returns null when nothing matches, including when the
        /// list is empty.
        /// </summary>
        public override BehaviorNode GetFirstNodeByName(string name)
        {
            if (NodeName == name)
                return this;

            BehaviorNode retNode = null;
            foreach (BehaviorNode childNode in _childNodes)
            {
                retNode = childNode.GetFirstNodeByName(name);
                // Stopping at the first child that finds a match makes earlier siblings win over
                // later ones.
                if (retNode != null)
                    break;
            }

            return retNode;
        }
    }
}
