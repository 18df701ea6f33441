// Stand-in for the host application's SDK: the types that it hands to the library and that the
// library hands back. The application itself is not rebuilt.
using System.Collections.Generic;
using dSPACE.BusNavigator.Internal;

namespace dSPACE.BusNavigator.Automation
{
    public enum BusType { CAN, LIN }

    public enum ProtocolType { CAN, LIN }

    public enum Direction { Receiving = 0, Sending = 1, Both }

    public enum ContentType { Undefined = 0, ControllerAction = 1 }

    public enum FrameStatus { OK, IdSent, UnsupportedDLC, MoreThanEightData, ChecksumIncorrect, TimeoutError }

    public enum RingBufferType { RecordCountBased, TimeBased }

    public enum SwampNotification { BoardAdded, BoardRemoved }

    public enum EventInitiator { BusNavigator, Application }

    public interface IBnMonitoringConfig
    {
        BusType BusType { get; }
        int HostServiceId { get; }
        string[] ControllerEnablePath { get; }
        string[] MonitoringData1 { get; }
        string[] MonitoringData2 { get; }
        string[] MonitoringID { get; }
        string[] MonitoringService { get; }
    }

    public interface IBnMonitoringClient
    {
        void OnNewMessages(List<IBnDAQMonitoringMsg> Messages);
    }

    public interface IBnMonitoringInfo
    {
        uint MinId { get; }
        uint MaxId { get; }
        Direction MsgDirection { get; }
        uint UniqueID { get; }
    }

    public interface IBnMonitoringInfos
    {
        int Count { get; }
        IBnMonitoringInfo Item(int Index);
    }

    public interface IBnErrorHandler
    {
    }

    public interface IBnValueAccess
    {
        bool ReadValue(out object Value, string Path);
        bool WriteValue(object Value, string Path);
    }
}

namespace dSPACE.BusNavigator.Automation.Internal
{
    public interface IBnRTMonitoringOptions
    {
        ProtocolType ProtocolType { get; }
        bool SynchronizeWithGlobalTime { get; }
        RingBufferType RingBufferType { get; }
        uint RingBufferSize { get; }
        double RingBufferTime { get; }
    }

    public interface IBnHostMonitoringOptions
    {
    }

    public interface IBnDAQMonitoring
    {
        bool AddMonitoringClient(IBnMonitoringConfig MonitoringConfig, IBnMonitoringClient MonitoringClient);
        void MonitoringConfigurationChanged();
        void MonitoringConfigurationChanging();
        bool RemoveMonitoringClient(IBnMonitoringClient MonitoringClient);
        bool SetHostMonitoringOptions(IBnHostMonitoringOptions MonitoringOption);
        bool SetRTMonitoringOptions(IBnRTMonitoringOptions MonitoringOption);
        bool StartMonitoring(IBnMonitoringConfig MonitoringConfig, IBnMonitoringClient MonitoringClient, IBnMonitoringInfos MonitoringPassInfos, IBnMonitoringInfos MonitoringBlockInfos);
        bool StopMonitoring(IBnMonitoringClient MonitoringClient);
        bool UpdateMonitoringClientUniqueID(IBnMonitoringConfig MonitoringConfig, uint OldUniqueID, uint NewUniqueID);
    }
}
