/*
 * An Android service registered for Firebase instance-ID token refresh events; on refresh it reads
 * the new token and only logs that one arrived, without storing or sending it.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;

namespace TalsaRo.Droid.Helpers
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseService : FirebaseInstanceIdService
    {
        const string TAG = "FIREBASE_SERVICE";
        public override async void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed Token received");
        }
    }
}
