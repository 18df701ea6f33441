// Stand-in for the CAN acquisition component (a monitoring device); see MonitorDAQStandIn.
using dSPACE.BusNavigator.Internal;

namespace dSPACE.DSCANMonitorDAQLib
{
    public interface IDSCANMMMonitorDAQ
    {
        void Init();
        void SetBusMonitorWrapper(IMonitoringDAQInternal_dNET BusMonitorWrapper);
        void OnAnimationStarted();
        void OnAnimationStopped();
    }

    public class DSCANMMMonitorDAQClass : MonitorDAQStandIn<DSCANMMMonitorDAQClass>, IDSCANMMMonitorDAQ
    {
        protected override void OnCompleteDAQDataFetch()
        {
            m_BusMonitorWrapper.OnCompleteCANDAQDataFetch();
        }
    }
}
