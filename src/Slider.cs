/*
 * Horizontal slider control: a track picture is stretched over a box, and a knob picture sits
 * along it in proportion to Val/ValueMax. click maps a point inside the box to a value, which the
 * Val setter clamps to 0..ValueMax, and Draw applies the inverse mapping to place the knob.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityPong
{
    class Slider
    {
        Picture slide;
        Picture slider;
        int X;
        int Y;
        int width;
        float val;
        float valueMax;
        Rectangle box;

        public Rectangle Box
        {
            get { return box; }
            // Keeps the cached X, Y and width in step with the rectangle that click tests against.
            set
            {
                box = value;
                X = box.X;
                Y = box.Y;
                width = box.Width;
            }
        }
        public float Val
        {
            get { return val; }
            set { val = MathHelper.Clamp(value, 0, valueMax); }
        }
        public float ValueMax
        {
            get { return valueMax; }
            set { valueMax = value; }
        }

        public Slider(Picture slidePic, Picture sliderPic, Vector2 position, float v, float valMax, int wid)
        {
            slide = slidePic;
            slider = sliderPic;
            X = (int)position.X;
            Y = (int)position.Y;
            val = v;
            valueMax = valMax;
            width = wid;
            // Box height matches the knob picture's height, so clicks register only within that
            // band.
            box = new Rectangle(X, Y, width, (int)slider.Height);
        }

        public bool click(Vector2 pos)
        {
            if (Box.Contains((int)pos.X, (int)pos.Y))
            {
                // The knob travels over width minus its own width: with width 200, knob 20 and
                // ValueMax 10, a click 90 pixels in gives 90/180*10 = 5, and clicks past 180 clamp
                // to 10.
                this.Val = (pos.X - X) / (width - slider.Width) * ValueMax;
                return true;
            }
            return false;
        }

        public void Draw(SpriteBatch batch)
        {
            batch.Draw(slide.Img, box, Color.White);
            // Inverse of click: val 5 of 10 on a 200-wide track with a 20-wide knob puts the knob
            // at X+90.
            batch.Draw(slider.Img, new Vector2( X + val / valueMax * (width - slider.Width), Y), null, Color.White, 0, slider.Origin, slider.Scale, SpriteEffects.None, 0);
        }
    }
}
