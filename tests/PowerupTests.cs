/*
 * Runs powerups inside a two-player match. The first ball gets a fixed polar position and
 * velocity, so that effects on R, Th, DR and DTh can be checked against exact numbers. Deploy adds
 * a powerup through the world, assigns its owner and deploys it without any cursor capture. Pull
 * gives a trigger one frame fully pressed and one released. The tests cover capturing with the
 * right stick and RB, cycling with the triggers, deploying with LB, undoing lasting effects
 * through endPowerUp (compared by a text snapshot) and the instant effects on balls, points, ghost
 * paddles and held powerups.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityPong.Tests
{
    /// <summary>
    /// Powerups in a Paddle Pong match: player one sits at angle 0.07 and player two, flipped,
    /// just below 2π.
    /// </summary>
    public class PowerupTests
    {
        static GameWorld Match(Harness h)
        {
            // The instant-effect test below derives its expected numbers from these fixed values:
            // R 0.5, Th π, DR 0.3 and DTh 0.72.
            GameWorld world = h.StartMatch(0);
            Ball ball = world.Balls[0];
            ball.R = 0.5f;
            ball.Th = MathHelper.Pi;
            ball.DR = 0.3f;
            ball.DTh = 0.72f;
            return world;
        }

        static Powerup Deploy(GameWorld world, PType type, Player owner)
        {
            world.addPowerup(type);
            // The new powerup is taken from the end of the list, so addPowerup must append.
            Powerup p = world.Powerups[world.Powerups.Count - 1];
            p.Owner = owner;
            world.deployPowerUp(p);
            return p;
        }

        static void Pull(Harness h, int trigger)
        {
            // The trigger is held fully for one frame and then released for one frame, so the game
            // sees a single press.
            Pads.Axis(h.Pads[0], trigger, 32767);
            h.Frame();
            Pads.Axis(h.Pads[0], trigger, 0);
            h.Frame();
        }

        [Fact]
        public void SpawnedPowerupIsCapturedHeldAndDeployedUntilItEnds()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = Match(h);
                world.Balls[0].DTh = 0.4f;
                Player player = world.Players[0];
                world.addPowerup(PType.SAVIOR);
                Powerup p = world.Powerups.Single();
                for (int i = 0; i < 60; i++)
                {
                    // Each frame, the powerup's screen offset from the centre, divided by 0.8 of
                    // the screen radius, is fed to the right stick. After 60 frames the cursor
                    // must lie within its own radius of the powerup.
                    Vector2 aim = (Utility.screenpol2cart(p.R, p.Th) - Utility.screenCenter) / (0.8f * Utility.screenRadius);
                    Pads.Stick(h.Pads[0], Pads.RightX, aim);
                    h.Frame();
                }
                Assert.InRange(Vector2.Distance(player.Cursor.Position, Utility.screenpol2cart(p.R, p.Th)), 0, player.Cursor.Radius);
                // RB captures the powerup: it becomes COLLECTED and owned by the player, awards
                // one point, and is counted by powerupsOf.
                h.Press(0, Pads.RB);
                Assert.Equal(CollectState.COLLECTED, p.State);
                Assert.Same(player, p.Owner);
                Assert.Equal(1, player.Points);
                Assert.Equal(1, world.powerupsOf(player));

                // The triggers cycle what the player holds; LB deploys the first one.
                world.addPowerup(PType.PADDLE_EXTEND);
                // The second powerup is appended at index 1 and marked collected by hand, so the
                // player now holds two.
                Powerup held = world.Powerups[1];
                held.State = CollectState.COLLECTED;
                held.Owner = player;
                // The right trigger moves the held powerup to the front. The left trigger swaps
                // them back, so p is first and LB deploys p, while held stays COLLECTED.
                Pull(h, Pads.RightTrigger);
                Assert.Equal(new[] { held, p }, world.Powerups);
                Pull(h, Pads.LeftTrigger);
                Assert.Equal(new[] { p, held }, world.Powerups);
                h.Press(0, Pads.LB);
                Assert.Equal(CollectState.COLLECTED, held.State);
                Assert.Equal(CollectState.DEPLOYED, p.State);
                Assert.Equal(new Vector2(3.5f, 1.5f), player.Paddle.TempScale);
                h.Until(() => !world.Powerups.Contains(p), 240);
                Assert.Equal(1f, player.Paddle.TempScale.X, 4);
                Assert.Equal(1f, player.Paddle.TempScale.Y, 4);
            }
        }

        static string Snapshot(GameWorld world)
        {
            // The string holds pTimeMod, each player's paddle scale, paddle DR, cursor radius and
            // weight and paddle effects, and each ball's effects. Numbers are written to four
            // decimals, so any leftover change shows up as a different string; differences below
            // 0.00005 are not seen.
            string s = Harness.Get<float>(world, "pTimeMod").ToString("F4");
            foreach (Player p in world.Players)
                s += string.Format("|{0:F4},{1:F4},{2:F4},{3:F4},{4:F4},{5}", p.Paddle.TempScale.X, p.Paddle.TempScale.Y, p.Paddle.DR,
                    p.Cursor.Radius, p.Cursor.Weight, string.Join(",", p.Paddle.Effects));
            foreach (Ball b in world.Balls)
                s += "|" + string.Join(",", b.Effects);
            return s;
        }

        [Fact]
        public void EndPowerUpUndoesExactlyWhatLastingEffectsDid()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = Match(h);
                PType[] lasting = { PType.PADDLE_EXTEND, PType.PADDLE_DEFLATE, PType.PADDLE_SPEED, PType.PADDLE_SLOW, PType.CONFUSION,
                    PType.MIRROR_PADDLE, PType.SAVIOR, PType.MONEY_BALL, PType.ACID, PType.FREEZE_BALL, PType.ROCKET_BALL,
                    PType.PARACHUTE_BALL, PType.PHASER, PType.ELECTRO_BALL, PType.POWERUP_MADNESS, PType.CURSOR_INFLATE,
                    PType.CURSOR_SLOW, PType.CURSOR_CONFUSION, PType.ICE_EFFECT };
                foreach (PType type in lasting)
                {
                    // Each lasting type must change the snapshot when deployed for player two and
                    // restore it exactly on endPowerUp. The powerup is then removed by hand so the
                    // next type starts from the same state.
                    string before = Snapshot(world);
                    Powerup p = Deploy(world, type, world.Players[1]);
                    Assert.NotEqual(before, Snapshot(world));
                    world.endPowerUp(p);
                    Assert.Equal(before, Snapshot(world));
                    world.Powerups.Remove(p);
                }

                // The parachute faces along the ball's screen motion: at the top of the ring,
                // moving outward and anticlockwise, that is up and to the left.
                Ball ball = world.Balls[0];
                ball.Th = MathHelper.PiOver2;
                ball.DR = 0.3f;
                ball.DTh = 0.72f;
                Deploy(world, PType.PARACHUTE_BALL, world.Players[1]);
                ball.Update(1 / 60f);
                // The newest low particle's rotation must lie between π/2 and π.
                Assert.InRange(world.LowParticles.Last().Rotation, MathHelper.PiOver2, MathHelper.Pi);
            }
        }

        [Fact]
        public void InstantEffectsOnBallsPlayersAndPowerups()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = Match(h);
                Player one = world.Players[0], two = world.Players[1];
                Ball ball = world.Balls[0];

                // Ball motion.
                Deploy(world, PType.SPEED_UP, one);
                // SPEED_UP multiplies DTh by 1.6, so 0.72 becomes 1.152, and REWIND negates both
                // DTh and DR. SIDEWINDER then turns DR from -0.3 into 0.39 and DEANGLIZER cuts it
                // to a tenth, 0.039. CRAZY_BALL sets DR to Ball.dRmaxNorm, and DIVINE_WIND turns
                // DTh positive for player one and negative for player two.
                Assert.Equal(0.72f * 1.6f, ball.DTh, 4);
                Deploy(world, PType.REWIND, one);
                Assert.Equal(-0.72f * 1.6f, ball.DTh, 4);
                Assert.Equal(-0.3f, ball.DR, 4);
                Deploy(world, PType.SIDEWINDER, one);
                Assert.Equal(0.39f, ball.DR, 4);
                Deploy(world, PType.DEANGLIZER, one);
                Assert.Equal(0.039f, ball.DR, 4);
                Deploy(world, PType.CRAZY_BALL, one);
                Assert.Equal(Ball.dRmaxNorm, ball.DR, 4);
                Deploy(world, PType.DIVINE_WIND, one);
                Assert.True(ball.DTh > 0);
                Deploy(world, PType.DIVINE_WIND, two);
                Assert.True(ball.DTh < 0);

                // Balls added.
                Deploy(world, PType.FABRICATE, two);
                Ball made = world.Balls.Last();
                Assert.InRange(made.Th, MathHelper.Pi, MathHelper.TwoPi);
                Assert.True(made.DTh < 0);
                Deploy(world, PType.FABRICATE, one);
                Assert.InRange(world.Balls.Last().Th, 0, MathHelper.Pi);
                Assert.True(world.Balls.Last().DTh > 0);
                // After the two fabricated balls there are 3 balls. BALL_SPLIT doubles that to 6
                // and QUAD_BALL multiplies it by four to 24. ballFlag is cleared first, so the
                // MULTIBALL assert shows that the deploy set it.
                Deploy(world, PType.BALL_SPLIT, one);
                Assert.Equal(6, world.Balls.Count);
                Deploy(world, PType.QUAD_BALL, one);
                Assert.Equal(24, world.Balls.Count);
                world.ballFlag = false;
                Deploy(world, PType.MULTIBALL, one);
                Assert.True(world.ballFlag);

                // Points and the phantom paddle.
                Deploy(world, PType.FOUR_POINTS, one);
                Deploy(world, PType.NINE_POINTS, one);
                Assert.Equal(13, one.Points);
                // Player two's ghost paddle uses the paddle2ghost type and is flipped, like player
                // two.
                Deploy(world, PType.GHOST_PADDLE, two);
                Paddle ghost = world.GhostPaddles.Single();
                Assert.Equal("paddle2ghost", ghost.Type);
                Assert.True(ghost.Flipped);

                // Powerups handed out, taken and rerolled.
                world.Powerups.Clear();
                Deploy(world, PType.SLOT_MACHINE, one);
                Assert.Equal(1, world.powerupsOf(one));
                Assert.Equal(1, world.powerupsOf(two));
                Deploy(world, PType.THIEF, one);
                Assert.Equal(2, world.powerupsOf(one));
                Assert.Equal(0, world.powerupsOf(two));
                Deploy(world, PType.RANDOMIZER, two);
                Assert.Equal(1, world.powerupsOf(two));

                // PURGE empties the powerups and ghost paddles and leaves a single ball.
                Deploy(world, PType.PURGE, two);
                Assert.Empty(world.Powerups);
                Assert.Empty(world.GhostPaddles);
                Assert.Single(world.Balls);
            }
        }
    }
}
