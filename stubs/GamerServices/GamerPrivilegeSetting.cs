// Stand-in for XNA's Gamer Services (Xbox LIVE): how far a privilege reaches.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPrivilegeSetting
    {
        Everyone,
        FriendsOnly,
    }
}
