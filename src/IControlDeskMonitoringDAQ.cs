/*
 * Exposed to COM through ComVisible, it gives the host its view of the monitoring library. The
 * program and the tests use it in one order: InitMonitoringDAQ_CAN or _LIN with the variable
 * store, then the SDF path for that bus, then SetMonitoringVariables for the bus. After that they
 * only read the status properties, which follow the acquisition components' preparation and
 * running state.
 */
using System.Runtime.InteropServices;
using dSPACE.BusNavigator.Automation;

namespace ControlDesk.BusNavigatorInterfacesCD
{
    /// <summary>
    /// Host-facing interface of BusNavigatorMonitoringDaqCD: initialisation, host events and the
    /// state of the CAN and LIN acquisition.
    /// </summary>
    [ComVisible(true)]
    public interface IControlDeskMonitoringDAQ
    {
        bool InitMonitoringDAQ_CAN(IBnValueAccess ValueAccess);
        bool InitMonitoringDAQ_LIN(IBnValueAccess ValueAccess);
        void NotifySwamp(SwampNotification Notification, string BoardName);
        void OnAnimationStarted();
        void OnAnimationStopped();
        void OnStopBusMonitoring_CAN(EventInitiator a_EInitiator);
        void OnStopBusMonitoring_LIN(EventInitiator a_EInitiator);
        void SetErrorHandler(IBnErrorHandler ErrorHandler);
        void SetMonitoringVariables(ProtocolType protocol, string[] id, string[] service, string[] data1, string[] data2);
        string SDFFilePath_CAN { get; set; }
        string SDFFilePath_LIN { get; set; }
        bool MessageStructureFound { get; }
        string MonitoredPlatform { get; }
        bool MonitoringInitialised_CAN { get; }
        bool MonitoringInitialised_LIN { get; }
        bool MonitoringCANIsRunning { get; }
        bool MonitoringLINIsRunning { get; }
        bool MonitoringCANorLINIsRunning { get; }
        bool MonitoringIsPrepared_CAN { get; }
        bool MonitoringIsPrepared_LIN { get; }
        /// <summary>
        /// This flag reads true until a bus has been prepared, which is the opposite sense of the
        /// component's own ServerForSDFFileFound.
        /// </summary>
        bool ServerForSDFFileNotFound { get; }
        int RunningCANMonitoringClients { get; }
        int RunningLINMonitoringClients { get; }
    }
}
