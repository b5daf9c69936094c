/*
 * A menu entry that pairs a string payload with the actor that displays it, with empty virtual
 * hooks for being selected, unselected and chosen that subclasses can override.
 */
using PrivaLix.Actor;

namespace PrivaLix.Menu
{
    public class MenuItem
    {
        protected string _payload;
        protected Actor.Actor _displayActor;
        public string Payload { get { return _payload; } }
        public Actor.Actor DisplayActor { get { return _displayActor; } }

        public MenuItem(string payload, Actor.Actor displayActor)
        {
            _payload = payload;
            _displayActor = displayActor;
        }

        public virtual void OnSelected() { }
        public virtual void OnUnselected() { }
        public virtual void OnChosen() { }
    }
}
