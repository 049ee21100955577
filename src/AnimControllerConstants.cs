/*
 * Names seven animation controller slots as consecutive short constants from 0 to 6, so each bomb
 * and explosion controller has its own index.
 */
using Microsoft.Xna.Framework;

namespace Implode
{
    class AnimControllerConstants
    {
        public const short ANIMCONTROLLER_BOMBANIMATIONS = 0;
        public const short ANIMCONTROLLER_BOMBBLAST = 1;
        public const short ANIMCONTROLLER_DIRBOMBS = 2;
        public const short ANIMCONTROLLER_DIREXPLOSION = 3;
        public const short ANIMCONTROLLER_DELAYBOMBS = 4;
        public const short ANIMCONTROLLER_U6_BHBOMB = 5;
        public const short ANIMCONTROLLER_U6_BHEXPLOSION = 6;
    }
}
