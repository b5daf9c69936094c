/*
 * Routes behavior to one of three child nodes by comparing a value of type T against a stored
 * pivot: less-than, equal-to or greater-than. ChooseTargetNode turns the comparison result into a
 * child, and subclasses supply only CompareToPivot, as the float version does. Reset,
 * OnAddToActorList, OnRemoveFromActorList and OnBehaviorSet run the base first and then each
 * non-null child, while sequence instantiation and updater unregistration visit the children first
 * and the base last. Any child may be left null.
 */
namespace PrivaLix.Actor
{
    public abstract class BranchOnPropertyNode<T> : BranchOnPropertyNodeBase<T>
    {
        protected T _pivotValue;

        protected BehaviorNode _lessThanNode;
        protected BehaviorNode _equalToNode;
        protected BehaviorNode _greaterThanNode;

        /// <summary>
        /// Must return exactly 1, -1 or 0; ChooseTargetNode maps only those three values, and any
        /// other result yields a null next node.
        /// </summary>
        abstract protected int CompareToPivot(T actorValue, T pivotValue);

        public BranchOnPropertyNode()
        {
        }

        //---------------------------------------------------------
        // Properties
        //---------------------------------------------------------
        public T PivotValue { get { return _pivotValue; } set{ _pivotValue = value; } }

        public BehaviorNode LessThan { get { return _lessThanNode; } set { _lessThanNode = value; } }
        public BehaviorNode EqualTo { get { return _equalToNode; } set { _equalToNode = value; } }
        public BehaviorNode GreaterThan { get { return _greaterThanNode; } set { _greaterThanNode = value; } }

        //---------------------------------------------------------
        public override void Reset()
        {
            // The base is reset first, then each existing child, so resetting this node resets
            // every branch beneath it.
            base.Reset();

            if (_lessThanNode != null)
            {
                _lessThanNode.Reset();
            }
            if (_equalToNode != null)
            {
                _equalToNode.Reset();
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.Reset();
            }
        }

        /// <summary>
        /// Registration with the actor list is forwarded to each non-null child after the base, so
        /// nested nodes see the same add and remove events.
        /// </summary>
        public override void OnAddToActorList()
        {
            base.OnAddToActorList();

            if (_lessThanNode != null)
            {
                _lessThanNode.OnAddToActorList();
            }
            if (_equalToNode != null)
            {
                _equalToNode.OnAddToActorList();
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.OnAddToActorList();
            }
        }

        public override void OnRemoveFromActorList()
        {
            base.OnRemoveFromActorList();

            if (_lessThanNode != null)
            {
                _lessThanNode.OnRemoveFromActorList();
            }
            if (_equalToNode != null)
            {
                _equalToNode.OnRemoveFromActorList();
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.OnRemoveFromActorList();
            }
        }


        /// <summary>
        /// Passes the same target actor down to every non-null child, so all three branches are
        /// bound to it and not only the one that ends up chosen.
        /// </summary>
        public override void OnBehaviorSet(Actor targetActor)
        {
            base.OnBehaviorSet(targetActor);

            if (_lessThanNode != null)
            {
                _lessThanNode.OnBehaviorSet(targetActor);
            }
            if (_equalToNode != null)
            {
                _equalToNode.OnBehaviorSet(targetActor);
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.OnBehaviorSet(targetActor);
            }
        }

        /// <summary>
        /// Maps the comparison to a child: value 3.5 against pivot 2 gives 1 and selects
        /// GreaterThan; a null child for that outcome is returned as null.
        /// </summary>
        protected override BehaviorNode ChooseTargetNode(T matchValue)
        {
            int matchCompare = CompareToPivot(matchValue, _pivotValue);

            BehaviorNode nextNode = null;

            switch (matchCompare)
            {
                case (1):
                {
                    nextNode = _greaterThanNode;
                    break;
                }
                case (-1):
                {
                    nextNode = _lessThanNode;
                    break;
                }
                case (0):
                {
                    nextNode = _equalToNode;
                    break;
                }
            }

            return nextNode;
        }

        //------------------------------------------------------
        public override void InstantiateSequencesFromAssetLinks(Actor owningActor, PrivaLix.Animation.SequenceUpdater sequenceUpdater, PrivaLix.Asset.AssetPackage sourcePackage)
        {
            // Children instantiate their sequences before the base does, using the same actor,
            // updater and package.
            if (_lessThanNode != null)
            {
                _lessThanNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
            }
            if (_equalToNode != null)
            {
                _equalToNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
            }

            base.InstantiateSequencesFromAssetLinks(owningActor, sequenceUpdater, sourcePackage);
        }

        /// <summary>
        /// Mirrors InstantiateSequencesFromAssetLinks: children unregister from the updater first,
        /// then the base.
        /// </summary>
        public override void UnregisterNodesFromUpdater(PrivaLix.Animation.SequenceUpdater sequenceUpdater)
        {
            if (_lessThanNode != null)
            {
                _lessThanNode.UnregisterNodesFromUpdater(sequenceUpdater);
            }
            if (_equalToNode != null)
            {
                _equalToNode.UnregisterNodesFromUpdater(sequenceUpdater);
            }
            if (_greaterThanNode != null)
            {
                _greaterThanNode.UnregisterNodesFromUpdater(sequenceUpdater);
            }

            base.UnregisterNodesFromUpdater(sequenceUpdater);
        }

        //-------------------------------------------------------------------
        public override BehaviorNode GetFirstNodeByName(string name)
        {
            // Searches depth first: the base result wins, then the LessThan subtree, then EqualTo,
            // then GreaterThan; the first non-null match stops the search, so a name repeated in
            // two branches returns the node from the earlier branch in that order.
            BehaviorNode foundNode = base.GetFirstNodeByName(name);

            if (foundNode == null)
            {
                if (_lessThanNode != null)
                {
                    foundNode = _lessThanNode.GetFirstNodeByName(name);
                }
                if (foundNode == null && _equalToNode != null)
                {
                    foundNode = _equalToNode.GetFirstNodeByName(name);
                }
                if (foundNode == null && _greaterThanNode != null)
                {
                    foundNode = _greaterThanNode.GetFirstNodeByName(name);
                }
            }

            return foundNode;
        }
    }

    //-----------------------------------------------
    // Float Branch Node
    public class BranchOnPropertyNodeFloat : BranchOnPropertyNode<float>
    {
        /// <summary>
        /// NaN compares neither greater nor less, so a NaN on either side returns 0 and takes the
        /// EqualTo branch, just as 2.0 against 2.0 does.
        /// </summary>
        protected override int CompareToPivot(float actorValue, float pivotValue)
        {
            if (actorValue > pivotValue)
            {
                return 1;
            }
            if (actorValue < pivotValue)
            {
                return -1;
            }

            return 0;
        }
	}
}
