/*
 * Polls input once per frame for the whole game and exposes it as per-key and per-pad State
 * values. When the static WINDOWS flag is set, update reads the keyboard. It turns each watched
 * key into a State by comparing this frame's snapshot with the one kept from the previous call.
 * Otherwise it leaves the key fields alone and passes the frame time to four ControlState objects,
 * one per PlayerIndex. Other code reads the public State fields and cStates after update has run,
 * and Connecteds and PlayerColor serve player setup.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
    public class Control
    {
        public string error;
        /// <summary>
        /// Chooses the input path for update and is also read directly by menus such as Submenu;
        /// being static, it applies to every Control instance.
        /// </summary>
        static public bool WINDOWS = true;
        public static bool DEMO = true;
        /// <summary>
        /// Keyboard snapshot from the previous update call; it is the default value, with no keys
        /// down, until the first keyboard update stores one.
        /// </summary>
        KeyboardState oldkState;

        /// <summary>
        /// Each field holds the result of the last keyboard update and keeps its old value while
        /// WINDOWS is false.
        /// </summary>
        public State SState, DState, FiveState, SixState, EnterState, WState, QState, AState, ZState, XState, EState, CState,
        EightState, SevenState, FourState, OneState, TwoState, NineState, ThreeState, UpState, LeftState, DownState, RightState;

        public List<ControlState> cStates; // Controller state list for MAX of 4 controllers

        #region Managers
        public Control()
        {
            cStates = new List<ControlState>();
            // Slot order matters: slot 0 is PlayerIndex.One through slot 3 for Four, and callers
            // index cStates by player number.
            cStates.Add(new ControlState(PlayerIndex.One)); cStates.Add(new ControlState(PlayerIndex.Two)); cStates.Add(new ControlState(PlayerIndex.Three)); cStates.Add(new ControlState(PlayerIndex.Four));
        }
        #endregion

        /// <summary>
        /// Counts connected pads from slot 0 upward and stops at the first disconnected one by
        /// pushing i past the end, so with only pads One and Three connected the result is 1, not
        /// 2. It reads the state from the last ControlState update, so it returns 0 before any
        /// gamepad update has run.
        /// </summary>
        public int Connecteds()
        {
            int output = 0;
            for (int i = 0; i < cStates.Count; i++)
            {
                if(cStates[i].CState.IsConnected)
                    output++;
                else i = cStates.Count;
            }
            return output;
        }

        public static Color PlayerColor(PlayerIndex playerIndex)
        {
            // Any value outside One to Four, such as a cast integer, falls through to Red.
            if (playerIndex == PlayerIndex.One)
                return Color.Blue;
            else if (playerIndex == PlayerIndex.Two)
                return Color.Green;
            else if (playerIndex == PlayerIndex.Three)
                return Color.Orange;
            else if (playerIndex == PlayerIndex.Four)
                return Color.Yellow;
            else return Color.Red;
        }

        public void update(float elapsed)
        {
            if (WINDOWS)
            {
                KeyboardState kState = Keyboard.GetState();

                SState = Utility.updateState(kState.IsKeyDown(Keys.S), oldkState.IsKeyDown(Keys.S));
                DState = Utility.updateState(kState.IsKeyDown(Keys.D), oldkState.IsKeyDown(Keys.D));

                FiveState = Utility.updateState(kState.IsKeyDown(Keys.NumPad5), oldkState.IsKeyDown(Keys.NumPad5));
                SixState = Utility.updateState(kState.IsKeyDown(Keys.NumPad6), oldkState.IsKeyDown(Keys.NumPad6));
                EnterState = Utility.updateState(kState.IsKeyDown(Keys.Enter), oldkState.IsKeyDown(Keys.Enter));

                WState = Utility.updateState(kState.IsKeyDown(Keys.W), oldkState.IsKeyDown(Keys.W));
                QState = Utility.updateState(kState.IsKeyDown(Keys.Q), oldkState.IsKeyDown(Keys.Q));

                AState = Utility.updateState(kState.IsKeyDown(Keys.A), oldkState.IsKeyDown(Keys.A));
                ZState = Utility.updateState(kState.IsKeyDown(Keys.Z), oldkState.IsKeyDown(Keys.Z));

                XState = Utility.updateState(kState.IsKeyDown(Keys.X), oldkState.IsKeyDown(Keys.X));
                EState = Utility.updateState(kState.IsKeyDown(Keys.E), oldkState.IsKeyDown(Keys.E));

                CState = Utility.updateState(kState.IsKeyDown(Keys.C), oldkState.IsKeyDown(Keys.C));

                EightState = Utility.updateState(kState.IsKeyDown(Keys.NumPad8), oldkState.IsKeyDown(Keys.NumPad8));
                SevenState = Utility.updateState(kState.IsKeyDown(Keys.NumPad7), oldkState.IsKeyDown(Keys.NumPad7));
                FourState = Utility.updateState(kState.IsKeyDown(Keys.NumPad4), oldkState.IsKeyDown(Keys.NumPad4));

                OneState = Utility.updateState(kState.IsKeyDown(Keys.NumPad1), oldkState.IsKeyDown(Keys.NumPad1));
                TwoState = Utility.updateState(kState.IsKeyDown(Keys.NumPad2), oldkState.IsKeyDown(Keys.NumPad2));
                
                NineState = Utility.updateState(kState.IsKeyDown(Keys.NumPad9), oldkState.IsKeyDown(Keys.NumPad9));
                ThreeState = Utility.updateState(kState.IsKeyDown(Keys.NumPad3), oldkState.IsKeyDown(Keys.NumPad3));

                UpState = Utility.updateState(kState.IsKeyDown(Keys.Up), oldkState.IsKeyDown(Keys.Up));
                LeftState = Utility.updateState(kState.IsKeyDown(Keys.Left), oldkState.IsKeyDown(Keys.Left));
                DownState = Utility.updateState(kState.IsKeyDown(Keys.Down), oldkState.IsKeyDown(Keys.Down));
                RightState = Utility.updateState(kState.IsKeyDown(Keys.Right), oldkState.IsKeyDown(Keys.Right));

                // Stored only after every key is evaluated, so all comparisons in this call use
                // the same previous frame.
                oldkState = kState;
            }
            else
            {
                // Each pad advances its own repeat and rumble timers by elapsed; in keyboard mode
                // these timers do not run.
                foreach (ControlState cState in cStates)
                    cState.update(elapsed);

            }
        }
    }
}
