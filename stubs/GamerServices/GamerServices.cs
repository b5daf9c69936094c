// Stand-in for Microsoft.Xna.Framework.GamerServices, which MonoGame does not have. It signs one
// local gamer in (PlayerIndex.One, not a guest, not signed in to Live) and has a store that
// answers unpaid: Guide.IsTrialMode stays true whatever SimulateTrialMode says, and
// ShowMarketplace buys nothing. Only the test assembly can switch it to paid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Itano.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        /// <summary>
        /// Signs the local gamer in on the first update of any component, once per process.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                SignedInGamer gamer = new SignedInGamer(PlayerIndex.One);
                Gamer.SignedInGamers.Add(gamer);
                SignedInGamer.RaiseSignedIn(gamer);
            }
        }
    }

    public static class Guide
    {
        public static bool SimulateTrialMode { get; set; }
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// The store answers unpaid.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public class Gamer
    {
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public class GamerProfile { }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return false; } }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(callback, asyncState, new GamerProfile());
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)((CompletedAsyncResult)result).Result;
        }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
