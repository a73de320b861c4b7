/*
 * Draws selectable menu boxes, each made of a filled rectangle, an optional inner picture and up
 * to two text lines, colored by the box's OptionState. OptionBox holds the layout given through
 * its constructor, setPicture, setWords and setAltWords. toggle moves a box between IDLE and
 * SELECTED. PowerupBox and PowerupSetBox add a PType or PowerupSet payload. PowerupSetBox also has
 * a draw overload that shifts the box sideways and fades it by an offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
    public class OptionBox
    {
        /// <summary>
        /// Box fill colors per state; the text keeps its own color unless it is dimmed or disabled.
        /// </summary>
        protected static Color IdleColor = Color.PaleVioletRed;
        protected static Color SelectedColor = Color.LawnGreen;
        protected static Color DisabledColor = Color.Gray;

        protected Picture pic;
        protected Microsoft.Xna.Framework.Rectangle rect;
        protected int border;

        /// <summary>
        /// Decides which part dims while the box is IDLE: the text lines when true, the sub-picture
        /// when false.
        /// </summary>
        protected bool disableable;

        protected OptionState state;

        protected SpriteFont font;
        protected Picture subpic;
        protected Microsoft.Xna.Framework.Rectangle subrect;

        protected String text;
        protected Vector2 textPos;
        protected Color textColor;
        protected float textScale;

        protected SpriteFont altfont;
        protected String alttext;
        protected Vector2 alttextPos;
        protected Color alttextColor;
        protected float alttextScale;

        public Microsoft.Xna.Framework.Rectangle Rectangle { get { return rect; } set { rect = value; } }
        public OptionState State { get { return state; } set { state = value; } }

        public OptionBox(Picture img, Microsoft.Xna.Framework.Rectangle rec, int edge, bool disabling)
        {
            pic = img;
            rect = rec;
            border = edge;
            disableable = disabling;
            state = OptionState.IDLE;
        }

        public void setPicture(Picture img, Microsoft.Xna.Framework.Rectangle rec)
        {
            subpic = img;
            subrect = rec;
        }

        public void setWords(SpriteFont sfont, String words, Vector2 pos, Color color, float scale)
        {
            font = sfont;
            text = words;
            textPos = pos;
            textColor = color;
            textScale = scale;
        }

        public void setAltWords(SpriteFont sfont, String words, Vector2 pos, Color color, float scale)
        {
            altfont = sfont;
            alttext = words;
            alttextPos = pos;
            alttextColor = color;
            alttextScale = scale;
        }

        /// <summary>
        /// DISABLED is left as it is, so toggle cannot bring a disabled box back into use.
        /// </summary>
        public void toggle()
        {
            if(State == OptionState.IDLE)
            {
                State = OptionState.SELECTED;
            }
            else if(State == OptionState.SELECTED)
            {
                State = OptionState.IDLE;
            }
        }

        public void Draw(SpriteBatch batch)
        {
            Color colorBox = IdleColor;
            Color colorText = textColor;
            Color colorAlt = alttextColor;
            if (State == OptionState.SELECTED)
            {
                colorBox = SelectedColor;
            }
            else if (State == OptionState.IDLE)
            {
                 // Scaling ToVector3 halves the RGB values, and a Color built from a Vector3 is
                 // fully opaque, so any alpha in the text color is dropped.
                 if (disableable)
                 {
                     colorText = new Color(colorText.ToVector3() * 0.5f);
                     colorAlt = new Color(colorAlt.ToVector3() * 0.5f);
                 }
            }
            else if(State == OptionState.DISABLED)
            {
                colorBox = DisabledColor;
                colorText = Color.Gray;
                colorAlt = Color.Gray;
            }
            // A positive border paints the whole rectangle in the state color, then paints a black
            // rectangle inset by border on every side, leaving a frame. A 100 by 40 box with
            // border 3 gets a 94 by 34 black center offset by 3 on each axis.
            if(border > 0)
            {
                batch.Draw(pic.Img, rect, colorBox);
                batch.Draw(pic.Img, new Microsoft.Xna.Framework.Rectangle(rect.Left + border, rect.Top + border,
                    rect.Width - 2 * border, rect.Height - 2 * border), Color.Black);
            }
            else
            {
                batch.Draw(pic.Img, rect, colorBox);
            }
            // Each optional part is drawn only after its setter has run. Text is skipped when
            // setWords was never called, because font stays null.
            if (subpic != null)
            {
                Color subcolor = subpic.Color;
                // A box that is not disableable shows IDLE by dimming this picture to 35 percent
                // instead of dimming its text.
                if (!disableable && State == OptionState.IDLE)
                {
                    subcolor = new Color(subcolor.ToVector3() * 0.35f);
                }
                batch.Draw(subpic.Img, subrect, subcolor);
            }
            if (font != null)
            {
                batch.DrawString(font, text, textPos, colorText, 0.0f, Vector2.Zero, textScale, SpriteEffects.None, 0.0f);
            }
            if (altfont != null)
            {
                batch.DrawString(altfont, alttext, alttextPos, colorAlt, 0.0f, Vector2.Zero, alttextScale, SpriteEffects.None, 0.0f);
            }
        }
    }

    public class PowerupBox : OptionBox
    {
        public PType type;

        public PowerupBox(Picture img, Microsoft.Xna.Framework.Rectangle rec, int edge, bool disabl, Picture sub, Microsoft.Xna.Framework.Rectangle subrec,
            PType ptype)
            : base(img, rec, edge, disabl)
        {
            setPicture(sub, subrec);
            type = ptype;
        }
    }

    public class PowerupSetBox : OptionBox
    {
        public PowerupSet set;

        public PowerupSetBox(Picture img, Microsoft.Xna.Framework.Rectangle rec, int edge, bool disabl, PowerupSet pset)
            : base(img, rec, edge, disabl)
        {
            set = pset;
        }

        /// <summary>
        /// This is a separate overload, not an override, because Draw is not virtual, so callers
        /// must hold the box as a PowerupSetBox to reach it. Its state coloring repeats
        /// OptionBox.Draw.
        /// </summary>
        public void Draw(SpriteBatch batch, float offset)
        {
            // Working on copies leaves the stored rectangles and positions untouched, so each
            // frame starts from the base layout.
            Microsoft.Xna.Framework.Rectangle r = rect;
            Vector2 tpos = textPos;
            Vector2 tpos2 = alttextPos;
            Microsoft.Xna.Framework.Rectangle sr = subrect;
            // The box, the sub-picture rectangle and both text positions are shifted.
            r.X += (int)(Utility.screenSize.X * (offset - 1));
            sr.X += (int)(Utility.screenSize.X * (offset - 1));
            tpos.X += (int)(Utility.screenSize.X * (offset - 1));
            tpos2.X += (int)(Utility.screenSize.X * (offset - 1));


            Color colorBox = IdleColor;
            Color colorText = textColor;
            Color colorAlt = alttextColor;
            if (State == OptionState.SELECTED)
            {
                colorBox = SelectedColor;
            }
            else if (State == OptionState.IDLE)
            {
                if (disableable)
                {
                    colorText = new Color(colorText.ToVector3() * 0.5f);
                    colorAlt = new Color(colorAlt.ToVector3() * 0.5f);
                }
            }
            else if (State == OptionState.DISABLED)
            {
                colorBox = DisabledColor;
                colorText = Color.Gray;
                colorAlt = Color.Gray;
            }
            if (border > 0)
            {
                // Multiplying a Color by offset scales all four channels, so offset 0.5 draws at
                // half strength and offset 0 draws nothing.
                batch.Draw(pic.Img, r, colorBox * offset);
                batch.Draw(pic.Img, new Microsoft.Xna.Framework.Rectangle(r.Left + border, r.Top + border,
                    r.Width - 2 * border, r.Height - 2 * border), Color.Black * offset);
            }
            else
            {
                batch.Draw(pic.Img, r, colorBox * offset);
            }
            if (subpic != null)
            {
                Color subcolor = subpic.Color;
                if (!disableable && State == OptionState.IDLE)
                {
                    subcolor = new Color(subcolor.ToVector3() * 0.35f);
                }
                batch.Draw(subpic.Img, sr, subcolor * offset);
            }
            if (font != null)
            {
                batch.DrawString(font, text, tpos, colorText * offset, 0.0f, Vector2.Zero, textScale, SpriteEffects.None, 0.0f);
            }
            if (altfont != null)
            {
                batch.DrawString(altfont, alttext, tpos2, colorAlt * offset, 0.0f, Vector2.Zero, alttextScale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
