using System.Globalization;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Tests
{
    /// <summary>The app started as the example starts it, on a fresh install (TestEnvironment's HOME).</summary>
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void StartReachesTheHomeMenuWithTheDemosEntries()
        {
            FreshStart();
            var home = Assert.IsType<HomeViewModel>(ExampleApp.Current);
            Assert.Equal((ApplicationStatus.Demo, DateTime.Today), (Setting.Status, Setting.InstallationDate));
            Assert.True(home.ShowDemo);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 7, 1940, 1501, 8, 9, 10, 12, 13, 14, 11, 16 }, home.Items.Select(m => m.Id));
            Assert.Equal("Prospective Client", home.Items.Single(m => m.Id == MenuService.PROSPECTIVE_CLIENT).Title);
        }

        [Fact]
        public void ProspectiveClientRegisterOpensOnAFreshDataDbUpgradedToDbVer()
        {
            FreshStart();
            var version = Mvx.Resolve<ISettingRepository>().FindById(DataEntryType.Version);
            Assert.Equal(TalsaRoConst.DB_VER, decimal.Parse(version, CultureInfo.InvariantCulture));
            ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(MenuService.PROSPECTIVE_CLIENT));
            Assert.IsType<ProspectiveClientRegisterViewModel>(ExampleApp.Current);
        }
    }
}
