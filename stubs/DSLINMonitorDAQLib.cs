// Stand-in for the LIN acquisition component (a monitoring device); see MonitorDAQStandIn.
using dSPACE.BusNavigator.Internal;

namespace dSPACE.DSLINMonitorDAQLib
{
    public interface IDSLINMMMonitorDAQ
    {
        void Init();
        void SetBusMonitorWrapper(IMonitoringDAQInternal_dNET BusMonitorWrapper);
        void OnAnimationStarted();
        void OnAnimationStopped();
    }

    public class DSLINMMMonitorDAQClass : MonitorDAQStandIn<DSLINMMMonitorDAQClass>, IDSLINMMMonitorDAQ
    {
        protected override void OnCompleteDAQDataFetch()
        {
            m_BusMonitorWrapper.OnCompleteLINDAQDataFetch();
        }
    }
}
