using System.Threading.Tasks;
using AngleSharp;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Tests
{
    public class PortalTests
    {
        static readonly IProgress<ProgressRecord> Progress = new Progress<ProgressRecord>(_ => { });
        static readonly CancellationToken None = CancellationToken.None;

        public PortalTests() => TestEnvironment.StartPortal();

        static IBrowsingContext OldPortal() => BrowsingContext.New(Configuration.Default.WithDefaultLoader().WithDefaultCookies());

        [Fact]
        public async Task NewPortalLogsInWithOtpAndDownloadsOwnPolicy()
        {
            using (var login = new LoginV3())
            using (var download = new NewPolicyDownloadNewPortal())
            {
                var r = await login.LoginAsync("AG0123456K", "New@Pass1", None, Progress);
                var otp = await login.SubmitOtpAsync("AG0123456K", r.IdamId, r.OtpReference, "246810", None, Progress);
                var p = await download.Download("851234567", otp.Accesstoken, None, Progress);
                Assert.Equal(("Anil Deshpande", "814", 20, Mode.Yly, 26350m, new DateTime(2025, 3, 28), PolicyStatus.Inforce),
                    (p.HolderName, p.PlanNo, p.Term, p.Mode, p.Premium, p.Fup, p.Status));
            }
        }

        [Fact]
        public async Task WrongPasswordIsRefusedByBothPortals()
        {
            using (var login = new LoginV3())
            {
                var e = await Assert.ThrowsAsync<InvalidUsernamePasswordException>(() => login.LoginAsync("AG0123456K", "New@Pass2", None, Progress));
                Assert.Equal("Invalid User ID or Password", e.Message);
            }
            Assert.False(await Login.LoginToPortal(OldPortal(), "0123456K", "Old@Pass2", Progress));
        }
    }
}
