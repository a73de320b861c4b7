/*
 * Drives the title menu and the player-select screen by pressing pad buttons through the harness
 * and reading the game's private fields by name. The first test checks that the title cursor wraps
 * in both directions and that the last entry ends the loop. The second checks joining, leaving,
 * control-type cycling, backing out and starting a match. It builds the harness with 2 so that pad
 * index 1 can be pressed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityPong.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TitleMenuWrapsBothWaysAndExitGameEndsTheLoop()
        {
            using (Harness h = new Harness())
            {
                Assert.Equal(0, h.Get<int>("selected"));
                // Up from index 0 lands on 4 and Down from 4 lands on 0, so the title list has
                // five entries that wrap both ways.
                h.Press(0, Pads.Up);
                Assert.Equal(4, h.Get<int>("selected"));
                h.Press(0, Pads.Down);
                Assert.Equal(0, h.Get<int>("selected"));
                h.Press(0, Pads.Down);
                Assert.Equal(1, h.Get<int>("selected"));
                // Picking the last title entry is expected to set Exiting, which ends the game
                // loop.
                h.Pick(4);
                Assert.True(h.Exiting);
            }
        }

        [Fact]
        public void PlayerSelectJoinLeaveControlTypeAndStart()
        {
            using (Harness h = new Harness(2))
            {
                h.Pick(0);
                Assert.Equal("PLAYERSELECT", h.State);
                // The list is fetched once and checked later, so these asserts depend on the game
                // changing this same list in place rather than replacing it.
                List<PlayerIndex> ready = h.Get<List<PlayerIndex>>("readyPlayers");
                // Picking entry 0 already put pad one in the ready list, and Start with only one
                // player joined must not begin a match.
                h.Press(0, Pads.Start);
                Assert.Equal("PLAYERSELECT", h.State);
                h.Press(1, Pads.A);
                Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two }, ready);
                h.Press(1, Pads.B);
                Assert.Equal(new[] { PlayerIndex.One }, ready);

                Dictionary<PlayerIndex, ControlType> controls = h.Get<Dictionary<PlayerIndex, ControlType>>("playerControls");
                // Right steps pad one's control type forward from NORMAL through this order and
                // wraps back to NORMAL after SWITCHSTICK; Left then steps back by one.
                ControlType[] forward = { ControlType.SWITCHTRIGGER, ControlType.SWITCHALL, ControlType.SWITCHSTICK, ControlType.NORMAL };
                foreach (ControlType type in forward)
                {
                    h.Press(0, Pads.Right);
                    Assert.Equal(type, controls[PlayerIndex.One]);
                }
                h.Press(0, Pads.Left);
                Assert.Equal(ControlType.SWITCHSTICK, controls[PlayerIndex.One]);
                // Pad two left at the B press above, and its control type is still expected to
                // read NORMAL after it presses Right.
                h.Press(1, Pads.Right);
                Assert.Equal(ControlType.NORMAL, controls[PlayerIndex.Two]);

                // With a player ready, B returns to the title, and Back does the same on a fresh
                // visit to player select.
                h.Press(0, Pads.B);
                Assert.Equal("TITLE", h.State);
                h.Pick(0);
                h.Press(0, Pads.Back);
                Assert.Equal("TITLE", h.State);

                h.Pick(0);
                // Once two players are joined, Start begins the match with both in the world and
                // the game not paused.
                h.Press(1, Pads.A);
                h.Press(1, Pads.Start);
                Assert.Equal("INGAME", h.State);
                Assert.Equal(2, h.World.Players.Count);
                Assert.False(h.World.paused);
            }
        }
    }
}
