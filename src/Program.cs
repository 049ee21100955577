/*
 * Entry point: creates the phone app, runs it, and disposes it when Run returns.
 */
namespace Implode
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (MainPhoneApp pApp = new MainPhoneApp())
            {
                pApp.Run();
            }
        }
    }
}
