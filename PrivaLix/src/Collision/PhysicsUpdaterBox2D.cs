/*
 * Box2D backend that steps the world on a background thread while the main thread finishes its
 * frame. Two AutoResetEvents pass the world back and forth. StartUpdate waits for the last step
 * and applies queued body activation changes; the base then delivers the events Box2D's contact
 * callbacks buffered during that step; OnUpdate records the frame's delta and releases the thread
 * for the next step. Creating or destroying bodies and setting debug draw lock the world, so they
 * wait out a running step. Sensors are recognised by a PhysicsSensorLink in a fixture's user data,
 * and actors by a body's user data.
 */
using System.Collections.Generic;

using Box2D.XNA;
using Microsoft.Xna.Framework;

using PrivaLix.Sprite;
using PrivaLix.Actor;
using System.Threading;
using System.Diagnostics;

namespace PrivaLix.Collision
{
    /// <summary>
    /// Wraps one fixture; the Box2D body is reached through it.
    /// </summary>
    public class PhysicsBodyBox2D : PhysicsBody
    {        
        private Fixture _fixture;

        public PhysicsBodyBox2D(PhysicsUpdaterBox2D owningUpdater, Fixture box2DFixture)
            : base(owningUpdater)
        {
            _fixture = box2DFixture;
        }

        /// <summary>
        /// Queues the change rather than touching the body now; StartUpdate applies it once the
        /// background step has finished.
        /// </summary>
        public override void SetActive(bool bActive)
        {
            if (bActive)
            {
                ((PhysicsUpdaterBox2D)_owningUpdater).ActivateBody(this);
            }
            else
            {
                ((PhysicsUpdaterBox2D)_owningUpdater).DeactivateBody(this);
            }   
        }

        public Body GetBox2DBody()
        {
            return _fixture.GetBody();
        }
    }

    /// <summary>
    /// One pending change of a body's active state. Requests run in the order they were queued, so
    /// if a body is queued twice the later request wins.
    /// </summary>
    struct PhysicsBodyActivationRequest
    {
        PhysicsBodyBox2D TargetBody;
        bool ShouldActivate;

        public PhysicsBodyActivationRequest(PhysicsBodyBox2D targetBody, bool shouldActivate)
        {
            TargetBody = targetBody;
            ShouldActivate = shouldActivate;
        }

        public void Execute()
        {
            TargetBody.GetBox2DBody().SetActive(ShouldActivate);
        }
    }

    public class PhysicsUpdaterBox2D : PhysicsUpdater, IContactListener
    {
        System.Threading.Thread _updateThread;
        AutoResetEvent _updateStart;
        AutoResetEvent _updateFinish;
        /// <summary>
        /// Written by the main thread in OnUpdate before _updateStart is set, and read by the
        /// background thread only after it wakes on that event.
        /// </summary>
        float _currentDeltaSeconds;

        // Box 2D object for holding all physics simulation entities.
        // The World is not thread-safe, and asserts if accessed from multiple threads
        // simultaneously.
        World _world;

        public delegate void ConfigureFixtureDelegate(Fixture createdFixture);
        ConfigureFixtureDelegate _configureFixtureDelegate;
        
        /// <summary>
        /// Filled by ActivateBody and DeactivateBody, then applied and emptied in StartUpdate.
        /// </summary>
        List<PhysicsBodyActivationRequest> _bodyActivationRequests;

        public World World { get { return _world; } }

        public PhysicsUpdaterBox2D(World world)
            : base()
        {
            _world = world;
            // Box2D calls the contact callbacks below from inside Step, so they run on the
            // background thread and fill the base class's buffers there.
            _world.ContactListener = this;
            _bodyActivationRequests = new List<PhysicsBodyActivationRequest>(64);

            //nothing to start initially!
            _updateStart = new AutoResetEvent(false);

            //claim the physics for initialize
            _updateFinish = new AutoResetEvent(true);

            // The thread parks at once on _updateStart. As a background thread, it does not keep
            // the process alive.
            _updateThread = new System.Threading.Thread(BackgroundThreadUpdate);
            _updateThread.IsBackground = true;
            _updateThread.Start();
        }

        public void ActivateBody(PhysicsBodyBox2D physicsBody)
        {
            _bodyActivationRequests.Add(new PhysicsBodyActivationRequest(physicsBody, true));
        }

        public void DeactivateBody(PhysicsBodyBox2D physicsBody)
        {
            _bodyActivationRequests.Add(new PhysicsBodyActivationRequest(physicsBody, false));
        }

        protected override void StartUpdate(float deltaSeconds)
        {
            //first, the updater must wait for the simulation to finish
            _updateFinish.WaitOne();

            // Process body activation requests while processing is paused
            for (int i = 0; i < _bodyActivationRequests.Count; i++)
            {
                // The background thread is now blocked waiting on _updateStart, so changing body
                // state cannot overlap a step.
                _bodyActivationRequests[i].Execute();
            }
            _bodyActivationRequests.Clear();
        }

