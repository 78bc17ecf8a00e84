using Solrilor.Devices.Finder;
using Solrilor.Devices.Layout;
using System;
using System.Collections.Generic;


namespace Solrilor.Devices
{
    /// <summary>
    /// System gets one for each connection from CommunicatorSelector and wraps it in a Device.
    /// Implementations come from plugins loaded by PluginDeviceCommunicators.
    /// </summary>
    public interface IDeviceCommunicator
    {
        /// <summary>
        /// interne ID sollte aus der Seriennummer bestehen
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Url des Geräts
        /// </summary>
        ConnectionInfo Connection { get; }

        /// <summary>
        ///  Geräteinfo (Typ, Seriennummer)
        /// </summary>
        DeviceInfo Info { get; }

        /// <summary>
        /// something is recorded
        /// </summary>
        bool IsRecording { get; }

        /// <summary>
        /// Communicator connected to device
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Is GetRawData supportet ?
        /// </summary>
        bool HasRawData { get; }

        /// <summary>
        /// Is the Envelope feature supported ?
        /// </summary>
        bool HasEnvelope { get; }

        /// <summary>
        /// Needed for Simulation !
        /// </summary>
        IDeviceStatusManipulator DeviceStatusManipulator { get; set; }

        /// <summary>
        /// If true, Parameters from the Datatree are cached which leads to less requests to the device. 
        /// Needed for Simulation, which queries the Warnigns/Errors as Parameters
        /// </summary>
        bool CacheParameters { get; }


        /// <summary>
        /// der Status hat sich geändert
        /// </summary>
        event EventHandler<DeviceStatusEventArgs> DeviceStatusChanged;

        event EventHandler<ParameterEventArgs> ParameterChanged;

        /// <summary>
        /// Der aktuelle Geräte Status
        /// </summary>
        /// <returns></returns>
        DeviceStatus GetDeviceStatus();

        /// <summary>
        /// Verbindung zum Gerät herstellen
        /// </summary>
        bool Connect();

        /// <summary>
        /// Verbindung zum Gerät trennen
        /// </summary>
        bool Disconnect();

        /// <summary>
        /// Testverbindung
        /// </summary>
        /// <returns></returns>
        bool Ping();

        /// <summary>
        /// Geräte Kommando (start, stop, trigger)
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        bool ExecuteSystemCommand(String command);

        /// <summary>
        /// Geräte Parameter
        /// </summary>
        /// <returns></returns>
        List<ParameterInfo> GetParameters();

        /// <summary>
        /// Geräte Layout
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        LayoutContainer GetLayout(string language);

        /// <summary>
        /// einen Parameter setzen
        /// </summary>
        /// <param name="boardIndex"></param>
        /// <param name="inputIndex"></param>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool SetParameter(int boardIndex, int inputIndex, ParameterAccess parameter, String value);

        /// <summary>
        /// Returns the value as a string, just as SetParameter takes one.
        /// </summary>
        string GetParameter(int boardIndex, int inputIndex, ParameterAccess parameter);

        double[] GetData(int boardIndex, int inputIndex, int blockIdx, long offset, int length);

        /// <summary>
        /// The min/max reads take only a length, unlike the envelope reads of IDataWriterReader,
        /// which also take a number of min/max pairs.
        /// </summary>
        EnvelopeData GetMinMaxData(int boardIndex, int inputIndex, int blockIdx, long offset, int length);

        /// <summary>
        /// Raw reads belong to communicators with HasRawData set, and min/max reads to those with
        /// HasEnvelope set.
        /// </summary>
        int[] GetRawData(int boardIndex, int inputIndex, int blockIdx, long offset, int length);

        EnvelopeRawData GetRawMinMaxData(int boardIndex, int inputIndex, int blockIdx, long offset, int length);

        /// <summary>
        /// The overloads fetch all channels, a fixed length, or only the requested channels.
        /// </summary>
        List<ChannelData> GetDeviceData();

        List<ChannelData> GetDeviceData(int length);

        List<ChannelData> GetDeviceData(HashSet<ChannelRequest> requests);

        /// <summary>
        /// Same arguments as IDataWriterReader.GetTimeMetaData.
        /// </summary>
        TimeMetaData GetTimeMetaData(int boardIndex, int inputIndex, int blockIdx);

        AmplitudeMetaData GetAmplitudeMetaData(int boardIndex, int inputIndex);

        string GetState();

        EventLog GetEventLog();
    }
}
