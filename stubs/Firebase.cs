// Stand-in for the Firebase SDK (app, anonymous auth, messaging): local users and tokens, the
// state and ID-token events, no service behind it. Written from what src/ calls; it is not
// Firebase's code.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class AppOptions
    {
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public string ProjectId { get; set; }
    }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public sealed class FirebaseApp
    {
        static Dictionary<string, FirebaseApp> Apps = new Dictionary<string, FirebaseApp>();
        public string Name { get; private set; }

        public static FirebaseApp DefaultInstance => Create(new AppOptions(), "__FIRAPP_DEFAULT");

        public static FirebaseApp Create(AppOptions options, string name)
        {
            if (!Apps.TryGetValue(name, out var app)) Apps[name] = app = new FirebaseApp { Name = name };
            return app;
        }

        /// <summary>
        /// Always reports Available at once, unlike Firebase, which checks the device's Google Play
        /// services on Android, may try to fix them, and can report other statuses.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Auth
{
    public enum AuthError { None = 0, Failure = 1 }

    public interface IUserInfo
    {
        string DisplayName { get; }
        string Email { get; }
        Uri PhotoUrl { get; }
        string ProviderId { get; }
        string UserId { get; }
    }

    public sealed class FirebaseUser : IUserInfo
    {
        readonly FirebaseAuth _auth;
        string _token;
        internal FirebaseUser(FirebaseAuth auth) { _auth = auth; UserId = Guid.NewGuid().ToString("N"); NewToken(); }

        public string DisplayName => "";
        public string Email => "";
        public Uri PhotoUrl => null;
        public string ProviderId => "firebase";
        public string UserId { get; }
        public bool IsAnonymous => true;
        public bool IsEmailVerified => false;
        public string PhoneNumber => "";
        public IEnumerable<IUserInfo> ProviderData => new IUserInfo[0];

        void NewToken() => _token = "local." + UserId + "." + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The token is a local string, not a signed token from a service; without forceRefresh the
        /// same one comes back every time, as nothing expires here.
        /// </summary>
        public Task<string> TokenAsync(bool forceRefresh)
        {
            if (forceRefresh) { NewToken(); _auth.RaiseIdToken(); }
            return Task.FromResult(_token);
        }

        /// <summary>
        /// Does nothing here; Firebase reloads the user's profile from its server.
        /// </summary>
        public Task ReloadAsync() => Task.CompletedTask;
    }

    public sealed class UserMetadata
    {
        public ulong CreationTimestamp { get; internal set; }
        public ulong LastSignInTimestamp { get; internal set; }
    }

    public sealed class AdditionalUserInfo
    {
        public string UserName { get; internal set; }
        public string ProviderId { get; internal set; }
        public IDictionary<string, object> Profile { get; internal set; } = new Dictionary<string, object>();
    }

    public sealed class SignInResult
    {
        public FirebaseUser User { get; internal set; }
        public UserMetadata Meta { get; internal set; }
        public AdditionalUserInfo Info { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        static Dictionary<string, FirebaseAuth> ByApp = new Dictionary<string, FirebaseAuth>();

        public FirebaseApp App { get; private set; }
        public FirebaseUser CurrentUser { get; private set; }
        public event EventHandler StateChanged;
        public event EventHandler IdTokenChanged;

        public static FirebaseAuth DefaultInstance => GetAuth(FirebaseApp.DefaultInstance);

        public static FirebaseAuth GetAuth(FirebaseApp app)
        {
            if (!ByApp.TryGetValue(app.Name, out var auth)) ByApp[app.Name] = auth = new FirebaseAuth { App = app };
            return auth;
        }

        internal void RaiseIdToken() => IdTokenChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Makes an anonymous user, or keeps the signed-in one, and raises both events.</summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            if (CurrentUser == null)
            {
                CurrentUser = new FirebaseUser(this);
                StateChanged?.Invoke(this, EventArgs.Empty);
                RaiseIdToken();
            }
            return Task.FromResult(CurrentUser);
        }

        public void SignOut()
        {
            if (CurrentUser == null) return;
            CurrentUser = null;
            StateChanged?.Invoke(this, EventArgs.Empty);
            RaiseIdToken();
        }
    }
}

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static string _token;
        /// <summary>The device's push token, made once.</summary>
        public static Task<string> GetTokenAsync() => Task.FromResult(_token ??= "push-" + Guid.NewGuid().ToString("N"));
    }
}
