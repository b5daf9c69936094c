/*
 * Keeps the playfield size, centered on the origin, and a display size, mapping field positions to
 * screen units and testing whether an actor has left the field.
 */
using Microsoft.Xna.Framework;
using PrivaLix.Actor;

namespace RobotLegionLib.InGame;

public class Battlefield
{
    private float _width;
    private float _height;

    // for internal boundary checks
    private float _halfWidth;
    private float _halfHeight;

    // for ui
    private float _displayWidth;
    private float _displayHeight;

    public Battlefield(float width, float height, float displayWidth, float displayHeight)
    {
        _width = width;
        _height = height;
        _halfWidth = _width * 0.5f;
        _halfHeight = _height * 0.5f;

        _displayWidth = displayWidth;
        _displayHeight = displayHeight;
    }

    public float Width
    {
        get { return _width; }
    }

    public float Height
    {
        get { return _height; }
    }

    public float DisplayWidth
    {
        get { return _displayWidth; }
    }

    /// <summary>
    /// Scales each axis by display size over field size with no offset; with width 800 and display
    /// width 400, X 200 maps to 100.
    /// </summary>
    public Vector2 ToScreenPos(Vector2 battlefieldPos)
    {
        return new Vector2((battlefieldPos.X / _width) * _displayWidth, (battlefieldPos.Y / _height) * _displayHeight);
    }

    /// <summary>
    /// An actor counts as out only once fully past an edge: with half width 400, radius 10 and
    /// margin 0, X above 410 is out.
    /// </summary>
    public bool OutOfLevel(BattlefieldSpriteActor actor, float margin)
    {
        float radius = actor.BoundingRadius;

        return (actor.PositionX < -margin - _halfWidth - radius) || (actor.PositionX > _halfWidth + radius + margin) ||
            (actor.PositionY < -margin - _halfHeight - radius) || (actor.PositionY > _halfHeight + radius + margin);
    }
}
