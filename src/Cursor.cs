/*
 * Keeps a weighted on-screen cursor that follows pointer or directional input and counts down a
 * delay after each capture. The weight sets three things: how strongly move pulls the position
 * toward the target, how fast the capture delay expires, and which way and how fast the sprite
 * spins. A negative weight mirrors pointer input through the screen center and reverses the spin.
 * Draw shrinks the sprite while the delay is active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityPong {
    public class Cursor {
        private const float DELAY_TIME = 0.4f;
        private const float SPIN_RATE = 2f;
        public const float RADIUS_NORM = 40f;
        public const float WEIGHT_NORM = 0.12f;//negative for disc's attraction
        private Picture pic;
        private Vector2 pos;//the position on the screen
        private float rad;//the size of the desired area
        /// <summary>
        /// Setting Weight keeps posWeight and weightRatio in step; a weight of -0.24 gives
        /// posWeight 0.24 and weightRatio 2.
        /// </summary>
        private float weight;
        private float posWeight;//positive weight, abs(weight)
        private float weightRatio;//weight divided by weight_norm for rendering purposes (negative works, but I wanted to be explicit)
        private float rotation;
        private float captureDelay;

        public Vector2 Position {
            get {
                return pos;
            }
            set {
                pos = value;
            }
        }
        public float Radius {
            get {
                return rad;
            }
            set {
                rad = value;
            }
        }
        public float Weight {
            get {
                return weight;
            }
            set {
                weight = value;
                posWeight = Math.Abs(weight);
                weightRatio = posWeight / WEIGHT_NORM;
            }
        }
        /// <summary>
        /// captureDelay starts at zero, so a new cursor can be captured at once.
        /// </summary>
        public bool Capturable {
            get {
                return captureDelay <= 0;
            }
        }

        public Cursor(Picture img, float offset) {
            Radius = RADIUS_NORM;
            Weight = WEIGHT_NORM;
            pic = img;
            Position = Utility.screenCenter;
            rotation = offset;
        }
        public void capture() {//this resets the capturedelay
            captureDelay = DELAY_TIME;
        }

        /// <summary>
        /// The point is a normalized offset from the center, scaled to screen pixels. The position
        /// then moves posWeight of the way toward it per call: with weight 0.12 and a target 100
        /// pixels away, it moves 12 pixels.
        /// </summary>
        public void move(Vector2 point) {//this is when pointing with the thumb or mouse
            point *= Utility.screenRadius * Math.Sign(Weight);
            point += Utility.screenCenter;
            Position = posWeight * point + (1 - posWeight) * Position;
        }
        /// <summary>
        /// Steps 4 percent of the screen radius per unit of direction, then clamps to the screen
        /// rectangle.
        /// </summary>
        public void simpleMove(Vector2 direction) {//this is used with dpad or tilt
            Position += direction * Utility.screenRadius * 0.04f;
            pos.X = MathHelper.Clamp(pos.X, Utility.screenOrigin.X, Utility.screenOrigin.X + Utility.screenSize.X);
            pos.Y = MathHelper.Clamp(pos.Y, Utility.screenOrigin.Y, Utility.screenOrigin.Y + Utility.screenSize.Y);
        }

        public void Update(float elapsed) {
            // Heavier cursors clear the delay faster: at twice the normal weight, 0.4 s of delay
            // expires in 0.2 s.
            captureDelay -= elapsed * weightRatio;
            rotation += (Weight * SPIN_RATE) * elapsed;
        }
        public void Draw(SpriteBatch batch) {
            // Scale falls with remaining delay measured against 0.6 s: at the full 0.4 s delay the
            // factor is 1 - 0.667, about one third size, growing back to full size at zero.
            batch.Draw(pic.Img, Position, null, pic.Color,rotation,pic.Origin,pic.Scale * (Radius / RADIUS_NORM) * (1 - Utility.toPercent(captureDelay, 0, DELAY_TIME*1.5f)), SpriteEffects.None, 0f);
        }
    }
}
