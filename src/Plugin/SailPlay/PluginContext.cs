using Resto.Front.Api;

namespace SailPlay
{
    public static class PluginContext
    {
        /// <summary>
        /// Лог iikoFront для кода SailPlay.
        /// </summary>
        public static ILog Log { get; private set; }

        /// <summary>
        /// Copies the host log once. Calling it again picks up a newly set host log.
        /// </summary>
        public static void Initialize()
        {
            Log = Resto.Front.Api.PluginContext.Log;
        }
    }
}
