/*
 * Exercises the options screen by steering pad one's on-screen cursor with the left stick and
 * pressing A on boxes whose rectangles come from the title options object's private fields. Enter
 * moves from the title to the options state, Part reads a named field inside the game's
 * titleOptions, and Click moves the cursor onto a target point before pressing. The tests cover
 * toggling and buying powerups and songs, the trial-mode lock, the powerup-set submenu, a volume
 * slider, the switches, clearing saved data and paging through achievements. Some tests change
 * GameOptions fields directly and then check how the screen reacts.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GravityPong.Tests
{
    /// <summary>
    /// The options screen, entered from the title and used with pad one's cursor.
    /// </summary>
    public class OptionsTests
    {
        static Harness Enter()
        {
            Harness h = new Harness();
            // Title entry 3 opens the options screen.
            h.Pick(3);
            Assert.Equal("OPTIONS", h.State);
            return h;
        }

        static T Part<T>(Harness h, string name)
        {
            // The lookup has two levels: the game's titleOptions field first, then the named field
            // inside that object.
            return Harness.Get<T>(h.Get<TitleOptions>("titleOptions"), name);
        }

        static Rectangle PowerupBox(Harness h, PType type)
        {
            // The box is looked up again on every call, so a list the screen has rebuilt is still
            // seen.
            return Part<List<PowerupBox>>(h, "powerupBoxes").Find(b => b.type == type).Rectangle;
        }

        /// <summary>
        /// Moves pad one's cursor onto the point with the left stick and presses A there.
        /// </summary>
        static void Click(Harness h, Vector2 at)
        {
            // The cursor reference is kept across frames, so the loop reads its live Position as
            // the game moves it.
            Cursor cursor = Part<List<Cursor>>(h, "cursors")[0];
            // Each frame tilts the stick by a tenth of the remaining offset, so the push shrinks
            // as the cursor nears the target. The loop stops within 1.5 pixels or after 400
            // frames.
            for (int i = 0; i < 400 && Vector2.Distance(cursor.Position, at) > 1.5f; i++)
            {
                Pads.Stick(h.Pads[0], Pads.LeftX, (at - cursor.Position) * 0.1f);
                h.Frame();
            }
            // The stick is centred before waiting until the cursor is Capturable, and the 3-pixel
            // range allows for drift after the loop has stopped.
            Pads.Stick(h.Pads[0], Pads.LeftX, Vector2.Zero);
            h.Until(() => cursor.Capturable);
            Assert.InRange(Vector2.Distance(cursor.Position, at), 0, 3);
            h.Press(0, Pads.A);
        }

        /// <summary>
        /// Aims at the rectangle's integer centre.
        /// </summary>
        static void Click(Harness h, Rectangle box)
        {
            Click(h, new Vector2(box.Center.X, box.Center.Y));
        }

        [Fact]
        public void ToggledPowerupIsSavedOnLeavingAndComesBackNextRun()
        {
            using (Harness h = Enter())
            {
                // Powerups start enabled, so one click turns SPEED_UP off and its box shows IDLE.
                Click(h, PowerupBox(h, PType.SPEED_UP));
                Assert.False(h.Options.isEnabled(PType.SPEED_UP));
                Assert.Equal(OptionState.IDLE, Part<List<PowerupBox>>(h, "powerupBoxes").Find(b => b.type == PType.SPEED_UP).State);
                h.Press(0, Pads.B);
                Assert.Equal("TITLE", h.State);
            }
            // The second harness is built with keepSave and still sees SPEED_UP off, so leaving
            // the screen with B must have written the change. MULTIBALL was never touched and
            // stays enabled.
            using (Harness next = new Harness(keepSave: true))
            {
                Assert.False(next.Options.isEnabled(PType.SPEED_UP));
                Assert.True(next.Options.isEnabled(PType.MULTIBALL));
            }
        }

        [Fact]
        public void BuyingTakesAchievePointsOnlyWhenTheyCoverTheCost()
        {
            using (Harness h = Enter())
            {
                GameOptions options = h.Options;
                // MIRROR_PADDLE is expected to cost 30000. With 29999 nothing changes, and with
                // 80000 the balance drops to 50000, unlockedPoints stays 0, and goals 0 and 2 each
                // gain one unit of progress.
                options.achievePoints = 29999;
                Click(h, PowerupBox(h, PType.MIRROR_PADDLE));
                Assert.True(options.isLocked(PType.MIRROR_PADDLE));
                Assert.Equal(29999, options.achievePoints);
                Assert.Equal(0, options.achieveGoals[0].numProgress);

                options.achievePoints = 80000;
                Click(h, PowerupBox(h, PType.MIRROR_PADDLE));
                Assert.False(options.isLocked(PType.MIRROR_PADDLE));
                Assert.True(options.isEnabled(PType.MIRROR_PADDLE));
                Assert.Equal(50000, options.achievePoints);
                Assert.Equal(0, options.unlockedPoints);
                Assert.Equal(1, options.achieveGoals[0].numProgress);
                Assert.Equal(1, options.achieveGoals[2].numProgress);

                // Song 3 costs 50000 and counts toward "Unlock 2 Songs".
                Click(h, Part<List<OptionBox>>(h, "songBoxes")[3].Rectangle);
                Assert.False(options.songlock[3]);
                Assert.True(options.songon[3]);
                // The song's 50000 cost takes the remaining 50000 down to 0.
                Assert.Equal(0, options.achievePoints);
                Assert.Equal(1, options.achieveGoals[3].numProgress);
            }
        }

        [Fact]
        public void TrialOnlyPowerupIsNotSoldAndUnlocksOnceNotTrial()
        {
            using (Harness h = Enter())
            {
                GameOptions options = h.Options;
                // While trial mode is simulated, CONFUSION cannot be bought even with points to
                // spare, and the points stay at 100000.
                options.achievePoints = 100000;
                Click(h, PowerupBox(h, PType.CONFUSION));
                Assert.True(options.isLocked(PType.CONFUSION));
                Assert.Equal(100000, options.achievePoints);

                // With trial simulation off, a single frame is enough for the screen to unlock
                // CONFUSION, enable it and show its box as SELECTED.
                Guide.SimulateTrialMode = false;
                h.Frame();
                Assert.False(options.isLocked(PType.CONFUSION));
                Assert.True(options.isEnabled(PType.CONFUSION));
                Assert.Equal(OptionState.SELECTED, Part<List<PowerupBox>>(h, "powerupBoxes").Find(b => b.type == PType.CONFUSION).State);
            }
        }

        [Fact]
        public void PowerupSetPickedInTheSubmenu()
        {
            using (Harness h = Enter())
            {
                Click(h, Part<OptionBox>(h, "setsBox").Rectangle);
                Submenu submenu = Part<Submenu>(h, "submenu");
                Assert.True(submenu.open);
                // The click waits until the submenu's opening flag clears.
                h.Until(() => !Harness.Get<bool>(submenu, "opening"));
                PowerupSetBox allOff = Harness.Get<List<PowerupSetBox>>(submenu, "Boxes").Find(b => b.set == PowerupSet.BORING);
                // Picking the BORING set disables every powerup. The submenu then closes, and no
                // powerup box still shows SELECTED.
                Click(h, allOff.Rectangle);
                Assert.Equal(0, h.Options.numPupEnabled());
                h.Until(() => !submenu.open);
                Assert.DoesNotContain(Part<List<PowerupBox>>(h, "powerupBoxes"), b => b.State == OptionState.SELECTED);
            }
        }

        [Fact]
        public void VolumeSliderClickSetsTheVolume()
        {
            using (Harness h = Enter())
            {
                Slider music = Part<List<Slider>>(h, "sliders")[(int)VolumeType.MUSIC];
                Rectangle box = music.Box;
                // Aims (Width - 5) / 2 pixels past the slider's left edge, near the middle of its
                // travel; a box 205 wide gives 100 pixels. The resulting value must fall between
                // 0.45 and 0.55 and be copied to the slider and to MediaPlayer.Volume, while the
                // effects volume stays at 1.
                Click(h, new Vector2(box.X + (box.Width - 5) / 2f, box.Center.Y));
                Assert.InRange(h.Options.Musvol, 0.45f, 0.55f);
                Assert.Equal(h.Options.Musvol, music.Val);
                Assert.Equal(h.Options.Musvol, MediaPlayer.Volume, 3);
                Assert.Equal(1f, h.Options.Sfxvol);
            }
        }

        [Fact]
        public void SwitchesClearSavedDataAndAchievementPages()
        {
            using (Harness h = Enter())
            {
                // Three clicks turn scoremode and rumble off and the second title song on. The
                // save that follows puts these non-default values in the file, so the clear can be
                // shown to reset the file as well.
                Click(h, Part<OptionBox>(h, "scoremodeBox").Rectangle);
                Click(h, Part<OptionBox>(h, "rumbleBox").Rectangle);
                Click(h, Part<List<OptionBox>>(h, "titleSongBoxes")[1].Rectangle);
                Assert.False(h.Options.scoremode);
                Assert.False(h.Options.rumble);
                Assert.True(h.Options.tsong2on);
                GameOptions.Save(h.Options);

                GameOptions before = h.Options;
                // Clearing replaces the GameOptions object with defaults and gives the same new
                // object to the title options. It also refreshes the box states, and a fresh Load
                // returns scoremode on again.
                Click(h, Part<OptionBox>(h, "clearBox").Rectangle);
                Assert.NotSame(before, h.Options);
                Assert.Same(h.Options, Part<GameOptions>(h, "options"));
                Assert.True(h.Options.scoremode);
                Assert.Equal(OptionState.SELECTED, Part<OptionBox>(h, "scoremodeBox").State);
                Assert.True(GameOptions.Load().scoremode);

                Click(h, Part<OptionBox>(h, "fullScreenBox").Rectangle);
                Assert.True(h.Get<GraphicsDeviceManager>("graphics").IsFullScreen);
                // After switching to full screen, all 35 powerup boxes are still present.
                Assert.Equal(35, Part<List<PowerupBox>>(h, "powerupBoxes").Count);

                // The achievements box opens page 1. Six presses of next are expected to end on
                // achievePage 4, not 6, and back returns to page 0.
                Click(h, Part<OptionBox>(h, "achieveBox").Rectangle);
                Assert.Equal(1, Part<int>(h, "page"));
                for (int i = 0; i < 6; i++)
                    Click(h, Part<OptionBox>(h, "nextBox").Rectangle);
                Assert.Equal(4, Part<int>(h, "achievePage"));
                Click(h, Part<OptionBox>(h, "backBox").Rectangle);
                Assert.Equal(0, Part<int>(h, "page"));
            }
        }
    }
}
