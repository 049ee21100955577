/*
 * Defines error codes, numbered upward from 20, for marketplace, leaderboard, achievement, score
 * and server-parameter failures.
 */
namespace Implode
{
	public class UnknownExceptionType
	{
		public UnknownExceptionType()
		{
		}

		public enum eUnknownError
		{
			ERROR_SHOWING_MARKETPLACE = 20,
			ERROR_GETTING_LEADERBOARDS,
			ERROR_GETTING_ACHIEVEMENTS,
			ERROR_SUBMITTING_SCORE,
			ERROR_SERVER_PARAMS_INVALID
		};
	}
}
