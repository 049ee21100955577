// Stand-in for XNA's Gamer Services (Xbox LIVE): a gamer profile and the list of signed-in gamers.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile known by its gamertag. One gamer, "Player", is signed in for the whole run.
    /// </summary>
    public abstract class Gamer
    {
        private static SignedInGamerCollection g_pSignedInGamers = new SignedInGamerCollection(new SignedInGamer("Player"));

        private string m_sGamertag;

        internal Gamer(string sGamertag)
        {
            m_sGamertag = sGamertag;
        }

        public string Gamertag
        {
            get { return m_sGamertag; }
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return g_pSignedInGamers; }
        }
    }
}
