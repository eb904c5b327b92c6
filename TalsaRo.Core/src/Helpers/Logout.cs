using System.Threading.Tasks;
using AngleSharp;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Ends the old portal's session of the browsing context.
    /// </summary>
    public static class Logout
    {
        public static readonly string LOGOUT_URL = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/portlets/util/logout.do");

        public static async Task LogoutNormalAsync(IBrowsingContext context)
        {
            await context.OpenAsync(LOGOUT_URL);
        }
    }
}
