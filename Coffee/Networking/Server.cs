/*
 * Holds the static session state for talking to the central server: the shop session, the slave
 * session and the slave token ID. The static constructor loads them from Cache, and they are
 * written back whenever they change. ServerEndPoint finds the server once. It first tries a cached
 * "address:port" string, then DNS of ServerDomain, and keeps the first endpoint that answers.
 * Every Request overload sends the current SessionID and maps the response code to Shark's
 * CommunicationResults. An invalid-credential reply clears the session. Login, Logout and the
 * slave-mode methods move SessionID between the shop session, the slave session and null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Coffee.Data;
using Shark.Common;
using Shark.Networking;
using Coffee.Common;

namespace Coffee.Networking
{
    /// <summary>
    /// Information and operations of the server.
    /// </summary>
    public sealed class Server
    {
        /// <summary>
        /// Address of the central server; a setting.
        /// </summary>
        public static string ServerDomain = "203.0.113.10";

        /// <summary>
        /// Port of the central server; a setting.
        /// </summary>
        public static int ServerPort = 2802;

        /// <summary>
        /// Guards the lazy resolution of ServerEP inside ServerEndPoint; no other member takes this
        /// lock.
        /// </summary>
        private static object Locker = new object();
        /// <summary>
        /// Session that EnableSlaveMode copies into SessionID; persisted under "slave.session".
        /// </summary>
        private static string SlaveSession = null;
        /// <summary>
        /// Session sent with every request; null means logged out, which is what LoggedIn reports.
        /// </summary>
        internal static string SessionID = null;
        /// <summary>
        /// Must be positive for IsSlaveModeReady; it is the first part of tokens from
        /// GenerateSlaveToken.
        /// </summary>
        internal static int SlaveTokenID = 0;

        /// <summary>
        /// Restores the persisted sessions and token ID, so a restart keeps the login; null and 0
        /// are passed as the defaults.
        /// </summary>
        static Server()
        {
            SessionID = Cache<string, string>.Get("shop.session", (string)null);
            SlaveSession = Cache<string, string>.Get("slave.session", (string)null);
            SlaveTokenID = Cache<string, int>.Get("slave.token", 0);
        }

        /// <summary>
        /// Updates the slave session and token ID both in memory and in the cache, saving both
        /// caches so they survive a restart.
        /// </summary>
        internal static void SetSlaveInformation(string session, int id)
        {
            SlaveSession = session;
            SlaveTokenID = id;

            Cache<string, string>.Set("slave.session", SlaveSession);
            Cache<string, int>.Set("slave.token", SlaveTokenID);

            Cache<string, string>.Save(false);
            Cache<string, int>.Save(false);
        }

        /// <summary>
        /// Stays null until a server answers, so every later read of ServerEndPoint tries again.
        /// </summary>
        private static IPEndPoint ServerEP = null;

        /// <summary>
        /// End point of the central server.
        /// </summary>
        public static IPEndPoint ServerEndPoint
        {
            get
            {
                // Concurrent first reads wait here, so only one of them probes the network and the
                // others reuse its result.
                lock (Locker)
                {
                    if (ServerEP == null)
                    {
                        var cachedEndPoint = TypedCache<string>.Get<Server>(null);

                        if (cachedEndPoint != null)
                            try
                            {
                                Log<Server>.Information("[Initialization] Getting server information from cached data");

                                // Splits on the first colon only, so "x:2802" gives "x" and
                                // "2802". Text without a colon gives one part and falls through to
                                // DNS.
                                var temp = cachedEndPoint.Split(new[] { ":" }, 2, StringSplitOptions.None);

                                if (temp.Length == 2)
                                {
                                    var ep = new IPEndPoint(IPAddress.Parse(temp[0]), int.Parse(temp[1]));

                                    // A well-formed cached endpoint is kept only if it answers;
                                    // otherwise the DNS path below runs.
                                    if (Communicator.CanCommunicateWith(ep))
                                    {
                                        ServerEP = ep;

                                        Log<Server>.Information("[Initialization] Server is set to " + ServerEP);
                                    }
                                }
                            }
                            catch (FormatException)
                            {
                                Log<Server>.Error("[Initialization] Malformed cached data");
                            }
                            catch (System.IO.IOException)
                            {
                                Log<Server>.Error("[Initialization] Malformed cached data");
                            }

                        // Reached when nothing was cached, the cached text was malformed, or the
                        // cached server did not answer.
                        if (ServerEP == null)
                            try
                            {
                                Log<Server>.Information("[Initialization] Trying to resolve server address");

                                // Dns.GetHostAddresses also accepts a literal IP string and
                                // returns that address without a lookup.
                                var hosts = Dns.GetHostAddresses(ServerDomain);

                                // Tries each resolved address in order with ServerPort and stops
                                // at the first that answers.
                                for (var i = 0; i < hosts.Length; i++)
                                {
                                    var ep = new IPEndPoint(hosts[i], ServerPort);

                                    if (Communicator.CanCommunicateWith(ep))
                                    {
                                        ServerEP = ep;

                                        Log<Server>.Information("[Initialization] Server is set to " + ep);

                                        // Stores the winning endpoint as "address:port", the form
                                        // parsed above, so the next run can skip DNS.
                                        TypedCache<string>.Set<Server>(hosts[i] + ":" + ServerPort);
                                        Cache<string, string>.Save(false);

                                        break;
                                    }
                                }
                            }
                            catch (ArgumentException)
                            {
                                Log<Server>.Error("[Initialization] Server information is incorrect");
                            }
                            catch (SocketException)
                            {
                                Log<Server>.Error("[Initialization] Could not resolve server address");
                            }
                    }

                    // Can be null when no endpoint answered; Request then passes null to
                    // Communicator.Request.
                    return ServerEP;
                }
            }
        }

        /// <summary>
        /// Checks if we are ready to enter slave mode.
        /// </summary>
        public static bool IsSlaveModeReady
        {
            get
            {
                // Needs a synchronized or cached clock, a stored slave session and a positive
                // token ID.
                return (Time.Synchronized || Time.Cached) && SlaveSession != null && SlaveTokenID > 0;
            }
        }

        /// <summary>
        /// Checks if we are in slave mode or not.
        /// </summary>
        public static bool InSlaveMode { get; private set; }

        /// <summary>
        /// Returns null until IsSlaveModeReady. Otherwise it joins the token ID and the current UTC
        /// millisecond, each padded to three digits: ID 7 at millisecond 42 gives "007-042".
        /// </summary>
        public static string GenerateSlaveToken()
        {
            if (!IsSlaveModeReady)
                return null;

            return SlaveTokenID.ToString("000") + "-" + Time.UtcNow.Millisecond.ToString("000");
        }

        public static bool EnableSlaveMode(string clientToken, string serverToken)
        {
            // Refuses while any session is active, so slave mode can only start from a logged-out
            // state.
            if (SessionID != null || clientToken == null || serverToken == null)
                return false;

            // The client token needs exactly two dash-separated parts, both integers, and the
            // server token must be an integer too.
            var info = clientToken.Split(new[] { "-" }, StringSplitOptions.None);

            if (info.Length != 2)
                return false;

            int clientID, clientPart, serverPart;

            if (!int.TryParse(info[0], out clientID) || !int.TryParse(info[1], out clientPart) || !int.TryParse(serverToken, out serverPart))
                return false;

            var time = Time.UtcNow;

            // Passes when serverPart XOR a time value equals clientID XOR clientPart. The time
            // value XORs UTC year, month, day and hour with (minute / 15) * 1500, so minutes 30 to
            // 44 give 2 * 1500 = 3000. Within one hour, the expected value differs for each
            // quarter hour.
            if ((serverPart ^ (time.Year ^ time.Month ^ time.Day ^ time.Hour ^ (time.Minute / 15 * 1500))) != (clientID ^ clientPart))
                return false;

            // Slave mode works by sending the stored slave session as the request session.
            SessionID = SlaveSession;
            InSlaveMode = true;

            return true;
        }

        /// <summary>
        /// Undoes only EnableSlaveMode: it fails unless a session is active and slave mode is on.
        /// The stored slave session and cache stay as they are.
        /// </summary>
        public static bool DisableSlaveMode()
        {
            if (SessionID == null || !InSlaveMode)
                return false;

            SessionID = null;
            InSlaveMode = false;

            return true;
        }

        /// <summary>
        /// Checks if we are logged in or not.
        /// </summary>
        public static bool LoggedIn
        {
            get
            {
                return SessionID != null;
            }
        }

        /// <summary>
        /// Login to the central server.
        /// </summary>
        /// <param name="data">Shop information.</param>
        /// <returns>Same as LoginResult.State.</returns>
        public static LoginResultStates Login(LoginData data)
        {
            // Clears the session and calls ClientHelper.ClearCache before sending, so a failed
            // login leaves the shop logged out.
            SessionID = null;
            ClientHelper.ClearCache();

            // Sent with SessionID already null. A failed or unanswered request returns the default
            // onFailed, null, which is reported as Fail.
            var result = Request<LoginData, LoginResultData>("Coffee.Login", data);

            if (result != null && result.State == LoginResultStates.Success)
            {
                SessionID = result.CredentialID;

                // Persisted so the static constructor restores this login on the next start.
                Cache<string, string>.Set("shop.session", SessionID);
                Cache<string, string>.Save(false);
            }

            return result == null ? LoginResultStates.Fail : result.State;
        }

        public static LoginResultStates Login(string username, string password)
        {
            // Builds shop-type credentials from the user name and password and delegates to the
            // overload above.
            return Login(LoginData.Create(username, password, CredentialTypes.Shop));
        }

        /// <summary>
        /// Logout from the central server.
        /// </summary>
        /// <param name="password">Password of the service.</param>
        /// <returns>Result of the logout request.</returns>
        public static bool Logout(string password)
        {
            // Needs an active session and a non-empty password; otherwise nothing is sent.
            if (SessionID == null || password == null || password.Length == 0)
                return false;

            // The server must accept the password after Cryptor.ToMD5 under the current session. A
            // rejection or an unanswered request returns false and keeps the session.
            if (Request<string, bool>("Coffee.Validate", Cryptor.ToMD5(password), false))
            {
                // The cached slave session is dropped only when it is the session being logged
                // out, i.e. after logging in through slave mode.
                if (SlaveSession == SessionID)
                {
                    Cache<string, string>.Set("slave.session", null);

                    SlaveSession = null;
                }

                SessionID = null;

                Cache<string, string>.Set("shop.session", null);
                Cache<string, string>.Save(false);

                // The in-memory slave state is reset in every successful logout; the cached
                // "slave.token" entry is not changed.
                InSlaveMode = false;
                SlaveTokenID = 0;
                SlaveSession = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends a request to the central server.
        /// </summary>
        /// <typeparam name="TData">Type of requesting data.</typeparam>
        /// <typeparam name="TReturn">Type of returning data.</typeparam>
        /// <param name="serviceID">ID of the requested service.</param>
        /// <param name="data">Requested data.</param>
        /// <param name="result">Result of the request.</param>
        /// <returns>Result of the request.</returns>
        public static Shark.Networking.CommunicationResults Request<TData, TReturn>(int serviceID, TData data, out TReturn result)
        {
            ResponseData<TReturn> rd;

            // Every call carries the current SessionID and the shop credential type; reading
            // ServerEndPoint may resolve the server first.
            var cr = Communicator.Request(ServerEndPoint, serviceID, new RequestData<TData>(SessionID, CredentialTypes.Shop, data), out rd);

            // A transport failure is returned unchanged with a default result; only a delivered
            // response has its code inspected.
            if (cr == Shark.Networking.CommunicationResults.Success)
                switch (rd.Result)
                {
                    // The server rejected the session: it is cleared in memory and cache, together
                    // with the slave session when the two are equal, so LoggedIn turns false.
                    case Coffee.Data.CommunicationResults.InvalidCredential:
                        if (SlaveSession == SessionID)
                        {
                            Cache<string, string>.Set("slave.session", null);

                            SlaveSession = null;
                        }

                        SessionID = null;

                        Cache<string, string>.Set("shop.session", null);
                        Cache<string, string>.Save(false);

                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfSecurity;

                    // Reported as the same security failure as a rejected credential, but the
                    // session is kept.
                    case Coffee.Data.CommunicationResults.RequestFailed:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfSecurity;

                    case Coffee.Data.CommunicationResults.InvalidServiceID:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfOperation;

                    case Coffee.Data.CommunicationResults.Success:
                        result = rd.Data;

                        return Shark.Networking.CommunicationResults.Success;

                    // Any other response code becomes Error with a default result.
                    default:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.Error;
                }

            result = default(TReturn);

            return cr;
        }

        /// <summary>
        /// Sends a request to the central server.
        /// </summary>
        /// <typeparam name="TData">Type of requesting data.</typeparam>
        /// <typeparam name="TReturn">Type of returning data.</typeparam>
        /// <param name="serviceName">Name of the requested service.</param>
        /// <param name="data">Requested data.</param>
        /// <param name="result">Result of the request.</param>
        /// <returns>Result of the request.</returns>
        public static Shark.Networking.CommunicationResults Request<TData, TReturn>(string serviceName, TData data, out TReturn result)
        {
            ResponseData<TReturn> rd;

            // Same mapping as the numeric overload, with the service addressed by name instead of
            // ID.
            var cr = Communicator.Request(ServerEndPoint, serviceName, new RequestData<TData>(SessionID, CredentialTypes.Shop, data), out rd);

            if (cr == Shark.Networking.CommunicationResults.Success)
                switch (rd.Result)
                {
                    case Coffee.Data.CommunicationResults.InvalidCredential:
                        if (SlaveSession == SessionID)
                        {
                            Cache<string, string>.Set("slave.session", null);

                            SlaveSession = null;
                        }

                        SessionID = null;

                        Cache<string, string>.Set("shop.session", null);
                        Cache<string, string>.Save(false);

                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfSecurity;

                    case Coffee.Data.CommunicationResults.RequestFailed:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfSecurity;

                    case Coffee.Data.CommunicationResults.InvalidServiceID:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.FailedBecauseOfOperation;

                    case Coffee.Data.CommunicationResults.Success:
                        result = rd.Data;

                        return Shark.Networking.CommunicationResults.Success;

                    default:
                        result = default(TReturn);

                        return Shark.Networking.CommunicationResults.Error;
                }

            result = default(TReturn);

            return cr;
        }

        /// <summary>
        /// Sends a request to the central server.
        /// </summary>
        /// <typeparam name="TData">Type of requesting data.</typeparam>
        /// <typeparam name="TReturn">Type of returning data.</typeparam>
        /// <param name="serviceID">ID of the requested service.</param>
        /// <param name="data">Requested data.</param>
        /// <param name="onFailed">Value returned when the request fails.</param>
        public static TReturn Request<TData, TReturn>(int serviceID, TData data, TReturn onFailed = default(TReturn))
        {
            TReturn result;

            // Every outcome other than Success, security failures included, collapses to onFailed.
            return Request<TData, TReturn>(serviceID, data, out result) == Shark.Networking.CommunicationResults.Success ? result : onFailed;
        }

        /// <summary>
        /// Sends a request to the central server.
        /// </summary>
        /// <typeparam name="TData">Type of requesting data.</typeparam>
        /// <typeparam name="TReturn">Type of returning data.</typeparam>
        /// <param name="serviceName">Name of the requested service.</param>
        /// <param name="data">Requested data.</param>
        /// <param name="onFailed">Value returned when the request fails.</param>
        public static TReturn Request<TData, TReturn>(string serviceName, TData data, TReturn onFailed = default(TReturn))
        {
            TReturn result;

            // Every outcome other than Success collapses to onFailed, so callers cannot tell a
            // transport failure from a rejection.
            return Request<TData, TReturn>(serviceName, data, out result) == Shark.Networking.CommunicationResults.Success ? result : onFailed;
        }
    }
}
