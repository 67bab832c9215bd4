// Stand-in for the Xbox LIVE store and sign-in (Microsoft.Xna.Framework.GamerServices), which MonoGame
// lacks. It reaches no store: the game stays unpaid, in trial mode.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True, the game unpaid; only a test's own call may set it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// No store can be reached here: it throws and buys nothing.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The store cannot be reached.");
        }
    }
}
