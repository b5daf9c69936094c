/*
 * Actor keeps a position and a facing direction, and runs a state machine whose per-state handlers
 * are found by reflection from the ActorState name. It can also hold an optional behavior node and
 * a physics link. RequestStateChange records a pending state. When the actor has an owning list,
 * the change waits until ProcessStateChange runs; otherwise it is applied at once. Applying a
 * change runs the old state's leave handler, binds and caches the new state's delegates, then runs
 * its enter handler. While updates are enabled, Update calls the current state's update handler
 * and then the behavior.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrivaLix.Sprite;

namespace PrivaLix.Actor
{
    public class Actor
    {
        /// <summary>
        /// Delegates bound to this instance for one state; any of them is null when the actual type
        /// has no method with the matching name.
        /// </summary>
        private struct ActorStateFuncs
        {
            public Action StateEnter;
            public Action<float> StateUpdate;
            public Action StateLeave;
        }

        private String _name;
        /// <summary>
        /// Equals _currentState when no change is outstanding; differs while a requested change
        /// waits to be applied.
        /// </summary>
        private ActorState _pendingState;
        private ActorState _currentState;
        private Vector2 _position;
        /// <summary>
        /// Each component is 1 or -1, starting at (1, 1), and is set only by the Position setter.
        /// </summary>
        private Vector2 _facing;
        private BehaviorNode _behavior;
        private Collision.PhysicsLink _physicsLink = null;
        private bool _updateEnabled;

        /// <summary>
        /// Filled lazily when a state is first entered, or ahead of time through CacheActorState.
        /// </summary>
        private Dictionary<ActorState, ActorStateFuncs> _cachedActorStateFuncs;
        /// <summary>
        /// Starts as the default struct with all delegates null, so Update and the first leave do
        /// nothing until a state has been entered.
        /// </summary>
        private ActorStateFuncs _currentStateFuncs;
        private ActorList _owningList;
        private bool _allowNonCachedStates;
        private bool _resetBehaviorOnListAdd;

        public Actor(String name)
        {
            _name = name;
            _pendingState = ActorState.None;
            _currentState = ActorState.None;
            _position = Vector2.Zero;
            _facing = Vector2.One;
            _updateEnabled = false;
            _cachedActorStateFuncs = new Dictionary<ActorState, ActorStateFuncs>(8);

            _allowNonCachedStates = false;
            _resetBehaviorOnListAdd = true;
        }

        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Whether this actor's update loop will be run or not
        /// </summary>
        public bool UpdateEnabled
        {
            get { return _updateEnabled; }
            set 
            {
                // Only a real change notifies the owning list; assigning the current value again
                // does nothing.
                if (_updateEnabled != value)
                {
                    _updateEnabled = value;

                    if (_owningList != null)
                    {
                        _owningList.InformOfUpdateEnableChange(this);
                    }
                }
            }
        }

        public ActorList OwningList
        {
            get { return _owningList; }
            set { _owningList = value; }
        }

        public ActorState CurrentState
        {
            get { return _currentState; }
            // Goes through RequestStateChange, so with an owning list the getter keeps returning
            // the old state until ProcessStateChange runs.
            set { RequestStateChange(value); }
        }

        //Behaviors
        public BehaviorNode Behavior
        {
            get { return _behavior; }
        }

        //Spacial definition
        public Vector2 Position
        {
            get { return _position; }
            set
            {
                // Facing follows the sign of the movement on each axis, and a zero delta keeps the
                // old value: moving from (10, 5) to (7, 5) gives delta (-3, 0), so X becomes -1
                // and Y stays as it was.
                Vector2 delta = value - _position;

                _facing.X = delta.X > 0 ? 1 : delta.X < 0 ? -1 : _facing.X;
                _facing.Y = delta.Y > 0 ? 1 : delta.Y < 0 ? -1 : _facing.Y;

                _position = value;

                // Called after _position is stored, so the hook already sees the new value.
                OnSetPosition(value);
            }
        }

        public float PositionX
        {
            get { return _position.X; }
            set
            {
                // Routed through Position so that facing and OnSetPosition update as for a full
                // move.
                Position = new Vector2(value, this.PositionY);
            }
        }

        public float PositionY
        {
            get { return _position.Y; }
            set
            {
                Position = new Vector2(PositionX, value);
            }
        }

        public Vector2 Facing
        {
            get { return _facing; }
        }

        public float FacingX
        {
            get { return Facing.X; }
        }

        public float FacingY
        {
            get { return Facing.Y; }
        }

        public Collision.PhysicsLink PhysicsLink
        {
            get { return _physicsLink; }
            set 
            {
                _physicsLink = value;
                // Runs on every assignment, including null.
                OnPhysicsLinkSet();
            }
        }

        //Behavior with regards to pending state and caching
        /// <summary>
        /// Whether this actor is allowed to update into a state that hasn't explicitly be cached or not. If false, trying to
        /// switch to states that haven't been cached will fail.
        /// </summary>
        public bool AllowNonCachedStates
        {
            get { return _allowNonCachedStates; }
            set { _allowNonCachedStates = value; }
        }

        public bool ResetBehaviorOnListAdd
        {
            get { return _resetBehaviorOnListAdd; }
            set { _resetBehaviorOnListAdd = value; }
        }

        public void RequestStateChange(ActorState newState)
        {
            // Accepted only when the state differs and no change is already pending, so the first
            // request wins: with current Idle, requesting Run sets pending to Run, and a request
            // for Jump before it is processed is dropped.
            if ((newState != _currentState) && (_pendingState == _currentState))
            {
                _pendingState = newState;

                //If actor is an object in an ActorList then inform it to put this actor in its pending state change list
                if (OwningList != null)
                {
                    // Only queued here; _currentState does not change until ProcessStateChange
                    // runs.
                    OwningList.AddPendingStateChangeActor(this);
                }
                else
                {
                    //Otherwise execute the state change on the spot
                    ProcessStateChange();
                }
            }
        }
        
        public void ProcessStateChange()
        {
            //Only proceed if actually trying to change state
            if (_currentState != _pendingState)
            {
                ExecuteStateChange(_pendingState);
            }
        }

        private void ExecuteStateChange(ActorState newState)
        {
            //Only proceed if actually trying to change state
            if (_currentState != newState)
            {
                //Run leaveState method for current state
                if(_currentStateFuncs.StateLeave != null)
                {
                    _currentStateFuncs.StateLeave();
                }

              
                //Since this is now _currentState
                SetupStateDelegates(newState);
                // Delegates are swapped before _currentState is set. The leave handler above
                // therefore ran while the old state was still current, and the enter handler below
                // sees the new one.
                _currentState = newState;


                //Run enterState method for new state

                if (_currentStateFuncs.StateEnter != null)
                {
                    _currentStateFuncs.StateEnter();
                }

            }
        }

        public void SetBehavior(BehaviorNode behaviorNode)
        {
            _behavior = behaviorNode;

            if (_behavior != null)
            {
                // A null node clears the behavior without any notification.
                behaviorNode.OnBehaviorSet(this);
            }
        }

        public virtual void Update(float deltaSeconds)
        {
            // Nothing runs while disabled. When enabled, the state handler gets deltaSeconds
            // before the behavior is applied.
            if (_updateEnabled)
            {
                //If an explicit state function exists, run it
                if (_currentStateFuncs.StateUpdate != null)
                {
                    _currentStateFuncs.StateUpdate.Invoke(deltaSeconds);
                }

                //If a behavior object is assigned, run it
                if (_behavior != null)
                {
                    _behavior.ApplyToActor(this);
                }
            }
        }

        public virtual void OnAddToActorList()
        {
            if (_behavior != null)
            {
                _behavior.OnAddToActorList();
            }
        }

        public virtual void OnRemoveFromActorList()
        {
            if (_behavior != null)
            {
                _behavior.OnRemoveFromActorList();
            }
        }

        protected virtual void OnSetPosition(Vector2 position) { }

        protected virtual void OnPhysicsLinkSet() { }

        public virtual float GetPhysicsLinkRotation()
        {
            return 0;
        }

        public virtual void OnContactBegin(String sensorName, object victimUserData) { }
        public virtual void OnContactEnd(String sensorName, object victimUserData) { }
        public virtual void OnCollision(Actor collider, Vector2 collisionNormal) { }



        private void SetupStateDelegates(ActorState value)
        {
            ActorStateFuncs cachedStateFuncs;

            // A state that is not yet cached is resolved by reflection and added to the cache
            // here.
            if (_cachedActorStateFuncs.TryGetValue(value, out cachedStateFuncs))
            {
                _currentStateFuncs = cachedStateFuncs;
            }
            else
            {
                _currentStateFuncs = FindAndCacheStateDelegates(value);
            }
        }

        private ActorStateFuncs FindAndCacheStateDelegates(ActorState value)
        {
            ActorStateFuncs stateFuncs;
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;

            // Methods are found by name, so for a StateName of Walk the handlers are
            // Update_Walk(float), EnterState_Walk() and LeaveState_Walk(). A method with that name
            // but another signature makes CreateDelegate throw.
            System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod("Update_" + value.StateName, flags);
            stateFuncs.StateUpdate = methodInfo != null ? (Action<float>)Delegate.CreateDelegate(typeof(Action<float>), this, methodInfo) : null;

            methodInfo = this.GetType().GetMethod("EnterState_" + value.StateName, flags);
            stateFuncs.StateEnter = methodInfo != null ? (Action)Delegate.CreateDelegate(typeof(Action), this, methodInfo) : null;

            methodInfo = this.GetType().GetMethod("LeaveState_" + value.StateName, flags);
            stateFuncs.StateLeave = methodInfo != null ? (Action)Delegate.CreateDelegate(typeof(Action), this, methodInfo) : null;

            // Dictionary.Add throws when the state is already cached, so caching the same state
            // twice, or after it has been entered, throws.
            _cachedActorStateFuncs.Add(value, stateFuncs);

            return stateFuncs;
        }

        public void CacheActorState(ActorState stateToCache)
        {
            // Resolves the handlers ahead of time so that the reflection cost is not paid on first
            // entry; the returned set is discarded.
            FindAndCacheStateDelegates(stateToCache);
        }
    }
}
