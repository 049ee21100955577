/*
 * Defines message codes numbered from 200 upward and receiver type codes starting at 1.
 */
namespace Implode
{
    public class dcMessageTypes
    {
        public enum General
        {
            DETACH = 200,
            ATTACH,
            COUNTDOWN,
            ORIENTATE,
            DETONATE,
        };

        public enum ReceiverTypes
        {
            RT_BOMB = 1,
        }
    };
}
