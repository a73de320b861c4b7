/*
 * Shows a panel of eight powerup-set boxes that slides in from the left, lets players pick one
 * with a cursor, and slides back out. setup builds the boxes once in a three-column grid, and Open
 * starts the slide-in. Update advances the slide, reads input from the shared Control only while
 * the panel is fully in place, and reports whether a pick was made. Draw renders the panel and
 * boxes at the current slide position. A pick writes the chosen PowerupSet into the GameOptions
 * passed to Update and starts the slide-out; the public open flag stays true until that slide
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
    public class Submenu
    {
        /// <summary>
        /// Panel frame and fill colors; Draw scales both by offset to fade them.
        /// </summary>
        Color borderColor = Color.White, innerColor = Color.Black;

        /// <summary>
        /// Slide speed in offset units per second; at 1, a full slide in or out takes one second.
        /// </summary>
        const float MOVEMOD = 1f;
        /// <summary>
        /// Frame thickness in pixels on each side of the panel.
        /// </summary>
        const int border = 3;

        List<PowerupSetBox> Boxes;

        Control control;
        Picture square;
        SpriteFont titlefont, optionfont, scorefont;

        /// <summary>
        /// Slide progress, from 0 (off screen, transparent) to 1 (in place, opaque).
        /// </summary>
        float offset;

        public bool open;
        /// <summary>
        /// At most one of these is true at a time; while either is set, Update ignores input.
        /// </summary>
        bool opening, closing;

        public Submenu(Control c, Picture s, SpriteFont tf, SpriteFont of, SpriteFont sf)
        {
            control = c;
            square = s;
            titlefont = tf;
            optionfont = of;
            scorefont = sf;

            setup();
        }

        private void setup()
        {
            Boxes = new List<PowerupSetBox>();
            List<Rectangle> Rectangles = new List<Rectangle>();
            List<Vector2> wordPos = new List<Vector2>();

            // Boxes are 21.5% of the screen wide and 17% high. typeGap is the width left after
            // three boxes and 13% margins on each side, split across two gaps: (1 - 0.645 - 0.26)
            // / 2 = 0.0475 of the width, which is also used as the vertical gap. At 1280 wide, pW
            // is 275 and typeGap is about 61.
            int pW = (int)(Utility.screenSize.X * 0.215f), pH = (int)(Utility.screenSize.Y * 0.17f);
            float startX = Utility.screenSize.X * 0.13f, typeGap = (Utility.screenSize.X - pW * 3 - 0.26f * Utility.screenSize.X) / 2;
            int i;
            // Columns come from i % 3 and rows from i / 3, which gives rows of 3, 3 and 2 boxes.
            // At 1280 wide, box 4 sits in column 1, row 1, with an X offset of (275 + 61.1) +
            // 166.4, about 502 pixels from the origin.
            for (i = 0; i < 8; i++)
            {
                Rectangles.Add(new Rectangle((int)(Utility.screenOrigin.X + (pW + typeGap) * (i % 3) + startX),
                    (int)(Utility.screenOrigin.Y + Utility.screenSize.Y * 0.17f + (pH + typeGap) * (i / 3)), pW, pH));

                // The text anchor starts slightly up and left of the box corner; the per-set
                // adjust values then move it into the box.
                wordPos.Add(new Vector2((int)(Rectangles[i].X + Utility.screenSize.X * -0.25f / 41), 
                    (int)(Rectangles[i].Y + Utility.screenSize.Y * -0.4f/40)));
            }

            Vector2 adjust = Vector2.Zero;
            // Moves the second text line down by 5% of the screen height.
            Vector2 adjustHeight = Utility.screenSize * new Vector2(0, 0.05f);
            for (i = 0; i < 8; i++)
            {
                string word = "", altword = "";
                PowerupSet set = PowerupSet.ALL;
                // There is no case 0: index 0 reaches the default branch and becomes All On.
                switch (i)
                {
                    default:
                        word = "All On";
                        set = PowerupSet.ALL;

                        adjust = Utility.screenSize * new Vector2(0.05f, 0.05f);
                        break;
                    case 1:
                        word = "Basic Set";
                        set = PowerupSet.BASICS;

                        adjust = Utility.screenSize * new Vector2(0.03f, 0.05f);
                        break;
                    case 2:
                        word = "Paddle";
                        altword = "Power";
                        set = PowerupSet.PADDLE;

                        adjust = Utility.screenSize * new Vector2(0.05f, 0.025f);
                        break;
                    case 3:
                        word = "Rainbow";
                        altword = "Ball";
                        set = PowerupSet.FLAVORSOFBALLTHEREAREFIFTYONEOFTHEM;

                        adjust = Utility.screenSize * new Vector2(0.035f, 0.025f);
                        break;
                    case 4:
                        word = "Balls Balls";
                        altword = "Everywhere";
                        set = PowerupSet.LOTSABALLS;

                        adjust = Utility.screenSize * new Vector2(0f, 0.025f);
                        break;
                    case 5:
                        word = "Attack";
                        altword = "Only";
                        set = PowerupSet.ATTACKATTACK;

                        adjust = Utility.screenSize * new Vector2(0.05f, 0.025f);
                        break;
                    case 6:
                        word = "Defense";
                        altword = "Only";
                        set = PowerupSet.WALLUP;

                        adjust = Utility.screenSize * new Vector2(0.04f, 0.025f);
                        break;
                    case 7:
                        word = "All Off";
                        set = PowerupSet.BORING;

                        adjust = Utility.screenSize * new Vector2(0.05f, 0.05f);
                        break;
                }
                Boxes.Add(new PowerupSetBox(square, Rectangles[i], 2, true, set));
                Boxes[i].setWords(optionfont, word, wordPos[i] + adjust, Color.LawnGreen, 0.5f);
                // Only two-line labels get a second text line.
                if (altword != "")
                    Boxes[i].setAltWords(optionfont, altword, wordPos[i] + adjust + adjustHeight, Color.LawnGreen, 0.5f);
                // Every box starts SELECTED; toggleBoxAt only skips boxes that are DISABLED.
                Boxes[i].State = OptionState.SELECTED;
            }
        }

        public void Open()
        {
            // Restarts the slide from fully hidden, even if the panel was partway through closing.
            open = true;
            opening = true;
            closing = false;
            offset = 0;
        }

        public bool Update(float elapsed, List<Cursor> OptionCrosshairs, GameOptions options)
        {
            bool clicked = false;
            // While the panel is sliding, input is ignored; once offset reaches its end the flag
            // clears, and input is read from the next call on.
            if (opening)
            {
                offset += elapsed*MOVEMOD;
                if (offset >= 1)
                {
                    offset = 1;
                    opening = false;
                }
            }
            else if (closing)
            {
                offset -= elapsed * MOVEMOD;
                if (offset <= 0)
                {
                    offset = 0;
                    closing = false;
                    open = false;
                }
            }
            else if (Control.WINDOWS)
            {
                // Keyboard mode uses cursor 0 only: E picks and W closes, and E is checked first.
                if (control.EState == State.PRESSED)
                {
                    if (OptionCrosshairs[0].Capturable)
                    {
                        OptionCrosshairs[0].capture();
                        clicked = toggleBoxAt(OptionCrosshairs[0].Position, options);
                        // The capture sound plays whenever the cursor captures, even when it isn't
                        // over a box.
                        SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                    }

                }
                else if (control.WState == State.PRESSED)
                {
                    closing = true;
                }
            }
            else
            {
                // Each connected pad i drives OptionCrosshairs[i], so the list needs an entry at
                // every connected pad's slot. A or RB picks; B or Back closes.
                for (int i = 0; i < control.cStates.Count; i++)
                {
                    if (control.cStates[i].CState.IsConnected)
                    {
                        if (control.cStates[i].AState == State.PRESSED || control.cStates[i].RBState == State.PRESSED)
                        {
                            if (OptionCrosshairs[i].Capturable)
                            {
                                OptionCrosshairs[i].capture();
                                // A later pad's miss keeps a pick by an earlier pad in the same
                                // frame.
                                clicked |= toggleBoxAt(OptionCrosshairs[i].Position, options);
                                SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                            }
                        }
                        else if (control.cStates[i].BState == State.PRESSED || control.cStates[i].BackState == State.PRESSED)
                        {
                            closing = true;
                        }
                    }
                }
            }
            return clicked;
        }

        /// <summary>
        /// Returns true for the first enabled box whose rectangle holds the point; the boxes don't
        /// overlap, so at most one can match. Rectangle.Contains excludes the right and bottom
        /// edges. A hit also starts the slide-out.
        /// </summary>
        private bool toggleBoxAt(Vector2 pos, GameOptions options)
        {
            Point n = new Point((int)pos.X, (int)pos.Y);
            for (int i = 0; i < Boxes.Count; i++)
            {
                PowerupSetBox box = Boxes[i];
                if (box.Rectangle.Contains(n) && box.State != OptionState.DISABLED)
                {
                    options.setSetPowerupSet(box.set);
                    closing = true;
                    return true;
                }
            }
            return false;
        }

        public void Draw(SpriteBatch batch)
        {
            // Maps offset to the panel's left edge as a fraction of screen width. At 0 it is
            // -0.95, so the 90%-wide panel ends at -0.05 and is fully off screen. At 1 it is 0.05,
            // which centers the panel with 5% margins.
            float opened = offset - 1 + 0.05f;
            Rectangle rect = new Rectangle((int)(Utility.screenOrigin.X + Utility.screenSize.X * opened),
                (int)(Utility.screenOrigin.Y + Utility.screenSize.Y * 0.05f), (int)(Utility.screenSize.X * 0.9f), (int)(Utility.screenSize.Y * 0.9f));
            batch.Draw(square.Img, rect, borderColor * offset);
            // Drawing the fill 3 pixels inside the frame leaves a 3-pixel border; this draw must
            // come after the frame draw.
            batch.Draw(square.Img, new Rectangle(rect.Left + border, rect.Top + border, rect.Width - border * 2, rect.Height - border * 2), innerColor * offset);

            // Boxes keep their fixed positions and receive offset for their own drawing.
            foreach (PowerupSetBox box in Boxes)
            {
                box.Draw(batch, offset);
            }
        }
    }
}
