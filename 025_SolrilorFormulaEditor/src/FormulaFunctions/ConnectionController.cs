/*
 * Picks and owns the transport for one device address. An address containing "COM" gets a
 * SerialCommunication, one that splits into exactly four dot-separated parts gets a
 * NetworkCommunication, and anything else throws NotSupportedException. PlcFunctions keeps one
 * controller per address, locks on Mutex around each exchange and sets Context before use.
 */
using Solrilor.FormulaInterface;
using System;
using System.Collections.Generic;
namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public class ConnectionController : IDisposable
    {
        private ICommunication _communicator;
        private readonly object _mutex = new object();

        public ConnectionController(string connectionAddress,
            Dictionary<string, object> connectionParameters)
        {
            // The COM test runs first, so an address that matches both rules becomes serial.
            if(connectionAddress.Contains("COM"))
            {
                _communicator = new SerialCommunication(connectionAddress, 
                    connectionParameters);
                return ;
            }
            else if(connectionAddress.Split('.').Length == 4)
            {
                _communicator = new NetworkCommunication(connectionAddress, 
                    connectionParameters);
                return;
            }
            throw new NotSupportedException("Connection address is not recognized");
        }

        /// <summary>
        /// Callers lock on this object so that one command and its reply are not interleaved with
        /// another exchange on the same device.
        /// </summary>
        public object Mutex { get { return _mutex; } }

        public bool IsValid { get { return _communicator != null && _communicator.ValidConnection; } }

        public ICommunication Communication { get { return _communicator; } }

        public IIpContext Context
        {
            get { return _communicator.Context; }
            set
            {
                _communicator.Context = value;
            }
        }

        public void Dispose()
        {
            _communicator.Dispose();
        }
    }
}
