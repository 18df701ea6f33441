/*
 * Bridges monitoring clients to two COM acquisition objects, one for CAN and one for LIN, and
 * keeps all state in static fields, so every instance shares one client list and one option set
 * per bus. InitMonitoringDAQ_CAN or _LIN stores the value accessor and connects
 * MonitoringInternalClass as the message receiver. AddMonitoringClient and StartMonitoring merge
 * each client's signal names into its bus's options, and StartMonitoring and StopMonitoring raise
 * or lower controller-enable counters through the value accessor. MonitoringConfigurationChanged
 * then prepares the acquisition, starts or stops it, runs the retrieval timers and writes a timing
 * summary file. Preparation needs the SDF path, the value accessor and one SetMonitoringVariables
 * call for that bus beforehand.
 */
namespace ControlDesk.BusNavigatorInterfacesCD
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using dSPACE.BusNavigator.Automation;
    using dSPACE.BusNavigator.Automation.Internal;
    using dSPACE.BusNavigator.Internal;
    using dSPACE.DSCANMonitorDAQLib;
    using dSPACE.DSLINMonitorDAQLib;

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM callers reach members
    /// only through the implemented interfaces, IControlDeskMonitoringDAQ by default.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IControlDeskMonitoringDAQ)), ComVisible(true)]
    public class BusNavigatorMonitoringDaqCD : IBnDAQMonitoring, IControlDeskMonitoringDAQ
    {
        // Fields
        private const ushort LIN_HOSTSERVICEID = 30;
        /// <summary>
        /// Built once from an environment variable; if that variable is unset, null concatenates as
        /// an empty string and the path begins with the backslash.
        /// </summary>
        internal static string logFile = (Environment.GetEnvironmentVariable("DSPACE_ROOT") + @"\ControlDesk\Bin\" + "MonitoringDAQMessages.txt");
        /// <summary>
        /// Set only by SetErrorHandler, which ignores null, so a handler, once set, is never
        /// cleared.
        /// </summary>
        private IBnErrorHandler m_ErrorHandler;
        /// <summary>
        /// Turns a time-based ring buffer into a record count: 0.5 seconds gives 0.5 * 4000 = 2000
        /// records.
        /// </summary>
        private const ushort RECORDS_PER_SEC = 4000;
        /// <summary>
        /// One accessor shared by both buses; whichever Init call ran last supplies it.
        /// PrepareForCANMonitoring and PrepareForLINMonitoring refuse to run while it is null.
        /// </summary>
        private static IBnValueAccess m_ValueAccess;
        /// <summary>
        /// The CAN acquisition seen through its internal interface; obtained with "as", so it is
        /// null when the object lacks that interface, which MonitoringConfigurationChanged checks.
        /// </summary>
        internal static IMonitoringDAQInternal_COM m_MonitoringDAQInternal_COM;
        internal static IMonitoringDAQInternal_COM_LIN m_MonitoringDAQInternal_COM_LIN;
        /// <summary>
        /// MonitoringInternalClass itself, seen through the dNET interface.
        /// </summary>
        internal static IMonitoringDAQInternal_dNET m_MonitoringDAQInternal_dNET;
        /// <summary>
        /// Dirty flag for the CAN options. Option changes set it, a successful preparation clears
        /// it, and global-time synchronisation or any LIN option change sets it again.
        /// </summary>
        internal static bool m_CANMonitoringOptionsChanged;
        /// <summary>
        /// One option set merged from all CAN clients: host service id, the four name arrays and
        /// the ring buffer size.
        /// </summary>
        internal static MonitoringOptions m_CANMonitoringOptions;
        /// <summary>
        /// Replaced by a fresh COM object in OnStopBusMonitoring_CAN after the old one is released.
        /// </summary>
        internal static IDSCANMMMonitorDAQ m_DSCANMonitoringDAQ;
        internal static IDSLINMMMonitorDAQ m_DSLINMonitoringDAQ;
        internal static bool m_LINMonitoringOptionsChanged;
        internal static MonitoringOptions m_LINMonitoringOptions;
        /// <summary>
        /// Registered clients of both buses, each wrapped with its bus type, its own config and two
        /// flags: m_ToBeMonitored is requested state and m_CurrentlyMonitored is applied state.
        /// </summary>
        internal static List<MonitoringClientWrapper> m_MonitoringClients;
        /// <summary>
        /// Passed to both acquisitions through SetBusMonitorWrapper; owns the retrieval timers, the
        /// stopwatch and the call and message counters used for the timing log.
        /// </summary>
        internal static MonitoringInternalClass m_MonitoringInternalClass;
        /// <summary>
        /// Receives four arrays per SetMonitoringVariables call; PrepareForCANMonitoring reads only
        /// indices 0 to 3, so only the first call's arrays ever reach the acquisition.
        /// </summary>
        internal static List<string[]> m_MonitoringVariables_CAN;
        internal static List<string[]> m_MonitoringVariables_LIN;
        /// <summary>
        /// Cleared on each successful preparation and given a capacity of at least the ring buffer
        /// size plus three.
        /// </summary>
        internal static List<MsgIDnTimestamp> m_previousCANMsgs;
        internal static List<MsgIDnTimestamp> m_previousLINMsgs;
        /// <summary>
        /// The setter refuses changes while CAN monitoring runs; PrepareForCANMonitoring fails
        /// while this is null.
        /// </summary>
        internal static string m_SDFFilePath_CAN;
        internal static string m_SDFFilePath_LIN;
        /// <summary>
        /// Lines of the timing log: cleared when a bus starts monitoring, extended with a summary
        /// and written to logFile when it stops.
        /// </summary>
        internal static List<string> m_timerMsgList;

        // Methods
        public BusNavigatorMonitoringDaqCD()
        {
            // Every static field is reassigned here, so constructing a second instance drops the
            // clients and options of the first. Any exception is swallowed, and fields after the
            // failing step keep their earlier values, null on a first construction.
            try
            {
                // Initial capacity only; the list grows as clients are added.
                m_MonitoringClients = new List<MonitoringClientWrapper>(11);
                m_CANMonitoringOptions = new MonitoringOptions();
                m_LINMonitoringOptions = new MonitoringOptions();
                m_ValueAccess = null;
                m_DSCANMonitoringDAQ = new DSCANMMMonitorDAQClass();
                m_DSLINMonitoringDAQ = new DSLINMMMonitorDAQClass();
                m_MonitoringInternalClass = new MonitoringInternalClass(this);
                // Both views come from "as" casts and are null if the COM objects do not implement
                // the internal interfaces.
                m_MonitoringDAQInternal_COM = m_DSCANMonitoringDAQ as IMonitoringDAQInternal_COM;
                m_MonitoringDAQInternal_COM_LIN = m_DSLINMonitoringDAQ as IMonitoringDAQInternal_COM_LIN;
                m_MonitoringDAQInternal_dNET = m_MonitoringInternalClass;
                m_timerMsgList = new List<string>();
                m_previousCANMsgs = new List<MsgIDnTimestamp>();
                m_previousLINMsgs = new List<MsgIDnTimestamp>();
                // Capacity four matches the four arrays one SetMonitoringVariables call adds.
                m_MonitoringVariables_CAN = new List<string[]>(4);
                m_MonitoringVariables_LIN = new List<string[]>(4);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registers a client and merges its names into the shared options of its bus. No duplicate
        /// check is made, so adding the same client twice creates two entries. Returns false on
        /// null arguments or on any exception, in which case the client is not added.
        /// </summary>
        bool IBnDAQMonitoring.AddMonitoringClient(IBnMonitoringConfig MonitoringConfig, IBnMonitoringClient MonitoringClient)
        {
            if ((MonitoringClient == null) || (MonitoringConfig == null))
            {
                return false;
            }
            try
            {
                // The wrapper keeps the bus type here; StartMonitoring, the configuration change
                // handlers and the running-client counts all filter clients by it.
                MonitoringClientWrapper item = new MonitoringClientWrapper(MonitoringClient, MonitoringConfig.BusType);
                if (MonitoringConfig.BusType == BusType.CAN)
                {
                    UpdateCANMonitoringOptions(MonitoringConfig);
                    // While the acquisition runs, the dirty flag stays set and preparation waits
                    // for a later MonitoringConfigurationChanged once monitoring has stopped.
                    if (m_CANMonitoringOptionsChanged && !m_MonitoringDAQInternal_COM.MonitoringIsRunning)
                    {
                        // The result is ignored; the client is added even when preparation fails.
                        PrepareForCANMonitoring();
                    }
                }
                else if (MonitoringConfig.BusType == BusType.LIN)
                {
                    UpdateLINMonitoringOptions(MonitoringConfig);
                    if (m_LINMonitoringOptionsChanged && !m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
                    {
                        PrepareForLINMonitoring();
                    }
                }
                // The client's own copy of the config; its pass and block filter lists stay empty
                // until StartMonitoring fills them.
                MonitoringClientWrapper.MonitoringConfig config = new MonitoringClientWrapper.MonitoringConfig();
                UpdateMonitoringConfig(MonitoringConfig, config);
                item.m_MonitoringConfig = config;
                // A bus type other than CAN or LIN still adds the client, with no options merged.
                m_MonitoringClients.Add(item);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Has to run before any CAN preparation, because PrepareForCANMonitoring needs
        /// m_ValueAccess. A later LIN init replaces the accessor for both buses.
        /// </summary>
        bool IControlDeskMonitoringDAQ.InitMonitoringDAQ_CAN(IBnValueAccess ValueAccess)
        {
            if (ValueAccess == null)
            {
                return false;
            }
            try
            {
                m_ValueAccess = ValueAccess;
                // Init runs before SetBusMonitorWrapper; OnStopBusMonitoring_CAN follows the same
                // order on a new object.
                m_DSCANMonitoringDAQ.Init();
                // From here on the CAN acquisition hands its messages to MonitoringInternalClass.
                m_DSCANMonitoringDAQ.SetBusMonitorWrapper(m_MonitoringInternalClass);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// LIN counterpart of InitMonitoringDAQ_CAN; it also replaces the accessor the CAN side
        /// uses.
        /// </summary>
        bool IControlDeskMonitoringDAQ.InitMonitoringDAQ_LIN(IBnValueAccess ValueAccess)
        {
            if (ValueAccess == null)
            {
                return false;
            }
            try
            {
                m_ValueAccess = ValueAccess;
                m_DSLINMonitoringDAQ.Init();
                m_DSLINMonitoringDAQ.SetBusMonitorWrapper(m_MonitoringInternalClass);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the requested state of the CAN clients and starts or stops the CAN acquisition
        /// when the overall demand changes. A failed preparation leaves every client flag
        /// unchanged.
        /// </summary>
        private void MonitoringConfigurationChanged_Internal_CAN()
        {
            // While stopped with changed options, preparation comes first; if it fails, the whole
            // change is abandoned.
            if ((!m_MonitoringDAQInternal_COM.MonitoringIsRunning && m_CANMonitoringOptionsChanged) && !this.PrepareForCANMonitoring())
            {
                return;
            }
            // Options changed while the acquisition runs: nothing is applied, so the acquisition
            // is not reconfigured while it runs.
            if (m_MonitoringDAQInternal_COM.MonitoringIsRunning && m_CANMonitoringOptionsChanged)
            {
                return;
            }
            // Copies each CAN client's requested state into its applied state.
            for (int i = 0; i < m_MonitoringClients.Count; i++)
            {
                if ((m_MonitoringClients[i].m_BusType == BusType.CAN) && (m_MonitoringClients[i].m_CurrentlyMonitored != m_MonitoringClients[i].m_ToBeMonitored))
                {
                    m_MonitoringClients[i].m_CurrentlyMonitored = m_MonitoringClients[i].m_ToBeMonitored;
                }
            }
            // OR over all CAN clients: a single monitored client keeps the acquisition running.
            // With clients A=false and B=true the result is true.
            bool clientMonitored = false;
            for (int j = 0; j < m_MonitoringClients.Count; j++)
            {
                if (m_MonitoringClients[j].m_BusType == BusType.CAN)
                {
                    clientMonitored |= m_MonitoringClients[j].m_CurrentlyMonitored;
                }
            }
            // The acquisition changes state only when demand and running state disagree; demand
            // and running already matching does nothing.
            if (clientMonitored && !m_MonitoringDAQInternal_COM.MonitoringIsRunning)
            {
                // With StartMonitoringOnDAQ set, StartMonitoring is not called here; that flag was
                // already passed to SetMonitoringOptions during preparation.
                if (!m_CANMonitoringOptions.StartMonitoringOnDAQ && !m_MonitoringDAQInternal_COM.StartMonitoring())
                {
                    return;
                }
                // Starts the retrieval timers of the CAN side only, as the (true, false) arguments
                // select.
                m_MonitoringInternalClass.StartCANLINRetrievalTimers(true, false);
                // The stopwatch and counters are static on MonitoringInternalClass and shared with
                // LIN, so starting CAN resets any totals LIN has gathered.
                MonitoringInternalClass.m_stopwatch.Reset();
                m_timerMsgList.Clear();
                MonitoringInternalClass.totalElapsedTimeDiff = 0.0;
                MonitoringInternalClass.totalNoOfCalls = 0L;
                MonitoringInternalClass.totalNoOfMsgsPorted = 0L;
                MonitoringInternalClass.m_stopwatch.Start();
                // Tab-separated header row for the log written at stop.
                m_timerMsgList.Add(" \tOPERATION PERFORMED\tTIME ELAPSED (microsecs)\tPROCESSING TIME (microsecs)\tMESSAGES TRANSPORTED");
                m_timerMsgList.Add(DateTime.Now.ToString() + "\t------------------CAN Monitoring stopwatch started------------------");
            }
            else if (!clientMonitored && m_MonitoringDAQInternal_COM.MonitoringIsRunning)
            {
                // Retrieval stops first; if StopMonitoring then fails, the method returns and no
                // summary is written.
                m_MonitoringInternalClass.StopMessagesRetrieval(true, false);
                if (!m_CANMonitoringOptions.StartMonitoringOnDAQ && !m_MonitoringDAQInternal_COM.StopMonitoring())
                {
                    return;
                }
                MonitoringInternalClass.m_stopwatch.Stop();
                m_timerMsgList.Add(DateTime.Now.ToString() + "\t------------------CAN Monitoring stopwatch stopped------------------");
                m_timerMsgList.Add(" ");
                m_timerMsgList.Add("RESULTS SUMMARY:");
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal no. of COM DAQ calls :\t" + MonitoringInternalClass.totalNoOfCalls);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal no. of messages transported through all calls :\t" + MonitoringInternalClass.totalNoOfMsgsPorted);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal processing time through all calls :\t" + MonitoringInternalClass.totalElapsedTimeDiff);
                // Floating-point division, so zero calls gives NaN or Infinity instead of an
                // exception; 500 microseconds over 10 calls gives 50.
                double averagePerCall = MonitoringInternalClass.totalElapsedTimeDiff / MonitoringInternalClass.totalNoOfCalls;
                double averagePerMessage = MonitoringInternalClass.totalElapsedTimeDiff / MonitoringInternalClass.totalNoOfMsgsPorted;
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tAverage processing time per message :\t" + averagePerMessage);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tAverage processing time per call :\t" + averagePerCall);
                // Overwrites logFile with this run's lines.
                WriteMessagesToFile();
            }
        }

        /// <summary>
        /// LIN counterpart of MonitoringConfigurationChanged_Internal_CAN, using the LIN flags, the
        /// LIN timers and the same shared stopwatch, counters and log list.
        /// </summary>
        private void MonitoringConfigurationChanged_Internal_LIN()
        {
            if ((!m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning && m_LINMonitoringOptionsChanged) && !this.PrepareForLINMonitoring())
            {
                return;
            }
            // While LIN monitoring runs, changed options block all client updates.
            if (m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning && m_LINMonitoringOptionsChanged)
            {
                return;
            }
            for (int i = 0; i < m_MonitoringClients.Count; i++)
            {
                if ((m_MonitoringClients[i].m_BusType == BusType.LIN) && (m_MonitoringClients[i].m_CurrentlyMonitored != m_MonitoringClients[i].m_ToBeMonitored))
                {
                    m_MonitoringClients[i].m_CurrentlyMonitored = m_MonitoringClients[i].m_ToBeMonitored;
                }
            }
            bool clientMonitored = false;
            for (int j = 0; j < m_MonitoringClients.Count; j++)
            {
                if (m_MonitoringClients[j].m_BusType == BusType.LIN)
                {
                    clientMonitored |= m_MonitoringClients[j].m_CurrentlyMonitored;
                }
            }
            // Start the LIN acquisition only when some LIN client wants monitoring and it is not
            // yet running.
            if (clientMonitored && !m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
            {
                if (!m_LINMonitoringOptions.StartMonitoringOnDAQ && !m_MonitoringDAQInternal_COM_LIN.StartMonitoring())
                {
                    return;
                }
                // Starts the retrieval timers of the LIN side only.
                m_MonitoringInternalClass.StartCANLINRetrievalTimers(false, true);
                MonitoringInternalClass.m_stopwatch.Reset();
                m_timerMsgList.Clear();
                MonitoringInternalClass.totalElapsedTimeDiff = 0.0;
                MonitoringInternalClass.totalNoOfCalls = 0L;
                MonitoringInternalClass.totalNoOfMsgsPorted = 0L;
                MonitoringInternalClass.m_stopwatch.Start();
                m_timerMsgList.Add(" \tOPERATION PERFORMED\tTIME ELAPSED (microsecs)\tPROCESSING TIME (microsecs)\tMESSAGES TRANSPORTED");
                m_timerMsgList.Add(DateTime.Now.ToString() + "\t------------------LIN Monitoring stopwatch started------------------");
            }
            else if (!clientMonitored && m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
            {
                // Stops LIN retrieval before the acquisition itself is stopped.
                m_MonitoringInternalClass.StopMessagesRetrieval(false, true);
                if (!m_LINMonitoringOptions.StartMonitoringOnDAQ && !m_MonitoringDAQInternal_COM_LIN.StopMonitoring())
                {
                    return;
                }
                MonitoringInternalClass.m_stopwatch.Stop();
                m_timerMsgList.Add(DateTime.Now.ToString() + "\t------------------LIN Monitoring stopwatch stopped------------------");
                m_timerMsgList.Add(" ");
                m_timerMsgList.Add("RESULTS SUMMARY:");
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal no. of COM DAQ calls :\t" + MonitoringInternalClass.totalNoOfCalls);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal no. of messages transported through all calls :\t" + MonitoringInternalClass.totalNoOfMsgsPorted);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tTotal processing time through all calls :\t" + MonitoringInternalClass.totalElapsedTimeDiff);
                double averagePerCall = MonitoringInternalClass.totalElapsedTimeDiff / MonitoringInternalClass.totalNoOfCalls;
                double averagePerMessage = MonitoringInternalClass.totalElapsedTimeDiff / MonitoringInternalClass.totalNoOfMsgsPorted;
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tAverage processing time per message :\t" + averagePerMessage);
                m_timerMsgList.Add(DateTime.Now.ToString() + "\tAverage processing time per call :\t" + averagePerCall);
                // Writes the same logFile the CAN side uses, overwriting any CAN summary.
                WriteMessagesToFile();
            }
        }

        /// <summary>
        /// Entry point after clients changed their requested state; each bus is handled only if it
        /// has at least one registered client. All exceptions are swallowed.
        /// </summary>
        void IBnDAQMonitoring.MonitoringConfigurationChanged()
        {
            try
            {
                // Both COM views must exist; if either "as" cast returned null, nothing happens.
                if ((m_MonitoringDAQInternal_COM != null) && (m_MonitoringDAQInternal_COM_LIN != null))
                {
                    // The options check passes whenever the constructor completed, since it
                    // creates both option objects.
                    if ((m_MonitoringClients.Count >= 1) && ((m_CANMonitoringOptions != null) || (m_LINMonitoringOptions != null)))
                    {
                        // CAN is handled before LIN, and each bus only when it has a client of its
                        // own.
                        DoCANLINMonitoringClientsExist(out bool canClientsExist, out bool linClientsExist);
                        if (canClientsExist)
                        {
                            this.MonitoringConfigurationChanged_Internal_CAN();
                        }
                        if (linClientsExist)
                        {
                            this.MonitoringConfigurationChanged_Internal_LIN();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// No work is done before a configuration change; all handling happens in
        /// MonitoringConfigurationChanged.
        /// </summary>
        void IBnDAQMonitoring.MonitoringConfigurationChanging()
        {
        }

        /// <summary>
        /// Removes the first entry that holds this exact reference, then stops each acquisition
        /// that has no monitored clients left. The controller-enable counters are not touched here.
        /// If stopping fails, false is returned even though the client is already removed.
        /// </summary>
        bool IBnDAQMonitoring.RemoveMonitoringClient(IBnMonitoringClient MonitoringClient)
        {
            if (MonitoringClient == null)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < m_MonitoringClients.Count; i++)
                {
                    // Reference identity here, while StartMonitoring and StopMonitoring match with
                    // Equals.
                    if (object.ReferenceEquals(m_MonitoringClients[i].m_IBnMonitoringClient, MonitoringClient))
                    {
                        m_MonitoringClients.RemoveAt(i);
                        // Shrinks the list's capacity down to its count after the removal.
                        m_MonitoringClients.TrimExcess();
                        break;
                    }
                }
                // RunningCANMonitoringClients is 0 both when no CAN client is applied and when the
                // acquisition is idle; StopMonitoring is called only when the acquisition is
                // running.
                if ((((IControlDeskMonitoringDAQ)this).RunningCANMonitoringClients == 0) && (m_MonitoringDAQInternal_COM.MonitoringIsRunning && !m_MonitoringDAQInternal_COM.StopMonitoring()))
                {
                    return false;
                }
                if ((((IControlDeskMonitoringDAQ)this).RunningLINMonitoringClients == 0) && (m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning && !m_MonitoringDAQInternal_COM_LIN.StopMonitoring()))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Host-side options are accepted and ignored; the result is always true.
        /// </summary>
        bool IBnDAQMonitoring.SetHostMonitoringOptions(IBnHostMonitoringOptions MonitoringOption)
        {
            return true;
        }

        /// <summary>
        /// Copies real-time options into the options of the selected protocol and marks them
        /// changed when they differ. The guard checks only the CAN acquisition, even for LIN
        /// options. A null argument throws inside the try and returns false.
        /// </summary>
        bool IBnDAQMonitoring.SetRTMonitoringOptions(IBnRTMonitoringOptions MonitoringOption)
        {
            if (m_DSCANMonitoringDAQ == null)
            {
                return false;
            }
            try
            {
                if (MonitoringOption.ProtocolType == ProtocolType.CAN)
                {
                    SetMonitoringOptions_Internal(MonitoringOption, ref m_CANMonitoringOptions, ref m_CANMonitoringOptionsChanged);
                }
                else if (MonitoringOption.ProtocolType == ProtocolType.LIN)
                {
                    SetMonitoringOptions_Internal(MonitoringOption, ref m_LINMonitoringOptions, ref m_LINMonitoringOptionsChanged);
                    // The LIN host service id is forced back to the fixed value after each LIN
                    // update.
                    m_LINMonitoringOptions.m_HostServiceId = LIN_HOSTSERVICEID;
                }
                // With global-time synchronisation on either bus, both dirty flags are set, so
                // every later preparation resends options to both acquisitions.
                if (m_LINMonitoringOptions.StartMonitoringOnDAQ || m_CANMonitoringOptions.StartMonitoringOnDAQ)
                {
                    m_CANMonitoringOptionsChanged = true;
                    m_LINMonitoringOptionsChanged = true;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Marks one registered client as wanting monitoring: refreshes its config, merges its
        /// names into its bus options, appends its filters and raises each of its controller-enable
        /// counters by one. The acquisition itself starts only on the next
        /// MonitoringConfigurationChanged. Returns false when no entry matches.
        /// </summary>
        bool IBnDAQMonitoring.StartMonitoring(IBnMonitoringConfig MonitoringConfig, IBnMonitoringClient MonitoringClient, IBnMonitoringInfos MonitoringPassInfos, IBnMonitoringInfos MonitoringBlockInfos)
        {
            bool started = false;
            // A client must be registered, and at least one of the filter collections must be
            // given. The other one may be null, and then adds no filters.
            if (((MonitoringClient == null) || (m_MonitoringClients.Count < 1)) || ((MonitoringPassInfos == null) && (MonitoringBlockInfos == null)))
            {
                return false;
            }
            try
            {
                for (int i = 0; i < m_MonitoringClients.Count; i++)
                {
                    // The first entry whose client Equals the argument is used.
                    if (m_MonitoringClients[i].m_IBnMonitoringClient.Equals(MonitoringClient))
                    {
                        UpdateMonitoringConfig(MonitoringConfig, m_MonitoringClients[i].m_MonitoringConfig);
                        // Merging may set the dirty flags, but preparation waits for
                        // MonitoringConfigurationChanged.
                        if (MonitoringConfig.BusType == BusType.CAN)
                        {
                            UpdateCANMonitoringOptions(MonitoringConfig);
                        }
                        else if (MonitoringConfig.BusType == BusType.LIN)
                        {
                            UpdateLINMonitoringOptions(MonitoringConfig);
                        }
                        MonitoringClientWrapper.MonitoringConfig config = m_MonitoringClients[i].m_MonitoringConfig;
                        // Filters are appended, not replaced, so repeated starts accumulate
                        // entries until StopMonitoring clears them.
                        for (int j = 0; (MonitoringPassInfos != null) && (j < MonitoringPassInfos.Count); j++)
                        {
                            MonitoringClientWrapper.MonitoringConfig.MonitoringInfo passInfo = new MonitoringClientWrapper.MonitoringConfig.MonitoringInfo();
                            passInfo.m_MaxId = MonitoringPassInfos.Item(j).MaxId;
                            passInfo.m_MinId = MonitoringPassInfos.Item(j).MinId;
                            passInfo.m_MsgDirection = MonitoringPassInfos.Item(j).MsgDirection;
                            passInfo.m_UniqueID = MonitoringPassInfos.Item(j).UniqueID;
                            config.m_MonitoringPassInfos.Add(passInfo);
                        }
                        config.m_MonitoringPassInfos.TrimExcess();
                        for (int k = 0; (MonitoringBlockInfos != null) && (k < MonitoringBlockInfos.Count); k++)
                        {
                            MonitoringClientWrapper.MonitoringConfig.MonitoringInfo blockInfo = new MonitoringClientWrapper.MonitoringConfig.MonitoringInfo();
                            blockInfo.m_MaxId = MonitoringBlockInfos.Item(k).MaxId;
                            blockInfo.m_MinId = MonitoringBlockInfos.Item(k).MinId;
                            blockInfo.m_MsgDirection = MonitoringBlockInfos.Item(k).MsgDirection;
                            blockInfo.m_UniqueID = MonitoringBlockInfos.Item(k).UniqueID;
                            config.m_MonitoringBlockInfos.Add(blockInfo);
                        }
                        config.m_MonitoringBlockInfos.TrimExcess();
                        object value = null;
                        // Set before the counter loop; any failed read or write resets it to false
                        // and returns. Counters raised for earlier paths keep their increment.
                        m_MonitoringClients[i].m_ToBeMonitored = true;
                        for (int m = 0; m < config.m_ControllerEnablePath.Length; m++)
                        {
                            string path = config.m_ControllerEnablePath[m];
                            // Unquoted paths are quoted per segment: Model/Ctrl/Enable becomes
                            // "Model"/"Ctrl"/"Enable". A path that already starts with a quote is
                            // used as it is.
                            if (!path.StartsWith("\""))
                            {
                                path = path.Insert(0, "\"");
                                path = path.Replace("/", "\"/\"");
                                path = path.Insert(path.Length, "\"");
                            }
                            // Read-modify-write of a counter: a stored 2 becomes 3.
                            // Convert.ToInt32 maps a null value to 0, so a null read writes 1.
                            if (m_ValueAccess.ReadValue(out value, path))
                            {
                                if (m_ValueAccess.WriteValue(Convert.ToInt32(value) + 1, path))
                                {
                                    continue;
                                }
                                m_MonitoringClients[i].m_ToBeMonitored = false;
                                return false;
                            }
                            m_MonitoringClients[i].m_ToBeMonitored = false;
                            return false;
                        }
                        // True only when all paths succeeded; an empty path array gives true with
                        // no writes.
                        started = m_MonitoringClients[i].m_ToBeMonitored;
                        break;
                    }
                }
                return started;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Marks one client as no longer wanting monitoring: clears its filters and lowers each of
        /// its controller-enable counters by one. The acquisition stops only on the next
        /// MonitoringConfigurationChanged. Returns false when no entry matches or a counter access
        /// fails.
        /// </summary>
        bool IBnDAQMonitoring.StopMonitoring(IBnMonitoringClient MonitoringClient)
        {
            bool stopped = false;
            if ((MonitoringClient == null) || (m_MonitoringClients.Count < 1))
            {
                return false;
            }
            try
            {
                // Both buses are polled once and the queue flushed before this client's filters
                // are cleared below.
                m_MonitoringDAQInternal_COM.TriggerOneRoundMessageRetrieval();
                m_MonitoringDAQInternal_COM_LIN.TriggerOneRoundMessageRetrieval();
                m_MonitoringInternalClass.FlushMessageQueue();
                for (int i = 0; i < m_MonitoringClients.Count; i++)
                {
                    if (m_MonitoringClients[i].m_IBnMonitoringClient.Equals(MonitoringClient))
                    {
                        m_MonitoringClients[i].m_MonitoringConfig.m_MonitoringPassInfos.Clear();
                        m_MonitoringClients[i].m_MonitoringConfig.m_MonitoringBlockInfos.Clear();
                        object value = null;
                        // Cleared before the loop and never set back to true in it, so a failed
                        // write returns false with the client already marked idle.
                        m_MonitoringClients[i].m_ToBeMonitored = false;
                        for (int j = 0; j < m_MonitoringClients[i].m_MonitoringConfig.m_ControllerEnablePath.Length; j++)
                        {
                            string path = m_MonitoringClients[i].m_MonitoringConfig.m_ControllerEnablePath[j];
                            if (!path.StartsWith("\""))
                            {
                                path = path.Insert(0, "\"");
                                path = path.Replace("/", "\"/\"");
                                path = path.Insert(path.Length, "\"");
                            }
                            if (m_ValueAccess.ReadValue(out value, path))
                            {
                                // Decrement without a lower bound: a stored 1 becomes 0, and a
                                // stored 0 becomes -1.
                                if (m_ValueAccess.WriteValue(Convert.ToInt32(value) - 1, path))
                                {
                                    m_MonitoringClients[i].m_ToBeMonitored = false;
                                    continue;
                                }
                                return false;
                            }
                            return false;
                        }
                        // Always true once the client was found and every path was written.
                        stopped = !m_MonitoringClients[i].m_ToBeMonitored;
                        break;
                    }
                }
                return stopped;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unique-id changes are accepted and ignored; the result is always true.
        /// </summary>
        bool IBnDAQMonitoring.UpdateMonitoringClientUniqueID(IBnMonitoringConfig MonitoringConfig, uint OldUniqueID, uint NewUniqueID)
        {
            return true;
        }

        void IControlDeskMonitoringDAQ.NotifySwamp(SwampNotification Notification, string BoardName)
        {
            // Forwarded as an int to the CAN acquisition only; the LIN acquisition gets no
            // notification here.
            m_MonitoringDAQInternal_COM.NotifyWorkBench((int)Notification, BoardName);
        }

        /// <summary>
        /// Forwards the animation start to each bus's acquisition that has at least one registered
        /// client, whether or not it is monitoring; LIN goes first.
        /// </summary>
        void IControlDeskMonitoringDAQ.OnAnimationStarted()
        {
            try
            {
                DoCANLINMonitoringClientsExist(out bool canClientsExist, out bool linClientsExist);
                if (linClientsExist)
                {
                    m_DSLINMonitoringDAQ.OnAnimationStarted();
                }
                if (canClientsExist)
                {
                    m_DSCANMonitoringDAQ.OnAnimationStarted();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirror of OnAnimationStarted for the stop event, with the same per-bus client check and
        /// LIN first.
        /// </summary>
        void IControlDeskMonitoringDAQ.OnAnimationStopped()
        {
            try
            {
                DoCANLINMonitoringClientsExist(out bool canClientsExist, out bool linClientsExist);
                if (linClientsExist)
                {
                    m_DSLINMonitoringDAQ.OnAnimationStopped();
                }
                if (canClientsExist)
                {
                    m_DSCANMonitoringDAQ.OnAnimationStopped();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the CAN side from scratch, but only for the one initiator value tested; any
        /// other initiator changes nothing. Retrieval stops, the COM object is released and
        /// recreated, all CAN clients are reset and the acquisition is prepared again. Exceptions
        /// are swallowed.
        /// </summary>
        void IControlDeskMonitoringDAQ.OnStopBusMonitoring_CAN(EventInitiator a_EInitiator)
        {
            try
            {
                if (a_EInitiator == EventInitiator.BusNavigator)
                {
                    if (m_MonitoringInternalClass != null)
                    {
                        m_MonitoringInternalClass.StopMessagesRetrieval(true, false);
                    }
                    if (m_DSCANMonitoringDAQ != null)
                    {
                        // Lowers the runtime-callable wrapper's reference count on the old object
                        // before the field is replaced.
                        Marshal.ReleaseComObject(m_DSCANMonitoringDAQ);
                    }
                    m_DSCANMonitoringDAQ = new DSCANMMMonitorDAQClass();
                    m_MonitoringDAQInternal_COM = m_DSCANMonitoringDAQ as IMonitoringDAQInternal_COM;
                    // Init and wiring follow the same order as InitMonitoringDAQ_CAN; the stored
                    // m_ValueAccess is kept.
                    m_DSCANMonitoringDAQ.Init();
                    m_DSCANMonitoringDAQ.SetBusMonitorWrapper(m_MonitoringInternalClass);
                    // The new object has received no options yet, so preparation has to resend
                    // them.
                    m_CANMonitoringOptionsChanged = true;
                    // Reset runs for the CAN clients only and writes 0 to each of their enable
                    // paths.
                    OnStopBusMonitoring_Internal(BusType.CAN);
                    // The result of preparation is ignored; on failure the flag stays set and a
                    // later change retries.
                    if (!m_MonitoringDAQInternal_COM.MonitoringIsRunning && m_CANMonitoringOptionsChanged)
                    {
                        PrepareForCANMonitoring();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// LIN counterpart of OnStopBusMonitoring_CAN, rebuilding only the LIN acquisition and
        /// resetting only the LIN clients.
        /// </summary>
        void IControlDeskMonitoringDAQ.OnStopBusMonitoring_LIN(EventInitiator a_EInitiator)
        {
            try
            {
                if (a_EInitiator == EventInitiator.BusNavigator)
                {
                    if (m_MonitoringInternalClass != null)
                    {
                        m_MonitoringInternalClass.StopMessagesRetrieval(false, true);
                    }
                    if (m_DSLINMonitoringDAQ != null)
                    {
                        Marshal.ReleaseComObject(m_DSLINMonitoringDAQ);
                    }
                    m_DSLINMonitoringDAQ = new DSLINMMMonitorDAQClass();
                    m_MonitoringDAQInternal_COM_LIN = m_DSLINMonitoringDAQ as IMonitoringDAQInternal_COM_LIN;
                    m_DSLINMonitoringDAQ.Init();
                    m_DSLINMonitoringDAQ.SetBusMonitorWrapper(m_MonitoringInternalClass);
                    m_LINMonitoringOptionsChanged = true;
                    // Resets only LIN clients and writes 0 to each of their enable paths.
                    OnStopBusMonitoring_Internal(BusType.LIN);
                    if (!m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning && m_LINMonitoringOptionsChanged)
                    {
                        // Preparation result is ignored, as on the CAN side.
                        PrepareForLINMonitoring();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null argument leaves the current handler in place.
        /// </summary>
        void IControlDeskMonitoringDAQ.SetErrorHandler(IBnErrorHandler ErrorHandler)
        {
            if (ErrorHandler != null)
            {
                m_ErrorHandler = ErrorHandler;
            }
        }

        /// <summary>
        /// Any protocol other than LIN goes to the CAN list. Each call appends four arrays, but
        /// preparation reads only indices 0 to 3, so only the first call per bus takes effect.
        /// </summary>
        void IControlDeskMonitoringDAQ.SetMonitoringVariables(ProtocolType protocol, string[] id, string[] service, string[] data1, string[] data2)
        {
            if (protocol == ProtocolType.LIN)
            {
                m_MonitoringVariables_LIN.Add(id);
                m_MonitoringVariables_LIN.Add(service);
                m_MonitoringVariables_LIN.Add(data1);
                m_MonitoringVariables_LIN.Add(data2);
            }
            else
            {
                m_MonitoringVariables_CAN.Add(id);
                m_MonitoringVariables_CAN.Add(service);
                m_MonitoringVariables_CAN.Add(data1);
                m_MonitoringVariables_CAN.Add(data2);
            }
        }

        /// <summary>
        /// Sends the CAN ring buffer options to the acquisition and prepares it with the SDF file,
        /// host service id and first four monitoring variable arrays. Returns true only when both
        /// steps reach the success branch. Without a prior SetMonitoringVariables call for CAN, the
        /// index access throws, and each caller's catch swallows it.
        /// </summary>
        private bool PrepareForCANMonitoring()
        {
            // Never prepares a running acquisition.
            if (m_MonitoringDAQInternal_COM.MonitoringIsRunning)
            {
                return false;
            }
            // Every input must be present; a host service id of -1 or a ring buffer size of
            // uint.MaxValue also rejects preparation.
            if (((((m_SDFFilePath_CAN == null) || (m_ValueAccess == null)) || (m_DSCANMonitoringDAQ == null)) || (m_CANMonitoringOptions == null)) || (((m_CANMonitoringOptions.m_HostServiceId == -1) || ((m_CANMonitoringOptions.m_MonitoringData1 == null) || (m_CANMonitoringOptions.m_MonitoringData2 == null))) || ((m_CANMonitoringOptions.m_MonitoringID == null) || ((m_CANMonitoringOptions.m_MonitoringService == null) || (m_CANMonitoringOptions.RingBufferSize == uint.MaxValue)))))
            {
                return false;
            }
            // Unchanged options return false, so callers only prepare when something was marked
            // dirty.
            if (!m_CANMonitoringOptionsChanged)
            {
                return false;
            }
            // If SetMonitoringOptions returns false, the whole block is skipped and the method
            // returns false, as it does for a failed PrepareForMonitoring.
            if (m_MonitoringDAQInternal_COM.SetMonitoringOptions((int)m_CANMonitoringOptions.RingBufferSize, m_CANMonitoringOptions.StartMonitoringOnDAQ, false, false))
            {
                int index;
                // Quotes all four option arrays per path segment when the first ID is unquoted;
                // every array needs at least as many entries as m_MonitoringID. An empty ID array
                // throws here.
                if (!m_CANMonitoringOptions.m_MonitoringID[0].StartsWith("\""))
                {
                    for (index = 0; index < m_CANMonitoringOptions.m_MonitoringID.Length; index++)
                    {
                        // Model/Bus/Id becomes "Model"/"Bus"/"Id"; UpdateCANMonitoringOptions
                        // undoes this before comparing names.
                        m_CANMonitoringOptions.m_MonitoringID[index] = "\"" + m_CANMonitoringOptions.m_MonitoringID[index].Replace("/", "\"/\"") + "\"";
                        m_CANMonitoringOptions.m_MonitoringService[index] = "\"" + m_CANMonitoringOptions.m_MonitoringService[index].Replace("/", "\"/\"") + "\"";
                        m_CANMonitoringOptions.m_MonitoringData1[index] = "\"" + m_CANMonitoringOptions.m_MonitoringData1[index].Replace("/", "\"/\"") + "\"";
                        m_CANMonitoringOptions.m_MonitoringData2[index] = "\"" + m_CANMonitoringOptions.m_MonitoringData2[index].Replace("/", "\"/\"") + "\"";
                    }
                }
                // The bookkeeping below runs when PrepareForMonitoring returns false, and a true
                // result makes this method return false. The arguments are the
                // SetMonitoringVariables arrays, not the quoted option arrays.
                if (!m_MonitoringDAQInternal_COM.PrepareForMonitoring(m_SDFFilePath_CAN, m_CANMonitoringOptions.m_HostServiceId, m_MonitoringVariables_CAN[0], m_MonitoringVariables_CAN[1], m_MonitoringVariables_CAN[2], m_MonitoringVariables_CAN[3]))
                {
                    // Options are now in the acquisition; they count as dirty again only after a
                    // later change or global-time synchronisation.
                    m_CANMonitoringOptionsChanged = false;
                    if (m_previousCANMsgs == null)
                    {
                        m_previousCANMsgs = new List<MsgIDnTimestamp>();
                    }
                    else
                    {
                        m_previousCANMsgs.Clear();
                    }
                    // Capacity is at least ring buffer size plus three: size 4000 gives 4003.
                    if (m_previousCANMsgs.Capacity <= (((int)m_CANMonitoringOptions.RingBufferSize) + 3))
                    {
                        m_previousCANMsgs.Capacity = ((int)m_CANMonitoringOptions.RingBufferSize) + 3;
                    }
                    // Global-time synchronisation keeps both buses dirty, so every later change
                    // prepares again.
                    if (m_LINMonitoringOptions.StartMonitoringOnDAQ || m_CANMonitoringOptions.StartMonitoringOnDAQ)
                    {
                        m_CANMonitoringOptionsChanged = true;
                        m_LINMonitoringOptionsChanged = true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// LIN counterpart of PrepareForCANMonitoring, using the LIN options, the LIN SDF path and
        /// the first four LIN monitoring variable arrays.
        /// </summary>
        private bool PrepareForLINMonitoring()
        {
            if (m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
            {
                return false;
            }
            if (((((m_SDFFilePath_LIN == null) || (m_ValueAccess == null)) || (m_DSLINMonitoringDAQ == null)) || (m_LINMonitoringOptions == null)) || (((m_LINMonitoringOptions.m_HostServiceId == -1) || ((m_LINMonitoringOptions.m_MonitoringData1 == null) || (m_LINMonitoringOptions.m_MonitoringData2 == null))) || ((m_LINMonitoringOptions.m_MonitoringID == null) || ((m_LINMonitoringOptions.m_MonitoringService == null) || (m_LINMonitoringOptions.RingBufferSize == uint.MaxValue)))))
            {
                return false;
            }
            // Unchanged LIN options skip preparation and return false.
            if (!m_LINMonitoringOptionsChanged)
            {
                return false;
            }
            // As for CAN, a false result here skips the preparation block and returns false.
            if (m_MonitoringDAQInternal_COM_LIN.SetMonitoringOptions((int)m_LINMonitoringOptions.RingBufferSize, m_LINMonitoringOptions.StartMonitoringOnDAQ, false, false))
            {
                int index;
                // Quotes the LIN names per segment unless the first ID is already quoted.
                if (!m_LINMonitoringOptions.m_MonitoringID[0].StartsWith("\""))
                {
                    for (index = 0; index < m_LINMonitoringOptions.m_MonitoringID.Length; index++)
                    {
                        m_LINMonitoringOptions.m_MonitoringID[index] = "\"" + m_LINMonitoringOptions.m_MonitoringID[index].Replace("/", "\"/\"") + "\"";
                        m_LINMonitoringOptions.m_MonitoringService[index] = "\"" + m_LINMonitoringOptions.m_MonitoringService[index].Replace("/", "\"/\"") + "\"";
                        m_LINMonitoringOptions.m_MonitoringData1[index] = "\"" + m_LINMonitoringOptions.m_MonitoringData1[index].Replace("/", "\"/\"") + "\"";
                        m_LINMonitoringOptions.m_MonitoringData2[index] = "\"" + m_LINMonitoringOptions.m_MonitoringData2[index].Replace("/", "\"/\"") + "\"";
                    }
                }
                // As on the CAN side, the success branch runs when PrepareForMonitoring returns
                // false, and a true result makes this method return false.
                if (!m_MonitoringDAQInternal_COM_LIN.PrepareForMonitoring(m_SDFFilePath_LIN, m_LINMonitoringOptions.m_HostServiceId, m_MonitoringVariables_LIN[0], m_MonitoringVariables_LIN[1], m_MonitoringVariables_LIN[2], m_MonitoringVariables_LIN[3]))
                {
                    m_LINMonitoringOptionsChanged = false;
                    if (m_previousLINMsgs == null)
                    {
                        m_previousLINMsgs = new List<MsgIDnTimestamp>();
                    }
                    else
                    {
                        m_previousLINMsgs.Clear();
                    }
                    // Capacity becomes at least the LIN ring buffer size plus three.
                    if (m_previousLINMsgs.Capacity <= (((int)m_LINMonitoringOptions.RingBufferSize) + 3))
                    {
                        m_previousLINMsgs.Capacity = ((int)m_LINMonitoringOptions.RingBufferSize) + 3;
                    }
                    // Same rule as CAN: synchronising either bus with global time keeps both flags
                    // set.
                    if (m_LINMonitoringOptions.StartMonitoringOnDAQ || m_CANMonitoringOptions.StartMonitoringOnDAQ)
                    {
                        m_CANMonitoringOptionsChanged = true;
                        m_LINMonitoringOptionsChanged = true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the sync flag and ring buffer size into one bus's options, setting the passed
        /// dirty flag only when a value really differs. A ring buffer type other than record-count
        /// or time-based leaves the size as it is.
        /// </summary>
        private static void SetMonitoringOptions_Internal(IBnRTMonitoringOptions MonitoringOption, ref MonitoringOptions a_MonitoringOptions, ref bool a_MonitoringOptionsChanged)
        {
            // The incoming SynchronizeWithGlobalTime value is stored as StartMonitoringOnDAQ,
            // which later decides whether StartMonitoring and StopMonitoring are called directly.
            if (a_MonitoringOptions.StartMonitoringOnDAQ != MonitoringOption.SynchronizeWithGlobalTime)
            {
                a_MonitoringOptions.StartMonitoringOnDAQ = MonitoringOption.SynchronizeWithGlobalTime;
                a_MonitoringOptionsChanged = true;
            }
            if (MonitoringOption.RingBufferType == RingBufferType.RecordCountBased)
            {
                if (a_MonitoringOptions.RingBufferSize != MonitoringOption.RingBufferSize)
                {
                    a_MonitoringOptions.RingBufferSize = (uint)MonitoringOption.RingBufferSize;
                    a_MonitoringOptionsChanged = true;
                }
            }
            else if ((MonitoringOption.RingBufferType == RingBufferType.TimeBased) && ((((double)MonitoringOption.RingBufferTime) * RECORDS_PER_SEC) != a_MonitoringOptions.RingBufferSize))
            {
                // Seconds turn into records with fractions dropped by the uint cast: 1.0003 s
                // gives 4001.2, stored as 4001. The comparison above uses the unrounded double, so
                // such a value is marked changed on every call.
                a_MonitoringOptions.RingBufferSize = (uint)(MonitoringOption.RingBufferTime * RECORDS_PER_SEC);
                a_MonitoringOptionsChanged = true;
            }
        }

        /// <summary>
        /// Merges a CAN client's names into the shared CAN options. Incomplete options take over
        /// the config's arrays and host service id; complete options are unquoted, compared with
        /// the incoming names, and the incoming arrays are appended when the host id differs or any
        /// array shares no name. Any change also marks LIN dirty.
        /// </summary>
        private static void UpdateCANMonitoringOptions(IBnMonitoringConfig MonitoringConfig)
        {
            int num;
            // Options count as empty when any name array is null, the host service id is -1 or the
            // ring buffer size is uint.MaxValue.
            if ((((m_CANMonitoringOptions.m_HostServiceId == -1) || (m_CANMonitoringOptions.m_MonitoringData1 == null)) || (m_CANMonitoringOptions.m_MonitoringData2 == null)) || (((m_CANMonitoringOptions.m_MonitoringID == null) || (m_CANMonitoringOptions.m_MonitoringService == null)) || (m_CANMonitoringOptions.RingBufferSize == uint.MaxValue)))
            {
                m_CANMonitoringOptions.m_HostServiceId = MonitoringConfig.HostServiceId;
                num = 0;
                // The body assigns the same four arrays on each pass; an empty MonitoringData1
                // assigns nothing, leaving the arrays null while the flag below is still set.
                while (num < MonitoringConfig.MonitoringData1.GetLength(0))
                {
                    // The cast throws InvalidCastException if the config's value is not a string
                    // array; the calling method's catch then returns false.
                    m_CANMonitoringOptions.m_MonitoringData1 = (String[])MonitoringConfig.MonitoringData1;
                    m_CANMonitoringOptions.m_MonitoringData2 = (String[])MonitoringConfig.MonitoringData2;
                    m_CANMonitoringOptions.m_MonitoringID = (String[])MonitoringConfig.MonitoringID;
                    m_CANMonitoringOptions.m_MonitoringService = (String[])MonitoringConfig.MonitoringService;
                    num++;
                }
                m_CANMonitoringOptionsChanged = true;
            }
            else
            {
                int index;
                // Reverses the per-segment quoting of a previous preparation: "A"/"B" becomes A/B,
                // so plain incoming names can match.
                if (m_CANMonitoringOptions.m_MonitoringID[0].StartsWith("\""))
                {
                    for (index = 0; index < m_CANMonitoringOptions.m_MonitoringID.Length; index++)
                    {
                        m_CANMonitoringOptions.m_MonitoringID[index] = m_CANMonitoringOptions.m_MonitoringID[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_CANMonitoringOptions.m_MonitoringService[index] = m_CANMonitoringOptions.m_MonitoringService[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_CANMonitoringOptions.m_MonitoringData1[index] = m_CANMonitoringOptions.m_MonitoringData1[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_CANMonitoringOptions.m_MonitoringData2[index] = m_CANMonitoringOptions.m_MonitoringData2[index].Replace("\"/\"", "/").Replace("\"", "");
                    }
                }
                bool data1Found = false;
                bool data2Found = false;
                bool idFound = false;
                bool serviceFound = false;
                // Each found flag becomes true if any one incoming name matches any stored name,
                // case-sensitively. A partial overlap therefore counts as a match.
                foreach (string newName in MonitoringConfig.MonitoringData1)
                {
                    foreach (string storedName in m_CANMonitoringOptions.m_MonitoringData1)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            data1Found = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringData2)
                {
                    foreach (string storedName in m_CANMonitoringOptions.m_MonitoringData2)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            data2Found = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringID)
                {
                    foreach (string storedName in m_CANMonitoringOptions.m_MonitoringID)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            idFound = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringService)
                {
                    foreach (string storedName in m_CANMonitoringOptions.m_MonitoringService)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            serviceFound = true;
                            break;
                        }
                    }
                }
                // Example: stored IDs [A, B] and incoming [B, C] count as found, so C is not added
                // if the other arrays and host id match too. Incoming [C] in any one array appends
                // all four incoming arrays, duplicating names already present.
                if (((m_CANMonitoringOptions.m_HostServiceId != MonitoringConfig.HostServiceId) || !data1Found) || (!data2Found || !idFound || !serviceFound))
                {
                    m_CANMonitoringOptions.m_HostServiceId = MonitoringConfig.HostServiceId;
                    num = 0;
                    // The whole incoming arrays are appended once. A config with an empty
                    // MonitoringData1 appends nothing.
                    if (num < MonitoringConfig.MonitoringData1.GetLength(0))
                    {
                        // Each array is rebuilt as stored names followed by incoming names: [A, B]
                        // plus [C] gives [A, B, C].
                        List<string> list = new List<string>(m_CANMonitoringOptions.m_MonitoringData1);
                        list.AddRange(MonitoringConfig.MonitoringData1);
                        m_CANMonitoringOptions.m_MonitoringData1 = list.ToArray();
                        List<string> list2 = new List<string>(m_CANMonitoringOptions.m_MonitoringData2);
                        list2.AddRange(MonitoringConfig.MonitoringData2);
                        m_CANMonitoringOptions.m_MonitoringData2 = list2.ToArray();
                        List<string> list3 = new List<string>(m_CANMonitoringOptions.m_MonitoringID);
                        list3.AddRange(MonitoringConfig.MonitoringID);
                        m_CANMonitoringOptions.m_MonitoringID = list3.ToArray();
                        List<string> list4 = new List<string>(m_CANMonitoringOptions.m_MonitoringService);
                        list4.AddRange(MonitoringConfig.MonitoringService);
                        m_CANMonitoringOptions.m_MonitoringService = list4.ToArray();
                        num++;
                    }
                    m_CANMonitoringOptionsChanged = true;
                }
            }
            // A CAN change marks LIN dirty too, so the next configuration change prepares both
            // buses.
            if (m_CANMonitoringOptionsChanged)
            {
                m_LINMonitoringOptionsChanged = true;
            }
        }

        /// <summary>
        /// LIN counterpart of UpdateCANMonitoringOptions; the stored host service id is always
        /// LIN_HOSTSERVICEID, and any LIN change marks CAN dirty.
        /// </summary>
        private static void UpdateLINMonitoringOptions(IBnMonitoringConfig MonitoringConfig)
        {
            int num;
            // Same empty-options rule as for CAN, but the LIN host service id is always the fixed
            // LIN_HOSTSERVICEID, whatever the config says.
            if ((((m_LINMonitoringOptions.m_HostServiceId == -1) || (m_LINMonitoringOptions.m_MonitoringData1 == null)) || (m_LINMonitoringOptions.m_MonitoringData2 == null)) || (((m_LINMonitoringOptions.m_MonitoringID == null) || (m_LINMonitoringOptions.m_MonitoringService == null)) || (m_LINMonitoringOptions.RingBufferSize == uint.MaxValue)))
            {
                m_LINMonitoringOptions.m_HostServiceId = LIN_HOSTSERVICEID;
                num = 0;
                // As for CAN, an empty MonitoringData1 leaves the arrays unassigned while the
                // dirty flag is still set.
                while (num < MonitoringConfig.MonitoringData1.GetLength(0))
                {
                    m_LINMonitoringOptions.m_MonitoringData1 = (String[])MonitoringConfig.MonitoringData1;
                    m_LINMonitoringOptions.m_MonitoringData2 = (String[])MonitoringConfig.MonitoringData2;
                    m_LINMonitoringOptions.m_MonitoringID = (String[])MonitoringConfig.MonitoringID;
                    m_LINMonitoringOptions.m_MonitoringService = (String[])MonitoringConfig.MonitoringService;
                    num++;
                }
                m_LINMonitoringOptionsChanged = true;
            }
            else
            {
                int index;
                // Removes quoting left by PrepareForLINMonitoring before comparing names.
                if (m_LINMonitoringOptions.m_MonitoringID[0].StartsWith("\""))
                {
                    for (index = 0; index < m_LINMonitoringOptions.m_MonitoringID.Length; index++)
                    {
                        m_LINMonitoringOptions.m_MonitoringID[index] = m_LINMonitoringOptions.m_MonitoringID[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_LINMonitoringOptions.m_MonitoringService[index] = m_LINMonitoringOptions.m_MonitoringService[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_LINMonitoringOptions.m_MonitoringData1[index] = m_LINMonitoringOptions.m_MonitoringData1[index].Replace("\"/\"", "/").Replace("\"", "");
                        m_LINMonitoringOptions.m_MonitoringData2[index] = m_LINMonitoringOptions.m_MonitoringData2[index].Replace("\"/\"", "/").Replace("\"", "");
                    }
                }
                bool data1Found = false;
                bool data2Found = false;
                bool idFound = false;
                bool serviceFound = false;
                foreach (string newName in MonitoringConfig.MonitoringData1)
                {
                    foreach (string storedName in m_LINMonitoringOptions.m_MonitoringData1)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            data1Found = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringData2)
                {
                    foreach (string storedName in m_LINMonitoringOptions.m_MonitoringData2)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            data2Found = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringID)
                {
                    foreach (string storedName in m_LINMonitoringOptions.m_MonitoringID)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            idFound = true;
                            break;
                        }
                    }
                }
                foreach (string newName in MonitoringConfig.MonitoringService)
                {
                    foreach (string storedName in m_LINMonitoringOptions.m_MonitoringService)
                    {
                        if (string.Compare(newName, storedName, false) == 0)
                        {
                            serviceFound = true;
                            break;
                        }
                    }
                }
                // A host service id other than the fixed LIN one, or any array with no overlap,
                // appends the incoming names.
                if (((m_LINMonitoringOptions.m_HostServiceId != LIN_HOSTSERVICEID) || !data1Found) || (!data2Found || !idFound || !serviceFound))
                {
                    m_LINMonitoringOptions.m_HostServiceId = LIN_HOSTSERVICEID;
                    num = 0;
                    // As for CAN, the incoming arrays are appended once.
                    if (num < MonitoringConfig.MonitoringData1.GetLength(0))
                    {
                        List<string> list = new List<string>(m_LINMonitoringOptions.m_MonitoringData1);
                        list.AddRange(MonitoringConfig.MonitoringData1);
                        m_LINMonitoringOptions.m_MonitoringData1 = list.ToArray();
                        List<string> list2 = new List<string>(m_LINMonitoringOptions.m_MonitoringData2);
                        list2.AddRange(MonitoringConfig.MonitoringData2);
                        m_LINMonitoringOptions.m_MonitoringData2 = list2.ToArray();
                        List<string> list3 = new List<string>(m_LINMonitoringOptions.m_MonitoringID);
                        list3.AddRange(MonitoringConfig.MonitoringID);
                        m_LINMonitoringOptions.m_MonitoringID = list3.ToArray();
                        List<string> list4 = new List<string>(m_LINMonitoringOptions.m_MonitoringService);
                        list4.AddRange(MonitoringConfig.MonitoringService);
                        m_LINMonitoringOptions.m_MonitoringService = list4.ToArray();
                        num++;
                    }
                    m_LINMonitoringOptionsChanged = true;
                }
            }
            // A LIN change marks CAN dirty too.
            if (m_LINMonitoringOptionsChanged)
            {
                m_CANMonitoringOptionsChanged = true;
            }
        }

        /// <summary>
        /// Fills a client's own config from the incoming one; the shared bus options are updated
        /// separately by the Update methods.
        /// </summary>
        private static void UpdateMonitoringConfig(IBnMonitoringConfig MonitoringConfig, MonitoringClientWrapper.MonitoringConfig obj_MonitoringConfig)
        {
            // The enable paths stored here are the ones StartMonitoring, StopMonitoring and
            // OnStopBusMonitoring_Internal read and write.
            obj_MonitoringConfig.m_ControllerEnablePath = MonitoringConfig.ControllerEnablePath;
            // For a bus type other than CAN or LIN the stored host service id stays unchanged.
            if (MonitoringConfig.BusType == BusType.CAN)
            {
                obj_MonitoringConfig.m_HostServiceId = MonitoringConfig.HostServiceId;
            }
            else if (MonitoringConfig.BusType == BusType.LIN)
            {
                // LIN clients always record LIN_HOSTSERVICEID, matching the shared LIN options.
                obj_MonitoringConfig.m_HostServiceId = LIN_HOSTSERVICEID;
            }
            // The client config takes the incoming name arrays as they are, without the merging
            // applied to the shared options.
            obj_MonitoringConfig.m_MonitoringData1 = MonitoringConfig.MonitoringData1;
            obj_MonitoringConfig.m_MonitoringData2 = MonitoringConfig.MonitoringData2;
            obj_MonitoringConfig.m_MonitoringID = MonitoringConfig.MonitoringID;
            obj_MonitoringConfig.m_MonitoringService = MonitoringConfig.MonitoringService;
        }

        /// <summary>
        /// Writes every line of m_timerMsgList to logFile, replacing earlier content. The
        /// StreamWriter constructor used here truncates an existing file and File.CreateText
        /// creates a missing one. Any I/O error, such as a missing directory, is swallowed and the
        /// log is lost.
        /// </summary>
        private void WriteMessagesToFile()
        {
            try
            {
                if (File.Exists(logFile))
                {
                    using (StreamWriter writer = new StreamWriter(logFile))
                    {
                        foreach (string line in m_timerMsgList)
                        {
                            writer.WriteLine(line);
                        }
                        writer.Close();
                    }
                }
                else
                {
                    using (StreamWriter writer = File.CreateText(logFile))
                    {
                        foreach (string line in m_timerMsgList)
                        {
                            writer.WriteLine(line);
                        }
                        writer.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every client of the bus is marked idle, and every controller-enable counter it uses is
        /// written to 0. Counts taken by StartMonitoring are dropped instead of being decremented.
        /// </summary>
        private static void OnStopBusMonitoring_Internal(BusType a_BusType)
        {
            // Clients of other buses are skipped; each client of this bus loses both flags, so
            // RunningCANMonitoringClients or RunningLINMonitoringClients counts it no more.
            for (int i = 0; i < m_MonitoringClients.Count; i++)
            {
                if (m_MonitoringClients[i].m_BusType != a_BusType)
                {
                    continue;
                }
                m_MonitoringClients[i].m_ToBeMonitored = false;
                m_MonitoringClients[i].m_CurrentlyMonitored = false;
                for (int j = 0; j < m_MonitoringClients[i].m_MonitoringConfig.m_ControllerEnablePath.Length; j++)
                {
                    string path = m_MonitoringClients[i].m_MonitoringConfig.m_ControllerEnablePath[j];
                    // Same per-segment quoting as in StartMonitoring.
                    if (!path.StartsWith("\""))
                    {
                        path = path.Insert(0, "\"");
                        path = path.Replace("/", "\"/\"");
                        path = path.Insert(path.Length, "\"");
                    }
                    // The write result is ignored, so a failed write leaves that counter as it was
                    // and the loop goes on.
                    m_ValueAccess.WriteValue(0, path);
                }
            }
        }

        /// <summary>
        /// Reports separately whether any registered client uses LIN and whether any uses CAN; an
        /// empty list reports false for both.
        /// </summary>
        private static void DoCANLINMonitoringClientsExist(out bool CANMonitoringClientsExist, out bool LINMonitoringClientsExist)
        {
            LINMonitoringClientsExist = false;
            CANMonitoringClientsExist = false;
            for (int i = 0; i < m_MonitoringClients.Count; i++)
            {
                if (m_MonitoringClients[i].m_BusType == BusType.LIN)
                {
                    LINMonitoringClientsExist = true;
                    continue;
                }
                if (m_MonitoringClients[i].m_BusType == BusType.CAN)
                {
                    CANMonitoringClientsExist = true;
                    continue;
                }
                // Reached only for a client whose bus is neither LIN nor CAN, because both
                // branches above continue; the results are the same either way.
                if (LINMonitoringClientsExist && CANMonitoringClientsExist)
                {
                    return;
                }
            }
        }

        // Properties
        string IControlDeskMonitoringDAQ.SDFFilePath_CAN
        {
            // Changes are refused while the CAN acquisition runs; a null CAN view throws a
            // NullReferenceException instead.
            get { return m_SDFFilePath_CAN; }
            set
            {
                if (m_MonitoringDAQInternal_COM.MonitoringIsRunning)
                {
                    // The exception leaves the old path in place, so a running acquisition keeps
                    // its configuration.
                    throw new Exception("A new configuration cannot be loaded while monitoring is running.");
                }
                m_SDFFilePath_CAN = value;
            }
        }

        string IControlDeskMonitoringDAQ.SDFFilePath_LIN
        {
            get { return m_SDFFilePath_LIN; }
            set
            {
                // The LIN path follows the same rule as the CAN path.
                if (m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
                {
                    throw new Exception("A new configuration cannot be loaded while monitoring is running.");
                }
                m_SDFFilePath_LIN = value;
            }
        }

        bool IControlDeskMonitoringDAQ.MessageStructureFound
        {
            // Only the CAN acquisition is asked; LIN has no counterpart here.
            get { return m_MonitoringDAQInternal_COM.MessageStructureFound; }
        }

        string IControlDeskMonitoringDAQ.MonitoredPlatform
        {
            // Read from the CAN acquisition only.
            get { return m_MonitoringDAQInternal_COM.MonitoredPlatform; }
        }

        bool IControlDeskMonitoringDAQ.MonitoringInitialised_CAN
        {
            get
            {
                try
                {
                    // A missing CAN view triggers a full rebuild through OnStopBusMonitoring_CAN,
                    // which creates, initialises and prepares a new acquisition before the value
                    // is read.
                    if (m_MonitoringDAQInternal_COM == null)
                    {
                        ((IControlDeskMonitoringDAQ)this).OnStopBusMonitoring_CAN(EventInitiator.BusNavigator);
                    }
                    // Any exception, including one from the rebuild, makes the property return
                    // false.
                    return m_MonitoringDAQInternal_COM.MonitoringInitialized;
                }
                catch
                {
                    return false;
                }
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringInitialised_LIN
        {
            get
            {
                try
                {
                    // A missing LIN view triggers the LIN rebuild first.
                    if (m_MonitoringDAQInternal_COM_LIN == null)
                    {
                        ((IControlDeskMonitoringDAQ)this).OnStopBusMonitoring_LIN(EventInitiator.BusNavigator);
                    }
                    return m_MonitoringDAQInternal_COM_LIN.MonitoringInitialized;
                }
                catch
                {
                    return false;
                }
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringCANIsRunning
        {
            get
            {
                try
                {
                    // Only SEHException is caught; a null view raises a NullReferenceException to
                    // the caller.
                    return m_MonitoringDAQInternal_COM.MonitoringIsRunning;
                }
                catch (SEHException)
                {
                    return false;
                }
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringLINIsRunning
        {
            get
            {
                try
                {
                    return m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning;
                }
                catch (SEHException)
                {
                    return false;
                }
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringCANorLINIsRunning
        {
            get
            {
                try
                {
                    // Short-circuits: the LIN acquisition is not queried when CAN is running.
                    return m_MonitoringDAQInternal_COM.MonitoringIsRunning || m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning;
                }
                catch (SEHException)
                {
                    return false;
                }
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringIsPrepared_CAN
        {
            get
            {
                // A missing view reports not prepared instead of throwing.
                if (m_MonitoringDAQInternal_COM == null)
                {
                    return false;
                }
                return m_MonitoringDAQInternal_COM.MonitoringPrepared;
            }
        }

        bool IControlDeskMonitoringDAQ.MonitoringIsPrepared_LIN
        {
            get
            {
                if (m_MonitoringDAQInternal_COM_LIN == null)
                {
                    return false;
                }
                return m_MonitoringDAQInternal_COM_LIN.MonitoringPrepared;
            }
        }

        /// <summary>
        /// The negation of the acquisition's ServerForSDFFileFound value.
        /// </summary>
        bool IControlDeskMonitoringDAQ.ServerForSDFFileNotFound
        {
            // Only the CAN acquisition is asked; a null CAN view throws.
            get { return !m_MonitoringDAQInternal_COM.ServerForSDFFileFound; }
        }

        int IControlDeskMonitoringDAQ.RunningCANMonitoringClients
        {
            get
            {
                // Returns 0 without a view or while the acquisition is idle, so applied clients on
                // a stopped acquisition do not count.
                if (m_MonitoringDAQInternal_COM == null)
                {
                    return 0;
                }
                if (!m_MonitoringDAQInternal_COM.MonitoringIsRunning)
                {
                    return 0;
                }
                // Counts applied state, not requested state: a client marked by StartMonitoring
                // counts only after MonitoringConfigurationChanged copies its flag.
                return m_MonitoringClients.FindAll(m => m.m_CurrentlyMonitored && (m.m_BusType == BusType.CAN)).Count;
            }
        }

        int IControlDeskMonitoringDAQ.RunningLINMonitoringClients
        {
            get
            {
                // LIN counterpart: 0 without a view or while the LIN acquisition is idle.
                if (m_MonitoringDAQInternal_COM_LIN == null)
                {
                    return 0;
                }
                if (!m_MonitoringDAQInternal_COM_LIN.MonitoringIsRunning)
                {
                    return 0;
                }
                // Counts LIN clients whose applied state is monitored.
                return m_MonitoringClients.FindAll(m => m.m_CurrentlyMonitored && (m.m_BusType == BusType.LIN)).Count;
            }
        }
    }
}
