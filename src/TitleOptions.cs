/*
 * Builds, runs and draws the options screen. initialize stores the shared GameOptions and makes
 * the cursors, and setUp lays out every box and slider in fractions of the screen area, so
 * initialize must come first because setUp reads the stored volumes. Each frame Update moves one
 * cursor per connected pad and turns an A or RB press into a click. Clicks write straight into
 * GameOptions: toggles, purchases with points, volumes and flags. adjustToggleBoxes then copies
 * the options back into box states and slider values, so what is drawn always follows the options.
 * While the Submenu is open, it receives the cursors in place of the page.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityPong
{
    /// <summary>
    /// The options screen opened from the title menu. Page 0 holds the powerup, song, volume and
    /// switch controls; page 1 lists the achievements. Every pad steers its own cursor.
    /// </summary>
    public class TitleOptions
    {
        /// <summary>
        /// Number of achievement rows on page 1. The first row shown is achievePage *
        /// achievesPerPage, and the Next button stops once no goal lies beyond the current page.
        /// </summary>
        const int achievesPerPage = 10;

        Control control;
        SpriteFont titlefont, optionfont, scorefont;
        GameOptions options;
        /// <summary>
        /// Kept so that clearing saved data can call initialize again with the same crosshair
        /// pictures.
        /// </summary>
        Dictionary<Color, Picture> crosshairs;
        /// <summary>
        /// Update and Draw pair cursors[i] with control.cStates[i], so this list needs at least as
        /// many entries as cStates.
        /// </summary>
        List<Cursor> cursors;
        List<Picture> achievePics;
        /// <summary>
        /// Multiplier from setUp for text sizes and for the pixel offsets of labels inside boxes.
        /// </summary>
        float scale;

        /// <summary>
        /// Opened by the Powerup Sets button. While it is open, Update hands it the cursors, and
        /// Draw paints it over the page.
        /// </summary>
        Submenu submenu;
        List<PowerupBox> powerupBoxes;
        List<OptionBox> songBoxes;
        List<OptionBox> titleSongBoxes;
        OptionBox rumbleBox, scoremodeBox;
        OptionBox setsBox, fullScreenBox, clearBox, achieveBox;
        OptionBox backBox, prevBox, nextBox;
        /// <summary>
        /// One slider per VolumeType, in the enum's order, so slider i is (VolumeType)i.
        /// </summary>
        List<Slider> sliders;
        /// <summary>
        /// Draw indexes this by slider number, so the labels follow VolumeType order and need one
        /// entry per VolumeType value.
        /// </summary>
        static readonly string[] sliderNames = { "Sound Effects", "Music", "Voice" };

        /// <summary>
        /// 0 is the options page and 1 is the achievement list. click and Draw branch on it, and B
        /// or Back resets it to 0 before leaving the screen.
        /// </summary>
        int page;
        /// <summary>
        /// Zero-based page of the achievement list. It is changed only by the Previous and Next
        /// buttons.
        /// </summary>
        int achievePage;

        /// <summary>
        /// Stores only the controls and fonts. initialize and then setUp must run before Update or
        /// Draw.
        /// </summary>
        public TitleOptions(Control c, SpriteFont tf, SpriteFont of, SpriteFont sf)
        {
            control = c;
            titlefont = tf;
            optionfont = of;
            scorefont = sf;
        }

        /// <summary>
        /// Replaces the options and rebuilds every cursor, which returns them to their starting
        /// state. It is also called after saved data is cleared. The dictionary must hold a
        /// crosshair for every player colour, or the indexer throws KeyNotFoundException.
        /// </summary>
        public void initialize(Dictionary<Color, Picture> crosshairs, GameOptions options)
        {
            this.crosshairs = crosshairs;
            this.options = options;
            cursors = new List<Cursor>();
            foreach (PlayerIndex index in Utility.GetValues<PlayerIndex>())
                cursors.Add(new Cursor(crosshairs[Control.PlayerColor(index)], 0f));
        }

        /// <summary>
        /// Turns fractions of the play area into a pixel rectangle, truncating each value. With
        /// origin (0,0) and size (1280,720), screenRect(0.02, 0.62, 0.2, 0.07) gives X 25, Y 446,
        /// width 256 and height 50.
        /// </summary>
        private Rectangle screenRect(float x, float y, float w, float h)
        {
            return new Rectangle((int)(Utility.screenOrigin.X + Utility.screenSize.X * x), (int)(Utility.screenOrigin.Y + Utility.screenSize.Y * y),
                (int)(Utility.screenSize.X * w), (int)(Utility.screenSize.Y * h));
        }

        /// <summary>
        /// The label sits 6 by 4 scaled pixels inside the top-left corner, in green at half the
        /// scale.
        /// </summary>
        private OptionBox makeButton(Picture square, Rectangle rect, string words)
        {
            OptionBox box = new OptionBox(square, rect, 2, false);
            box.setWords(optionfont, words, new Vector2(rect.X + 6 * scale, rect.Y + 4 * scale), Color.LawnGreen, 0.5f * scale);
            return box;
        }

        /// <summary>
        /// The size given to screenRect is 0 because both sides are then set to 16 * scale. The x
        /// picture covers the same square, and the label starts 6 scaled pixels to its right.
        /// </summary>
        private OptionBox makeCheckbox(Picture box, Picture x, float posX, float posY, string words)
        {
            Rectangle rect = screenRect(posX, posY, 0, 0);
            rect.Width = rect.Height = (int)(16 * scale);
            OptionBox check = new OptionBox(box, rect, 0, false);
            check.setPicture(x, rect);
            check.setWords(optionfont, words, new Vector2(rect.Right + 6 * scale, rect.Y - 2 * scale), Color.LawnGreen, 0.5f * scale);
            return check;
        }

        public void setUp(float scale, Dictionary<string, Picture> worldTexts, Dictionary<string, Picture> powerupTexts, List<Picture> achievePics)
        {
            this.scale = scale;
            this.achievePics = achievePics;
            Picture square = worldTexts["square"];
            submenu = new Submenu(control, square, titlefont, optionfont, scorefont);

            // Powerups fill a grid of 7 columns on the left.
            powerupBoxes = new List<PowerupBox>();
            // Both side and gap come from the screen height, so the cells stay square whatever the
            // aspect ratio. With a height of 720, side is 61.2, gap is 7.92, and each step is
            // 69.12 pixels.
            PType[] types = Utility.allPTypes();
            float side = Utility.screenSize.Y * 0.085f, gap = Utility.screenSize.Y * 0.011f;
            for (int i = 0; i < types.Length; i++)
            {
                // Type i goes to column i % 7 and row i / 7. For example, i = 9 lands in column 2,
                // row 1.
                Rectangle rect = new Rectangle((int)(Utility.screenOrigin.X + Utility.screenSize.X * 0.02f + (side + gap) * (i % 7)),
                    (int)(Utility.screenOrigin.Y + Utility.screenSize.Y * 0.12f + (side + gap) * (i / 7)), (int)side, (int)side);
                // The powerup picture is inset 3 pixels on every side of its box.
                Rectangle sub = new Rectangle(rect.X + 3, rect.Y + 3, rect.Width - 6, rect.Height - 6);
                // powerupTexts needs a picture under each type's string form, or the indexer
                // throws.
                powerupBoxes.Add(new PowerupBox(square, rect, 2, true, powerupTexts[Powerup.typeAsStr(types[i])], sub, types[i]));
            }

            // Game songs sit in two columns on the right.
            songBoxes = new List<OptionBox>();
            for (int i = 0; i < SoundHandler.gameSongs.Count; i++)
            {
                // Even indexes go in the column at 0.46 and odd ones in the column at 0.72, with
                // rows 0.07 apart. For example, song 3 sits at (0.72, 0.19).
                Rectangle rect = screenRect(0.46f + 0.26f * (i % 2), 0.12f + 0.07f * (i / 2), 0.25f, 0.06f);
                OptionBox box = new OptionBox(square, rect, 2, true);
                // Box i is labelled and later matched by its index into gameSongs. clickSong and
                // adjustToggleBoxes both rely on this pairing.
                box.setWords(optionfont, SoundHandler.indexAsString(i), new Vector2(rect.X + 6 * scale, rect.Y + 4 * scale), Color.LawnGreen, 0.45f * scale);
                songBoxes.Add(box);
            }

            titleSongBoxes = new List<OptionBox>();
            titleSongBoxes.Add(makeCheckbox(worldTexts["box"], worldTexts["x"], 0.46f, 0.565f, "Title Song 1"));
            titleSongBoxes.Add(makeCheckbox(worldTexts["box"], worldTexts["x"], 0.72f, 0.565f, "Title Song 2"));

            sliders = new List<Slider>();
            foreach (VolumeType type in Utility.GetValues<VolumeType>())
            {
                // sliders.Count is the number of sliders already made, so slider n sits at y =
                // 0.63 + 0.065n. Draw puts each label 0.005 higher. The height is 0 because only
                // the position and width are used.
                Rectangle rect = screenRect(0.66f, 0.63f + 0.065f * sliders.Count, 0.3f, 0);
                sliders.Add(new Slider(worldTexts["slide"], worldTexts["slider"], new Vector2(rect.X, rect.Y), options.getVol(type), 1, rect.Width));
            }

            rumbleBox = makeCheckbox(worldTexts["box"], worldTexts["x"], 0.46f, 0.83f, "Rumble");
            scoremodeBox = makeCheckbox(worldTexts["box"], worldTexts["x"], 0.72f, 0.83f, "Score Mode");

            setsBox = makeButton(square, screenRect(0.02f, 0.62f, 0.2f, 0.07f), "Powerup Sets");
            achieveBox = makeButton(square, screenRect(0.23f, 0.62f, 0.2f, 0.07f), "Achievements");
            fullScreenBox = makeButton(square, screenRect(0.46f, 0.9f, 0.25f, 0.07f), "Full Screen");
            clearBox = makeButton(square, screenRect(0.72f, 0.9f, 0.25f, 0.07f), "Clear Saved Data");

            backBox = makeButton(square, screenRect(0.02f, 0.9f, 0.2f, 0.07f), "Options");
            prevBox = makeButton(square, screenRect(0.56f, 0.9f, 0.2f, 0.07f), "Previous");
            nextBox = makeButton(square, screenRect(0.78f, 0.9f, 0.2f, 0.07f), "Next");

            // Sets the states at once, so the first drawn frame already matches the options.
            adjustToggleBoxes();
        }

        /// <summary>
        /// A lock outranks the enabled flag, so a locked item shows as DISABLED even if it is
        /// switched on.
        /// </summary>
        private static OptionState toggleState(bool locked, bool enabled)
        {
            if (locked)
                return OptionState.DISABLED;
            return enabled ? OptionState.SELECTED : OptionState.IDLE;
        }

        /// <summary>
        /// Update calls this every frame. The (VolumeType)i cast depends on the sliders having been
        /// built in enum order.
        /// </summary>
        public void adjustToggleBoxes()
        {
            foreach (PowerupBox box in powerupBoxes)
                box.State = toggleState(options.isLocked(box.type), options.isEnabled(box.type));
            for (int i = 0; i < songBoxes.Count; i++)
                songBoxes[i].State = toggleState(options.isLocked(SoundHandler.gameSongs[i]), options.isEnabled(SoundHandler.gameSongs[i]));
            // The title songs, rumble and score mode have no lock, so they are only ever SELECTED
            // or IDLE.
            titleSongBoxes[0].State = toggleState(false, options.tsong1on);
            titleSongBoxes[1].State = toggleState(false, options.tsong2on);
            rumbleBox.State = toggleState(false, options.rumble);
            scoremodeBox.State = toggleState(false, options.scoremode);
            for (int i = 0; i < sliders.Count; i++)
                sliders[i].Val = options.getVol((VolumeType)i);
        }

        /// <summary>
        /// A locked powerup with a positive cost is bought with achievePoints; unlockedPoints is
        /// the lifetime total and is never spent. Trial-only items (cost -1) are not sold.
        /// </summary>
        private void clickPowerup(PType type)
        {
            // An unlocked item simply toggles. A locked one is bought only when it has a positive
            // cost and there are enough points. For example, 30 points and a cost of 25 leave 5
            // points and the item unlocked and switched on. A cost of 0 is never bought.
            if (!options.isLocked(type))
            {
                options.togglePup(type);
            }
            else if (options.powercost[type] > 0 && options.achievePoints >= options.powercost[type])
            {
                options.achievePoints -= options.powercost[type];
                options.powerlock[type] = false;
                options.poweron[type] = true;
                // The purchase counts by 1 toward achievement goals 0, 1 and 2.
                options.achieveGoals[0].update(options, 1);
                options.achieveGoals[1].update(options, 1);
                options.achieveGoals[2].update(options, 1);
            }
        }

        /// <summary>
        /// Follows the same rules as clickPowerup, but songcost, songlock and songon are indexed by
        /// the song's place in gameSongs, and only goal 3 is credited.
        /// </summary>
        private void clickSong(int index)
        {
            Song song = SoundHandler.gameSongs[index];
            if (!options.isLocked(song))
            {
                options.toggleSong(song);
            }
            else if (options.songcost[index] > 0 && options.achievePoints >= options.songcost[index])
            {
                options.achievePoints -= options.songcost[index];
                options.songlock[index] = false;
                options.songon[index] = true;
                options.achieveGoals[3].update(options, 1);
            }
        }

        /// <summary>
        /// The cursor position is truncated to a Point for the box tests. On page 0 every check
        /// below runs, and none stops early, so one click acts on every box that contains the
        /// point.
        /// </summary>
        private void click(Vector2 pos, Game game)
        {
            Point n = new Point((int)pos.X, (int)pos.Y);
            if (page == 1)
            {
                // On page 1 at most one button reacts, and the return keeps the hidden page-0
                // boxes from reacting. With 25 goals, Next stops at achievePage 2, because (2 + 1)
                // * 10 = 30 is not below 25.
                if (backBox.Rectangle.Contains(n))
                    page = 0;
                else if (prevBox.Rectangle.Contains(n) && achievePage > 0)
                    achievePage--;
                else if (nextBox.Rectangle.Contains(n) && (achievePage + 1) * achievesPerPage < options.achieveGoals.Count)
                    achievePage++;
                return;
            }
            foreach (PowerupBox box in powerupBoxes)
                if (box.Rectangle.Contains(n))
                    clickPowerup(box.type);
            for (int i = 0; i < songBoxes.Count; i++)
                if (songBoxes[i].Rectangle.Contains(n))
                    clickSong(i);
            for (int i = 0; i < titleSongBoxes.Count; i++)
                if (titleSongBoxes[i].Rectangle.Contains(n))
                    options.toggleTitleSong(i);
            for (int i = 0; i < sliders.Count; i++)
            {
                // The slider gets the exact float position. When it reports a hit, its new value
                // goes to the volume for its index, and any type other than SFX and MUSIC is
                // treated as voice.
                if (sliders[i].click(pos))
                {
                    if ((VolumeType)i == VolumeType.SFX)
                        options.Sfxvol = sliders[i].Val;
                    else if ((VolumeType)i == VolumeType.MUSIC)
                        options.Musvol = sliders[i].Val;
                    else
                        options.Voicevol = sliders[i].Val;
                }
            }
            if (rumbleBox.Rectangle.Contains(n))
                options.rumble = !options.rumble;
            if (scoremodeBox.Rectangle.Contains(n))
                options.scoremode = !options.scoremode;
            // Once open, the Submenu takes all presses from the next Update on.
            if (setsBox.Rectangle.Contains(n))
                submenu.Open();
            if (achieveBox.Rectangle.Contains(n))
                page = 1;
            if (fullScreenBox.Rectangle.Contains(n))
                game.toggleFullScreen();
            // After the saved data is deleted, the game supplies fresh options. The boxes keep
            // their layout but follow the new options, because adjustToggleBoxes reads
            // this.options.
            if (clearBox.Rectangle.Contains(n))
            {
                GameOptions.ClearSavedData();
                initialize(crosshairs, game.makeNewOptions());
            }
        }

        /// <summary>
        /// Runs pads in cStates order, skipping any that are not connected. A press of A or RB is
        /// handled before B or Back, so if both arrive in the same frame, only the click happens.
        /// </summary>
        public void Update(float elapsed, Game game)
        {
            for (int i = 0; i < control.cStates.Count; i++)
            {
                ControlState cs = control.cStates[i];
                if (!cs.CState.IsConnected)
                    continue;
                // The stick's Y is negated so that pushing it up moves the cursor up the screen,
                // where Y grows downward. The D-pad adds 1 more on each axis, so full stick plus
                // D-pad right gives X = 2.
                Vector2 direction = cs.LeftStick * new Vector2(1, -1);
                direction.X += (cs.DPad.Right == ButtonState.Pressed ? 1 : 0) - (cs.DPad.Left == ButtonState.Pressed ? 1 : 0);
                direction.Y += (cs.DPad.Down == ButtonState.Pressed ? 1 : 0) - (cs.DPad.Up == ButtonState.Pressed ? 1 : 0);
                cursors[i].simpleMove(direction);
                cursors[i].Update(elapsed);
                // While the Submenu is open it takes the presses itself.
                if (submenu.open)
                    continue;
                // The press counts only when the cursor reports itself Capturable. The capture
                // sound plays before the click is handled.
                if ((cs.AState == State.PRESSED || cs.RBState == State.PRESSED) && cursors[i].Capturable)
                {
                    cursors[i].capture();
                    SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                    click(cursors[i].Position, game);
                }
                else if (cs.BState == State.PRESSED || cs.BackState == State.PRESSED)
                {
                    // The return skips the remaining pads, the Submenu update and
                    // adjustToggleBoxes for this frame, and page is reset so the screen reopens on
                    // the options page.
                    page = 0;
                    game.exitOptions();
                    return;
                }
            }
            // The Submenu is updated once per frame, with every cursor, after all pads have moved.
            if (submenu.open)
                submenu.Update(elapsed, cursors, options);
            // Locks and enabled items also change through the Submenu and checkForUpgrade, so
            // the boxes follow the options every frame.
            adjustToggleBoxes();
        }

        private void drawText(SpriteBatch batch, SpriteFont font, string text, float x, float y, Color color, float size)
        {
            // The position is a fraction of the play area, and the size is multiplied by scale.
            batch.DrawString(font, text, Utility.screenOrigin + Utility.screenSize * new Vector2(x, y), color, 0f, Vector2.Zero, size * scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// A cost of -1 marks an item that only the full game unlocks.
        /// </summary>
        private void drawCost(SpriteBatch batch, int cost)
        {
            // Any cost of 0 or less shows the full-game text, not only -1.
            drawText(batch, scorefont, cost > 0 ? "Cost: " + cost : "Unlocked in the full game", 0.02f, 0.86f, Color.Gold, 0.8f);
        }

        /// <summary>
        /// Runs once for each connected cursor. Two cursors over different boxes draw their text at
        /// the same place, one over the other.
        /// </summary>
        private void drawHover(SpriteBatch batch, Point n)
        {
            foreach (PowerupBox box in powerupBoxes)
            {
                if (box.Rectangle.Contains(n))
                {
                    drawText(batch, optionfont, Powerup.typeAsName(box.type), 0.02f, 0.7f, Color.DodgerBlue, 0.6f);
                    drawText(batch, scorefont, Powerup.powerupDescription(box.type), 0.02f, 0.76f, Color.White, 0.8f);
                    if (options.isLocked(box.type))
                        drawCost(batch, options.powercost[box.type]);
                }
            }
            // A song box shows only its cost, and only while it is locked, with no name or
            // description.
            for (int i = 0; i < songBoxes.Count; i++)
            {
                if (songBoxes[i].Rectangle.Contains(n) && options.isLocked(SoundHandler.gameSongs[i]))
                    drawCost(batch, options.songcost[i]);
            }
        }

        private void drawAchievements(SpriteBatch batch)
        {
            drawText(batch, titlefont, "Achievements", 0.02f, 0.01f, Color.LawnGreen, 0.5f);
            // For achievePage 2 this is 20. Min shortens the last page when fewer goals remain.
            int first = achievePage * achievesPerPage;
            for (int i = first; i < Math.Min(first + achievesPerPage, options.achieveGoals.Count); i++)
            {
                AchieveGoal goal = options.achieveGoals[i];
                // Rows are 0.078 of the height apart, so row 9 of a page starts at 0.812.
                float y = 0.11f + 0.078f * (i - first);
                Rectangle rect = screenRect(0.02f, y, 0, 0.07f);
                // Makes the icon square, with a side of 7% of the screen height.
                rect.Width = rect.Height;
                // achievePics is indexed by the goal's rank, and a goal that is not yet gotten is
                // tinted gray.
                batch.Draw(achievePics[goal.rank].Img, rect, goal.gotten ? Color.White : Color.Gray);
                drawText(batch, scorefont, goal.name, 0.08f, y, goal.gotten ? Color.LawnGreen : Color.White, 0.75f);
                drawText(batch, scorefont, goal.description, 0.08f, y + 0.035f, Color.Gray, 0.75f);
                // Types other than NUMBER and TIME show no progress. TIME values are truncated to
                // whole numbers.
                string progress = "";
                if (goal.type == AchieveType.NUMBER)
                    progress = goal.numProgress + "/" + goal.numProgressMax;
                else if (goal.type == AchieveType.TIME)
                    progress = (int)goal.timeProgress + "/" + (int)goal.timeProgressMax;
                drawText(batch, scorefont, progress, 0.7f, y, Color.White, 0.75f);
                drawText(batch, scorefont, goal.gotten ? "Gotten" : "", 0.86f, y, Color.LawnGreen, 0.75f);
            }
            backBox.Draw(batch);
            prevBox.Draw(batch);
            nextBox.Draw(batch);
            // achievePage is zero-based, so the number shown is one higher.
            drawText(batch, scorefont, "Page " + (achievePage + 1), 0.4f, 0.92f, Color.White, 0.8f);
        }

        /// <summary>
        /// Whichever page is shown, the Submenu is drawn over it and the cursors are drawn last,
        /// above everything.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            if (page == 1)
            {
                drawAchievements(batch);
            }
            else
            {
                drawText(batch, titlefont, "Options", 0.02f, 0.01f, Color.LawnGreen, 0.5f);
                drawText(batch, optionfont, "Points: " + options.achievePoints, 0.46f, 0.03f, Color.Gold, 0.6f);
                foreach (PowerupBox box in powerupBoxes)
                    box.Draw(batch);
                foreach (OptionBox box in songBoxes)
                    box.Draw(batch);
                foreach (OptionBox box in titleSongBoxes)
                    box.Draw(batch);
                for (int i = 0; i < sliders.Count; i++)
                {
                    drawText(batch, optionfont, sliderNames[i], 0.46f, 0.625f + 0.065f * i, Color.LawnGreen, 0.5f);
                    sliders[i].Draw(batch);
                }
                rumbleBox.Draw(batch);
                scoremodeBox.Draw(batch);
                setsBox.Draw(batch);
                achieveBox.Draw(batch);
                fullScreenBox.Draw(batch);
                clearBox.Draw(batch);
                // Hover text is drawn only for cursors of connected pads, with the same index
                // pairing as Update.
                for (int i = 0; i < cursors.Count; i++)
                    if (control.cStates[i].CState.IsConnected)
                        drawHover(batch, new Point((int)cursors[i].Position.X, (int)cursors[i].Position.Y));
                Utility.drawButtonFunction(batch, optionfont, Buttons.A, Utility.screenOrigin + Utility.screenSize * new Vector2(0.05f, 0.95f), "Select", Color.LawnGreen, 0.5f, 0.5f, new Vector2(0.015f, -0.035f));
                Utility.drawButtonFunction(batch, optionfont, Buttons.B, Utility.screenOrigin + Utility.screenSize * new Vector2(0.25f, 0.95f), "Back", Color.LawnGreen, 0.5f, 0.5f, new Vector2(0.015f, -0.035f));
            }
            if (submenu.open)
                submenu.Draw(batch);
            for (int i = 0; i < cursors.Count; i++)
                if (control.cStates[i].CState.IsConnected)
                    cursors[i].Draw(batch);
        }
    }
}
