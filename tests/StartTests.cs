/*
 * Follows start-up from the initial screen through sign-in and storage selection to the title, and
 * checks that Y on the title reselects storage and reloads the options. It also checks the warning
 * given to a pad that is not signed in, and the GameOptions Save and Load round trip with and
 * without a storage device. Utility.message and Utility.storageDevice are static and are checked
 * after each path.
 */
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GravityPong.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRunsSignInAndStorageSelectionToTheTitle()
        {
            // Built with start set to false, the harness stays on the initial screen until a pad
            // presses Start.
            using (Harness h = new Harness(start: false))
            {
                Assert.Equal("INITIAL", h.State);
                h.Press(0, Pads.Start);
                h.Until(() => h.State == "TITLE");
                // A normal start leaves no message, a selected storage device, and the title music
                // as the active song.
                Assert.Equal("", Utility.message);
                Assert.NotNull(Utility.storageDevice);
                Assert.Same(SoundHandler.titleMusic, MediaPlayer.Queue.ActiveSong);
            }
        }

        [Fact]
        public void YOnTheTitleReselectsStorageAndReloadsTheOptions()
        {
            using (Harness h = new Harness())
            {
                // The saved value is 5 while memory holds 7. Y reloads from the file, so 5 wins,
                // and the title options hold the same new object.
                h.Options.achievePoints = 5;
                GameOptions.Save(h.Options);
                h.Options.achievePoints = 7;
                h.Press(0, Pads.Y);
                h.Until(() => h.State == "TITLE");
                Assert.Equal(5, h.Options.achievePoints);
                Assert.Same(h.Options, Harness.Get<GameOptions>(h.Get<TitleOptions>("titleOptions"), "options"));
            }
        }

        [Fact]
        public void APadNotSignedInGetsAWarningAndTheDefaults()
        {
            // Pressed while loading still runs, so the title waits for its last step.
            using (Harness h = new Harness(2, start: false, settle: 1))
            {
                // A pad that is not signed in still reaches the title, with this warning, no
                // storage device and default options such as scoremode on.
                h.Press(1, Pads.Start);
                h.Until(() => h.State == "TITLE");
                Assert.Equal("Warning:  Player not signed in.  Please reselect storage device.", Utility.message);
                Assert.Null(Utility.storageDevice);
                Assert.True(h.Options.scoremode);
            }
        }

        [Fact]
        public void SaveThenLoadGivesBackChangedValues()
        {
            using (Harness h = new Harness())
            {
                GameOptions options = h.Options;
                // A powerup toggle, a volume, goal 19's progress and the points are all changed
                // before saving, and each must come back from Load.
                options.togglePup(PType.SPEED_UP);
                options.Voicevol = 0.25f;
                options.achieveGoals[19].update(options, 7);
                options.achievePoints = 1234;
                GameOptions.Save(options);

                GameOptions loaded = GameOptions.Load();
                Assert.Equal("", Utility.message);
                Assert.False(loaded.isEnabled(PType.SPEED_UP));
                Assert.True(loaded.isEnabled(PType.MULTIBALL));
                Assert.Equal(0.25f, loaded.Voicevol);
                Assert.Equal(7, loaded.achieveGoals[19].numProgress);
                Assert.Equal(1234, loaded.achievePoints);
            }
        }

        [Fact]
        public void WithoutAStorageDeviceLoadGivesTheDefaultsAndSaysWhy()
        {
            using (Harness h = new Harness())
            {
                GameOptions options = h.Options;
                options.achievePoints = 1234;
                GameOptions.Save(options);
                // With the device cleared after saving, Load ignores the file and returns
                // defaults: 0 points, voice volume 1 and the full list of 50 goals, with a warning
                // message.
                Utility.storageDevice = null;

                GameOptions loaded = GameOptions.Load();
                Assert.Equal("Warning:  Storage device not selected/connected.  Cannot load from file.", Utility.message);
                Assert.Equal(0, loaded.achievePoints);
                Assert.Equal(1f, loaded.Voicevol);
                Assert.Equal(50, loaded.achieveGoals.Count);
            }
        }
    }
}