        protected override void OnUpdate(float deltaSeconds)
        {
            // Must be stored before Set so the woken thread steps by this frame's delta.
            _currentDeltaSeconds = deltaSeconds;

            //release the physics for execution
            _updateStart.Set();
        }

        void BackgroundThreadUpdate()
        {
            while (true)
            {
                // Takes the same lock that lock(_world) uses elsewhere in this class, so body
                // creation, destruction and debug-draw changes wait until the step is done.
                _updateStart.WaitOne();
                Monitor.Enter(_world);

                try
                {
                    // Update the simulation.
                    _world.Step(_currentDeltaSeconds, 10, 8);
                }
                finally
                {
                    Monitor.Exit(_world);
                }

                // Signalled after the lock is released; the next StartUpdate returns, and the
                // events buffered during the step become safe to read.
                _updateFinish.Set();
            }
        }

        #region IContactListener Implementation
        /// <summary>
        /// Either fixture, or both, can be a sensor, and each sensor side adds its own entry naming
        /// the other fixture's user data.
        /// </summary>
        public void BeginContact(Contact contact)
        {
            if (contact.GetFixtureA().GetUserData() != null && contact.GetFixtureA().GetUserData() is PhysicsSensorLink)
            {
                PhysicsSensorLink link = (PhysicsSensorLink)contact.GetFixtureA().GetUserData();

                _contactStarts.Add(new ContactStartInfo(link.Owner, link.LinkName, contact.GetFixtureB().GetUserData()));
            }

            if (contact.GetFixtureB().GetUserData() != null && contact.GetFixtureB().GetUserData() is PhysicsSensorLink)
            {
                PhysicsSensorLink link = (PhysicsSensorLink)contact.GetFixtureB().GetUserData();

                _contactStarts.Add(new ContactStartInfo(link.Owner, link.LinkName, contact.GetFixtureA().GetUserData()));
            }
        }

        public void EndContact(Contact contact)
        {
            // Mirrors BeginContact, so each sensor side that recorded a start also records an end.
            if (contact.GetFixtureA().GetUserData() != null && contact.GetFixtureA().GetUserData() is PhysicsSensorLink)
            {
                PhysicsSensorLink link = (PhysicsSensorLink)contact.GetFixtureA().GetUserData();

                _contactEnds.Add(new ContactEndInfo(link.Owner, link.LinkName, contact.GetFixtureB().GetUserData()));
            }

            if (contact.GetFixtureB().GetUserData() != null && contact.GetFixtureB().GetUserData() is PhysicsSensorLink)
            {
                PhysicsSensorLink link = (PhysicsSensorLink)contact.GetFixtureB().GetUserData();

                _contactEnds.Add(new ContactEndInfo(link.Owner, link.LinkName, contact.GetFixtureA().GetUserData()));
            }
        }

        /// <summary>
        /// Runs for every touching contact on every step, so an actor gets a collision event each
        /// step while contact lasts. Body user data is cast to Actor, and a body whose user data is
        /// another type makes this cast throw.
        /// </summary>
        public void PreSolve(Contact contact, ref Manifold oldManifold)
        {
            Actor.Actor actor1 = (Actor.Actor)contact.GetFixtureA().GetBody().GetUserData();
            Actor.Actor actor2 = (Actor.Actor)contact.GetFixtureB().GetBody().GetUserData();

            WorldManifold worldManifold;
            contact.GetWorldManifold(out worldManifold);

            Vector2 normal = worldManifold._normal;

            if (contact.IsTouching())
            {
                if (actor1 != null)
                {
                    // Box2D's world normal points from fixture A to fixture B, so actor1 gets it
                    // as is, and actor2 gets it negated below. Each normal then points from the
                    // collidee toward the collider. A null actor is skipped as collidee but can
                    // still be passed as collider.
                    _collisions.Add(new CollisionInfo(actor1, actor2, normal));
                }

                if (actor2 != null)
                {
                    _collisions.Add(new CollisionInfo(actor2, actor1, -normal));
                }
            }
                   
        }

        public void PostSolve(Contact contact, ref ContactImpulse impulse)
        {
        }
        #endregion

        /// <summary>
        /// Defaults to a static box with no fixture configuration.
        /// </summary>
        public override PhysicsBody CreateBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale)
        {
            return CreateBodyFromSprite(spriteData, bodyOffset, bodyScale, BodyType.Static, null);
        }

