// Stand-in for XNA's Gamer Services (Xbox LIVE): what a gamer's profile allows.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The profile has no parental limits: user-created content is allowed from everyone.
    /// </summary>
    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public GamerPrivilegeSetting AllowUserCreatedContent
        {
            get { return GamerPrivilegeSetting.Everyone; }
        }
    }
}
