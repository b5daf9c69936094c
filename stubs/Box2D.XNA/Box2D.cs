// Stand-in for Box2D.XNA, which no package registry serves. It is a small collision detector with
// only the members the game calls: circle and box shapes placed by their body's position and angle,
// Box2D's filter rule, and contact callbacks raised by Step. It moves no body: the game's actors
// place every body themselves.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType { Static, Kinematic, Dynamic }

    public struct Filter
    {
        public ushort categoryBits;
        public ushort maskBits;
        public short groupIndex;
    }

    public abstract class Shape { }

    public class CircleShape : Shape
    {
        public float _radius;
    }

    public class PolygonShape : Shape
    {
        internal Vector2 _halfExtents;

        public void SetAsBox(float hx, float hy)
        {
            // Only the half extents are kept here, unlike Box2D, which builds the box's four
            // vertices and normals; Collide treats every shape that is not a circle as such a box.
            _halfExtents = new Vector2(hx, hy);
        }
    }

    public class BodyDef
    {
        public BodyType type;
        public Vector2 position;
    }

    public class FixtureDef
    {
        public Shape shape;
        public float density;
        public float restitution;
    }

    public struct Manifold { }

    public struct ContactImpulse { }

    public struct WorldManifold
    {
        /// <summary>Points from fixture A to fixture B.</summary>
        public Vector2 _normal;
    }

    public interface IContactListener
    {
        void BeginContact(Contact contact);
        void EndContact(Contact contact);
        void PreSolve(Contact contact, ref Manifold oldManifold);
        void PostSolve(Contact contact, ref ContactImpulse impulse);
    }

    public abstract class DebugDraw { }

    public class Fixture
    {
        private Body _body;
        internal Shape _shape;
        private Filter _filter;
        private object _userData;

        internal Fixture(Body body, FixtureDef def)
        {
            _body = body;
            _shape = def.shape;
            _filter.categoryBits = 0x0001;
            _filter.maskBits = 0xFFFF;
        }

        public Body GetBody() { return _body; }
        public object GetUserData() { return _userData; }
        public void GetFilterData(out Filter filter) { filter = _filter; }
        public void SetFilterData(ref Filter filter) { _filter = filter; }

        /// <summary>
        /// Box2D's rule: a shared non-zero group index decides alone (positive always collides,
        /// negative never); otherwise each fixture's mask must take the other's category.
        /// </summary>
        internal static bool ShouldCollide(Fixture a, Fixture b)
        {
            if (a._filter.groupIndex == b._filter.groupIndex && a._filter.groupIndex != 0)
            {
                return a._filter.groupIndex > 0;
            }
            return (a._filter.maskBits & b._filter.categoryBits) != 0 && (a._filter.categoryBits & b._filter.maskBits) != 0;
        }
    }

    public class Body
    {
        internal World _world;
        internal BodyType _type;
        internal List<Fixture> _fixtures = new List<Fixture>();
        internal bool _active = true;
        private Vector2 _position;
        private float _angle;
        private object _userData;

        internal Body(World world, BodyDef def)
        {
            _world = world;
            _type = def.type;
            _position = def.position;
        }

        public Vector2 Position { get { return _position; } }

        /// <summary>
        /// Density and restitution from the def are not kept here, unlike Box2D, where the fixture
        /// stores them and density feeds the body's mass.
        /// </summary>
        public Fixture CreateFixture(FixtureDef def)
        {
            Fixture fixture = new Fixture(this, def);
            _fixtures.Add(fixture);
            return fixture;
        }

        public void SetActive(bool flag) { _active = flag; }
        /// <summary>
        /// SetAwake does nothing here, unlike Box2D, where it wakes a body or lets it sleep.
        /// </summary>
        public void SetAwake(bool flag) { }
        /// <summary>
        /// SetBullet does nothing here, unlike Box2D, where a bullet body gets continuous collision
        /// against other dynamic bodies.
        /// </summary>
        public void SetBullet(bool flag) { }
        public void SetUserData(object data) { _userData = data; }
        public object GetUserData() { return _userData; }

        public void SetTransformIgnoreContacts(Vector2 position, float angle)
        {
            _position = position;
            _angle = angle;
        }

        internal Vector2 GetWorldPoint(Vector2 localPoint)
        {
            float c = (float)Math.Cos(_angle), s = (float)Math.Sin(_angle);
            return _position + new Vector2(c * localPoint.X - s * localPoint.Y, s * localPoint.X + c * localPoint.Y);
        }

        internal Vector2 GetWorldVector(Vector2 localVector)
        {
            return GetWorldPoint(localVector) - _position;
        }
    }

    public class Contact
    {
        private Fixture _fixtureA;
        private Fixture _fixtureB;
        internal Vector2 _normal;
        internal bool _touching;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            _fixtureA = fixtureA;
            _fixtureB = fixtureB;
        }

        public Fixture GetFixtureA() { return _fixtureA; }
        public Fixture GetFixtureB() { return _fixtureB; }
        public bool IsTouching() { return _touching; }

        public void GetWorldManifold(out WorldManifold worldManifold)
        {
            worldManifold._normal = _normal;
        }
    }

    public class World
    {
        private List<Body> _bodies = new List<Body>();
        private Dictionary<Tuple<Fixture, Fixture>, Contact> _contacts = new Dictionary<Tuple<Fixture, Fixture>, Contact>();

        /// <summary>
        /// Gravity and doSleep are ignored here, unlike Box2D, where gravity accelerates dynamic
        /// bodies each step.
        /// </summary>
        public World(Vector2 gravity, bool doSleep) { }

        public IContactListener ContactListener { get; set; }
        public DebugDraw DebugDraw { get; set; }

        public Body CreateBody(BodyDef def)
        {
            lock (this)
            {
                Body body = new Body(this, def);
                _bodies.Add(body);
                return body;
            }
        }

        public void DestroyBody(Body body)
        {
            lock (this)
            {
                _bodies.Remove(body);
                // The removed body's contacts end only at the next Step here, while Box2D's
                // DestroyBody ends them at once and calls EndContact for those that touch.
                body._active = false;
            }
        }

        /// <summary>
        /// Finds the touching fixture pairs of the active bodies: a new pair begins a contact, every
        /// touching pair is pre-solved, and a pair that no longer touches (or whose body is gone or
        /// inactive) ends its contact.
        /// </summary>
        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            // dt and the iteration counts are ignored here: unlike Box2D's Step, no body is moved
            // or solved, and PostSolve is never called.
            lock (this)
            {
                Dictionary<Tuple<Fixture, Fixture>, Contact> touching = new Dictionary<Tuple<Fixture, Fixture>, Contact>();
                for (int i = 0; i < _bodies.Count; i++)
                {
                    for (int j = i + 1; j < _bodies.Count; j++)
                    {
                        Body bodyA = _bodies[i], bodyB = _bodies[j];
                        // As in Box2D, only a pair with a dynamic body can touch.
                        if (!bodyA._active || !bodyB._active || (bodyA._type != BodyType.Dynamic && bodyB._type != BodyType.Dynamic))
                        {
                            continue;
                        }
                        foreach (Fixture fixtureA in bodyA._fixtures)
                        {
                            foreach (Fixture fixtureB in bodyB._fixtures)
                            {
                                Vector2 normal;
                                if (Fixture.ShouldCollide(fixtureA, fixtureB) && Collide(fixtureA, fixtureB, out normal))
                                {
                                    Tuple<Fixture, Fixture> key = Tuple.Create(fixtureA, fixtureB);
                                    Contact contact;
                                    bool isNew = !_contacts.TryGetValue(key, out contact);
                                    if (isNew)
                                    {
                                        contact = new Contact(fixtureA, fixtureB);
                                    }
                                    contact._normal = normal;
                                    contact._touching = true;
                                    touching.Add(key, contact);
                                    if (isNew && ContactListener != null)
                                    {
                                        ContactListener.BeginContact(contact);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (KeyValuePair<Tuple<Fixture, Fixture>, Contact> pair in _contacts)
                {
                    if (!touching.ContainsKey(pair.Key))
                    {
                        pair.Value._touching = false;
                        if (ContactListener != null)
                        {
                            ContactListener.EndContact(pair.Value);
                        }
                    }
                }
                _contacts = touching;

                if (ContactListener != null)
                {
                    // The manifold given to PreSolve is blank in this stub, whereas Box2D passes
                    // the contact's previous manifold with its points.
                    Manifold manifold = new Manifold();
                    foreach (Contact contact in touching.Values)
                    {
                        ContactListener.PreSolve(contact, ref manifold);
                    }
                }
            }
        }

        /// <summary>
        /// True when the two fixtures overlap; normal is then the unit vector from A towards B.
        /// </summary>
        private static bool Collide(Fixture a, Fixture b, out Vector2 normal)
        {
            normal = Vector2.UnitX;
            Body bodyA = a.GetBody(), bodyB = b.GetBody();
            CircleShape circleA = a._shape as CircleShape, circleB = b._shape as CircleShape;

            if (circleA != null && circleB != null)
            {
                Vector2 d = bodyB.Position - bodyA.Position;
                float radii = circleA._radius + circleB._radius;
                if (d.LengthSquared() > radii * radii)
                {
                    return false;
                }
                if (d != Vector2.Zero)
                {
                    normal = Vector2.Normalize(d);
                }
                return true;
            }
            if (circleA != null)
            {
                bool hit = CollideBoxCircle(b, a, out normal);
                normal = -normal;
                return hit;
            }
            if (circleB != null)
            {
                return CollideBoxCircle(a, b, out normal);
            }
            return CollideBoxes(a, b, out normal);
        }

        private static bool CollideBoxCircle(Fixture box, Fixture circle, out Vector2 normal)
        {
            Body boxBody = box.GetBody();
            Vector2 half = ((PolygonShape)box._shape)._halfExtents;
            float radius = ((CircleShape)circle._shape)._radius;
            Vector2 axisX = boxBody.GetWorldVector(Vector2.UnitX), axisY = boxBody.GetWorldVector(Vector2.UnitY);

            // The circle's centre in the box's frame, and the box point nearest to it.
            Vector2 d = circle.GetBody().Position - boxBody.Position;
            Vector2 local = new Vector2(Vector2.Dot(d, axisX), Vector2.Dot(d, axisY));
            Vector2 nearest = Vector2.Clamp(local, -half, half);
            Vector2 toCentre = local - nearest;
            normal = Vector2.UnitX;

            if (toCentre.LengthSquared() > radius * radius)
            {
                return false;
            }
            if (toCentre != Vector2.Zero)
            {
                toCentre.Normalize();
            }
            else if (half.X - Math.Abs(local.X) < half.Y - Math.Abs(local.Y))
            {
                // The centre is inside the box: push out through the nearest side.
                toCentre = new Vector2(local.X < 0 ? -1 : 1, 0);
            }
            else
            {
                toCentre = new Vector2(0, local.Y < 0 ? -1 : 1);
            }
            normal = axisX * toCentre.X + axisY * toCentre.Y;
            return true;
        }

        private static bool CollideBoxes(Fixture a, Fixture b, out Vector2 normal)
        {
            Body bodyA = a.GetBody(), bodyB = b.GetBody();
            Vector2 halfA = ((PolygonShape)a._shape)._halfExtents, halfB = ((PolygonShape)b._shape)._halfExtents;
            Vector2[] axes = { bodyA.GetWorldVector(Vector2.UnitX), bodyA.GetWorldVector(Vector2.UnitY), bodyB.GetWorldVector(Vector2.UnitX), bodyB.GetWorldVector(Vector2.UnitY) };
            Vector2 d = bodyB.Position - bodyA.Position;
            normal = Vector2.UnitX;
            float leastOverlap = float.MaxValue;

            // Separating axis test on the four edge normals; the axis of least overlap is the normal.
            foreach (Vector2 axis in axes)
            {
                float extentA = Math.Abs(Vector2.Dot(axes[0], axis)) * halfA.X + Math.Abs(Vector2.Dot(axes[1], axis)) * halfA.Y;
                float extentB = Math.Abs(Vector2.Dot(axes[2], axis)) * halfB.X + Math.Abs(Vector2.Dot(axes[3], axis)) * halfB.Y;
                float distance = Vector2.Dot(d, axis);
                float overlap = extentA + extentB - Math.Abs(distance);
                if (overlap < 0)
                {
                    return false;
                }
                if (overlap < leastOverlap)
                {
                    leastOverlap = overlap;
                    normal = distance < 0 ? -axis : axis;
                }
            }
            return true;
        }
    }
}
