/*
 * Models a paddle that slides radially across a ring between world.rMin and world.rMax at angle
 * Th, with sizes in screen-radius units. R is the paddle's inner edge, and its setter keeps the
 * paddle within the ring plus a small margin. addToTemp and moveR both assign through R, so
 * resizing or moving with them is re-clamped. Writing TempScale or DR can complete goals in
 * world.options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GravityPong
{
    public class Paddle
    {
        public float R
        {
            get
            {
                return r;
            }
            set
            {
                r = value;
                // The outer edge is checked first. Because TempScale caps Width at the ring span
                // plus both margins, the clamped r cannot drop below the inner limit. With rMin
                // 0.2, rMax 0.8 and Width 0.1, setting 0.75 puts Outside at 0.85, past 0.83, so r
                // becomes 0.73.
                if (Outside > world.rMax + extraSpace)
                {
                    r = world.rMax + extraSpace - Width;
                    return;
                }
                if (r < world.rMin - extraSpace)
                {
                    r = world.rMin - extraSpace;
                }

            }
        }
        public const float DRNorm = 150.0f;
        private const float extraSpace = 0.03f;

        public Vector2 TempScale
        {
            // Only the getter clamps X between 0.1 and clampval; the setter stores the raw value
            // and tests that against the goal thresholds.
            get { return new Vector2(MathHelper.Clamp(tempScale.X, 0.1f, clampval), tempScale.Y); }
            set
            {
                tempScale = value;
                if (value.X >= 2.644)
                    world.options.achieveGoals[36].update(world.options, true);
                else if (value.X <= 0.246)
                    world.options.achieveGoals[38].update(world.options, true);
            }
        }

        public void addToTemp(Vector2 mult)
        {
            TempScale *= mult;
            // Reassigning R reruns the clamp with the new Width, pulling a grown paddle back
            // inside the ring.
            R = R;
        }

        public float Width
        {
            get { return width / Utility.screenRadius * TempScale.X; }
        }
        public float Height
        {
            get { return height / Utility.screenRadius * TempScale.Y; }
        }
        public float Outside
        {
            get { return r + Width; }
        }
        public float Center
        {
            get { return r + Width / 2; }
        }

        public float Th { get { return th; } set { th = value; } }
        public float DR
        {
            get { return dr; }
            // The constructor writes dr directly, so the starting DRNorm does not pass through
            // this check.
            set { dr = value;
            if (dr > 600.0f)
            {
                world.options.achieveGoals[37].update(world.options, true);
            }
            }
        }
        public bool Flipped { get { return flip == SpriteEffects.FlipVertically; } }
        public List<string> Effects { get { return effects; } set { effects = value; } }
        public string Type { get { return type; } }
        public Player Owner { get { return owner; } set { owner = value; } }
        public bool isTube;

        Dictionary<string, Picture> pics;
        List<string> effects;
        private float r, th, dr;
        float width, height;
        Vector2 forwardVec;
        SpriteEffects flip;
        String type;
        Vector2 tempScale;
        private GameWorld world;
        private readonly float clampval;
        private Player owner;

        //Paddle with pics, at angle theta from y, flipped-top if flop, "rad", "norm"
        public Paddle(Dictionary<string, Picture> imgs, float thpos, SpriteEffects flop, String typ, bool tube, GameWorld w)
        {
            pics = imgs;
            effects = new List<string>();
            world = w;
            th = thpos;
            dr = DRNorm;
            // Fixed from the starting angle: moveR projects its input onto this vector, and later
            // changes to Th do not update it.
            forwardVec = new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
            flip = flop;
            type = typ;
            isTube = tube;
            width = pics[type].Width;
            height = pics[type].Height;

            tempScale = new Vector2(1, 1);
            // This is the X scale at which the paddle width equals the ring width plus both
            // margins.
            clampval = ((world.rMax - world.rMin) + 2 * extraSpace) * (Utility.screenRadius / width);
            // clampval must be assigned before this line, because Width reads TempScale, which
            // clamps against it. The paddle starts centered on the ring's midline.
            r = ((world.rMin + world.rMax) / 2) - Width / 2;
        }

        //Find lower limit of paddle height
        public float Top(float r)
        {
            // Gives the angle the paddle's height spans at radius r, added on the side the sprite
            // faces. Height 0.1 at r 0.5 gives atan(0.2), about 0.197 radians.
            float _theta = (float)Math.Atan(Height / r);
            if (!Flipped)
            {
                return th + _theta;
            }
            else
            {
                return th - _theta;
            }
        }

        //Find middle height of paddle
        public float Middle(float r)
        {
            // Takes half of the full angle, not atan of half the height; with the same numbers
            // this gives about 0.099.
            float _theta = (float)(Math.Atan(Height / r) / 2);
            if (!Flipped)
            {
                return th + _theta;
            }
            else
            {
                return th - _theta;
            }
        }


        public float TubeTop(float r)
        {
            // Tube paddles extend half their height on each side of th. For Height 0.1 at r 0.5,
            // each side is atan(0.1), about 0.0997.
            float _theta = (float)Math.Atan((Height / 2) / r);
            return th + _theta;
        }

        public float TubeBottom(float r)
        {
            float _theta = (float)Math.Atan((Height / 2) / r);
            return  th - _theta;
        }

        //Change flip status of pic
        public void flipPic()
        {
            flip = !Flipped ? SpriteEffects.FlipVertically : SpriteEffects.None;
        }

        //Move r by point*deltaR, and return amount moved
        public float moveR(Vector2 point, float elapsed)
        {
            // Returns the requested delta, computed before R clamps it, so at the ring edges it
            // can exceed the distance actually moved.
            float delta = Vector2.Dot(forwardVec, point) * dr / Utility.screenRadius * elapsed;
            R += delta;
            return delta;
        }

        public void Draw(SpriteBatch batch)
        {
            Vector2 vec = Utility.screenpol2cart(R, Th);
            batch.Draw(pics[type].Img, vec, null, pics[type].Color, -Th, pics[type].Origin, pics[type].Scale * TempScale, flip, 0f);
            foreach (string e in effects)
            {
                // Overlays reuse the base picture's origin but their own scale, so they turn about
                // the same point as the base sprite. Every name in effects must be a key in pics.
                batch.Draw(pics[e].Img, vec, null, pics[e].Color, -Th, pics[type].Origin, pics[e].Scale * TempScale, flip, 0f);
            }
        }
    }
}
