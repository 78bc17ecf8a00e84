/*
 * Keeps one process-wide registry of WaveformDataSource chain ends, and builds or reuses averaging
 * and FFT chains for a device, board and input. AddDataSource stores the last source of a chain
 * and forwards its DataChanged as OnDataChanged. It then retries initialization of pending
 * YT-averaging and FFT-listener sources against the registered chains. CreateOrGetDataSource first
 * searches the registry by device, board, input and math type; otherwise it builds an
 * input-to-averaging or input-to-FFT-to-averaging chain and announces it with OnNewDataSource.
 * Removal passes through the BeforeRemovingDataSource veto, and every change to the list happens
 * under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Solrilor.Utils.Collections;
using Solrilor.Graph;
using Solrilor.TpcAccess;

using Solrilor.MeasurementMetaData;
using System.Threading;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.FFT;

namespace Solrilor.DataSources
{
    /// <summary>
    /// The constructor is private, so the single instance is reached only through Instance.
    /// </summary>
    public class TpcDataSourceManager
    {
        #region Members

        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the process.
        /// </summary>
        private static TpcDataSourceManager _manager = null;
        /// <summary>
        /// Guards the adds, removes and clears of _dataSourceList done by AddDataSource,
        /// RemoveDataSource, RemoveAllDataSources and StrippingDataSources.
        /// </summary>
        private static object LockObject = new object();
        /// <summary>
        /// Holds chain ends, not whole chains. AddDataSource keeps it free of entries that compare
        /// equal.
        /// </summary>
        private ListWithEvents<WaveformDataSource> _dataSourceList = new ListWithEvents<WaveformDataSource>();
        #endregion

        #region EventClass


        /// <summary>
        /// Event arguments for BeforeRemovingDataSource, which let a handler veto the removal of
        /// DataSource.
        /// </summary>
        public class DataSourceItem : EventArgs
        {
            #region Members/Properties

            bool _ShouldRemoveItem;
            public bool ShouldRemoveItem
            {
                get
                {
                    return _ShouldRemoveItem;
                }
                set
                {
                    _ShouldRemoveItem = value;
                }
            }

            WaveformDataSource _DataSource;
            public WaveformDataSource DataSource
            {
                get
                {
                    return _DataSource;
                }
                set
                {
                    _DataSource = value;
                }
            }

            #endregion

            #region CTD

            public DataSourceItem(WaveformDataSource DataSource)
            {
                // Removal goes ahead unless some handler sets this to false.
                ShouldRemoveItem = true;
                this.DataSource = DataSource;
            }

            #endregion

        }


        #endregion

        #region Events
        public event EventHandler OnNewDataSource;
        public event EventHandler OnDataSourceRemoved;
        public event EventHandler OnAllDataSourcesRemoved;
        public event EventHandler OnDataChanged;
        /// <summary>
        /// Raised before anything is changed. If any handler clears ShouldRemoveItem,
        /// RemoveDataSource returns false and leaves the registry untouched.
        /// </summary>
        public event EventHandler<DataSourceItem> BeforeRemovingDataSource;

        #endregion

        #region CTD

        private TpcDataSourceManager()
        {

        }

#endregion

        #region Raise Events

        /// <summary>
        /// Handlers receive the manager as sender and share the same item, so the last handler to
        /// set ShouldRemoveItem decides.
        /// </summary>
        private void RaiseBeforeRemovingEvent(DataSourceItem item)
        {
            if (BeforeRemovingDataSource != null)
            {
                BeforeRemovingDataSource(this, item);
            }
        }


        /// <summary>
        /// This and the other single-source raisers pass the data source itself as sender, with
        /// empty arguments.
        /// </summary>
        private void RaiseOnNewDataSourceEvent(WaveformDataSource DataSource)
        {
            if (OnNewDataSource != null)
            {
                OnNewDataSource(DataSource, EventArgs.Empty);
            }
        }

        private void RaiseOnDataSourceRemovedEvent(WaveformDataSource DataSource)
        {
            if (OnDataSourceRemoved != null)
            {
                OnDataSourceRemoved(DataSource, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Here the sender is the snapshot list of every source that was removed, not a single
        /// source.
        /// </summary>
        private void RaiseOnAllDataSourcesRemovedEvent(List<WaveformDataSource> DataSource)
        {
            if (OnAllDataSourcesRemoved != null)
            {
                OnAllDataSourcesRemoved(DataSource, EventArgs.Empty);
            }
        }

        private void RaiseOnDataChanged(WaveformDataSource DataSource)
        {
            if (OnDataChanged != null)
            {
                OnDataChanged(DataSource, EventArgs.Empty);
            }
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// DataChange hook that is called from the last DataSource in a Datadrain chain
        /// There are now derived datasources that can change the DataSource for this reason OnDataChanged is called
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastDataSource_DataChanged(object sender, EventArgs e)
        {
            // Only AddDataSource subscribes this handler, and only to chain ends it stores, so the
            // sender is always a registered WaveformDataSource.
            WaveformDataSource LastDataSource = (WaveformDataSource)sender;
            //forward the updated datasource to a listener
            RaiseOnDataChanged(LastDataSource);

        }
        #endregion

        #region Singleton Access

        public static TpcDataSourceManager Instance
        {
            get
            {
                // The instance is created lazily on first access.
                if (_manager == null)
                {
                    _manager = new TpcDataSourceManager();
                }

                return _manager;
            }
        }

        #endregion

        #region General Manager Access
        /// <summary>
        /// Hooks the last linked datasource
        /// Triggers the re initialization of a Listener
        /// </summary>
        /// <param name="DataSource"></param>
        public void AddDataSource(WaveformDataSource DataSource)
        {
            lock (LockObject)
            {
                // Only the end of the chain is registered, so a caller may pass any source of that
                // chain and still get one entry.
                WaveformDataSource LastDataSource = DataSource.LastLinkedDataSource;
                // A chain end already registered is skipped, which keeps its DataChanged from
                // being subscribed twice.
                if (SearchDataSource(LastDataSource) == null)
                {
                    LastDataSource.DataChanged += LastDataSource_DataChanged;
                    _dataSourceList.Add(LastDataSource);
                    RaiseOnNewDataSourceEvent(LastDataSource);

                    //Raise Data Changed Event this is needed e.g. when a datachange happend to a already added source while it was being initialized
                    LastDataSource.RaiseDataChangedEvent();
                }

                // Runs after every call, even when nothing new was added, so a source left pending
                // by an earlier call gets another try once its partner chain appears.
                foreach (WaveformDataSource src in _dataSourceList)
                {
                    if (!src.IsInitialized)
                    {
                        // Only these two math types are retried; Initialize maps them onto the
                        // chain type they must attach to.
                        if (src.MathType == CalculationType.AvrgFFTListener)
                        {
                            Initialize(src);
                        }
                        else if (src.MathType == CalculationType.AveragingYT)
                        {
                            Initialize(src);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Initialize the datasource using the listener datasource
        /// Sets the math type of the source according to the description
        /// </summary>
        /// <param name="source">Source to be initialized</param>
        private void Initialize(WaveformDataSource source)
        {
            // The description supplies the device, board and input to match. For example, a
            // placeholder with AvrgFFTListener for device 0, board 'A', input 2 is mapped to
            // AveragingYT and looks for a registered chain on 0/'A'/2 that contains an AveragingYT
            // source.
            WaveformDescription description = source.Description;
            CalculationType calculationType = MappingCalculationTypes(description);
            WaveformDataSource ListenerDataSource = SearchDataSource(description.DeviceIndex, description.BoardAddr,
                                                                     description.Input, calculationType);
            if (ListenerDataSource != null)
            {
                // If no matching chain is registered yet, nothing changes and IsInitialized stays
                // false, so a later AddDataSource retries it.
                source.SetMathType(description.MathType);
                source.InitializeDataSource(ListenerDataSource);
                source.IsInitialized = true;
            }
        }

        /// <summary>
        /// Maps calc types for manager according to the initializer type
        /// </summary>
        /// <param name="description">Description containing the type of the initializing id</param>
        /// <returns></returns>
        private CalculationType MappingCalculationTypes(WaveformDescription description)
        {
            // A listener FFT is fed by a YT averaging chain, so AvrgFFTListener maps to
            // AveragingYT; the two averaging types map to themselves.
            switch (description.MathType)
            {
                case CalculationType.AvrgFFTListener:
                    return CalculationType.AveragingYT;
                case CalculationType.AveragingYT:
                    return CalculationType.AveragingYT;
                case CalculationType.AveragingFFT:
                    return CalculationType.AveragingFFT;
                default:
                    // Any other description math type makes Initialize, and with it AddDataSource,
                    // end with this exception.
                    throw new Exception("Can't map this calculation type");
            }
        }

        public bool RemoveDataSource(WaveformDataSource DataSource)
        {
            DataSourceItem item = new DataSourceItem(DataSource);
            RaiseBeforeRemovingEvent(item);
            if (!item.ShouldRemoveItem)
            {
                return false;
            }
            // Looks up the chain end, because that is what the registry stores, while listener
            // deregistration below acts on the source that was passed in.
            WaveformDataSource LastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
            WaveformDataSource Item = SearchDataSource(LastDataSource);
            if (Item != null)
            {
                Item.DataChanged -= LastDataSource_DataChanged;
                // Detaches the passed source from the source it listens to, and then detaches its
                // own listeners, before it leaves the registry.
                if (DataSource.IsListener)
                {
                    DataSource.ListenerDataSource.DeregisterListener(DataSource);
                }
                if (DataSource.HasListeners)
                {
                    DataSource.DeregisterAllListeners();
                }
                // Only the list change is locked; the veto event and the listener deregistration
                // run outside the lock.
                lock (LockObject)
                {
                    if (_dataSourceList.Remove(Item))
                        RaiseOnDataSourceRemovedEvent(Item);
                }
            }
            // Returns true whenever no handler vetoed, also when the chain end was never
            // registered and nothing was removed.
            return true;
        }

        public void RemoveAllDataSources()
        {
            lock (LockObject)
            {
                // The snapshot lets the removed sources be passed to OnAllDataSourcesRemoved after
                // the list is cleared. No BeforeRemovingDataSource is raised here, so removal
                // cannot be vetoed.
                List<WaveformDataSource> DataSources = new List<WaveformDataSource>();
                foreach (WaveformDataSource DataSource in _dataSourceList)
                {
                    DataSources.Add(DataSource);
                    DataSource.DataChanged -= LastDataSource_DataChanged;
                }
                _dataSourceList.Clear();
                RaiseOnAllDataSourcesRemovedEvent(DataSources);
            }
        }


        public void StrippingDataSources()
        {
            lock (LockObject)
            {
                // Removes entries that are no longer the last source of their chain, for example a
                // registered source that has since been given a linked drain. No removal event is
                // raised.
                List<WaveformDataSource> DataSources = new List<WaveformDataSource>();
                foreach (WaveformDataSource DataSource in _dataSourceList)
                {
                    //Remove all nonLast sources
                    if (!DataSource.IsLastDataSource)
                    {
                        DataSources.Add(DataSource);
                    }
                }

                //Do this outside the foreach to not run into problems when removing the item
                foreach (WaveformDataSource DataSource in DataSources)
                {
                    _dataSourceList.Remove(DataSource);
                }
            }
        }


        /// <summary>
        /// SearchAll DataSources with the given types
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public WaveformDataSource[] SearchDataSources(params CalculationType[] types)
        {
            // A source is added once for each matching entry in types. So
            // SearchDataSources(AveragingYT, AveragingYT) lists every AveragingYT source twice,
            // and an empty types list yields an empty array.
            List<WaveformDataSource> found = new List<WaveformDataSource>();
            foreach (WaveformDataSource DataSource in _dataSourceList)
            {
                foreach (CalculationType type in types)
                {
                    if (DataSource.MathType == type)
                    {
                        found.Add(DataSource);
                    }
                }
            }
            return found.ToArray();
        }

        public WaveformDataSource SearchDataSource(WaveformDataSource DataSource)
        {

            // Matches by Equals and returns the first equal entry. Callers treat null as not
            // registered.
            return _dataSourceList.Find(obj => obj.Equals(DataSource));
        }
        /// <summary>
        /// Search Input DataSource with the given parameter
        /// </summary>
        /// <param name="DeviceIndex">DeviceIndex to Find</param>
        /// <param name="BoardIndex">BoardIndex to Find</param>
        /// <param name="InputIndex">InputIndex to Find</param>
        /// <param name="MathType">MathType to Find</param>
        /// <returns></returns>
        public WaveformDataSource SearchDataSource(int DeviceIndex, char BoardIndex, int InputIndex, CalculationType MathType)
        {

            WaveformDataSource ret = _dataSourceList.Find(delegate(WaveformDataSource DataSource)
            {
                // Each registered entry is traced back to the first source of its chain. Only
                // chains that start at a TpcInputDataSource can match.
                WaveformDataSource ActualDataSource = WaveformDataSource.GetFirstDataSource(DataSource);
                if (ActualDataSource is TpcInputDataSource)
                {
                    TpcInputDataSource InputDS = (TpcInputDataSource)ActualDataSource;
                    if (InputDS.DeviceIndex == DeviceIndex && InputDS.BoardAddress == BoardIndex && InputDS.InputNumber == InputIndex)
                    {
                        //TpcDataSourceManager returns the last datasource when searching for a calc type, so using WDS.GetDataSource is correct!
                        if (WaveformDataSource.GetDataSource(ActualDataSource, MathType) != null)
                        {
                            return true;
                        }
                    }
                }
                return false;

            });
            return ret;
        }

        /// <summary>
        /// Returns the Memory DataSource with the given UniqueName
        /// </summary>
        /// <param name="UniqueName"></param>
        /// <returns></returns>
        public WaveformDataSource GetMemorySource(string UniqueName)
        {
            // Matches Name exactly and case-sensitively, returning the first such entry.
            return _dataSourceList.Find(delegate(WaveformDataSource item)
            {

                if (item.Name.Equals(UniqueName))
                {
                    return true;
                }
                return false;
            });
        }

        public List<WaveformDataSource> GetMemorySources(string UniqueName)
        {
            // Like GetMemorySource but returns every entry with exactly this name, possibly an
            // empty list.
            return _dataSourceList.FindAll(delegate(WaveformDataSource item)
            {

                if (item.Name.Equals(UniqueName))
                {
                    return true;
                }
                return false;
            });
        }

        public WaveformDataSource GetMemorySource(string UniqueName, CalculationType type)
        {
            return _dataSourceList.Find(delegate(WaveformDataSource item)
            {

                // Compares names with ToLower on both sides, so "Mem1" matches "MEM1", and the
                // math type must also be equal.
                if (item.Name.ToLower().Equals(UniqueName.ToLower()) && item.MathType == type)
                {
                    return true;
                }
                return false;
            });
        }
        #endregion

        #region YT Averaging DataSource



        private WaveformDataSource CreateYTAveragingDataSource(int DeviceIndex, char BoardIndex, int InputIndex,
                                                          SynchronizationContext context)
        {
            // Builds the chain input → averaging with AveragingYT; the input stays reachable
            // through the chain from the returned averaging source.
            TpcInputDataSource IDS = new TpcInputDataSource(DeviceIndex, BoardIndex, InputIndex);
            TpcAveragingDataSource AvgDataSource = new TpcAveragingDataSource(CalculationType.AveragingYT, false, context);
            IDS.SetLinkedDataDrain(AvgDataSource);

            // Announces the new chain end but does not put it into _dataSourceList.
            RaiseOnNewDataSourceEvent(AvgDataSource);
            return AvgDataSource;
        }

        #endregion

        #region FFT Averaging DataSource
        private WaveformDataSource CreateFFTAveragingDataSource(int DeviceIndex, char BoardIndex, int InputIndex,
                                                          SynchronizationContext context)
        {
            TpcInputDataSource InputDataSource = new TpcInputDataSource(DeviceIndex, BoardIndex, InputIndex);

            // The FFT stage is also given device, board and input, and the chain becomes input →
            // FFT → averaging with AveragingFFT.
            TpcFFTDataSource FFTDataSource = new TpcFFTDataSource(DeviceIndex, BoardIndex, InputIndex, context);
            InputDataSource.SetLinkedDataDrain(FFTDataSource);

            TpcAveragingDataSource AvgDataSource = new TpcAveragingDataSource(CalculationType.AveragingFFT, false, context);
            FFTDataSource.SetLinkedDataDrain(AvgDataSource);

            RaiseOnNewDataSourceEvent(AvgDataSource);
            return AvgDataSource;

        }

        private WaveformDataSource CreateFFTAveragingListenerDataSource(int DeviceIndex, char BoardIndex, int InputIndex, SynchronizationContext context)
        {
            TpcFFTDataSource FFTListenerDataSource = null;
            // Reuses an already registered YT averaging chain for this input, or builds one, so
            // the listener is fed from averaged YT data.
            TpcAveragingDataSource YTAveragingDataSource = (TpcAveragingDataSource)Instance.CreateOrGetDataSource(WaveformDataSourceType.YT, DeviceIndex, BoardIndex, InputIndex, CalculationType.AveragingYT, context);
            if (YTAveragingDataSource != null)
            {
                // Device, board and input are read back from the first source of the chain, which
                // is cast to TpcInputDataSource.
                TpcInputDataSource ds = (TpcInputDataSource)YTAveragingDataSource.FirstLinkedDataSource;
                FFTListenerDataSource = new TpcFFTDataSource(ds.DeviceIndex, ds.BoardAddress, ds.InputNumber, context);
                FFTListenerDataSource.SetMathType(CalculationType.AvrgFFTListener);
                // Registered as a listener of the YT averaging source rather than linked as a
                // drain in the chain.
                YTAveragingDataSource.RegisterListener(FFTListenerDataSource);

                RaiseOnNewDataSourceEvent(FFTListenerDataSource);
                return FFTListenerDataSource;
            }

            //Create a new FFTDataSource and register it to the Manager so it can be initialized correctly when the Datsource ist created
            FFTListenerDataSource = new TpcFFTDataSource(context);
            // The placeholder stays pending until Initialize, run from AddDataSource, finds a YT
            // averaging chain for this input.
            FFTListenerDataSource.IsInitialized = false;
            // Only device, board and input in this description are used for that later lookup.
            WaveformDescription description = new WaveformDescription(DeviceIndex, BoardIndex, InputIndex, 0, Color.Green, false, 0, 0);
            description.MathType = CalculationType.AvrgFFTListener;
            FFTListenerDataSource.Description = description;
            RaiseOnNewDataSourceEvent(FFTListenerDataSource);
            return FFTListenerDataSource;
        }
        #endregion

        #region Create or Geata Datasource

        /// <summary>
        /// Reuse happens only for AveragingFFT and AveragingYT. An AvrgFFTListener request always
        /// builds a new listener, and any other FFT math type gives null.
        /// </summary>
        public WaveformDataSource CreateOrGetDataSource(WaveformDataSourceType type, int DeviceIndex, char BoardIndex, int InputIndex,
                                                   CalculationType MathType, SynchronizationContext context)
        {
            switch (type)
            {
                case WaveformDataSourceType.FFT:
                    {
                        if (MathType == CalculationType.AveragingFFT)
                        {
                            WaveformDataSource value = SearchDataSource(DeviceIndex, BoardIndex, InputIndex, MathType);
                            if (value != null)
                            {
                                return WaveformDataSource.GetLastDataSource(value);
                            }
                            return CreateFFTAveragingDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        else if (MathType == CalculationType.AvrgFFTListener)
                        {
                            return CreateFFTAveragingListenerDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        return null;
                    }
                case WaveformDataSourceType.YT:
                    {
                        if (MathType == CalculationType.AveragingYT)
                        {
                            WaveformDataSource value = SearchDataSource(DeviceIndex, BoardIndex, InputIndex, MathType);
                            if (value != null)
                            {
                                return WaveformDataSource.GetLastDataSource(value);
                            }
                            return CreateYTAveragingDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        else
                        {
                            // For YT with a math type other than AveragingYT, a bare input source
                            // is returned without searching or announcing it.
                            return new TpcInputDataSource(DeviceIndex, BoardIndex, InputIndex);
                        }
                    }
                default:
                    return null;

            }
        }



        public WaveformDataSource CreateOrGetDataSource(WaveformDataSourceType type, string UniqueName, AmplitudeMetaData amplitudeMeta, TimeMetaData timeMeta,
                                                   CalculationType MathType, SynchronizationContext context)
        {
            switch (type)
            {
                case WaveformDataSourceType.FFTMemory:
                    {
                        // Only FFT memory sources with math type FFT are handled; all other
                        // combinations give null.
                        if (MathType == CalculationType.FFT)
                        {
                            // Uses the case-insensitive name lookup that also matches the math
                            // type.
                            WaveformDataSource value = GetMemorySource(UniqueName, MathType);
                            if (value == null)
                            {
                                // This method itself does not register the new source, so a later
                                // call finds it only after it has been added through
                                // AddDataSource.
                                return new TpcFFTDataSource(UniqueName, null, amplitudeMeta, timeMeta);
                            }
                            else
                            {
                                return value;
                            }
                        }
                        return null;
                    }
                default:
                    return null;

            }
        }

        /// <summary>
        ///  Default Datasourceform FFT which is not added to the manager and does not have memory in manager
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <param name="BoardIndex"></param>
        /// <param name="InputIndex"></param>
        /// <param name="MathType"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public WaveformDataSource CreateDataSource(WaveformDataSourceType type, int DeviceIndex, char BoardIndex, int InputIndex,
                                              CalculationType MathType, SynchronizationContext context)
        {
            // Mirrors CreateOrGetDataSource without the registry lookup, so every call builds a
            // new chain or source.
            switch (type)
            {
                case WaveformDataSourceType.FFT:
                    {
                        if (MathType == CalculationType.AveragingFFT)
                        {
                            return CreateFFTAveragingDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        else if (MathType == CalculationType.AvrgFFTListener)
                        {
                            return CreateFFTAveragingListenerDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        return null;
                    }
                case WaveformDataSourceType.YT:
                    {
                        if (MathType == CalculationType.AveragingYT)
                        {
                            return CreateYTAveragingDataSource(DeviceIndex, BoardIndex, InputIndex, context);
                        }
                        else
                        {
                            return new TpcInputDataSource(DeviceIndex, BoardIndex, InputIndex);
                        }
                    }
                default:
                    return null;

            }
        }

        #endregion

        #region General Methods

        public WaveformDataSourceType GetDataSourceType(WaveformDataSource source)
        {
            // AvrgFFTListener counts as FFT because the listener produces spectra, even though it
            // is fed by a YT averaging source.
            switch (source.MathType)
            {
                case CalculationType.None:
                    {
                        return WaveformDataSourceType.YT;
                    }
                case CalculationType.AveragingYT:
                    {
                        return WaveformDataSourceType.YT;
                    }
                case CalculationType.FFT:
                    {
                        return WaveformDataSourceType.FFT;
                    }
                case CalculationType.AveragingFFT:
                    {
                        return WaveformDataSourceType.FFT;
                    }
                case CalculationType.AvrgFFTListener:
                    {
                        return WaveformDataSourceType.FFT;
                    }
                default:
                    // Any math type not listed falls back to YT, so this method never reports
                    // FFTMemory.
                    return WaveformDataSourceType.YT;
            }
        }
        #endregion

    }
}
