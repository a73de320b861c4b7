/*
 * Drives the real Game frame by frame for xUnit tests. Pads attaches and presses SDL2 virtual
 * joysticks through P/Invoke. Harness resets the game's static flags, points saved data at a
 * per-process temp folder, and steps the game by pumping SDL events and then calling RunOneFrame.
 * Private Game fields are read by reflection to report the state, options and world. The assembly
 * attribute turns off parallel runs because the joysticks, static flags and save folder are shared
 * by every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GravityPong.Tests
{
    /// <summary>
    /// SDL2 virtual game controllers, which MonoGame reads as real gamepads.
    /// </summary>
    public static class Pads
    {
        /// <summary>
        /// The SDL2 shared library name used on Linux, which every import below binds to.
        /// </summary>
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int index);
        [DllImport(SDL)] static extern int SDL_NumJoysticks();
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern void SDL_JoystickUpdate();

        /// <summary>
        /// Button indexes on the virtual joystick. Attach creates 15 buttons, so 0 to 14 are valid.
        /// </summary>
        public const int A = 0, B = 1, Y = 3, Back = 4, Start = 6, LB = 9, RB = 10, Up = 11, Down = 12, Left = 13, Right = 14;
        /// <summary>
        /// Stick uses an X axis index and the one after it for Y. Attach creates 6 axes.
        /// </summary>
        public const int LeftX = 0, RightX = 2, LeftTrigger = 4, RightTrigger = 5;

        public static IntPtr Attach()
        {
            // Attaches a joystick of SDL's game-controller type (1) with 6 axes, 15 buttons and no
            // hats, then opens it by the device index that the attach call returns.
            return SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
        }

        public static void DetachAll()
        {
            // Goes from the highest index down, so detaching one device does not shift the indexes
            // still to be visited.
            for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                SDL_JoystickDetachVirtual(i);
        }

        public static void Set(IntPtr pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(pad, button, (byte)(down ? 1 : 0));
            // Updating the joystick after each change lets the next frame read the new state.
            SDL_JoystickUpdate();
        }

        public static void Axis(IntPtr pad, int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(pad, axis, value);
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Stick axes as SDL has them: positive Y points down the screen.
        /// </summary>
        public static void Stick(IntPtr pad, int axisX, Vector2 value)
        {
            // Each component is clamped to -1..1 and scaled to a short. For example, 0.5 gives
            // 16383 and -1 gives -32767.
            SDL_JoystickSetVirtualAxis(pad, axisX, (short)(MathHelper.Clamp(value.X, -1, 1) * 32767));
            SDL_JoystickSetVirtualAxis(pad, axisX + 1, (short)(MathHelper.Clamp(value.Y, -1, 1) * 32767));
            SDL_JoystickUpdate();
        }
    }

    /// <summary>
    /// Runs the real Game one frame at a time, as its own loop would, with virtual gamepads, and
    /// keeps the storage stand-in in a fresh folder.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// One folder per test process, so runs in separate processes do not share saved data.
        /// </summary>
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        public readonly Game Game;
        public readonly List<IntPtr> Pads = new List<IntPtr>();
        readonly object platform;
        readonly MethodInfo pumpEvents;

        public Harness(int pads = 1, bool start = true, bool keepSave = false, int settle = 15)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // keepSave lets a test start a new Game on the previous Game's saved data.
            if (!keepSave && Directory.Exists(DataHome))
                Directory.Delete(DataHome, true);
            // These static fields outlive each Game, so they are reset before a new Game is made,
            // in case an earlier test changed them.
            Guide.SimulateTrialMode = true;
            Control.DEMO = true;
            Control.WINDOWS = false;
            Utility.storageDevice = null;
            Utility.message = "";

            Game = new Game();
            // RunOneFrame does not read SDL events, so the private event pump of MonoGame's
            // platform object is found by reflection and called before each frame.
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", Any).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", Any);
            // One frame runs before the pads are attached, then settle frames give the game time
            // to see the connections.
            Frame();
            for (int i = 0; i < pads; i++)
                Pads.Add(GravityPong.Tests.Pads.Attach());
            Frames(settle);
            if (start)
            {
                // Start on pad 0 leaves the opening screen, and the constructor waits until the
                // title is showing.
                Press(0, GravityPong.Tests.Pads.Start);
                Until(() => State == "TITLE");
            }
        }

        public void Frame()
        {
            pumpEvents.Invoke(platform, null);
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given number of frames.
        /// </summary>
        public void Until(Func<bool> condition, int frames = 600)
        {
            // The condition is checked before each frame, so no frame runs if it already holds.
            for (int i = 0; i < frames && !condition(); i++)
                Frame();
            Assert.True(condition(), "condition not reached in " + frames + " frames");
        }

        /// <summary>
        /// Holds the button for one frame and releases it on the next, so each press costs two
        /// frames.
        /// </summary>
        public void Press(int pad, int button)
        {
            GravityPong.Tests.Pads.Set(Pads[pad], button, true);
            Frame();
            GravityPong.Tests.Pads.Set(Pads[pad], button, false);
            Frame();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Game).GetField(field, Any).GetValue(Game);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Any).GetValue(owner);
        }

        public string State { get { return Get<object>("gamestate").ToString(); } }
        /// <summary>
        /// Reads the platform's private exit counter; any positive value means the game is exiting.
        /// </summary>
        public bool Exiting { get { return Get<int>(platform, "_isExiting") > 0; } }
        public GameOptions Options { get { return Get<GameOptions>("options"); } }
        public GameWorld World { get { return Get<GameWorld>("world"); } }

        /// <summary>
        /// From the title, picks the menu entry at the given index with pad 0's A.
        /// </summary>
        public void Pick(int entry)
        {
            // Each Down press moves one entry and costs two frames, until the game's selected
            // index equals the entry.
            while (Get<int>("selected") != entry)
                Press(0, GravityPong.Tests.Pads.Down);
            Press(0, GravityPong.Tests.Pads.A);
        }

        /// <summary>
        /// Starts a match of the given title entry with every pad joined, and runs it until play
        /// begins.
        /// </summary>
        public GameWorld StartMatch(int entry)
        {
            Pick(entry);
            // Pad 0 has already joined by picking the entry. Every other pad joins with A before
            // pad 0's Start begins the match.
            for (int i = 1; i < Pads.Count; i++)
                Press(i, GravityPong.Tests.Pads.A);
            Press(0, GravityPong.Tests.Pads.Start);
            Assert.Equal("INGAME", State);
            Until(() => World.state == WorldState.PLAYING && World.Balls.Count > 0);
            return World;
        }

        public void Dispose()
        {
            // Detaching all joysticks leaves the next test starting with none.
            Game.Dispose();
            GravityPong.Tests.Pads.DetachAll();
        }
    }
}
