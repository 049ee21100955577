// Stand-in for XNA's Gamer Services (Xbox LIVE): the Guide, with the on-screen keyboard, trial answer and marketplace.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system UI of the phone. The keyboard reads one line typed on the console the game was
    /// started from; the licence answers trial (unpaid) for the whole run.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True (unpaid) for the whole run. Only the test assembly's own call may set it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// Prints the title and description on the console and reads one line on a background
        /// thread, so the game loop keeps running. Once the line (or the end of input) arrives,
        /// GamerServicesComponent runs the callback on the game's thread.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(state);

            Thread pThread = new Thread(delegate()
            {
                Console.WriteLine(title);
                Console.WriteLine(description);
                // ReadLine gives null when the console input is closed; that is a cancelled entry.
                string sText = Console.In.ReadLine();
                GamerServicesComponent.enqueue(delegate() { pResult.complete(sText, false, callback); });
            });
            pThread.IsBackground = true;
            pThread.Start();

            return pResult;
        }

        /// <summary>
        /// The line typed, or null when the input was closed.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GamerServicesAsyncResult)result).end();
        }

        /// <summary>
        /// There is no store here: nothing is bought and the trial answer stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The one gamer is always signed in, so there is nothing to show.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }
}
