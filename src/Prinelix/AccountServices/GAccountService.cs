/*
 * Holds the process-wide account service, which starts as NoOnlineServices.Instance; Set replaces
 * it and returns the service just stored.
 */
namespace Prinelix.AccountServices
{
    public static class GAccountService
    {
        private static IAccountService m_service = NoOnlineServices.Instance;

        public static IAccountService Get()
        {
            return m_service;
        }
        public static IAccountService Set(IAccountService service)
        {
            return m_service = service;
        }
    }
}
