// Stand-in for XNA's Gamer Services (Xbox LIVE): the "title update required" error.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Callers catch it around Live calls. The stand-in never throws it: there is no title update
    /// service here.
    /// </summary>
    public class GameUpdateRequiredException : Exception
    {
    }
}
