/*
 * Logs in through a text dialogue over a TCP stream. Login takes a process-wide lock, starts a
 * background listener task and blocks on a ManualResetEvent until the listener signals a result or
 * the timeout runs out. The listener polls the stream, answers prompts that mention USERNAME or
 * PASSWORD, and stops on ERROR, SUCCESSFUL or LOGOUT. Result and _lastResponse are written by the
 * listener thread and read by the caller. Authentificate turns any outcome other than SUCCESS into
 * a NetworkAuthentificationException.
 */
using System;
using obveza.Logs;
using obveza.Transport.NetAuthentication;
using c = obveza.Transport.Properties.Resources;
using msg = obveza.Logs.LogMsgTypes;

namespace obveza.Transport
{
    public class PlainAuthentification : NetworkAuthentification
    {
        public enum TelNetActions
        {
            NONE,
            LOGIN,
            LOGOUT
        }

        public enum TelNetResults
        {
            UNDEF = -1,
            SUCCESS = 0,
            ERROR = 1,
            TIMEOUT = 2,
            LOGGEDIN = 3
        }

        public delegate void LoginExceptionsPerformer(Exception error, string action);

        /// <summary>
        /// Static, so logins are serialised across every instance and only one dialogue runs in the
        /// process at a time.
        /// </summary>
        private static readonly object _authLock = new object();
        /// <summary>
        /// Used when NetPort does not parse, e.g. NetPort "" or "abc" gives port 23, while "2323"
        /// gives 2323.
        /// </summary>
        private static readonly int _defaultPortNumber = 23;

        private readonly int _portNumber = _defaultPortNumber;
        private readonly string _host;
        private readonly int _timeout;
        private readonly string _userName;
        private readonly string _password;
        private string _lastResponse = string.Empty;
        private readonly System.Threading.CancellationTokenSource _listenCancellation = new System.Threading.CancellationTokenSource();
        protected readonly LoginExceptionsPerformer performLoginException;
        private System.Threading.Tasks.Task _listenTask;
        private readonly System.Threading.ManualResetEvent _responseEvent = new System.Threading.ManualResetEvent(false);

        public TelNetResults Result { get; protected set; } = TelNetResults.UNDEF;
        public string ResultDescription
        {
            get { return _lastResponse; }
        }
        /// <summary>
        /// Pause in milliseconds before each poll of the stream.
        /// </summary>
        protected int _responseDelay = 1000;

        public PlainAuthentification(NetworkAuthenticationConfig authentication_parameters, LoginExceptionsPerformer login_exceptions_performer) : base(authentication_parameters)
        {
            _host = authentication_parameters.NetServer;

            if (int.TryParse(authentication_parameters.NetPort, out int tmp))
            {
                _portNumber = tmp;
            }
            // AuthTimeout is in seconds, e.g. 15 gives 15000 ms. The same value bounds the wait
            // for a result and is passed to the stream's creation.
            _timeout = authentication_parameters.AuthTimeout * 1000;
            _userName = authentication_parameters.NetUser;
            _password = authentication_parameters.DecodedNetPsw;
            performLoginException = login_exceptions_performer;
        }

        public override void Authentificate()
        {
            TelNetResults rslt = Login();
            if (rslt == TelNetResults.SUCCESS)
            {
                ObvezaLog.Print(LogMsgTypes.Notice, c.trnsNetworkAuthentication, string.Format(c.trnsLogTelnetAuthSuccess, _host, _userName, ResultDescription));
            }
            else
            {
                throw new NetAuthentication.NetworkAuthentificationException(string.Format(c.trnsTelnetAuthFailedException, ResultDescription));
            }
        }

