/*
 * Animates a popup that slides up from the bottom edge of the screen, holds, then slides back
 * down. Update subtracts frame time and steps state through RAISING, WAITING, LOWERING and
 * REMOVABLE, recomputing percent and pos. Draw then reads percent and pos to size the frame, icon
 * and text. The static frame, images and fonts are shared by all instances and must be set before
 * any Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityPong
{
    public class Notification
    {
        /// <summary>
        /// Phase lengths, in the same units as the elapsed value passed to Update; a full cycle
        /// lasts raiseTimer + waitTimer + lowerTimer.
        /// </summary>
        const float raiseTimer = 1;
        const float waitTimer = 3;
        const float lowerTimer = 1;

        /// <summary>
        /// Zero-height rectangle, centered horizontally, whose Top sits on the bottom edge of the
        /// screen; the animated panel keeps its bottom edge on this line.
        /// </summary>
        Rectangle startRec;
        Rectangle pos;

        string text1;
        string text2;
        string text3;

        float timer;
        /// <summary>
        /// Progress of the current slide, which Draw also uses to squash the icon and text
        /// vertically along with the panel.
        /// </summary>
        float percent;

        public NotifState state;

        public static Picture frame;
        public static List<Picture> images;
        public static SpriteFont font1;
        public static SpriteFont font2;

        private Vector2 finalDim
        {
            get
            {
                return new Vector2(450, 70) * Utility.scaleFactor;
            }
        }
        
        int rank;

        public Notification(string words1, string words2, int achieveRank)
        {
            text1 = words1;
            char[] delimiter= {'\n'};
            // Only the first two newline-separated parts are kept: text2 always, and text3 only
            // when a newline is present.
            string[] splitWords = words2.Split(delimiter);
            text2 = splitWords[0];
            text3 = "";
            if (splitWords.Length > 1)
            {
                text3 = splitWords[1];
            }
            rank = achieveRank;

            startRec = new Rectangle((int) (Utility.screenCenter.X - finalDim.X /2), (int) (Utility.screenOrigin.Y + Utility.screenSize.Y), (int) finalDim.X, 0);
            pos = startRec;
            state = NotifState.RAISING;
            timer = raiseTimer;
        }

        public void Update(float elapsed)
        {
            timer -= elapsed;
            if (state == NotifState.RAISING)
            {
                percent = 1 - Utility.toPercent(timer, 0, raiseTimer);
                // Top works out to startRec.Top - percent * finalDim.Y with height percent *
                // finalDim.Y, so the panel grows upward from the screen edge; at scale factor 1
                // and percent 0.5 it is 35 pixels tall.
                pos = new Rectangle(startRec.Left, (int) (startRec.Top - finalDim.Y + (1-percent) * finalDim.Y), startRec.Width, (int) (percent * finalDim.Y));
                if (timer <= 0)
                {
                    state = NotifState.WAITING;
                    // Adding instead of assigning carries the last frame's overshoot into the next
                    // phase, so a timer of -0.02 becomes 2.98 and the total duration stays steady.
                    timer += waitTimer;
                }
            }
            else if (state == NotifState.WAITING)
            {
                if (timer <= 0)
                {
                    state = NotifState.LOWERING;
                    timer += lowerTimer;
                }
            }
            else if (state == NotifState.LOWERING)
            {
                // Using toPercent directly, rather than 1 minus it, runs the raise in reverse, so
                // the same rectangle formula shrinks the panel back toward the screen edge.
                percent = Utility.toPercent(timer, 0, lowerTimer);
                pos = new Rectangle(startRec.Left, (int)(startRec.Top - finalDim.Y + (1-percent) * finalDim.Y), startRec.Width, (int)(percent * finalDim.Y));
                if (timer <= 0)
                {
                    state = NotifState.REMOVABLE;
                }
            }
        }

        public void Draw(SpriteBatch batch)
        {
            int pad = 3;
            float scalar = Utility.scaleFactor;
            batch.Draw(frame.Img, pos, Color.White);
            // Drawing the frame a second time, 3 pixels inside the first and tinted LawnGreen,
            // leaves a white border around a green panel.
            batch.Draw(frame.Img, new Rectangle(pos.Left + pad, pos.Top + pad, pos.Width - 2 * pad, pos.Height - 2 * pad), Color.LawnGreen);

            // The icon is picked by rank and drawn as a square of side finalDim.Y minus 20 scaled
            // pixels, with its height multiplied by percent.
            batch.Draw(images[rank].Img, new Rectangle((int) (pos.Left + 10 * scalar), (int) (pos.Top + 10 * scalar * percent), (int) (finalDim.Y - 20 * scalar), (int) (percent * (finalDim.Y - 20 * scalar))), Color.White);

            batch.DrawString(font1, text1, new Vector2(pos.Center.X - 150 * scalar, pos.Center.Y - 30 * scalar * percent), Color.Black, 0f, Vector2.Zero, new Vector2(0.4f, percent * 0.4f) * scalar, SpriteEffects.None, 0f);

            // With a second line, text2 moves up and text3 is placed below it; with one line,
            // text2 sits near the panel's middle.
            if (text3 != "")
            {
                batch.DrawString(font2, text2, new Vector2(pos.Center.X - 110 * scalar, pos.Center.Y - 8 * scalar * percent), Color.Black, 0f, Vector2.Zero, new Vector2(0.4f, percent * 0.4f) * scalar, SpriteEffects.None, 0f);
                batch.DrawString(font2, text3, new Vector2(pos.Center.X - 110 * scalar, pos.Center.Y + 7 * scalar * percent), Color.Black, 0f, Vector2.Zero, new Vector2(0.4f, percent * 0.4f) * scalar, SpriteEffects.None, 0f);
            }
            else
            {
                batch.DrawString(font2, text2, new Vector2(pos.Center.X - 110 * scalar, pos.Center.Y - 1 * scalar * percent), Color.Black, 0f, Vector2.Zero, new Vector2(0.4f, percent * 0.4f) * scalar, SpriteEffects.None, 0f);
            }
        }
    }
}
