/*
 * Checks achievement payouts, progress counting and trial-mode locks on GameOptions directly,
 * without going through the menus. Goals are addressed by their index in achieveGoals and updated
 * with bool, int or float progress, and the notification queue is read from the game's private
 * list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GravityPong.Tests
{
    public class RulesTests
    {
        [Fact]
        public void AchievementsPayOnceQueueNotificationsAndAreCounted()
        {
            using (Harness h = new Harness())
            {
                GameOptions options = h.Options;
                List<Notification> notifications = h.Get<List<Notification>>("notifications");
                List<AchieveGoal> goals = options.achieveGoals;

                // A second update of an already gotten goal pays nothing more. The total is 1000,
                // there is one notification, and goals 16 and 18 each show one unit of progress.
                goals[25].update(options, true);
                goals[25].update(options, true);
                Assert.Equal(1000, options.achievePoints);
                Assert.Equal(1000, options.unlockedPoints);
                Assert.Single(notifications);
                Assert.Equal(1, goals[16].numProgress);
                Assert.Equal(1, goals[18].numProgress);

                // Int progress adds up: 3 and then 4 crosses the target, and numProgress is held
                // at 5 rather than 7.
                goals[0].update(options, 3);
                Assert.False(goals[0].gotten);
                goals[0].update(options, 4);
                Assert.True(goals[0].gotten);
                Assert.Equal(5, goals[0].numProgress);
                // Float progress adds up too: 1799 falls short and adding 2 crosses, bringing the
                // running total to 6999.
                goals[12].update(options, 1799f);
                Assert.False(goals[12].gotten);
                goals[12].update(options, 2f);
                Assert.True(goals[12].gotten);
                Assert.Equal(2000 + 4999, options.achievePoints);

                // Seven more goals complete goal 16 and bring goals 17 and 18 to 11. That makes 11
                // queued notifications.
                for (int i = 26; i < 33; i++)
                    goals[i].update(options, true);
                Assert.True(goals[16].gotten);
                Assert.Equal(11, goals[17].numProgress);
                Assert.Equal(11, goals[18].numProgress);
                Assert.Equal(11, notifications.Count);

                Assert.False(options.tsong2on);
                // With unlockedPoints raised to 499500 before goal 33 pays, its payout switches
                // the second title song on.
                options.unlockedPoints = 499500;
                goals[33].update(options, true);
                Assert.True(options.tsong2on);

                // Game shows the queued notifications one at a time and drops each when it is done.
                h.Until(() => notifications.Count == 11);
            }
        }

        [Fact]
        public void TrialOnlyItemsStayLockedInTrialAndUnlockOnce()
        {
            using (Harness h = new Harness())
            {
                GameOptions options = h.Options;
                // In the simulated trial, CONFUSION and song 5 stay locked while MULTIBALL is
                // available.
                options.checkForUpgrade();
                Assert.True(options.isLocked(PType.CONFUSION));
                Assert.False(options.isEnabled(PType.CONFUSION));
                Assert.True(options.songlock[5]);
                Assert.False(options.isLocked(PType.MULTIBALL));

                // Leaving trial mode unlocks and enables CONFUSION, unlocks song 5 and turns song
                // 11 on, but QUAD_BALL stays locked.
                Guide.SimulateTrialMode = false;
                options.checkForUpgrade();
                Assert.False(options.isLocked(PType.CONFUSION));
                Assert.True(options.isEnabled(PType.CONFUSION));
                Assert.False(options.songlock[5]);
                Assert.True(options.songon[11]);
                Assert.True(options.isLocked(PType.QUAD_BALL));

                // After the player turns CONFUSION off, another checkForUpgrade does not enable it
                // again, so the unlock applies once. A fresh GameOptions starts with SIDEWINDER
                // unlocked.
                options.togglePup(PType.CONFUSION);
                options.checkForUpgrade();
                Assert.False(options.isEnabled(PType.CONFUSION));
                Assert.False(new GameOptions().isLocked(PType.SIDEWINDER));
            }
        }
    }
}
