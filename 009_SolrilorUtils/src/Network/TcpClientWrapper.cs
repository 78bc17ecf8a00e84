/*
 * Keeps one TCP connection to Address and Port and turns its traffic into events. Open connects
 * with 2500 ms timeouts, raises Connected and starts a one-shot 10 ms timer that re-arms after
 * each tick, reads any available data and raises MessageReceived with it. With enableTimer, a
 * second one-shot timer fires every PingTimeMs: it reconnects a lost link, writes PingMessage and
 * waits for ConnectionIsAlive. Failures raise Disconnected through CheckConnection. Both timer
 * handlers run on thread-pool threads and share one lock for all stream access.
 */
using System;
using System.Net.Sockets;
using System.Timers;

namespace Solrilor.Utils.Network
{
    public class TcpClientWrapper : IDisposable
    {
        TcpClient _client;
        NetworkStream _stream;
        /// <summary>
        /// Set by a successful Open and cleared by CheckConnection on the first failure, so
        /// Disconnected fires once per connection; the ping handler treats false as a request to
        /// reconnect.
        /// </summary>
        bool _connected;
        /// <summary>
        /// Only the three-argument constructor sets this; when it is false the ping timer is never
        /// wired up or started.
        /// </summary>
        bool _enableTimer;
        Timer _pingTimer = new Timer();
        Timer _dataReceiveTimer = new Timer();
        /// <summary>
        /// Shared by every stream read and write so the two timer threads never interleave on the
        /// stream.
        /// </summary>
        readonly object _lockReadWrite = new object();

