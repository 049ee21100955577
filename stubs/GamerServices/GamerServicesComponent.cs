// Stand-in for XNA's Gamer Services (Xbox LIVE): the component that hands finished calls to the game.
using System;
using System.Collections.Concurrent;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The game adds it to its components; each update it runs the callbacks of the calls that
    /// finished on other threads, so they reach the game on its own thread, after the call that
    /// started them has returned.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        private static ConcurrentQueue<Action> g_pFinished = new ConcurrentQueue<Action>();

        public GamerServicesComponent(Game game) : base(game)
        {
        }

        internal static void enqueue(Action pCallback)
        {
            g_pFinished.Enqueue(pCallback);
        }

        public override void Update(GameTime gameTime)
        {
            Action pCallback;
            while (g_pFinished.TryDequeue(out pCallback))
            {
                pCallback();
            }
        }
    }
}
