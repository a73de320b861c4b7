/*
 * Holds the player's persistent settings and unlock state (which powerups and songs are enabled,
 * locked or priced, the volume levels, the achievement goals and the match defaults) and reads and
 * writes them as XML in a storage container. Construction runs setCosts (through loadSongs) before
 * resetLocks, so the cost tables exist before the lock and enabled flags are derived from them.
 * The enabled maps then feed the random powerup and song pickers and the preset selector.
 * checkForUpgrade unlocks the cost -1 entries once the game is no longer in trial mode. Save and
 * Load block while the container opens and report their outcome through Utility.message; Load
 * falls back to a default object when no file is read.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using GravityPong;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using System.Linq;


//Class of options that are actually saved to a StorageDevice for persistance between game-plays.
//This is done by using reflection, which saves ALL the data to an xml file, allowing ANY changes
//to be made to this and not wreak havoc on the deserialization process when loading.

namespace GravityPong
{
    public class GameOptions
    {
        /// <summary>
        /// Whether each powerup type may appear in play; resetLocks starts it as the inverse of
        /// powerlock, and togglePup and setSetPowerupSet change it afterwards.
        /// </summary>
        public SDictionary1<PType, bool> poweron;
        /// <summary>
        /// Enabled flag per song, keyed by the song's index in SoundHandler.gameSongs; randomSong
        /// uses these keys directly as indexes into that list.
        /// </summary>
        public SDictionary2<int, bool> songon;
        /// <summary>
        /// Lock flag per powerup type, set by resetLocks from powercost; setSetPowerupSet never
        /// turns on a type whose flag is true.
        /// </summary>
        public SDictionary3<PType, bool> powerlock;
        /// <summary>
        /// Lock flag per song index, filled by loadSongs and resetLocks from songcost.
        /// </summary>
        public SDictionary4<int, bool> songlock;
        /// <summary>
        /// Cost per powerup type, rebuilt by setCosts. resetLocks reads 0 as unlocked, -1 as locked
        /// only while Control.DEMO is set, and any other value as locked.
        /// </summary>
        public SDictionary5<PType, int> powercost;
        /// <summary>
        /// Cost per song index, with the same 0, -1 and other-value rules as powercost.
        /// </summary>
        public SDictionary6<int, int> songcost;
        /// <summary>
        /// Enabled flags for two title songs, kept apart from songon and changed only through
        /// toggleTitleSong.
        /// </summary>
        public bool tsong1on;
        public bool tsong2on;
        public List<AchieveGoal> achieveGoals;
        /// <summary>
        /// Backing fields for the three volume properties. They are private, so XmlSerializer
        /// stores and restores them through the public properties, whose setters clamp the values.
        /// </summary>
        private float sfxvol, musvol, voicevol;
        public int achievePoints, unlockedPoints;
        public bool rumble, scoremode;
        public float powerupModNormal;
        public int startPoints, maxPoints;
        public float gameTime;

        public float Sfxvol
        {
            get { return sfxvol; }
            // Clamped to 0..1, so a stored or requested 1.3 becomes 1 and -0.2 becomes 0.
            set { sfxvol = MathHelper.Clamp(value, 0, 1); }
        }

        public float Musvol
        {
            get { return musvol; }
            // Besides clamping, pushes the new level to SoundHandler at once. Because
            // XmlSerializer assigns the property, loading a save also applies the saved music
            // volume.
            set { musvol = MathHelper.Clamp(value, 0, 1); SoundHandler.setVolume(musvol); }
        }

        public float Voicevol
        {
            get { return voicevol; }
            set { voicevol = MathHelper.Clamp(value, 0, 1); }
        }

        /// <summary>
        /// XmlSerializer calls this parameterless constructor before filling fields from the file,
        /// so these defaults remain for anything the file does not contain.
        /// </summary>
        public GameOptions()
        {
            // The lock and enabled maps must exist before loadSongs and resetLocks write into
            // them; powercost and songcost are created later by setCosts.
            this.poweron = new SDictionary1<PType, bool>();
            this.songon = new SDictionary2<int,bool>();
            this.powerlock = new SDictionary3<PType,bool>();
            this.songlock = new SDictionary4<int,bool>();
            // loadSongs calls setCosts first, which resetLocks needs because it reads powercost
            // and songcost for every type and song.
            loadSongs();
            resetLocks();

            tsong1on = true;
            tsong2on = false;
            // Assigns the backing fields directly rather than the properties, so construction (and
            // each deserialization) does not call SoundHandler.setVolume with the default.
            voicevol = 1;
            musvol = 1;
            sfxvol = 1;
            achievePoints = unlockedPoints = 0;
            rumble = true;
            scoremode = true;
            powerupModNormal = 1;
            startPoints = 50;
            maxPoints = 100;
            gameTime = 300f;
        }

        #region Powerup Methods

        public bool isEnabled(PType type)
        {
            // Indexes the map directly, so a type that resetLocks did not assign is not handled
            // here.
            return poweron[type];
        }

        public void togglePup(PType type)
        {
            poweron[type] = !poweron[type];
        }
        
        public int numPupEnabled()
        {
            // Counts the true values only; locked types are normally false because resetLocks sets
            // enabled to the inverse of locked.
            int i = 0;
            foreach (bool b in poweron.Values)
            {
                if (b)
                    i++;
            }
            return i;
        }

        public bool isLocked(PType type)
        {
            return powerlock[type];
        }

        /// <summary>
        /// Picks a random enabled powerup, drawing again at random when the chosen type fails its
        /// discriminator test. This lowers the chance of some types relative to others.
        /// </summary>
        public PType randomPup()
        {
            // Only enabled types are candidates; the pick below uses Utility.RandInt(pups.Count)
            // as an index into this list.
            List<PType> pups = new List<PType>();
            foreach (PType t in poweron.Keys)
            {
                if (poweron[t])
                    pups.Add(t);
            }
            PType r;
            //This do-while loop makes some powerups turn up less often than others.
            float discriminator;
            do
            {
                // Reset to 1 on every draw, so a type not listed in the switch is never redrawn
                // and only a type with a lower value can be.
                discriminator = 1;
                r = pups[Utility.RandInt(pups.Count)];
                switch (r)
                {
                    case PType.GHOST_PADDLE:
                        break;
                    case PType.DIVINE_WIND:
                        discriminator = 0.75f;
                        break;
                    case PType.ACID:
                        discriminator = 0.85f;
                        break;
                    case PType.QUAD_BALL:
                        discriminator = 0.75f;
                        break;
                    case PType.MONEY_BALL:
                        break;
                }
            } while (Utility.Random() > discriminator);

            return r;
        }

        /// <summary>
        /// Same weighted draw as randomPup, but every key in poweron is a candidate whether it is
        /// enabled or not.
        /// </summary>
        public PType randomSlotPup()
        {
            List<PType> pups = new List<PType>();
            foreach (PType t in poweron.Keys)
            {
                pups.Add(t);
            }
            PType r;
            //This do-while has the same purpose as the one in the randomPup method.
            float discriminator;
            do
            {
                discriminator = 1;
                r = pups[Utility.RandInt(pups.Count)];
                switch (r)
                {
                    case PType.GHOST_PADDLE:
                        break;
                    case PType.DIVINE_WIND:
                        discriminator = 0.75f;
                        break;
                    case PType.ACID:
                        discriminator = 0.85f;
                        break;
                    case PType.QUAD_BALL:
                        discriminator = 0.75f;
                        break;
                    case PType.MONEY_BALL:
                        break;
                }
            } while (Utility.Random() > discriminator);
            return r;
        }

        #endregion
        #region Song methods

        public int songCount()
        {
            // Counts every song entry, enabled or not; numSongsEnabled counts only the enabled
            // ones.
            return songon.Values.Count;
        }

        /// <summary>
        /// Recomputes the cost tables, then adds lock and enabled entries only for song indexes not
        /// already present, so flags that exist already stay as they are.
        /// </summary>
        public void loadSongs()
        {
            setCosts();
            foreach (Song song in SoundHandler.gameSongs)
            {
                int index = SoundHandler.getIndexOf(song);
                if (!songlock.ContainsKey(index))
                {
                    // Both branches add an unlocked entry, so on this path a new song starts
                    // unlocked whatever its cost.
                    if (songcost[index] == 0)
                    {
                        songlock.Add(index, false);
                    }
                    else
                    {   
                        songlock.Add(index, false);
                    }
                }
                if (!songon.ContainsKey(index))
                {
                    // A newly added song starts enabled exactly when it is unlocked.
                    songon.Add(index, !songlock[index]);
                }
            }
        }

        public bool isEnabled(Song song)
        {
            // Looks the song up by its position in SoundHandler.gameSongs, so the song must be in
            // that list and have an entry in songon.
            return songon[SoundHandler.getIndexOf(song)];
        }

        public void toggleSong(Song song)
        {
            // Toggles the same index on both sides of the assignment, so enabled becomes disabled
            // and disabled becomes enabled.
            songon[SoundHandler.getIndexOf(song)] = !songon[SoundHandler.getIndexOf(song)];
        }

        public void toggleTitleSong(int index)
        {
            // Index 0 toggles the first title song and 1 the second; any other index changes
            // nothing.
            if (index == 0)
                tsong1on = !tsong1on;
            else if (index == 1)
                tsong2on = !tsong2on;
        }

        public int numSongsEnabled()
        {
            int i = 0;
            foreach (bool b in songon.Values)
            {
                if (b)
                    i++;
            }
            return i;
        }

        public bool isLocked(Song song)
        {
            int index = SoundHandler.getIndexOf(song);
            // An index past the end of songlock counts as locked, and the short-circuit skips the
            // map lookup in that case. For example, with 12 lock entries index 12 returns true
            // without reading songlock.
            return index >= songlock.Count  || songlock[index];
        }

        public Song randomSong()
        {
            // Collects the enabled songs by index into SoundHandler.gameSongs, then picks one
            // uniformly, with no weighting as in randomPup.
            List<Song> songs = new List<Song>();
            foreach (int i in songon.Keys)
            {
                if (songon[i])
                {
                    songs.Add(SoundHandler.gameSongs[i]);
                }
            }
            // Stays null when no song is enabled, so callers must handle a null song.
            Song ret = null;
            if(songs.Count>0)
                ret = songs[Utility.RandInt(songs.Count)];
            return ret;
        }

        #endregion
        #region Set methods

        public float getVol(VolumeType type)
        {
            if (type == VolumeType.MUSIC)
                return Musvol;
            if (type == VolumeType.SFX)
                return Sfxvol;
            if (type == VolumeType.VOICE)
                return Voicevol;
            // Any type other than MUSIC, SFX or VOICE reads as full volume.
            return 1f;
        }

        /// <summary>
        /// Applies a named preset to poweron. Only the enabled flags change; locks are read but
        /// never altered.
        /// </summary>
        public void setSetPowerupSet(PowerupSet set)
        {
            switch (set)
            {
                // An unrecognised preset leaves poweron unchanged.
                default:
                    break;
                #region ALL
                case PowerupSet.ALL:
                    // ALL only turns unlocked types on and turns nothing off, so every type ends
                    // up enabled except the locked ones, which keep their current flag.
                    foreach (PType p in Utility.allPTypes())
                    {
                        if(!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region BORING
                case PowerupSet.BORING:
                    // BORING clears every flag, leaving numPupEnabled at 0 and randomPup with no
                    // candidates.
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    break;
                #endregion
                #region FLAVORSOFBALLTHEREAREFIFTYONEOFTHEM
                case PowerupSet.FLAVORSOFBALLTHEREAREFIFTYONEOFTHEM:
                    PType[] ball = { PType.ACID, PType.CRAZY_BALL, PType.DEANGLIZER, PType.ELECTRO_BALL, 
                                      PType.FREEZE_BALL, PType.MONEY_BALL, PType.PARACHUTE_BALL, PType.PHASER, 
                                      PType.ROCKET_BALL, PType.SPEED_UP, PType.SIDEWINDER, PType.REWIND, PType.DIVINE_WIND};
                    // Every remaining preset first clears every type, then turns on only the
                    // listed types that are unlocked. A listed but locked type, such as
                    // DIVINE_WIND before it is unlocked, therefore ends up off.
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in ball)
                    {
                        if (!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region ATTACK, ATTACK
                case PowerupSet.ATTACKATTACK:
                    PType[] attack = { PType.ACID, PType.CRAZY_BALL, PType.CURSOR_SLOW, PType.CURSOR_CONFUSION,
                                       PType.ROCKET_BALL, PType.SPEED_UP, PType.CONFUSION, PType.FABRICATE, 
                                       PType.MIRROR_PADDLE, PType.PADDLE_DEFLATE, PType.PADDLE_SLOW, PType.THIEF};
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in attack)
                    {
                        if(!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region BASICS
                case PowerupSet.BASICS:
                    PType[] basics = {PType.MULTIBALL, PType.FABRICATE, PType.PADDLE_SLOW, PType.PADDLE_SPEED, PType.PADDLE_EXTEND,
                                      PType.SPEED_UP, PType.CRAZY_BALL, PType.REWIND, PType.CURSOR_INFLATE, PType.PADDLE_DEFLATE };
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in basics)
                    {
                        if (!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region LOTSABALLS
                case PowerupSet.LOTSABALLS:
                    PType[] balls = { PType.MULTIBALL, PType.BALL_SPLIT, PType.QUAD_BALL, PType.MIRROR_PADDLE, PType.FABRICATE };
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in balls)
                    {
                        if (!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region PADDLE
                case PowerupSet.PADDLE:
                    PType[] paddle = { PType.GHOST_PADDLE, PType.MIRROR_PADDLE, PType.PADDLE_DEFLATE, PType.PADDLE_EXTEND, 
                                       PType.SAVIOR, PType.PADDLE_SLOW, PType.PADDLE_SPEED };
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in paddle)
                    {
                        if (!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
                #region WALLUP
                case PowerupSet.WALLUP:
                    PType[] wup = { PType.DIVINE_WIND, PType.GHOST_PADDLE, PType.DEANGLIZER, PType.REWIND,
                                    PType.SAVIOR, PType.PURGE, PType.PHASER, PType.PADDLE_EXTEND, PType.PADDLE_SPEED,
                                    PType.PARACHUTE_BALL, PType.CURSOR_INFLATE, PType.FOUR_POINTS, PType.NINE_POINTS};
                    foreach (PType p in Utility.allPTypes())
                    {
                        poweron[p] = false;
                    }
                    foreach (PType p in wup)
                    {
                        if(!powerlock[p])
                            poweron[p] = true;
                    }
                    break;
                #endregion
            }
        }

        #endregion
        #region powerup and song costs

        /// <summary>
        /// Builds fresh cost tables on each call, replacing any earlier ones (including values
        /// loaded from a save) with these fixed values.
        /// </summary>
        public void setCosts()
        {
            //Config the song costs
            songcost = new SDictionary6<int, int>();
            // Song keys run from 0 to 11, matching song indexes in SoundHandler.gameSongs;
            // loadSongs and resetLocks look songs up here by those indexes.
            songcost.Add(0, 0);
            songcost.Add(1, 0);
            songcost.Add(2, 0);
            songcost.Add(3, 50000);
            songcost.Add(4, 50000);
            songcost.Add(5, -1);
            songcost.Add(6, -1);
            songcost.Add(7, 0);
            songcost.Add(8, 50000);
            songcost.Add(9, 0);
            songcost.Add(10, 50000);
            songcost.Add(11, -1);

            //Config the powerup costs
            powercost = new SDictionary5<PType, int>();
            // Every type returned by Utility.allPTypes needs an entry here, since resetLocks
            // indexes this table for each one.
            powercost.Add(PType.PADDLE_EXTEND, 0);
            powercost.Add(PType.PADDLE_DEFLATE, 0);
            powercost.Add(PType.PADDLE_SPEED, 0);
            powercost.Add(PType.PADDLE_SLOW, 0);
            powercost.Add(PType.CONFUSION, -1);
            powercost.Add(PType.MIRROR_PADDLE, 30000);
            powercost.Add(PType.GHOST_PADDLE, 30000);
            powercost.Add(PType.SAVIOR, 25000);
            powercost.Add(PType.SPEED_UP, 0);
            powercost.Add(PType.DEANGLIZER, -1);
            powercost.Add(PType.CRAZY_BALL, 0);
            powercost.Add(PType.SIDEWINDER, -1);
            powercost.Add(PType.REWIND, 0);
            powercost.Add(PType.DIVINE_WIND, 80000);
            powercost.Add(PType.MONEY_BALL, 30000);
            powercost.Add(PType.ACID, 70000);
            powercost.Add(PType.FREEZE_BALL, 20000);
            powercost.Add(PType.ROCKET_BALL, 40000);
            powercost.Add(PType.PARACHUTE_BALL, 20000);
            powercost.Add(PType.PHASER, 25000);
            powercost.Add(PType.ELECTRO_BALL, 20000);
            powercost.Add(PType.FABRICATE, 0);
            powercost.Add(PType.MULTIBALL, 0);
            powercost.Add(PType.BALL_SPLIT, -1);
            powercost.Add(PType.QUAD_BALL, 100000);
            powercost.Add(PType.SLOT_MACHINE, 20000);
            powercost.Add(PType.RANDOMIZER, 20000);
            powercost.Add(PType.POWERUP_MADNESS, 50000);
            powercost.Add(PType.THIEF, 20000);
            powercost.Add(PType.PURGE, 20000);
            powercost.Add(PType.FOUR_POINTS, -1);
            powercost.Add(PType.NINE_POINTS, 20000);
            powercost.Add(PType.CURSOR_INFLATE, 0);
            powercost.Add(PType.CURSOR_SLOW, 30000);
            powercost.Add(PType.CURSOR_CONFUSION, 30000);
        }

        /// <summary>
        /// Leaves trial state in step with Guide.IsTrialMode. In trial mode it marks the game as
        /// demo and stops; once it is no longer in trial mode, it unlocks and enables the -1 cost
        /// entries a single time.
        /// </summary>
        public void checkForUpgrade()
        {
            if (Guide.IsTrialMode)
            {
                Control.DEMO = true;
                return;
            }
            // Runs only on the first check after trial mode ends, since Control.DEMO is set false
            // below. For example, CONFUSION has cost -1: if still locked it becomes unlocked and
            // enabled, while MIRROR_PADDLE at 30000 keeps its lock.
            if (Control.DEMO)
            {
                //Set unlockable powerups
                foreach (PType p in powercost.Keys)
                {
                    // Requiring the lock to be set means an entry that is already unlocked keeps
                    // whatever enabled flag the player chose.
                    if (powercost[p] == -1 && powerlock[p])
                    {
                        powerlock[p] = false;
                        poweron[p] = true;
                    }
                }
                foreach (int i in songcost.Keys)
                {
                    if (songcost[i] == -1 && songlock[i])
                    {
                        songlock[i] = false;
                        songon[i] = true;
                    }
                }
                Control.DEMO = false;
            }
        }

        /// <summary>
        /// Derives each powerup and song lock from its cost and sets the enabled flag to the
        /// inverse, discarding any earlier choices. For example, PADDLE_EXTEND (0) becomes unlocked
        /// and on, MIRROR_PADDLE (30000) locked and off, and CONFUSION (-1) locked only while
        /// Control.DEMO is true.
        /// </summary>
        private void resetLocks()
        {
            foreach (PType p in Utility.allPTypes())
            {
                if (powercost[p] == 0)
                {
                    powerlock[p] = false;
                }
                else if (powercost[p] == -1 && Control.DEMO)
                {
                    powerlock[p] = true;
                }
                else if (powercost[p] == -1)
                {
                    powerlock[p] = false;
                }
                else
                {
                    powerlock[p] = true;
                }
                poweron[p] = !powerlock[p];
            }

            // Walks the song indexes from 0 to gameSongs.Count - 1 and reads songcost for each, so
            // it relies on songcost having an entry for every song, which the twelve keys from
            // setCosts cover for up to twelve songs.
            for (int i = 0; i < SoundHandler.gameSongs.Count; i++)
            {
                if (songcost[i] == 0)
                {
                    songlock[i] = false;
                }
                else if (songcost[i] == -1 && Control.DEMO)
                {
                    songlock[i] = true;
                }
                else if (songcost[i] == -1)
                {
                    songlock[i] = false;
                }
                else
                {
                    songlock[i] = true;
                }
                songon[i] = !songlock[i];
            }
        }

        #endregion
        #region achieve goals

        /// <summary>
        /// Replaces achieveGoals with a new fixed list. The constructor does not call this, so
        /// achieveGoals stays null on a new object until this runs; Load calls it on its default
        /// object.
        /// </summary>
        public void setAchieveGoals()
        {
            achieveGoals = new List<AchieveGoal>();
            // Two constructor forms appear. Longer calls pass an extra number before the final
            // text that matches the count in the goal's wording, and the final text sometimes
            // inserts \n line breaks that the second argument lacks.
            achieveGoals.Add(new AchieveGoal("Unlock 'n' Load", "Unlock 5 Powerups", 1, 1000, 5, "Unlock 5 Powerups"));
            achieveGoals.Add(new AchieveGoal("Up Your Arsenal", "Unlock 10 Powerups", 2, 2000, 10, "Unlock 10 Powerups"));
            achieveGoals.Add(new AchieveGoal("Big Spender", "Unlock 15 Powerups", 3, 3000, 15, "Unlock 15 Powerups"));

            achieveGoals.Add(new AchieveGoal("I Got it on Vinyl", "Unlock 2 Songs", 2, 3000, 2, "Unlock 2 Songs"));

            achieveGoals.Add(new AchieveGoal("Rakin' in the Dough", "Accumulate 1000 Points", 1, 20000, 1000, "Accumulate 1000 Points"));
            achieveGoals.Add(new AchieveGoal("Loadsamoney", "Accumulate 2000 Points", 1, 30000, 2000, "Accumulate 2000 Points"));
            achieveGoals.Add(new AchieveGoal("Ten-Thousandaire", "Accumulate 5000 Points", 2, 40000, 5000, "Accumulate 5000 Points"));
            achieveGoals.Add(new AchieveGoal("GPong King", "Accumulate 10000 Points", 3, 50000, 10000, "Accumulate 10000 Points"));
            
            achieveGoals.Add(new AchieveGoal("The Idea is to Save the Ball", "Lose 500 Points", 1, 10000, 500, "Lose 500 Points"));
            achieveGoals.Add(new AchieveGoal("Do You Have Holes in Your Pockets?", "Lose 1000 Points", 1, 20000, 1000, "Lose 1000 Points"));
            achieveGoals.Add(new AchieveGoal("I Think You Have a Problem", "Lose 2000 Points", 2, 30000, 2000, "Lose 2000 Points"));
            achieveGoals.Add(new AchieveGoal("Colossal Failure", "Lose 5000 Points", 3, 40000, 5000, "Lose 5000 Points"));

            // Time goals give their number in seconds: 1800f is 30 × 60 for the 30-minute goal,
            // and 36000f is 10 × 3600 for the 10-hour goal.
            achieveGoals.Add(new AchieveGoal("Wet Feet", "Spend 30 minutes in-game", 1, 4999, 1800f, "Spend 30 minutes in-game"));
            achieveGoals.Add(new AchieveGoal("Addicted to Fun", "Spend 1 hour in-game", 1, 15000, 3600f, "Spend 1 hour in-game"));
            achieveGoals.Add(new AchieveGoal("Insomniac", "Spend 5 hours in-game", 2, 25000, 18000f, "Spend 5 hours in-game"));
            achieveGoals.Add(new AchieveGoal("Maybe You Should Try Going Outside", "Spend 10 hours in-game", 3, 35000, 36000f, "Spend 10 hours in-game"));

            achieveGoals.Add(new AchieveGoal("But Only For a Moment", "Fulfill 10 AchieveGoals", 1, 20000, 10, "Fulfill 10 AchieveGoals"));
            achieveGoals.Add(new AchieveGoal("AchieveWhore!", "Fulfill 30 AchieveGoals", 2, 20000, 30, "Fulfill 30 AchieveGoals"));
            achieveGoals.Add(new AchieveGoal("Icing on the Cake", "Fulfill 49 AchieveGoals", 3, 1, 49, "Fulfill 49 AchieveGoals"));

            achieveGoals.Add(new AchieveGoal("Sticky Fingers", "Grab 100 Powerups", 1, 10000, 100, "Grab 100 Powerups"));
            achieveGoals.Add(new AchieveGoal("The Collector", "Grab 1000 Powerups", 2, 25000, 1000, "Grab 1000 Powerups"));
            achieveGoals.Add(new AchieveGoal("Can't Keep Your Hands to Yourself", "Grab 5000 Powerups", 3, 40000, 5000, "Grab 5000 Powerups"));

            achieveGoals.Add(new AchieveGoal("Get Dominated", "Win Paddle Pong by 50 points", 2, 30000, "Win Paddle Pong by 50 points"));
            achieveGoals.Add(new AchieveGoal("Cylindrical Domination", "Win Tube Pong by 50 points", 2, 30000, "Win Tube Pong by 50 points"));
            achieveGoals.Add(new AchieveGoal("Unstoppable Cylinder", "Win Tube Pong with over 100 points", 2, 20000, "Win Tube Pong with over\n100 points"));

            achieveGoals.Add(new AchieveGoal("The Wall Knows No Mercy", "Lose to the Wall", 1, 1000, "Lose to the Wall"));
            achieveGoals.Add(new AchieveGoal("Full House", "Hold 6 Powerups at once", 1, 20000, "Hold 6 Powerups at once"));
            achieveGoals.Add(new AchieveGoal("Played Straight", "Score on an opponent with the Deanglizer", 1, 10000, "Score on an opponent with\nthe Deanglizer"));
            achieveGoals.Add(new AchieveGoal("Snake in the Grass", "Score on an opponent with the Sidewinder", 1, 10000, "Score on an opponent with\nthe Sidewinder"));
            achieveGoals.Add(new AchieveGoal("Deja Vu", "Score on an opponent with Rewind 3 times", 2, 30000, 3, "Score on an opponent with\nRewind 3 times"));
            achieveGoals.Add(new AchieveGoal("Kinda Like Calculus", "Score on an opponent with Confusion 5 times", 2, 30000, 5, "Score on an opponent with\nConfusion 5 times"));
            achieveGoals.Add(new AchieveGoal("Haz-Mat Certified", "Survive an Acid Ball", 1, 15000, "Survive an Acid Ball"));
            achieveGoals.Add(new AchieveGoal("It's Just a Phase", "Dodge Death with the Phaser Ball", 1, 10000, "Dodge Death with the\nPhaser Ball"));
            achieveGoals.Add(new AchieveGoal("Take a Walk", "Have 4 balls in play", 1, 10000, "Have 4 balls in play"));
            achieveGoals.Add(new AchieveGoal("Sausagefest", "Have 10 balls in play", 2, 20000, "Have 10 balls in play"));
            achieveGoals.Add(new AchieveGoal("I've Always Wanted a Ball Pit...", "Have 30 balls in play", 3, 30000, "Have 30 balls in play"));
            achieveGoals.Add(new AchieveGoal("Big Man on Campus", "Have a giant Paddle/Tube", 3, 30000, "Have a giant Paddle/Tube"));
            achieveGoals.Add(new AchieveGoal("Fastest Paddle in the West", "Have a ligtning-fast Paddle/Tube", 3, 30000, "Have a ligtning-fast\nPaddle/Tube"));
            achieveGoals.Add(new AchieveGoal("Honey I Shrunk the Opponents", "Shrink your opponents into oblivion", 3, 30000, "Shrink your opponents into\noblivion"));
            achieveGoals.Add(new AchieveGoal("Who Says Lightning Doesn't Strike Twice?", "Split an Electro Ball", 1, 10000, "Split an Electro Ball"));
            achieveGoals.Add(new AchieveGoal("Paddlecicle", "Freeze the same paddle three times", 2, 20000, "Freeze the same paddle\nthree times"));
            achieveGoals.Add(new AchieveGoal("Double the Pleasure, Double the Fun", "Rewind into your own Mirror Paddle", 2, 20000, "Rewind into your own\nMirror Paddle"));
            achieveGoals.Add(new AchieveGoal("Say Hello to my \"Little\" Friend", "Make a giant Phantom Paddle", 2, 20000, "Make a giant Phantom Paddle"));
            achieveGoals.Add(new AchieveGoal("They've Learned to Reproduce!", "Receive a Slot Machine from a Slot Machine", 1, 10000, "Receive a Slot Machine\nfrom a Slot Machine"));
            achieveGoals.Add(new AchieveGoal("Fat Stacks o' CASH!", "Rake in 100 points from Money Balls", 3, 30000, 100, "Rake in 100 points from\nMoney Balls"));
            achieveGoals.Add(new AchieveGoal("Not Today, Punk", "Have a Divine Wind blow back 4 balls", 2, 20000, "Have a Divine Wind blow back\n4 balls"));
            achieveGoals.Add(new AchieveGoal("Buzz Killington", "Purge at least 3 Powerups", 2, 20000, "Purge at least 3 Powerups"));
            achieveGoals.Add(new AchieveGoal("The Castrator", "Purge at least 4 balls", 2, 20000, "Purge at least 4 balls"));
            achieveGoals.Add(new AchieveGoal("It's More Like \"Borrowing\"", "Thief something from 3 opponents at once", 2, 20000, "Thief something from 3\nopponents at once"));
            achieveGoals.Add(new AchieveGoal("Yo Dawg, I Heard You Like Randomizer", "Generate a Randomizer from a Randomizer", 1, 10000, "Generate a Randomizer from\na Randomizer"));
        }

        #endregion
        #region Save methods

        /// <summary>
        /// Writes savedata as XML to Utility.SAVEFILE inside Utility.CONTAINER. It needs a
        /// connected storage device and at least one signed-in gamer; each path sets
        /// Utility.message to its outcome.
        /// </summary>
        public static void Save(GameOptions savedata)
        {
                if (Utility.storageDevice != null && Utility.storageDevice.IsConnected)
                {
                    if (Gamer.SignedInGamers.Count > 0)
                    {
                        StorageContainer container = null;
                        try
                        {
                            IAsyncResult async = Utility.storageDevice.BeginOpenContainer(Utility.CONTAINER, null, null);
                            // Blocks until the container opens, so the caller's thread waits here;
                            // EndOpenContainer then returns the opened container.
                            async.AsyncWaitHandle.WaitOne();
                            container = Utility.storageDevice.EndOpenContainer(async);

                            async.AsyncWaitHandle.Close();

                            // Any old file is deleted first, so the save replaces the whole file
                            // rather than writing over part of it.
                            if (container.FileExists(Utility.SAVEFILE))
                                container.DeleteFile(Utility.SAVEFILE);

                            Stream stream = container.CreateFile(Utility.SAVEFILE);

                            // AchieveGoal is passed as an extra known type so that the entries in
                            // achieveGoals can be serialized with the rest of the object.
                            Type[] types = { typeof(AchieveGoal) };
                            XmlSerializer serializer = new XmlSerializer(savedata.GetType(), types);

                            // XmlSerializer writes the public fields and the public read/write
                            // properties, so the private volume fields reach the file through
                            // Sfxvol, Musvol and Voicevol.
                            serializer.Serialize(stream, savedata);
                            stream.Close();
                            stream.Dispose();
                            // Success clears any earlier status message.
                            Utility.message = "";
                        }
                        catch
                        {
                            // Any failure while opening, deleting, creating or writing ends in
                            // this message. The finally block still releases the container.
                            Utility.message = "Error:  could not save to file.";
                            return;
                        }
                        finally
                        {
                            if (container != null)
                                container.Dispose();
                        }
                    }
                    else
                    {
                        Utility.message = "Error:  Profile must be signed in to LIVE in order to save.";
                        return;
                    }
                }
                else
                {
                    Utility.message = "Warning:  Storage device not selected/connected.  Game cannot save.";
                }
            return;
        }

        #endregion
        #region Load methods

        /// <summary>
        /// Builds a default object with achievement goals, then replaces it with the deserialized
        /// save when the file exists. On every failure path the default object is returned, and
        /// Utility.message explains why.
        /// </summary>
        public static GameOptions Load()
        {
            GameOptions loaded = new GameOptions();
            // Done before reading, so a missing file, an absent device or a read error still
            // leaves achieveGoals populated rather than null.
            loaded.setAchieveGoals();

                if (Utility.storageDevice != null && Utility.storageDevice.IsConnected)
                {
                    if (Gamer.SignedInGamers.Count > 0)
                    {
                        StorageContainer container = null;
                        Stream stream2 = null;
                        try
                        {
                            IAsyncResult async = Utility.storageDevice.BeginOpenContainer(Utility.CONTAINER, null, null);
                            async.AsyncWaitHandle.WaitOne();
                            container = Utility.storageDevice.EndOpenContainer(async);
                            async.AsyncWaitHandle.Close();
                            // With no save file the default object is returned and Utility.message
                            // is not changed on this path.
                            if (container.FileExists(Utility.SAVEFILE))
                            {
                                stream2 = container.OpenFile(Utility.SAVEFILE, FileMode.Open);

                                Type[] types = { typeof(AchieveGoal) };
                                XmlSerializer serializer = new XmlSerializer(loaded.GetType(), types);

                                // Deserializing constructs a new GameOptions through the
                                // parameterless constructor, then fills it from the file. Saved
                                // values override the defaults, and the Musvol setter applies the
                                // loaded music volume.
                                loaded = (GameOptions)serializer.Deserialize(stream2);
                                Utility.message = "";
                            }
                        }
                        catch
                        {
                            // If deserialization throws, loaded still refers to the default object
                            // created above, so the caller always gets a usable object.
                            Utility.message = "Error:  could not read from file.";
                        }
                        finally
                        {
                            // The stream is disposed before the container it was opened from.
                            if (stream2 != null)
                                stream2.Dispose();
                            if (container != null)
                                container.Dispose();
                        }
                    }
                    else
                    {
                        Utility.message = "Error:  Profile must be signed in to LIVE in order to load.";
                    }
                }
                else
                {
                    Utility.message = "Warning:  Storage device not selected/connected.  Cannot load from file.";
                }

            return loaded;
        }

        #endregion

        /// <summary>
        /// Deletes the save file from the storage container, if it exists, and reports the outcome
        /// through Utility.message; the options held in memory are not touched.
        /// </summary>
        public static void ClearSavedData()
        {
            StorageContainer container = null;
            try
            {
                // Unlike Save and Load, this does not check for a connected device or a signed-in
                // gamer, so any failure, including a missing device, lands in the catch below.
                IAsyncResult async = Utility.storageDevice.BeginOpenContainer(Utility.CONTAINER, null, null);
                async.AsyncWaitHandle.WaitOne();
                container = Utility.storageDevice.EndOpenContainer(async);
                async.AsyncWaitHandle.Close();
                    
                if (container.FileExists(Utility.SAVEFILE))
                    container.DeleteFile(Utility.SAVEFILE);

                Utility.message = "";
            }
            catch
            {
                Utility.message = "Error:  Game data could not be deleted.";
            }
            finally
            {
                if (container != null)
                    container.Dispose();
            }
        }
    }
}
