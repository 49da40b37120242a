/*
 * Forwards analytics events and user properties to Firebase Analytics, fetching the instance from
 * MainActivity.Instance on each call. The two shorter TrackEvent overloads funnel into the
 * dictionary overload, which copies each pair into an Android Bundle. The constructor subscribes
 * to the auth service's login-change event so the Firebase user ID and Email property follow
 * sign-in.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using Evrovel.Framework;
using Evrovel.Droid.Authentication;

using Xamarin.Forms;
using Android.OS;

namespace Evrovel.Droid
{
    public class AndroidAnalyticsService : IAnalyticsService
    {
        readonly AndroidAuth _identityService;

        public AndroidAnalyticsService(AndroidAuth identityService)
        {
            _identityService = identityService;
            _identityService.UserLoginChanged += OnUserLoginChanged;
        }

        public void TrackEvent(string eventId)
        {
            TrackEvent(eventId, null);
        }

        public void TrackEvent(string eventId, string paramName, string value)
        {
            // Wraps the single pair in a dictionary, so ("screen", "home") arrives as a one-entry
            // bundle.
            TrackEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        void OnUserLoginChanged(object sender, LoginChangedEventArgs e)
        {
            if (IsDebug)
                return;

            // A null user ID is passed as an empty string rather than null.
            FirebaseAnalytics.GetInstance(MainActivity.Instance).SetUserId(e.UserID ?? string.Empty);

            // With no email, no property call is made, so any earlier Email value is left as it
            // was.
            if (e.Email != null)
            {
                SetUserProperty("Email", e.Email);
            }
        }

        public void SetUserProperty(string propertyID, string value) {
            if (IsDebug)
                return;
            
            FirebaseAnalytics.GetInstance(MainActivity.Instance).SetUserProperty(propertyID, value);
        }

        public void TrackEvent(string eventId, IDictionary<string, string> parameters)
        {
            if (IsDebug)
                return;

            FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(MainActivity.Instance);

            // Null parameters log the event with no bundle instead of an empty one.
            if (parameters == null)
            {
                analytics.LogEvent(eventId, null);
                return;
            }
            Bundle bundle = new Bundle();
            foreach (var pair in parameters)
            {
                bundle.PutString(pair.Key, pair.Value);
            }
            analytics.LogEvent(eventId, bundle);
        }

        public bool IsDebug
        {
            get
            {
                // Hard-coded to false, so none of the IsDebug guards ever skip a call.
                return false;
            }
        }
    }
}
