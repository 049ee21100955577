// Stand-in for XNA's Gamer Services (Xbox LIVE): which leaderboard.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum LeaderboardKey
    {
        BestScoreLifeTime,
    }
}
