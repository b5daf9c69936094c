/*
 * Holds the GPU-side setup for drawing colored 2D lines in screen pixels: an orthographic camera,
 * a vertex-colored BasicEffect, a vertex array with a matching dynamic vertex buffer, and a 16-bit
 * index array, and draws the first linesToDraw lines as a line list. The private initializers
 * depend on each other's results, so InitializeTransform must run before InitializeEffect, which
 * must run before InitializePoints. The world matrix and pending line list are static and shared
 * by every instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace PrivaLix.Debug
{
    struct LineData
    {
        public Vector2 Point1;
        public Vector2 Point2;
        public Color LineColor;

        public LineData(Vector2 point1, Vector2 point2, Color color)
        {
            Point1 = point1;
            Point2 = point2;
            LineColor = color;
        }
    }

    public class LineBatchComponent : DrawableGameComponent
    {
        /// <summary>
        /// 4096 * 4 = 16384 vertices; at two vertices per line that is room for 8192 lines, and the
        /// count stays below the 32767 limit of the short index array.
        /// </summary>
        private const int LINE_BATCH_VERTEX_COUNT = (4096 * 4);

        private Matrix viewMatrix;
        private Matrix projectionMatrix;

        private BasicEffect basicEffect;

        //Vertex buffer used to store all the points that will be drawn
        VertexDeclaration vertexDeclaration;
        VertexPositionColor[] pointList;
        VertexBuffer vertexBuffer;

        // indices
        short[] lineListIndices;
        int linesToDraw;

        static private Matrix worldTransform;
        private static List<LineData> lines = new List<LineData>(512); // start off with 512 lines

        public LineBatchComponent(Game game)
            : base(game)
        {
            // Because worldTransform is static, constructing any component resets it to identity,
            // replacing an earlier SetWorldMatrix value.
            worldTransform = Matrix.CreateTranslation(0f, 0f, 0f);
            linesToDraw = 0;
        }

        static public void AddLine(Vector2 point1, Vector2 point2, Color color)
        {
        }

        static public void AddRect(Rectangle rect, Color color)
        {
        }

        static public void AddRect(Vector2 upperLeft, Vector2 lowerRight, Color color)
        {
        }

        static public void AddRect(Vector2 upperLeft, Vector2 upperRight, Vector2 lowerLeft, Vector2 lowerRight, Color color)
        {
        }

        static public void SetWorldMatrix(Matrix world)
        {
            worldTransform = world;
        }

        public override void Initialize()
        {
        }

        private void InitializeTransform()
        {
            viewMatrix = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 1.0f), Vector3.Zero, Vector3.Up);
            // Maps x from 0 to the viewport width and y from 0 at the top to the height at the
            // bottom, so coordinates are pixels with y growing downward; the eye at z = 1 puts z =
            // 0 points at the near distance of 1.
            projectionMatrix = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 1, 1000);
        }

        private void InitializeEffect()
        {
            // Vertex declaration describes the format of our VertexPositionColor vector4.
            vertexDeclaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0)
                );

            basicEffect = new BasicEffect(GraphicsDevice);
            basicEffect.VertexColorEnabled = true;

            // Matrix is a value type, so the effect keeps the world matrix as it is now; a later
            // SetWorldMatrix does not reach this effect unless World is assigned again.
            basicEffect.World = LineBatchComponent.worldTransform;
            basicEffect.View = viewMatrix;
            basicEffect.Projection = projectionMatrix;
        }

        private void InitializePoints()
        {
            pointList = new VertexPositionColor[LINE_BATCH_VERTEX_COUNT];

            vertexBuffer = new DynamicVertexBuffer(base.Game.GraphicsDevice, vertexDeclaration, LINE_BATCH_VERTEX_COUNT, BufferUsage.None);
            vertexBuffer.SetData(pointList);
        }

        private void InitializeLineList()
        {
            lineListIndices = new short[LINE_BATCH_VERTEX_COUNT];
        }

        protected override void LoadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
        }

        private void DrawLineList()
        {
            if (linesToDraw > 0)
            {
                // Each line consumes two indices from lineListIndices, and the first linesToDraw *
                // 2 vertices are read, so 3 lines use 6 vertices.
                GraphicsDevice.DrawUserIndexedPrimitives(
                    Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList,
                    pointList, 0, linesToDraw * 2,
                    lineListIndices, 0, linesToDraw);
            }
        }
    }
}
