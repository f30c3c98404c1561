/*
 * Stand-in for the host service's add-in environment, which is not on these machines. It only
 * records whether the add-in has asked to be kept alive, so the example and tests can read it.
 */
namespace Lenovo.VantageService.Utilities.Addin
{
    public static class AddinEnvironment
    {
        private static volatile bool m_bIsKeepAliveRequested;

        public static bool IsKeepAliveRequested { get => m_bIsKeepAliveRequested; }

        public static void RequestKeepAlive()
        {
            m_bIsKeepAliveRequested = true;
        }

        public static void CancelKeepAlive()
        {
            m_bIsKeepAliveRequested = false;
        }
    }
}
