/*
 * Runs the whole game as a state machine that Update advances and Draw renders: LOADING, then
 * INITIAL, TITLE, OPTIONS or PLAYERSELECT, then INGAME. Initialize builds the shared objects and
 * the fonts and title music needed at once. The remaining assets load in twelve chunks, one per
 * frame, through loadPictures while the start screen shows. After the last chunk, TitleOptions is
 * created and every Picture is rescaled. Leaving INITIAL loads saved options: on Windows after
 * Enter or E, otherwise after sign-in and storage-device selection. Player select fills
 * readyPlayers and playerControls, beginGame builds a GameWorld from the shared texture
 * dictionaries, and returnToTitle saves options and drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace GravityPong
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// A TimeSpan tick is 100 ns, so 166666 ticks is about 16.67 ms per frame, close to 60
		/// frames per second.
		/// </summary>
		public static long TICKSPERFRAME = 166666;//total ticks / (framerate * number of seconds)

		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;

		int frameRate,frameCounter;

		/// <summary>
		/// Null outside a match: beginGame creates it and returnToTitle clears it, so it may only
		/// be touched while gamestate is INGAME.
		/// </summary>
		GameWorld world;
		/// <summary>
		/// Update and Draw each branch on this value; LOADING is only seen on the first Update,
		/// which moves straight on to INITIAL.
		/// </summary>
		enum GameState { LOADING, INITIAL, TITLE, OPTIONS, PLAYERSELECT, INGAME };
		GameState gamestate;
		/// <summary>
		/// Set by menuExecute and read during player select, both to decide when Start may begin a
		/// match and which panels Draw shows.
		/// </summary>
		GameType gameType;

		/// <summary>
		/// Only its transformation matrix is used, for the in-game sprite batch.
		/// </summary>
		Camera2D camera;
		Control control;
		/// <summary>
		/// Stays null until the final loading chunk creates it, so anything that reaches it must
		/// wait for loaded.
		/// </summary>
		TitleOptions titleOptions;
		/// <summary>
		/// Replaced by defaults in makeNewOptions or by GameOptions.Load; saved by exitOptions and
		/// returnToTitle.
		/// </summary>
		GameOptions options;

		//Save-Related
		bool loaded;
		/// <summary>
		/// Index of the next chunk loadPictures will load; each call loads that chunk and then adds
		/// one.
		/// </summary>
		int loadingstatus = 0;
		/// <summary>
		/// Loading is finished once loadingstatus passes this value, so chunks 0 through 11 mean
		/// twelve calls; adding a chunk means raising this to the new last case.
		/// </summary>
		int loadsize = 11;//needs to be set to highest loadingstatus index
		/// <summary>
		/// Console-only storage steps: START asks for sign-in, DEVICE waits for a controller press,
		/// SELECTED polls the storage selector, CONTINUE waits for the Guide to close before
		/// opening the title.
		/// </summary>
		enum SaveState { START, DEVICE, SELECTED, CONTINUE };
		SaveState saveState;
		/// <summary>
		/// Handle from StorageDevice.BeginShowSelector, polled each frame while saveState is
		/// SELECTED.
		/// </summary>
		IAsyncResult asyncResult;
		/// <summary>
		/// Controller whose button press picks who the storage selector is shown for; reset to null
		/// when the flow starts and when it ends.
		/// </summary>
		ControlState savePlayer;

		//Textures (temporary for now)
		Texture2D Ball1, Ball2, Ball3, Paddle, Tube, CrosshairWhite;
		/// <summary>
		/// Keyed by name strings; the same dictionary objects go to TitleOptions and to every
		/// GameWorld, so later changes such as ScaleMod reach both.
		/// </summary>
		Dictionary<string,Picture> BallTexts, PaddleTexts, PowerupTexts, WorldTexts;
		/// <summary>
		/// Keyed by the opaque player color, with six entries from loading chunk 4; looking up any
		/// other color throws KeyNotFoundException.
		/// </summary>
		Dictionary<Color,Picture> Crosshairs;
		/// <summary>
		/// The same list is handed to Notification.images and to titleOptions.setUp.
		/// </summary>
		List<Picture> AchievePics;

		//Rest should be temporary
		List<PlayerIndex> readyPlayers;
		/// <summary>
		/// Holds one entry for each of the four player indices from Initialize on, because the draw
		/// code and the player-select handlers index it directly.
		/// </summary>
		Dictionary<PlayerIndex, ControlType> playerControls;
		TimeSpan elapsedTime = TimeSpan.Zero;
		SpriteFont titlefont, optionfont, scorefont, timerfont;
		/// <summary>
		/// Also reachable as AchieveGoal.Notifications, so entries added there are updated and
		/// drawn here.
		/// </summary>
		List<Notification> notifications;//for achievements
		/// <summary>
		/// Highlighted title entry, from 0 to choices; its values match the branches in menuExecute
		/// and the entry positions in Draw.
		/// </summary>
		int selected;
		/// <summary>
		/// Highest menu index, so there are five entries and navigation wraps between 0 and 4.
		/// </summary>
		int choices = 4;

		/// <summary>
		/// Seconds since the title screen was last reset; it drives the sine motion in Draw and
		/// returnToTitle sets it back to zero.
		/// </summary>
		float timer;//testing incrementing for special title interface Sine Wave Selection moves

		public Game()
		{
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			Components.Add(new GamerServicesComponent(this));
			// Sets the fixed-step target to TICKSPERFRAME, so ElapsedGameTime in Update is
			// normally about 0.0167 s.
			TargetElapsedTime = TimeSpan.FromTicks(Game.TICKSPERFRAME);//controls framerate and should be synced with world.setSpeed
			this.IsMouseVisible = true;
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// NextDouble is in [0, 1), so the seed falls in 0 up to but not including
			// Utility.maxseed after the cast truncates it.
			Utility.seed = (int)(new Random().NextDouble() * Utility.maxseed);
			camera = new Camera2D();
			control = new Control();
			SoundHandler.Initialize();
			// Fills Utility.screenSize and the other screen metrics before any asset code uses
			// them; loading chunk 2 sizes the "square" picture from screenSize.
			setScreenSize();

			BallTexts = new Dictionary<string, Picture>();
			PaddleTexts = new Dictionary<string, Picture>();
			PowerupTexts = new Dictionary<string, Picture>();
			WorldTexts = new Dictionary<string, Picture>();
			AchievePics = new List<Picture>();
			// Created empty here and filled by loading chunk 11; setScales walks it, so it must
			// exist before the first rescale.
			Utility.ButtonTexts = new Dictionary<Buttons, Picture>();
			
			notifications = new List<Notification>();
			// Shares this list, not a copy, so achievements raised elsewhere show up in the
			// notification queue of this class.
			AchieveGoal.Notifications = notifications;

			// These fonts load here and not in the chunks, because the INITIAL screen draws
			// titlefont and optionfont from the first frame.
			titlefont = Content.Load<SpriteFont>("Titlefont");
			optionfont = Content.Load<SpriteFont>("Optionfont");
			scorefont = Content.Load<SpriteFont>("Scorefont");
			timerfont = Content.Load<SpriteFont>("Timerfont");

			// Title music loads up front because playTitleMusic runs on the very first Update,
			// before any loading chunk.
			SoundHandler.titleMusic = Content.Load<Song>(@"Sound\Music\Vortex");
			SoundHandler.altTitleMusic = Content.Load<Song>(@"Sound\Music\Tronix");

			SoundHandler.select = new SoundSet(Content.Load<SoundEffect>(@"Sound\click"),6);
			SoundHandler.capture = new SoundSet(Content.Load<SoundEffect>(@"Sound\capture"), 8);

			// Every player starts on NORMAL; player select cycles these values with
			// Player.switchControlType.
			playerControls = new Dictionary<PlayerIndex, ControlType>();
			playerControls.Add(PlayerIndex.One, ControlType.NORMAL);
			playerControls.Add(PlayerIndex.Two, ControlType.NORMAL);
			playerControls.Add(PlayerIndex.Three, ControlType.NORMAL);
			playerControls.Add(PlayerIndex.Four, ControlType.NORMAL);

			// Makes the first Update run the one-time LOADING branch.
			gamestate = GameState.LOADING;
			selected = 0;
			timer = 0;
			
			// In XNA, base.Initialize initializes the components and then calls LoadContent, so
			// spriteBatch exists once this returns.
			base.Initialize();
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// The one SpriteBatch reused by every Draw pass, including the notification overlay.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			
			//moved loadings to initialize()
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		//I plan on doing this progressively...
		//By updating the loadingstatus after each load, and stop the currenupdate until loaded.
		//Note: Draw shouldn't be called until loaded...
		private void loadPictures() 
		{
			// Loads only the chunk chosen by loadingstatus, so each call costs one slice of
			// loading and the start screen can keep drawing between calls.
			switch (loadingstatus) 
			{
				// Ball pictures. "acid", "freeze" and "cash" reuse the ball3 texture and differ
				// only by tint.
				case 0:
					Ball1 = Content.Load<Texture2D>(@"Sprites\ball1");
					Ball2 = Content.Load<Texture2D>(@"Sprites\ball2");
					Ball3 = Content.Load<Texture2D>(@"Sprites\ball3");
					BallTexts["ball"] = new Picture(Ball2, 10);
					BallTexts["acid"] = new Picture(Ball3, 10, Microsoft.Xna.Framework.Color.Green);
					BallTexts["electric"] = new Picture(Content.Load<Texture2D>(@"Sprites\electric"), 10, Microsoft.Xna.Framework.Color.White);
					// Multiplying an XNA Color by 0.5f scales all four channels, alpha included,
					// so this tint is both darker and half transparent.
					BallTexts["freeze"] = new Picture(Ball3, 10, Microsoft.Xna.Framework.Color.SkyBlue*0.5f);
					BallTexts["phaser"] = new Picture(Content.Load<Texture2D>(@"Sprites\ballghost"), 10, Microsoft.Xna.Framework.Color.White);
					BallTexts["cash"] = new Picture(Ball3, 10, Microsoft.Xna.Framework.Color.Gold);
					BallTexts["poof"] = new Picture(Content.Load<Texture2D>(@"Sprites\poof"), 10);
					BallTexts["ice"] = new Picture(Content.Load<Texture2D>(@"Sprites\ice"), 6);
					BallTexts["para"] = new Picture(Content.Load<Texture2D>(@"Sprites\parapart"), 26);
				break;
				// Paddle and tube pictures, one set for each player color plus the ghost, derp,
				// mirror and chill variants.
				case 1:
					Paddle = Content.Load<Texture2D>(@"Sprites\paddle2");
					Tube = Content.Load<Texture2D>(@"Sprites\tube1");

					//prevent paddle picture from becoming too small
					Vector2 pscale = new Vector2(50, 15);
					Vector2 tscale = new Vector2(50, 22);

					//load different colored variants of paddles
					foreach (PlayerIndex index in Utility.GetValues<PlayerIndex>())
					{
						// The key suffix is the Color's ToString text; draw2P and drawMultiP build
						// keys from the same Control.PlayerColor value, so their lookups land on
						// these entries.
						Color color = Control.PlayerColor(index);
						// "paddle1" and "paddle2" share a texture and differ only in the vector
						// passed second, Paddle.Height versus zero.
						PaddleTexts["paddle1" + color.ToString()] = new Picture(Paddle, new Vector2(0, Paddle.Height), pscale, color);
						PaddleTexts["paddle2" + color.ToString()] = new Picture(Paddle, new Vector2(0, 0), pscale, color);
						PaddleTexts["tube" + color.ToString()] = new Picture(Tube, new Vector2(0, 52), tscale, color);
					}

					//ghost paddle uses ghost color
					Color ghost = new Color(0.5f,0.5f,0.5f,0.5f);
					PaddleTexts["paddle1ghost"] = new Picture(Paddle, new Vector2(0, Paddle.Height), pscale, ghost);
					PaddleTexts["paddle2ghost"] = new Picture(Paddle, new Vector2(0, 0), pscale, ghost);
					PaddleTexts["tubeghost"] = new Picture(Tube, new Vector2(0, 52), tscale, ghost);

					PaddleTexts["paddlederp"] = new Picture(Content.Load<Texture2D>(@"Sprites\padderp"), new Vector2(0, Paddle.Height), pscale, Microsoft.Xna.Framework.Color.White);
					PaddleTexts["tubederp"] = new Picture(Content.Load<Texture2D>(@"Sprites\tubederp"), new Vector2(0, 52), tscale, Microsoft.Xna.Framework.Color.White);
					PaddleTexts["paddlemirror"] = new Picture(Content.Load<Texture2D>(@"Sprites\padmirror"), new Vector2(0, Paddle.Height), pscale, Microsoft.Xna.Framework.Color.White);
					PaddleTexts["tubemirror"] = new Picture(Content.Load<Texture2D>(@"Sprites\tubemirror"), new Vector2(0, 52), tscale, Microsoft.Xna.Framework.Color.White);
					// "chill" reloads the mirror textures; ContentManager caches assets by name,
					// so it gets the same textures back and only the tint differs.
					PaddleTexts["paddlechill"] = new Picture(Content.Load<Texture2D>(@"Sprites\padmirror"), new Vector2(0, Paddle.Height), pscale, Microsoft.Xna.Framework.Color.DeepSkyBlue);
					PaddleTexts["tubechill"] = new Picture(Content.Load<Texture2D>(@"Sprites\tubemirror"), new Vector2(0, 52), tscale, Microsoft.Xna.Framework.Color.DeepSkyBlue);
				break;
				// Playfield pictures: center wells, circles, field, wall, overlay square and
				// slider.
				case 2:
					WorldTexts["center_well"] = new Picture(Content.Load<Texture2D>(@"Sprites\galaxy"), 50);
					WorldTexts["center_well2"] = new Picture(Content.Load<Texture2D>(@"Sprites\spiral-galaxy"), 50);

					//circles
					WorldTexts["circle1"] = new Picture(Content.Load<Texture2D>(@"Sprites\circle"), 500);
					WorldTexts["circle2"] = new Picture(Content.Load<Texture2D>(@"Sprites\circle2"), 500);
					WorldTexts["circle3"] = new Picture(Content.Load<Texture2D>(@"Sprites\circle3"), 500);
					WorldTexts["circle4"] = new Picture(Content.Load<Texture2D>(@"Sprites\circle4"), 500);

					WorldTexts["circle_dark"] = new Picture(Content.Load<Texture2D>(@"Sprites\circledark"), 500);
					WorldTexts["circle_flash"] = new Picture(Content.Load<Texture2D>(@"Sprites\circleflash"), 500);

					Texture2D wave = Content.Load<Texture2D>(@"Sprites\sound_wave");
					// The vector passed second is half the texture height.
					WorldTexts["field"] = new Picture(wave, new Vector2(0, wave.Height / 2f), new Vector2(220, 20));

					Texture2D wall = Content.Load<Texture2D>(@"Sprites\wall");
					WorldTexts["wall"] = new Picture(wall, new Vector2(-95, 0), new Vector2(195, 30), Color.White);
					// Its size comes from screenSize at load time; toggleFullScreen later changes
					// only ScaleMod, not this size.
					WorldTexts["square"] = new Picture(Content.Load<Texture2D>(@"Sprites\square"), Utility.screenSize*2, new Color(0,0,0,0.5f));

					WorldTexts["slide"] = new Picture(Content.Load<Texture2D>(@"Sprites\slide"),new Vector2(100,22),Color.White);
					WorldTexts["slider"] = new Picture(Content.Load<Texture2D>(@"Sprites\slider"), Vector2.Zero, new Vector2(5, 22), Color.White);
				break;
				// Powerup icons, keyed by Powerup.typeAsStr so lookups by type string find them.
				case 3:
					//powerups
					
					//powerup animation template
					Picture temp = new Picture(Content.Load<Texture2D>(@"Sprites\ptemplate"),40);
					// Kept as its own entry next to the type icons, so code that walks
					// PowerupTexts.Values sees it too.
					PowerupTexts["template"] = temp;

					PowerupTexts[Powerup.typeAsStr(PType.PADDLE_EXTEND)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\paddlegrowup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PADDLE_DEFLATE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\paddleshrinkup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PADDLE_SPEED)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\paddlespeedup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PADDLE_SLOW)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\paddleslowup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.CONFUSION)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\confusionup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.MIRROR_PADDLE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\mirrorpad"),40);
					PowerupTexts[Powerup.typeAsStr(PType.GHOST_PADDLE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\phantom"),40);
					PowerupTexts[Powerup.typeAsStr(PType.SAVIOR)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\savior"),40);
					PowerupTexts[Powerup.typeAsStr(PType.SPEED_UP)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\ballspeedup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.DEANGLIZER)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\deanglizerup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.CRAZY_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\crazyballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.SIDEWINDER)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\sidewinderup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.REWIND)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\rewindup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.DIVINE_WIND)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\divinewind"),40);
					PowerupTexts[Powerup.typeAsStr(PType.MONEY_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\moneyballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.ACID)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\acidup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.FREEZE_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\iceballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.ROCKET_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\ballrocketup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PARACHUTE_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\parachute"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PHASER)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\phaser"),40);
					PowerupTexts[Powerup.typeAsStr(PType.ELECTRO_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\electroballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.FABRICATE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\fabricate"),40);
					PowerupTexts[Powerup.typeAsStr(PType.MULTIBALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\multiballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.BALL_SPLIT)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\splitup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.QUAD_BALL)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\quadballup"),40);
					PowerupTexts[Powerup.typeAsStr(PType.SLOT_MACHINE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\slots"),40);
					PowerupTexts[Powerup.typeAsStr(PType.RANDOMIZER)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\randomizer"),40);
					PowerupTexts[Powerup.typeAsStr(PType.POWERUP_MADNESS)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\madness"),40);
					PowerupTexts[Powerup.typeAsStr(PType.THIEF)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\thief"),40);
					PowerupTexts[Powerup.typeAsStr(PType.PURGE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\purge"),40);
					PowerupTexts[Powerup.typeAsStr(PType.FOUR_POINTS)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\4points"),40);
					PowerupTexts[Powerup.typeAsStr(PType.NINE_POINTS)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\9points"),40);
					
					PowerupTexts[Powerup.typeAsStr(PType.CURSOR_INFLATE)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\cursorgrowup"), 40);
					PowerupTexts[Powerup.typeAsStr(PType.CURSOR_SLOW)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\cursorslow"), 40);
					PowerupTexts[Powerup.typeAsStr(PType.CURSOR_CONFUSION)] = new Picture(Content.Load<Texture2D>(@"Sprites\Powerups\cursorconfusion"), 40);
				break;
				// The braces give t, c and ccursor their own scope inside this case.
				case 4:
					{
						//crosshair
						Crosshairs = new Dictionary<Color,Picture>();
						CrosshairWhite = Content.Load<Texture2D>(@"Sprites\crosshair");
						//special alpha ratio of 0.6f
						float t = 0.6f;
						Color c = Color.Blue;
						// Keeps the RGB of c and sets alpha to 0.6; the dictionary key stays the
						// opaque color, which is what Control.PlayerColor lookups use.
						Color ccursor = new Color(new Vector4(c.ToVector3(), t));
						Crosshairs.Add(Color.Blue, new Picture(CrosshairWhite, 40, ccursor));
						c = Color.Green;
						ccursor = new Color(new Vector4(c.ToVector3(), t));
						Crosshairs.Add(Color.Green, new Picture(CrosshairWhite, 40, ccursor));
						c = Color.Orange;
						ccursor = new Color(new Vector4(c.ToVector3(), t));
						Crosshairs.Add(Color.Orange, new Picture(CrosshairWhite, 40, ccursor));
						c = Color.Yellow;
						ccursor = new Color(new Vector4(c.ToVector3(), t));
						Crosshairs.Add(Color.Yellow, new Picture(CrosshairWhite, 40, ccursor));
						c = Color.Red;
						ccursor = new Color(new Vector4(c.ToVector3(), t));
						Crosshairs.Add(Color.Red, new Picture(CrosshairWhite, 40, ccursor));
						// Same pattern as above, written inline for purple.
						ccursor = new Color(new Vector4(Color.Purple.ToVector3(), t));
						Crosshairs.Add(Color.Purple, new Picture(CrosshairWhite, 40, ccursor));
						//temporarily load these items here
						WorldTexts["box"] = new Picture(Content.Load<Texture2D>(@"Sprites\box"), new Vector2(16, 16), Color.PaleVioletRed);
						WorldTexts["x"] = new Picture(Content.Load<Texture2D>(@"Sprites\x"), new Vector2(16, 16), Color.LawnGreen);

						// Both notification fonts are optionfont, which Initialize has already
						// loaded.
						Notification.font1 = optionfont;
						Notification.font2 = optionfont;//should be able to convert to another font...
						Notification.frame = new Picture(Content.Load<Texture2D>(@"Sprites\square"));
						AchievePics.Add(new Picture(Content.Load<Texture2D>(@"Sprites\achievegoal0")));
						AchievePics.Add(new Picture(Content.Load<Texture2D>(@"Sprites\achievegoal1")));
						AchievePics.Add(new Picture(Content.Load<Texture2D>(@"Sprites\achievegoal2")));
						AchievePics.Add(new Picture(Content.Load<Texture2D>(@"Sprites\achievegoal3")));
						// Hands the list itself, not a copy, to Notification, so both use the same
						// four pictures.
						Notification.images = AchievePics;
					break;
					}
				// Creates the game song list that chunks 6 and 7 append to, so this chunk has to
				// run first; the three chunks give twelve songs.
				case 5:
					SoundHandler.gameSongs = new List<Song>();
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Cavern"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Arena"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Wrench"));
				break;
				case 6:
					//add more songs
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Lemon_Labrynth_(GPong_Edit)"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Coral_Cavern_(GPong_Edit)"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Plastic_Paradigms_(GPong_Edit)"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Turquoise_Tundra_(GPong_Edit)"));				
				break;
				case 7:
					//add more songs
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Acid_Pit"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Ominous"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Electric_Elevation_(GPong_Edit)"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Fungula"));
					SoundHandler.gameSongs.Add(Content.Load<Song>(@"Sound\Music\Hydraulic_Starship"));
				break;
				// Sound effects, including the voiced countdown from five down to game over.
				case 8:
					SoundHandler.bounce = new SoundSet(Content.Load<SoundEffect>(@"Sound\bounce"), 10);
					SoundHandler.passthrough = new SoundSet(Content.Load<SoundEffect>(@"Sound\passthrough"), 10);
					SoundHandler.zap = new SoundSet(Content.Load<SoundEffect>(@"Sound\defeat"), 2);
					SoundHandler.chill = new SoundSet(Content.Load<SoundEffect>(@"Sound\chill"), 7);
					SoundHandler.cash = new SoundSet(Content.Load<SoundEffect>(@"Sound\caching"), 7);
					SoundHandler.flash = new SoundSet(Content.Load<SoundEffect>(@"Sound\purge"), 5);
					SoundHandler.buzz = new SoundSet(Content.Load<SoundEffect>(@"Sound\buzz"), 7);
					SoundHandler.rewind = new SoundSet(Content.Load<SoundEffect>(@"Sound\rewind"), 5);
					SoundHandler.rocket = new SoundSet(Content.Load<SoundEffect>(@"Sound\rocket"), 5);
					SoundHandler.good = new SoundSet(Content.Load<SoundEffect>(@"Sound\ptwiiing"), 7);
					SoundHandler.bad = new SoundSet(Content.Load<SoundEffect>(@"Sound\bad"), 7);

					// Countdown voice clips, each wrapped in a SoundSet with 1 as its second
					// argument.
					SoundHandler.five = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer5"), 1);
					SoundHandler.four = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer4"), 1);
					SoundHandler.three = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer3"), 1);
					SoundHandler.two = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer2"), 1);
					SoundHandler.one = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer1"), 1);
					SoundHandler.gameover = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\timer_gameover"), 1);
				break;
				// One voice clip for each type from Utility.allPTypes, loaded from "Sound\Voice\"
				// plus typeAsStr; a type with no asset of that name makes Content.Load throw.
				case 9: //use straight with no random powerups as we already established still randomized set of active powerups
					foreach(PType type in Utility.allPTypes()) //use 5 to eliminate low same sounds in a row
						SoundHandler.collect[Powerup.typeAsStr(type)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(type)), 5);
				break;
				// Taunt clips, keyed by powerup name plus "_troll", then a numbered set.
				case 10:
					//troll
					SoundHandler.troll[Powerup.typeAsStr(PType.CONFUSION)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.CONFUSION) + "_troll"), 1);
					SoundHandler.troll[Powerup.typeAsStr(PType.DEANGLIZER)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.DEANGLIZER) + "_troll"), 1);
					SoundHandler.troll[Powerup.typeAsStr(PType.CRAZY_BALL)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.CRAZY_BALL) + "_troll"), 1);
					SoundHandler.troll[Powerup.typeAsStr(PType.SIDEWINDER)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.SIDEWINDER) + "_troll"), 1);
					SoundHandler.troll[Powerup.typeAsStr(PType.REWIND)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.REWIND) + "_troll"), 1);
					SoundHandler.troll[Powerup.typeAsStr(PType.ACID)] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\" + Powerup.typeAsStr(PType.ACID) + "_troll"), 1);
					// Loads troll0 through troll16, seventeen clips keyed "troll0" to "troll16".
					for (int i = 0; i < 17; i++)//doesn't seem to work with constant length...
						SoundHandler.troll["troll" + i] = new SoundSet(Content.Load<SoundEffect>(@"Sound\Voice\troll" + i), 1);
				break;
				// Controller button icons; this is the last chunk, so its index has to equal
				// loadsize.
				case 11:
					//Draw Buttons can do multiple directions now but sticks are more graphically complex...
					Utility.ButtonTexts[Buttons.A] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerButtonA"));
					Utility.ButtonTexts[Buttons.B] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerButtonB"));
					Utility.ButtonTexts[Buttons.X] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerButtonX"));
					Utility.ButtonTexts[Buttons.Y] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerButtonY"));
					Utility.ButtonTexts[Buttons.BigButton] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerButtonGuide"));
					Utility.ButtonTexts[Buttons.Back] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerBack"));
					Utility.ButtonTexts[Buttons.Start] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerStart"));
					Utility.ButtonTexts[Buttons.LeftTrigger] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerLeftTrigger"));
					Utility.ButtonTexts[Buttons.LeftShoulder] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerLeftShoulder"));
					Utility.ButtonTexts[Buttons.RightTrigger] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerRightTrigger"));
					Utility.ButtonTexts[Buttons.RightShoulder] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerRightShoulder"));
					Texture2D tempDPad = Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerDPad");
					// The four D-pad directions share one texture but each gets its own Picture,
					// so setScales sets ScaleMod on each of them.
					Utility.ButtonTexts[Buttons.DPadUp] = new Picture(tempDPad);
					Utility.ButtonTexts[Buttons.DPadDown] = new Picture(tempDPad);
					Utility.ButtonTexts[Buttons.DPadLeft] = new Picture(tempDPad);
					Utility.ButtonTexts[Buttons.DPadRight] = new Picture(tempDPad);
					Utility.ButtonTexts[Buttons.LeftStick] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerLeftThumbstick"));
					Utility.ButtonTexts[Buttons.RightStick] = new Picture(Content.Load<Texture2D>(@"Sprites\Buttons\xboxControllerRightThumbstick"));
				break;
			}
			//do final update
			loadingstatus++;
			// True only after the final chunk (11 becomes 12). The caller stops calling once
			// loaded is set, so this block runs once.
			if(loadingstatus > loadsize)
			{
				titleOptions = new TitleOptions(control,titlefont,optionfont,scorefont);
				// makeNewOptions replaces the options field with defaults here, which is why the
				// INITIAL branch loads saved options only after loaded is true.
				titleOptions.initialize(Crosshairs,makeNewOptions());
				// Needs titleOptions and every texture dictionary filled, so it can only follow
				// the creation just above.
				setScales();
			}
		}

		/// <summary>
		/// Playing field is a square whose side is the safe-area height, centered horizontally.
		/// Example: a 1280x720 safe area at (0,0) gives center (640,360), radius 360 and field
		/// Rectangle(280, 0, 720, 720).
		/// </summary>
		private void setScreenSize() //calculates the screen dimensions and the playing field
		{
			Utility.screenSize = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Width, GraphicsDevice.Viewport.TitleSafeArea.Height);
			Utility.screenOrigin = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.X, GraphicsDevice.Viewport.TitleSafeArea.Y);
			Utility.screenCenter = Utility.screenOrigin + Utility.screenSize / 2;
			Utility.screenRadius = (int)(Utility.screenSize.Y/2);
			Utility.playingField = new Rectangle((int)(Utility.screenCenter.X - Utility.screenRadius), (int)(Utility.screenOrigin.Y), (int)(Utility.screenRadius * 2), (int)(Utility.screenRadius * 2));
		}

		/// <summary>
		/// Pushes the current Utility.scaleFactor into every Picture's ScaleMod, then into
		/// titleOptions; it runs at the end of loading and after each full-screen toggle.
		/// </summary>
		public void setScales() 
		{
			float s = Utility.scaleFactor;
			foreach (Picture p in BallTexts.Values) 
			{
				p.ScaleMod = s;
			}
			foreach (Picture p in PaddleTexts.Values)
			{
				p.ScaleMod = s;
			}
			// This is the only dictionary whose values get a null check; a null in any of the
			// others would throw here.
			foreach (Picture p in PowerupTexts.Values)
				if(p != null)
					p.ScaleMod = s;
			foreach (Picture p in WorldTexts.Values)
			{
				p.ScaleMod = s;
			}
			foreach (Picture p in Crosshairs.Values)
			{
				p.ScaleMod = s;
			}
			foreach (Picture p in Utility.ButtonTexts.Values)
			{
				p.ScaleMod = s;
			}
			titleOptions.setUp(s, WorldTexts, PowerupTexts,AchievePics);
		}

		/// <summary>
		/// Acts on the highlighted entry for the player whose press chose it; the indices match the
		/// entry order drawn on the title screen.
		/// </summary>
		private void menuExecute(PlayerIndex pi) 
		{
			if (selected == 0)  //2 player game			
			{
				readyPlayers = new List<PlayerIndex>();
				readyPlayers.Add(pi);
				// On Windows the second slot is filled with PlayerIndex.Two at once, since the
				// Windows player-select screen has no join step.
				if (Control.WINDOWS)//make the 2nd player
					readyPlayers.Add(PlayerIndex.Two);
				gameType = GameType.GAME2P;//GamePad
				gamestate = GameState.PLAYERSELECT;
			}
			else if (selected == 1) //multiplayer game
			{
				readyPlayers = new List<PlayerIndex>();
				readyPlayers.Add(pi);
				if (Control.WINDOWS)
				{
					readyPlayers.Add(PlayerIndex.Two);
					// Holding key 3 or 4 while choosing adds a third player, and holding 4 also
					// adds a fourth.
					if (control.ThreeState == State.HELD || control.FourState == State.HELD)
						readyPlayers.Add(PlayerIndex.Three);
					if (control.FourState == State.HELD)//isn't functional
						readyPlayers.Add(PlayerIndex.Four);
				}
				gameType = GameType.GAMEMULTI;//keyboard
				gamestate = GameState.PLAYERSELECT;
			}
			else if (selected == 2) //wallball game
			{
				readyPlayers = new List<PlayerIndex>();
				readyPlayers.Add(pi);
				gameType = GameType.WALLBALL;
				gamestate = GameState.PLAYERSELECT;
			}
			else if (selected == 3) //options
			{
				// Syncs the options screen controls with the current options before it is shown.
				titleOptions.adjustToggleBoxes();
				gamestate = GameState.OPTIONS;
			}
			else if (selected == 4) //exit game
			{
				this.Exit();
			}
		}

		/// <summary>
		/// The world is built and set up before the state is read again; this runs in the same
		/// Update as the in-game block further down.
		/// </summary>
		private void beginGame() //used to instantly start game but now is only called when between player select and game
		{
			gamestate = GameState.INGAME;
			// Receives the shared texture dictionaries and the current options, so those must be
			// fully loaded and scaled by now.
			world = new GameWorld(BallTexts, PaddleTexts, PowerupTexts, WorldTexts, scorefont, timerfont, options, gameType);
			world.setup(control, readyPlayers, playerControls, Crosshairs);
			SoundHandler.Stop();
			// Stops the title music before a random game song starts.
			SoundHandler.Play(options.randomSong());
		}

		/// <summary>
		/// Public so the options screen, which gets this Game in its Update call, can leave; the
		/// options are saved on every exit.
		/// </summary>
		public void exitOptions() 
		{
			GameOptions.Save(options);
			gamestate = GameState.TITLE;
		}

		/// <summary>
		/// Replaces the options field with a new default object, sets its achievement goals and
		/// returns that same object.
		/// </summary>
		public GameOptions makeNewOptions() 
		{
			options = new GameOptions();
			options.setAchieveGoals();
			return options;
		}

		/// <summary>
		/// After the mode switch the safe area can change, so the screen metrics are recomputed
		/// before everything is rescaled.
		/// </summary>
		public void toggleFullScreen() 
		{
			graphics.ToggleFullScreen();
			IsMouseVisible = !IsMouseVisible;
			setScreenSize();
			setScales();
		}

		/// <summary>
		/// Saves first, stops all sounds, then drops the world. Resetting timer restarts the title
		/// sine motion at its lowest point.
		/// </summary>
		private void returnToTitle() 
		{
			GameOptions.Save(options);
			SoundHandler.StopAll();
			gamestate = GameState.TITLE;
			world = null;
			timer = 0;
			playTitleMusic();
		}

		/// <summary>
		/// With both title songs on, Utility.Random picks one at about even odds; with one on, that
		/// one plays; with neither on, nothing plays.
		/// </summary>
		private void playTitleMusic() 
		{
			SoundHandler.setVolume(options.Musvol);
			if (options.tsong1on)
				if (options.tsong2on)
				{
					if (Utility.Random() > 0.5f)
						SoundHandler.Play(SoundHandler.altTitleMusic);
					else
						SoundHandler.Play(SoundHandler.titleMusic);
				}
				else 
				{
					SoundHandler.Play(SoundHandler.titleMusic);
				}
			else if (options.tsong2on)
			{
				SoundHandler.Play(SoundHandler.altTitleMusic);
			}
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			// Seconds since the last update, about 0.0167 at the target rate; timer and control
			// use it.
			float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
			timer += elapsed;

			// Input is refreshed first, so every state branch below reads this frame's PRESSED and
			// HELD values.
			control.update(elapsed);
			
			// Only the front notification advances each frame; the others keep their state until
			// they reach the front, and once REMOVABLE the front one is dropped.
			if(notifications.Count >= 1)
			{
				notifications[0].Update(elapsed);
				if (notifications[0].state == NotifState.REMOVABLE)
					notifications.Remove(notifications[0]);
			}

			//PC version doesn't need to press A to start...
			
			if (gamestate == GameState.LOADING)
			{
				// One-time setup: default options exist before playTitleMusic reads the music
				// volume, and before TITLE or OPTIONS code reads options.
				gamestate = GameState.INITIAL;
				savePlayer = null;
				makeNewOptions();//achievement progression doesn't save while loading is behind a prompt
				playTitleMusic();//title music was moved here because IsLoaded was funkyish...
			}
			else if (gamestate == GameState.INITIAL)
			{
				//load the next piece
				if (!loaded)
				{
					// One chunk per frame until done, so the start screen keeps animating while
					// assets load.
					loadPictures();																										
					if (loadingstatus > loadsize)
						loaded = true;
				}
				// The Windows path skips storage selection entirely and loads options as soon as
				// Enter or E is pressed after loading.
				if (Control.WINDOWS)
				{			
					//console version has no warning about devices and just boots in once everything is done loading
					if ((control.EnterState == State.PRESSED || control.EState == State.PRESSED) && loaded)
					{
						// This waits for loaded, because titleOptions only exists after the final
						// loading step, and that step replaces options with the defaults.
						options = GameOptions.Load();
						// Reinitializes the title options screen with the loaded options instead
						// of the defaults set by the last chunk.
						titleOptions.initialize(Crosshairs,options);
						gamestate = GameState.TITLE;
					}
				}
				else
				{
					// Console flow: each saveState step runs on a later frame, which keeps the
					// Guide calls from blocking the loop.
					if (saveState == SaveState.START)
					{
						// Opens sign-in for one player only when nobody is signed in and the Guide
						// is closed; the step moves on to DEVICE either way.
						if (SignedInGamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
						{
							Guide.ShowSignIn(1, /*paidFeature:*/false);													
						}
						saveState = SaveState.DEVICE;
					}
					else if (saveState == SaveState.DEVICE)
					{
						// Checks all four controllers; if several press in the same frame, the
						// highest index wins, since later ones overwrite savePlayer.
						for (int i = 0; i < 4; i++)
						{
							if (control.cStates[i].StartState == State.PRESSED || control.cStates[i].AState == State.PRESSED || control.cStates[i].BState == State.PRESSED)
								savePlayer = control.cStates[i];
						}
						if (savePlayer != null)
						{
							PlayerIndex pi = savePlayer.PlayerIndex;//used by "Show Selector" and retrieved from current player
							// While the Guide is open nothing happens and the same check repeats
							// next frame.
							if (!Guide.IsVisible)//because show singleton
							{
								SignedInGamer gamer = SignedInGamer.SignedInGamers[pi];
								//console version should work without needing the gamer info
								if (gamer != null && gamer.IsSignedInToLive)
								{
									asyncResult = StorageDevice.BeginShowSelector(pi, null, null);
									saveState = SaveState.SELECTED;
								}
								else
								{
									Utility.message = "Warning:  Player not signed in.  Please reselect storage device.";
									saveState = SaveState.CONTINUE;
								}
							}//used to reiterate
						}//reiterate
					}
					else if (saveState == SaveState.SELECTED)
					{
						// Polled every frame until the selector finishes; nothing else changes
						// until then.
						if (asyncResult.IsCompleted)
						{
							try
							{
								// Any exception from EndShowSelector is treated like no device:
								// storageDevice is set to null and the warning is shown.
								Utility.storageDevice = StorageDevice.EndShowSelector(asyncResult);
							}
							catch
							{
								Utility.storageDevice = null;
								Utility.message = "Warning:  Storage device not selected/connected.  Cannot load or save game.";
							}
							// A null device also gets the warning; a valid one clears any earlier
							// message.
							if (Utility.storageDevice == null)
							{
								Utility.message = "Warning:  Storage device not selected/connected.  Cannot load or save game.";
							}
							else
							{
								Utility.message = "";
							}
							saveState = SaveState.CONTINUE;//to avoid iterating
						}
					}
					else if (saveState == SaveState.CONTINUE)
					{
						// The title opens only after the Guide closes, so input does not fall
						// through to the menu behind it, and after the final loading step, which
						// creates titleOptions and replaces options with the defaults.
						if (!Guide.IsVisible && loaded)
						{
							savePlayer = null;
							// Without a device the options stay as the defaults set at the end of
							// loading.
							if (Utility.storageDevice != null)
							{
								options = GameOptions.Load();
							}

							//this is used by both load and default!
							titleOptions.initialize(Crosshairs, options);
							gamestate = GameState.TITLE;
						}
					}
				}
			}	
			else if (gamestate == GameState.TITLE)
			{
				// INITIAL hands over to TITLE only once loading is done, so this loads one chunk
				// per frame only if TITLE is ever reached before that.
				if (!loaded)
				{
					loadPictures();								
					if (loadingstatus > loadsize)
						loaded = true;
				}
				// Runs every frame on the title screen, and also on the options screen.
				options.checkForUpgrade();

				// Windows navigation: D, 6, Right or Down moves forward and S, 5, Left or Up moves
				// back, wrapping so that 4 + 1 becomes 0 and 0 - 1 becomes 4.
				if (Control.WINDOWS)
				{
					if (control.DState == State.PRESSED || control.SixState == State.PRESSED || control.RightState == State.PRESSED || control.DownState == State.PRESSED)
					{
						SoundHandler.Play(SoundHandler.select, options.Sfxvol);
						selected = selected + 1;
						if (selected > choices)
						{
							selected = 0;
						}
					}
					else if (control.SState == State.PRESSED || control.FiveState == State.PRESSED || control.LeftState == State.PRESSED || control.UpState == State.PRESSED)
					{
						SoundHandler.Play(SoundHandler.select, options.Sfxvol);
						selected = selected - 1;
						if (selected < 0)
						{
							selected = choices;
						}
					}
					if (control.EnterState == State.PRESSED && loaded)
					{
						// Marks Enter as HELD once the press is used, so code that reads
						// EnterState after this point does not see a new press.
						control.EnterState = State.HELD;
						SoundHandler.Play(SoundHandler.select, options.Sfxvol);
						// The keyboard always acts as player one here.
						menuExecute(PlayerIndex.One);//one because I'm guessing one always holds the master player
					}
				}
				else //can be a specific player or anyone
				{
					// Every controller can navigate; two pressing down in the same frame move the
					// highlight twice.
					foreach (ControlState s in control.cStates)
					{
						if (s.DState == State.PRESSED)
						{
							SoundHandler.Play(SoundHandler.select, options.Sfxvol);
							selected = selected + 1;
							if (selected > choices)
							{
								selected = 0;
							}
						}
						else if (s.UState == State.PRESSED)
						{
							SoundHandler.Play(SoundHandler.select, options.Sfxvol);
							selected = selected - 1;
							if (selected < 0)
							{
								selected = choices;
							}
						}						
						// Y goes back to INITIAL at SaveState.START, so sign-in, device selection
						// and the options load all run again.
						if (s.YState == State.PRESSED && loaded)
						{
							savePlayer = s;
							gamestate = GameState.INITIAL;
							saveState = SaveState.START;
						}						
						if (s.AState == State.PRESSED || s.StartState == State.PRESSED)
						{
							if (loaded)
							{
								SoundHandler.Play(SoundHandler.select, options.Sfxvol);
								menuExecute(s.PlayerIndex);
							}
						}
					}
				}
			}
			else if (gamestate == GameState.PLAYERSELECT)
			{
				
				// On Windows, Enter starts at once without a player-count check, and Left or Right
				// cycles player one's control type.
				if (Control.WINDOWS)
				{
					if (control.EnterState == State.PRESSED)
					{
						// The in-game block below runs in this same Update and returns to the
						// title when EnterState reads PRESSED, so input is refreshed once more
						// before the game starts.
						control.update(elapsed);
						beginGame();
					}
					//change controller type
					if (control.RightState == State.PRESSED)
					{
						playerControls[PlayerIndex.One] = Player.switchControlType(playerControls[PlayerIndex.One], true);
						SoundHandler.Play(SoundHandler.select, options.Sfxvol);
					}
					if (control.LeftState == State.PRESSED)
					{
						playerControls[PlayerIndex.One] = Player.switchControlType(playerControls[PlayerIndex.One], false);
						SoundHandler.Play(SoundHandler.select, options.Sfxvol);
					}
				}
				else //allow for multiple players to ready up!
				{
					// Console select: A joins, B leaves (emptying the list returns to the title),
					// Right and Left change a joined player's type, Back goes to the title and
					// Start begins.
					foreach (ControlState cs in control.cStates)
					{
						//ready up player
						if (cs.AState == State.PRESSED && !readyPlayers.Contains(cs.PlayerIndex))
						{
							SoundHandler.Play(SoundHandler.capture, options.Sfxvol);
							readyPlayers.Add(cs.PlayerIndex);
						}
						if (cs.BState == State.PRESSED && readyPlayers.Contains(cs.PlayerIndex))
						{
							SoundHandler.Play(SoundHandler.select, options.Sfxvol);
							//unready up player
							readyPlayers.Remove(cs.PlayerIndex);
							// Removing the last ready player goes back to the title.
							if (readyPlayers.Count == 0)//removed back...
								gamestate = GameState.TITLE;
						}
						//change controller type
						if (cs.RState == State.PRESSED && readyPlayers.Contains(cs.PlayerIndex))
						{
							playerControls[cs.PlayerIndex] = Player.switchControlType(playerControls[cs.PlayerIndex], true);
							SoundHandler.Play(SoundHandler.select, options.Sfxvol);
						}
						if (cs.LState == State.PRESSED && readyPlayers.Contains(cs.PlayerIndex))
						{
							playerControls[cs.PlayerIndex] = Player.switchControlType(playerControls[cs.PlayerIndex], false);
							SoundHandler.Play(SoundHandler.select, options.Sfxvol);
						}

						//Return to title (might not work for console version)
						if (cs.BackState == State.PRESSED)
						{
							gamestate = GameState.TITLE;
						}
						if (cs.StartState == State.PRESSED)
						{
							//readyup and then start
							if (readyPlayers.Count >= 2 || gameType == GameType.WALLBALL)//there should be atleast 2 players or wallball game type
							{
								// Refreshes this controller before the game starts, in the same
								// frame as the first in-game update below.
								cs.update(elapsed);
								beginGame();//needs to start the game with these control types...
							}
						}
					}
				}
			}
			
			else if(gamestate == GameState.OPTIONS) 
			{
				options.checkForUpgrade();
				// The options screen gets this Game, whose public methods include exitOptions,
				// toggleFullScreen and makeNewOptions.
				titleOptions.Update(elapsed,this);
			}

			//In-game updates will still need to be separate...
			if (gamestate == GameState.INGAME)
			{
				// The world is updated first; it can ask to leave by setting its state to RETURN.
				world.Update(elapsed);//update handled by player clicking pause button (don't spam this) or from world (end of game...)
				if (world.state == WorldState.RETURN)
				{
					returnToTitle();
				}
				else 
				{										
					// On Windows, Enter during a match returns straight to the title.
					if (Control.WINDOWS)
					{
						if (control.EnterState == State.PRESSED)
						{
							returnToTitle();
						}
					}
					//this is wonky, so merged this into world and didn't change console implementation of it
					else if (world.state != WorldState.GAMEOVER)
					{
						foreach(Player p in world.Players)
						{
							if (p.Pause)
								world.switchPause();
							if (world.paused && p.Back)
							{
								// After returnToTitle the world is null, so the loop stops at
								// once, before the next pass reads world.paused.
								returnToTitle();
								break;
							}
						}
					}
				}
			}

			// Updates the components, including the GamerServicesComponent added in the
			// constructor.
			base.Update(gameTime);
		}//end update

		//"world" draw requires some architecutral changes first...
		private void draw2P(int index, string text, Vector2 pos) 
		{
			//easier to draw 1/2 scale and scale up
			float scale = Utility.scaleFactor;


			// Origin is the text size times (sqrt(scale)+1)/4: at scale 1 that is half the size,
			// centering the text; at scale 4 it is 0.75. The number is the PlayerIndex plus one,
			// so Two shows "2".
			Vector2 strpos = scorefont.MeasureString(text + ": " + ((int)readyPlayers[index]+1)) * ((float)Math.Sqrt(scale) + 1) / 4;
			spriteBatch.DrawString(scorefont, text + ": " + ((int)readyPlayers[index]+1), pos + new Vector2(0, -70) * scale, Control.PlayerColor(readyPlayers[index]), 0, strpos, scale, SpriteEffects.None, 0);
			// index must be below readyPlayers.Count; Draw checks the count before each call.
			ControlType type = playerControls[readyPlayers[index]];

			Vector2 strpos2 = scorefont.MeasureString("Control Type: "+type)* ((float)Math.Sqrt(scale) + 1) / 4;
			spriteBatch.DrawString(scorefont, "Control Type: "+type, pos + new Vector2(0, 80) * scale, Color.White, 0, strpos2, scale, SpriteEffects.None, 0);
			Utility.drawButtonFunction(spriteBatch, scorefont, Buttons.LeftStick, pos + new Vector2(-90, -10) * scale, "", Color.White, 0.3f, 1, new Vector2(0.02f,-0.03f));
			// For NORMAL and SWITCHTRIGGER the left-stick side shows the paddle and the
			// right-stick side the crosshair; other control types swap the two images.
			if (type == ControlType.NORMAL || type == ControlType.SWITCHTRIGGER)
			{
				Picture paddle = PaddleTexts["paddle1" + Control.PlayerColor(readyPlayers[index])];
				spriteBatch.Draw(paddle.Img, pos + new Vector2(-38, -20) * scale, null, paddle.Color, 0, new Vector2(paddle.Img.Width / 2f, 0), paddle.Scale, SpriteEffects.None, 0);
			}
			else 
			{
				Picture crosshair = Crosshairs[Control.PlayerColor(readyPlayers[index])];
				spriteBatch.Draw(crosshair.Img, pos + new Vector2(-40, -30) * scale, null, crosshair.Color, 0, new Vector2(crosshair.Img.Width / 2f, 0), crosshair.Scale, SpriteEffects.None, 0);
			}
			if (type == ControlType.NORMAL || type == ControlType.SWITCHTRIGGER)
			{
				Picture crosshair = Crosshairs[Control.PlayerColor(readyPlayers[index])];
				spriteBatch.Draw(crosshair.Img, pos + new Vector2(40, -30) * scale, null, crosshair.Color, 0, new Vector2(crosshair.Img.Width / 2f, 0), crosshair.Scale, SpriteEffects.None, 0);
			}
			else
			{
				Picture paddle = PaddleTexts["paddle1" + Control.PlayerColor(readyPlayers[index])];
				spriteBatch.Draw(paddle.Img, pos + new Vector2(38, -20) * scale, null, paddle.Color, 0, new Vector2(paddle.Img.Width / 2f, 0), paddle.Scale, SpriteEffects.None, 0);
			}
			Utility.drawButtonFunction(spriteBatch, scorefont, Buttons.RightStick, pos + new Vector2(90, -10) * scale, "", Color.White, 0.3f, 1, new Vector2(-0.03f,-0.03f));

			// Shoulder buttons by default; SWITCHTRIGGER and SWITCHALL label the triggers for Use
			// and Capture.
			Buttons leftInput = Buttons.LeftShoulder;
			Buttons rightInput = Buttons.RightShoulder;
			if (type == ControlType.SWITCHTRIGGER || type == ControlType.SWITCHALL)
			{
				leftInput = Buttons.LeftTrigger;
				rightInput = Buttons.RightTrigger;
			}
			Utility.drawButtonFunction(spriteBatch, scorefont, leftInput, pos + new Vector2(-90, 30) * scale, "Use", Color.White, 0.25f, 1, new Vector2(0.03f, -0.03f));
			Utility.drawButtonFunction(spriteBatch, scorefont, rightInput, pos + new Vector2(0, 30) * scale, "Capture", Color.White, 0.25f, 1, new Vector2(0.03f, -0.03f));
		}

		//"ready" draw requires some architecutral changes first...
		private void drawMultiP(PlayerIndex index, Vector2 pos)
		{
			//easier to draw 1/2 scale and scale up
			float scale = Utility.scaleFactor;

			// The number shown is the PlayerIndex plus one.
			string str = "Player " + ((int)index+1) + " is ready!";

			// Same origin formula as draw2P, so the text is centered at scale 1.
			Vector2 strpos = scorefont.MeasureString(str) * ((float)Math.Sqrt(scale) + 1) / 4;
			spriteBatch.DrawString(scorefont, str, pos + new Vector2(0, -70) * scale, Control.PlayerColor(index), 0, strpos, scale, SpriteEffects.None, 0);
			ControlType type = playerControls[index];

			Vector2 strpos2 = scorefont.MeasureString("Control Type: " + type)* ((float)Math.Sqrt(scale) + 1) / 4;
			spriteBatch.DrawString(scorefont, "Control Type: " + type, pos + new Vector2(0, 80) * scale, Color.White, 0, strpos2, scale, SpriteEffects.None, 0);
			Utility.drawButtonFunction(spriteBatch, scorefont, Buttons.LeftStick, pos + new Vector2(-90, -10) * scale, "", Color.White, 0.3f, 1, new Vector2(0.02f, -0.03f));
			// Same side-swapping rule as draw2P, but using the "tube" pictures in place of
			// "paddle1".
			if (type == ControlType.NORMAL || type == ControlType.SWITCHTRIGGER)
			{
				Picture paddle = PaddleTexts["tube" + Control.PlayerColor(index)];
				spriteBatch.Draw(paddle.Img, pos + new Vector2(-38, -20) * scale, null, paddle.Color, 0, new Vector2(paddle.Img.Width / 2f, 0), paddle.Scale, SpriteEffects.None, 0);
			}
			else
			{
				Picture crosshair = Crosshairs[Control.PlayerColor(index)];
				spriteBatch.Draw(crosshair.Img, pos + new Vector2(-40, -30) * scale, null, crosshair.Color, 0, new Vector2(crosshair.Img.Width / 2f, 0), crosshair.Scale, SpriteEffects.None, 0);
			}
			if (type == ControlType.NORMAL || type == ControlType.SWITCHTRIGGER )
			{
				Picture crosshair = Crosshairs[Control.PlayerColor(index)];
				spriteBatch.Draw(crosshair.Img, pos + new Vector2(40, -30) * scale, null, crosshair.Color, 0, new Vector2(crosshair.Img.Width / 2f, 0), crosshair.Scale, SpriteEffects.None, 0);
			}
			else
			{
				Picture paddle = PaddleTexts["tube" + Control.PlayerColor(index)];
				spriteBatch.Draw(paddle.Img, pos + new Vector2(38, -20) * scale, null, paddle.Color, 0, new Vector2(paddle.Img.Width / 2f, 0), paddle.Scale, SpriteEffects.None, 0);
			}
			Utility.drawButtonFunction(spriteBatch, scorefont, Buttons.RightStick, pos + new Vector2(90, -10) * scale, "", Color.White, 0.3f, 1, new Vector2(-0.03f, -0.03f));

			// Same button choice as draw2P: triggers for SWITCHTRIGGER and SWITCHALL, shoulders
			// otherwise.
			Buttons leftInput = Buttons.LeftShoulder;
			Buttons rightInput = Buttons.RightShoulder;
			if (type == ControlType.SWITCHTRIGGER || type == ControlType.SWITCHALL)
			{
				leftInput = Buttons.LeftTrigger;
				rightInput = Buttons.RightTrigger;
			}
			Utility.drawButtonFunction(spriteBatch, scorefont, leftInput, pos + new Vector2(-90, 30) * scale, "Use", Color.White, 0.25f, 1, new Vector2(0.03f, -0.03f));
			Utility.drawButtonFunction(spriteBatch, scorefont, rightInput, pos + new Vector2(0, 30) * scale, "Capture", Color.White, 0.25f, 1, new Vector2(0.03f, -0.03f));
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// Cleared every frame before the state's own pass and the notification overlay.
			GraphicsDevice.Clear(Color.Black);
			// The start screen and the title screen share the backdrop and the moving title words.
			if (gamestate == GameState.INITIAL || gamestate == GameState.TITLE)
			{
				spriteBatch.Begin();

				float scale = Utility.scaleFactor;
				Vector2 _pos = new Vector2(Utility.screenCenter.X - 240 * scale, Utility.screenCenter.Y - 240 * scale);
				Vector2 _pos2 = new Vector2(Utility.screenCenter.X - 40 * scale, Utility.screenCenter.Y - 160 * scale);


				Vector2 playerpos = new Vector2(Utility.screenCenter.X - 215 * scale, Utility.screenCenter.Y - 10 * scale);
				Vector2 multipos = new Vector2(Utility.screenCenter.X - 215 * scale, Utility.screenCenter.Y + 30 * scale);
				Vector2 wallballpos = new Vector2(Utility.screenCenter.X - 215 * scale, Utility.screenCenter.Y + 70 * scale);
				Vector2 optionsPOS = new Vector2(Utility.screenCenter.X - 215 * scale, Utility.screenCenter.Y + 110 * scale);
				Vector2 exitPos = new Vector2(Utility.screenCenter.X - 215 * scale, Utility.screenCenter.Y + 150 * scale);
				// |sin(timer*1.1333π)| repeats about every 0.88 s and runs from 0 to scale; at
				// timer 0.441 the sine is 1, its peak.
				float jerkyMotion = (float)Math.Abs(Math.Sin(timer * 1.1333333f * Math.PI)) * scale;
				//General Backdrop
				_pos = _pos + new Vector2(-jerkyMotion * 15, -jerkyMotion * 5);
				_pos2 = _pos2 + new Vector2(jerkyMotion * 15, jerkyMotion * 5);

				//individual title selection
				if (selected == 0) 
				{
					playerpos = playerpos + new Vector2(jerkyMotion * 30, 0);
				} 
				if (selected == 1) 
				{
					multipos = multipos+ new Vector2(jerkyMotion * 30, 0);
				}
				if (selected == 2) 
				{
					wallballpos = wallballpos+ new Vector2(jerkyMotion*30,0);
				}
				if (selected == 3) 
				{
					optionsPOS = optionsPOS + new Vector2(jerkyMotion*30,0);
				}
				if (selected == 4)
				{
					exitPos = exitPos + new Vector2(jerkyMotion*30,0);
				}
				spriteBatch.DrawString(titlefont, "GRAVITY", _pos, Color.LawnGreen, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
				spriteBatch.DrawString(titlefont, "Pong", _pos2, Color.PaleVioletRed, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
				if (gamestate == GameState.INITIAL)
				{
					// Positioned at 1.2 times the screen center's y, and centered on its own
					// measured size.
					spriteBatch.DrawString(optionfont, "Press start to begin!", Utility.screenCenter * new Vector2(1,1.2f), Color.DodgerBlue, 0, (optionfont.MeasureString("Press start to begin!")) / 2, scale, SpriteEffects.None, 0);
				}
				else if(gamestate == GameState.TITLE)
				{
					spriteBatch.DrawString(optionfont, "Paddle Pong Game", playerpos, Color.DodgerBlue, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(optionfont, "Tube Pong Game", multipos, Color.DodgerBlue, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(optionfont, "Wall Ball Game", wallballpos, Color.DodgerBlue, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(optionfont, "Options", optionsPOS, Color.DodgerBlue, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(optionfont, "Exit Game", exitPos, Color.DodgerBlue, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
					// The Y hint matches the Update handler that restarts storage selection.
					Utility.drawButtonFunction(spriteBatch, optionfont, Buttons.Y, Utility.screenOrigin + Utility.screenSize * new Vector2(0.04f, 0.95f), "Reselect Storage Device", Color.LawnGreen, 0.5f, 0.5f, new Vector2(0.015f, -0.035f));
				}
				// Shows the storage warnings set during INITIAL; an empty string hides it.
				if (Utility.message != "")
				{
					spriteBatch.DrawString(scorefont, Utility.message, Utility.screenOrigin + Utility.screenSize * new Vector2(0.5f, 0.97f), Color.White, 0, scorefont.MeasureString(Utility.message) / 2, scale, SpriteEffects.None, 0);
				}

				spriteBatch.End();
			}
			else if (gamestate == GameState.PLAYERSELECT)
			{
				spriteBatch.Begin();
				
				float scale = Utility.scaleFactor;
				// Slot 0 is drawn at one fifth of the width and slot 1 at four fifths, both at
				// half height.
				if (gameType == GameType.GAME2P)
				{
					if (readyPlayers.Count >= 1)
						draw2P(0, "Top Player", Utility.screenOrigin + new Vector2(Utility.screenSize.X / 5, Utility.screenSize.Y / 2));
					if (readyPlayers.Count >= 2)
						draw2P(1, "Bottom Player", Utility.screenOrigin + new Vector2(Utility.screenSize.X * 4 / 5, Utility.screenSize.Y / 2));
				}				
				else if (gameType == GameType.GAMEMULTI) 
				{
					// Each player gets a quadrant by PlayerIndex, not by join order.
					if (readyPlayers.Contains(PlayerIndex.One))
						drawMultiP(PlayerIndex.One, Utility.screenOrigin + new Vector2(Utility.screenSize.X / 2-250*scale, Utility.screenSize.Y / 4));
					if (readyPlayers.Contains(PlayerIndex.Two))
						drawMultiP(PlayerIndex.Two, Utility.screenOrigin + new Vector2(Utility.screenSize.X / 2+250*scale, Utility.screenSize.Y / 4));
					if (readyPlayers.Contains(PlayerIndex.Three))
						drawMultiP(PlayerIndex.Three, Utility.screenOrigin + new Vector2(Utility.screenSize.X / 2-250*scale, Utility.screenSize.Y *3/ 4));
					if (readyPlayers.Contains(PlayerIndex.Four))
						drawMultiP(PlayerIndex.Four, Utility.screenOrigin + new Vector2(Utility.screenSize.X / 2+250*scale, Utility.screenSize.Y * 3 / 4));
				}
				// A separate if, but the game types are exclusive, so only one panel set is drawn.
				if (gameType == GameType.WALLBALL)
				{
					if (readyPlayers.Count >= 1)
						draw2P(0, "Player", Utility.screenOrigin + new Vector2(Utility.screenSize.X / 5, Utility.screenSize.Y / 2));
				}
				// Same condition Update uses before Start can begin the match.
				if (readyPlayers.Count >= 2 || gameType == GameType.WALLBALL) 
				{
					Vector2 strpos = scorefont.MeasureString("Press Start to Begin!") * ((float)Math.Sqrt(scale) + 1) / 4;
					spriteBatch.DrawString(scorefont, "Press Start to Begin!", new Vector2(Utility.screenCenter.X,Utility.screenCenter.Y*1.1f), Color.White, 0, strpos, scale, SpriteEffects.None, 0);
				}
				// The join prompt shows while places are open: fewer than two in the 2-player
				// game, fewer than four in the multiplayer one.
				if ((gameType == GameType.GAME2P && readyPlayers.Count < 2) || (gameType == GameType.GAMEMULTI && readyPlayers.Count < 4))
				{
					Vector2 strpos = scorefont.MeasureString("Press A to join.") * ((float)Math.Sqrt(scale) + 1) / 4;
					spriteBatch.DrawString(scorefont, "Press A to join.", new Vector2(Utility.screenCenter.X,Utility.screenCenter.Y*0.9f), Color.White, 0, strpos, scale, SpriteEffects.None, 0);
				}
				spriteBatch.End();
			}		
			else if (gamestate == GameState.OPTIONS) 
			{
				spriteBatch.Begin();
				titleOptions.Draw(spriteBatch);
				spriteBatch.End();
			}
			else if (gamestate == GameState.INGAME) 
			{
				// BackToFront sorting with the camera transform, so the layer depths the world
				// passes decide what is drawn on top.
				spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, camera.GetTransformationMatrix());
				world.Draw(spriteBatch);
				spriteBatch.End();
			}

			// A separate batch after every state, so notifications overlay all screens, loading
			// included.
			spriteBatch.Begin();
			foreach (Notification n in notifications)
				n.Draw(spriteBatch);
			spriteBatch.End();

			// Lets components draw after the game's own passes.
			base.Draw(gameTime);
		}
	}
}
