// Stand-in for the two acquisition components (the CAN and LIN monitoring devices): frames arrive
// on a simulated bus through Receive and are handed to the library as the devices would hand them.
using System.Collections.Generic;

namespace dSPACE.BusNavigator.Internal
{
    /// <summary>
    /// Shared by the CAN and LIN stand-ins. TBus is the derived class, so each bus keeps its own
    /// static list of pending frames.
    /// </summary>
    public abstract class MonitorDAQStandIn<TBus> : IMonitoringDAQInternal_COM_LIN
    {
        private static readonly List<(uint ID, double Timestamp, uint Service, uint Data1, uint Data2)> s_PendingFrames = new List<(uint, double, uint, uint, uint)>();
        protected IMonitoringDAQInternal_dNET m_BusMonitorWrapper;
        private bool m_StartMonitoringOnDAQ;

        public bool MonitoringIsRunning { get; private set; }
        public bool MonitoringInitialized { get; private set; }
        public bool MonitoringPrepared { get; private set; }
        public bool MessageStructureFound { get; private set; }
        public string MonitoredPlatform { get; private set; }
        public bool ServerForSDFFileFound { get; private set; }
        public int RingBufferSize { get; private set; }

        /// <summary>
        /// Puts one raw frame on the simulated bus.
        /// </summary>
        public static void Receive(uint id, double timestamp, uint service, uint data1, uint data2)
        {
            lock (s_PendingFrames)
            {
                s_PendingFrames.Add((id, timestamp, service, data1, data2));
            }
        }

        public void Init()
        {
            MonitoringInitialized = true;
        }

        public void SetBusMonitorWrapper(IMonitoringDAQInternal_dNET BusMonitorWrapper)
        {
            m_BusMonitorWrapper = BusMonitorWrapper;
        }

        /// <summary>
        /// Synchronised with global time, the device starts and stops with the animation.
        /// </summary>
        public void OnAnimationStarted()
        {
            if (m_StartMonitoringOnDAQ)
            {
                StartMonitoring();
            }
        }

        public void OnAnimationStopped()
        {
            if (m_StartMonitoringOnDAQ)
            {
                StopMonitoring();
            }
        }

        public bool SetMonitoringOptions(int RingBufferSize, bool StartMonitoringOnDAQ, bool Reserved1, bool Reserved2)
        {
            this.RingBufferSize = RingBufferSize;
            m_StartMonitoringOnDAQ = StartMonitoringOnDAQ;
            return true;
        }

        /// <summary>
        /// Returns false once prepared, because the library's PrepareForCANMonitoring and
        /// PrepareForLINMonitoring read false as success; that library code is left as it is.
        /// </summary>
        public bool PrepareForMonitoring(string SDFFilePath, int HostServiceId, string[] ID, string[] Service, string[] Data1, string[] Data2)
        {
            MonitoringPrepared = true;
            MessageStructureFound = true;
            ServerForSDFFileFound = true;
            return !MonitoringPrepared;
        }

        public bool StartMonitoring()
        {
            if (!MonitoringPrepared)
            {
                return false;
            }
            MonitoringIsRunning = true;
            return true;
        }

        public bool StopMonitoring()
        {
            MonitoringIsRunning = false;
            return true;
        }

        public void NotifyWorkBench(int Notification, string BoardName)
        {
            MonitoredPlatform = BoardName;
        }

        /// <summary>
        /// While monitoring runs, tells the library that a round of frames can be fetched.
        /// </summary>
        public void TriggerOneRoundMessageRetrieval()
        {
            if (MonitoringIsRunning && (m_BusMonitorWrapper != null))
            {
                OnCompleteDAQDataFetch();
            }
        }

        protected abstract void OnCompleteDAQDataFetch();

        /// <summary>
        /// Hands out the pending frames in arrival order and clears them.
        /// </summary>
        public bool GetNewMessages(out int NumberOfMessages, out object MsgID, out object Timestamps, out object MsgService, out object MsgData1, out object MsgData2)
        {
            lock (s_PendingFrames)
            {
                NumberOfMessages = s_PendingFrames.Count;
                MsgID = s_PendingFrames.ConvertAll(f => f.ID).ToArray();
                Timestamps = s_PendingFrames.ConvertAll(f => f.Timestamp).ToArray();
                MsgService = s_PendingFrames.ConvertAll(f => f.Service).ToArray();
                MsgData1 = s_PendingFrames.ConvertAll(f => f.Data1).ToArray();
                MsgData2 = s_PendingFrames.ConvertAll(f => f.Data2).ToArray();
                s_PendingFrames.Clear();
            }
            return true;
        }
    }
}
