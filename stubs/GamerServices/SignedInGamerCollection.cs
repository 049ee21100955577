// Stand-in for XNA's Gamer Services (Xbox LIVE): the signed-in gamers by controller.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Holds the one signed-in gamer, at PlayerIndex.One.
    /// </summary>
    public class SignedInGamerCollection
    {
        private SignedInGamer m_pGamer;

        internal SignedInGamerCollection(SignedInGamer pGamer)
        {
            m_pGamer = pGamer;
        }

        public int Count
        {
            get { return 1; }
        }

        /// <summary>
        /// The gamer at PlayerIndex.One; null for any other index.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                if (index == PlayerIndex.One)
                {
                    return m_pGamer;
                }
                return null;
            }
        }
    }
}
