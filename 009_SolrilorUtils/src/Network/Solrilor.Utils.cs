using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Solrilor.Utils.Network
{
    /// <summary>
    /// Provides TCP server functionality, allowing multiple clients to connect concurrently.
    /// </summary>
    public class TcpServer : IDisposable
    {
        private TcpListener _server;
        private bool _isRunning;

        /// <summary>
        /// Dictionary to maintain a list of connected clients.
        /// </summary>
        private Dictionary<TcpClient, NetworkStream> _clients = new Dictionary<TcpClient, NetworkStream>();        
        private readonly object _lockObj = new object();
        private readonly object _lockWrite = new object();

        /// <summary>
        /// Occurs when a client connects to the server.
        /// </summary>
        public event EventHandler<TcpClientEventArgs> Connected;

        /// <summary>
        /// Occurs when a client disconnects from the server.
        /// </summary>
        public event EventHandler<TcpClientEventArgs> Disconnected;

        /// <summary>
        /// Occurs when a message is received from a connected client.
        /// </summary>
        public event EventHandler<TcpMessageEventArgs> MessageReceived;

        /// <summary>
        /// Initializes a new instance of the TCPServer with a specified port.
        /// </summary>
        /// <param name="port">The port on which the server listens.</param>
        public TcpServer(int port)
        {
            IPAddress ipAddr = IPAddress.Any;
            _server = new TcpListener(ipAddr, port);
        }

        /// <summary>
        /// Raises the connected event for the specified client.
        /// </summary>
        /// <param name="client">The client object for which the event is being raised.</param>
        /// <remarks>
        /// This method handles the connection event for a client object. If there are any connected event handlers,
        /// those handlers are invoked with the current object and a new TcpClientEventArgs containing information
        /// about the client.
        /// </remarks>
        protected void RaiseConnectedEvent(TcpClient client)
        {
            if (Connected != null)
            {
                Connected(this, new TcpClientEventArgs(client));
            }
        }

        /// <summary>
        /// Raises the disconnected event for the specified TCP client.
        /// </summary>
        /// <param name="client">The TCP client that disconnected.</param>
        /// <remarks>
        /// This method is protected and is called internally to raise the disconnected event.
        /// It takes a TcpClient object as a parameter, which represents the client that has disconnected.
        /// If the Disconnected event has any subscribers, it will invoke the event handler and pass a new instance of the TcpClientEventArgs class.
        /// </remarks>
        protected void RaiseDisconnectedEvent(TcpClient client)
        {
            if (Disconnected != null)
            {
                Disconnected(this, new TcpClientEventArgs(client));
            }
        }

        /// <summary>
        /// Raises the event indicating that a message has been received from a client.
        /// </summary>
        /// <param name="address">The address of the client sending the message.</param>
        /// <param name="stream">The network stream used for communication with the client.</param>
        /// <param name="message">The message received from the client in byte array format.</param>
        /// <remarks>
        /// This method is responsible for raising the MessageReceived event, which signals that a new message has been received from a specific client.
        /// It takes in the following parameters:
        /// - address: The address of the client sending the message.
        /// - stream: The network stream used for communication with the client.
        /// - message: The message received from the client in byte array format.
        /// </remarks>
        protected void RaiseMessageReceivedEvent(string address, NetworkStream stream, byte[] message)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, new TcpMessageEventArgs(address, stream, message));
            }
        }

        /// <summary>
        /// Releases all resources used by the TCP server.
        /// </summary>
        public void Dispose()
        {
            // Stopping the listener makes the blocked accept call throw, which ends the accept
            // loop; already connected clients are closed here and each client's task removes it.
            if (_isRunning)
            {
                _server.Stop();
                _isRunning = false;
                lock (_lockObj)
                {
                    foreach (TcpClient client in _clients.Keys)
                    {
                        client.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the TCP connection by disposing of the TCP server resource.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Starts the TCP server if not already running, and handles client connections,
        /// message exchange, and disconnections asynchronously.
        /// </summary>
        public void Open()
        {
            if (_isRunning)
            {
                return;
            }
            // The flag is set before the listener starts so the accept loop sees it as true when
            // the task begins.
            _isRunning = true;
            _server.Start();
            // The accept loop runs on a pool task so Open returns immediately; the discard shows
            // the task is not awaited and its exceptions are not observed.
            _ = Task.Run(() =>
            {
                while (_isRunning)
                {
                    try
                    {
                        // AcceptTcpClient blocks until a client arrives; when the listener is
                        // stopped the call throws, the outer catch swallows it, and the loop ends
                        // because the running flag was cleared before stopping.
                        var client = _server.AcceptTcpClient();
                        RaiseConnectedEvent(client); // Raise Connected event

                        // Each client gets its own task so one slow or silent client cannot delay
                        // accepting others or reading from other clients.
                        _ = Task.Run(() =>
                        {
                            try
                            {
                                using (var stream = client.GetStream())
                                {
                                    // The remote endpoint text is captured once and becomes the
                                    // client's identity for MessageReceived and for the
                                    // address-based TryWrite; two clients can only collide here if
                                    // they share both address and port.
                                    var address = client.Client.RemoteEndPoint.ToString();

                                    // The client is added only after its stream is obtained, so
                                    // broadcasts never see a client without a stream; the
                                    // Connected event has already fired by then, so a handler that
                                    // writes at once by address may not find it yet.
                                    lock (_lockObj)
                                    {
                                        _clients.Add(client, stream); // Add client to the list
                                    }
                                    // This loop has no exit condition; the client leaves it only
                                    // through an exception, which is what triggers removal and the
                                    // Disconnected event.
                                    while (true)
                                    {                                        
                                        if (stream.DataAvailable)
                                        {
                                            // The buffer is sized to the bytes already received,
                                            // so one message event carries whatever has arrived so
                                            // far; a sender's single write may be split over
                                            // several events or several writes merged into one.
                                            var buffer = new byte[client.Available];
                                            // The number of bytes actually read is not checked, so
                                            // the event always receives the whole buffer.
                                            stream.Read(buffer, 0, buffer.Length);
                                            RaiseMessageReceivedEvent(address, stream, buffer); // Raise MessageReceived event                                            
                                        }
                                        else
                                        {
                                            // Polling with a short sleep keeps the loop from
                                            // spinning on a core while no data is waiting, at the
                                            // cost of up to about 10 ms extra latency per message.
                                            // A readable socket with no data means the peer closed
                                            // the connection.
                                            if (client.Client.Poll(0, SelectMode.SelectRead) && client.Client.Available == 0)
                                            {
                                                throw new SocketException((int)SocketError.ConnectionReset);
                                            }
                                            Thread.Sleep(10);
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Removal and close happen under the same lock the broadcasts
                                // hold, so a broadcast never enumerates the dictionary while it is
                                // being changed.
                                lock (_lockObj)
                                {
                                    _clients.Remove(client); // Remove client when disconnected
                                    client.Close();
                                }
                                // Disconnected is raised outside the lock so a handler can call
                                // back into the server without blocking other client tasks.
                                RaiseDisconnectedEvent(client); // Raise Disconnected event
                            }
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Attempts to write a message to the specified network stream in a thread-safe manner.
        /// If an exception occurs during the write operation, the method returns false indicating failure. Otherwise, it returns true.
        /// </summary>
        /// <param name="stream">The network stream to which the message should be written.</param>
        /// <param name="message">The message to be written to the network stream.</param>
        /// <returns>True if the message was successfully written to the network stream; otherwise, false.</returns>
        public bool TryWrite(NetworkStream stream, byte[] message)
        {
            try
            {
                // All writes share one lock so two messages sent from different threads are never
                // interleaved on any stream, even for different clients.
                lock (_lockWrite)
                {
                    TcpHelper.WriteMessage(stream, message);
                }
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to write a message to the specified network stream. This method uses a lock to ensure thread safety.
        /// </summary>
        /// <param name="stream">The network stream to write the message to.</param>
        /// <param name="message">The message to write to the network stream.</param>
        /// <returns>True if the message was successfully written to the stream; otherwise, false.</returns>
        public bool TryWrite(NetworkStream stream, string message)
        {
            try
            {    
                lock (_lockWrite)
                {
                    TcpHelper.WriteMessage(stream, message);
                }
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to write a message to all connected clients.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void TryWrite(string message)
        {
            // Holding the client lock during the whole broadcast keeps the dictionary stable while
            // it is enumerated; a client cannot be added or removed until every write finishes.
            lock (_lockObj)
            {
                foreach (TcpClient client in _clients.Keys)
                {
                    try
                    {
                        NetworkStream stream = _clients[client];
                        // The inner TryWrite already returns false on failure, so a client whose
                        // write fails is skipped and the broadcast continues.
                        TryWrite(stream, message);
                    }
                    catch (Exception ex) { }
                }
            }
        }

        /// <summary>
        /// Attempts to write a byte array message to all connected clients.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void TryWrite(byte[] message)
        {
            lock (_lockObj)
            {
                foreach (TcpClient client in _clients.Keys)
                {
                    try
                    {
                        NetworkStream stream = _clients[client];
                        TryWrite(stream, message);
                    }
                    catch (Exception ex) { }
                }
            }
        }

        /// <summary>
        /// Attempts to write a message to the network stream of a client identified by the address.
        /// </summary>
        /// <param name="address">The address of the client.</param>
        /// <param name="message">The message to write to the client's network stream.</param>
        /// <returns>True if the message was successfully written to the client's network stream; otherwise, false.</returns>
        public bool TryWrite(string address, string message)
        {
            try
            {
                NetworkStream stream = null;
                // Only the lookup is done under the client lock; the write happens after it is
                // released so a slow write does not block connects and disconnects.
                lock (_lockObj)
                {
                    foreach (TcpClient client in _clients.Keys)
                    {
                        // The address must match the endpoint text exactly, such as the value
                        // given in MessageReceived; the first match wins.
                        if (client.Client.RemoteEndPoint.ToString().Equals(address))
                        {
                            stream = _clients[client];
                            break;
                        }
                    }
                }
                // A missing address returns false the same way as a failed write, so callers
                // cannot tell the two cases apart.
                if (stream != null)
                {
                    lock (_lockWrite)
                    {
                        TcpHelper.WriteMessage(stream, message);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}

namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// Represents a bi-directional dictionary that allows bidirectional lookups between keys and values.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
    public class BiDirectionalDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _forward;
        private Dictionary<TValue, TKey> _reverse;

        /// <summary>
        /// Represents a bi-directional dictionary that allows bidirectional lookups between keys and values.
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        public BiDirectionalDictionary()
        {
            _forward = new Dictionary<TKey, TValue>();
            _reverse = new Dictionary<TValue, TKey>();
        }

        /// <summary>
        /// Gets a read-only dictionary of key-value pairs in the reverse order.
        /// </summary>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <value>
        /// A read-only dictionary where the values are of type TValue and the keys are of type TKey.
        /// </value>
        public IReadOnlyDictionary<TValue, TKey> Reverse
        {
            get { return _reverse; }
        }

        /// <summary>
        /// Gets the read-only dictionary that represents the forward mapping between key and value.
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        /// <value>
        /// The forward mapping dictionary between key and value, which is read-only.
        /// </value>
        public IReadOnlyDictionary<TKey, TValue> Forward
        {
            get { return _forward; }
        }

        /// <summary>
        /// Adds a key-value pair to the dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        /// <param name="key">The key to add.</param>
        /// <param name="value">The value to add.</param>
        /// <exception cref="ArgumentException">Thrown when the key already exists in the dictionary.</exception>
        /// <exception cref="ArgumentException">Thrown when the value already exists in the dictionary.</exception>
        public void Add(TKey key, TValue value)
        {
            // Both directions are checked before either dictionary is changed, so a rejected add
            // leaves the two maps consistent; one key always maps to one value and back.
            if (_forward.ContainsKey(key))
            {
                throw new ArgumentException("Key already exists in the dictionary.", nameof(key));
            }
            if (_reverse.ContainsKey(value))
            {
                throw new ArgumentException("Value already exists in the dictionary.", nameof(value));
            }

            // Null keys or values make the underlying dictionary throw here.
            _forward.Add(key, value);
            _reverse.Add(value, key);
        }

        /// <summary>
        /// Attempts to retrieve the value associated with the specified key from the dictionary.
        /// </summary>
        /// <typeparam name="TValue">The type of the value in the dictionary.</typeparam>
        /// <param name="key">The key of the value to retrieve.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns><c>true</c> if the dictionary contains an element with the specified key; otherwise, <c>false</c>.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _forward.TryGetValue(key, out value);
        }

        /// <summary>
        /// Attempts to get the key associated with the specified value.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="value">The value to search for.</param>
        /// <param name="key">When this method returns, contains the key associated with the specified value, if the value is found; otherwise, the default value for the type of the key parameter. This parameter is passed uninitialized.</param>
        /// <returns>
        /// True if the key was found; otherwise, false.
        /// </returns>
        public bool TryGetKey(TValue value, out TKey key)
        {
            return _reverse.TryGetValue(value, out key);
        }

        /// <summary>
        /// Retrieves the value associated with the specified key.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="key">The key of the value to retrieve.</param>
        /// <returns>The value associated with the specified key.</returns>
        /// <exception cref="KeyNotFoundException">The property is retrieved and key does not exist in the collection.</exception>
        public TValue GetValue(TKey key)
        {
            return _forward[key];
        }

        /// <summary>
        /// Retrieves the key associated with the specified value from the dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        /// <param name="value">The value for which to retrieve the associated key.</param>
        /// <returns>The key associated with the specified value.</returns>
        public TKey GetKey(TValue value)
        {
            // Throws KeyNotFoundException when the value is not present, the same as GetValue for
            // a missing key.
            return _reverse[value];
        }
    }

    /// <summary>
    /// Represents the event arguments for a property change event in a dictionary, which includes the key of the changed item and the name of the changed property.
    /// </summary>
    public class PropertyChangedDictionaryEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Gets the key associated with the PropertyChangedDictionaryEventArgs.
        /// </summary>
        public object Key { get; private set; }

        public PropertyChangedDictionaryEventArgs(object key, string propertyName)
            : base(propertyName)
        {
            Key = key;
        }
    }

    /// <summary>
    /// Represents a base class for enabling property change notification and implementing the INotifyPropertyChanged interface in a dictionary.
    /// </summary>
    [Serializable]
    public abstract class NotifyPropertyChangedDictionaryBase : NotifyPropertyChangedBase, INotifyPropertyDictionaryChanged
    {
        /// <summary>
        /// Gets or sets the key of the item in the NotifyPropertyChangedDictionaryBase.
        /// </summary>
        /// <remarks>
        /// The key can be used to uniquely identify the item in the dictionary.
        /// It is typically used for retrieval and update operations.
        /// </remarks>
        [XmlIgnore]
        public object Key { get; set; }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change is re-wrapped with this item's Key so a listener on the
            // dictionary can tell which entry changed; a null key is passed on as is.
            base.OnPropertyChanged(sender, new PropertyChangedDictionaryEventArgs(Key, e.PropertyName));
        }
    }


    /// <summary>
    /// Represents a dictionary that allows equality comparison and hash code computation based on its keys and values.
    /// </summary>
    /// <typeparam name="TClass">The type of values that can be stored in the dictionary.</typeparam>
    public class EquatableDictionary<TClass> : Dictionary<string, object>, IEquatable<TClass>
        where TClass : class
    {
        /// <summary>
        /// Gets a collection of properties that should be ignored during equality checks.
        /// </summary>
        /// <remarks>
        /// This collection represents the set of properties that should be excluded when
        /// comparing objects for equality.
        /// </remarks>
        public HashSet<string> IgnoreProperties { get; } =
            new HashSet<string>();

        /// <summary>
        /// Tries to set the value for the specified key in the dictionary. If the key exists, the value is updated; otherwise, no changes are made.
        /// </summary>
        /// <param name="key">The key of the value to set.</param>
        /// <param name="value">The new value to be set.</param>
        /// <returns>True if the value was successfully set; otherwise, false.</returns>
        public bool TrySetValue(string key, object value)
        {
            // Only existing keys are updated; unknown keys are never added, so the key set stays
            // as first filled.
            if (ContainsKey(key))
            {
                this[key] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempts to get the value associated with the specified key and cast it to the specified type.
        /// </summary>
        /// <typeparam name="T">The type of value expected.</typeparam>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, or the default value if the key is not found or the casting fails.</param>
        /// <returns>true if the key is found and the value is successfully cast to the specified type; otherwise, false.</returns>
        public bool TryGetValue<T>(string key, out T value)
        {
            if (base.TryGetValue(key, out object tempValue))
            {
                // Ellenőrizzük, hogy a tempValue típusa T-e vagy leszármazottja
                if (tempValue is T castedValue)
                {
                    value = castedValue;
                    return true;
                }
                else
                {
                    // Megpróbálunk konverziót végezni
                    if (TryConvertValue(tempValue, out T convertedValue))
                    {
                        value = convertedValue;
                        return true;
                    }
                }
            }

            // A missing key and a failed conversion give the same result, default value and false.
            value = default(T);
            return false;
        }

        /// <summary>
        /// Attempts to get the value associated with the specified key.
        /// </summary>
        /// <typeparam name="T">The type of value to get.</typeparam>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="defaultValue">The default value to return if the key is not found.</param>
        /// <returns>The value associated with the specified key, or the default value if the key is not found.</returns>
        public T TryGetValue<T>(string key, T defaultValue = default)
        {
            if (base.TryGetValue(key, out object tempValue))
            {
                // Ellenőrizzük, hogy a tempValue típusa T-e vagy leszármazottja
                if (tempValue is T castedValue)
                {
                    return castedValue;
                }
                else
                {
                    // Megpróbálunk konverziót végezni
                    if (TryConvertValue(tempValue, out T convertedValue))
                    {
                        return convertedValue;
                    }
                }
            }

            return defaultValue;
        }

        private bool TryConvertValue<T>(object value, out T convertedValue)
        {
            convertedValue = default;
            try
            {
                // ChangeType needs an IConvertible source, so other types throw and the method
                // reports failure instead.
                convertedValue = (T)Convert.ChangeType(value, typeof(T));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the specified instance of TClass is equal to the current instance.
        /// </summary>
        /// <param name="other">The instance of TClass to compare with the current instance.</param>
        /// <returns>true if the specified instance of TClass is equal to the current instance; otherwise, false.</returns>
        public bool Equals(TClass other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other is null)
            {
                return false;
            }
            // Equality compares hash codes first and then the entries themselves; entries in
            // IgnoreProperties are left out of both sides.
            int hash = GetHashCode();
            int otherHash = other.GetHashCode();
            if (hash != otherHash)
            {
                return false;
            }
            var otherDictionary = other as EquatableDictionary<TClass>;
            return otherDictionary is null
                || (EntriesContained(this, otherDictionary) && EntriesContained(otherDictionary, this));
        }

        private static bool EntriesContained(EquatableDictionary<TClass> source, EquatableDictionary<TClass> target)
        {
            foreach (var pair in source)
            {
                if (pair.Value == null || source.IgnoreProperties.Contains(pair.Key))
                {
                    continue;
                }
                if (target.IgnoreProperties.Contains(pair.Key)
                    || !target.TryGetValue(pair.Key, out object targetValue)
                    || !ValuesEqual(pair.Value, targetValue))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool ValuesEqual(object first, object second)
        {
            if (first is Array && second is Array && first.GetType() == second.GetType())
            {
                dynamic comparer = Activator.CreateInstance(typeof(ArrayEqualityComparer<>).MakeGenericType(first.GetType().GetElementType()));
                return comparer.Equals((dynamic)first, (dynamic)second);
            }
            return object.Equals(first, second);
        }

        public override bool Equals(object other)
        {
            // Only objects of exactly the same runtime type compare equal, so a derived instance
            // never equals a base instance.
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }

            return Equals((TClass)other);
        }

        /// <summary>
        /// Generates a hash code for the EquatableDictionary based on its contents.
        /// </summary>
        /// <returns>The generated hash code.</returns>
        /// <remarks>
        /// This method iterates over all the keys and values in the dictionary, calculating the hash code based on a predefined formula.
        /// It adds the hash codes of the values to the current hash code, so the order of the entries does not matter.
        /// If a value is an array, it uses an ArrayEqualityComparer to generate the hash code and then combines it with the current hash code.
        /// The hash code returned is intended to provide a consistent algorithm for comparing objects of this type.
        /// </remarks>
        public override int GetHashCode()
        {
            // The value hashes are summed, so equal contents added in a different order hash the
            // same.
            int hash = 0;
            foreach (var key in this.Keys)
            {
                if (!IgnoreProperties.Contains(key))
                {
                    var value = this[key];
                    // Null values add nothing, so a key holding null hashes the same as a missing
                    // key.
                    if (value != null)
                    {                        
                        // Arrays are hashed by their elements rather than by reference, so two
                        // separate arrays with the same contents add the same value.
                        if (value is Array)
                        {
                            var comparerType = typeof(ArrayEqualityComparer<>);
                            // The comparer type is built at run time from the array's element type
                            // and called through dynamic binding, since the element type is only
                            // known then.
                            dynamic comparer = Activator.CreateInstance(comparerType.MakeGenericType(value.GetType().GetElementType()));
                            // Dinamikus hívás a GetHashCode-hoz
                            hash = hash + comparer.GetHashCode((dynamic)value);
                        }
                        else
                        {
                            // Overflow wraps silently because the code runs unchecked by default,
                            // which is harmless for a hash.
                            hash = hash + value.GetHashCode();
                        }
                    }
                }
            }
            // Subclasses can fold in extra state here; the base version returns the hash
            // unchanged.
            hash = IncludeIntoHashCode(hash);
            return hash;
        }

        /// <summary>
        /// Computes a new hash code by incorporating the current hash code. This method allows for customization of the hash code calculation
        /// based on additional properties or subclass-specific data.
        /// </summary>
        /// <param name="currentHashCode">The current hash code.</param>
        /// <returns>The modified hash code.</returns>
        protected virtual int IncludeIntoHashCode(int currentHashCode)
        {
            return currentHashCode;
        }

        /// <summary>
        /// Compares the contents of two EquatableDictionary instances for equality.
        /// </summary>
        /// <typeparam name="TClass">The type of values in the EquatableDictionary.</typeparam>
        /// <param name="lhs">The left-hand side EquatableDictionary to compare.</param>
        /// <param name="rhs">The right-hand side EquatableDictionary to compare.</param>
        /// <returns>
        /// True if the contents of the two dictionaries are equal; otherwise, false.
        /// </returns>
        public static bool operator ==(EquatableDictionary<TClass> lhs, EquatableDictionary<TClass> rhs)
        {
            // Two nulls are equal and null is never equal to an instance.
            if (lhs is null)
            {
                return rhs is null;
            }

            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Compares the values of two EquatableDictionary objects to determine whether they are not equal.
        /// </summary>
        /// <typeparam name="TClass">The type of values in the dictionaries.</typeparam>
        /// <param name="lhs">The left-hand side EquatableDictionary object.</param>
        /// <param name="rhs">The right-hand side EquatableDictionary object.</param>
        /// <returns>True if the dictionaries are not equal; otherwise, false.</returns>
        public static bool operator !=(EquatableDictionary<TClass> lhs, EquatableDictionary<TClass> rhs)
        {
            return !(lhs == rhs);
        }
    }

    internal sealed class ArrayEqualityComparer<T> : IEqualityComparer<T[]>
    {
        private static readonly EqualityComparer<T> elementComparer = EqualityComparer<T>.Default;

        public bool Equals(T[] first, T[] second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // Arrays of different length are never equal, so the element loop can index both
            // safely.
            if (first.Length != second.Length)
            {
                return false;
            }

            for (int i = 0; i < first.Length; i++)
            {
                if (!elementComparer.Equals(first[i], second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(T[] array)
        {
            // A null array hashes to 0, which differs from an empty array's 17.
            if (array == null) return 0;

            int hash = 17;
            foreach (T element in array)
            {
                // Each element is folded in with a factor of 31 so order matters; for example
                // elements hashing 1 then 2 give (17*31+1)*31+2 = 16370.
                hash = hash * 31 + elementComparer.GetHashCode(element);
            }
            return hash;
        }
    }



    /// <summary>
    /// Represents a read-only version of a ListWithEvents.
    /// </summary>
    /// <typeparam name="T">The type of elements in the list.</typeparam>
    public class ReadOnlyListWithEvents<T> : IList<T>, IList, IReadOnlyList<T>, IDisposable
    {
        private ListWithEvents<T> _list;

        /// <summary>
        /// Initializes a new instance of the ReadOnlyListWithEvents class.
        /// </summary>
        /// <param name="list">The underlying ListWithEvents to create a read-only wrapper for.</param>
        public ReadOnlyListWithEvents(ListWithEvents<T> list)
        {
            // The wrapper keeps a reference to the source list and subscribes to all six events,
            // so it stays alive as long as the list does until Dispose removes the handlers.
            _list = list;

            _list.SuspendableBeforeListChanged += _list_SuspendableBeforeListChanged;
            _list.SuspendableListIsChanging += _list_SuspendableListIsChanging;
            _list.SuspendableListChanged += _list_SuspendableListChanged;
            _list.BeforeListChanged += _list_BeforeListChanged;
            _list.ListIsChanging += _list_ListIsChanging;
            _list.ListChanged += _list_ListChanged;
        }

        /// <summary>
        /// Gets the element at the specified index in the read-only list.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        /// <returns>The element at the specified index.</returns>
        public T this[int index] { get { return _list[index]; } set { } }

        /// <summary>
        /// Gets or sets the element at the specified index in the read-only list.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        object IList.this[int index] { get { return ((IList)_list)[index]; } set { } }

        /// <summary>
        /// Gets the number of elements contained in the ReadOnlyListWithEvents.
        /// </summary>
        public int Count { get { return _list.Count; } }

        /// <summary>
        /// Gets a value indicating whether the ReadOnlyListWithEvents is read-only.
        /// </summary>
        public bool IsReadOnly { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether the ReadOnlyListWithEvents is a fixed size.
        /// </summary>
        public bool IsFixedSize { get { return true; } }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ReadOnlyListWithEvents.
        /// </summary>
        object ICollection.SyncRoot { get { return ((ICollection)_list).SyncRoot; } }

        /// <summary>
        /// Gets a value indicating whether access to the ReadOnlyListWithEvents is synchronized.
        /// </summary>
        public bool IsSynchronized { get { return false; } }


        /// <summary>
        /// Occurs when the list is changing before the change takes effect.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> SuspendableListIsChanging;

        /// <summary>
        /// Occurs when the list has been changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> SuspendableListChanged;

        /// <summary>
        /// Occurs when the list has been changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> ListChanged;

        /// <summary>
        /// Occurs when the list is changing before the change takes effect.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> ListIsChanging;

        /// <summary>
        /// Occurs when the list is changing before the change takes effect.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> SuspendableBeforeListChanged;

        /// <summary>
        /// Occurs when the list is changing before the change takes effect.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListChangedEventArgs<T>> BeforeListChanged;


        /// <summary>
        /// Each handler forwards the event with this view as the sender, passing the same event
        /// args on unchanged.
        /// </summary>
        private void _list_SuspendableBeforeListChanged(object sender, ListChangedEventArgs<T> e)
        {
            SuspendableBeforeListChanged?.Invoke(this, e);
        }

        private void _list_SuspendableListIsChanging(object sender, ListChangedEventArgs<T> e)
        {
            SuspendableListIsChanging?.Invoke(this, e);
        }

        private void _list_SuspendableListChanged(object sender, ListChangedEventArgs<T> e)
        {
            SuspendableListChanged?.Invoke(this, e);
        }

        private void _list_BeforeListChanged(object sender, ListChangedEventArgs<T> e)
        {
            BeforeListChanged?.Invoke(this, e);
        }

        private void _list_ListIsChanging(object sender, ListChangedEventArgs<T> e)
        {
            ListIsChanging?.Invoke(this, e);
        }

        private void _list_ListChanged(object sender, ListChangedEventArgs<T> e)
        {
            ListChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Disposes the resources used by the ReadOnlyListWithEvents.
        /// </summary>
        public void Dispose()
        {
            // Dispose only detaches the handlers; the wrapped list is left untouched and further
            // reads still go to it.
            _list.SuspendableBeforeListChanged -= _list_SuspendableBeforeListChanged;
            _list.SuspendableListIsChanging -= _list_SuspendableListIsChanging;
            _list.SuspendableListChanged -= _list_SuspendableListChanged;
            _list.BeforeListChanged -= _list_BeforeListChanged;
            _list.ListIsChanging -= _list_ListIsChanging;
            _list.ListChanged -= _list_ListChanged;
        }


        /// <summary>
        /// Adds an item to the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="item">The item to add to the list.</param>
        public void Add(T item)
        {
            // nothing,
        }

        /// <summary>
        /// Adds an item to the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="value">The item to add to the list.</param>
        /// <returns>The zero-based index of the added item.</returns>
        public int Add(object value)
        {
            // nothing,
            return -1;
        }

        /// <summary>
        /// Clears the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        public void Clear()
        {
            // nothing,
        }

        /// <summary>
        /// Determines whether the specified item exists in the read-only list.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>true if the item exists in the list; otherwise, false.</returns>
        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        /// <summary>
        /// Determines whether the specified object exists in the read-only list.
        /// </summary>
        /// <param name="value">The object to check.</param>
        /// <returns>true if the object exists in the list; otherwise, false.</returns>
        bool IList.Contains(object value)
        {
            return ((IList)_list).Contains(value);
        }

        /// <summary>
        /// Copies the elements of the read-only list to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from the read-only list.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }


        /// <summary>
        /// Copies the elements of the read-only list to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from the read-only list.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_list).CopyTo(array, index);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the read-only list.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the read-only list.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Determines the index of a specific item in the read-only list.
        /// </summary>
        /// <param name="item">The item to locate in the read-only list.</param>
        /// <returns>The index of the item if found in the list; otherwise, -1.</returns>
        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// Determines whether the specified value is in the read-only list.
        /// </summary>
        /// <param name="value">The value to locate in the read-only list.</param>
        /// <returns>true if the value is found in the read-only list; otherwise, false.</returns>
        int IList.IndexOf(object value)
        {
            return ((IList)_list).IndexOf(value);
        }

        /// <summary>
        /// Inserts an item into the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="index">The zero-based index at which the item should be inserted.</param>
        /// <param name="item">The item to insert into the list.</param>
        public void Insert(int index, T item)
        {
            // nothing
        }

        /// <summary>
        /// Inserts an item into the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="index">The zero-based index at which the item should be inserted.</param>
        /// <param name="value">The item to insert into the list.</param>
        public void Insert(int index, object value)
        {
            // nothing,
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="item">The item to remove from the list.</param>
        /// <returns>true if the item was successfully removed; otherwise, false.</returns>
        public bool Remove(T item)
        {
            // nothing,
            return false;
        }

        /// <summary>
        /// Removes the first occurrence of a specific value from the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="value">The value to remove from the list.</param>
        public void Remove(object value)
        {
            // nothing
        }

        /// <summary>
        /// Removes the item at the specified index from the read-only list.
        /// This method does nothing and is designed for implementing a read-only view of a list.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            // nothing
        }

        /// <summary>
        /// Returns an enumerator that iterates through the read-only list.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the list.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Searches the read-only list for an element that matches the conditions defined by the specified predicate, and returns the first occurrence within the entire list.
        /// </summary>
        /// <param name="match">The predicate that defines the conditions of the element to search for.</param>
        /// <returns>The found element, or the default value of type T if no matching element is found.</returns>
        /// <exception cref="System.ArgumentNullException">match is null.</exception>
        public T Find(Predicate<T> match)
        {
            return _list.Find(match);
        }

        /// <summary>
        /// Searches the read-only list for an element that matches the conditions defined by the specified predicate and returns the zero-based index of the first occurrence within the entire list.
        /// </summary>
        /// <param name="match">The predicate that defines the conditions of the element to search for.</param>
        /// <returns>The zero-based index of the first occurrence of an element that matches the conditions defined by match, if found; otherwise, -1.</returns>
        /// <exception cref="System.ArgumentNullException">match is null.</exception>
        public int FindIndex(Predicate<T> match)
        {
            return _list.FindIndex(match);
        }

        /// <summary>
        /// Searches the read-only list for an element that matches the conditions defined by the specified predicate and returns the zero-based index of the first occurrence within the entire list.
        /// </summary>
        /// <param name="startIndex">The starting index to begin the search.</param>
        /// <param name="match">The predicate that defines the conditions of the element to search for.</param>
        /// <returns>The zero-based index of the first occurrence of an element that matches the conditions defined by match, if found; otherwise, -1.</returns>
        /// <exception cref="System.ArgumentNullException">match is null.</exception>
        public int FindIndex(int startIndex, Predicate<T> match)
        {
            return _list.FindIndex(startIndex, match);
        }

        /// <summary>
        /// Searches the read-only list for an element that matches the conditions defined by the specified predicate and returns the zero-based index of the first occurrence within the entire list.
        /// </summary>
        /// <param name="startIndex">The starting index to begin the search.</param>
        /// <param name="count">The number of elements to search.</param>
        /// <param name="match">The predicate that defines the conditions of the element to search for.</param>
        /// <returns>The zero-based index of the first occurrence of an element that matches the conditions defined by match, if found; otherwise, -1.</returns>
        /// <exception cref="System.ArgumentNullException">match is null.</exception>
        public int FindIndex(int startIndex, int count, Predicate<T> match)
        {
            return _list.FindIndex(startIndex, count, match);
        }

        /// <summary>
        /// Searches for elements in the read-only list that match the conditions defined by the specified predicate.
        /// </summary>
        /// <param name="match">The predicate that defines the conditions of the elements to search for.</param>
        /// <returns>An enumerable collection of elements that match the conditions defined by the match predicate.</returns>
        /// <exception cref="System.ArgumentNullException">match is null.</exception>
        public List<T> FindAll(Predicate<T> match)
        {
            return _list.FindAll(match);
        }

        /// <summary>
        /// Retrieves the index of all matching elements from the read-only list.
        /// </summary>
        /// <param name="match">The predicate used to find matching elements.</param>
        /// <returns>A list of indexes of all matching elements from the read-only list.</returns>
        public List<int> FindAllIndexes(Predicate<T> match)
        {
            return _list.FindAllIndexes(match);
        }
    }


}

namespace Solrilor.Utils
{
    /// <summary>
    /// Defines the different script types that can be used when formatting units.
    /// </summary>
    public enum ScriptType
    {
        None,
        Superscript,
        Subscript
    }

    /// <summary>
    /// Defines the different ways of containing a substring in a text.
    /// </summary>
    public enum ContainsType
    {
        /// <summary>
        /// Matches the text anywhere.
        /// </summary>
        Everywhere,  // A bármely helyen való tartalmazás
        /// <summary>
        /// Matches only at the start of the text.
        /// </summary>
        Start,       // Csak az elején való tartalmazás
        /// <summary>
        /// Matches only at the end of the text.
        /// </summary>
        End          // Csak a végén való tartalmazás
    }
}

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// Defines the types of unit tokens that can be used in unit expressions.
    /// </summary>
    public enum UnitToken
    {
        None,
        Dot,
        Unit,
        Division
    }

    /// <summary>
    /// Defines the common quantity names used in engineering and scientific measurements.
    /// </summary>
    public enum QuantityName
    {       
        None,
        Custom,
        Length,
        Area,
        Time,
        Pressure,
        ElectricPotential,
        ElectricCurrent,
        ElectricCharge,
        Force,
        Acceleration,
        Speed,
        Temperature,
        Mass,
        Energy,
        Ratio,
        Frequency,
        Torque
    }
}
