// Stand-in for Awesome.Iiko.ViewSession, which no registry here serves: the views it serves belong to iikoFront's UI, which does not run here.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
