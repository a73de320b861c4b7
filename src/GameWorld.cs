/*
 * Runs one match of a game played on a circle in polar coordinates, where each object has a radius
 * R and an angle Th. The constructor stores textures, fonts and options. setup() then builds the
 * fields and players for the chosen GameType. After that, Update(elapsed) advances a state machine
 * every frame and Draw(batch) renders the same state. The states run LOADING, then PLAYING, then
 * LOSING after a point, then LOST, and then back to LOADING or on to GAMEOVER and finally RETURN.
 * One shared timer counts down whichever state is current. Powerups move from addPowerup to
 * grabPowerUps to deployPowerUp, and endPowerUp later reverses many of their effects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace GravityPong {
    /// <summary>
    /// Owns every list of live game objects and is passed as "this" into each Paddle, Ball and
    /// Powerup it creates. setup() must run before the first Update, because Update and Draw index
    /// players[0] and, outside WALLBALL on Windows, players[1].
    /// </summary>
    public class GameWorld
    {
        /// <summary>
        /// HUD offsets in unscaled pixels, multiplied by Utility.scaleFactor in Draw. ScoreDist is
        /// measured from the bottom-right corner for player 1 and from the top-left corner for
        /// player 2. ScoreLowDist places players 5 and 6 along the top edge. The Powerup* vectors
        /// lay out each player's column of slots, with PowerupSpace adding 50 pixels per slot.
        /// </summary>
        private Vector2 ScoreDist = new Vector2(25, 40);
        private Vector2 ScoreLowDist = new Vector2(60, 15);
        private Vector2 ScoreSpace = new Vector2(120, 0);
        private Vector2 PowerupSlimDist = new Vector2(30, 100);
        private Vector2 PowerupWideDist = new Vector2(80, 100);
        private Vector2 PowerupXWideDist = new Vector2(130, 100);
        private Vector2 PowerupSpace = new Vector2(0, 50);
        private Vector2 PowerupTopSpace = new Vector2(0, -15);

        /// <summary>
        /// Shared settings object that this class also writes to, because achievement goals are
        /// updated through options.achieveGoals.
        /// </summary>
        public GameOptions options;
        /// <summary>
        /// Durations in seconds for the shared timer. StartTime opens the first LOADING phase.
        /// LoadTime opens each later LOADING phase and is also the threshold for the player labels.
        /// LoseTime and LostTime time the two phases after a point. GameOverTime holds the
        /// game-over screen before RETURN.
        /// </summary>
        public const float StartTime = 2.6f;
        public const float LoadTime = 0.8f;
        public const float LoseTime = 1.3f;
        public const float LostTime = 1.0f;
        public const float GameOverTime = 5.5f;

        /// <summary>
        /// Caps how many COLLECTED powerups one player may hold. It is also the number of slot
        /// outlines Draw paints per player.
        /// </summary>
        public const int PowerupMax = 6;
        /// <summary>
        /// Duration and strength pairs for controller rumble. lose() passes LoseRumbleTime and
        /// LoseRumbleSpeed to the losing player's Rumble.
        /// </summary>
        public const float HitRumbleTime = 0.4f;
        public const float HitRumbleSpeed = 0.55f;
        public const float LoseRumbleTime = 1.9f;
        public const float LoseRumbleSpeed = 0.8f;

        /// <summary>
        /// Sprite sets keyed by name. WorldTexts is read with the keys "field", "circle4",
        /// "center_well", "wall", "square" and "circle_flash", so each of these must be present.
        /// </summary>
        private Dictionary<string, Picture> BallTexts;
        private Dictionary<string, Picture> PaddleTexts;
        private Dictionary<string, Picture> PowerupTexts;
        private Dictionary<string, Picture> WorldTexts;

        /// <summary>
        /// ghostPaddles holds extra one-use paddles made by GHOST_PADDLE. lowparticles are drawn
        /// beneath the balls and highparticles above the paddles and wall.
        /// </summary>
        private List<Player> players;
        private List<Paddle> ghostPaddles;
        private List<Ball> balls;
        private List<Powerup> powerups;
        /// <summary>
        /// fields holds one Field per player angle and lasts the whole match. loseFields holds the
        /// 24 temporary Fields that lose() spawns; they are cleared when LOSING ends.
        /// </summary>
        private List<Field> fields;
        private List<Field> loseFields;
        private List<Particle> highparticles;
        private List<Particle> lowparticles;

        private SpriteFont scoreFont;
        private SpriteFont timerFont;

        /// <summary>
        /// currentRot spins the center-well sprite at 3 rad/s in every unpaused state. timer is
        /// reused by every state as its countdown.
        /// </summary>
        private float currentRot = 0.0f;
        private float timer = 0.0f;
        /// <summary>
        /// pTimer is the number of seconds until the next powerup spawns, and it counts down only
        /// during PLAYING. pTimeMod scales future spawn gaps through pTimeModC.
        /// </summary>
        private float pTimer = 10.0f;
        /// <summary>
        /// gameTimer holds the seconds left in a timed match. It stays at 0 in score mode.
        /// </summary>
        private float gameTimer = 0.0f;
        private float pTimeMod = 0.0f;
        /// <summary>
        /// losePaddle is the index of the player whose paddle shrinks during LOSING. timerCounter
        /// remembers the last countdown number spoken; it starts at 6 so that each of 5 down to 1
        /// is voiced once.
        /// </summary>
        private int losePaddle = 0;
        private int timerCounter = 6;

        /// <summary>
        /// hasFlipped lets the lose fields reverse spin only once per LOSING phase. pupsOn is fixed
        /// at construction and gates spawning, cursor input and powerup HUD slots. displayPlayers
        /// shows the "Player N" labels.
        /// </summary>
        private bool hasFlipped = false;
        private bool pupsOn = false;
        private bool displayPlayers = false;

        public List<Player> Players { get { return players; } set { players = value; } }
        public List<Paddle> GhostPaddles { get { return ghostPaddles; } set { ghostPaddles = value; } }
        public List<Ball> Balls { get { return balls; } set { balls = value; } }
        public List<Particle> HighParticles { get { return highparticles; } set { highparticles = value; } }
        public List<Particle> LowParticles { get { return lowparticles; } set { lowparticles = value; } }
        public List<Powerup> Powerups { get { return powerups; } set { powerups = value; } }
        public List<Field> Fields { get { return fields; } set { fields = value; } }
        private float PTimeNorm { get { return options.powerupModNormal; } }

        /// <summary>
        /// Default inner and outer radial limits, copied into rMin and rMax. They are on the same
        /// scale as the .5 radius at which balls spawn. Powerups appear at rMax - .01.
        /// </summary>
        public const float RminNorm = .12f;
        public const float RmaxNorm = .85f;

        public const float RminMin = .03f;
        public const float RmaxMax = .97f;

        /// <summary>
        /// Range of the random spawn gap, which shrinks with player count. With 2 players and
        /// pTimeModC at 1, the range is 3 - .8 = 2.2 to 10 - 1.4 = 8.6 seconds. With 6 players it
        /// is .6 to 5.8 seconds.
        /// </summary>
        private float pTimeMin { get { return (3.0f - Players.Count * .4f) * pTimeModC; } } //Lower is faster
        private float pTimeMax { get { return (10.0f - Players.Count * .7f) * pTimeModC; } }
        /// <summary>
        /// Clamps pTimeMod into [0.3, 1]. One POWERUP_MADNESS turns 1 into .333 and cuts the range
        /// to a third. A second one gives .111, which is clamped to .3. A PTimeNorm above 1 still
        /// counts as 1.
        /// </summary>
        private float pTimeModC { get { return MathHelper.Clamp(pTimeMod, 0.3f, 1.0f); } }

        /// <summary>
        /// wallRotation is the angle getWallRot starts from for WALLBALL wall hits.
        /// wallDrawRotation is negated and used as the sprite's rotation in Draw.
        /// </summary>
        private float wallRotation { get { return 6.1575217f; } }
        private float wallDrawRotation { get { return 6.2203536f; } }

        /// <summary>
        /// rMin and rMax are the current radial limits and start at RminNorm and RmaxNorm. When
        /// ballFlag is true, the next PLAYING frame calls addBall and clears the flag. paused
        /// freezes Update entirely.
        /// </summary>
        public float rMin;
        public float rMax;
        public bool ballFlag;
        public bool paused;

        public WorldState state;
        private readonly GameType gameType;

        /// <summary>
        /// The world starts in LOADING with timer at StartTime. pTimer starts at 10 and is only a
        /// base value; the first spawn time is computed when LOADING ends.
        /// </summary>
        public GameWorld(Dictionary<string, Picture> ballT, Dictionary<string, Picture> paddleT, Dictionary<string, Picture> powerupT, Dictionary<string, Picture> worldT,
                         SpriteFont scoreF, SpriteFont timerF, GameOptions opts, GameType type)
        {
            options = opts;
            // Read once here, so changing the enabled powerups later does not affect this match.
            pupsOn = options.numPupEnabled() > 0;
            BallTexts = ballT; PaddleTexts = paddleT; PowerupTexts = powerupT; WorldTexts = worldT;
            players = new List<Player>();
            ghostPaddles = new List<Paddle>();
            balls = new List<Ball>();
            powerups = new List<Powerup>();
            fields = new List<Field>();
            loseFields = new List<Field>();
            highparticles = new List<Particle>();
            lowparticles = new List<Particle>();
            scoreFont = scoreF;
            timerFont = timerF;
            rMin = RminNorm;
            rMax = RmaxNorm;
            currentRot = 0f;
            ballFlag = true;
            state = WorldState.LOADING;
            gameType = type;
            timer = StartTime;
            pTimer = 10.0f;
            pTimeMod = PTimeNorm;
            // In score mode gameTimer stays 0. Every timed check also requires scoremode to be
            // off, so that 0 never ends the match.
            if (!options.scoremode)
                gameTimer = options.gameTime;
            timerCounter = 6;
        }

        /// <summary>
        /// Builds the fields and players for gameType, taking players from readyPlayers in order.
        /// On Windows the keyboard Control object is shared and rumble is off. On other platforms
        /// each player gets its own controller state from control.cStates and a color from
        /// Control.PlayerColor.
        /// </summary>
        public void setup(Control control, List<PlayerIndex> readyPlayers, Dictionary<PlayerIndex, ControlType> playerControls,
                          Dictionary<Color, Picture> Crosshairs)
        {
            if (gameType == GameType.GAME2P)
            {
                // Two-player and wall modes use one field at angle 0. This is the seam that Update
                // treats as both the top wall (crossing below 0) and the bottom wall (crossing
                // above 2π).
                Fields.Add(new Field(WorldTexts["field"], 0f));

                if (Control.WINDOWS)
                {
                    // Windows always uses Blue and Green with PlayerIndex One and Two, whichever
                    // pads were ready. Crosshairs must therefore contain both colors.
                    Players.Add(new Player(new Paddle(PaddleTexts, .07f, SpriteEffects.None, "paddle1" + Color.Blue, false, this), new Cursor(Crosshairs[Color.Blue], 0f),
                               playerControls[readyPlayers[0]], false, PlayerIndex.One, control, 0, options));
                    // The second paddle sits 0.07 rad below 2π and is drawn flipped. With the
                    // first at 0.07 rad, the two face each other across the seam at 0.
                    Players.Add(new Player(new Paddle(PaddleTexts, MathHelper.TwoPi - .07f, SpriteEffects.FlipVertically, "paddle2" + Color.Green, false, this), new Cursor(Crosshairs[Color.Green], MathHelper.PiOver4),
                               playerControls[readyPlayers[1]], false, PlayerIndex.Two, control, 0, options));
                }
                else
                {
                    // Each paddle's texture key is "paddle1" or "paddle2" followed by the color's
                    // string form, so PaddleTexts needs a key for every possible player color.
                    Color col1 = Control.PlayerColor(readyPlayers[0]);
                    Players.Add(new Player(new Paddle(PaddleTexts, .07f, SpriteEffects.None, "paddle1" + col1, false, this), new Cursor(Crosshairs[col1], 0f),
                               playerControls[readyPlayers[0]], options.rumble, readyPlayers[0], control.cStates[(int)readyPlayers[0]], 0, options));

                    Color col2 = Control.PlayerColor(readyPlayers[1]);
                    Players.Add(new Player(new Paddle(PaddleTexts, MathHelper.TwoPi - .07f, SpriteEffects.FlipVertically, "paddle2" + col2, false, this), new Cursor(Crosshairs[col2], MathHelper.PiOver4),
                               playerControls[readyPlayers[1]], options.rumble, readyPlayers[1], control.cStates[(int)readyPlayers[1]], 0, options));
                }
            }
            else if (gameType == GameType.GAMEMULTI)
            {
                // Places one tube per player at equal angles. With 3 players rot is 2π/3 ≈ 2.094,
                // so tubes and fields sit at 0, 2.094 and 4.189. The cursors start at multiples of
                // π/2/3 ≈ .524, that is at 0, .524 and 1.047.
                int playerNum = readyPlayers.Count;
                List<float> values = new List<float>();
                float rot = MathHelper.TwoPi / playerNum;
                for (int i = 0; i < playerNum; i++)
                {
                    values.Add(i * rot);
                }
                float cursorRot = MathHelper.PiOver2 / playerNum;
                for (int i = 0; i < values.Count; i++)
                {
                    // Fields[i] and Players[i] share the angle values[i]. The multi-player point
                    // logic depends on this index pairing to know whose boundary a ball crossed.
                    Fields.Add(new Field(WorldTexts["field"], values[i]));
                    if (Control.WINDOWS)
                    {
                        Color col = Control.PlayerColor(readyPlayers[i]);
                        // Multi-player players start with options.startPoints, because in this
                        // mode each lost point subtracts 10.
                        Players.Add(new Player(new Paddle(PaddleTexts, values[i], SpriteEffects.None, "tube" + col, true, this), new Cursor(Crosshairs[col], cursorRot * i),
                                    playerControls[readyPlayers[i]], false, readyPlayers[i], control, options.startPoints, options));
                    }
                    else
                    {
                        Color col = Control.PlayerColor(readyPlayers[i]);
                        Players.Add(new Player(new Paddle(PaddleTexts, values[i], SpriteEffects.None, "tube" + col, true, this), new Cursor(Crosshairs[col], cursorRot * i),
                                    playerControls[readyPlayers[i]], options.rumble, readyPlayers[i], control.cStates[(int)readyPlayers[i]], options.startPoints, options));
                    }
                }
            }
            else if (gameType == GameType.WALLBALL)
            {
                // Wall mode has a single player at .07 rad. Update skips all players[1] input when
                // gameType is WALLBALL.
                Fields.Add(new Field(WorldTexts["field"], 0f));

                if (Control.WINDOWS)
                {
                    Players.Add(new Player(new Paddle(PaddleTexts, .07f, SpriteEffects.None, "paddle1" + Color.Blue, false, this), new Cursor(Crosshairs[Color.Blue], 0f),
                               playerControls[readyPlayers[0]], false, PlayerIndex.One, control, 0, options));
                }
                else
                {
                    Color col1 = Control.PlayerColor(readyPlayers[0]);
                    Players.Add(new Player(new Paddle(PaddleTexts, .07f, SpriteEffects.None, "paddle1" + col1, false, this), new Cursor(Crosshairs[col1], 0f),
                               playerControls[readyPlayers[0]], options.rumble, readyPlayers[0], control.cStates[(int)readyPlayers[0]], 0, options));
                }
            }
        }

        /// <summary>
        /// Starts the LOSING animation after a point. theta is the angle where the loss fields
        /// spawn, and direction is their spin sign, where 0 picks a random sign per field. paddle
        /// is the index of the player who rumbles and whose paddle shrinks. Update calls it at most
        /// once per frame through its hasPointed flag.
        /// </summary>
        public void lose(float theta, int direction, int paddle)
        {
            timer = LoseTime;
            hasFlipped = false;
            losePaddle = paddle;
            Players[losePaddle].Rumble(LoseRumbleTime, LoseRumbleSpeed);
            int directionLoc = direction;
            // Spawns 24 extra field sprites at the loss angle. Their spin rate is random in [0,
            // 0.4).
            for (int i = 0; i < 24; i++)
            {
                // With direction 0, which multi-player mode always passes, each of the 24 fields
                // flips its own coin. The spin pattern then mixes both ways.
                if (direction == 0) directionLoc = Utility.Random() >= .5f ? 1 : -1;
                loseFields.Add(new Field(WorldTexts["field"], theta, (Utility.Random(0, .4f) * directionLoc)));
            }

            // If an opponent of the losing player has a DEPLOYED powerup of one of these six
            // types, the first such powerup in list order plays its taunt line and updates the
            // matching achievement goal. supressed stops any further taunt from playing.
            bool supressed = false;
            foreach (Powerup p in Powerups)
            {
                if (p.State == CollectState.DEPLOYED && !supressed && Players.IndexOf(p.Owner) != paddle)
                {
                    if (p.Type == PType.CONFUSION || p.Type == PType.DEANGLIZER || p.Type == PType.CRAZY_BALL || p.Type == PType.SIDEWINDER
                        || p.Type == PType.REWIND || p.Type == PType.ACID)
                    {
                        SoundHandler.Play(SoundHandler.troll[Powerup.typeAsStr(p.Type)], options.Voicevol);
                        supressed = true;
                        if (p.Type == PType.DEANGLIZER)
                            options.achieveGoals[27].update(options, true);
                        if (p.Type == PType.SIDEWINDER)
                            options.achieveGoals[28].update(options, true);
                        if (p.Type == PType.REWIND)
                            options.achieveGoals[29].update(options, 1);
                        if (p.Type == PType.CONFUSION)
                            options.achieveGoals[30].update(options, 1);
                    }
                }
            }

            // When no powerup taunt played, a taunt is chosen with Utility.Random() > .91, which
            // is about a 9% chance for a uniform value. The key is "troll" plus a random number.
            if (!supressed && Utility.Random() > .91f)
            {
                int sound = Utility.RandInt(17);
                SoundHandler.Play(SoundHandler.troll["troll" + sound], options.Voicevol);
            }

            state = WorldState.LOSING;
        }

        /// <summary>
        /// Rotates one player's COLLECTED powerups among the list positions they already hold and
        /// leaves every other entry in place. List order matters because the deploy loop in Update
        /// takes the first COLLECTED powerup a player owns, and Draw shows that one in the enlarged
        /// first slot.
        /// </summary>
        private void shiftPowerups(Player play, int spaces)
        {
            List<int> playerIndexs = new List<int>();
            List<int> otherIndex = new List<int>();
            for (int i = 0; i < powerups.Count; i++)
            {
                if (powerups[i].State == CollectState.COLLECTED && powerups[i].Owner == play)
                    playerIndexs.Add(i);
                else
                    otherIndex.Add(i);
            }
            // Nothing happens, and no sound plays, unless the player holds at least two. Example:
            // owned entries A0, A1, A2 sit at positions 0, 2, 3 and another powerup X sits at 1.
            // With spaces = 1 the index order [0,2,3] becomes [2,3,0], and the rebuild gives [A1,
            // X, A2, A0].
            if (playerIndexs.Count > 1)
            {
                if (spaces > 0)
                {
                    for (int i = 0; i < spaces; i++)
                    {
                        int temp = playerIndexs[0];
                        playerIndexs.RemoveAt(0);
                        playerIndexs.Add(temp);
                    }
                }
                else
                {
                    // A negative shift moves the last index to the front once per step. With -1,
                    // [0,2,3] becomes [3,0,2], and A2 becomes the next to deploy.
                    for (int i = 0; i > spaces; i--)
                    {
                        int temp = playerIndexs[playerIndexs.Count - 1];
                        playerIndexs.RemoveAt(playerIndexs.Count - 1);
                        playerIndexs.Insert(0, temp);
                    }
                }
                // Walks every position: positions in otherIndex keep their own item, and each
                // remaining position takes the next rotated index. The two index lists together
                // cover every position once, so tempList has the same length as before.
                List<Powerup> tempList = new List<Powerup>();
                for (int i = 0; i < powerups.Count; i++)
                {
                    if (otherIndex.Count != 0 && otherIndex[0] == i)
                    {
                        tempList.Add(powerups[i]);
                        otherIndex.RemoveAt(0);
                    }
                    else
                    {
                        tempList.Add(powerups[playerIndexs[0]]);
                        playerIndexs.RemoveAt(0);
                    }
                }
                Powerups = tempList;
                SoundHandler.Play(SoundHandler.select, options.Sfxvol);
            }
        }

        /// <summary>
        /// Shifting only happens on controller platforms, and SwitchLeft wins if both flags are
        /// set. Windows players have no reorder input.
        /// </summary>
        private void switchPowerUps()
        {
            if (Control.WINDOWS)
            { }
            else
            {
                foreach (Player p in players)
                {
                    if (p.SwitchLeft)
                        shiftPowerups(p, -1);
                    else if (p.SwitchRight)
                        shiftPowerups(p, 1);
                }
            }
        }

        /// <summary>
        /// Counts only COLLECTED powerups with this owner, so deployed and field powerups do not
        /// count toward PowerupMax.
        /// </summary>
        public int powerupsOf(Player play)
        {
            int mod = 0;
            foreach (Powerup p in powerups)
                if (p.State == CollectState.COLLECTED && p.Owner == play)
                    mod++;
            return mod;
        }

        /// <summary>
        /// Turns a cursor press into captures. Every COLLECTABLE powerup whose screen position is
        /// within the cursor's radius is taken while the player is under PowerupMax and Capturable
        /// still holds. Capturable is tested again for each powerup, after any capture() call
        /// earlier in the loop. The capture sound and a final capture() follow every press, even
        /// one that catches nothing.
        /// </summary>
        private void grabPowerUps()
        {
            if (Control.WINDOWS)
            {
                // On Windows, player 0 grabs with the E key and player 1 with the Nine key. The
                // players.Count check keeps single-player wall mode from reading a second player.
                if (players[0].PControl.EState == State.PRESSED && players[0].Cursor.Capturable)
                {
                    foreach (Powerup i in powerups)
                    {
                        if (players[0].Cursor.Capturable && Vector2.Distance(players[0].Cursor.Position, Utility.screenpol2cart(i.R, i.Th)) <= (players[0].Cursor.Radius))
                            if (powerupsOf(players[0]) < PowerupMax && i.State == CollectState.COLLECTABLE)
                            {
                                SoundHandler.Play(SoundHandler.collect[Powerup.typeAsStr(i.Type)], options.Voicevol);
                                // Each catch gives one point, but only while Points is below 99.
                                // For example, 98 becomes 99, and 99 stays at 99.
                                if (players[0].Points < 99)
                                    players[0].Points += 1;
                                i.State = CollectState.COLLECTED;
                                i.Owner = players[0];
                                players[0].Cursor.capture();
                            }
                    }
                    players[0].Cursor.capture();
                    SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                }
                if (players.Count > 1 && players[1].PControl.NineState == State.PRESSED && players[1].Cursor.Capturable)
                {
                    foreach (Powerup i in powerups)
                    {
                        if (players[1].Cursor.Capturable && Vector2.Distance(players[1].Cursor.Position, Utility.screenpol2cart(i.R, i.Th)) <= (players[1].Cursor.Radius))
                            if (powerupsOf(players[1]) < PowerupMax && i.State == CollectState.COLLECTABLE)
                            {
                                SoundHandler.Play(SoundHandler.collect[Powerup.typeAsStr(i.Type)], options.Voicevol);
                                if (players[1].Points < 99)
                                    players[1].Points += 1;
                                i.State = CollectState.COLLECTED;
                                i.Owner = players[1];
                                players[1].Cursor.capture();
                            }
                    }
                    players[1].Cursor.capture();
                    SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                }
            }
            else
            {
                // On controllers every player is checked each frame, in list order. When two
                // cursors cover the same powerup, the player earlier in the list takes it first.
                foreach (Player p in players)
                {
                    if (p.CursorFire && p.Cursor.Capturable)
                    {
                        foreach (Powerup i in powerups)
                        {
                            if (p.Cursor.Capturable && Vector2.Distance(p.Cursor.Position, Utility.screenpol2cart(i.R, i.Th)) <= (p.Cursor.Radius))
                                if (i.State == CollectState.COLLECTABLE && powerupsOf(p) < PowerupMax)
                                {
                                    SoundHandler.Play(SoundHandler.collect[Powerup.typeAsStr(i.Type)], options.Voicevol);
                                    if (p.Points < 99)
                                        p.Points += 1;
                                    i.State = CollectState.COLLECTED;
                                    i.Owner = p;
                                    p.Cursor.capture();
                                }
                        }
                        p.Cursor.capture();
                        SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the powerup DEPLOYED and applies its effect at once. Multiplicative changes are
        /// paired with the reciprocal in endPowerUp, and "Effects" tags are removed by name. Types
        /// with no matching case in endPowerUp are one-shot and are never undone.
        /// </summary>
        public void deployPowerUp(Powerup p)
        {
            p.State = CollectState.DEPLOYED;
            switch (p.Type)
            {
                case PType.PADDLE_EXTEND:
                    // Only the X part of the paddle's temporary scale changes; endPowerUp applies
                    // 1/1.4 to it.
                    p.Owner.Paddle.addToTemp(new Vector2(1.4f, 1.0f));
                    break;
                case PType.PADDLE_DEFLATE:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Paddle.addToTemp(new Vector2(.6f, 1.0f));
                    break;
                case PType.PADDLE_SPEED:
                    // DR is the paddle's movement rate. Speed and slow effects stack
                    // multiplicatively, and each is divided back out when it ends.
                    p.Owner.Paddle.DR *= 1.6f;
                    break;
                case PType.PADDLE_SLOW:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Paddle.DR *= .5f;
                    break;
                case PType.CONFUSION:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                        {
                            // Forces each opponent's rate negative, which reverses their controls.
                            // Using Math.Abs means a second confusion keeps the rate negative
                            // instead of flipping it back. The "derp" tag is what endPowerUp
                            // counts before restoring the rate.
                            play.Paddle.DR = -1 * Math.Abs(play.Paddle.DR);
                            if (play.Paddle.isTube) play.Paddle.Effects.Add("tubederp");
                            else play.Paddle.Effects.Add("paddlederp");
                        }
                    break;
                case PType.MIRROR_PADDLE:
                    if (p.Owner.Paddle.isTube) p.Owner.Paddle.Effects.Add("tubemirror");
                    else p.Owner.Paddle.Effects.Add("paddlemirror");
                    break;
                case PType.GHOST_PADDLE:
                    // Copies the owner's paddle as a ghost with the same scale, radius, owner and
                    // effect tags. The ghost is nudged .01 rad: up for a flipped paddle and down
                    // otherwise. A ghost is removed after it stops one ball.
                    Paddle userPaddle = p.Owner.Paddle;
                    string texType = "paddle1";
                    SpriteEffects spriteType = SpriteEffects.None;
                    float rotated = userPaddle.Th;
                    // The achievement is checked against the owner's scale before the copy is
                    // made.
                    if (userPaddle.TempScale.X >= 2.644)
                        options.achieveGoals[42].update(options, true);
                    if (userPaddle.isTube)
                        texType = "tube";
                    else if (userPaddle.Flipped)
                    {
                        texType = "paddle2";
                        spriteType = SpriteEffects.FlipVertically;
                        rotated += .01f;
                    }
                    else rotated -= .01f;
                    GhostPaddles.Add(new Paddle(PaddleTexts, rotated, spriteType, texType + "ghost", userPaddle.isTube, this));
                    GhostPaddles[GhostPaddles.Count - 1].TempScale = userPaddle.TempScale;
                    GhostPaddles[GhostPaddles.Count - 1].R = userPaddle.R;
                    GhostPaddles[GhostPaddles.Count - 1].Owner = p.Owner;
                    foreach (string i in userPaddle.Effects)
                        GhostPaddles[GhostPaddles.Count - 1].Effects.Add(i);
                    break;
                case PType.SAVIOR:
                    // Scales both axes, and endPowerUp reverses both with 1/3.5 and 1/1.5.
                    p.Owner.Paddle.addToTemp(new Vector2(3.5f, 1.5f));
                    break;
                case PType.SPEED_UP:
                    // The ball cases from here to ACID change only balls that exist now. Balls
                    // added later do not get the change. Speed changes without an endPowerUp case
                    // stay on those balls.
                    foreach (Ball b in balls)
                        b.DTh *= 1.6f;
                    break;
                case PType.DEANGLIZER:
                    foreach (Ball b in balls)
                        b.DR *= .1f;
                    break;
                case PType.CRAZY_BALL:
                    foreach (Ball b in balls)
                    {
                        // Sets the radial speed to .8 and keeps its sign. A ball with DR exactly 0
                        // keeps 0, because Math.Sign returns 0.
                        b.DR = Math.Sign(b.DR) * .8f;
                    }
                    break;
                case PType.SIDEWINDER:
                    foreach (Ball b in balls)
                        b.DR *= -1.3f;
                    break;
                case PType.REWIND:
                    foreach (Ball b in balls)
                    {
                        b.DTh *= -1.0f;
                        b.DR *= -1.0f;
                    }
                    break;
                // Sends every ball away from the owner's goal. In two-player and wall modes, an
                // unflipped paddle at .07 rad gets positive DTh, moving balls up from angle 0, and
                // a flipped paddle gets negative DTh. In multi mode DTh is flipped whenever its
                // sign differs from Utility.angleFromPaddle for the owner's paddle.
                case PType.DIVINE_WIND:
                    if (balls.Count >= 4)
                        options.achieveGoals[45].update(options, true);
                    foreach (Ball b in balls)
                    {
                        if (gameType == GameType.GAME2P || gameType == GameType.WALLBALL)
                        {
                            if (p.Owner.Paddle.Flipped && b.DTh > 0)
                                b.DTh *= -1;
                            else if (!(p.Owner.Paddle.Flipped) && b.DTh < 0)
                                b.DTh *= -1;
                        }
                        else if (Math.Sign(Utility.angleFromPaddle(b, p.Owner.Paddle)) != Math.Sign(b.DTh))
                            b.DTh *= -1;
                    }
                    break;
                case PType.MONEY_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Add("cash");
                    break;
                case PType.ACID:
                    foreach (Ball b in balls)
                    {
                        b.Effects.Add("acid");
                        // Reverses angular direction and keeps 90% of its size, and sets the
                        // radial speed to .45 with the same sign, or 0 for a ball with DR 0.
                        b.DTh *= -.9f;
                        b.DR = Math.Sign(b.DR) * .45f;
                    }
                    break;
                case PType.FREEZE_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Add("freeze");
                    break;
                case PType.ROCKET_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Add("rocket");
                    break;
                case PType.PARACHUTE_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Add("parachute");
                    break;
                case PType.PHASER:
                    foreach (Ball b in balls)
                        b.Effects.Add("phaser");
                    break;
                case PType.ELECTRO_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Add("electric");
                    break;
                case PType.FABRICATE:
                    // Spawns a ball at the paddle's center radius, starting at an edge angle and
                    // moving away from the paddle at .72 rad/s. A tube picks its top or bottom
                    // edge at random. A plain paddle starts at Top and moves up when unflipped or
                    // down when flipped.
                    Paddle userPaddle2 = p.Owner.Paddle;
                    float th = userPaddle2.Top(userPaddle2.Center);
                    float dr = Ball.defaultDR;
                    float dth = 0;
                    if (userPaddle2.isTube)
                    {
                        if (Utility.Random() < .5f)
                        {
                            dth = .72f;
                            th = userPaddle2.TubeTop(userPaddle2.Center);
                        }
                        else
                        {
                            dth = -.72f;
                            th = userPaddle2.TubeBottom(userPaddle2.Center);
                        }
                    }
                    else
                        dth = .72f * (p.Owner.Paddle.Flipped ? -1 : 1);
                    Balls.Add(new Ball(BallTexts, userPaddle2.Center, th, dr, dth, this));
                    break;
                case PType.MULTIBALL:
                    // Only sets the flag. Update deploys powerups before its ball-add step, so the
                    // extra ball appears in the same frame.
                    ballFlag = true;
                    break;
                case PType.BALL_SPLIT:
                    // Iterates a snapshot because copyBall appends to Balls. Each existing ball
                    // gets exactly one copy with both speeds negated, and the copies are not split
                    // again.
                    Ball[] ballChecks = Balls.ToArray();
                    foreach (Ball b in ballChecks)
                        copyBall(b, true, true);
                    break;
                case PType.QUAD_BALL:
                    Ball[] ballChecks2 = Balls.ToArray();
                    foreach (Ball b in ballChecks2)
                    {
                        // Quad ball adds three copies per ball with randomly scaled speeds in the
                        // other three combinations of radial and angular direction.
                        copyBall(b, -b.DR * Utility.Random(.7f, 1.3f), (b.DTh * Utility.Random()));
                        copyBall(b, (b.DR * Utility.Random(.7f, 1.3f)), -(b.DTh * Utility.Random()));
                        copyBall(b, -b.DR * Utility.Random(.7f, 1.3f), -(b.DTh * Utility.Random()));
                    }
                    break;
                // Gives every player still under PowerupMax, the deployer included, a random slot
                // powerup already COLLECTED. The cap is tested once per player before the add, so
                // each gets at most one.
                case PType.SLOT_MACHINE:
                    foreach (Player temp in players)
                    {
                        if (powerupsOf(temp) < PowerupMax)
                        {
                            Powerup newP2 = new Powerup(PowerupTexts, rMax - .01f, 0, -0.18f, 0, options.randomSlotPup(), this);
                            if (newP2.Type == PType.SLOT_MACHINE)
                                options.achieveGoals[43].update(options, true);
                            newP2.State = CollectState.COLLECTED;
                            newP2.Owner = temp;
                            powerups.Add(newP2);
                        }
                    }
                    break;
                case PType.RANDOMIZER:
                    // Gives the owner a new COLLECTED powerup without checking PowerupMax. It then
                    // rerolls the type of every powerup not DEPLOYED, including the new one, those
                    // held by other players and those still on the field.
                    Powerup newP = new Powerup(PowerupTexts, rMax - .01f, 0, -0.18f, 0, options.randomPup(), this);
                    newP.State = CollectState.COLLECTED;
                    newP.Owner = p.Owner;
                    powerups.Add(newP);
                    foreach (Powerup temp in powerups)
                        if (temp.State != CollectState.DEPLOYED)
                        {
                            temp.Type = options.randomPup();
                            if (temp.Type == PType.RANDOMIZER)
                                options.achieveGoals[49].update(options, true);
                        }
                    break;
                case PType.POWERUP_MADNESS:
                    // Dividing pTimer cuts the current wait to a third; for example 9 s becomes 3
                    // s. Dividing pTimeMod makes later gaps shorter through pTimeModC. endPowerUp
                    // multiplies only pTimeMod back.
                    pTimer /= 3.0f;
                    pTimeMod /= 3.0f;
                    break;
                case PType.THIEF:
                    // Takes at most one COLLECTED powerup from each other player who has any,
                    // choosing the first in list order. Each theft checks the thief's count
                    // against PowerupMax again. The achievement needs exactly three thefts, which
                    // can only happen with four or more players.
                    int numStolen = 0;
                    foreach (Player temp in players)
                    {
                        if (p.Owner != temp && powerupsOf(temp) > 0)
                        {
                            bool oneStole = false;
                            foreach (Powerup i in powerups)
                            {
                                if (i.State == CollectState.COLLECTED && !oneStole && i.Owner == temp && powerupsOf(p.Owner) < PowerupMax)
                                {
                                    i.Owner = p.Owner;
                                    oneStole = true;
                                    numStolen++;
                                }
                            }
                        }
                    }
                    if (numStolen == 3)
                        options.achieveGoals[48].update(options, true);
                    break;
                case PType.PURGE:
                    // The achievement checks read the counts before anything is cleared.
                    if (powerups.Count > 2)
                        options.achieveGoals[46].update(options, true);
                    if (balls.Count > 4)
                        options.achieveGoals[47].update(options, true);
                    // Reverses every deployed effect before the whole powerup list is emptied. The
                    // list includes every player's collected stock and this PURGE itself. The
                    // first ball in the list survives and all others are removed. A fading
                    // full-screen flash marks the purge.
                    foreach (Powerup temp in powerups)
                        if (temp.State == CollectState.DEPLOYED)
                            endPowerUp(temp);
                    powerups.Clear();
                    GhostPaddles.Clear();
                    if (balls.Count > 1)
                        balls.RemoveRange(1, balls.Count - 1);
                    HighParticles.Add(new Particle(Utility.screenCenter, Vector2.Zero, WorldTexts["circle_flash"], 0f, 1f));
                    HighParticles[HighParticles.Count - 1].Fade = true;
                    break;
                case PType.FOUR_POINTS:
                    // Point bonuses are added without the 99 cap used when grabbing.
                    p.Owner.Points += 4;
                    break;
                case PType.NINE_POINTS:
                    p.Owner.Points += 9;
                    break;
                case PType.CURSOR_INFLATE:
                    // The endPowerUp case subtracts the same 20 again.
                    p.Owner.Cursor.Radius += 20f;
                    break;
                case PType.CURSOR_SLOW:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Cursor.Weight *= .4f;
                    break;
                case PType.CURSOR_CONFUSION:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Cursor.Weight = -1 * Math.Abs(play.Cursor.Weight);
                    break;
                case PType.ICE_EFFECT:
                    if (p.Owner.Paddle.isTube) p.Owner.Paddle.Effects.Add("tubechill");
                    else p.Owner.Paddle.Effects.Add("paddlechill");
                    // Besides its tag, ice halves the owner's own paddle rate, and endPowerUp
                    // doubles it back.
                    p.Owner.Paddle.DR *= .5f;
                    break;
            }
            // Every deploy plays the type's sound at the effects volume, including types that have
            // no case in the switch.
            SoundHandler.Play(p.typeSound(), options.Sfxvol);
        }

        /// <summary>
        /// Reverses the lasting effect of a DEPLOYED powerup. Update calls it when a deployed
        /// powerup reports isDead(), and PURGE calls it for every deployed powerup. Tag removals
        /// act on every current ball, including copies that inherited a tag through copyBall.
        /// </summary>
        public void endPowerUp(Powerup p)
        {
            switch (p.Type)
            {
                case PType.PADDLE_EXTEND:
                    p.Owner.Paddle.addToTemp(new Vector2(1 / 1.4f, 1.0f));
                    break;
                case PType.PADDLE_DEFLATE:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Paddle.addToTemp(new Vector2(1 / .6f, 1.0f));
                    break;
                case PType.PADDLE_SPEED:
                    p.Owner.Paddle.DR /= 1.6f;
                    break;
                case PType.PADDLE_SLOW:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Paddle.DR /= .5f;
                    break;
                case PType.CONFUSION:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                        {
                            // Removes one "derp" tag, and makes the rate positive again only when
                            // no tag of that name is left. With two confusions active, the paddle
                            // stays reversed until both have ended.
                            if (play.Paddle.isTube)
                            {
                                play.Paddle.Effects.Remove("tubederp");
                                if (!play.Paddle.Effects.Contains("tubederp"))
                                    play.Paddle.DR = Math.Abs(play.Paddle.DR);
                            }
                            else
                            {
                                play.Paddle.Effects.Remove("paddlederp");
                                if (!play.Paddle.Effects.Contains("paddlederp"))
                                    play.Paddle.DR = Math.Abs(play.Paddle.DR);
                            }
                        }
                    break;
                case PType.MIRROR_PADDLE:
                    if (p.Owner.Paddle.isTube) p.Owner.Paddle.Effects.Remove("tubemirror");
                    else p.Owner.Paddle.Effects.Remove("paddlemirror");
                    break;
                case PType.SAVIOR:
                    p.Owner.Paddle.addToTemp(new Vector2(1 / 3.5f, 1 / 1.5f));
                    break;
                case PType.MONEY_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Remove("cash");
                    break;
                // Removes the acid tag and divides the current DTh by .9 and DR by 1.3 for every
                // ball present at that moment.
                case PType.ACID:
                    foreach (Ball b in balls)
                    {
                        b.Effects.Remove("acid");
                        b.DTh /= .9f;
                        b.DR /= 1.3f;
                    }
                    break;
                case PType.FREEZE_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Remove("freeze");
                    break;
                case PType.ROCKET_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Remove("rocket");
                    break;
                case PType.PARACHUTE_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Remove("parachute");
                    break;
                case PType.PHASER:
                    foreach (Ball b in balls)
                        b.Effects.Remove("phaser");
                    break;
                case PType.ELECTRO_BALL:
                    foreach (Ball b in balls)
                        b.Effects.Remove("electric");
                    break;
                case PType.POWERUP_MADNESS:
                    // Restores the spawn scale; for example .333 becomes 1. The pTimer cut made at
                    // deploy is not restored.
                    pTimeMod *= 3.0f;
                    break;
                case PType.CURSOR_INFLATE:
                    p.Owner.Cursor.Radius -= 20f;
                    break;
                case PType.CURSOR_SLOW:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Cursor.Weight /= .4f;
                    break;
                case PType.CURSOR_CONFUSION:
                    foreach (Player play in players)
                        if (!play.Equals(p.Owner))
                            play.Cursor.Weight = Math.Abs(play.Cursor.Weight);
                    break;
                case PType.ICE_EFFECT:
                    if (p.Owner.Paddle.isTube) p.Owner.Paddle.Effects.Remove("tubechill");
                    else p.Owner.Paddle.Effects.Remove("paddlechill");
                    p.Owner.Paddle.DR /= .5f;
                    break;
            }
        }

        /// <summary>
        /// Launches one new ball at radius .5. Two-player mode starts at angle π, opposite the
        /// seam, in a random direction. Wall mode always starts moving toward negative angles,
        /// where the single paddle waits at .07 rad.
        /// </summary>
        public void addBall()
        {
            if (gameType == GameType.GAME2P)
            {
                int flip = Utility.Random() < .5f ? 1 : -1;
                Balls.Add(new Ball(BallTexts, .5f, MathHelper.Pi, Ball.defaultDR, Ball.defaultDTh2P * flip, this));
            }
            else if (gameType == GameType.GAMEMULTI)
            {
                // Multi-player balls start halfway between two neighboring fields. With 4 fields,
                // rot is π/2 and the choices are π/4, 3π/4, 5π/4 and 7π/4.
                int numPaddles = Fields.Count;
                List<float> values = new List<float>();
                float rot = MathHelper.TwoPi / numPaddles;
                for (int i = 0; i < numPaddles; i++)
                {
                    values.Add((i * rot) + (rot / 2));
                }
                int flip = Utility.Random() < .5f ? 1 : -1;
                // Scales both launch speeds down with player count: .8^(n-2) gives 1 for 2
                // players, .64 for 4 and about .41 for 6.
                float drMod = (float)Math.Pow(.8, numPaddles - 2);
                Balls.Add(new Ball(BallTexts, .5f, values[Utility.RandInt(values.Count)], Ball.defaultDR * drMod, Ball.defaultDThMultiP * flip * drMod, this));
            }
            else if (gameType == GameType.WALLBALL)
            {
                Balls.Add(new Ball(BallTexts, .5f, MathHelper.Pi, Ball.defaultDR, -Ball.defaultDTh2P, this));
            }
        }

        /// <summary>
        /// Negates each speed whose flag is set. Otherwise that speed is multiplied by
        /// Utility.Random().
        /// </summary>
        public void copyBall(Ball ball, bool flipDR, bool flipDTh)
        {
            copyBall(ball, ball.DR * (flipDR ? -1 : Utility.Random()), ball.DTh * (flipDTh ? -1 : Utility.Random()));
        }

        /// <summary>
        /// Adds a ball at the same radius and angle with the given speeds, and copies every effect
        /// tag so that endPowerUp can later remove them. Nothing is added once Balls holds 101 or
        /// more.
        /// </summary>
        public void copyBall(Ball ball, float dr, float dth)
        {
            if (Balls.Count < 101)
            {
                // An electric source ball replaces the copy's radial speed with
                // Utility.Random(-.6, .6), whatever dr was passed in, and plays a buzz.
                if (ball.Effects.Contains("electric"))
                {
                    dr = (Utility.Random(-.6f, .6f));
                    SoundHandler.Play(SoundHandler.buzz, options.Sfxvol);
                    options.achieveGoals[39].update(options, true);
                }
                Balls.Add(new Ball(BallTexts, ball.R, ball.Th, dr, dth, this));
                foreach (string i in ball.Effects)
                    Balls[Balls.Count - 1].Effects.Add(i);
            }
        }

        /// <summary>
        /// Drops a new powerup of the given type just inside rMax. In two-player and wall modes its
        /// angle is drawn from π/2 to 3π/2, the half of the circle away from the seam at 0. In
        /// multi mode any angle is used.
        /// </summary>
        public void addPowerup(PType type)
        {
            if (gameType == GameType.GAME2P)
            {
                float random = Utility.Random(MathHelper.PiOver2, MathHelper.Pi + MathHelper.PiOver2);
                Powerups.Add(new Powerup(PowerupTexts, rMax - .01f, random, -0.18f, 0, type, this));
            }
            else if (gameType == GameType.GAMEMULTI)
            {
                float random = Utility.Random(0f, MathHelper.TwoPi);
                Powerups.Add(new Powerup(PowerupTexts, rMax - .01f, random, (-0.21f), 0, type, this));
            }
            else if (gameType == GameType.WALLBALL)
            {
                float random = Utility.Random(MathHelper.PiOver2, MathHelper.Pi + MathHelper.PiOver2);
                Powerups.Add(new Powerup(PowerupTexts, rMax - .01f, random, -0.18f, 0, type, this));
            }
        }

        /// <summary>
        /// Toggles only when the current state differs, so calling this every frame with true is
        /// harmless.
        /// </summary>
        public void switchPause(bool finalState)
        {
            if (paused != finalState)
                switchPause();
        }

        /// <summary>
        /// Pausing pauses all sounds and halves the music volume; resuming restores both.
        /// </summary>
        public void switchPause()
        {
            paused = !paused;
            if (paused)
            {
                SoundHandler.PauseAll();
                SoundHandler.setVolume(options.Musvol / 2f);
            }
            else
            {
                SoundHandler.ResumeAll();
                SoundHandler.setVolume(options.Musvol);
            }
        }

        /// <summary>
        /// Returns the first player holding the highest score; the strict &gt; keeps the earlier
        /// player on a tie. Starting at int.MinValue lets negative multi-player scores still be
        /// chosen. Returns null only when there are no players.
        /// </summary>
        public Player maxPlayer()
        {
            int max = int.MinValue;
            Player mPlay = null;
            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].Points > max)
                {
                    mPlay = Players[i];
                    max = Players[i].Points;
                }
            }
            return mPlay;
        }

        /// <summary>
        /// Called right after pTimer reaches 0 or less, so any overshoot is carried over. For
        /// example, -.01 plus a draw of 5 gives 4.99. At the end of LOADING it is called with
        /// whatever pTimer held.
        /// </summary>
        public float getPowerupTime()
        {
            return pTimer + Utility.Random(pTimeMin, pTimeMax);
        }

        /// <summary>
        /// The wall's angle at radius r. At r = 1, r^.2 = 1 and the result is wallRotation. At r =
        /// .5, .5^.2 ≈ .871, so the angle is wallRotation - .129 × 1.6 ≈ wallRotation - .207. The
        /// wall leans back further toward the center.
        /// </summary>
        private float getWallRot(float r)
        {
            return wallRotation - (1 - (float)Math.Pow(r, .2)) * 1.6f;
        }

        /// <summary>
        /// One frame of the state machine. The Guide overlay or any disconnected controller forces
        /// a pause. While paused the method returns before touching any timer, so every countdown
        /// freezes.
        /// </summary>
        public void Update(float elapsed)
        {
            if (Guide.IsVisible && !paused)
                switchPause(true);
            if (!Control.WINDOWS)
            {
                foreach (Player p in players)
                    if (p.Disconnected)
                        switchPause(true);
            }
            if (paused)
                return;
            currentRot += 3f * elapsed;
            // LOADING counts timer down while the fields animate. No balls, input or powerups are
            // processed.
            if (state == WorldState.LOADING)
            {
                timer -= elapsed;
                // The labels show while timer is above LoadTime. The first round starts at 2.6, so
                // they show for its first 1.8 s. Later rounds start at exactly LoadTime, so the
                // labels stay hidden.
                if (timer > GameWorld.LoadTime)
                    displayPlayers = true;
                else
                    displayPlayers = false;
                foreach (Field c in fields)
                    c.Update(elapsed);
                // The first spawn waits an extra 2 s on top of getPowerupTime(). On the first
                // round, with pTimer still 10 and 2 players, that is 14.2 to 20.6 s.
                if (timer <= 0f)
                {
                    state = WorldState.PLAYING;
                    if (pupsOn)
                        pTimer = getPowerupTime() + 2.0f;
                }
            }
            else if (state == WorldState.PLAYING)
            {
                // Goals 12 to 15 receive the frame time in PLAYING, LOSING and LOST, but not in
                // LOADING or GAMEOVER.
                options.achieveGoals[12].update(options, elapsed);
                options.achieveGoals[13].update(options, elapsed);
                options.achieveGoals[14].update(options, elapsed);
                options.achieveGoals[15].update(options, elapsed);
                // Only the highest ball-count threshold reached is updated in a given frame.
                if (balls.Count >= 30)
                    options.achieveGoals[35].update(options, true);
                else if (balls.Count >= 10)
                    options.achieveGoals[34].update(options, true);
                else if (balls.Count >= 4)
                    options.achieveGoals[33].update(options, true);
                if (pupsOn)
                    pTimer -= elapsed;
                // A gameTime of -1 means an untimed match, and then gameTimer never moves.
                if (!options.scoremode && options.gameTime != -1)
                {
                    gameTimer -= elapsed;
                }
                foreach (Field c in fields)
                    c.Update(elapsed);

                //Pad Logic
                if (Control.WINDOWS)
                {
                    // Keyboard mapping for player 0: S and D move the paddle. W, Q, A, Z and X
                    // steer the cursor, with the first held key in that order winning. Releasing
                    // all of them sends a zero move.
                    if (players[0].PControl.SState == State.HELD)
                        players[0].Paddle.moveR(new Vector2(-1f, 0f), elapsed);
                    if (players[0].PControl.DState == State.HELD)
                        players[0].Paddle.moveR(new Vector2(1f, 0f), elapsed);
                    if (players[0].PControl.WState == State.HELD)
                        players[0].Cursor.move(new Vector2(0f, -0.6f));
                    else if (players[0].PControl.QState == State.HELD)
                        players[0].Cursor.move(new Vector2(-0.4f, -0.4f));
                    else if (players[0].PControl.AState == State.HELD)
                        players[0].Cursor.move(new Vector2(-0.6f, 0f));
                    else if (players[0].PControl.ZState == State.HELD)
                        players[0].Cursor.move(new Vector2(-0.4f, 0.4f));
                    else if (players[0].PControl.XState == State.HELD)
                        players[0].Cursor.move(new Vector2(0f, 0.6f));
                    else
                        players[0].Cursor.move(new Vector2(0f, 0f));
                    players[0].Cursor.Update(elapsed);
                    if (gameType != GameType.WALLBALL)
                    {
                        // Player 1 uses the numpad digits or the arrow keys. The whole block is
                        // skipped in wall mode, which has only one player.
                        if (players[1].PControl.FiveState == State.HELD || players[1].PControl.LeftState == State.HELD)
                            players[1].Paddle.moveR(new Vector2(-1f, 0f), elapsed);
                        if (players[1].PControl.SixState == State.HELD || players[1].PControl.RightState == State.HELD)
                            players[1].Paddle.moveR(new Vector2(1f, 0f), elapsed);
                        if (players[1].PControl.EightState == State.HELD)
                            players[1].Cursor.move(new Vector2(0f, -0.6f));
                        else if (players[1].PControl.SevenState == State.HELD)
                            players[1].Cursor.move(new Vector2(-0.4f, -0.4f));
                        else if (players[1].PControl.FourState == State.HELD)
                            players[1].Cursor.move(new Vector2(-0.6f, 0f));
                        else if (players[1].PControl.OneState == State.HELD)
                            players[1].Cursor.move(new Vector2(-0.4f, 0.4f));
                        else if (players[1].PControl.TwoState == State.HELD)
                            players[1].Cursor.move(new Vector2(0f, 0.6f));
                        else
                            players[1].Cursor.move(new Vector2(0f, 0f));
                        players[1].Cursor.Update(elapsed);
                    }
                    switchPowerUps();//MUST BE AFTER PAD
                    grabPowerUps();
                }
                else
                {
                    foreach (Player play in players)
                    {
                        // moveR returns how far the paddle moved in radius. In multi mode every
                        // non-phaser ball inside this tube's angle span and radial extent is
                        // shifted by the same amount, so the tube carries its balls with it.
                        float mod = play.Paddle.moveR(play.PaddleStick, elapsed);
                        if (gameType == GameType.GAMEMULTI)//Move balls from tubes
                        {
                            foreach (Ball b in Balls)
                            {
                                if (!b.Effects.Contains("phaser"))
                                {
                                    var pad = play.Paddle;
                                    // When the tube sits at angle 0 its span straddles the wrap.
                                    // TubeBottom is then below 0, so the test accepts angles up to
                                    // TubeTop or from TubeBottom + 2π upward.
                                    if (b.R >= pad.R && b.R <= pad.Outside && ((pad.Th == 0 && (b.Th <= pad.TubeTop(b.R) || b.Th >= pad.TubeBottom(b.R) + MathHelper.TwoPi))
                                                                               || (b.Th >= pad.TubeBottom(b.R) && b.Th <= pad.TubeTop(b.R))))
                                        b.R += mod;
                                }
                            }
                        }
                        if (pupsOn)
                        {
                            // The stick's Y is multiplied by -1 before moving the cursor. Cursors
                            // move only when powerups are enabled.
                            play.Cursor.move(play.CursorStick * .8f * new Vector2(1f, -1f));
                            play.Cursor.Update(elapsed);
                        }
                    }
                    if (pupsOn)
                    {
                        switchPowerUps();//MUST BE AFTER PAD
                        grabPowerUps();
                    }
                }
                //Pad Logic End

                //Ball Logic
                foreach (Ball b in balls)
                    b.Update(elapsed);
                //Ball Logic End

                //Powerup Logic
                bool oneDeployed = false;
                // At most one powerup deploys per frame across all players, because oneDeployed is
                // shared. Within the frame the first COLLECTED powerup in list order whose owner
                // is pressing deploy wins. Windows player 0 deploys with C and player 1 with
                // Three.
                for (int i = 0; i < powerups.Count; i++)
                {
                    Powerup p = powerups[i];
                    p.Update(elapsed);
                    if (p.State == CollectState.COLLECTED)
                    {
                        if (Control.WINDOWS)
                        {
                            if (p.Owner.Equals(players[0]) && players[0].PControl.CState == State.PRESSED && !oneDeployed)
                            {
                                deployPowerUp(p);
                                oneDeployed = true;
                            }
                            if (players.Count > 1 && p.Owner.Equals(players[1]) && players[1].PControl.ThreeState == State.PRESSED && !oneDeployed)
                            {
                                deployPowerUp(p);
                                oneDeployed = true;
                            }
                        }
                        else
                        {
                            if (p.Owner.PowerupPlace && !oneDeployed)
                            {
                                deployPowerUp(p);
                                oneDeployed = true;
                            }
                        }
                    }
                }
                // Dead powerups are ended before removal so that their lasting effects are undone.
                // The index steps back after each removal so the next entry is not skipped.
                for (int i = 0; i < powerups.Count; i++)
                {
                    if (powerups[i].isDead())
                    {
                        if (powerups[i].State == CollectState.DEPLOYED)
                            endPowerUp(powerups[i]);
                        powerups.Remove(powerups[i]);
                        i--;
                    }
                }
                // Particles whose LifeSpan has gone below 0 are removed before the survivors
                // update, for both layers.
                for (int i = 0; i < highparticles.Count; i++)
                {
                    if (highparticles[i].LifeSpan < 0)
                    {
                        highparticles.Remove(highparticles[i]);
                        i--;
                    }
                }
                for (int i = 0; i < highparticles.Count; i++)
                {
                    highparticles[i].Update(elapsed);
                }
                for (int i = 0; i < lowparticles.Count; i++)
                {
                    if (lowparticles[i].LifeSpan < 0)
                    {
                        lowparticles.Remove(lowparticles[i]);
                        i--;
                    }
                }
                for (int i = 0; i < lowparticles.Count; i++)
                {
                    lowparticles[i].Update(elapsed);
                }
                // When pupsOn is false, pTimer is never decremented from its starting 10, so this
                // spawn never fires.
                if (pTimer <= 0f)
                {
                    addPowerup(options.randomPup());
                    pTimer = getPowerupTime();
                }
                //Powerup Logic End

                //Add New Ball If Needed
                if (ballFlag)
                {
                    // Runs after the deploy step, so a MULTIBALL ball appears in the same frame.
                    // It also starts each new round, because ballFlag is set when LOST returns to
                    // LOADING.
                    addBall();
                    ballFlag = false;
                }

                //Point Logic
                if (gameType == GameType.GAME2P)
                {
                    // Works on a snapshot so that collision handling cannot change the sequence
                    // being looped over. hasPointed allows only one lose() per frame, even if
                    // several balls cross a wall together.
                    Ball[] ballChecks = Balls.ToArray();
                    bool hasPointed = false;
                    foreach (Ball ball in ballChecks)
                    {
                        // A ball deflects off a paddle when it moves toward it, is still at or
                        // past the paddle's Middle, would pass its Top this step, and lies between
                        // the paddle's inner radius R and its Outside. Player 0 guards from above
                        // angle 0 and player 1 from below 2π.
                        if (!ball.Effects.Contains("phaser"))
                        {
                            //Ball Hit Paddle
                            if (ball.DTh < 0 && ball.Th >= Players[0].Paddle.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) < Players[0].Paddle.Top(ball.R) && ball.R >= Players[0].Paddle.R && ball.R <= Players[0].Paddle.Outside)
                                ball.deflect(Players[0].Paddle);
                            else if (ball.DTh > 0 && ball.Th <= Players[1].Paddle.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) > Players[1].Paddle.Top(ball.R) && ball.R >= Players[1].Paddle.R && ball.R <= Players[1].Paddle.Outside)
                                ball.deflect(Players[1].Paddle);

                            //Ball Hit Ghost Paddles
                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                            // Each ghost tests both directions, and it is removed from the live
                            // list after its first deflection.
                            foreach (Paddle ghost in ghostPaddles)
                            {
                                if (ball.DTh < 0 && ball.Th >= ghost.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) < ghost.Top(ball.R) && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                {
                                    ball.deflect(ghost);
                                    GhostPaddles.Remove(ghost);
                                }
                                else if (ball.DTh > 0 && ball.Th <= ghost.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) > ghost.Top(ball.R) && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                {
                                    ball.deflect(ghost);
                                    GhostPaddles.Remove(ghost);
                                }
                            }

                            //Ball Past Top Wall
                            if (ball.Th >= 0 && ball.Th + (ball.DTh * elapsed) < 0 && !hasPointed)
                            {
                                // Crossing below 0 is player 0's loss: player 1 gains 10. lose
                                // spins the fields with direction 1 and shrinks paddle 0.
                                hasPointed = true;
                                Players[1].Points += 10;
                                lose(0f, 1, 0);
                                SoundHandler.Play(SoundHandler.zap, options.Sfxvol);
                            }

                            //Ball Past Bottom Wall
                            if (ball.Th <= MathHelper.TwoPi && ball.Th + (ball.DTh * elapsed) > MathHelper.TwoPi && !hasPointed)
                            {
                                // Crossing above 2π is player 1's loss: player 0 gains 10, with
                                // direction -1 and paddle 1.
                                hasPointed = true;
                                Players[0].Points += 10;
                                lose(0, -1, 1);
                                SoundHandler.Play(SoundHandler.zap, options.Sfxvol);
                            }
                        }
                        else 
                        {
                            // Phaser balls ignore every paddle and score nothing. A crossing only
                            // updates achievement goal 32, and the ball keeps going.
                            if ((ball.Th >= 0 && ball.Th + (ball.DTh * elapsed) < 0 && !hasPointed))
                            {
                                options.achieveGoals[32].update(options, true);
                            }

                            if ((ball.Th <= MathHelper.TwoPi && ball.Th + (ball.DTh * elapsed) > MathHelper.TwoPi && !hasPointed))
                            {
                                options.achieveGoals[32].update(options, true);
                            }
                        }
                    }
                }
                else if (gameType == GameType.GAMEMULTI)
                {
                    // In multi mode Fields[i].Th is the boundary player i guards. A ball moving
                    // toward positive angles is checked against each boundary as an upper wall,
                    // and one moving the other way as a lower wall.
                    Ball[] ballChecks = Balls.ToArray();
                    bool hasPointed = false;
                    foreach (Ball ball in ballChecks)
                    {
                        if (!ball.Effects.Contains("phaser"))
                        {
                            //Ball Hit Paddle
                            for (int i = 0; i < Players.Count; i++)
                            {
                                // Inside a tube, with player 0's span handled across the wrap, a
                                // ball that would leave the tube's radial extent this step has its
                                // radial speed reversed. It therefore bounces between the tube's
                                // inner and outer walls.
                                if ((i == 0 && (ball.Th <= Players[i].Paddle.TubeTop(ball.R) || ball.Th >= Players[i].Paddle.TubeBottom(ball.R) + MathHelper.TwoPi))
                                    || (ball.Th >= Players[i].Paddle.TubeBottom(ball.R) && ball.Th <= Players[i].Paddle.TubeTop(ball.R)))
                                {
                                    if (ball.R >= Players[i].Paddle.R && ball.R <= Players[i].Paddle.Outside)
                                    {
                                        if (ball.R + (ball.DR * elapsed) < Players[i].Paddle.R || ball.R + (ball.DR * elapsed) > Players[i].Paddle.Outside)
                                        {
                                            SoundHandler.Play(SoundHandler.bounce, options.Sfxvol);
                                            ball.DR *= -1;
                                        }
                                    }
                                }
                            }

                            //Ball Past Top Wall
                            if (ball.DTh > 0)
                            {
                                for (int i = 0; i < Players.Count; i++)
                                {
                                    // A boundary at 0 is treated as 2π for balls moving up, so the
                                    // crossing at the wrap is caught; the downward test uses 0
                                    // directly. Example: with 4 players, player 0's upward
                                    // boundary is 2π, while player 1's is π/2.
                                    float shift = Fields[i].Th;
                                    if (shift == 0)
                                        shift = MathHelper.TwoPi;
                                    if (ball.Th <= shift && ball.Th + (ball.DTh * elapsed) > shift)
                                    {
                                        bool deflected = false;
                                        // A ball within the player's tube radius passes through.
                                        // Otherwise the first ghost owned by the same player that
                                        // covers the ball's radius takes the hit and is used up.
                                        // Only if neither does the player lose 10 and lose() start
                                        // with random field spins.
                                        if (ball.R >= Players[i].Paddle.R && ball.R <= Players[i].Paddle.Outside)
                                        {
                                            ball.passthrough(Players[i].Paddle);
                                            deflected = true;
                                        }
                                        else
                                        {
                                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                                            foreach (Paddle ghost in ghostPaddles)
                                            {
                                                if (!deflected && ghost.Owner == Players[i] && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                                {
                                                    ball.passthrough(ghost);
                                                    GhostPaddles.Remove(ghost);
                                                    deflected = true;
                                                }
                                            }
                                        }
                                        if (!deflected && !hasPointed)
                                        {
                                            hasPointed = true;
                                            Players[i].Points -= 10;
                                            lose(shift, 0, i);
                                            SoundHandler.Play(SoundHandler.zap, options.Sfxvol);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Ball Past Bottom Wall
                                for (int i = 0; i < Players.Count; i++)
                                {
                                    if (ball.Th >= Fields[i].Th && ball.Th + (ball.DTh * elapsed) < Fields[i].Th)
                                    {
                                        bool deflected = false;
                                        if (ball.R >= Players[i].Paddle.R && ball.R <= Players[i].Paddle.Outside)
                                        {
                                            ball.passthrough(Players[i].Paddle);
                                            deflected = true;
                                        }
                                        else
                                        {
                                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                                            foreach (Paddle ghost in ghostPaddles)
                                            {
                                                if (!deflected && ghost.Owner == Players[i] && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                                {
                                                    ball.passthrough(ghost);
                                                    GhostPaddles.Remove(ghost);
                                                    deflected = true;
                                                }
                                            }
                                        }
                                        if (!deflected && !hasPointed)
                                        {
                                            hasPointed = true;
                                            Players[i].Points -= 10;
                                            lose(Fields[i].Th, 0, i);
                                            SoundHandler.Play(SoundHandler.zap, options.Sfxvol);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Ball Past Top Wall
                            if (ball.DTh > 0)
                            {
                                // Phaser balls run the same coverage tests without passing
                                // through, bouncing or using ghosts. A crossing that would have
                                // cost a point only updates achievement goal 32.
                                for (int i = 0; i < Players.Count; i++)
                                {
                                    float shift = Fields[i].Th;
                                    if (shift == 0)
                                        shift = MathHelper.TwoPi;
                                    if (ball.Th <= shift && ball.Th + (ball.DTh * elapsed) > shift)
                                    {
                                        bool deflected = false;
                                        if (ball.R >= Players[i].Paddle.R && ball.R <= Players[i].Paddle.Outside)
                                        {
                                            deflected = true;
                                        }
                                        else
                                        {
                                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                                            foreach (Paddle ghost in ghostPaddles)
                                            {
                                                if (!deflected && ghost.Owner == Players[i] && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                                {
                                                    deflected = true;
                                                }
                                            }
                                        }
                                        if (!deflected && !hasPointed)
                                        {
                                            options.achieveGoals[32].update(options, true);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Ball Past Bottom Wall
                                for (int i = 0; i < Players.Count; i++)
                                {
                                    if (ball.Th >= Fields[i].Th && ball.Th + (ball.DTh * elapsed) < Fields[i].Th)
                                    {
                                        bool deflected = false;
                                        if (ball.R >= Players[i].Paddle.R && ball.R <= Players[i].Paddle.Outside)
                                        {
                                            deflected = true;
                                        }
                                        else
                                        {
                                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                                            foreach (Paddle ghost in ghostPaddles)
                                            {
                                                if (!deflected && ghost.Owner == Players[i] && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                                {
                                                    deflected = true;
                                                }
                                            }
                                        }
                                        if (!deflected && !hasPointed)
                                        {
                                            options.achieveGoals[32].update(options, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (gameType == GameType.WALLBALL)
                {
                    // Wall mode has one paddle near angle 0 and a wall near the top of the circle.
                    // The player scores by returning the ball off the wall and loses 10 when it
                    // slips past angle 0.
                    Ball[] ballChecks = Balls.ToArray();
                    bool hasPointed = false;
                    foreach (Ball ball in ballChecks)
                    {
                        if (!ball.Effects.Contains("phaser"))
                        {
                            //Ball Hit Paddle
                            if (ball.DTh < 0 && ball.Th >= Players[0].Paddle.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) < Players[0].Paddle.Top(ball.R) && ball.R >= Players[0].Paddle.R && ball.R <= Players[0].Paddle.Outside)
                                ball.deflect(Players[0].Paddle);

                            //Ball Hit Ghost Paddles
                            Paddle[] ghostPaddles = GhostPaddles.ToArray();
                            foreach (Paddle ghost in ghostPaddles)
                            {
                                if (ball.DTh < 0 && ball.Th >= ghost.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) < ghost.Top(ball.R) && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                {
                                    ball.deflect(ghost);
                                    GhostPaddles.Remove(ghost);
                                }
                                else if (ball.DTh > 0 && ball.Th <= ghost.Middle(ball.R) && ball.Th + (ball.DTh * elapsed) > ghost.Top(ball.R) && ball.R >= ghost.R && ball.R <= ghost.Outside)
                                {
                                    ball.deflect(ghost);
                                    GhostPaddles.Remove(ghost);
                                }
                            }

                            //Ball Hit Wall
                            if (ball.Th + (ball.DTh * elapsed) > getWallRot(ball.R + (ball.DR * elapsed)) && ball.Th <= getWallRot(ball.R))
                            {
                                // Each wall hit gives 1 point. It reverses the angular speed and
                                // speeds it up by 4%. The bonus has the sign of R - .5 and grows
                                // with the ball's distance from radius .5. When the bonus pushes
                                // the same radial way as DR, the angular speed loses half of it;
                                // otherwise it gains half. The bonus is then added to DR.
                                Players[0].Points += 1;
                                ball.DTh *= -1.04f;
                                float wallCenter = .5f;
                                float bonus = Utility.toPercent(Math.Abs(ball.R - wallCenter), 0f, 0.5f) * Math.Sign(ball.R - wallCenter) * .33f;
                                if (Math.Sign(bonus) == Math.Sign(ball.DR))
                                    ball.DTh -= bonus * Math.Sign(ball.DTh) * .5f;
                                else
                                    ball.DTh += bonus * Math.Sign(ball.DTh) * .5f;
                                ball.DR += bonus;
                                SoundHandler.Play(SoundHandler.bounce, options.Sfxvol);
                            }

                            //Ball Past Top Wall
                            if (ball.Th >= 0 && ball.Th + (ball.DTh * elapsed) < 0 && !hasPointed)
                            {
                                // There is no opponent, so the loss is subtracted from the
                                // player's own score.
                                hasPointed = true;
                                Players[0].Points -= 10;
                                lose(0f, 1, 0);
                                SoundHandler.Play(SoundHandler.zap, options.Sfxvol);
                            }
                        }
                        else 
                        {
                            if ((ball.Th >= 0 && ball.Th + (ball.DTh * elapsed) < 0 && !hasPointed))
                            {
                                options.achieveGoals[32].update(options, true);
                            }
                        }
                    }
                }
                //Point Logic End

                if (!options.scoremode && options.gameTime != -1 && gameTimer < 0)
                {
                    // Time running out skips LOSING and LOST and goes straight to GAMEOVER.
                    SoundHandler.Play(SoundHandler.gameover, options.Voicevol);
                    state = WorldState.GAMEOVER;
                    timer = GameWorld.GameOverTime;
                }
            } 
            else if (state == WorldState.LOSING) 
            {
                // LOSING lasts LoseTime (1.3 s). The loser's paddle height follows
                // Utility.toPercent(timer, .39, LoseTime) as timer falls, while the lose fields
                // and high particles keep animating.
                options.achieveGoals[12].update(options, elapsed);
                options.achieveGoals[13].update(options, elapsed);
                options.achieveGoals[14].update(options, elapsed);
                options.achieveGoals[15].update(options, elapsed);
                timer -= elapsed;
                Players[losePaddle].Paddle.TempScale = new Vector2(Players[losePaddle].Paddle.TempScale.X, Utility.toPercent(timer, .39f, LoseTime));
                foreach (Field c in fields)
                    c.Update(elapsed);
                foreach (Field c in loseFields)
                    c.Update(elapsed);
                for (int i = 0; i < highparticles.Count; i++)
                    highparticles[i].Update(elapsed);
                // Once timer drops below .65, about halfway, every lose field reverses its spin
                // once.
                if (!hasFlipped && timer < .65f)
                {
                    foreach (Field c in loseFields)
                        c.flipDTh();
                    hasFlipped = true;
                }

                // Ends the point. All balls and lose fields go, cursors return to the center, and
                // every powerup not COLLECTED is dropped. Dropped DEPLOYED powerups skip
                // endPowerUp, so only the paddle, cursor and spawn resets in LOST restore the
                // values they changed.
                if (timer <= 0f)
                {
                    Balls.Clear();
                    loseFields.Clear();
                    foreach (Player play in players)
                        play.Cursor.Position = Utility.screenCenter;
                    for (int i = 0; i < powerups.Count; i++)
                    {
                        if (powerups[i].State != CollectState.COLLECTED)
                        {
                            powerups.Remove(powerups[i]);
                            i--;
                        }
                    }
                    // LOST waits LostTime (1 s) before deciding whether to replay.
                    state = WorldState.LOST;
                    timer = LostTime;
                }
            }
            else if (state == WorldState.LOST)
            {
                options.achieveGoals[12].update(options, elapsed);
                options.achieveGoals[13].update(options, elapsed);
                options.achieveGoals[14].update(options, elapsed);
                options.achieveGoals[15].update(options, elapsed);
                timer -= elapsed;
                foreach (Field c in fields)
                    c.Update(elapsed);
                for (int i = 0; i < highparticles.Count; i++)
                    highparticles[i].Update(elapsed);
                if (timer <= 0f)
                {
                    // In score mode the match ends when any player is below 0 or has reached
                    // maxPoints. For example, with maxPoints 50, a score of 50 ends it. A timed
                    // match always replays here and ends only through gameTimer.
                    bool playAgain = true;
                    if (options.scoremode)
                    {
                        foreach (Player p in Players)
                        {
                            if (p.Points < 0 || p.Points >= options.maxPoints) 
                                playAgain = false;
                        }
                    }
                    if (playAgain)
                    {
                        // Restarting at LoadTime means the player labels stay hidden for this
                        // LOADING phase.
                        timer = LoadTime;
                        foreach (Player p in Players)
                        {
                            // Paddle and cursor stats are reset to their base values here, not
                            // derived from the options.
                            p.Paddle.TempScale = new Vector2(1, 1);
                            p.Paddle.DR = Paddle.DRNorm;
                            p.Paddle.Effects.Clear();
                            p.Cursor.Radius = Cursor.RADIUS_NORM;
                            p.Cursor.Weight = Cursor.WEIGHT_NORM;
                        }
                        // Restoring the spawn scale undoes any POWERUP_MADNESS still in effect.
                        // Collected powerups survive, but ghosts and particles are cleared, and
                        // ballFlag queues the round's first ball.
                        pTimeMod = PTimeNorm;
                        GhostPaddles.Clear();
                        HighParticles.Clear();
                        LowParticles.Clear();
                        ballFlag = true;
                        state = WorldState.LOADING;
                    }
                    else
                    {
                        SoundHandler.Play(SoundHandler.gameover, options.Voicevol);
                        state = WorldState.GAMEOVER;
                        timer = GameWorld.GameOverTime;
                    }
                }
            }
            else if (state == WorldState.GAMEOVER)
            {
                // GameOverTime is 5.5 s. After it, the state becomes RETURN and Update does
                // nothing further with it.
                timer -= elapsed;
                if (timer <= 0f)
                {
                    state = WorldState.RETURN;
                }
            }
        }

        /// <summary>
        /// Draws the digit for the current second of the last five: gameTimer 4.3 shows "5", 3.7
        /// shows "4" and .5 shows "1". timerCounter only ever decreases, so each number is voiced
        /// once, even though this runs every frame.
        /// </summary>
        public void drawCounter(SpriteBatch batch)
        {
            float mod = Utility.scaleFactor;
            // Offset from the screen center, scaled with the screen, applied on top of centering
            // each digit by half its measured size.
            Vector2 disp = new Vector2(-5, -17) * mod;
            if (gameTimer <= 1f)
            {
                batch.DrawString(timerFont, "1", Utility.screenCenter + disp, Color.White, 0f, timerFont.MeasureString("1") / 2, 1.5f * mod, SpriteEffects.None, 0f);
                if (timerCounter > 1)
                {
                    timerCounter = 1;
                    SoundHandler.Play(SoundHandler.one, options.Voicevol);
                }
            }
            else if (gameTimer <= 2f)
            {
                batch.DrawString(timerFont, "2", Utility.screenCenter + disp, Color.White, 0f, timerFont.MeasureString("2") / 2, 1.5f * mod, SpriteEffects.None, 0f);
                if (timerCounter > 2)
                {
                    timerCounter = 2;
                    SoundHandler.Play(SoundHandler.two, options.Voicevol);
                }
            }
            else if (gameTimer <= 3f)
            {
                batch.DrawString(timerFont, "3", Utility.screenCenter + disp, Color.White, 0f, timerFont.MeasureString("3") / 2, 1.5f * mod, SpriteEffects.None, 0f);
                if (timerCounter > 3)
                {
                    timerCounter = 3;
                    SoundHandler.Play(SoundHandler.three, options.Voicevol);
                }
            }
            else if (gameTimer <= 4f)
            {
                batch.DrawString(timerFont, "4", Utility.screenCenter + disp, Color.White, 0f, timerFont.MeasureString("4") / 2, 1.5f * mod, SpriteEffects.None, 0f);
                if (timerCounter > 4)
                {
                    timerCounter = 4;
                    SoundHandler.Play(SoundHandler.four, options.Voicevol);
                }
            }
            else
            {
                batch.DrawString(timerFont, "5", Utility.screenCenter + disp, Color.White, 0f, timerFont.MeasureString("5") / 2, 1.5f * mod, SpriteEffects.None, 0f);
                if (timerCounter > 5)
                {
                    timerCounter = 5;
                    SoundHandler.Play(SoundHandler.five, options.Voicevol);
                }
            }
        }

        /// <summary>
        /// Issues draw calls back to front. The order is the board, the lose and normal fields, the
        /// rotating center well, the countdown, low particles, balls, ghosts, paddles with labels,
        /// cursors, the wall, high particles and powerups. The HUD and any pause or game-over
        /// overlay come last.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            batch.Draw(WorldTexts["circle4"].Img, Utility.playingField, Color.White);
            foreach (Field c in loseFields)
                c.Draw(batch);
            foreach (Field c in fields)
                c.Draw(batch);
            batch.Draw(WorldTexts["center_well"].Img, Utility.screenCenter, null, WorldTexts["center_well"].Color, currentRot, WorldTexts["center_well"].Origin, WorldTexts["center_well"].Scale, SpriteEffects.None, 0f);
            // The countdown shows only in timed matches during the last 5 seconds, and not once
            // GAMEOVER is reached.
            if (!options.scoremode && gameTimer <= 5 && options.gameTime != -1 && state != WorldState.GAMEOVER)
                drawCounter(batch);
            float mod = Utility.scaleFactor;
            foreach (Particle p in lowparticles)
                p.Draw(batch);
            foreach (Ball b in balls)
                b.Draw(batch);
            foreach (Paddle p in ghostPaddles)
                p.Draw(batch);
            foreach (Player play in players)
            {
                if (displayPlayers)
                {
                    // The label sits .2 rad past the top of an unflipped paddle or tube. For a
                    // flipped paddle it sits exactly at the top.
                    float th = .2f;
                    if (play.Paddle.isTube)
                        th += play.Paddle.Top(play.Paddle.Center);
                    else if (play.Paddle.Flipped)
                        th = play.Paddle.Top(play.Paddle.Center);
                    else
                        th += play.Paddle.Top(play.Paddle.Center);
                    SpriteEffects eff = SpriteEffects.None;
                    Vector2 scale = Vector2.One;
                    // The text is rotated by -th. Between π/2 and 3π/2 it is also flipped on both
                    // axes, so that it does not read upside down.
                    if (Math.Abs(th) > Math.PI / 2 && Math.Abs(th) < Math.PI + Math.PI / 2)
                        eff = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    batch.DrawString(scoreFont, "Player " + play.PlayerNum, Utility.screenpol2cart(play.Paddle.R, th), play.PlayerColor,
                                    -th, Vector2.Zero, Utility.scaleFactor * scale, eff, 0f);
                }
                play.Draw(batch);
            }
            foreach (Player play in players)
                play.DrawCursor(batch);
            if (gameType == GameType.WALLBALL)
                batch.Draw(WorldTexts["wall"].Img, Utility.screenCenter, null, WorldTexts["wall"].Color, -wallDrawRotation, WorldTexts["wall"].Origin, WorldTexts["wall"].Scale, SpriteEffects.None, 0f);
            foreach (Particle p in highparticles)
                p.Draw(batch);
            foreach (Powerup i in powerups)
                i.Draw(batch);
            // The remaining time is rounded up, so 12.2 s shows as "Time:13".
            if (!options.scoremode && options.gameTime != -1)
                batch.DrawString(scoreFont, "Time:" + Math.Ceiling(gameTimer), Utility.screenOrigin + new Vector2(Utility.screenSize.X * .1f, Utility.screenSize.Y * .02f), Color.White, 0f, Vector2.Zero, 1f * mod, SpriteEffects.None, 0f);
            // Each player's score and powerup column has a fixed corner. P1 is bottom-right, P2
            // top-left, P3 bottom-left, P4 top-right, and P5 and P6 sit further in along the top.
            // At scale 1, P1's score is drawn at (width - 145, height - 40).
            if (players.Count >= 1)
            {
                Player play = players[0];
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + Utility.screenSize - ScoreDist * mod - ScoreSpace * mod, play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    // Draws all six slot outlines in the player's color, and enlarges the first by
                    // 1.2×. That first slot shows the powerup the deploy loop would use next.
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        // P1's slots climb from the bottom-right corner. At scale 1, slot 0 is at
                        // (width - 30, height - 85) and each later slot is 50 pixels higher.
                        Vector2 temp = Utility.screenOrigin + Utility.screenSize - (PowerupSlimDist + PowerupTopSpace + (PowerupSpace * i)) * mod;
                        Vector2 modifPower = PowerupTexts["template"].Scale;
                        if (i == 0)
                            modifPower *= 1.2f;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, modifPower, SpriteEffects.None, 0f);
                    }
                    // Collected powerups are placed into slots by their order in the list. The
                    // order shiftPowerups sets is therefore the order shown.
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == play && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + Utility.screenSize - (PowerupSlimDist + PowerupTopSpace + (PowerupSpace * counter)) * mod;
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (players.Count >= 2)
            {
                Player play = players[1];
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + ScoreDist * mod, play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        // P2's slots run down the left edge from (30, 100) in steps of 50.
                        Vector2 temp = Utility.screenOrigin + (PowerupSlimDist + PowerupSpace * i) * mod;
                        Vector2 modifPower = PowerupTexts["template"].Scale;
                        if (i == 0)
                            modifPower *= 1.2f;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, modifPower, SpriteEffects.None, 0f);
                    }
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == play && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + (PowerupSlimDist + PowerupSpace * counter) * mod;
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (players.Count >= 3)
            {
                Player play = players[2];
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + new Vector2(ScoreDist.X * mod, Utility.screenSize.Y - (ScoreDist.Y * mod) - ScoreSpace.Y * mod), play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        // P3's slots climb the left edge from (80, height - 85).
                        Vector2 temp = Utility.screenOrigin + new Vector2((PowerupWideDist.X + PowerupTopSpace.X + (PowerupSpace.X * i)) * mod,
                                                            Utility.screenSize.Y - (PowerupWideDist.Y + PowerupTopSpace.Y + (PowerupSpace.Y * i)) * mod);
                        Vector2 modifPower = PowerupTexts["template"].Scale;
                        if (i == 0)
                            modifPower *= 1.2f;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, modifPower, SpriteEffects.None, 0f);
                    }
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == play && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + new Vector2((PowerupWideDist.X + PowerupTopSpace.X + (PowerupSpace.X * counter)) * mod,
                                                          Utility.screenSize.Y - (PowerupWideDist.Y + PowerupTopSpace.Y + (PowerupSpace.Y * counter)) * mod);
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (players.Count >= 4)
            {
                Player play = players[3];
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + new Vector2(Utility.screenSize.X - ScoreDist.X * mod - ScoreSpace.X * mod, ScoreDist.Y * mod), play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        // P4's slots run down the right edge from (width - 80, 100).
                        Vector2 temp = Utility.screenOrigin + new Vector2(Utility.screenSize.X - ((PowerupWideDist.X + (PowerupSpace.X * i)) * mod),
                                                            (PowerupWideDist.Y + (PowerupSpace.Y * i)) * mod);
                        Vector2 modifPower = PowerupTexts["template"].Scale;
                        if (i == 0)
                            modifPower *= 1.2f;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, modifPower, SpriteEffects.None, 0f);
                    }
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == players[3] && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + new Vector2(Utility.screenSize.X - ((PowerupWideDist.X + (PowerupSpace.X * counter)) * mod),
                                                          (PowerupWideDist.Y + (PowerupSpace.Y * counter)) * mod);
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (players.Count >= 5)
            {
                Player play = players[4];
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + ScoreLowDist * mod, play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        // Players 5 and 6 use the slot column furthest in (130 pixels), and their
                        // first slot is not enlarged.
                        Vector2 temp = Utility.screenOrigin + (PowerupXWideDist + (PowerupSpace * i)) * mod;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, PowerupTexts["template"].Scale, SpriteEffects.None, 0f);
                    }
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == play && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + (PowerupXWideDist + (PowerupSpace * counter)) * mod;
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (players.Count >= 6)
            {
                Player play = players[5];
                // P6's score sits at the top right, 180 pixels in from the edge, while its slots
                // climb from (width - 130, height - 85).
                batch.DrawString(scoreFont, "P" + play.PlayerNum + " Score: " + play.Points, Utility.screenOrigin + new Vector2(Utility.screenSize.X - ScoreLowDist.X * mod - ScoreSpace.X * mod, ScoreLowDist.Y * mod), play.PlayerColor, 0f, Vector2.Zero, mod, SpriteEffects.None, 0f);
                if (pupsOn)
                {
                    for (int i = 0; i < PowerupMax; i++)
                    {
                        Vector2 temp = Utility.screenOrigin + Utility.screenSize - (PowerupXWideDist + PowerupTopSpace + (PowerupSpace * i)) * mod;
                        batch.Draw(PowerupTexts["template"].Img, temp, null, play.PlayerColor, 0f, PowerupTexts["template"].Origin, PowerupTexts["template"].Scale, SpriteEffects.None, 0f);
                    }
                    int counter = 0;
                    foreach (Powerup p in powerups)
                        if (p.Owner == play && p.State == CollectState.COLLECTED)
                        {
                            p.DisplayVec = Utility.screenOrigin + Utility.screenSize - (PowerupXWideDist + PowerupTopSpace + (PowerupSpace * counter)) * mod;
                            p.Draw(batch);
                            counter++;
                        }
                }
            }
            if (paused)
            {
                batch.Draw(WorldTexts["square"].Img, Utility.screenCenter, null, WorldTexts["square"].Color, 0f, WorldTexts["square"].Origin, WorldTexts["square"].Scale, SpriteEffects.None, 0f);
                batch.DrawString(scoreFont, "PAUSED", Utility.screenCenter + new Vector2(-100, -30) * mod, Color.White, 0f, Vector2.Zero, 3f * mod, SpriteEffects.None, 0f);
                // On controller platforms a reconnect prompt is drawn under "PAUSED" for each
                // disconnected player. Several prompts land on the same spot.
                if (!Control.WINDOWS)
                {
                    foreach (Player play in players)
                    {
                        if (play.Disconnected)
                        {
                            string text = "Please reconnect controller";
                            Vector2 mid = scoreFont.MeasureString(text) / 2;
                            batch.DrawString(scoreFont, text, Utility.screenCenter + new Vector2(0, 60) * mod, Color.White, 0f, mid, mod, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
            // Achievement checks here run on every frame while the game-over screen is drawn.
            // maxPlayer picks the winner, with ties going to the earlier player.
            if (state == WorldState.GAMEOVER)
            {
                batch.Draw(WorldTexts["square"].Img, Utility.screenCenter, null, WorldTexts["square"].Color, 0f, WorldTexts["square"].Origin, WorldTexts["square"].Scale, SpriteEffects.None, 0f);
                batch.DrawString(scoreFont, "GAME OVER", Utility.screenCenter + new Vector2(-183, -50) * mod, Color.White, 0f, Vector2.Zero, 3.5f * mod, SpriteEffects.None, 0f);
                Player wnrPlay = maxPlayer();
                // A winner is named whenever there are two or more players. In single-player wall
                // mode the player wins only with a positive score; otherwise the wall wins and
                // goal 25 updates.
                if (Players.Count > 1 || wnrPlay.Points > 0)
                {
                    batch.DrawString(scoreFont, "Player " + wnrPlay.PlayerNum + " Wins!", Utility.screenCenter + new Vector2(-165, 50) * mod, wnrPlay.PlayerColor, 0f, Vector2.Zero, 2.3f * mod, SpriteEffects.None, 0f);
                    if (gameType == GameType.GAME2P || gameType == GameType.WALLBALL)
                    {
                        Player other = wnrPlay;
                        foreach (Player p in Players)
                        {
                            if (p.Points < other.Points)
                                other = p;
                        }
                        // The margin is measured against the lowest score. For example, 70 against
                        // 20 qualifies.
                        if (wnrPlay.points - other.points >= 50)
                            options.achieveGoals[22].update(options, true);
                    }
                    else if (gameType == GameType.GAMEMULTI)
                    {
                        // Multi-player wins update goal 24 at 100 points or more, and goal 23 when
                        // the winner leads the last place by 50 or more.
                        if (wnrPlay.Points >= 100)
                            options.achieveGoals[24].update(options, true);


                        Player other = wnrPlay;
                        foreach (Player p in Players)
                        {
                            if (p.Points < other.Points)
                                other = p;
                        }
                        if (wnrPlay.Points - other.Points >= 50)
                            options.achieveGoals[23].update(options, true);
                    }
                }
                else
                {
                    options.achieveGoals[25].update(options, true);
                    batch.DrawString(scoreFont, "The Wall Wins!", Utility.screenCenter + new Vector2(-165, 50) * mod, Color.RosyBrown, 0f, Vector2.Zero, 2.3f * mod, SpriteEffects.None, 0f);
                }
            }
        }
    }
}
