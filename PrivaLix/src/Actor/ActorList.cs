using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaLix.Actor
{
    /// <summary>
    /// Owns a set of actors and updates the subset with UpdateEnabled; additions and removals of
    /// updateable actors are queued and applied only at the start of Update, so lists never change
    /// while actors are being iterated.
    /// </summary>
    public class ActorList
    {
        List<Actor> _actorList;

        List<Actor> _updateableActorList;
        /// <summary>
        /// Small initial capacity because only the changes made between two updates are held here.
        /// </summary>
        List<Actor> _updateableActorAddList;
        List<Actor> _updateableActorRemoveList;

        List<Actor> _pendingStateChangeList;
        List<Actor> _pendingStateChangeListBeingProcessed;

        /// <summary>
        /// Constructor allocating specified initial memory up front
        /// </summary>
        /// <param name="initialCapacity"></param>
        public ActorList(int initialCapacity)
        {
            _actorList = new List<Actor>(initialCapacity);

            _updateableActorList = new List<Actor>(initialCapacity);
            _updateableActorAddList = new List<Actor>(2);
            _updateableActorRemoveList = new List<Actor>(2);

            _pendingStateChangeList = new List<Actor>(initialCapacity);
            // Sized to match the pending list because its whole content is moved here each update.
            _pendingStateChangeListBeingProcessed = new List<Actor>(_pendingStateChangeList.Capacity); // same capacity as other list
        }

        /// <summary>
        /// Number of actors in the list
        /// </summary>
        public int ActorCount { get { return _actorList.Count; } }

        /// <summary>
        /// Number of updatable actors in the list
        /// </summary>
        public int UpdatingActorCount { get { return _updateableActorList.Count + _updateableActorAddList.Count - _updateableActorRemoveList.Count; } }

        /// <summary>
        /// Add an actor to the list.
        /// Automatically removes the actor from its previous Owning List if it has one.
        /// </summary>
        /// <param name="actorToAdd"></param>
        public void AddActor(Actor actorToAdd)
        {
            if (!_actorList.Contains(actorToAdd))
            {
                // An actor belongs to at most one list; it is taken out of its previous list
                // before being claimed here.
                if (actorToAdd.OwningList != null)
                {
                    actorToAdd.OwningList.RemoveActor(actorToAdd);
                }

                actorToAdd.OwningList = this;

                _actorList.Add(actorToAdd);

                if (actorToAdd.UpdateEnabled)
                {
                    // Queued rather than added directly, so the actor is first updated on the next
                    // Update call.
                    _updateableActorAddList.Add(actorToAdd);
                }

                if (actorToAdd.ResetBehaviorOnListAdd && actorToAdd.Behavior != null)
                    actorToAdd.Behavior.Reset();

                actorToAdd.OnAddToActorList();
            }
        }

        /// <summary>
        /// Removes the given actor from the list.
        /// Updating of this actor continues until the end of the next
        /// ActorList::Update().
        /// </summary>
        /// <param name="actorToRemove"></param>
        public void RemoveActor(Actor actorToRemove)
        {
            if (_actorList.Contains(actorToRemove))
            {
                _actorList.Remove(actorToRemove);
                // Queued only for an updating actor; a disabled one was queued when it was disabled.
                if (actorToRemove.UpdateEnabled)
                    _updateableActorRemoveList.Add(actorToRemove);

                actorToRemove.OwningList = null;
                actorToRemove.OnRemoveFromActorList();
            }
        }

        /// <summary>
        /// Returns the first actor found with the given name.
        /// Will return null if none is found.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Actor GetActor(string name)
        {
            foreach (Actor actor in _actorList)
            {
                if (actor.Name == name)
                    return actor;
            }

            return null;
        }

        /// <summary>
        /// Returns all actors found in the list that match the given name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public void GetActors(string name, ref List<Actor> foundActors)
        {
            foundActors.Clear();

            foreach (Actor actor in _actorList)
            {
                if (actor.Name == name)
                    foundActors.Add(actor);
            }
        }

        /// <summary>
        /// Add/remove updatable actors from their respective lists to be updated
        /// </summary>
        /// <param name="deltaSeconds"></param>
        public void Update(float deltaSeconds)
        {
            // move addition actors to main updateable list
            foreach (Actor actor in _updateableActorAddList)
                _updateableActorList.Add(actor);

            // Additions are applied before removals, so an actor added and removed within one
            // frame ends up not updating.
            _updateableActorAddList.Clear();

            // remove removal actors from main updateable list
            foreach (Actor actor in _updateableActorRemoveList)
                _updateableActorList.Remove(actor);

            _updateableActorRemoveList.Clear();

            // updateable actor list updates
            foreach (Actor actor in _updateableActorList)
            {
                // Actors must not change this list directly here; enable changes go through the
                // queues via InformOfUpdateEnableChange.
                actor.Update(deltaSeconds);
            }

            // update state change lists

            // move state change lists to the being processed list
            // ... may add to the main list and want to avoid infinite loop scenarios
            foreach (Actor actor in _pendingStateChangeList)
                _pendingStateChangeListBeingProcessed.Add(actor);

            _pendingStateChangeList.Clear();

            // process actors being processed
            foreach (Actor actorWithStateChange in _pendingStateChangeListBeingProcessed)
                actorWithStateChange.ProcessStateChange();

            // clear the list being processes since we're done
            _pendingStateChangeListBeingProcessed.Clear();
        }

        public void InformOfUpdateEnableChange(Actor changedActor)
        {
            if (changedActor.UpdateEnabled)
            {
                // An actor disabled and enabled again before an update only leaves the removal
                // queue; it is queued for addition only when it is not updating yet.
                if (!_updateableActorRemoveList.Remove(changedActor) && !_updateableActorList.Contains(changedActor))
                    _updateableActorAddList.Add(changedActor);
            }
            else
            {
                _updateableActorRemoveList.Add(changedActor);
            }
        }

        public void AddPendingStateChangeActor(Actor actor)
        {
            _pendingStateChangeList.Add(actor);
        }

    }
}
