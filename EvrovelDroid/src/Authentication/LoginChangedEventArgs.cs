/*
 * Carries the Firebase user from a sign-in change to listeners, exposing only its Uid and Email,
 * both null after sign-out.
 */
using System;
using Firebase.Auth;

namespace Evrovel.Droid.Authentication
{
    public class LoginChangedEventArgs : EventArgs
    {
        private readonly FirebaseUser _user;

        public LoginChangedEventArgs(FirebaseUser user)
        {
            _user = user;
        }

        public string UserID => _user?.Uid;
        public string Email => _user?.Email;
    }
}
