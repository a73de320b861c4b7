/*
 * Global registry for music and sound effects held in static fields, plus thin wrappers over
 * MediaPlayer. Initialize must run before collect, troll or gameSongs are used, since it creates
 * those collections and resets the instance counter that each SoundSet adds to. The individual
 * SoundSet fields are not assigned here. allSFX gathers them into a new list on each access, so
 * PauseAll, ResumeAll and StopAll can walk every registered effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
namespace GravityPong
{
    public class SoundHandler
    {
        public static Song titleMusic;
        public static Song altTitleMusic;
        /// <summary>
        /// Order matters: getIndexOf returns positions in this list, and indexAsString names those
        /// positions.
        /// </summary>
        public static List<Song> gameSongs;

        public static SoundSet select;
        public static SoundSet bounce;
        public static SoundSet passthrough;
        public static SoundSet zap;
        public static SoundSet capture;
        public static SoundSet chill;
        public static SoundSet cash;
        public static SoundSet flash;
        public static SoundSet buzz;
        public static SoundSet rewind;
        public static SoundSet rocket;
        public static SoundSet good;
        public static SoundSet bad;

        public static SoundSet five;
        public static SoundSet four;
        public static SoundSet three;
        public static SoundSet two;
        public static SoundSet one;
        public static SoundSet gameover;

        public static Dictionary<string, SoundSet> collect;
        public static Dictionary<string, SoundSet> troll;

        /// <summary>
        /// Running total of SoundEffectInstances created; each SoundSet constructor adds its pool
        /// size.
        /// </summary>
        public static int instances = 0;

        private static bool muted;
        /// <summary>
        /// Only MediaPlayer music is muted through this; SoundSet playback is not affected here.
        /// </summary>
        public static bool Muted
        {
            get { return muted; }
            set
            {
                muted = value;
                MediaPlayer.IsMuted = muted;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so each of PauseAll, ResumeAll and StopAll allocates a fresh
        /// list.
        /// </summary>
        public static List<SoundSet> allSFX
        {
            get
            {
                List<SoundSet> all = new List<SoundSet>();
                all.Add(select);
                all.Add(bounce);
                all.Add(passthrough);
                all.Add(zap);
                all.Add(capture);
                all.Add(chill);
                all.Add(cash);
                all.Add(flash);
                all.Add(buzz);
                all.Add(rewind);
                all.Add(rocket);
                all.Add(good);
                all.Add(bad);
                all.Add(five);
                all.Add(four);
                all.Add(three);
                all.Add(two);
                all.Add(one);
                all.Add(gameover);
                foreach (SoundSet d in collect.Values)
                {
                    all.Add(d);
                }
                foreach (SoundSet d in troll.Values)
                {
                    all.Add(d);
                }
                return all;
            }
        }

        /// <summary>
        /// Replaces the dictionaries and song list, dropping earlier entries, and sets the muted
        /// field directly, so MediaPlayer.IsMuted is left as it was.
        /// </summary>
        public static void Initialize()
        {
            instances = 0;
            collect = new Dictionary<string, SoundSet>();
            troll = new Dictionary<string, SoundSet>();
            gameSongs = new List<Song>();
            muted = false;
        }
        public static void setVolume(float vol)
        {
            // GameHasControl is false while the user's own music is playing, so this and the other
            // MediaPlayer wrappers do nothing then.
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Volume = vol;
            }
        }
        /// <summary>
        /// A null song is ignored; otherwise the song starts and then loops.
        /// </summary>
        public static void Play(Song song)
        {
            if (MediaPlayer.GameHasControl && song != null)
            {
                MediaPlayer.Play(song);
                MediaPlayer.IsRepeating = true;
            }
        }
        public static void Pause()
        {
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Pause();
            }
        }
        public static void Stop()
        {
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }
        }
        public static void PauseAll()
        {
            foreach (SoundSet sfx in allSFX)
            {
                sfx.Pause();
            }
        }
        public static void ResumeAll()
        {
            foreach (SoundSet sfx in allSFX)
            {
                sfx.Resume();
            }
        }
        public static void StopAll()
        {
            foreach (SoundSet sfx in allSFX)
            {
                sfx.Stop();
            }
        }
        public static void Play(SoundSet effect, float volume, float pitch, float pan)
        {
            effect.Play(volume, pitch, pan);
        }
        /// <summary>
        /// Zero pitch and pan mean unshifted pitch and centred stereo position.
        /// </summary>
        public static void Play(SoundSet effect, float volume)
        {
            Play(effect, volume, 0.0f, 0.0f);
        }
        /// <summary>
        /// Returns -1 for a song not in gameSongs, which indexAsString turns into an empty string.
        /// </summary>
        public static int getIndexOf(Song song)
        {
            return gameSongs.IndexOf(song);
        }
        /// <summary>
        /// Maps positions 0 to 11 to display names; any other index gives an empty string.
        /// </summary>
        public static string indexAsString(int index)
        {
            switch (index)
            {
                case 0:
                    return "Cavern";
                case 1:
                    return "Arena";
                case 2:
                    return "Wrench";
                case 3:
                    return "Lemon Labrynth";
                case 4:
                    return "Coral Cavern";
                case 5:
                    return "Plastic Paradigms";
                case 6:
                    return "Turquiose Tundra";
                case 7:
                    return "Acid Pit";
                case 8:
                    return "Ominous";
                case 9:
                    return "Electric Elevation";
                case 10:
                    return "Fungula";
                case 11:
                    return "Hydraulic Starship";
                default:
                    return "";
            }
        }
    }
}
