/*
 * Defines general AI message kinds as an enum nested in a class. DEATH is fixed at 1 and each
 * later member counts up by one, so inserting a member renumbers every member after it.
 */
namespace Implode
{
    public class itlAiMessageTypes
    {
        public enum General
        {
            DEATH = 1,
            DAMAGE,
            SIGHT,
            MOVE_LEFT,
            MOVE_LEFT_INPUT,
            MOVE_RIGHT,
            MOVE_RIGHT_INPUT,
            MOVE_TO_REGION,
            STOP,
            STOP_INPUT,
            STOP_IN_PLACE,
            PLAY_ANIMATION,
            DEFAULT_ANIMATION,
            JUMP,
            JUMP_OFF,
            ATTACK,
            DISABLE_INPUT,
            ENABLE_INPUT,
            ACTIVATE,
            DEACTIVATE,
            VISIBLE,
            INVISIBLE,
            TOGGLE_VISIBLE,
            SET_ALPHA,
            FADE_ALPHA,
            HEAL,
        };
    };
}
