/*
 * Holds a 2D camera's center, offset, zoom and rotation and builds the matrix that maps world
 * points to the screen. The transform places the point at Position plus Offset at the back-buffer
 * center, scaled by Zoom and turned by Rotation. visibleArea is a cached world-space rectangle
 * that the Position, Offset and Zoom setters recompute. Code that writes the fields directly must
 * therefore set it too. Rotation leaves it unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GravityPong
{
    public class Camera2D
    {
        private Vector2 position = Vector2.Zero;
        private Vector2 offset = Vector2.Zero;
        private RectangleF visibleArea;
        private float zoom;
        private float rotation;

        public Vector2 Position
        {
            get { return this.position; }
            set
            {
                this.position = value;
                this.visibleArea.Left = position.X + offset.X - visibleArea.Width / 2;
                this.visibleArea.Top = position.Y + offset.Y - visibleArea.Height / 2;
            }
        }

        public Vector2 Offset
        {
            get { return this.offset; }
            set
            {
                this.offset = value;
                this.visibleArea.Left = position.X + offset.X - visibleArea.Width / 2;
                this.visibleArea.Top = position.Y + offset.Y - visibleArea.Height / 2;
            }
        }

        public Vector2 ScreenPosition
        {
            get
            {
                return new Vector2(GraphicsDeviceManager.DefaultBackBufferWidth / 2, GraphicsDeviceManager.DefaultBackBufferHeight / 2);
            }
        }

        public RectangleF VisibleArea
        {
            get { return this.visibleArea; }
        }

        public float Rotation
        {
            get { return this.rotation; }
            set
            {
                this.rotation = value;
            }
        }
        public float Zoom
        {
            get { return this.zoom; }
            set
            {
                this.zoom = value;
                //Set the visible area to represent the new zoom level
                this.visibleArea.Width = GraphicsDeviceManager.DefaultBackBufferWidth / this.zoom;
                this.visibleArea.Height = GraphicsDeviceManager.DefaultBackBufferHeight / this.zoom;
                // Left and Top are recomputed after the new size so the rectangle stays centered
                // on Position plus Offset. Zoom 2 on an 800 by 480 buffer gives a 400 by 240 area
                // starting 200 left of and 120 above that point. Zoom must be nonzero because it
                // is a divisor.
                this.visibleArea.Left = position.X + offset.X - visibleArea.Width / 2;
                this.visibleArea.Top = position.Y + offset.Y - visibleArea.Height / 2;
            }
        }

        public Camera2D()
        {
            // A Left and Top of zero match a Position at the buffer center, so the area covers
            // exactly the default buffer.
            visibleArea = new RectangleF(0, 0, GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
            position = ScreenPosition;
            offset = Vector2.Zero;
            zoom = 1.0f;
            rotation = 0.0f;
        }

        public Camera2D(float width, float height)
        {
            visibleArea = new RectangleF(0, 0, width, height);
            position = ScreenPosition;
            offset = Vector2.Zero;
            zoom = 1.0f;
            rotation = 0.0f;
        }

        public Camera2D(float x, float y, float width, float height)
        {
            // Centers the rectangle on (x, y), the same relation the setters keep.
            visibleArea = new RectangleF(x - width / 2, y - height / 2, width, height);
            position.X = x;
            position.Y = y;
            offset = Vector2.Zero;
            zoom = 1.0f;
            rotation = 0.0f;
        }

        /// <summary>
        /// Returns to the default constructor's state, dropping any zoom, rotation or offset.
        /// </summary>
        public void Restore()
        {
            visibleArea = new RectangleF(0, 0, GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
            position = ScreenPosition;
            offset = Vector2.Zero;
            zoom = 1.0f;
            rotation = 0.0f;
        }

        public Matrix GetTransformationMatrix()
        {
            Vector3 position = new Vector3(this.Position + this.Offset, 0f);
            Vector3 origin = new Vector3(this.ScreenPosition, 0f);
            // Order matters: the matrix moves Position plus Offset to the origin, zooms and
            // rotates about it, then moves it to the screen center. Swapping the scale and the
            // final translation would zoom around the world origin instead.
            return Matrix.CreateTranslation(-position) *
                   Matrix.CreateScale(this.Zoom, this.Zoom, 1) *
                   Matrix.CreateRotationZ(this.Rotation) * Matrix.CreateTranslation(origin);
        }

        public override string ToString()
        {
            return "Pos: " + position + ", Offset: " + offset + ", Zoom: " + zoom;
        }
    }
}
