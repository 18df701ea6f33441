using System.Collections.Generic;
using System.Resources;

using dSPACE.BusNavigator.Automation;
using dSPACE.BusNavigator.Internal;


namespace ControlDesk.BusNavigatorInterfacesCD
{
    /// <summary>
    /// Ties one monitoring client to its bus type, its configuration and the messages gathered for
    /// it.
    /// </summary>
    public class MonitoringClientWrapper
    {
        public IBnMonitoringClient       m_IBnMonitoringClient;
        public MonitoringConfig m_MonitoringConfig;
        public BusType m_BusType;
        public List<IBnDAQMonitoringMsg> m_DAQMonitoringMsg;
        /// <summary>
        /// Both flags start false; m_ToBeMonitored records the wanted state and
        /// m_CurrentlyMonitored the actual one, so a difference between them marks a client whose
        /// state has yet to change.
        /// </summary>
        public bool m_CurrentlyMonitored;
        public bool m_ToBeMonitored;

        public MonitoringClientWrapper(IBnMonitoringClient a_IBnMonitoringClient, BusType a_BusType)
        {
            this.m_IBnMonitoringClient = a_IBnMonitoringClient;
            this.m_BusType = a_BusType;
            // Configuration and message list are always created, so neither is null after
            // construction, though the public fields can be replaced.
            this.m_MonitoringConfig = new MonitoringConfig();
            this.m_DAQMonitoringMsg = new List<IBnDAQMonitoringMsg>();
            this.m_CurrentlyMonitored = false;
            this.m_ToBeMonitored = false;
        }

        #region embedded class MonitoringConfig
        /// <summary>
        /// Monitoring configuration, holding settings to configure the monitoring client
        /// </summary>
        public class MonitoringConfig
        {
            /// <summary>
            /// The host  CAN ServiceID concerned
            /// </summary>
            public int m_HostServiceId;

            /// <summary>
            /// Enable/disable monitoring controller vector for host controller
            /// </summary>
            public string[] m_ControllerEnablePath;

            /// <summary>
            /// match data1
            /// </summary>
            public string[] m_MonitoringData1;

            /// <summary>
            /// match data2
            /// </summary>
            public string[] m_MonitoringData2;

            /// <summary>
            /// match ID
            /// </summary>
            public string[] m_MonitoringID;

            /// <summary>
            /// match service
            /// </summary>
            public string[] m_MonitoringService;

            /// <summary>
            /// list for monitoring information
            /// </summary>
            public List<MonitoringInfo> m_MonitoringPassInfos;

            /// <summary>
            /// list for blocking information infos
            /// </summary>
            public List<MonitoringInfo> m_MonitoringBlockInfos;

            /// <summary>
            /// Only the pass and block lists are created; the string array paths stay null until
            /// assigned.
            /// </summary>
            public MonitoringConfig()
            {
                m_MonitoringPassInfos = new List<MonitoringInfo>();
                m_MonitoringBlockInfos = new List<MonitoringInfo>();
            }

            #region embedded class MonitoringInfo
            /// <summary>
            /// Stores the minimum and maximum ID for monitoring and blocking
            /// </summary>
            public class MonitoringInfo
            {
                /// <summary>
                /// Each entry gives an ID range from m_MinId to m_MaxId; nothing here enforces that
                /// the minimum is not above the maximum.
                /// </summary>
                public uint m_MaxId;
                public uint m_MinId;
                public Direction m_MsgDirection;
                /// <summary>
                /// Ties the range to one controller's unique ID, matching the controller key that
                /// MsgIDnTimestamp sorts on.
                /// </summary>
                public uint m_UniqueID;
            }
            #endregion // embedded class MonitoringInfo
        }
        #endregion // embedded class MonitoringConfig
    }
}
