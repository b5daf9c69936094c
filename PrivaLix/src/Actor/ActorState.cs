/*
 * Wraps a state name that is upper-cased on every write, so two states compare equal whenever
 * their names match ignoring case, which lets it serve as a dictionary key.
 */
using System;

namespace PrivaLix.Actor
{
    public struct ActorState : IEquatable<ActorState>
    {
        static public ActorState None = new ActorState("NONE");

        private string _stateName;

        /// <summary>
        /// stateName must not be null, since ToUpperInvariant is called on it; "idle" and "Idle"
        /// both store "IDLE".
        /// </summary>
        public ActorState(string stateName)
        {
            _stateName = stateName.ToUpperInvariant();
        }

        public string StateName { get { return _stateName;} set { _stateName = value.ToUpperInvariant(); } }

        // overrides/operators
        public override bool Equals(object obj)
        {
            return obj is ActorState && Equals((ActorState)obj);
        }
        public bool Equals(ActorState p)
        {
            return this._stateName == p._stateName;
        }
        public override int GetHashCode()
        {
            return _stateName.GetHashCode();
        }
        public static bool operator ==(ActorState lhs, ActorState rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(ActorState lhs, ActorState rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}
