/*
 * Wraps a texture with a drawing origin, a target size in pixels and a tint, and turns that size
 * into the per-axis scale factors that SpriteBatch.Draw expects. Every constructor funnels into
 * one of two setStuff overloads, which fill in the texture centre as origin and white as tint
 * where they are omitted. A separate multiplier, scaleMod, starts at 1 and stretches the reported
 * scale, width, height and size together without touching the stored base values. The static Draw
 * helpers hand these values straight to SpriteBatch.Draw, with or without rotation.
 */
namespace GravityPong
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class Picture
    {
        private Texture2D img;
        private Vector2 origin;
        /// <summary>
        /// Intended on-screen dimensions in pixels before scaleMod is applied.
        /// </summary>
        private Vector2 size;

        /// <summary>
        /// Base ratio of target size to texture pixels; the public Scale multiplies scaleMod into
        /// it.
        /// </summary>
        private Vector2 scale;
        private float scaleMod;

        private Color color;

        public Texture2D Img
        {
            get { return img; }
        }
        public Vector2 Origin
        {
            get { return origin; }
        }
        public Vector2 Scale
        {
            get
            {
                return scale * scaleMod;
            }
            // Dividing by scaleMod makes the getter return what was assigned: with scaleMod 2,
            // setting (1,1) stores (0.5,0.5) and reading gives (1,1) back.
            set
            {
                scale = value / scaleMod;
            }
        }
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// Mean of the stored width and height times scaleMod, e.g. size (40,20) with scaleMod 1
        /// gives 30.
        /// </summary>
        public float Size
        {
            get { return 0.5f * (size.X + size.Y) * scaleMod; }
        }
        public float Width
        {
            get { return size.X * scaleMod; }
        }
        public float Height
        {
            get { return size.Y * scaleMod; }
        }
        /// <summary>
        /// Changing this rescales Scale, Width, Height and Size at once while the base fields stay
        /// put.
        /// </summary>
        public float ScaleMod
        {
            get { return scaleMod; }
            set { scaleMod = value; }
        }

        /// <summary>
        /// Size equals the texture dimensions here, so the resulting scale is (1,1).
        /// </summary>
        public Picture(Texture2D pic)
        {
            this.setStuff(pic, new Vector2(pic.Width * 0.5f, pic.Height * 0.5f), new Vector2(pic.Width, pic.Height), Color.White);
        }
        public Picture(Texture2D pic, float siz)
        {
            this.setStuff(pic, new Vector2(pic.Width * 0.5f, pic.Height * 0.5f), siz, Color.White);
        }
        public Picture(Texture2D pic, Vector2 orig, float siz)
        {
            this.setStuff(pic, orig, siz, Color.White);
        }
        public Picture(Texture2D pic, float siz, Color col)
        {
            this.setStuff(pic, new Vector2(pic.Width * 0.5f, pic.Height * 0.5f), siz, col);
        }
        public Picture(Texture2D pic, Vector2 orig, float siz, Color col)
        {
            this.setStuff(pic, orig, siz, col);
        }
        public Picture(Texture2D pic, Vector2 siz)
        {
            this.setStuff(pic, new Vector2(pic.Width * 0.5f, pic.Height * 0.5f), siz, Color.White);
        }
        public Picture(Texture2D pic, Vector2 orig, Vector2 siz)
        {
            this.setStuff(pic, orig, siz, Color.White);
        }
        public Picture(Texture2D pic, Vector2 siz, Color col)
        {
            this.setStuff(pic, new Vector2(pic.Width * 0.5f, pic.Height * 0.5f), siz, col);
        }
        public Picture(Texture2D pic, Vector2 orig, Vector2 siz, Color col)
        {
            this.setStuff(pic, orig, siz, col);
        }

        /// <summary>
        /// A single float size gives a uniform scale: siz is divided by the mean of the texture's
        /// width and height, so a 64x32 texture with siz 24 gets scale (0.5,0.5) and draws 32x16,
        /// keeping its aspect ratio, while Width and Height both report 24.
        /// </summary>
        private void setStuff(Texture2D pic, Vector2 orig, float siz, Color col)
        {
            this.img = pic;
            this.origin = orig;
            this.size = new Vector2(siz);
            this.scaleMod = 1.0f;
            this.scale = size / ((pic.Width + pic.Height) / 2.0f);
            this.color = col;
        }
        /// <summary>
        /// Each axis is scaled independently so the texture is stretched to exactly siz, e.g. a
        /// 64x32 texture with siz (32,32) gets scale (0.5,1).
        /// </summary>
        private void setStuff(Texture2D pic, Vector2 orig, Vector2 siz, Color col)
        {
            this.img = pic;
            this.origin = orig;
            this.size = siz;
            this.scaleMod = 1.0f;
            this.scale = new Vector2(size.X / pic.Width, size.Y / pic.Height);
            this.color = col;
        }

        /// <summary>
        /// Draws the whole texture (null source rectangle) at pos with no rotation, using Scale
        /// including scaleMod and layer depth 0.
        /// </summary>
        public static void Draw(SpriteBatch batch, Picture pic, Vector2 pos)
        {
            batch.Draw(pic.Img, pos, null, pic.Color, 0.0f, pic.Origin, pic.Scale, SpriteEffects.None, 0.0f);
        }
        /// <summary>
        /// Same as the overload above, but rotates by rot radians around Origin.
        /// </summary>
        public static void Draw(SpriteBatch batch, Picture pic, Vector2 pos, float rot)
        {
            batch.Draw(pic.Img, pos, null, pic.Color, rot, pic.Origin, pic.Scale, SpriteEffects.None, 0.0f);
        }
    }
}
