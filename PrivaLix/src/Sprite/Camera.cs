/*
 * Keeps a 2D camera's position, zoom and rotation and, on every change, rebuilds both a
 * world-to-screen matrix and a rotated, scaled bounding box of the visible area. Each setter
 * updates both, so the matrix and BoundingRect stay in step. Viewport size is stored as half-width
 * and half-height, the screen point the camera centers on.
 */
using PrivaLix.Spatial;
using Microsoft.Xna.Framework;

namespace PrivaLix.Sprite
{
    public class Camera
    {
        public const int DEFAULT_VIEWPORT_WIDTH = 1280;
        public const int DEFAULT_VIEWPORT_HEIGHT = 720;

        private Vector2 _position;
        private float _zoom;
        private float _rotation;

        private int _halfViewportWidth;
        private int _halfViewportHeight;

        private Matrix _transformationMatrix;
        private AABB _aabb;

        /// <summary>
        /// Initializes a camera with a default data member values.
        /// </summary>
        public Camera()
        {
            _halfViewportWidth = DEFAULT_VIEWPORT_WIDTH / 2;
            _halfViewportHeight = DEFAULT_VIEWPORT_HEIGHT / 2;

            _zoom = 1.0f;

            UpdateTransformationMatrix();

            // The box starts at the full viewport size; UpdateBoundingRect then applies position,
            // rotation and inverse zoom to it. _position is still zero here.
            _aabb = new AABB(SpatialItemType.Dynamic, _position, new Vector2(DEFAULT_VIEWPORT_WIDTH, DEFAULT_VIEWPORT_HEIGHT));
            UpdateBoundingRect();
        }

        /// <summary>
        /// Initializes a camera with a custom viewport size.
        /// </summary>
        public Camera(int viewportWidth, int viewportHeight)
        {
            // Integer halving: a width of 1281 stores 640, so ViewportWidth then reports 1280.
            _halfViewportWidth = viewportWidth / 2;
            _halfViewportHeight = viewportHeight / 2;

            _zoom = 1.0f;

            UpdateTransformationMatrix();

            _aabb = new AABB(SpatialItemType.Dynamic, _position, new Vector2(viewportWidth, viewportHeight));
            UpdateBoundingRect();
        }

        public Vector2 Position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
                UpdateTransformationMatrix();
                UpdateBoundingRect();
            }
        }

        public float Zoom
        {
            get
            {
                return _zoom;
            }

            set
            {
                _zoom = value;
                UpdateTransformationMatrix();
                UpdateBoundingRect();
            }
        }

        public float Rotation
        {
            get
            {
                return _rotation;
            }

            set
            {
                // WrapAngle keeps the stored angle in the range -pi to pi, so RotationDegrees
                // likewise reads back in -180 to 180.
                _rotation = MathHelper.WrapAngle(value);
                UpdateTransformationMatrix();
                UpdateBoundingRect();
            }
        }

        public float RotationDegrees
        {
            get
            {
                return MathHelper.ToDegrees(_rotation);
            }

            set
            {
                Rotation = MathHelper.ToRadians(value);
            }
        }

        public int ViewportWidth
        {
            get
            {
                return _halfViewportWidth * 2;
            }
        }

        public int ViewportHeight
        {
            get
            {
                return _halfViewportHeight * 2;
            }
        }

        public Matrix TransformationMatrix 
        {
            get
            {
                return _transformationMatrix;
            }
        }

        public Rectangle BoundingRect
        {
            get
            {
                return _aabb.BoundingRect;
            }
        }

        //---------------------------------------------

        private void UpdateTransformationMatrix()
        {
            // Example with viewport 1280x720, position (100, 50), zoom 2, no rotation: world (100,
            // 50) maps to screen (640, 360), and world (110, 50) goes to (10, 0), scales to (20,
            // 0), and lands at (660, 360).
            _transformationMatrix =
                Matrix.CreateTranslation(new Vector3(-_position.X, -_position.Y, 0)) * //translates the camera column back to origin
                Matrix.CreateRotationZ(_rotation) * //spins the camera column around the origin
                Matrix.CreateScale(new Vector3(_zoom, _zoom, 1)) * //shrinks the size that the camera sees (zoom)
                Matrix.CreateTranslation(new Vector3(_halfViewportWidth, _halfViewportHeight, 0)); //translates back to center so origin is back where it was
        }

        private void UpdateBoundingRect()
        {
            _aabb.Position = _position;
            _aabb.Rotation = _rotation;
            // Inverse zoom: zoom 2 halves the box to the area actually visible and zoom 0.5
            // doubles it; zoom 0 gives an infinite scale because float division does not throw.
            _aabb.Scale = new Vector2(1.0f / _zoom, 1.0f / _zoom);
        }
    }
}
