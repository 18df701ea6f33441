/*
 * Plain bag of public fields with no behaviour; the empty constructor leaves the arrays null, the
 * flag false and the numbers zero.
 */
namespace ControlDesk.BusNavigatorInterfacesCD
{
    public class MonitoringOptions
    {
        public bool StartMonitoringOnDAQ;
        public double RingBufferSize;
        public int m_HostServiceId;
        public string[] m_MonitoringData1;
        public string[] m_MonitoringData2;
        public string[] m_MonitoringID;
        public string[] m_MonitoringService;
        public MonitoringOptions()
        {
        }
    }
}