        public TcpClientWrapper(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public TcpClientWrapper(string address, int port, bool enableTimer)
            : this(address, port)
        {
            _enableTimer = enableTimer;
        }

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler<TpcClientMessageEventArgs> MessageReceived;
        public string Address { get; private set; }
        public int Port { get; set; }
        public TcpClient Client { get { return _client; } }
        public NetworkStream Stream { get { return _stream; } }
        /// <summary>
        /// TcpClient.Connected reports the state as of the last socket operation, so this can stay
        /// true after the peer is gone until a read or write fails.
        /// </summary>
        public bool IsConnected { get { return _client != null && _client.Connected; } }

        public string PingMessage { get; set; }
        /// <summary>
        /// Serves both as the ping timer interval and as the longest wait for ConnectionIsAlive
        /// after each ping; the setter also updates the timer's interval at once.
        /// </summary>
        public int PingTimeMs {
            get{ return _pingTimeMs; }
            set
            {
                _pingTimeMs = value;
                if (_pingTimer != null)
                    _pingTimer.Interval = value;
            }
        }
        int _pingTimeMs = 5000;

        /// <summary>
        /// Manual-reset event set by ConnectionIsAlive; the ping handler resets it after each wait
        /// so one signal is not reused by later pings.
        /// </summary>
        System.Threading.ManualResetEvent _isAliveEvent = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// This Event sends a Connected Message if the Client is connected to a Server
        /// </summary>
        protected void RaiseConnectedEvent()
        {
            if (this.Connected != null)
            {
                Connected(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// This Event sends a Disconnected Message if the Client is disconnected from the Server
        /// </summary>
        protected void RaiseDisconnectedEvent()
        {
            if (this.Disconnected != null)
            {
                Disconnected(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// This Event sends a Message that was received from the Server
        /// </summary>
        protected void RaiseMessageReceivedEvent(string message)
        {
            if (this.MessageReceived != null)
            {
                MessageReceived(this, new TpcClientMessageEventArgs(this, message));
            }
        }

        #region Methods

        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var success = true;

            // Reconnect when there is no client, the socket reports it is closed, or
            // CheckConnection has marked the link lost; Open(false) leaves enabling the ping timer
            // to the end of this handler.
            if (_client == null || !_client.Connected || !_connected)
            {
                Dispose();
                success = Open(false);
            }

            if (success && !String.IsNullOrEmpty(PingMessage))
            {
                success = TryWriteMessage(PingMessage, false);

                // The ping succeeds only if ConnectionIsAlive is called within PingTimeMs, e.g.
                // 5000 ms by default; a failed write skips the wait.
                if (success)
                    success = _isAliveEvent.WaitOne(PingTimeMs);

                _isAliveEvent.Reset();
            }
            
            CheckConnection(success);

            // AutoReset is off, so re-enabling here starts the next interval only after this run
            // ends.
            _pingTimer.Enabled = _enableTimer;
        }

        void _dataReceiveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_stream != null && _stream.DataAvailable)
            {
                string message;
                if (TryReadMessage(true, out message))
                {
                    try
                    {
                        // A throwing subscriber is swallowed so the receive timer below is still
                        // re-armed.
                        RaiseMessageReceivedEvent(message);
                    }
                    catch (Exception) { }
                }
                else
                    CheckConnection();
            }
            _dataReceiveTimer.Enabled = true;
        }
        // Wird aufgerufen, wenn eine Verbindung verloren geht
        // Schließt den TCP Stream und den Client
        public void Dispose()
        {
            if (_stream != null)
                _stream.Dispose();
            if (_client != null)
                _client.Close();
            // Stop leaves the timers reusable, which the ping handler needs when it calls Open
            // right after Dispose.
            if (_pingTimer != null)
            {
                _pingTimer.Elapsed -= _timer_Elapsed;
                _pingTimer.Stop();
            }
            if (_dataReceiveTimer != null)
            {
                _dataReceiveTimer.Elapsed -= _dataReceiveTimer_Elapsed;
                _dataReceiveTimer.Stop();
            }
        }
        /// <summary>
        /// Wird aufgerufen, wenn eine Verbindung aufgebaut werden soll
        /// Erstellt einen Client des IP, Port gewählt wurde und stellt verbindung her
        /// </summary>
        public bool Open()
        {
            return Open(_enableTimer);
        }

        /// <summary>
        /// Wird aufgerufen, wenn eine Verbindung aufgebaut werden soll
        /// Erstellt einen Client des IP, Port gewählt wurde und stellt verbindung her
        /// </summary>
        private bool Open(bool enableTimer)
        {
            var success = true;
            try
            {
                _client = new TcpClient(Address, Port);
                // The stream reports this receive timeout as its ReadTimeout, which bounds the
                // polling wait in TcpHelper.ReadMessage.
                _client.ReceiveTimeout = 2500;
                _client.SendTimeout = 2500;
                _stream = _client.GetStream();
                _connected = true;

                _dataReceiveTimer.Interval = 10;
                _dataReceiveTimer.AutoReset = false;
                _dataReceiveTimer.Elapsed += _dataReceiveTimer_Elapsed;
                _dataReceiveTimer.Enabled = true;
            }
            catch (Exception)
            {
                success = false;
            }
            // Wired even when connecting failed, so with the timer on, the ping handler keeps
            // retrying the connection every PingTimeMs.
            if (_enableTimer)
            {
                _pingTimer.Interval = PingTimeMs;
                _pingTimer.AutoReset = false;
                _pingTimer.Elapsed -= _timer_Elapsed;
                _pingTimer.Elapsed += _timer_Elapsed;
                // Calls from the ping handler pass false; that handler re-enables the timer itself
                // when it finishes.
                if(enableTimer)
                    _pingTimer.Enabled = _enableTimer;
            }
                
            if(success)
                RaiseConnectedEvent();

            return success;
        }

        /// <summary>
        /// Schreibt in den Stream des Servers
        /// </summary>
        /// <param name="message">Nachricht die geschrieben werden soll</param>
        public bool TryWriteMessage(string message, bool checkConnection)
        {
            lock (_lockReadWrite)
            {
                try
                {
                    TcpHelper.WriteMessage(this.Stream, message);
                    return true;
                }
                catch (Exception)
                {
                    if(checkConnection)
                        CheckConnection();

                    return false;
                }
            }
        }

        bool TryReadMessage(bool checkConnection, out string message)
        {
            lock (_lockReadWrite)
            {
                try
                {
                    TcpHelper.ReadMessage(Stream, out message);
                    return true;
                }
                catch (Exception)
                {
                    if (checkConnection)
                        CheckConnection();

                    message = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Holds the lock across write and read so no poll on another thread takes the reply; the
        /// inner locks re-enter it on the same thread.
        /// </summary>
        bool TryWriteReadMessage(string message, bool checkConnection, out string readMessage)
        {
            readMessage = null;
            var success = false;
            lock (_lockReadWrite)
            {
                success = TryWriteMessage(message, false);
                if (success)
                    success &= TryReadMessage(false, out readMessage);
            }
            if (checkConnection)
                CheckConnection(success);

            return success;
        }

        private void CheckConnection()
        {
            CheckConnection(false);
        }

        private void CheckConnection(bool success)
        {
            // Only the change from connected to failed raises Disconnected; later failures stay
            // silent until Open sets _connected again.
            if (Client != null && _connected && !success)
            {
                _connected = false;
                RaiseDisconnectedEvent();
            }
        }

        /// <summary>
        /// Signals the ping handler waiting in _timer_Elapsed that the peer answered; without this
        /// signal the ping times out and Disconnected is raised.
        /// </summary>
        public void ConnectionIsAlive()
        {
            _isAliveEvent.Set();
        }

        #endregion
    }
}
