/*
 * Runs xUnit tests against the monitoring library through a BusNavigatorMonitoringDaqCD that each
 * test sees as both the host and the monitoring interface. Frames go onto the CAN and LIN
 * acquisition classes through their static Receive, and the library's timers pass them to Client
 * objects, which the tests poll with WaitFor. A typical test sets a bus up, registers and starts
 * clients, and then calls MonitoringConfigurationChanged, which is what starts acquisition. Some
 * tests reach into the library's static fields to swap in HeldDAQ or to read options and logs, and
 * Dispose stops every client a test started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ControlDesk.BusNavigatorInterfacesCD;
using dSPACE.BusNavigator.Automation;
using dSPACE.BusNavigator.Automation.Internal;
using dSPACE.BusNavigator.Internal;
using dSPACE.DSCANMonitorDAQLib;
using dSPACE.DSLINMonitorDAQLib;
using Xunit;

// The library's state and timers are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonitoringDaq.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor and Dispose wrap every test,
    /// while the library's static state carries over from one test to the next.
    /// </summary>
    public class MonitoringTests : IDisposable
    {
        /// <summary>
        /// This is the store key in quoted form. Client configs name the same variable as
        /// CAN/Enable, and the start test expects this quoted key to change.
        /// </summary>
        private const string CAN_ENABLE = "\"CAN\"/\"Enable\"";
        private readonly BusNavigatorMonitoringDaqCD m_Daq = new BusNavigatorMonitoringDaqCD();
        private readonly ValueStore m_Store = new ValueStore();
        private readonly List<Client> m_Clients = new List<Client>();

        private IControlDeskMonitoringDAQ Host => m_Daq;
        private IBnDAQMonitoring Monitoring => m_Daq;

        /// <summary>
        /// Both enable variables must exist before any client starts, since ValueStore.WriteValue
        /// refuses unknown paths and a start with an unknown enable path is expected to fail.
        /// </summary>
        public MonitoringTests()
        {
            m_Store.Add(CAN_ENABLE, 0);
            m_Store.Add("\"LIN\"/\"Enable\"", 0);
        }

        /// <summary>
        /// The start test shows that stopping a lone client and applying the change ends its
        /// acquisition. Dispose does the same for every client still listed, so the next test does
        /// not inherit running monitoring.
        /// </summary>
        public void Dispose()
        {
            foreach (Client client in m_Clients)
            {
                Monitoring.StopMonitoring(client);
            }
            Monitoring.MonitoringConfigurationChanged();
        }

        #region Helpers

        private class Client : IBnMonitoringClient
        {
            private readonly List<IBnDAQMonitoringMsg> m_Received = new List<IBnDAQMonitoringMsg>();

            /// <summary>
            /// The library calls this on its timer threads while the test thread polls WaitFor, so
            /// every access to the list takes its lock.
            /// </summary>
            public void OnNewMessages(List<IBnDAQMonitoringMsg> Messages)
            {
                lock (m_Received)
                {
                    m_Received.AddRange(Messages);
                }
            }

            /// <summary>
            /// Waits a few seconds at most for the count, and returns what was received.
            /// </summary>
            public List<IBnDAQMonitoringMsg> WaitFor(int count)
            {
                Stopwatch watch = Stopwatch.StartNew();
                // Polls every 20 ms for up to 5 s. On timeout it returns what has arrived, so a
                // shortfall fails the count assertion instead of hanging. WaitFor(0) returns at
                // once.
                while (watch.ElapsedMilliseconds < 5000)
                {
                    lock (m_Received)
                    {
                        if (m_Received.Count >= count)
                        {
                            break;
                        }
                    }
                    Thread.Sleep(20);
                }
                lock (m_Received)
                {
                    return new List<IBnDAQMonitoringMsg>(m_Received);
                }
            }
        }

        /// <summary>
        /// Prepares one bus: initialises it with the store, sets its SDF path, names its variables
        /// as CAN/ID, LIN/ID and so on, and asks for a 1000-record buffer. The synchronize flag
        /// ties acquisition to the animation.
        /// </summary>
        private void SetUpBus(ProtocolType bus, bool synchronize = false)
        {
            if (bus == ProtocolType.CAN)
            {
                Host.InitMonitoringDAQ_CAN(m_Store);
                Host.SDFFilePath_CAN = "can.sdf";
            }
            else
            {
                Host.InitMonitoringDAQ_LIN(m_Store);
                Host.SDFFilePath_LIN = "lin.sdf";
            }
            Host.SetMonitoringVariables(bus, new[] { bus + "/ID" }, new[] { bus + "/Service" }, new[] { bus + "/Data1" }, new[] { bus + "/Data2" });
            Monitoring.SetRTMonitoringOptions(new BnRTMonitoringOptions { ProtocolType = bus, SynchronizeWithGlobalTime = synchronize, RingBufferType = RingBufferType.RecordCountBased, RingBufferSize = 1000 });
        }

        /// <summary>
        /// Names are built from the bus, for example CAN/ID, CAN/Service and CAN/Enable. The
        /// arguments change only the ID name, the host service ID and the enable name.
        /// </summary>
        private static BnMonitoringConfig Config(BusType bus, string id = "ID", int hostServiceId = 1, string enable = "Enable")
        {
            return new BnMonitoringConfig
            {
                BusType = bus,
                HostServiceId = hostServiceId,
                ControllerEnablePath = new[] { bus + "/" + enable },
                MonitoringID = new[] { bus + "/" + id },
                MonitoringService = new[] { bus + "/Service" },
                MonitoringData1 = new[] { bus + "/Data1" },
                MonitoringData2 = new[] { bus + "/Data2" },
            };
        }

        /// <summary>
        /// Registers a client and starts it; monitoring begins on the next configuration change.
        /// </summary>
        private Client StartClient(BusType bus, BnMonitoringInfos pass = null, BnMonitoringInfos block = null)
        {
            BnMonitoringConfig config = Config(bus);
            Client client = new Client();
            Assert.True(Monitoring.AddMonitoringClient(config, client));
            // A null pass list becomes empty, but a null block list is passed on as null, and the
            // start is still expected to succeed.
            Assert.True(Monitoring.StartMonitoring(config, client, pass ?? new BnMonitoringInfos(), block));
            m_Clients.Add(client);
            return client;
        }

        /// <summary>
        /// Builds a single rule. The tests use uint.MaxValue for both IDs to mean any ID, and as
        /// controller to mean any controller. The block-all rule uses controller 0 instead.
        /// </summary>
        private static BnMonitoringInfos Rules(uint minId, uint maxId, Direction direction, uint controller)
        {
            return new BnMonitoringInfos(new BnMonitoringInfo { MinId = minId, MaxId = maxId, MsgDirection = direction, UniqueID = controller });
        }

        /// <summary>
        /// The CAN stand-in, but it can refuse the monitoring options and hold a fetch until
        /// released.
        /// </summary>
        private class HeldDAQ : DSCANMMMonitorDAQClass, IMonitoringDAQInternal_COM
        {
            public bool m_RefuseOptions;
            /// <summary>
            /// m_Release starts set, so fetches pass until a test resets it. m_Fetching is set each
            /// time a fetch enters, before the fetch blocks.
            /// </summary>
            public readonly ManualResetEventSlim m_Fetching = new ManualResetEventSlim();
            public readonly ManualResetEventSlim m_Release = new ManualResetEventSlim(true);

            /// <summary>
            /// HeldDAQ lists IMonitoringDAQInternal_COM again, so these new methods replace the
            /// base ones for calls made through that interface. A call on a DSCANMMMonitorDAQClass
            /// reference still reaches the base methods.
            /// </summary>
            public new bool SetMonitoringOptions(int RingBufferSize, bool StartMonitoringOnDAQ, bool Reserved1, bool Reserved2)
            {
                return !m_RefuseOptions && base.SetMonitoringOptions(RingBufferSize, StartMonitoringOnDAQ, Reserved1, Reserved2);
            }

            public new bool GetNewMessages(out int NumberOfMessages, out object MsgID, out object Timestamps, out object MsgService, out object MsgData1, out object MsgData2)
            {
                m_Fetching.Set();
                m_Release.Wait();
                return base.GetNewMessages(out NumberOfMessages, out MsgID, out Timestamps, out MsgService, out MsgData1, out MsgData2);
            }
        }

        private int EnableValue()
        {
            m_Store.ReadValue(out object value, CAN_ENABLE);
            // The store holds each enable variable as a boxed int, so this cast throws
            // InvalidCastException if the library writes back any other type.
            return (int)value;
        }

        #endregion

        #region Jobs

        [Fact]
        public void SetUpBus_IsPreparedOnceAClientIsAdded()
        {
            SetUpBus(ProtocolType.LIN);
            Assert.False(Host.MonitoringIsPrepared_LIN);
            // Adding the first client, not SetUpBus, is expected to prepare the bus;
            // PrepareForMonitoring is what sets MonitoringPrepared.
            Assert.True(Monitoring.AddMonitoringClient(Config(BusType.LIN), new Client()));
            Assert.True(Host.MonitoringIsPrepared_LIN);
        }

        [Fact]
        public void RefusedOptions_LeaveMonitoringUnstarted()
        {
            // The static CAN component is replaced before SetUpBus, so the synchronised options
            // reach a component that refuses them. After the refusal, the timer message list must
            // not report a started CAN stopwatch.
            BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM = new HeldDAQ { m_RefuseOptions = true };
            SetUpBus(ProtocolType.CAN, synchronize: true);
            StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            Assert.DoesNotContain(BusNavigatorMonitoringDaqCD.m_timerMsgList, line => line.Contains("CAN Monitoring stopwatch started"));
        }

        [Fact]
        public void RegisterAndRemoveClient()
        {
            SetUpBus(ProtocolType.CAN);
            BnMonitoringConfig config = Config(BusType.CAN);
            Client client = new Client();
            Assert.False(Monitoring.AddMonitoringClient(null, client));
            Assert.True(Monitoring.AddMonitoringClient(config, client));
            Assert.True(Monitoring.RemoveMonitoringClient(client));
            // Starting needs a registered client, so after removal the start fails.
            Assert.False(Monitoring.StartMonitoring(config, client, new BnMonitoringInfos(), new BnMonitoringInfos()));
        }

        [Fact]
        public void StartAndStopClient_RaiseAndLowerEnableVariableAndAcquisition()
        {
            SetUpBus(ProtocolType.CAN);
            Client client = StartClient(BusType.CAN);
            Assert.Equal(1, EnableValue());
            // Start and stop change acquisition only at the next MonitoringConfigurationChanged,
            // while the enable variable follows each call at once.
            Assert.False(Host.MonitoringCANIsRunning);
            Monitoring.MonitoringConfigurationChanged();
            Assert.True(Host.MonitoringCANIsRunning);
            Assert.Equal(1, Host.RunningCANMonitoringClients);

            Assert.True(Monitoring.StopMonitoring(client));
            Assert.Equal(0, EnableValue());
            Assert.True(Host.MonitoringCANIsRunning);
            Monitoring.MonitoringConfigurationChanged();
            Assert.False(Host.MonitoringCANIsRunning);
            // The client is already stopped, so clearing the list keeps Dispose from stopping it a
            // second time.
            m_Clients.Clear();
        }

        [Fact]
        public void CanFrames_ReachClientDecodedWithDeltaTimesInTimestampOrder()
        {
            SetUpBus(ProtocolType.CAN);
            Client client = StartClient(BusType.CAN);
            // Service 0x20010: controller 1, DLC 8, receiving; 0x6000D: controller 3, DLC 6, sending.
            // Put on the bus before the acquisition runs, they make one first batch.
            DSCANMMMonitorDAQClass.Receive(0x123, 0.30, 0x20010, 0x11, 0x22);
            DSCANMMMonitorDAQClass.Receive(0x123, 0.10, 0x20010, 0x33, 0x44);
            DSCANMMMonitorDAQClass.Receive(0x80000456, 0.20, 0x6000D, 0x55, 0x66);
            Monitoring.MonitoringConfigurationChanged();

            List<IBnDAQMonitoringMsg> messages = client.WaitFor(3);
            Assert.Equal(new[] { 0.10, 0.20, 0.30 }, messages.ConvertAll(m => m.Timestamp));
            Assert.Equal(new uint[] { 0x123, 0x456, 0x123 }, messages.ConvertAll(m => m.FrameID));
            // The frames arrive as 0.30, 0.10, 0.20 and reach the client ordered by timestamp.
            // Each delta is the gap to the previous frame with the same ID. 0x123 at 0.10 and
            // 0x456 at 0.20 are the first of their IDs, so both get 0. 0x123 at 0.30 gives 0.30 −
            // 0.10 = 0.2, compared to nine decimal places.
            Assert.Equal(0.0, messages[0].DeltaTime);
            Assert.Equal(0.0, messages[1].DeltaTime);
            Assert.Equal(0.2, messages[2].DeltaTime, 9);
            Assert.Equal(0x33u, messages[0].Data1);
            Assert.Equal(0x44u, messages[0].Data2);
            Assert.Equal((Direction.Receiving, 1u, (byte)8), (messages[0].Direction, messages[0].CANUniqueId, messages[0].DLC));
            IBnDAQMonitoringMsg extended = messages[1];
            // The extended frame keeps its raw value 0x80000456 in ID, while FrameID shows 0x456
            // with the top bit removed.
            Assert.Equal(0x80000456u, extended.ID);
            Assert.Equal((Direction.Sending, 3u, (byte)6), (extended.Direction, extended.CANUniqueId, extended.DLC));
            Assert.Equal((ProtocolType.CAN, ContentType.Undefined, false), (extended.BusType, extended.TypeOfFrame, extended.ErrorInFrame));
            Assert.Empty(extended.StatusOfFrame);
        }

        [Fact]
        public void LinFrames_ReachClientWithStatusFlagsErrorInFrameAndControllerAction()
        {
            SetUpBus(ProtocolType.LIN);
            Client client = StartClient(BusType.LIN);
            // ID-word bits 16 to 21: OK, IdSent, UnsupportedDLC, MoreThanEightData,
            // ChecksumIncorrect (also the direction), TimeoutError.
            var expected = new (uint ID, FrameStatus[] Status, bool Error)[]
            {
                (0x00010012, new[] { FrameStatus.OK }, true),
                (0x00100013, new[] { FrameStatus.ChecksumIncorrect }, false),
                (0x00200014, new[] { FrameStatus.TimeoutError }, false),
                (0x00300015, new[] { FrameStatus.ChecksumIncorrect, FrameStatus.TimeoutError }, false),
                (0x00210016, new[] { FrameStatus.OK, FrameStatus.TimeoutError }, true),
                (0x000E0017, new[] { FrameStatus.IdSent, FrameStatus.UnsupportedDLC, FrameStatus.MoreThanEightData }, true),
                (0x00000018, new FrameStatus[0], false),
            };
            for (int i = 0; i < expected.Length; i++)
            {
                // Timestamps 1.0 to 7.0 keep the frames in table order. Service 0x00020004 is
                // expected to give controller 2 and DLC 4 on every row.
                DSLINMMMonitorDAQClass.Receive(expected[i].ID, 1.0 + i, 0x00020004, 0, 0);
            }
            // Bit 30 makes a controller action, with event ID 5 and sub ID 3.
            DSLINMMMonitorDAQClass.Receive(0x40050300, 9.0, 0x00020004, 0, 0);
            Monitoring.MonitoringConfigurationChanged();

            List<IBnDAQMonitoringMsg> messages = client.WaitFor(8);
            Assert.Equal(8, messages.Count);
            for (int i = 0; i < expected.Length; i++)
            {
                // The frame ID is the low six bits of the ID word: 0x00010012 gives 0x12.
                Assert.Equal(expected[i].ID & 0x3F, messages[i].FrameID);
                Assert.Equal(expected[i].Status, messages[i].StatusOfFrame);
                // The table expects true for each row with any of bits 16 to 19 set, and false for
                // rows with only bits 20 and 21, or none.
                Assert.Equal(expected[i].Error, messages[i].ErrorInFrame);
                Assert.Equal((ProtocolType.LIN, 2u, (byte)4), (messages[i].BusType, messages[i].CANUniqueId, messages[i].DLC));
            }
            Assert.Equal(Direction.Sending, messages[1].Direction);
            Assert.Equal(Direction.Receiving, messages[2].Direction);
            // The action comes eighth, at 9.0. Its event ID puts 0x05 into bits 16 to 23 of the ID
            // word, yet it is expected without error and with FrameID 0xFF rather than its low six
            // bits, which are 0. The loop above stops before it, so its controller and DLC go
            // unchecked.
            IBnDAQMonitoringMsg action = messages[7];
            Assert.Equal((ContentType.ControllerAction, 0xFFu, false), (action.TypeOfFrame, action.FrameID, action.ErrorInFrame));
            Assert.Equal(((byte)5, (byte)3), (action.LINEventID, action.LINEventSubID));
            Assert.Equal(ContentType.Undefined, messages[0].TypeOfFrame);
        }

        [Fact]
        public void StoppingMonitoring_WritesTimingLogWithSummary()
        {
            // Deleting first leaves only this run in the log; File.Delete does not fail when the
            // file is absent.
            File.Delete(BusNavigatorMonitoringDaqCD.logFile);
            SetUpBus(ProtocolType.CAN);
            Client client = StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            DSCANMMMonitorDAQClass.Receive(0x10, 1.0, 0x20010, 0, 0);
            Assert.Single(client.WaitFor(1));
            Monitoring.StopMonitoring(client);
            Monitoring.MonitoringConfigurationChanged();

            string log = File.ReadAllText(BusNavigatorMonitoringDaqCD.logFile);
            Assert.Contains("CAN Monitoring stopwatch stopped", log);
            Assert.Contains("RESULTS SUMMARY:", log);
            // The count is the single frame received at 859.
            Assert.Contains("Total no. of messages transported through all calls :\t1", log);
        }

        [Fact]
        public void AnimationAndBoardNotification_ReachAcquisition()
        {
            SetUpBus(ProtocolType.CAN, synchronize: true);
            StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            // With synchronize, the change leaves acquisition stopped. The CAN component starts
            // and stops with the animation only when its options carried StartMonitoringOnDAQ.
            Assert.False(Host.MonitoringCANIsRunning);
            Host.OnAnimationStarted();
            Assert.True(Host.MonitoringCANIsRunning);
            Host.OnAnimationStopped();
            Assert.False(Host.MonitoringCANIsRunning);

            Host.NotifySwamp(SwampNotification.BoardAdded, "Board1");
            // The component's NotifyWorkBench stores the board name that is read back here.
            Assert.Equal("Board1", Host.MonitoredPlatform);
        }

        [Fact]
        public void StatusQueries_FollowTheAcquisition()
        {
            Assert.False(Host.MonitoringInitialised_CAN);
            // These are checked before any bus is set up. The Not-Found flag is expected to flip
            // to false once adding a client prepares the bus.
            Assert.True(Host.ServerForSDFFileNotFound);
            SetUpBus(ProtocolType.CAN);
            StartClient(BusType.CAN);
            Assert.True(Host.MonitoringInitialised_CAN);
            Assert.False(Host.MonitoringInitialised_LIN);
            Assert.True(Host.MonitoringIsPrepared_CAN);
            Assert.True(Host.MessageStructureFound);
            Assert.False(Host.ServerForSDFFileNotFound);
            Assert.False(Host.MonitoringCANorLINIsRunning);
            Monitoring.MonitoringConfigurationChanged();
            Assert.True(Host.MonitoringCANorLINIsRunning);
            Assert.False(Host.MonitoringLINIsRunning);
            Assert.Equal(0, Host.RunningLINMonitoringClients);
        }

        #endregion

        #region Rules

        [Fact]
        public void DeltaTimes_AgainstHistoryInLaterBatches_ClampNegativeGapToZero()
        {
            SetUpBus(ProtocolType.CAN);
            Client client = StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            DSCANMMMonitorDAQClass.Receive(0x10, 1.0, 0x20010, 0, 0);
            Assert.Single(client.WaitFor(1));
            // Waiting for the frame at 1.0 makes it history before the next frames arrive. 1.4
            // then gives 1.4 − 1.0 = 0.4. 1.2 measured against 1.4 gives −0.2, which is clamped to
            // 0. ID 0x20 has no earlier frame, so its delta is 0.
            DSCANMMMonitorDAQClass.Receive(0x10, 1.4, 0x20010, 0, 0);
            DSCANMMMonitorDAQClass.Receive(0x10, 1.2, 0x20010, 0, 0);
            DSCANMMMonitorDAQClass.Receive(0x20, 1.3, 0x20010, 0, 0);

            List<IBnDAQMonitoringMsg> messages = client.WaitFor(4);
            Assert.Equal(0.4, messages.Find(m => m.Timestamp == 1.4).DeltaTime, 9);
            Assert.Equal(0.0, messages.Find(m => m.Timestamp == 1.2).DeltaTime);
            Assert.Equal(0.0, messages.Find(m => m.Timestamp == 1.3).DeltaTime);
        }

        [Fact]
        public void PassAndBlockRules_FilterEachClientsFrames()
        {
            SetUpBus(ProtocolType.CAN);
            // Each client gets one rule. The expectations below show that ID ranges include both
            // ends and that a rule must also match direction and controller.
            Client directional = StartClient(BusType.CAN, Rules(0x100, 0x100, Direction.Sending, 1));
            Client anyIdOnController = StartClient(BusType.CAN, Rules(uint.MaxValue, uint.MaxValue, Direction.Both, 2));
            Client anyIdAnyController = StartClient(BusType.CAN, Rules(uint.MaxValue, uint.MaxValue, Direction.Both, uint.MaxValue));
            Client range = StartClient(BusType.CAN, Rules(0x100, 0x250, Direction.Both, 1));
            Client blockDirectional = StartClient(BusType.CAN, null, Rules(0x100, 0x100, Direction.Receiving, 1));
            Client blockRange = StartClient(BusType.CAN, null, Rules(0x200, 0x300, Direction.Both, 1));
            Client blockAll = StartClient(BusType.CAN, null, Rules(uint.MaxValue, uint.MaxValue, Direction.Both, 0));
            Client noRules = StartClient(BusType.CAN);
            // Controller 1 receiving, controller 1 sending, controller 2 receiving.
            DSCANMMMonitorDAQClass.Receive(0x100, 1.0, 0x20000, 0, 0);
            DSCANMMMonitorDAQClass.Receive(0x100, 2.0, 0x20001, 0, 0);
            DSCANMMMonitorDAQClass.Receive(0x200, 3.0, 0x40000, 0, 0);
            DSCANMMMonitorDAQClass.Receive(0x300, 4.0, 0x20000, 0, 0);
            Monitoring.MonitoringConfigurationChanged();

            // The last client is called last, so once it has the batch the others have theirs.
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, noRules.WaitFor(4).ConvertAll(m => m.Timestamp));
            // Only the frame sent at 2.0 matches ID 0x100, Sending and controller 1.
            Assert.Equal(new[] { 2.0 }, directional.WaitFor(0).ConvertAll(m => m.Timestamp));
            Assert.Equal(new[] { 3.0 }, anyIdOnController.WaitFor(0).ConvertAll(m => m.Timestamp));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, anyIdAnyController.WaitFor(0).ConvertAll(m => m.Timestamp));
            // 0x200 is in range but comes from controller 2, and 0x300 is out of range, so only
            // 1.0 and 2.0 pass.
            Assert.Equal(new[] { 1.0, 2.0 }, range.WaitFor(0).ConvertAll(m => m.Timestamp));
            Assert.Equal(new[] { 2.0, 3.0, 4.0 }, blockDirectional.WaitFor(0).ConvertAll(m => m.Timestamp));
            // 0x300 on controller 1 hits the inclusive upper bound and is blocked; 0x200 comes
            // from controller 2 and passes.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, blockRange.WaitFor(0).ConvertAll(m => m.Timestamp));
            // Controller 0 with any ID blocks frames from controllers 1 and 2 alike.
            Assert.Empty(blockAll.WaitFor(0));
        }

        [Fact]
        public void FlushWhileAFetchWaitsForTheDevice_BothFinish()
        {
            // One frame waits in the queue while a second fetch holds the device; a flush then
            // starts before the device hands the second frame over.
            HeldDAQ daq = new HeldDAQ();
            BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM = daq;
            DSCANMMMonitorDAQClass.Receive(0x10, 1.0, 0x20010, 0, 0);
            // m_Release is still set from construction, so this direct fetch passes straight
            // through.
            BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_dNET.OnCompleteCANDAQDataFetch();
            daq.m_Release.Reset();
            DSCANMMMonitorDAQClass.Receive(0x10, 2.0, 0x20010, 0, 0);
            Thread fetch = new Thread(() => BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_dNET.OnCompleteCANDAQDataFetch()) { IsBackground = true };
            Thread flush = new Thread(() => BusNavigatorMonitoringDaqCD.m_MonitoringInternalClass.FlushMessageQueue()) { IsBackground = true };
            // If the fetch above went through GetNewMessages, it left m_Fetching set. Clearing it
            // here makes the wait below return only once the new thread is inside the device call.
            daq.m_Fetching.Reset();
            fetch.Start();
            daq.m_Fetching.Wait();
            flush.Start();
            // This gives the flush time to reach whatever it waits on while the fetch is still
            // held.
            Thread.Sleep(200);
            daq.m_Release.Set();
            // A deadlock shows as a false Join after 5 s. Both are background threads, so a stuck
            // one does not keep the test process alive.
            Assert.True(fetch.Join(5000));
            Assert.True(flush.Join(5000));
        }

        [Theory]
        [InlineData(BusType.CAN)]
        [InlineData(BusType.LIN)]
        public void ClientWithSeveralNewNames_AppendsEachNameOnce(BusType bus)
        {
            // The cast keeps the bus because both enums list CAN and then LIN.
            SetUpBus((ProtocolType)bus);
            StartClient(bus);
            BnMonitoringConfig config = Config(bus);
            config.MonitoringID = new[] { bus + "/ID2", bus + "/ID3" };
            config.MonitoringService = new[] { bus + "/Service2", bus + "/Service3" };
            config.MonitoringData1 = new[] { bus + "/Data1_2", bus + "/Data1_3" };
            config.MonitoringData2 = new[] { bus + "/Data2_2", bus + "/Data2_3" };
            Assert.True(Monitoring.AddMonitoringClient(config, new Client()));
            MonitoringOptions options = (bus == BusType.CAN) ? BusNavigatorMonitoringDaqCD.m_CANMonitoringOptions : BusNavigatorMonitoringDaqCD.m_LINMonitoringOptions;
            // Stored names carry quotes, as in "CAN"/"ID2". Removing them gives CAN/ID2, and
            // Substring(4) drops the four-character bus prefix, leaving ID2.
            Assert.Equal(new[] { "ID", "ID2", "ID3" }, Array.ConvertAll(options.m_MonitoringID, name => name.Replace("\"", "").Substring(4)));
            Assert.Equal(3, options.m_MonitoringData1.Length);
        }

        [Fact]
        public void TimeBasedRingBuffer_HoldsSecondsTimes4000Records()
        {
            Monitoring.SetRTMonitoringOptions(new BnRTMonitoringOptions { ProtocolType = ProtocolType.CAN, RingBufferType = RingBufferType.TimeBased, RingBufferTime = 0.5 });
            // 0.5 s × 4000 records per second gives 2000. No SetUpBus or client is needed for this
            // conversion.
            Assert.Equal(2000.0, BusNavigatorMonitoringDaqCD.m_CANMonitoringOptions.RingBufferSize);
        }

        [Theory]
        [InlineData("OtherID", 1)]
        [InlineData("ID", 2)]
        public void SecondClientWithOtherNamesOrHostServiceId_MarksOptionsChanged(string id, int hostServiceId)
        {
            SetUpBus(ProtocolType.CAN);
            StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            // A client with the same names and host service ID as the running one is expected to
            // leave the flag false. Changing either the ID name or the host service ID sets it.
            Assert.True(Monitoring.AddMonitoringClient(Config(BusType.CAN), new Client()));
            Assert.False(BusNavigatorMonitoringDaqCD.m_CANMonitoringOptionsChanged);
            Assert.True(Monitoring.AddMonitoringClient(Config(BusType.CAN, id, hostServiceId), new Client()));
            Assert.True(BusNavigatorMonitoringDaqCD.m_CANMonitoringOptionsChanged);
        }

        [Fact]
        public void StartMonitoring_FailsForEnableVariableTheStoreLacks()
        {
            SetUpBus(ProtocolType.CAN);
            BnMonitoringConfig config = Config(BusType.CAN, enable: "Missing");
            Client client = new Client();
            Assert.True(Monitoring.AddMonitoringClient(config, client));
            // CAN/Missing is not in the store, so the start is expected to fail even though
            // registration succeeded.
            Assert.False(Monitoring.StartMonitoring(config, client, new BnMonitoringInfos(), new BnMonitoringInfos()));
        }

        [Fact]
        public void NewSdfPath_IsRefusedWhileMonitoringRuns()
        {
            SetUpBus(ProtocolType.CAN);
            StartClient(BusType.CAN);
            Monitoring.MonitoringConfigurationChanged();
            // The setter throws a plain Exception, which Assert.Throws matches by exact type, and
            // the old path stays.
            Assert.Throws<Exception>(() => Host.SDFFilePath_CAN = "other.sdf");
            Assert.Equal("can.sdf", Host.SDFFilePath_CAN);
        }

        [Fact]
        public void MsgIDnTimestamp_SortsByIdThenController_AndRefusesForeignObject()
        {
            List<MsgIDnTimestamp> list = new List<MsgIDnTimestamp>
            {
                new MsgIDnTimestamp(6, 0.1, 1), new MsgIDnTimestamp(5, 0.2, 3), new MsgIDnTimestamp(5, 0.3, 2),
            };
            list.Sort();
            // The constructor takes ID, timestamp and controller. Ordering ignores the timestamp,
            // so ID 5 with controller 2 at 0.3 comes before ID 5 with controller 3 at 0.2.
            Assert.Equal(new[] { (5u, 2u), (5u, 3u), (6u, 1u) }, list.ConvertAll(m => (m.ID, m.ControllerID)));
            // Comparing with an object that is not a MsgIDnTimestamp throws ArgumentException.
            Assert.Throws<ArgumentException>(() => list[0].CompareTo("other"));
        }

        #endregion
    }
}
