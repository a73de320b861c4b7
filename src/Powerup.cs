/*
 * Models one powerup through its lifecycle: while collectable it drifts in polar coordinates (r,
 * th) at fixed rates and is drawn at the converted screen position, and once deployed it ages
 * until its type-specific duration runs out. The PType value drives several lookup tables: an
 * image key, a display name, a description, a duration in seconds and a sound set. Setting Type
 * refreshes the image key and the duration together. Assigning Owner feeds achievement counters
 * held in the shared GameWorld options. isDead combines the aging timer with the removable flag,
 * which the R setter raises when the powerup leaves the world's radial bounds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityPong
{
	public class Powerup
	{
		/// <summary>
		/// Keyed by the strings from typeAsStr; Draw indexes this with typeStr, so every type that
		/// is drawn needs an entry.
		/// </summary>
		private Dictionary<string, Picture> pics;
		private List<string> effects;
		private float r;
		private float th;
		/// <summary>
		/// Radial and angular rates, multiplied by elapsed in Update while the powerup is
		/// collectable.
		/// </summary>
		private float dr;
		private float dth;
		/// <summary>
		/// Screen position used once collected; Draw treats Vector2.Zero as not placed and skips
		/// drawing.
		/// </summary>
		private Vector2 displayVec;
		private Player associatedplayer;
		/// <summary>
		/// Seconds a deployed powerup lasts (from typeTime), compared against lifetime, which only
		/// grows while deployed.
		/// </summary>
		private float duration;
		private float lifetime;
		private string typeStr;
		private PType type;
		private CollectState state;
		/// <summary>
		/// Raised by the R setter when the powerup leaves bounds; public so other code can also
		/// flag it. It is not cleared here.
		/// </summary>
		public bool removable;
		private GameWorld world;

		public float R
		{
			get { return r; }
			set {
				this.r = value; 
				// Out of bounds means beyond rMax, or more than 0.1 below rMin: with rMin 100, r
				// 99.95 survives but r 99.85 is flagged.
				if (this.r > world.rMax || this.r < world.rMin-0.1f)
				{
					removable = true;
				}
			}
		}
		public float Th
		{
			get { return th; }
			set { th = value; }
		}

		public Vector2 DisplayVec
		{
			get { return displayVec; }
			set { displayVec = value; }
		}

        /// <summary>
        /// Strictly greater, so a 3-second powerup dies on the first update after 3 seconds of
        /// deployed time. A collected but undeployed powerup can only die through removable, since
        /// lifetime does not advance then.
        /// </summary>
        public bool isDead()
        {
            return lifetime > duration || removable;
        }
		public PType Type
		{
			get { return type; }
			// Keeps typeStr and duration consistent with the new type; lifetime is not reset, so
			// time already spent deployed counts against the new duration.
			set { 
				type = value;
				this.typeStr = typeAsStr(type);
				this.duration = typeTime();
			}
		}
		public CollectState State
		{
			get { return state; }
			set 
			{ 
				state = value;
				// Recomputes typeStr from the current type; duration is left unchanged.
				typeStr = typeAsStr(type);
			}
		}
		public Player Owner
		{
			get { return associatedplayer; }
			// Every assignment, including null, bumps three achievement goals by one before the
			// owner is stored. The new owner's powerup count is then compared with
			// GameWorld.PowerupMax, and goal 26 is reported on an exact match.
			set
			{
				world.options.achieveGoals[19].update(world.options, 1);
                world.options.achieveGoals[20].update(world.options, 1);
                world.options.achieveGoals[21].update(world.options, 1);
				associatedplayer = value;
				if (world.powerupsOf(associatedplayer) == GameWorld.PowerupMax)
				{
					world.options.achieveGoals[26].update(world.options, true);
				}
			}
		}

		/// <summary>
		/// Starts unowned, collectable and with zero lifetime; typeStr and duration are derived
		/// from typ.
		/// </summary>
		public Powerup(Dictionary<string, Picture> imgs, float rpos, float thpos, float drnow, float dthnow, PType typ, GameWorld w)
		{
			pics = imgs;
			effects = new List<string>();
			r = rpos;
			th = thpos;
			dr = drnow;
			dth = dthnow;
			type = typ;
			world = w;
			// Goes through the State property, which reads type, so type must already be assigned
			// above.
			State = CollectState.COLLECTABLE;
			this.typeStr = typeAsStr(type);
			removable = false;
			associatedplayer = null;
			this.duration = typeTime();
			lifetime = 0;
		}

		/// <summary>
		/// Seconds a deployed powerup stays alive. Types not listed get 0, so they die on the first
		/// deployed update with positive elapsed time, e.g. 0.016 &gt; 0.
		/// </summary>
		private float typeTime()
		{
			switch (type)
			{
				case PType.PADDLE_EXTEND:
					return 10.0f;
				case PType.PADDLE_DEFLATE:
					return 10.0f;
				case PType.PADDLE_SPEED:
					return 10.0f;
				case PType.PADDLE_SLOW:
					return 10.0f;
				case PType.CONFUSION:
					return 10.0f;
				case PType.MIRROR_PADDLE:
					return 8.0f;
				case PType.GHOST_PADDLE:
					return 1.0f;
				case PType.SAVIOR:
					return 3.0f;
				case PType.SPEED_UP:
					return 1.0f;
				case PType.DEANGLIZER:
					return 1.5f;
				case PType.CRAZY_BALL:
					return 3.0f;
				case PType.SIDEWINDER:
					return 3.0f;
				case PType.REWIND:
					return 1.5f;
				case PType.DIVINE_WIND:
					return 1.0f;
				case PType.MONEY_BALL:
					return 15.0f;
				case PType.ACID:
					return 10.0f;
				case PType.FREEZE_BALL:
					return 10.0f;
				case PType.ROCKET_BALL:
					return 3.0f;
				case PType.PARACHUTE_BALL:
					return 3.0f;
				case PType.PHASER:
					return 3.0f;
				case PType.ELECTRO_BALL:
					return 15.0f;
				case PType.FABRICATE:
					return 1.0f;
				case PType.MULTIBALL:
					return 1.0f;
				case PType.BALL_SPLIT:
					return 1.0f;
				case PType.QUAD_BALL:
					return 1.0f;
				case PType.SLOT_MACHINE:
					return 1.0f;
				case PType.RANDOMIZER:
					return 1.0f;
				case PType.POWERUP_MADNESS:
					return 10.0f;
				case PType.THIEF:
					return 1.0f;
				case PType.PURGE:
					return 1.0f;
				case PType.FOUR_POINTS:
					return 1.0f;
				case PType.NINE_POINTS:
					return 1.0f;
				case PType.CURSOR_INFLATE:
					return 15.0f;
				case PType.CURSOR_SLOW:
					return 15.0f;
				case PType.CURSOR_CONFUSION:
					return 15.0f;
				case PType.ICE_EFFECT:
					return 10.0f;
				default:
					return 0.0f;
			}
		}

		/// <summary>
		/// Produces the image key for pics. ICE_EFFECT and unlisted types map to the empty string,
		/// which Draw treats as nothing to show once collected.
		/// </summary>
		public static string typeAsStr(PType type)
		{
			switch (type)
			{
				case PType.PADDLE_EXTEND:
					return "paddle_extend";
				case PType.PADDLE_DEFLATE:
					return "paddle_deflate";
				case PType.PADDLE_SPEED:
					return "paddle_speed";
				case PType.PADDLE_SLOW:
					return "paddle_slow";
				case PType.CONFUSION:
					return "confusion";
				case PType.MIRROR_PADDLE:
					return "mirror_paddle";
				case PType.GHOST_PADDLE:
					return "ghost_paddle";
				case PType.SAVIOR:
					return "savior";
				case PType.SPEED_UP:
					return "speed_up";
				case PType.DEANGLIZER:
					return "deanglizer";
				case PType.CRAZY_BALL:
					return "crazy_ball";
				case PType.SIDEWINDER:
					return "sidewinder";
				case PType.REWIND:
					return "rewind";
				case PType.DIVINE_WIND:
					return "divine_wind";
				case PType.MONEY_BALL:
					return "money_ball";
				case PType.ACID:
					return "acid";
				case PType.FREEZE_BALL:
					return "freeze_ball";
				case PType.ROCKET_BALL:
					return "rocket_ball";
				case PType.PARACHUTE_BALL:
					return "parachute_ball";
				case PType.PHASER:
					return "phaser";
				case PType.ELECTRO_BALL:
					return "electro_ball";
				case PType.FABRICATE:
					return "fabricate";
				case PType.MULTIBALL:
					return "multiball";
				case PType.BALL_SPLIT:
					return "ball_split";
				case PType.QUAD_BALL:
					return "quad_ball";
				case PType.SLOT_MACHINE:
					return "slot_machine";
				case PType.RANDOMIZER:
					return "randomizer";
				case PType.POWERUP_MADNESS:
					return "powerup_madness";
				case PType.THIEF:
					return "thief";
				case PType.PURGE:
					return "purge";
				case PType.FOUR_POINTS:
					return "plus_four";
				case PType.NINE_POINTS:
					return "plus_nine";
				case PType.CURSOR_INFLATE:
					return "cursor_inflate";
				case PType.CURSOR_SLOW:
					return "cursor_slow";
				case PType.CURSOR_CONFUSION:
					return "cursor_confusion";
				case PType.ICE_EFFECT:
					return "";
				default:
					return "";
			}
		}
		/// <summary>
		/// Player-facing names, which differ from the image keys for some types, e.g. GHOST_PADDLE
		/// is shown as "phantom paddle".
		/// </summary>
		public static string typeAsName(PType type)
		{
			switch (type)
			{
				case PType.PADDLE_EXTEND:
					return "paddle extend";
				case PType.PADDLE_DEFLATE:
					return "paddle deflate";
				case PType.PADDLE_SPEED:
					return "paddle speed";
				case PType.PADDLE_SLOW:
					return "paddle slow";
				case PType.CONFUSION:
					return "confusion";
				case PType.MIRROR_PADDLE:
					return "mirror paddle";
				case PType.GHOST_PADDLE:
					return "phantom paddle";
				case PType.SAVIOR:
					return "savior";
				case PType.SPEED_UP:
					return "accelerate";
				case PType.DEANGLIZER:
					return "deanglizer";
				case PType.CRAZY_BALL:
					return "crazy ball";
				case PType.SIDEWINDER:
					return "sidewinder";
				case PType.REWIND:
					return "rewind";
				case PType.DIVINE_WIND:
					return "divine wind";
				case PType.MONEY_BALL:
					return "money ball";
				case PType.ACID:
					return "acid";
				case PType.FREEZE_BALL:
					return "freeze ball";
				case PType.ROCKET_BALL:
					return "rocket ball";
				case PType.PARACHUTE_BALL:
					return "parachute ball";
				case PType.PHASER:
					return "phaser";
				case PType.ELECTRO_BALL:
					return "electro ball";
				case PType.FABRICATE:
					return "fabricate";
				case PType.MULTIBALL:
					return "multiball";
				case PType.BALL_SPLIT:
					return "splitter";
				case PType.QUAD_BALL:
					return "quad ball";
				case PType.SLOT_MACHINE:
					return "slot machine";
				case PType.RANDOMIZER:
					return "randomizer";
				case PType.POWERUP_MADNESS:
					return "powerup madness";
				case PType.THIEF:
					return "thief";
				case PType.PURGE:
					return "purge";
				case PType.FOUR_POINTS:
					return "4-pointer";
				case PType.NINE_POINTS:
					return "9-pointer";
				case PType.CURSOR_INFLATE:
					return "big reticle";
				case PType.CURSOR_SLOW:
					return "reticle slow";
				case PType.CURSOR_CONFUSION:
					return "reticle confusion";
				case PType.ICE_EFFECT:
					return "";
				default:
					return "";
			}
		}
		/// <summary>
		/// Line breaks are embedded with \n, so the text is wrapped by hand rather than by the
		/// renderer.
		/// </summary>
		public static string powerupDescription(PType type)
		{
			switch (type)
			{
				case PType.PADDLE_EXTEND:
					return "Temporarily extends your paddle";
				case PType.PADDLE_DEFLATE:
					return "Temporarily shrinks your opponents' paddles";
				case PType.PADDLE_SPEED:
					return "Temporarily speeds up your paddle";
				case PType.PADDLE_SLOW:
					return "Temporarily slows your opponents' paddles";
				case PType.CONFUSION:
					return "Temporarily reverses your opponents'\npaddle controls";
				case PType.MIRROR_PADDLE:
					return "Temporarily causes any ball that hits\nyour paddle to split";	
				case PType.GHOST_PADDLE:
					return "Creates a motionless phantom paddle that\ncan return 1 ball";
				case PType.SAVIOR:
					return "Briefly expands your paddle to maximum\nsize";
				case PType.SPEED_UP:
					return "Instantly Accelerates all balls";
				case PType.DEANGLIZER:
					return "Instantly removes out/inwards motion\nfrom all balls";
				case PType.CRAZY_BALL:
					return "Instantly maximizes out/inwards motion\nfor all balls";
				case PType.SIDEWINDER:
					return "Instantly reverses out/inwards motion\nfor all balls";
				case PType.REWIND:
					return "Instantly reverses out/inwards motion and\ncircular motion for all balls";
				case PType.DIVINE_WIND:
					return "Instantly redirects any balls headed\ntowards you";
				case PType.MONEY_BALL:
					return "Temporarily causes all balls to yield\npoints when hit";
				case PType.ACID:
					return "Instantly makes all balls go wild";
				case PType.FREEZE_BALL:
					return "Temporarily causes all balls to slow\ndown a paddle when hit";
				case PType.ROCKET_BALL:
					return "Temporarily causes all balls to\naccelerate";
				case PType.PARACHUTE_BALL:
					return "Temporarily causes all balls to\ndecelerate";
				case PType.PHASER:
					return "Temporarily causes all balls to pass\nthrough fields and paddles unimpeded";
				case PType.ELECTRO_BALL:
					return "Temporarily causes balls to bounce\noff paddles at random angles";
				case PType.FABRICATE:
					return "Creates a new ball at your paddle";
				case PType.MULTIBALL:
					return "Creates a new ball at a random location";
				case PType.BALL_SPLIT:
					return "Splits each ball into two balls traveling\nin opposite directions";
				case PType.QUAD_BALL:
					return "Splits each ball into 4 balls.  It gets\na bit out of hand...";
				case PType.SLOT_MACHINE:
					return "Gives each player a random powerup";
				case PType.RANDOMIZER:
					return "Transforms all powerups (including itself)\ninto random types";
				case PType.POWERUP_MADNESS:
					return "Temporarily increaes the spawn rate of\npowerups";
				case PType.THIEF:
					return "Steals a powerup from each opponent";
				case PType.PURGE:
					return "Destroys all powerups and all\nadditional balls";
				case PType.FOUR_POINTS:
					return "Worth 4 points when used. Kaching!";
				case PType.NINE_POINTS:
					return "Worth 9 points when used. Jackpot!";
				case PType.CURSOR_INFLATE:
					return "Temporarily increases the size of your reticle";
				case PType.CURSOR_SLOW:
					return "Temporarily slows your opponents' reticles";
				case PType.CURSOR_CONFUSION:
					return "Temporarily reverses your opponents' reticle\ncontrols";
				case PType.ICE_EFFECT:
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// Returns one of SoundHandler's static sets, so the result depends on those being assigned
		/// first; unlisted types yield null.
		/// </summary>
		public SoundSet typeSound()
		{
			switch (type)
			{
				case PType.PADDLE_EXTEND:
					return SoundHandler.good;
				case PType.PADDLE_DEFLATE:
					return SoundHandler.bad;
				case PType.PADDLE_SPEED:
					return SoundHandler.good;
				case PType.PADDLE_SLOW:
					return SoundHandler.bad;
				case PType.CONFUSION:
					return SoundHandler.bad;
				case PType.MIRROR_PADDLE:
					return SoundHandler.good;
				case PType.GHOST_PADDLE:
					return SoundHandler.good;
				case PType.SAVIOR:
					return SoundHandler.good;
				case PType.SPEED_UP:
					return SoundHandler.good;
				case PType.DEANGLIZER:
					return SoundHandler.bad;
				case PType.CRAZY_BALL:
					return SoundHandler.good;
				case PType.SIDEWINDER:
					return SoundHandler.good;
				case PType.REWIND:
					return SoundHandler.rewind;
				case PType.DIVINE_WIND:
					return SoundHandler.good;
				case PType.MONEY_BALL:
					return SoundHandler.good;
				case PType.ACID:
					return SoundHandler.bad;
				case PType.FREEZE_BALL:
					return SoundHandler.good;
				case PType.ROCKET_BALL:
					return SoundHandler.rocket;
				case PType.PARACHUTE_BALL:
					return SoundHandler.bad;
				case PType.PHASER:
					return SoundHandler.bad;
				case PType.ELECTRO_BALL:
					return SoundHandler.good;
				case PType.FABRICATE:
					return SoundHandler.good;
				case PType.MULTIBALL:
					return SoundHandler.good;
				case PType.BALL_SPLIT:
					return SoundHandler.good;
				case PType.QUAD_BALL:
					return SoundHandler.good;
				case PType.SLOT_MACHINE:
					return SoundHandler.cash;
				case PType.RANDOMIZER:
					return SoundHandler.good;
				case PType.POWERUP_MADNESS:
					return SoundHandler.good;
				case PType.THIEF:
					return SoundHandler.good;
				case PType.PURGE:
					return SoundHandler.flash;
				case PType.FOUR_POINTS:
					return SoundHandler.cash;
				case PType.NINE_POINTS:
					return SoundHandler.cash;
				case PType.CURSOR_INFLATE:
					return SoundHandler.good;
				case PType.CURSOR_SLOW:
					return SoundHandler.bad;
				case PType.CURSOR_CONFUSION:
					return SoundHandler.bad;
				case PType.ICE_EFFECT:
					return SoundHandler.chill;
				default:
					return null;
			}
		}

		/// <summary>
		/// While collectable the powerup drifts; while deployed only its lifetime advances; in any
		/// other state nothing changes.
		/// </summary>
		public void Update(float elapsed)
		{
			if (state == CollectState.COLLECTABLE)
			{
				// Assigning through the R property rather than the field runs the bounds check
				// every frame.
				R = R + dr * elapsed;
				Th = Th + dth * elapsed;
			}
			else if (state == CollectState.DEPLOYED)
			{
				lifetime += elapsed;
			}
		}

		public void Draw(SpriteBatch batch)
		{
			// A collectable powerup is drawn at its polar position converted to screen
			// coordinates; a collected one only at displayVec; a deployed one not at all.
			if (state == CollectState.COLLECTABLE)
			{
				Vector2 myVec = Utility.screenpol2cart(r, th);
				// Uses the picture's tint, origin and scale (including its scaleMod), with no
				// rotation.
				batch.Draw(pics[typeStr].Img, myVec, null, pics[typeStr].Color, 0.0f, pics[typeStr].Origin, pics[typeStr].Scale, SpriteEffects.None, 0.0f);
			}
			else if (state == CollectState.COLLECTED && !typeStr.Equals("") && displayVec != Vector2.Zero)
			{
				batch.Draw(pics[typeStr].Img, displayVec, null, pics[typeStr].Color, 0.0f, pics[typeStr].Origin, pics[typeStr].Scale, SpriteEffects.None, 0.0f);
			}
		}
	}
}
