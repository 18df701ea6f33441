// Stand-in for the host application's own objects that it hands to the library: its variable
// store, a client's monitoring config, a list of pass or block rules and the RT options.
using System.Collections.Generic;
using dSPACE.BusNavigator.Automation.Internal;

namespace dSPACE.BusNavigator.Automation
{
    /// <summary>
    /// Variables by path; only a path that was added can be read or written.
    /// </summary>
    public class ValueStore : IBnValueAccess
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void Add(string Path, object Value)
        {
            m_Values.Add(Path, Value);
        }

        public bool ReadValue(out object Value, string Path)
        {
            return m_Values.TryGetValue(Path, out Value);
        }

        public bool WriteValue(object Value, string Path)
        {
            if (!m_Values.ContainsKey(Path))
            {
                return false;
            }
            m_Values[Path] = Value;
            return true;
        }
    }

    public class BnMonitoringConfig : IBnMonitoringConfig
    {
        public BusType BusType { get; set; }
        public int HostServiceId { get; set; }
        public string[] ControllerEnablePath { get; set; }
        public string[] MonitoringData1 { get; set; }
        public string[] MonitoringData2 { get; set; }
        public string[] MonitoringID { get; set; }
        public string[] MonitoringService { get; set; }
    }

    public class BnMonitoringInfo : IBnMonitoringInfo
    {
        public uint MinId { get; set; }
        public uint MaxId { get; set; }
        public Direction MsgDirection { get; set; }
        public uint UniqueID { get; set; }
    }

    public class BnMonitoringInfos : IBnMonitoringInfos
    {
        private readonly List<IBnMonitoringInfo> m_Infos;

        public BnMonitoringInfos(params IBnMonitoringInfo[] Infos)
        {
            m_Infos = new List<IBnMonitoringInfo>(Infos);
        }

        public int Count
        {
            get { return m_Infos.Count; }
        }

        public IBnMonitoringInfo Item(int Index)
        {
            return m_Infos[Index];
        }
    }

    public class BnRTMonitoringOptions : IBnRTMonitoringOptions
    {
        public ProtocolType ProtocolType { get; set; }
        public bool SynchronizeWithGlobalTime { get; set; }
        public RingBufferType RingBufferType { get; set; }
        public uint RingBufferSize { get; set; }
        public double RingBufferTime { get; set; }
    }
}
