// The host's part: sets up both buses with one client each, puts the frames of a text file on the
// stand-ins' buses, stops monitoring and prints what the clients received.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ControlDesk.BusNavigatorInterfacesCD;
using dSPACE.BusNavigator.Automation;
using dSPACE.BusNavigator.Automation.Internal;
using dSPACE.BusNavigator.Internal;
using dSPACE.DSCANMonitorDAQLib;
using dSPACE.DSLINMonitorDAQLib;

BusNavigatorMonitoringDaqCD daq = new BusNavigatorMonitoringDaqCD();
IControlDeskMonitoringDAQ host = daq;
IBnDAQMonitoring monitoring = daq;
ValueStore store = new ValueStore();
// Both enable variables are added in the quoted form the library writes, because
// ValueStore.WriteValue refuses any path it does not already hold.
store.Add("\"CAN\"/\"Enable\"", 0);
store.Add("\"LIN\"/\"Enable\"", 0);
host.InitMonitoringDAQ_CAN(store);
host.InitMonitoringDAQ_LIN(store);
host.SDFFilePath_CAN = "can.sdf";
host.SDFFilePath_LIN = "lin.sdf";

List<PrintingClient> clients = new List<PrintingClient>();
foreach (ProtocolType bus in new[] { ProtocolType.CAN, ProtocolType.LIN })
{
    // Names are built from the enum's name, so the CAN pass gives CAN/ID, CAN/Service, CAN/Data1
    // and CAN/Data2, the same names the client configs below use.
    host.SetMonitoringVariables(bus, new[] { bus + "/ID" }, new[] { bus + "/Service" }, new[] { bus + "/Data1" }, new[] { bus + "/Data2" });
    monitoring.SetRTMonitoringOptions(new BnRTMonitoringOptions { ProtocolType = bus, RingBufferType = RingBufferType.RecordCountBased, RingBufferSize = 1000 });
}
foreach (BusType bus in new[] { BusType.CAN, BusType.LIN })
{
    BnMonitoringConfig config = new BnMonitoringConfig
    {
        BusType = bus,
        HostServiceId = 1,
        ControllerEnablePath = new[] { bus + "/Enable" },
        MonitoringID = new[] { bus + "/ID" },
        MonitoringService = new[] { bus + "/Service" },
        MonitoringData1 = new[] { bus + "/Data1" },
        MonitoringData2 = new[] { bus + "/Data2" },
    };
    PrintingClient client = new PrintingClient();
    // A client must be registered before it can be started. Empty pass and block lists let every
    // frame through.
    monitoring.AddMonitoringClient(config, client);
    monitoring.StartMonitoring(config, client, new BnMonitoringInfos(), new BnMonitoringInfos());
    clients.Add(client);
}
// The tests show that acquisition only runs once this call applies the started clients.
monitoring.MonitoringConfigurationChanged();

foreach (string line in File.ReadAllLines(args[0]))
{
    // Each line reads bus, frame ID, timestamp, service, data1 and data2, for example CAN 0x123
    // 0.10 0x20010 0x11 0x22. A line with fewer than six fields throws.
    string[] fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (fields.Length == 0)
    {
        continue;
    }
    // Invariant culture keeps the period as the decimal point whatever the machine's locale.
    double timestamp = double.Parse(fields[2], CultureInfo.InvariantCulture);
    if (fields[0] == "CAN")
    {
        // Receive only queues the frame. The library's timer threads fetch it and call the
        // clients, so output can appear while this loop is still reading.
        DSCANMMMonitorDAQClass.Receive(Number(fields[1]), timestamp, Number(fields[3]), Number(fields[4]), Number(fields[5]));
    }
    else
    {
        DSLINMMMonitorDAQClass.Receive(Number(fields[1]), timestamp, Number(fields[3]), Number(fields[4]), Number(fields[5]));
    }
}

foreach (PrintingClient client in clients)
{
    monitoring.StopMonitoring(client);
}
// Stopping writes each enable variable back to 0, and acquisition stops only when this change is
// applied. The loop below prints those values.
monitoring.MonitoringConfigurationChanged();
foreach (string path in new[] { "\"CAN\"/\"Enable\"", "\"LIN\"/\"Enable\"" })
{
    store.ReadValue(out object value, path);
    Console.WriteLine("{0} = {1}", path, value);
}

static uint Number(string text)
{
    // Only a lower-case 0x prefix selects hex: 0x123 gives 291, 291 gives 291, and 0X123 throws
    // FormatException.
    return text.StartsWith("0x") ? Convert.ToUInt32(text.Substring(2), 16) : uint.Parse(text);
}

/// <summary>
/// Prints each message as it arrives; the library calls it on its timer threads.
/// </summary>
class PrintingClient : IBnMonitoringClient
{
    public void OnNewMessages(List<IBnDAQMonitoringMsg> Messages)
    {
        // The lock keeps one batch's lines together when the CAN and LIN timer threads print at
        // the same time.
        lock (Console.Out)
        {
            foreach (IBnDAQMonitoringMsg m in Messages)
            {
                Console.WriteLine("{0} FrameID 0x{1:X} t={2} dt={3} {4} controller {5} DLC {6} {7} error {8} status [{9}] LIN event {10}/{11}",
                    m.BusType, m.FrameID, m.Timestamp, m.DeltaTime, m.Direction, m.CANUniqueId, m.DLC, m.TypeOfFrame,
                    m.ErrorInFrame, string.Join(",", m.StatusOfFrame), m.LINEventID, m.LINEventSubID);
            }
        }
    }
}
