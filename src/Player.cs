/*
 * Binds one controller to a paddle and a cursor, turns raw control state into game actions, and
 * tracks the player's score. The ControlType given at construction decides which stick steers the
 * paddle and which steers the cursor, and whether the bumpers or the triggers fire, place powerups
 * and switch. switchControlType steps through those layouts. Score changes made through Points
 * feed achievement progress in GameOptions, and Rumble passes vibration requests to the control
 * state when rumble is enabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace GravityPong
{
    /// <summary>
    /// User 
    /// </summary>
    public class Player
    {
        // The corresponding paddle
        public Paddle Paddle;
        // The corresponding cursor
        public Cursor Cursor;
        // Control state
        private ControlState CState;
        // Control state wrapper
        public Control PControl;
        // Correspoding number of points of the user
        // i.e. every time an enemy hits your willow-the-wisp, you gain a point and 
        //vice versa
        public int points;
        // The corresponding color based on player number
        private Color color;
        // Player number
        private int playerNum;
        // controltype
        private ControlType controlType;

        // rumbleon
        private bool rumbleOn;

        /// <summary>
        /// Source of the achievement goals that the Points setter advances; the constructors store
        /// it without checking it.
        /// </summary>
        private GameOptions options;

        // Points accessor/mutator
        public int Points {
            
            get { return points; }
            set {
                // A gain advances goals 4 to 7 by the increase, so going from 3 to 5 adds 2. Any
                // other change, including setting the same value, advances goals 8 to 11 by the
                // drop, which is 0 in that case. Writing the public points field directly, or
                // passing startpoints to a constructor, skips these updates.
                if (value > points)
                {
                    options.achieveGoals[4].update(options, value - points);
                    options.achieveGoals[5].update(options, value - points);
                    options.achieveGoals[6].update(options, value - points);
                    options.achieveGoals[7].update(options, value - points);
                }
                else
                {
                    options.achieveGoals[8].update(options, points - value);
                    options.achieveGoals[9].update(options, points - value);
                    options.achieveGoals[10].update(options, points - value);
                    options.achieveGoals[11].update(options, points - value);
                }
                points = value; }
        }

        // Paddle stick 
        public Vector2 PaddleStick
        {
            get
            {
                // The D-pad overrides the sticks: each pressed direction adds plus or minus 1,
                // with Up as positive Y, so Left plus Up gives (-1, 1), which is not normalized
                // and has length about 1.41.
                Vector2 returned = Vector2.Zero;
                returned.X += CState.DPad.Left == ButtonState.Pressed ? -1 : 0;
                returned.X += CState.DPad.Right == ButtonState.Pressed ? 1 : 0;
                returned.Y += CState.DPad.Down == ButtonState.Pressed ? -1 : 0;
                returned.Y += CState.DPad.Up == ButtonState.Pressed ? 1 : 0;

                // Opposite directions cancel to zero, so pressing Left and Right together also
                // falls back to the stick.
                if (returned != Vector2.Zero)
                {
                    return returned;
                }

                // NORMAL and SWITCHTRIGGER steer the paddle with the left stick, while SWITCHSTICK
                // and SWITCHALL use the right. CursorStick mirrors this choice, so the paddle and
                // the cursor never read the same stick.
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHTRIGGER)
                {
                    return CState.LeftStick;
                }
                else
                {
                    return CState.RightStick;
                }
            }
        }

        // Cursor stick
        public Vector2 CursorStick
        {
            get
            {
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHTRIGGER)
                { 
                    return CState.RightStick; 
                }
                else
                {
                    return CState.LeftStick;
                }
            }
        }

        // Cursor fire
        public bool CursorFire
        {
            get 
            {
                // NORMAL and SWITCHSTICK fire with RB and place powerups with LB, leaving the
                // triggers for SwitchLeft and SwitchRight. SWITCHTRIGGER and SWITCHALL swap
                // bumpers and triggers in all four of these properties.
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHSTICK)
                {
                    return (CState.RBState == State.PRESSED); 
                }
                else
                {
                    return (CState.RTState == State.PRESSED);
                }
            }
        }

        // Powerup place
        public bool PowerupPlace
        {
            get 
            {
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHSTICK)
                {
                    return (CState.LBState == State.PRESSED); 
                }
                else
                {
                    return (CState.LTState == State.PRESSED);
                }
            }
        }

        // switch left input
        public bool SwitchLeft
        {
            get
            {
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHSTICK)
                {
                    return (CState.LTState == State.PRESSED);
                }
                else
                {
                    return (CState.LBState == State.PRESSED);
                }
            }
        }

        // switch right input
        public bool SwitchRight
        {
            get
            {
                if (controlType == ControlType.NORMAL || controlType == ControlType.SWITCHSTICK)
                {
                    return (CState.RTState == State.PRESSED);
                }
                else
                {
                    return (CState.RBState == State.PRESSED);
                }
            }
        }


        // pause
        public bool Pause
        {
            get
            {
                return (CState.StartState == State.PRESSED);
            }
        }
        
        // back
        public bool Back
        {
            get
            {
                return (CState.BackState == State.PRESSED);
            }
        }

        // Player Color
        public Color PlayerColor {
            get { return color; }
        }

        // Player number
        public int PlayerNum
        {
            get { return playerNum; }
        }

        public bool Disconnected
        {
            // Reads the gamepad state wrapped inside CState; like the other input properties, this
            // needs CState, which only the ControlState constructor sets.
            get { return !CState.CState.IsConnected; }
        }

        /// <summary>
        /// Creates a new player
        /// </summary>
        /// <param name="p">The paddle to control</param>
        /// <param name="c">The cursor to control</param>
        /// <param name="pi">The player index</param>
        public Player(Paddle p, Cursor c, ControlType type, bool rumble, PlayerIndex pi, ControlState control, int startpoints, GameOptions g)
        {
                Paddle = p;
                // Links the paddle back to this player, so code holding the paddle can reach its
                // owner.
                Paddle.Owner = this;
                Cursor = c;
            
                // PlayerIndex.One becomes player number 1.
                playerNum = (int)pi + 1;
                color = Control.PlayerColor(pi);
                CState = control;
                PControl = null;
            
                points = startpoints;
                 controlType = type;
                 rumbleOn = rumble;

                 options = g;	
            
        }

        /// <summary>
        /// Stores a Control wrapper in PControl instead of a ControlState, so CState stays null.
        /// </summary>
        public Player(Paddle p, Cursor c, ControlType type, bool rumble, PlayerIndex pi, Control control, int startpoints, GameOptions g)
        {
            Paddle = p;
            Paddle.Owner = this;
            Cursor = c;

            playerNum = (int)pi + 1;
            color = Control.PlayerColor(pi);
            CState = null;
            PControl = control;

            points = startpoints;
            controlType = type;
            rumbleOn = rumble;


            options = g;
        }


        public void Rumble(float time, float speed)
        {
            // When rumble is disabled the request is dropped; otherwise the time and speed are
            // only stored on CState.
            if (rumbleOn)
            {
                CState.RumbleTimer = time;
                CState.RumbleSpeed = speed;
            }
        }

        //cycle through control types
        //NORMAL -> SWITCHTRIGGER -> SWITCHALL -> SWITCHSTICK -> NORMAL
        public static ControlType switchControlType(ControlType current, bool forward)
        {
            // Going backward runs the cycle in reverse: NORMAL to SWITCHSTICK to SWITCHALL to
            // SWITCHTRIGGER.
            if (current == ControlType.NORMAL)
            {
                if (forward)
                {
                    return ControlType.SWITCHTRIGGER;
                }
                else
                {
                    return ControlType.SWITCHSTICK;
                }
            }
            else if (current == ControlType.SWITCHSTICK)
            {
                if (forward)
                {
                    return ControlType.NORMAL;
                }
                else
                {
                    return ControlType.SWITCHALL;
                }
            }
            else if (current == ControlType.SWITCHTRIGGER)
            {
                if (forward)
                {
                    return ControlType.SWITCHALL;
                }
                else
                {
                    return ControlType.NORMAL;
                }
            }
            else if (current == ControlType.SWITCHALL)
            {
                if (forward)
                {
                    return ControlType.SWITCHSTICK;
                }
                else
                {
                    return ControlType.SWITCHTRIGGER;
                }
            }
            // Any value outside the four layouts falls back to NORMAL.
            return ControlType.NORMAL;
        }

        /// <summary>
        /// Draws the player's paddle
        /// </summary>
        /// <param name="batch">A spritebatch to use</param>
        public void Draw(SpriteBatch batch)
        {
            // Only the paddle is drawn here; the cursor is drawn separately through DrawCursor.
            Paddle.Draw(batch);
        }

        public void DrawCursor(SpriteBatch batch)
        {
            Cursor.Draw(batch);
        }
    }
}
