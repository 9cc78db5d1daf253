/*
 * Holds process-wide shop state that drives the UI, and wraps startup and server control. Lock,
 * Toast and Alert set static flags, messages and a queue. DisplayState turns these flags and
 * several service queries into the one screen that should be shown. Initialise must run first: it
 * picks a data directory, starts Framework, and sets Initialised and IsClientOnly. The login and
 * slave-mode methods then check those two flags before calling services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using Coffee.Common;
using Coffee.Data;
using Shark;
using Shark.Common;
using Shark.Components;

namespace Coffee.Business
{
    using Services = Shark.Services;
    /// <summary>
    /// Every member is static, so all callers in the process share this state.
    /// </summary>
    public sealed class Shop
    {
        // 待機中
        private static bool IsLocking = false;
        // トースト中
        private static bool IsToasting = false;
        // 表示待ちのアラート
        private static List<string> AlertMessages = new List<string>();
        // 自動更新中
        public static bool IsUpdating { get; private set; }
        // 自動更新済み
        public static bool IsUpdated { get; private set; }
        // 自動更新エラー
        public static bool IsError { get; private set; }
        // 初期化済
        public static bool Initialised { get; private set; }

        /// <summary>
        /// 表示されているべき状態ステートを返します
        /// </summary>
        public static ShopDisplayStates DisplayState
        {
            get 
            {
                // Checks run in priority order: toast, then lock, then shop login, then staff
                // login or workspace, then waiting. A toast is shown once, because reading this
                // property clears IsToasting.
                if (IsToasting)
                {
                    IsToasting = false;
                    return ShopDisplayStates.Toasting;
                }
                if (IsLocking)
                {
                    return ShopDisplayStates.Waiting;
                }
                // Shop login is shown only after initialisation, while the server is not logged in
                // and the client has not started. Each read of this property queries those
                // services again.
                if (!Shop.ServerLoggedIn && Shop.Initialised && !Shop.ClientStarted)
                {
                    return ShopDisplayStates.ShopLogin;
                }
                // When the client has started and staff exist, the screen is staff login if nobody
                // is signed in and the workspace otherwise. With no staff at all, the result falls
                // through to Waiting.
                if (Shop.ClientStarted && Staff.All.Length > 0)
                {
                    if (Staff.CurrentStaff == null)
                    {
                        return ShopDisplayStates.StaffLogin;
                    }
                    return ShopDisplayStates.Workspace;
                }
                return ShopDisplayStates.Waiting;
            } 
        }

        /// <summary>
        /// トースト表示の内容を取得します
        /// </summary>
        public static string ToastMessge { get; private set; }

        /// <summary>
        /// トースト表示の持続時間を取得します
        /// </summary>
        public static float ToastDuration { get; private set; }

        /// <summary>
        /// 処理待機中の場合に表示するメッセージを取得します
        /// </summary>
        public static string WaitingMessage { get; private set; }

        /// <summary>
        /// アラートの表示内容を取得します
        /// </summary>
        public static string AlertMessage
        {
            get
            {
                // Reading this property dequeues. Each read removes and returns the oldest alert,
                // and returns null once the queue is empty. It locks the same list that Alert and
                // HasAlert lock.
                lock(AlertMessages)
                {
                    if (AlertMessages.Count == 0) return null;
                    var value = AlertMessages[0];
                    AlertMessages.RemoveAt(0);
                    return value;
                }
            }
        }

        /// <summary>
        /// アラートが存在するかどうかを返します
        /// </summary>
        public static bool HasAlert
        {
            get { lock (AlertMessages) return AlertMessages.Count > 0; }
        }

        /// <summary>
        /// 操作を停止して待機中を表示します
        /// </summary>
        /// <param name="message"></param>
        public static void Lock(string message)
        {
            // The message is set before the flag, so DisplayState does not report Waiting without
            // its text.
            Shop.WaitingMessage = message;
            Shop.IsLocking = true;
        }

        /// <summary>
        /// 操作の停止を解除して待機中の表示を停止します
        /// </summary>
        public static void Unlock()
        {
            Shop.WaitingMessage = null;
            Shop.IsLocking = false;
        }

        /// <summary>
        /// トースト表示を表示するリクエストを行います
        /// </summary>
        /// <param name="message"></param>
        /// <param name="duration"></param>
        public static void Toast(string message, float duration)
        {
            // The message and duration are stored before IsToasting is raised, so the next
            // DisplayState read finds both ready.
            Shop.ToastMessge = message;
            Shop.ToastDuration = duration;
            Shop.IsToasting = true;
        }

        /// <summary>
        /// アラート表示をリクエストします
        /// </summary>
        /// <param name="messages"></param>
        public static void Alert(params string[] messages)
        {
            lock (AlertMessages)
            {
                // All given messages are added in order behind any alerts already waiting.
                AlertMessages.AddRange(messages);
            }
        }

        /// <summary>
        /// 静的クラスを初期化します
        /// </summary>
        static Shop()
        {
            IsLocking = false;
            IsToasting = false;
            AlertMessages = new List<string>();
            Shop.Initialised = false;
        }

        /// <summary>
        /// サーバーを起動し、必要なサービスを開始します
        /// </summary>
        public static void InitialiseASync(OnSimpleResponseHandler<bool> handler = null)
        {
            // Initialise runs on a new thread. The handler travels as the thread's start parameter
            // and is called on that thread.
            Thread thread = new Thread(Shop.InitialiseASyncThread);
            thread.Start(handler);
        }

        private static void InitialiseASyncThread(object parameters)
        {
            var handler = (OnSimpleResponseHandler<bool>)parameters;
            var result = Shop.Initialise();
            if(handler != null)
            {
                handler(result);
            }
        }

        /// <summary>
        /// サーバーを起動し、必要なサービスを開始します
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool Initialise()
        {
            // The method is Synchronized, so concurrent calls run one at a time. Once the shop is
            // initialised, further calls return false instead of true.
            if (Shop.Initialised) return false;

            Log<Shop>.Information("[Initialization] Starting shop initialization");

            IsClientOnly = false;

            try
            {
                // If another process with the same name is running, this instance uses its own
                // clients/<process id> folder as the data directory and runs as client only. A
                // single instance instead deletes any leftover clients folder.
                var process = Process.GetCurrentProcess();
                var refs = Process.GetProcessesByName(process.ProcessName);
                var clients = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "clients");
                if (refs.Length > 1)
                {
                    clients = Path.Combine(clients, process.Id.ToString());
                    if (!Directory.Exists(clients))
                    {
                        Directory.CreateDirectory(clients);
                    }
                    Shark.Common.GlobalSettings.DataDirectory = clients;
                    IsClientOnly = true;
                }
                else if (Directory.Exists(clients))
                {
                    Directory.Delete(clients, true);
                }
            }
            catch (InvalidOperationException) { }
            catch (NotSupportedException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            catch (ArgumentException) { }
            catch (Exception) { }

            Framework.Start();

            // Initialised follows Framework.IsRunning. If start fails it stays false, and a later
            // call can try again.
            Shop.Initialised = Framework.IsRunning;

            if (Shop.Initialised)
            {
                Log<Shop>.Information("[Initialization] Shop initialization is succeed");
            }
            else
            {
                Log<Shop>.Information("[Initialization] Shop is not initialized");
            }

            return Shop.Initialised;
        }

        /// <summary>
        /// 起動したサーバーを終了します
        /// </summary>
        public static void Stop()
        {
            Framework.Stop();
        }

        /// <summary>
        /// クライアントのみで起動しているかどうかを返します
        /// </summary>
        public static bool IsClientOnly { get; private set; }

        /// <summary>
        /// サーバーに接続されているかどうかを返します
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return Services.Process<string, bool>("Shop.IsConnected", new ServiceRequestInfo<string>(null), false); 
            }
        }

        /// <summary>
        /// 指定されたユーザー名でログインを試行します
        /// </summary>
        public static bool ServerLogin(string username, string password)
        {
            // Login is refused without a service call when the shop runs client only or is not
            // initialised.
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                return false;
            }
            return Services.Process<LoginData, bool>("Server.Login", new ServiceRequestInfo<LoginData>(LoginData.Create(username, password, CredentialTypes.Shop)), false);
        }

        /// <summary>
        /// 指定されたユーザー名でログインを非同期的に試行します
        /// </summary>
        public static void ServerLoginASync(string username, string password, OnSimpleResponseHandler<bool> handler = null)
        {
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                if (handler != null)
                {
                    // In the refused case the handler is called at once, on the caller's thread,
                    // with false.
                    handler(false);
                }
                return;
            }
            Services.ProcessASync<LoginData, bool>("Server.Login", new ServiceRequestInfo<LoginData>(LoginData.Create(username, password, CredentialTypes.Shop)), false, handler);
        }

        /// <summary>
        /// ログアウトを試行します
        /// </summary>
        public static bool ServerLogout(string password)
        {
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                return false;
            }
            return Services.Process<string, bool>("Server.Logout", new ServiceRequestInfo<string>(password), false);
        }

        /// <summary>
        /// ログアウトを非同期的に試行します
        /// </summary>
        public static void ServerLogoutASync(string password, OnSimpleResponseHandler<bool> handler = null)
        {
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                if (handler != null)
                {
                    handler(false);
                }
                return;
            }
            Services.ProcessASync<string, bool>("Server.Logout", new ServiceRequestInfo<string>(password), false, handler);
        }

        /// <summary>
        /// ログイン済かどうかを返します
        /// </summary>
        public static bool ServerLoggedIn
        {
            get
            {
                return Services.Process<string, bool>("Server.LoggedIn", new ServiceRequestInfo<string>(null), false);
            }
        }

        /// <summary>
        /// Slaveモードを開始する準備ができているかどうかを確認します
        /// </summary>
        public static bool IsSlaveModeReady
        {
            get 
            {
                // Uses the same guard as the login methods. Without it, readiness is asked of the
                // service.
                if (Shop.IsClientOnly || !Shop.Initialised)
                {
                    return false;
                }
                return Services.Process<string, bool>("Server.IsSlaveModeReady", new ServiceRequestInfo<string>(null), false); 
            }
        }

        /// <summary>
        /// Slaveモードへの接続に用いるトークンを生成します
        /// </summary>
        /// <returns></returns>
        public static string GenerateSlaveToken()
        {
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                return null;
            }
            // Returns null when refused and as the service's default.
            return Services.Process<string, string>("Server.GenerateSlaveToken", new ServiceRequestInfo<string>(null), null);
        }

        /// <summary>
        /// Slaveモードへの接続を完了する
        /// </summary>
        /// <param name="clientToken"></param>
        /// <param name="serverToken"></param>
        /// <returns></returns>
        public static bool EnableSlaveMode(string clientToken, string serverToken)
        {
            if (Shop.IsClientOnly || !Shop.Initialised)
            {
                return false;
            }
            // The tokens are sent as an array, client token first and server token second.
            return Services.Process<string[], bool>("Server.EnableSlaveMode", new ServiceRequestInfo<string[]>(new string[] { clientToken, serverToken }), false);
        }

        /// <summary>
        /// 接続しているサーバーのアドレスを返します
        /// </summary>
        public static IPEndPoint ServerEndPoint
        {
            get
            {
                return Services.Process<string, IPEndPoint>("Server.GetEndPoint", new ServiceRequestInfo<string>(null), null);
            }
        }

        /// <summary>
        /// デバイスのローカルな現在日時を返します
        /// </summary>
        public static DateTime Now
        {
            // When the service gives no time, GlobalSettings.BeginOfTime is returned.
            get { return Services.Process<string, DateTime>("Shop.Now", new ServiceRequestInfo<string>(null), Coffee.Common.GlobalSettings.BeginOfTime); }
        }

        /// <summary>
        /// デバイスのローカルなUTC日時を返します
        /// </summary>
        public static DateTime UtcNow
        {
            get { return Services.Process<string, DateTime>("Shop.UtcNow", new ServiceRequestInfo<string>(null), Coffee.Common.GlobalSettings.BeginOfTime); }
        }

        /// <summary>
        /// サーバーモードかどうかを返します
        /// </summary>
        public static bool HostStarted
        {
            get
            {
                return Services.Process<string, bool>("Host.Started", new ServiceRequestInfo<string>(null), false);
            }
        }

        /// <summary>
        /// クライアントモードかどうかを返します
        /// </summary>
        public static bool ClientStarted
        {
            get
            {
                return Services.Process<string, bool>("Client.Started", new ServiceRequestInfo<string>(null), false);
            }
        }
    }
}