        /// <summary>
        /// Box size is sprite size times sprite scale times bodyScale: 32×16 with scale 2×1 and
        /// bodyScale 0.5×1 gives 32×16 before the physics conversion. SetAsBox then gets half of
        /// each side.
        /// </summary>
        public PhysicsBody CreateBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale, BodyType bodyType, ConfigureFixtureDelegate configureFixtureDelegate)
        {
            //First, we need to get a size
            Vector2 size = new Vector2(spriteData.Size.X * spriteData.Scale.X * bodyScale.X, spriteData.Size.Y * spriteData.Scale.Y * bodyScale.Y);

            //Then create  shape for it, which must have its size in meters
            PolygonShape shape = new PolygonShape();

            //Size is guaranteed to not be null because it's a required object.
            Vector2 worldSize = PhysicsToWorld.ConvertToPhysicsAbsolute(size);
            shape.SetAsBox(worldSize.X * 0.5f, worldSize.Y * 0.5f); //Box is measured from center, so halve the size to get the right dimensions.

            // The delegate reaches the private overload through a field and is cleared afterwards,
            // so a later call made without one does not reuse it.
            _configureFixtureDelegate = configureFixtureDelegate;
            PhysicsBody body = CreateBodyFromSprite(shape, spriteData, bodyOffset, bodyScale, bodyType);
            _configureFixtureDelegate = null;

            return body;
        }

        /// <summary>
        /// Makes the body and hands back its fixture, for actors that set its filter and keep it.
        /// </summary>
        public Fixture CreateBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale, BodyType bodyType)
        {
            Fixture fixture = null;
            // The lambda runs inside the private overload, under the world lock and before it
            // returns, so fixture is already assigned when it is returned.
            CreateBodyFromSprite(spriteData, bodyOffset, bodyScale, bodyType, createdFixture => fixture = createdFixture);
            return fixture;
        }

        public Fixture CreateCircularBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale, BodyType bodyType)
        {
            Fixture fixture = null;
            CreateCircularBodyFromSprite(spriteData, bodyOffset, bodyScale, bodyType, createdFixture => fixture = createdFixture);
            return fixture;
        }

        public PhysicsBody CreateCircularBodyFromSprite(SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale, BodyType bodyType, ConfigureFixtureDelegate configureFixtureDelegate)
        {
            //First, we need to get a size
            Vector2 size = new Vector2(spriteData.Size.X * spriteData.Scale.X * bodyScale.X, spriteData.Size.Y * spriteData.Scale.Y * bodyScale.Y);

            //Now create a shape for it, which must have its size in meters
            Vector2 worldSize = PhysicsToWorld.ConvertToPhysicsAbsolute(size);

            // Determine radius from the diagonal length of the target sprite area, which is probably the most 
            // intuitive way of ensuring the circle will touch every corner of the box.
            CircleShape shape = new CircleShape();
            // Half the diagonal: a 3×4 box in physics units has a diagonal of 5, giving radius
            // 2.5, so the circle reaches all four corners.
            shape._radius = worldSize.Length() / 2;

            _configureFixtureDelegate = configureFixtureDelegate;
            PhysicsBody body = CreateBodyFromSprite(shape, spriteData, bodyOffset, bodyScale, bodyType);
            _configureFixtureDelegate = null;

            return body;
        }

        private PhysicsBody CreateBodyFromSprite(Shape shape, SpriteRenderingData spriteData, Vector2 bodyOffset, Vector2 bodyScale, BodyType bodyType)
        {
            Fixture fixture = null;

            // The sprite position plus the offset, converted to physics units for the body's
            // starting position.
            Vector2 pos = spriteData.Position + bodyOffset;

            BodyDef bodyDef = new BodyDef();
            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = shape;
            fixtureDef.density = 1.0f;
            fixtureDef.restitution = 0.1f; //basically, just make everything slimy
            

            bodyDef.type = bodyType;
            bodyDef.position = PhysicsToWorld.ConvertToPhysics(pos);

            
            Body body;
            // Held so creating the body cannot overlap a Step on the background thread. The
            // configure delegate also runs inside the lock.
            lock (_world)
            {
                // Bodies have been moved to the global Box2D world.
                body = _world.CreateBody(bodyDef);
                fixture = body.CreateFixture(fixtureDef);

                // If any additional configuration needs to be done with the fixture, let it be exposed here
                if (_configureFixtureDelegate != null)
                {
                    _configureFixtureDelegate(fixture);
                }
            }

            // The wrapper holds the fixture. Body and fixture user data are left to the configure
            // delegate or to the caller.
            return new PhysicsBodyBox2D(this, fixture);
        }

        public override void DestroyBody(PhysicsBody bodyToDestroy)
        {
            PhysicsBodyBox2D target = (PhysicsBodyBox2D)bodyToDestroy;

            // Destroys the body right away, under the lock, instead of queuing it like activation
            // changes.
            lock (_world)
            {
                _world.DestroyBody(target.GetBox2DBody());
            }
        }

        // Called from main thread, needs to support multi-thread protection
        public void SetDebugDraw(DebugDraw debugDraw)
        {
            lock (_world)
            {
                _world.DebugDraw = debugDraw;
            }
        }
    }
}
