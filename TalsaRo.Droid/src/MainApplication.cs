using Android.App;

namespace TalsaRo.Droid
{
    /// <summary>
    /// The application: runs the setup once, before the first screen.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public override void OnCreate()
        {
            base.OnCreate();
            new Setup().Initialize();
        }
    }
}
