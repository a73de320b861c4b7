/*
 * Declares the enumerations for input, game modes, control schemes, powerup sets and types, world
 * and menu states, volume channels, collectables, achievements and notifications; no member is
 * given an explicit value, so each takes its zero-based position as its integer value.
 */
using System;

namespace GravityPong
{
    /// <summary>
    /// Enum for different button states. For controller or keyboard input
    /// </summary>
    public enum State
    {
        /// <summary>
        /// IDLE is 0, so a default State value reads as idle.
        /// </summary>
        IDLE,
        PRESSED,
        HELD,
        RELEASED
    }

    public enum GameType
    {
        GAME2P,
        GAMEMULTI,
        WALLBALL
    };

    public enum ControlType
    {
        NORMAL,
        SWITCHSTICK,
        SWITCHTRIGGER,
        SWITCHALL
    }

    public enum PowerupSet
    {
        ALL,
        BORING,
        LOTSABALLS,
        BASICS,
        PADDLE,
        FLAVORSOFBALLTHEREAREFIFTYONEOFTHEM,
        ATTACKATTACK,
        WALLUP
    };

    public enum WorldState
    {
        /// <summary>
        /// Values run from LOADING at 0 to RETURN at 5, so any comparison or cast on the number
        /// depends on this order.
        /// </summary>
        LOADING,
        PLAYING,
        LOSING,
        LOST,
        GAMEOVER,
        RETURN
    }

    public enum OptionState
    {
        /// <summary>
        /// IDLE is 0, so an unset OptionState is idle.
        /// </summary>
        IDLE,
        SELECTED,
        DISABLED
    }

    public enum VolumeType
    {
        SFX,
        MUSIC,
        VOICE
    };

    public enum CollectState
    {
        COLLECTABLE,
        COLLECTED,
        DEPLOYED
    }

    public enum AchieveType
    {
        CHECKBOX,
        NUMBER,
        TIME
    }

	/// <summary>
	/// Types of powerup
	/// </summary>
	public enum PType
	{
		/// <summary>
		/// PADDLE_EXTEND is 0 and ICE_EFFECT is 35; inserting a member mid-list shifts every later
		/// value.
		/// </summary>
		PADDLE_EXTEND,
		PADDLE_DEFLATE,
		PADDLE_SPEED,
		PADDLE_SLOW,
		CONFUSION,
        MIRROR_PADDLE,
        GHOST_PADDLE,
		SAVIOR,
        SPEED_UP,
        DEANGLIZER,
        CRAZY_BALL,
		SIDEWINDER,
		REWIND,
		DIVINE_WIND,
        MONEY_BALL,
        ACID,
        FREEZE_BALL,
        ROCKET_BALL,
        PARACHUTE_BALL,
        PHASER,
        ELECTRO_BALL,
        FABRICATE,
        MULTIBALL,
        BALL_SPLIT,
        QUAD_BALL,
        SLOT_MACHINE,
        RANDOMIZER,
        POWERUP_MADNESS,
        THIEF,
        PURGE,
		FOUR_POINTS,
		NINE_POINTS,
		CURSOR_INFLATE,
        CURSOR_SLOW,
        CURSOR_CONFUSION,
        ICE_EFFECT,

    }

    public enum NotifState
    {
        RAISING,
        WAITING,
        LOWERING,
        REMOVABLE
    }
}
