/*
 * Picks a behavior node by matching a property value of type T against an ordered list of
 * value-to-node outlinks, and passes lifecycle, sequence and lookup calls from this node down to
 * every outlink node. Outlinks keep their insertion order, and matching returns the first equal
 * entry, so a later duplicate value is never chosen. Reset, actor-list and behavior-set calls run
 * the base first and then each outlink, while sequence instantiation and updater unregistration
 * run the outlinks before the base.
 */
using System;
using System.Collections.Generic;

namespace PrivaLix.Actor
{
    /// <summary>
    /// Pairs a value to compare against with the node that is chosen when the property equals it.
    /// </summary>
    public struct SwitchOutlink<T>
    {
        public T MatchValue;
        public BehaviorNode LinkNode;

        public SwitchOutlink(T matchValue, BehaviorNode linkNode)
        {
            MatchValue = matchValue;
            LinkNode = linkNode;
        }
    }

    public class SwitchOnPropertyNode<T> : BranchOnPropertyNodeBase<T>
    {
        private List<SwitchOutlink<T>> _outLinks;

        public SwitchOnPropertyNode()
        {
            _outLinks = new List<SwitchOutlink<T>>(8);
        }

        public List<SwitchOutlink<T>> OutLinks 
        {
            get { return _outLinks; }
            // Replaces the whole list; the forwarding loops and OutlinkCount then read the new
            // list, so it must not be null.
            set { _outLinks = value; }
        }

        public int OutlinkCount
        {
            get { return _outLinks.Count; }
        }

        public override void Reset()
        {
            base.Reset();

            // pass on to outlinks
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                // Each outlink's LinkNode is called directly, so every added node must be
                // non-null.
                outLink.LinkNode.Reset();
            }
        }

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            // pass on to outlinks
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                outLink.LinkNode.OnAddToActorList();
            }
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();

            // pass on to outlinks
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                outLink.LinkNode.OnRemoveFromActorList();
            }
        }

        public override void OnBehaviorSet(Actor targetActor)
        {
            base.OnBehaviorSet(targetActor);

            // pass on to outlinks
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                outLink.LinkNode.OnBehaviorSet(targetActor);
            }
        }

        /// <summary>
        /// Appends without checking for an existing equal match value; an earlier entry with the
        /// same value keeps priority in ChooseTargetNode.
        /// </summary>
        public void AddOutlink(T matchValue, BehaviorNode linkNode)
        {
            _outLinks.Add(new SwitchOutlink<T>(matchValue, linkNode));
        }

        protected override BehaviorNode ChooseTargetNode(T matchValue)
        {
            BehaviorNode behaviorNode = null;

            for (int i = 0; i < _outLinks.Count; i++)
            {
                // EqualityComparer<T>.Default uses IEquatable<T> when T implements it and Equals
                // otherwise; with outlinks (1,A), (2,B), (1,C), a value of 1 picks A.
                if (EqualityComparer<T>.Default.Equals(_outLinks[i].MatchValue, matchValue))
                {
                    behaviorNode = _outLinks[i].LinkNode;
                    break;
                }
            }

            // Null when no outlink matches.
            return behaviorNode;
        }

        public override void InstantiateSequencesFromAssetLinks(Actor owningActor, Animation.SequenceUpdater sequenceUpdater, Asset.AssetPackage sourcePackage)
        {
            // pass on instantiation for outlink nodes
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                outLink.LinkNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
            }

            base.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
        }

        public override void UnregisterNodesFromUpdater(Animation.SequenceUpdater sequenceUpdater)
        {
            foreach (SwitchOutlink<T> outLink in _outLinks)
            {
                outLink.LinkNode.UnregisterNodesFromUpdater(sequenceUpdater);
            }

            base.UnregisterNodesFromUpdater(sequenceUpdater);
        }
                
        public override BehaviorNode GetFirstNodeByName(string name)
        {
            // pass on to all outlink nodes
            BehaviorNode result = base.GetFirstNodeByName(name);

            // A match from the base takes priority; otherwise outlinks are searched in insertion
            // order and the first hit found in any outlink's subtree is returned.
            if (result == null)
            {
                foreach (SwitchOutlink<T> outLink in _outLinks)
                {
                    result = outLink.LinkNode.GetFirstNodeByName(name);

                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return result;
        }
    }
}
