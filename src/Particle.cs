using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
    /// <summary>
    /// A sprite that moves, spins, and counts down its lifespan in seconds; removal once LifeSpan
    /// reaches zero is left to the caller.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;            //Location of the top left corner.
        public Vector2 Velocity;            //Velocity vector.
        public Vector2 AccelVec;            //Acceleration vector.
        public float Accelmod;              //Magnitude of acceleration.
        public Vector2 Origin;              //Origin/minimum of texture.
        public Color Hue;                   //Coloring of texture.
        public Texture2D Texture;           //Texture for particle.
        public Vector2 Scale;               //Sizing of texture.
        public float Rotation;              //Rotational offset of texture.
        public float RotationSpeed;         //Speed of rotation.
        public float LifeSpan;              //Duration of particle's life in seconds.
        public float Friction;              //Friction factor to slow particle; 0 friction = instant deceleration.

        public bool Flicker;
        public bool Fade;
        public bool Moved;
        /// <summary>
        /// A cached bounding box, rebuilt only when Moved is set, so a particle at rest does not
        /// pay for it every frame.
        /// </summary>
        private RectangleF rectangle;
        public RectangleF Rectangle
        {
            get
            {
                if(!Moved)
                {
                    return rectangle;
                }
                else
                {
                    // Cleared first so the next read reuses this result until Update or a caller
                    // sets Moved again.
                    Moved = false;
                    // With no rotation the box is the scaled texture offset by the scaled origin.
                    // This path needs Texture to be set.
                    if (Rotation == 0)
                    {
                        Vector2 pos = Position - Origin * Scale;
                        rectangle = new RectangleF(pos.X, pos.Y,
                            Texture.Width * Scale.X, Texture.Height * Scale.Y);
                        return rectangle;
                    }
                    // A rotated sprite can reach out as far as the farthest corner from its pivot,
                    // so a square of that half-size covers any angle.
                    Vector2 size = new Vector2(Texture.Width * Scale.X, Texture.Height * Scale.Y);
                    Vector2 origin = Origin * Scale;
                    // The diagonal corners are measured here and the other two corners on the next
                    // line, with the origin scaled like the size.
                    float max = Math.Max(origin.Length(), (size - origin).Length());
                    float max2 = Math.Max(new Vector2(size.X - origin.X, origin.Y).Length(),
                        new Vector2(origin.X, size.Y - origin.Y).Length());
                    max = Math.Max(max, max2);
                    rectangle = new RectangleF(Position.X - max, Position.Y - max,
                        max * 2, max * 2);
                    return rectangle;
                }
            }
        }

        //Create points at pos with Picture pic, moving at vel, and use rotation speed deltaTheata and lifespan exp
        public Particle(Vector2 pos, Vector2 vel, Picture pic, float deltaTheata, float exp)
        {
            Position = pos;
            Velocity = vel;
            Hue = pic.Color;
            Texture = pic.Img;
            if (Texture != null)
            {
                // Integer division, so an odd-sized texture pivots half a pixel left or up of its
                // true center. For example, a 5x7 texture gets origin (2,3).
                Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            }
            else
            {
                Origin = new Vector2();
            }
            Scale = pic.Scale;
            Rotation = 0;
            RotationSpeed = deltaTheata;
            LifeSpan = exp;
            Friction = 0;
            Flicker = false;
            Fade = false;
            Moved = true;
        }

        //Create points at pos with Color col and size scl, moving at vel, with a starting theta and spinning at deltatheta, lived exp
        public Particle(Vector2 pos, Vector2 vel, Color col, Picture pic, Vector2 scl, float theata, float deltaTheata, float exp)
        {
            Position = pos;
            Velocity = vel;
            Hue = col;
            // TextParticle passes a null picture, so this null check is what keeps its
            // construction from failing.
            Texture = pic != null ? pic.Img : null;
            if (Texture != null)
            {
                Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            }
            else
            {
                Origin = new Vector2();
            }
            Scale = scl;
            Rotation = theata;
            RotationSpeed = deltaTheata;
            LifeSpan = exp;
            Friction = 0;
            Flicker = false;
            Fade = false;
            Moved = true;
        }

        //pos changes and rotation theta rotates
        public void Update(float elapsed)
        {
            // Rotation advances per call, not per second, so the spin rate depends on the frame
            // rate.
            Rotation += RotationSpeed;
            if(Friction != 0)
            {
                // This is linear damping. A value of 1 removes the whole velocity after one
                // second's worth of steps, and Friction times elapsed above 1 reverses the
                // direction.
                Velocity -= Velocity * Friction * elapsed;
            }
            Position += Velocity * elapsed;
            // A change in velocity or rotation marks the box as stale.
            if(Velocity != Vector2.Zero || RotationSpeed != 0)
            {
                Moved = true;
            }
            LifeSpan -= elapsed;
        }

        //Draw texture on batch
        public void Draw(SpriteBatch sbatch)
        {
            Color col = Hue;
            if(Fade)
            {
                // The last second of life fades alpha linearly. For example, 0.25 s left gives 25
                // % opacity.
                col *= MathHelper.Clamp(LifeSpan, 0, 1);
            }
            if(Flicker && LifeSpan <= 1.0f)
            {
                // As LifeSpan shrinks, 7.8/LifeSpan grows faster, so the blinking speeds up toward
                // death. At or below zero the value is negative or infinite, and
                // Math.Cos(Infinity) returns NaN, so nothing is drawn.
                double inter = Math.Cos(7.8f / LifeSpan);
                if (inter > 0)
                    sbatch.Draw(Texture, Position, null, col, Rotation, Origin, Scale, SpriteEffects.None, 0);
            }
            else
            {
                sbatch.Draw(Texture, Position, null, col, Rotation, Origin, Scale, SpriteEffects.None, 0);
            }
        }
    }

    /// <summary>
    /// Draws a string in place of a texture. This Draw hides the base method, so it only runs when
    /// called through a TextParticle reference.
    /// </summary>
    public class TextParticle : Particle
    {
        public SpriteFont Font;             //Font used to draw text.
        public string Text;                 //Text to draw.

        public TextParticle(Vector2 pos, Vector2 vel, Color col, SpriteFont font,
        string text, Vector2 scl, float theata, float deltaTheata, float exp)
            : base(pos, vel, col, null, scl, theata, deltaTheata, exp)
        {
            Font = font;
            Text = text;
            // The text origin is guessed as 6 px per character and 7 px half-height rather than
            // measured with the font. For example, "+100" gives (24,7).
            Origin = new Vector2(Text.Length * 6, 7);
        }

        public new void Draw(SpriteBatch sbatch)
        {
            Color col = Hue;
            if (Fade)
            {
                col *= MathHelper.Clamp(LifeSpan, 0, 1);
            }
            // Text flickers over its last two seconds instead of one. The larger constant keeps
            // the blink frequency high over that longer window.
            if(Flicker && LifeSpan <= 2.0f)
            {
                double inter = Math.Cos(28.5f / LifeSpan);
                if (inter > 0)
                    sbatch.DrawString(Font, Text, Position, col, Rotation, Origin, Scale, SpriteEffects.None, 0);
            }
            else
            {
                sbatch.DrawString(Font, Text, Position, col, Rotation, Origin, Scale, SpriteEffects.None, 0);
            }
        }
    }

    /// <summary>
    /// Cycles through a frame array at a fixed interval. Update and Draw hide the base versions, so
    /// callers must hold an AnimatedParticle reference.
    /// </summary>
    public class AnimatedParticle : Particle
    {
        public Picture[] Textures;          //Collection of textures to iterate over.
        public int Frame;                   //Current frame of texture.
        public int Frames;                  //Total number of frames in texture.
        public float Counter;               //Time counter until move to new frame.
        public float FrameSpeed;            //Amount of time per frame.
        public bool Repeat;                 //Whether to repeat the animation or stop at the last frame.
        public bool Done;                   //Whether animation is finished.

        public AnimatedParticle(Vector2 pos, Vector2 vel, Picture[] pics,
        float speed, float theata, float deltaTheata, float exp, bool repeat)
            : base(pos, vel, pics[0], deltaTheata, exp)
        {
            Textures = pics;
            Frame = 0;
            Texture = Textures[Frame].Img;
            // Float division here, unlike the base constructor, which uses integer halves.
            Origin = new Vector2(Textures[Frame].Width / 2f, Textures[Frame].Height / 2f);
            Frames = Textures.Length;
            FrameSpeed = speed;
            Counter = FrameSpeed;
            Rotation = theata;
            Repeat = repeat;
            Done = false;
        }

        public new void Update(float elapsed)
        {
            base.Update(elapsed);
            // The leftover time is carried over with += below, so frame timing does not drift.
            // However, only one frame advances per call, even when elapsed exceeds FrameSpeed.
            Counter -= elapsed;
            if (Counter <= 0)
            {
                Frame++;
                if (Frame >= Frames)
                {
                    if (Repeat)
                    {
                        Frame = 0;
                    }
                    else
                    {
                        // A non-repeating animation ends its own life by zeroing LifeSpan. It
                        // stays clamped on the last frame so the texture index stays valid.
                        Done = true;
                        LifeSpan = 0;
                        Frame = Frames - 1;
                    }
                }
                Texture = Textures[Frame].Img;
                Counter += FrameSpeed;
            }
        }

        public new void Draw(SpriteBatch batch)
        {
            if (!Done)
            {
                base.Draw(batch);
            }
        }
    }
}
