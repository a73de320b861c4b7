/*
 * Tracks one gamepad and turns its raw readings into per-frame State values for buttons, triggers
 * and directions, plus a simple timed rumble. Each update call polls the pad without a dead zone
 * and derives button States from the current and previous poll. It also runs a small state machine
 * for each trigger and each direction that gives hysteresis and auto-repeat. The rumble setters
 * start vibration, and update stops it once its timer runs out, so vibration only ends while
 * update keeps being called. update must run each frame before the getters or State fields are
 * read, since all of them reflect the last poll.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
    public class ControlState
    {

        PlayerIndex associatedIndex;
        /// <summary>
        /// STALL is the delay in seconds before a held trigger or direction starts repeating;
        /// REPEAT is the spacing between later repeats.
        /// </summary>
        const float STALL = 0.6f, REPEAT = 0.17f;
        /// <summary>
        /// state is the latest poll and oldstate the one before it; update copies state into
        /// oldstate near its end.
        /// </summary>
        GamePadState state, oldstate;
        public State LBState, RBState, LTState, RTState, UState, LState, DState, RState, AState, BState, XState, YState, StartState, BackState;
        /// <summary>
        /// Per-input countdowns in seconds, used only while the matching State is HELD.
        /// </summary>
        float holdtimeLT, holdtimeRT, holdtimeD, holdtimeU, holdtimeL, holdtimeR;

        /// <summary>
        /// rumbleTimer counts down the seconds of vibration left; rumbleSpeed is the strength sent
        /// to both motors.
        /// </summary>
        float rumbleTimer, rumbleSpeed;

        #region Getters/Setters
        /// <summary>
        /// The pad's state as of the last update; before the first update it is the default struct,
        /// which reports the pad as not connected.
        /// </summary>
        public GamePadState CState
        {
            get { return state; }
        }

        public float LeftTrigger
        {
            get { return state.Triggers.Left; }
        }

        public float RightTrigger
        {
            get { return state.Triggers.Right; }
        }

        public Vector2 LeftStick
        {
            get { return state.ThumbSticks.Left; }
        }

        public Vector2 RightStick
        {
            get { return state.ThumbSticks.Right; }
        }

        public GamePadDPad DPad
        {
            get { return state.DPad; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return associatedIndex;}
        }

        public float RumbleTimer
        {
            set
            {
                // Keeps the longer of the remaining and requested durations, so asking for 0.2 s
                // while 0.5 s remain leaves 0.5 s. Vibration starts at the current rumbleSpeed, so
                // set RumbleSpeed first; before any speed is set it is 0.
                rumbleTimer = Math.Max(rumbleTimer, value);
                if (rumbleTimer > 0)
                    GamePad.SetVibration(associatedIndex, rumbleSpeed, rumbleSpeed);
            }
        }

        public float RumbleSpeed
        {
            set
            {
                // Changes the strength of a rumble that is already running straight away; while no
                // rumble runs it only stores the value for the next RumbleTimer.
                rumbleSpeed = value;
                if (rumbleTimer > 0)
                    GamePad.SetVibration(associatedIndex, rumbleSpeed, rumbleSpeed);
            }
        }
        #endregion

        public ControlState(PlayerIndex index)
        {
            associatedIndex = index;
            // Seeds oldstate from a real poll so the first update compares against the pad as it
            // was at construction rather than an empty state.
            oldstate = GamePad.GetState(associatedIndex, GamePadDeadZone.None);
        }

        public void update(float elapsed)
        {
            // No dead zone is applied, so the thresholds below compare against raw stick and
            // trigger values.
            state = GamePad.GetState(associatedIndex, GamePadDeadZone.None);

            LBState = Utility.updateState(state.Buttons.LeftShoulder == ButtonState.Pressed, oldstate.Buttons.LeftShoulder == ButtonState.Pressed);
            RBState = Utility.updateState(state.Buttons.RightShoulder == ButtonState.Pressed, oldstate.Buttons.RightShoulder == ButtonState.Pressed);
            AState = Utility.updateState(state.Buttons.A == ButtonState.Pressed, oldstate.Buttons.A == ButtonState.Pressed);
            BState = Utility.updateState(state.Buttons.B == ButtonState.Pressed, oldstate.Buttons.B == ButtonState.Pressed);
            XState = Utility.updateState(state.Buttons.X == ButtonState.Pressed, oldstate.Buttons.X == ButtonState.Pressed);
            YState = Utility.updateState(state.Buttons.Y == ButtonState.Pressed, oldstate.Buttons.Y == ButtonState.Pressed);
            StartState = Utility.updateState(state.Buttons.Start == ButtonState.Pressed, oldstate.Buttons.Start == ButtonState.Pressed);
            BackState = Utility.updateState(state.Buttons.Back == ButtonState.Pressed, oldstate.Buttons.Back == ButtonState.Pressed);

            // Trigger state machine: a press needs more than 0.7, but holding only needs more than
            // 0.4, so small wobble near one value doesn't retrigger. PRESSED lasts exactly one
            // update and then becomes HELD. After STALL seconds of HELD it turns PRESSED again and
            // reloads REPEAT, which gives repeats. With elapsed at 1/60 s, the first repeat comes
            // about 0.6 s after the press and later ones about every 0.17 s plus a frame. Any
            // frame below the hold threshold returns it to IDLE.
            if (LTState == State.IDLE && LeftTrigger > 0.7f)
            {
                LTState = State.PRESSED;
                holdtimeLT = STALL;
            }
            else if (LTState == State.PRESSED && LeftTrigger > 0.4f)
            {
                LTState = State.HELD;
                holdtimeLT -= elapsed;
            }
            else if (LTState == State.HELD && LeftTrigger > 0.4f && holdtimeLT > 0)
            {
                holdtimeLT -= elapsed;
            }
            else if (LTState == State.HELD && LeftTrigger > 0.4f && holdtimeLT <= 0)
            {
                LTState = State.PRESSED;
                holdtimeLT = REPEAT;
            }
            else LTState = State.IDLE;

            // Same machine as the left trigger, fed by the right trigger.
            if (RTState == State.IDLE && RightTrigger > 0.7f)
            {
                RTState = State.PRESSED;
                holdtimeRT = STALL;
            }
            else if (RTState == State.PRESSED && RightTrigger > 0.4f)
            {
                RTState = State.HELD;
                holdtimeRT -= elapsed;
            }
            else if (RTState == State.HELD && RightTrigger > 0.4f && holdtimeRT > 0)
            {
                holdtimeRT -= elapsed;
            }
            else if (RTState == State.HELD && RightTrigger > 0.4f && holdtimeRT <= 0)
            {
                RTState = State.PRESSED;
                holdtimeRT = REPEAT;
            }
            else RTState = State.IDLE;

            // Directions use the same machine, fed by either the left stick or the d-pad. A
            // pressed d-pad button meets both thresholds, so it acts at once. Stick Y is positive
            // upward here.
            if (UState == State.IDLE && (LeftStick.Y > 0.7f || state.DPad.Up == ButtonState.Pressed))
            {
                UState = State.PRESSED;
                holdtimeU = STALL;
            }
            else if (UState == State.PRESSED && (LeftStick.Y > 0.4f || state.DPad.Up == ButtonState.Pressed))
            {
                UState = State.HELD;
                holdtimeU -= elapsed;
            }
            else if (UState == State.HELD && (LeftStick.Y > 0.4f || state.DPad.Up == ButtonState.Pressed) && holdtimeU > 0)
            {
                holdtimeU -= elapsed;
            }
            else if (UState == State.HELD && (LeftStick.Y > 0.4f || state.DPad.Up == ButtonState.Pressed) && holdtimeU <= 0)
            {
                UState = State.PRESSED;
                holdtimeU = REPEAT;
            }
            else UState = State.IDLE;

            // Left needs stick X below -0.7 to start and below -0.4 to hold, mirroring the
            // positive thresholds used for right.
            if (LState == State.IDLE && (LeftStick.X < -0.7f || state.DPad.Left == ButtonState.Pressed))
            {
                LState = State.PRESSED;
                holdtimeL = STALL;
            }
            else if (LState == State.PRESSED && (LeftStick.X < -0.4f || state.DPad.Left == ButtonState.Pressed))
            {
                LState = State.HELD;
                holdtimeL -= elapsed;
            }
            else if (LState == State.HELD && (LeftStick.X < -0.4f || state.DPad.Left == ButtonState.Pressed) && holdtimeL > 0)
            {
                holdtimeL -= elapsed;
            }
            else if (LState == State.HELD && (LeftStick.X < -0.4f || state.DPad.Left == ButtonState.Pressed) && holdtimeL <= 0)
            {
                LState = State.PRESSED;
                holdtimeL = REPEAT;
            }
            else LState = State.IDLE;

            if (DState == State.IDLE && (LeftStick.Y < -0.7f || state.DPad.Down == ButtonState.Pressed))
            {
                DState = State.PRESSED;
                holdtimeD = STALL;
            }
            else if (DState == State.PRESSED && (LeftStick.Y < -0.4f || state.DPad.Down == ButtonState.Pressed))
            {
                DState = State.HELD;
                holdtimeD -= elapsed;
            }
            else if (DState == State.HELD && (LeftStick.Y < -0.4f || state.DPad.Down == ButtonState.Pressed) && holdtimeD > 0)
            {
                holdtimeD -= elapsed;
            }
            else if (DState == State.HELD && (LeftStick.Y < -0.4f || state.DPad.Down == ButtonState.Pressed) && holdtimeD <= 0)
            {
                DState = State.PRESSED;
                holdtimeD = REPEAT;
            }
            else DState = State.IDLE;

            if (RState == State.IDLE && (LeftStick.X > 0.7f || state.DPad.Right == ButtonState.Pressed))
            {
                RState = State.PRESSED;
                holdtimeR = STALL;
            }
            else if (RState == State.PRESSED && (LeftStick.X > 0.4f || state.DPad.Right == ButtonState.Pressed))
            {
                RState = State.HELD;
                holdtimeR -= elapsed;
            }
            else if (RState == State.HELD && (LeftStick.X > 0.4f || state.DPad.Right == ButtonState.Pressed) && holdtimeR > 0)
            {
                holdtimeR -= elapsed;
            }
            else if (RState == State.HELD && (LeftStick.X > 0.4f || state.DPad.Right == ButtonState.Pressed) && holdtimeR <= 0)
            {
                RState = State.PRESSED;
                holdtimeR = REPEAT;
            }
            else RState = State.IDLE;

            // Stored after all comparisons so every one in this call used the same previous poll.
            oldstate = state;

            // Vibration is only turned off here, when the countdown crosses zero; RumbleTimer can
            // restart it later.
            if (rumbleTimer > 0)
            {
                rumbleTimer -= elapsed;

                if (rumbleTimer <= 0)
                    GamePad.SetVibration(associatedIndex, 0, 0);
            }
        }
    }
}
