// Stand-in for the host application's SDK: the message type that clients receive, and the
// protocol between the library and the two acquisition components.
using dSPACE.BusNavigator.Automation;

namespace dSPACE.BusNavigator.Internal
{
    public interface IBnDAQMonitoringMsg
    {
        double Timestamp { get; }
        uint FrameID { get; }
        uint ID { get; }
        uint Service { get; }
        uint Data1 { get; }
        uint Data2 { get; }
        uint CANUniqueId { get; }
        double DeltaTime { get; }
        Direction Direction { get; }
        ProtocolType BusType { get; }
        ContentType TypeOfFrame { get; }
        byte DLC { get; }
        FrameStatus[] StatusOfFrame { get; }
        bool ErrorInFrame { get; }
        byte LINEventID { get; }
        byte LINEventSubID { get; }
    }

    /// <summary>
    /// What the library implements for the acquisition components to call back.
    /// </summary>
    public interface IMonitoringDAQInternal_dNET
    {
        bool OnPreStartCANMonitoring();
        bool OnStartCANMonitoring();
        bool OnPostStartCANMonitoring();
        bool OnPrepareDAQDataFetch();
        bool OnCompleteCANDAQDataFetch();
        bool OnCompleteLINDAQDataFetch();
        bool SetInternalDAQReference(IMonitoringDAQInternal_COM InternalDAQReference);
        int RunningCANMonitors();
        int RunningLINMonitors();
    }

    /// <summary>
    /// What the CAN acquisition component offers the library.
    /// </summary>
    public interface IMonitoringDAQInternal_COM
    {
        bool MonitoringIsRunning { get; }
        bool MonitoringInitialized { get; }
        bool MonitoringPrepared { get; }
        bool MessageStructureFound { get; }
        string MonitoredPlatform { get; }
        bool ServerForSDFFileFound { get; }
        bool StartMonitoring();
        bool StopMonitoring();
        void TriggerOneRoundMessageRetrieval();
        void NotifyWorkBench(int Notification, string BoardName);
        bool SetMonitoringOptions(int RingBufferSize, bool StartMonitoringOnDAQ, bool Reserved1, bool Reserved2);
        bool PrepareForMonitoring(string SDFFilePath, int HostServiceId, string[] ID, string[] Service, string[] Data1, string[] Data2);
        bool GetNewMessages(out int NumberOfMessages, out object MsgID, out object Timestamps, out object MsgService, out object MsgData1, out object MsgData2);
    }

    /// <summary>
    /// What the LIN acquisition component offers the library: the same members as for CAN.
    /// </summary>
    public interface IMonitoringDAQInternal_COM_LIN : IMonitoringDAQInternal_COM
    {
    }
}
