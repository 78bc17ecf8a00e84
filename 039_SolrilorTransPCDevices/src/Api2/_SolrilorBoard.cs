/*
 * Low-level access to one board: each call forwards its arguments to the board's connector,
 * together with the board's system device index and board index.
 */
using System;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Gives low-level read and write access to a board.
    /// </summary>
    public class _SolrilorBoard
    {
        Board board;

        public _SolrilorBoard(Board board)
        {
            this.board = board;
        }

        public void WriteDevice<T>(Int32 type, T data, UInt32 aux1, UInt32 aux2)
        {
            board.Connector.WriteDevice<T>(board.Device.SystemDeviceIndex, board.BoardIndex, type, data, aux1, aux2);
        }

        /// <summary>
        /// Shorthand overload that sends 0 for both auxiliary values.
        /// </summary>
        public void WriteDevice<T>(Int32 type, T data)
        {
            UInt32 aux1 = 0;
            UInt32 aux2 = 0;
            WriteDevice<T>(type, data, aux1, aux2);
        }

        /// <summary>
        /// Data is passed by ref so the connector can fill in or replace the caller's value.
        /// </summary>
        public void ReadDevice<T>(Int32 type, ref T data, UInt32 aux1, UInt32 aux2)
        {
            board.Connector.ReadDevice<T>(board.Device.SystemDeviceIndex, board.BoardIndex, type, ref data, aux1, aux2);
        }

        public void ReadDevice<T>(Int32 type, ref T data)
        {
            UInt32 aux1 = 0;
            UInt32 aux2 = 0;
            ReadDevice<T>(type, ref data, aux1, aux2);
        }

        /// <summary>
        /// Passes the amplifier number and the byte buffer straight to the connector; the same
        /// buffer is used for both directions.
        /// </summary>
        public void ReadWriteTwi(Int32 amplifier, byte[] data)
        {
            board.Connector.ReadWriteTwi(board.Device.SystemDeviceIndex, board.BoardIndex, amplifier, data);
        }
    }
}
