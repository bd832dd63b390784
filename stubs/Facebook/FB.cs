// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service whose account comes from LUDO_FB_ACCOUNT.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        /// <summary>
        /// Only GET exists in this stub; the real enum also has POST and DELETE.
        /// </summary>
        GET,
    }

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    /// <summary>The signed-in user's token; CurrentAccessToken is set by a successful login.</summary>
    public class AccessToken
    {
        public string UserId { get; private set; }

        public static AccessToken CurrentAccessToken { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        internal static void SetCurrent(AccessToken token)
        {
            CurrentAccessToken = token;
        }
    }

    /// <summary>
    /// The SDK entry points the game calls. The signed-in account is the setting LUDO_FB_ACCOUNT
    /// (`id:Name`); unset or empty, login fails with an Error. Callbacks are called at once.
    /// </summary>
    public static class FB
    {
        // Name of the account that logged in, answered by "/me".
        static string userName;

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // No login dialog appears: the account comes from LUDO_FB_ACCOUNT, and the callback
            // runs before this method returns, where the real SDK answers later.
            string account = Environment.GetEnvironmentVariable("LUDO_FB_ACCOUNT");
            LoginResult result;
            int colon = string.IsNullOrEmpty(account) ? -1 : account.IndexOf(':');
            if (string.IsNullOrEmpty(account))
            {
                result = new LoginResult("No Facebook account is signed in (LUDO_FB_ACCOUNT is not set)", null);
            }
            else if (colon <= 0)
            {
                result = new LoginResult("LUDO_FB_ACCOUNT must be id:Name, got \"" + account + "\"", null);
            }
            else
            {
                userName = account.Substring(colon + 1);
                result = new LoginResult(null, new AccessToken(account.Substring(0, colon)));
            }
            AccessToken.SetCurrent(result.AccessToken);
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>Answers "/me..." with the signed-in account's id and name; other queries fail.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            GraphResult result;
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null)
            {
                result = new GraphResult("An active access token must be used to query information about the current user.", null);
            }
            else if (query != null && query.StartsWith("/me", StringComparison.Ordinal))
            {
                // Any query starting "/me" gets only id and name, whatever fields it names; the
                // real Graph API answers other paths and fields.
                var data = new Dictionary<string, object> { { "id", token.UserId }, { "name", userName } };
                result = new GraphResult(null, data);
            }
            else
            {
                result = new GraphResult("The sign-in stand-in answers only \"/me\", not \"" + query + "\"", null);
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; private set; }
        /// <summary>
        /// Always false in this stub; the real SDK reports true when the user closes the login
        /// dialog.
        /// </summary>
        public bool Cancelled { get { return false; } }
        public AccessToken AccessToken { get; private set; }

        public LoginResult(string error, AccessToken token)
        {
            Error = error;
            AccessToken = token;
        }
    }

    class GraphResult : IGraphResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }

        public GraphResult(string error, IDictionary<string, object> data)
        {
            Error = error;
            ResultDictionary = data;
        }
    }
}
