/*
 * Declares game and request identifiers and an install-tracking call that needs no instance, since
 * the constructor is private. Both reqInstallTracking overloads return true; the two-argument one
 * passes version 0 on to the three-argument one, which does nothing else.
 */
using System;

namespace ELVEVIO
{
	public class elvevioGameTracker
	{
		private elvevioGameTracker()
		{
		}

		public static Boolean reqInstallTracking(eTeltevelGameID eGameID, Boolean bIsLiteVersion)
		{
			return reqInstallTracking(eGameID, bIsLiteVersion, 0);
		}

		public static Boolean reqInstallTracking(eTeltevelGameID eGameID, Boolean bIsLiteVersion, int iVersion)
		{
			return true;
		}

		public enum eGameTrackerReq
		{
			ELVEVIO_GT_REQ_NONE = -1,
			ELVEVIO_GT_REQ_INSTALL_REG,
			ELVEVIO_GT_REQ_GAME_LIMIT_GET,
			ELVEVIO_GT_REQ_GAME_LIMIT_DEC
		} ;

		public enum eTeltevelGameID
		{
			ELVEVIO_GAMEID_ZOMBIEATTACK,
			ELVEVIO_GAMEID_TOYBOTDIARIES_1,
			ELVEVIO_GAMEID_TOYBOTDIARIES_2,
			ELVEVIO_GAMEID_TOYBOTDIARIES_3,
			ELVEVIO_GAMEID_FREEBALLIN,
			ELVEVIO_GAMEID_STARHOGS,
			ELVEVIO_GAMEID_ADD,
			ELVEVIO_GAMEID_PLUMMET,
			ELVEVIO_GAMEID_IMPLODE = 13,
			ELVEVIO_GAMEID_IMPLODENATURE = 15,
		} ;
	}
}
