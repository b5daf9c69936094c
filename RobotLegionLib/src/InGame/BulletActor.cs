/*
 * Implements pooled projectiles that move along a heading, collide through Box2D and report hits
 * to the robot that fired them. The pool calls OnCreateByPool once to build the sprite and an
 * inactive body. Joining the actor list registers the sprite and physics link and activates the
 * body, and leaving it reverses this and flags the bullet free for reuse. HomingBulletActor adds
 * steering toward a target and a random lifetime, and BossBulletActor switches between three
 * parameter and texture sets, moving spiral shots along a swinging path from their launch point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix.Misc;
using PrivaLix.Collision;
using PrivaLix;
using Box2D.XNA;

namespace RobotLegionLib.InGame;

public class BulletActor : BattlefieldSpriteActor, IPoolItem
{
    // for pooling
    private Pool<BulletActor> _owningPool;
    /// <summary>
    /// Prefix for asset lookups: appending "Bullet" gives the texture label, and appending
    /// "BulletParameter" gives the parameter asset.
    /// </summary>
    protected string _assetNameBase;

    // movement
    protected Vector2 _direction;

    protected AssetPackage _assetPackage;
    protected BulletParameter _bulletParameter;

    // collision
    private Fixture _collisionFixture;
    private PhysicsLink _collisionPhysicsLink;

    /// <summary>
    /// Receives hits through BulletReportHit along with _volleyIndex, so both must be set before
    /// the bullet can hit anything.
    /// </summary>
    private RobotActor _firer;
    private int _volleyIndex;

    private bool _isMultishot = false;

    // effects
    SparkGenerator _fizzleGenerator;

    #region Init
    public BulletActor(Pool<BulletActor> owningPool, string assetNameBase, AssetPackage assetPackage, SparkGenerator fizzleGenerator) : base("Bullet")
    {
        _owningPool = owningPool;
        _assetPackage = assetPackage;
        _assetNameBase = assetNameBase;

        _fizzleGenerator = fizzleGenerator;

        this.UpdateEnabled = true;
    }

    public int Damage
    {
        // Multishot bullets deal half damage by integer division, so a Damage of 25 becomes 12.
        get { if (_isMultishot) return _bulletParameter.Damage/2; 
              else return _bulletParameter.Damage; }
    }

    public float ReloadSeconds
    {
        get { return _bulletParameter.ReloadSeconds; }
    }

    public bool IsMultiShot
    {
        set { _isMultishot = value; }
        get { return _isMultishot; }
    }

    public Vector2 Direction
    {
        get { return _direction; }
        set
        {
            _direction = value;
            // Keeps the sprite rotation in step with the heading; code that writes _direction
            // directly must set the rotation itself.
            this.SpriteData.Rotation = MathUtil.Vector2ToRadians(_direction);
        }
    }

    public RobotActor Firer { set { _firer = value; } }

    public int VolleyIndex { set { _volleyIndex = value; } }
    #endregion

    #region IPoolItem Implementations
    /// <summary>
    /// Steps run in dependency order: parameter and sprite first, then a body shaped from that
    /// sprite, its filter and the actor link, and finally deactivation so a pooled bullet takes no
    /// part in physics until added. Subclasses call this first.
    /// </summary>
    public virtual void OnCreateByPool()
    {
        string assetLabel = _assetNameBase + "Bullet";

        // get parameter
        _bulletParameter = _assetPackage.GetAsset<BulletParameter>(assetLabel + "Parameter");

        // setup animation
        SpriteRenderingData spriteData = SpriteRenderingData.Create(SpatialItemType.Dynamic,
                                                BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(assetLabel),
                                                Vector2.Zero, 1f, GetRenderDepth());
        SetSpriteData(spriteData);

        // set up collision
        _collisionFixture = (Fixture)BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.CreateBodyFromSprite(spriteData, Vector2.Zero, GetCollisionBodyScale(), BodyType.Dynamic);

        Filter f;
        _collisionFixture.GetFilterData(out f);
        // In Box2D, fixtures sharing the same negative group index never collide, so bullets built
        // here pass through each other.
        f.groupIndex = -1;
        // Category and mask come from overridable methods; Box2D lets two fixtures collide only if
        // each one's category is in the other's mask.
        f.categoryBits = GetCollisionCategory();
        f.maskBits = GetCollisionMask();
        _collisionFixture.SetFilterData(ref f);

        // Marks the body for Box2D continuous collision so fast bullets do not skip past thin
        // bodies between steps.
        _collisionFixture.GetBody().SetBullet(true);

        _collisionPhysicsLink = new PhysicsLinkActorToBox2D(_collisionFixture.GetBody(), Vector2.Zero);
        _collisionPhysicsLink.SetLinkedActor(this);

        _collisionFixture.GetBody().SetActive(false);

        // OutOfLevel reads this radius, so the bullet is removed only when its whole sprite is off
        // the field.
        UpdateBoundingRadius(this.SpriteData.Size);
    }

    protected virtual Vector2 GetCollisionBodyScale()
    {
        return Vector2.One;
    }

    protected virtual float GetRenderDepth()
    {
        return 0.45f;
    }

    protected virtual ushort GetCollisionCategory()
    {
        return 16;
    }

    protected virtual ushort GetCollisionMask()
    {
        return 2;
    }

    /// <summary>
    /// The body belongs to this pooled item, so it is destroyed here rather than when the bullet
    /// merely leaves the actor list.
    /// </summary>
    public void OnReleaseByPool()
    {
        // destroy body
        BriririoEngineComponent.Instance.PhysicsUpdaterBox2D.World.DestroyBody(_collisionFixture.GetBody());
        RobotGlobals.InGameMain.ActorList.RemoveActor(this);
    }

    public override void OnAddToActorList()
    {
        // add physics component
        BriririoEngineComponent.Instance.SpriteIndex.AddItem(this.SpriteData);
        BriririoEngineComponent.Instance.PhysicsUpdater.RegisterPhysicsLink(_collisionPhysicsLink);
        _collisionFixture.GetBody().SetActive(true);

        base.OnAddToActorList();
    }

    /// <summary>
    /// Undoes OnAddToActorList in reverse order, then flags this bullet free so its pool can hand
    /// it out again.
    /// </summary>
    public override void OnRemoveFromActorList()
    {
        base.OnRemoveFromActorList();

        // remove physics
        _collisionFixture.GetBody().SetActive(false);
        BriririoEngineComponent.Instance.PhysicsUpdater.UnregisterPhysicsLink(_collisionPhysicsLink);
        BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(this.SpriteData);

        _owningPool.FlagFreeItem(this);
    }

    #endregion

    #region Update & Render
    public override void Update(float deltaSeconds)
    {
        base.Update(deltaSeconds);

        // move towards direction
        Position += _bulletParameter.Speed * deltaSeconds * _direction;

        // if out-of-level then remove
        if (RobotGlobals.InGameMain.Battlefield.OutOfLevel(this, 0f))
        {
            FizzleOut();
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }

    }

    #endregion

    #region Collision

    /// <summary>
    /// Starts by assuming a hit; only an invulnerable BattlefieldSpriteActor or subclass, or a
    /// collider whose exact type is SlicerRobotSwordActor, is passed through. Any other collider
    /// removes the bullet and reports the hit.
    /// </summary>
    public override void OnCollision(Actor collider, Vector2 collisionNormal)
    {
        bool collideWithTarget = true;
        // only care if collide with robot
        if (collider.GetType() == typeof(BattlefieldSpriteActor) ||
                collider.GetType().IsSubclassOf(typeof(BattlefieldSpriteActor)))
        {
            if (((BattlefieldSpriteActor)collider).Invulnerable)
            {
                collideWithTarget = false;
            }
        }
        else if (collider.GetType() == typeof(SlicerRobotSwordActor))
        {
            collideWithTarget = false;
        }

        if (collideWithTarget)
        {
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);

            _firer.BulletReportHit(_volleyIndex);
        }
    }

    protected void FizzleOut()
    {
        // Fires five sparks from the current position along the heading, for bullets that leave
        // without hitting anything.
        _fizzleGenerator.FireSparks(5, this.Position, _direction, 60f);
    }
    #endregion
}

public class HomingBulletActor : BulletActor
{
    private RobotActor _targetRobot;
    private float _lifeTime;
    /// <summary>
    /// Given in degrees and converted to radians before each turn.
    /// </summary>
    private float _turnSpeed;
    private bool _homingEnabled;

    public HomingBulletActor(Pool<BulletActor> owningPool, string assetNameBase, AssetPackage assetPackage, RobotActor targetRobot, float turnSpeed, SparkGenerator fizzleGenerator)
        : base(owningPool, assetNameBase, assetPackage, fizzleGenerator)
    {
        _targetRobot = targetRobot;
        _turnSpeed = turnSpeed;
    }

    public bool HomingEnabled
    {
        get { return _homingEnabled; }
        set { _homingEnabled = value; }
    }


#region Actor Implementations
    public override void OnAddToActorList()
    {
        base.OnAddToActorList();
        // NextDouble is in [0, 1), so each bullet lives from 4 to just under 6 seconds; homing is
        // switched back on for every reuse.
        _lifeTime = (float)RobotGlobals.RNG.NextDouble() * 2.0f + 4.0f;
        _homingEnabled = true;
    }

    public override void Update(float deltaSeconds)
    {
        // Base movement runs first with the previous heading, so a turn computed here takes effect
        // on the next frame.
        base.Update(deltaSeconds);

        // home in on marker
        if (_homingEnabled)
        {
            Vector2 displacement = _targetRobot.Position - this.Position;

            // normalized displacement
            Vector2 ndisplacement;
            // Normalizing a zero vector gives NaN components in XNA, so a bullet sitting exactly
            // on its target uses a zero vector instead.
            if (displacement != Vector2.Zero)
                ndisplacement = Vector2.Normalize(displacement);
            else
                ndisplacement = Vector2.Zero;

            // turn towards displacement
            _direction = RotateVectorToVectorWithRotationSpeed(ndisplacement, _direction,
                                MathHelper.ToRadians(_turnSpeed), deltaSeconds, false);

            this.SpriteData.Rotation = MathUtil.Vector2ToRadians(_direction);
        }

        // expire after time
        _lifeTime -= deltaSeconds;
        if (_lifeTime <= 0f)
        {
            FizzleOut();
            RobotGlobals.InGameMain.ActorList.RemoveActor(this);
        }
    }
#endregion
}

public class BossBulletActor : HomingBulletActor
{
    private Vector2 _launchPosition;
    private float _dist;
    private BulletParameter _spiralBulletParameter;
    private BulletParameter _spreadBulletParameter;
    private BulletParameter _rocketBulletParameter;

    /// <summary>
    /// The rate multiplies travelled distance inside the cosine, and the width scales the sideways
    /// swing.
    /// </summary>
    private float _swingRate, _swingWidth;
    /// <summary>
    /// Signed multiplier on the sideways offset; a negative value mirrors the swing.
    /// </summary>
    private float _dir;

    private TextureRegion _spiralBulletTexture;
    private TextureRegion _spreadBulletTexture;
    private TextureRegion _rocketBulletTexture;

    private BossBulletType _bulletType;

    public BossBulletActor(Pool<BulletActor> owningPool, string assetNameBase, AssetPackage assetPackage, RobotActor targetRobot, float turnSpeed, SparkGenerator fizzleGenerator)
        : base(owningPool, assetNameBase, assetPackage, targetRobot, turnSpeed, fizzleGenerator)
    {
    }
    public float SpiralDir
    {
        get { return _dir; }
        set { _dir = value; }
    }

    protected override Vector2 GetCollisionBodyScale()
    {
        return new Vector2(0.6f, 0.6f);
    }

    #region IPoolItem Implementations
    /// <summary>
    /// The base call already loaded the "Parameter" asset, which serves as the spiral set; spread
    /// and rocket use their own suffixes, and the textures use the plain label, "2" and "3".
    /// </summary>
    public override void OnCreateByPool()
    {
        base.OnCreateByPool();

        _bulletType = BossBulletType.Spiral;

        // get parameter for all types
        string assetLabel = _assetNameBase + "Bullet";

        _spiralBulletParameter = _bulletParameter;
        _spreadBulletParameter = _assetPackage.GetAsset<BulletParameter>(assetLabel + "SpreadParameter");
        _rocketBulletParameter = _assetPackage.GetAsset<BulletParameter>(assetLabel + "RocketParameter");

        _spiralBulletTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(assetLabel);
        _spreadBulletTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(assetLabel + "2");
        _rocketBulletTexture = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(assetLabel + "3");
    }

    #endregion

    /// <summary>
    /// Swaps the parameter set, and with it speed, damage and reload time, together with the
    /// texture.
    /// </summary>
    public void SetBulletType(BossBulletType bulletType)
    {
        _bulletType = bulletType;
        switch (_bulletType)
        {
            case BossBulletType.Spiral:
            {
                _bulletParameter = _spiralBulletParameter;
                SpriteData.SetTextureRegion(_spiralBulletTexture);

                HomingEnabled = false;
            }break;

            case BossBulletType.Spread:
            {
                 _bulletParameter = _spreadBulletParameter;
                SpriteData.SetTextureRegion(_spreadBulletTexture);

                HomingEnabled = false;
            }break;

            case BossBulletType.Rocket:
            {
                _bulletParameter = _rocketBulletParameter;
                SpriteData.SetTextureRegion(_rocketBulletTexture);

                HomingEnabled = true;
            }break;
        }

    }

    #region IActor Implementations
    /// <summary>
    /// Distance and launch point are reset on every add, so the bullet must be positioned before it
    /// is added; the spiral is traced from that point.
    /// </summary>
    public override void OnAddToActorList()
    {
        base.OnAddToActorList();
        _swingRate = 0.03f;
        _swingWidth = 50f;

        _dist = 0f;
        _launchPosition = Position;
        // Only rockets home, whether the type is set before or after joining the list.
        HomingEnabled = (_bulletType == BossBulletType.Rocket);
    }

    /// <summary>
    /// For spiral shots the base movement still runs, but the position is then overwritten with the
    /// launch point plus a rotated offset.
    /// </summary>
    public override void Update(float deltaSeconds)
    {
        base.Update(deltaSeconds);

        switch (_bulletType)
        {
            case BossBulletType.Spiral:
            {
                _dist += deltaSeconds * _bulletParameter.Speed;
                // cos(π/2 + a) equals −sin(a), so the offset starts at zero; at a distance near
                // 52.4, where 0.03 times the distance is π/2, y is −50 times _dir.
                float y = (float)Math.Cos(MathHelper.PiOver2 + _dist * _swingRate) * _swingWidth * _dir;
                // Rotating the pair (forward distance, sideways offset) by the heading angle
                // aligns the swing with the launch direction.
                Vector2 spiraling = MathUtil.RotateVector2(new Vector2(_dist, y), MathUtil.Vector2ToRadians(_direction));

                Position = _launchPosition + spiraling;
            } break;
        }
    }
    #endregion
}
