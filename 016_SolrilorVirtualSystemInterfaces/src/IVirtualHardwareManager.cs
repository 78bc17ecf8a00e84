/*
 * Service contract for editing a virtual hardware configuration of devices, boards and inputs,
 * with IVirtualHardwareEvents as its callback contract. Subscribed clients therefore need a duplex
 * channel to receive change notifications. Objects cross the wire as Vhm data contracts and are
 * referred to by string ids. Members without OperationContract are not reachable through the
 * service: SystemId, DemoMode, Devices, the events, StartResolvingBoardLinks, VhmTpcAccess,
 * GetObjectWithId and LockObj. They serve only in-process callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using Solrilor.Utils.Collections;
using System.ServiceModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    [ServiceContract(CallbackContract=typeof(IVirtualHardwareEvents))]
    public interface IVirtualHardwareManager : ILockManager, IDisposable
    {
        #region Services

        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        void NewConfig();

        /// <summary>
        /// One-way: the caller returns once the message is sent, gets no result and receives no
        /// fault if saving fails on the service side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SaveConfig();

        [OperationContract]
        VhmXmlSystem GetConfig();

        [OperationContract]
        Boolean LoadConfig(VhmXmlSystem system);

        [OperationContract]
        Boolean LoadFromHardwareSettings(string xmlTpcSettings);


        [OperationContract]
        void SaveVirtualHardwareSettings();

        /// <summary>
        /// One-way, so the client gets no confirmation or fault telling whether the subscription
        /// took effect.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SubscribeToEvents();

        [OperationContract(IsOneWay = true)]
        void UnsubscribeToEvents();

        int SystemId { get; }

        Boolean DemoMode { get; set; }

        #endregion

        // The services that access the actual lists of devices, boards, and inputs:
        // GetXXXX(), UpdateXXXX(), AddXXXX() and RemoveXXXX().
        #region Device, Board and Input services

        [OperationContract]
        VhmDevice[] GetDevices();

        [OperationContract]
        VhmBoard[] GetBoards(string deviceId);

        [OperationContract]
        VhmInput[] GetInputs(string boardId);

        [OperationContract]
        Boolean UpdateDevice(VhmDevice device);

        [OperationContract]
        Boolean UpdateBoard(VhmBoard board);

        [OperationContract]
        Boolean UpdateInput(VhmInput input);

        [OperationContract]
        VhmDevice AddDevice();

        [OperationContract]
        VhmBoard AddBoard(string deviceId, VhmBoardConfig config);

        [OperationContract]
        VhmInput AddInput(string boardId);

        [OperationContract]
        void RemoveDevice(string deviceId);

        [OperationContract]
        void RemoveBoard(string boardId);

        [OperationContract]
        void RemoveInput(string inputId);


        ListWithEvents<IVirtualDevice> Devices { get; }

        #endregion

        // The two universal actor/listener services for accessing library settings:
        // GetVhmSettings() and SetVhmSettings()
        #region Universal Actor/Listener services

        event EventHandler<ListChangedEventArgs<IVirtualDevice>> DevicesChanged;
        event EventHandler<ListChangedEventArgs<IVirtualBoard>> BoardsChanged;

        [OperationContract]
        VhmSettings GetVhmSettings();

        [OperationContract]
        void SetVhmSettings(VhmSettings settings);

        #endregion

        // The one service for forcing a response from the service, similar to a TCP echo 
        // service.
        #region Echo service

        [OperationContract]
        void Ping();

        #endregion

        #region Hardware resolver services

        [OperationContract]
        List<VhmBoardConfigurationInfo> GetBoardConfigurationInfo();

        void StartResolvingBoardLinks();

        #endregion

        ITpcAccess VhmTpcAccess { get; }

        T GetObjectWithId<T>(string id);

        object LockObj { get; }
    }
}
