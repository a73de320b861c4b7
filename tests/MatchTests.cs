/*
 * Plays each match type through the Harness and checks scoring, returns, pausing and timed
 * endings. Each test starts a match from a title entry, sets the world's ball with Place, runs
 * frames until a state or speed changes, and then checks points and world state. Some checks call
 * deflect or passthrough directly on set values to test the exact change in DTh.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GravityPong.Tests
{
    /// <summary>
    /// Matches run through the real Game, joined and started with virtual gamepads. Balls are
    /// placed by setting the world's own ball.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// Indexes of the match types in the title menu, as passed to StartMatch.
        /// </summary>
        const int PaddlePong = 0, TubePong = 1, WallBall = 2;

        /// <summary>
        /// Sets R, Th and DTh on the first ball and zeroes DR. It returns that same object, so the
        /// lambdas given to Until see its later changes.
        /// </summary>
        static Ball Place(GameWorld world, float r, float th, float dth)
        {
            Ball ball = world.Balls[0];
            ball.R = r;
            ball.Th = th;
            ball.DR = 0;
            ball.DTh = dth;
            return ball;
        }

        /// <summary>
        /// Waits for LOADING and then for PLAYING with a ball, so the next Place acts on the new
        /// round's ball.
        /// </summary>
        static void NextRound(Harness h)
        {
            h.Until(() => h.World.state == WorldState.LOADING);
            h.Until(() => h.World.state == WorldState.PLAYING && h.World.Balls.Count > 0);
        }

        [Fact]
        public void PaddlePongBothPaddlesReturnTheBall()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = h.StartMatch(PaddlePong);
                Paddle second = world.Players[1].Paddle;
                Assert.True(second.Flipped);
                // The ball starts 0.05 below the flipped paddle's Top and moves toward it. The
                // paddle should turn DTh negative within 60 frames while the world stays in
                // PLAYING.
                Ball ball = Place(world, second.Center, second.Top(second.Center) - 0.05f, 0.72f);
                h.Until(() => ball.DTh < 0 || world.state != WorldState.PLAYING, 60);
                Assert.Equal(WorldState.PLAYING, world.state);
                Assert.True(ball.DTh < 0);

                Paddle first = world.Players[0].Paddle;
                Assert.False(first.Flipped);
                // Mirrors the check on the unflipped paddle: the ball starts 0.05 above Top and
                // moves the other way.
                Place(world, first.Center, first.Top(first.Center) + 0.05f, -0.72f);
                h.Until(() => ball.DTh > 0 || world.state != WorldState.PLAYING, 60);
                Assert.Equal(WorldState.PLAYING, world.state);
                Assert.True(ball.DTh > 0);
                Assert.Equal(0, world.Players[0].Points);
                Assert.Equal(0, world.Players[1].Points);

                // Moving inward onto the inner half of the paddle, the push matches DR and slows
                // the angular speed.
                ball.R = first.R + first.Width * 0.1f;
                ball.DR = -0.1f;
                ball.DTh = 1f;
                ball.deflect(first);
                // The expected value is -0.908, checked to 4 decimal places.
                Assert.Equal(-1.04f + 0.132f, ball.DTh, 4);
            }
        }

        [Fact]
        public void PaddlePongABallPastEachEndScoresForTheOtherPlayer()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = h.StartMatch(PaddlePong);
                // The ball starts 0.02 short of TwoPi, moving forward at R 0.2, and crossing that
                // end gives player 0 10 points.
                Place(world, 0.2f, MathHelper.TwoPi - 0.02f, 0.72f);
                h.Until(() => world.state == WorldState.LOSING, 60);
                Assert.Equal(10, world.Players[0].Points);
                Assert.Equal(0, world.Players[1].Points);

                NextRound(h);
                // The mirror case: starting at 0.02 and moving back gives player 1 10 points.
                Place(world, 0.2f, 0.02f, -0.72f);
                h.Until(() => world.state == WorldState.LOSING, 60);
                Assert.Equal(10, world.Players[0].Points);
                Assert.Equal(10, world.Players[1].Points);
            }
        }

        [Fact]
        public void ScoreModeMatchEndsAtMaxPointsAndReturnsToTheTitle()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = h.StartMatch(PaddlePong);
                // Player 0 starts 10 short of maxPoints, so one score ends the match at exactly
                // maxPoints.
                world.Players[0].Points = h.Options.maxPoints - 10;
                Place(world, 0.2f, MathHelper.TwoPi - 0.02f, 0.72f);
                h.Until(() => world.state == WorldState.GAMEOVER);
                Assert.Equal(h.Options.maxPoints, world.Players[0].Points);
                h.Until(() => h.State == "TITLE");
                Assert.Equal(WorldState.RETURN, world.state);
                Assert.Null(h.World);
                // After the match, the world is gone and the title music is the active song.
                Assert.Same(SoundHandler.titleMusic, MediaPlayer.Queue.ActiveSong);
            }
        }

        [Fact]
        public void TubePongThreeTubesAndUncoveredSectorsCostTheirOwner()
        {
            using (Harness h = new Harness(3))
            {
                GameWorld world = h.StartMatch(TubePong);
                Assert.Equal(3, world.Players.Count);
                Assert.Equal(3, world.Fields.Count);
                Assert.All(world.Players, p => Assert.True(p.Paddle.isTube));
                // Three players split the circle into three fields, and field 1 starts at TwoPi /
                // 3, about 2.0944.
                Assert.Equal(MathHelper.TwoPi / 3, world.Fields[1].Th, 4);
                int start = h.Options.startPoints;

                // Inside its own tube the ball passes through into the next sector.
                Paddle tube = world.Players[1].Paddle;
                // The ball is placed at the tube's Center, just before field 1's start and moving
                // forward. It should get 0.02 past that start while play continues.
                Ball ball = Place(world, tube.Center, world.Fields[1].Th - 0.02f, 0.57f);
                h.Until(() => ball.Th > world.Fields[1].Th + 0.02f, 60);
                Assert.Equal(WorldState.PLAYING, world.state);

                // Moving inward through the tube's inner half, the push matches DR and slows the
                // angular speed.
                ball.R = tube.R + tube.Width * 0.1f;
                ball.DR = -0.1f;
                ball.DTh = -1f;
                ball.passthrough(tube);
                // The expected value is -0.98, checked to 4 decimal places.
                Assert.Equal(-1.04f + 0.06f, ball.DTh, 4);

                // At R 0.2 the ball is outside the tube, so crossing into field 1 costs player 1
                // 10 points and leaves the others at the start value.
                Place(world, 0.2f, world.Fields[1].Th - 0.02f, 0.57f);
                h.Until(() => world.state == WorldState.LOSING, 60);
                Assert.Equal(start - 10, world.Players[1].Points);
                Assert.Equal(start, world.Players[0].Points);
                Assert.Equal(start, world.Players[2].Points);

                NextRound(h);
                // With 5 points, losing 10 leaves player 2 at -5, and the match reaches GAMEOVER.
                world.Players[2].Points = 5;
                Place(world, 0.2f, world.Fields[2].Th + 0.02f, -0.57f);
                h.Until(() => world.state == WorldState.GAMEOVER);
                Assert.Equal(-5, world.Players[2].Points);
            }
        }

        [Fact]
        public void WallBallWallHitsScoreAndAMissLosesToTheWall()
        {
            using (Harness h = new Harness())
            {
                GameWorld world = h.StartMatch(WallBall);
                // Hitting the wall turns DTh negative within 120 frames and scores 1. The ball is
                // still between 5.5 and TwoPi when this is checked.
                Ball ball = Place(world, 0.5f, 5.5f, 0.72f);
                h.Until(() => ball.DTh < 0, 120);
                Assert.Equal(1, world.Players[0].Points);
                Assert.InRange(ball.Th, 5.5f, MathHelper.TwoPi);

                // A miss at R 0.2 near 0 costs 10 points, taking the score from 1 to -9.
                Place(world, 0.2f, 0.02f, -0.72f);
                h.Until(() => world.state == WorldState.LOSING, 60);
                Assert.Equal(-9, world.Players[0].Points);
                h.Until(() => world.state == WorldState.GAMEOVER);
                // One more frame runs after GAMEOVER before achievement 25 is checked.
                h.Frame();
                Assert.True(h.Options.achieveGoals[25].gotten);
                Assert.Equal("The Wall Knows No Mercy", h.Options.achieveGoals[25].name);
            }
        }

        [Fact]
        public void StartPausesAndResumesAndBackWhilePausedLeaves()
        {
            using (Harness h = new Harness(2))
            {
                GameWorld world = h.StartMatch(PaddlePong);
                // Back does nothing while the match is running. Start from pad 1 pauses, and the
                // ball's Th then stays unchanged for 10 frames.
                h.Press(1, Pads.Back);
                Assert.Equal("INGAME", h.State);
                h.Press(1, Pads.Start);
                Assert.True(world.paused);
                float th = world.Balls[0].Th;
                h.Frames(10);
                Assert.Equal(th, world.Balls[0].Th);

                // Start from the other pad resumes, and two frames later Th has moved.
                h.Press(0, Pads.Start);
                Assert.False(world.paused);
                h.Frames(2);
                Assert.NotEqual(th, world.Balls[0].Th);

                // Pausing again and pressing Back returns to the title.
                h.Press(0, Pads.Start);
                h.Press(0, Pads.Back);
                Assert.Equal("TITLE", h.State);
            }
        }

        [Fact]
        public void TimedMatchEndsWhenTheClockRunsOut()
        {
            using (Harness h = new Harness())
            {
                // These options are set before starting, so the match runs timed with gameTime 1.
                // It is still running after 30 frames and has ended by 90.
                h.Options.scoremode = false;
                h.Options.gameTime = 1f;
                GameWorld world = h.StartMatch(WallBall);
                // The match song must be one of the game songs and enabled in the options.
                Assert.Contains(MediaPlayer.Queue.ActiveSong, SoundHandler.gameSongs);
                Assert.True(h.Options.isEnabled(MediaPlayer.Queue.ActiveSong));
                h.Frames(30);
                Assert.Equal(WorldState.PLAYING, world.state);
                h.Until(() => world.state != WorldState.PLAYING, 60);
                Assert.Equal(WorldState.GAMEOVER, world.state);
                Assert.Equal(0, world.Players[0].Points);
            }
        }
    }
}
