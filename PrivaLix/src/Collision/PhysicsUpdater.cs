/*
 * Engine-neutral physics base that buffers contact and collision events from a backend and hands
 * them to actors once per frame. Update calls the backend's StartUpdate, then delivers the
 * buffered contact starts, contact ends and collisions, in that order. It then clears those
 * buffers, updates every registered PhysicsLink, and finally calls OnUpdate. Subclasses fill the
 * three protected lists, and they create and destroy bodies from sprite data.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrivaLix.Sprite;
using PrivaLix.Actor;
using Microsoft.Xna.Framework.Graphics;

namespace PrivaLix.Collision
{
    /// <summary>
    /// A sensor touching something: the sensor's owner, the sensor's name, and the user data of the
    /// other fixture, which may be null.
    /// </summary>
    public struct ContactStartInfo
    {
        public Actor.Actor OwningActor;
        public string SensorName;
        public object VictimUserData;

        public ContactStartInfo(Actor.Actor owningActor, string sensorName, object victimUserData)
        {
            OwningActor = owningActor;
            SensorName = sensorName;
            VictimUserData = victimUserData;
        }
    }

    public struct ContactEndInfo
    {
        public Actor.Actor OwningActor;
        public string SensorName;
        public object VictimUserData;

        public ContactEndInfo(Actor.Actor owningActor, string sensorName, object victimUserData)
        {
            OwningActor = owningActor;
            SensorName = sensorName;
            VictimUserData = victimUserData;
        }
    }

    /// <summary>
    /// Collidee is the actor that receives the callback; Collider is the other one and may be null.
    /// </summary>
    public struct CollisionInfo
    {
        public Actor.Actor Collidee;
        public Actor.Actor Collider;
        public Vector2 CollisionNormal;

        public CollisionInfo(Actor.Actor collidee, Actor.Actor collider, Vector2 collisionNormal)
        {
            Collidee = collidee;
            Collider = collider;
            CollisionNormal = collisionNormal;
        }
    }

    /// <summary>
    /// Handle to a backend body. It keeps the updater that made it so subclasses can send requests
    /// back to it.
    /// </summary>
    public abstract class PhysicsBody
    {
        protected PhysicsUpdater _owningUpdater;

        public PhysicsBody(PhysicsUpdater owningUpdater)
        {
            _owningUpdater = owningUpdater;
        }

        public abstract void SetActive(bool bActive);
    }

    public abstract class PhysicsUpdater
    {
        private List<PhysicsLink> _registeredLinks;

        public int RegisteredLinkCount { get { return _registeredLinks.Count; } }

        //Buffered output from collision queries
        protected List<ContactStartInfo> _contactStarts;
        protected List<ContactEndInfo> _contactEnds;
        protected List<CollisionInfo> _collisions;

        public PhysicsUpdater()
        {
            _registeredLinks = new List<PhysicsLink>(16);
            _collisions = new List<CollisionInfo>(16);
            _contactStarts = new List<ContactStartInfo>(16);
            _contactEnds = new List<ContactEndInfo>(16);
        }

        public void RegisterPhysicsLink(PhysicsLink link)
        {
            // Registering the same link twice has no effect, so each link is updated once per
            // frame.
            if (!_registeredLinks.Contains(link))
            {
                _registeredLinks.Add(link);
            }
        }

        public void UnregisterPhysicsLink(PhysicsLink link)
        {
            _registeredLinks.Remove(link);
        }

        public void Update(float deltaSeconds)
        {
            // Runs before the buffers are read. In the Box2D subclass this waits for the previous
            // step to finish, so no contact callback is still writing to the lists.
            StartUpdate(deltaSeconds);
            
            // Handlers run while the lists are being iterated, in the order starts, ends,
            // collisions.
            foreach (ContactStartInfo contactStart in _contactStarts) { contactStart.OwningActor.OnContactBegin(contactStart.SensorName, contactStart.VictimUserData); }
            foreach (ContactEndInfo contactEnd in _contactEnds) { contactEnd.OwningActor.OnContactEnd(contactEnd.SensorName, contactEnd.VictimUserData); }
            foreach (CollisionInfo collision in _collisions) { collision.Collidee.OnCollision(collision.Collider, collision.CollisionNormal); }

            // Clearing after delivery means each event reaches its actor exactly once.
            _contactStarts.Clear();
            _contactEnds.Clear();
            _collisions.Clear();

            foreach (PhysicsLink link in _registeredLinks)
            {
                link.Update();
            }

            // Runs last, after the buffers are empty. In the Box2D subclass this starts the next
            // step, whose callbacks refill the lists.
            OnUpdate(deltaSeconds);
        }

        protected abstract void StartUpdate(float deltaSeconds);
        protected abstract void OnUpdate(float deltaSeconds);

        public abstract PhysicsBody CreateBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale);

        public abstract void DestroyBody(PhysicsBody bodyToDestroy);
    }
}
