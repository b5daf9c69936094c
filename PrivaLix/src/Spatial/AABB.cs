using System;
using Microsoft.Xna.Framework;

namespace PrivaLix.Spatial
{
    /// <summary>
    /// Axis-aligned box enclosing a rotated, scaled rectangle centred on Position. Static items
    /// ignore every setter, so their bounds are fixed by the constructor.
    /// </summary>
    public class AABB : SpatialItem
    {
        private Vector2 _position;
        private Vector2 _size;
        private Vector2 _scale;
        private float _rotation;
        private Rectangle _boundingRect;
        private SpatialItemType _spatialType;
        private SpatialIndex _owningIndex;

        /// <summary>
        /// Default is a static 16x16 box at the origin with unit scale and no rotation.
        /// </summary>
        public AABB()
        {
            _size = new Vector2(16, 16);
            _scale = Vector2.One;
            _spatialType = SpatialItemType.Static;
            UpdateBoundingRect();
        }

        public AABB(SpatialItemType spatialType)
        {
            _size = new Vector2(16, 16);
            _scale = Vector2.One;
            _spatialType = spatialType;
            UpdateBoundingRect();
        }

        public AABB(SpatialItemType spatialType, Vector2 position, Vector2 size)
        {
            _position = position;
            _size = size;
            _scale = Vector2.One;
            _spatialType = spatialType;
            UpdateBoundingRect();
        }

        public AABB(SpatialItemType spatialType, Vector2 position, Vector2 size, float rotation, Vector2 scale)
        {
            _position = position;
            _size = size;
            _rotation = rotation;
            _scale = scale;
            _spatialType = spatialType;
            UpdateBoundingRect();
        }

        /// <summary>
        /// Sets the position of the spatial item. Item recalculates its bounding rect if it's dynamic.
        /// </summary>
        public Vector2 Position
        {
            get { return _position; }
            set
            {
                //Protects against externally changing the position of static items and forcing them to update.
                if (_spatialType == SpatialItemType.Dynamic)
                {
                    _position = value;
                    UpdateBoundingRect();
                }
            }
        }

        public Vector2 Size
        {
            get { return _size; }
            set
            {
                //Protects against externally changing the position of static items and forcing them to update.
                if (_spatialType == SpatialItemType.Dynamic)
                {
                    _size = value;
                    UpdateBoundingRect();
                }
            }
        }

        public Vector2 Scale
        {
            get { return _scale; }
            set
            {
                //Protects against externally changing the position of static items and forcing them to update.
                if (_spatialType == SpatialItemType.Dynamic)
                {
                    _scale = value;
                    UpdateBoundingRect();
                }
            }
        }

        /// <summary>
        /// Sets the rotation in radians
        /// </summary>
        public float Rotation
        {
            get { return _rotation; }
            set
            {
                //Protects against externally changing the position of static items and forcing them to update.
                if (_spatialType == SpatialItemType.Dynamic)
                {
                    // Wrapped into -π..π, so RotationDegrees reads back within -180..180.
                    _rotation = MathHelper.WrapAngle(value);
                    UpdateBoundingRect();
                }
            }
        }

        /// <summary>
        /// Sets the rotation in degrees
        /// </summary>
        public float RotationDegrees
        {
            get { return MathHelper.ToDegrees(_rotation); }
            set
            {
                this.Rotation = MathHelper.ToRadians(value);
            }
        }

        /// <summary>
        /// The current bounding rectangle for the spatial item
        /// </summary>
        public Rectangle BoundingRect
        {
            get { return _boundingRect; }
        }

        /// <summary>
        /// The type of spatial item this is
        /// </summary>
        public SpatialItemType SpatialType
        {
            get { return _spatialType; }
        }

        /// <summary>
        /// The index containing this spatial item, if any
        /// </summary>
        public SpatialIndex OwningIndex
        {
            get { return _owningIndex; }
            set
            {
                // Assigning the same index again does nothing. Moving to another index fires the
                // removal hook for the old one before the add hook for the new one.
                if (_owningIndex != value)
                {
                    if (_owningIndex != null)
                    {
                        OnRemovedFromSpatialIndex(_owningIndex);
                    }

                    _owningIndex = value;

                    if (_owningIndex != null)
                    {
                        OnAddedToSpatialIndex(_owningIndex);
                    }
                }
            }
        }

        private void UpdateBoundingRect()
        {
            float sinRotation = (float)Math.Sin(_rotation);
            float cosRotation = (float)Math.Cos(_rotation);
            float width = _size.X * _scale.X;
            float height = _size.Y * _scale.Y;
            // Extents of the rotated box: a 20x10 box at 90 degrees gives 10x20; at 45 degrees
            // both sides are about (10+20)*0.707 = 21.2.
            float boundingWidth = height * Math.Abs(sinRotation) + width * Math.Abs(cosRotation);
            float boundingHeight = height * Math.Abs(cosRotation) + width * Math.Abs(sinRotation);

            // Each value is rounded separately. E.g. a 21.2-wide box at X 0 gives X = round(-10.6)
            // = -11 and width 21.
            _boundingRect = new Rectangle((int)Math.Round(_position.X - (boundingWidth * 0.5f)), (int)Math.Round(_position.Y - (boundingHeight * 0.5f)), (int)Math.Round(boundingWidth), (int)Math.Round(boundingHeight));

            // This hook also runs from the base constructors before subclass fields are assigned,
            // so overrides must tolerate unset fields.
            OnUpdateBoundingRect();
        }

        protected virtual void OnUpdateBoundingRect() { }
        protected virtual void OnAddedToSpatialIndex(SpatialIndex spatialIndex) { }
        protected virtual void OnRemovedFromSpatialIndex(SpatialIndex spatialIndex) { }
    }
}
