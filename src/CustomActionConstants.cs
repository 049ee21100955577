/*
 * Holds short codes for two custom actions, building hit and play game.
 */
namespace Implode
{
	class CustomActionConstants
	{
		public const short CUSTOMACTION_BUILDINGHIT = 1;
		public const short CUSTOMACTION_PLAYGAME = 2;
	}
}