        /// <summary>
        /// Returns the Result the listener set if the event is signalled in time. On timeout it
        /// returns TIMEOUT with a resource message, and an exception here returns ERROR with its
        /// message. If the listener's outer catch signals without setting Result, Result stays
        /// UNDEF, which Authentificate treats as failure.
        /// </summary>
        protected TelNetResults Login()
        {
            lock (_authLock)
            {
                try
                {
                    ObvezaLog.Print(LogMsgTypes.Info, c.trnsNetworkAuthentication, c.trnsAuthenticationStart);
                    Start();

                    if (WaitResult(_timeout))
                    {
                        return Result;
                    }
                    else
                    {
                        Done();
                        _lastResponse = c.trnsTelnetOperationTimeout;
                        return TelNetResults.TIMEOUT;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    _lastResponse = ex.Message;
                    return TelNetResults.ERROR;
                }
                finally
                {
                    // Runs on every path, including after the timeout branch already called Done,
                    // so the listener is always asked to stop before the lock is released.
                    Done();
                    ObvezaLog.Print(LogMsgTypes.Info, c.trnsNetworkAuthentication, c.trnsAuthenticationEnd);
                }
            }
        }

        private void Done()
        {
            // Releases any waiter first, then cancels and joins the listener.
            _responseEvent.Set();
            Stop();
        }

        private bool WaitResult(int timeout)
        {
            // Clears the previous outcome and resets the event before waiting. WaitOne returns
            // false when the time runs out; an AuthTimeout of 0 therefore almost always ends as
            // TIMEOUT.
            Result = TelNetResults.UNDEF;
            _lastResponse = string.Empty;
            _responseEvent.Reset();

            return _responseEvent.WaitOne(timeout);
        }

        private void Start()
        {
            // Only one listener task exists at a time; a second Start while one is running does
            // nothing.
            if (_listenTask == null)
                _listenTask = System.Threading.Tasks.Task.Run(() => { ListenFunc(); }, _listenCancellation.Token);
        }

        private void Stop()
        {
            _listenCancellation.Cancel();

            if (_listenTask != null)
            {
                // Waits at most 10 seconds for the listener to finish, then clears the field so
                // the next Start creates a new task.
                _listenTask.Wait(10000);
                _listenTask.Dispose();
                _listenTask = null;
            }
        }

        private void ListenFunc()
        {
            try
            {
                // The stream is disposed when the loop ends, whether by cancellation or because
                // NextQuery returns false.
                using (IAuthenticationStream telnet_stream = CreateAuthenticationStream(_host, _portNumber, _timeout))
                {
                    TelNetActions current_action = TelNetActions.LOGIN;
                    Console.WriteLine(string.Format(c.trnsLogSessionOpened, TelNetActions.LOGIN));

                    while (!_listenCancellation.IsCancellationRequested)
                    {
                        try
                        {
                            System.Threading.Tasks.Task.Delay(_responseDelay).Wait();
                            if (!NextQuery(telnet_stream, ref current_action))
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error in one poll is printed and the loop keeps polling until
                            // cancellation or a final response.
                            Console.WriteLine(c.trnsLogError, ex.Message);
                            continue;
                        }
                    }
                    Console.WriteLine(c.trnsLogSessionClosed);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(c.trnsLogError, e.Message);
                // Failures outside the poll loop, such as failing to open the stream, go to the
                // supplied handler if there is one; otherwise the message and full exception are
                // logged.
                if (performLoginException == null)
                {
                    ObvezaLog.Print(msg.Error, c.trnsNetworkAuthentication, e.Message);
                    ObvezaLog.Print(msg.Info, c.trnsNetworkAuthentication, e.ToString());
                }
                else
                {
                    performLoginException(e, c.trnsNetworkAuthentication);
                }

                // Signals the waiting Login so it does not sit out the whole timeout after the
                // listener has failed.
                _responseEvent.Set();
            }
            Console.WriteLine(c.trnsLogSessionClosed);
        }

        internal virtual IAuthenticationStream CreateAuthenticationStream(string host, int portNumber, int timeout)
        {
            // Virtual, so a subclass can supply a different IAuthenticationStream; ListenFunc
            // disposes whatever is returned.
            return new PlainAuthenticationStream(new TcpAuthenticationClient(_host, _portNumber, _timeout));
        }

        internal bool NextQuery(IAuthenticationStream telnet_stream, ref TelNetActions curr_action)
        {
            // A null or empty response leaves the state unchanged and returns true, so the
            // listener simply polls again.
            _lastResponse = telnet_stream.GetResponse();

            if (_lastResponse != null && _lastResponse.Length > 0)
            {
                if (!CheckSession(ref curr_action)) return false;

                // The checks are not exclusive: one response containing both "Username" and
                // "Password" sends both answers in that order, and matching ignores case because
                // of ToUpper.
                if (_lastResponse.ToUpper().Contains("USERNAME"))
                    telnet_stream.SendAnswer(_userName + "\r\n");

                if (_lastResponse.ToUpper().Contains("PASSWORD"))
                    telnet_stream.SendAnswer(_password + "\r\n");

                // ERROR is tested before SUCCESSFUL, so a response that contains both ends as
                // ERROR. Either outcome signals Login and stops the loop.
                if (_lastResponse.ToUpper().Contains("ERROR"))
                {
                    Result = TelNetResults.ERROR;
                    _responseEvent.Set();
                    return false;
                }

                if (_lastResponse.ToUpper().Contains("SUCCESSFUL"))
                {
                    Result = TelNetResults.SUCCESS;
                    _responseEvent.Set();
                    return false;
                }
            }

            return true;
        }

        private bool CheckSession(ref TelNetActions current_action)
        {
            // LOGOUT is tested before LOGIN and means a session is already open: the outcome
            // becomes SUCCESS with a resource message in place of the server text, and polling
            // stops.
            if (_lastResponse.ToUpper().Contains("LOGOUT"))
            {
                _lastResponse = c.trnsLogUserSessionIsOpened;
                Result = TelNetResults.SUCCESS;
                _responseEvent.Set();
                current_action = TelNetActions.LOGOUT;
                return false;
            }

            if (_lastResponse.ToUpper().Contains("LOGIN"))
            {
                current_action = TelNetActions.LOGIN;
            }

            return true;
        }
    }
}
