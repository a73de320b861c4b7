// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Guide and gamer profiles), which
// MonoGame does not have. There is no Guide overlay or LIVE service here: one local profile signs
// in on PlayerIndex.One, and the trial check stays on unless a test turns it off.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// Only a test's own call sets this to false; nothing in the program does.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One));
        }
    }

    public class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive
        {
            get { return true; }
        }
    }

    public class SignedInGamerCollection
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public int Count
        {
            get { return gamers.Count; }
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        internal void Add(SignedInGamer gamer)
        {
            gamers.Add(gamer);
        }
    }
}
