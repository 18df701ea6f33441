/*
 * Buffers CAN and LIN frames from a COM data-acquisition object and passes them, filtered per
 * client, to monitoring clients on timer ticks. Two retrieval timers ask the COM object for one
 * round of retrieval and then flush. The OnComplete...DAQDataFetch interface calls enter
 * OnEventCompleteDAQDataFetch, which decodes the raw parallel arrays, computes delta times per ID
 * and controller, and enqueues the frames into static per-bus queues. A third timer, and every
 * flush, drains both queues and applies each client's pass and block rules before calling its
 * OnNewMessages. The timers, queues, locks and counters are static and shared by every instance,
 * and nothing is fetched until StartCANLINRetrievalTimers runs after construction.
 */
#region Using Directives:

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using dSPACE.BusNavigator.Automation;
using dSPACE.BusNavigator.Internal;

#endregion

namespace ControlDesk.BusNavigatorInterfacesCD
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM callers reach this class only
    /// through the interfaces it implements, with IMonitoringDAQInternal_dNET as the default one.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMonitoringDAQInternal_dNET))]
    public class MonitoringInternalClass : IMonitoringDAQInternal_dNET
    {
        /// <summary>
        /// Static, so every instance shares these three timers. They are created when the type
        /// loads, and the constructor only configures them.
        /// </summary>
        private static System.Timers.Timer m_tmrCallBackMonitoringClients = new System.Timers.Timer();
        private static System.Timers.Timer m_tmrRetrieveCANData = new System.Timers.Timer();
        private static System.Timers.Timer m_tmrRetrieveLINData = new System.Timers.Timer();
        private static int Interval_CallBackMonitoringClients = 180;       //Callback to monitoring clients will be made at this interval.   
        private static int Interval_RetrieveCANData = 203;                 //Trigger Retrieval of CAN messages from the COM DAQ will be called at this interval.
        private static int Interval_RetrieveLINData = 233;                 //Trigger Retrieval of LIN messages from the COM DAQ will be called at this interval.
        /// <summary>
        /// Holds frames between a fetch and the next dispatch. 50000 is only the initial capacity,
        /// because Queue grows as needed. The copy helpers here touch it only under CANLocker.
        /// </summary>
        public static Queue<DAQMonitoringMsg> m_CANMessageQueue = new Queue<DAQMonitoringMsg>(50000);
        public static Queue<DAQMonitoringMsg> m_LINMessageQueue = new Queue<DAQMonitoringMsg>(50000);
        /// <summary>
        /// CANLocker and LINLocker each guard one queue and are held only briefly. GlobalLocker is
        /// held across a whole fetch or a whole dispatch, so decoding and client callbacks never
        /// run at the same time.
        /// </summary>
        private static object CANLocker = new object();
        private static object LINLocker = new object();
        private static object GlobalLocker = new object();
        /// <summary>
        /// Every constructor call overwrites this, so the most recently built instance's DAQ object
        /// supplies the client counts for all instances.
        /// </summary>
        private static BusNavigatorMonitoringDaqCD m_BusNavigatorMonitoringDaqCD = null;
        /// <summary>
        /// Restarted on every CAN or LIN fetch completion, so it measures the time since the latest
        /// fetch on either bus.
        /// </summary>
        internal static Stopwatch m_stopwatch = new Stopwatch();
        /// <summary>
        /// Times only the decode-and-enqueue work of the latest fetch.
        /// </summary>
        internal static Stopwatch m_stpwtchDAQDateProcessing = new Stopwatch();
        /// <summary>
        /// Shared scratch value. A fetch completion sets it to the gap since the previous fetch, in
        /// microseconds, and each client dispatch replaces it with a difference taken against that
        /// value.
        /// </summary>
        private static double elapsedTimeDiff = 0.0;
        /// <summary>
        /// Sum of the per-dispatch differences recorded after each OnNewMessages call.
        /// </summary>
        internal static double totalElapsedTimeDiff = 0.0;
        /// <summary>
        /// Counts fetch completions of both buses together.
        /// </summary>
        internal static long totalNoOfCalls = 0;
        /// <summary>
        /// Summed over every client, so a frame delivered to two clients counts twice.
        /// </summary>
        internal static long totalNoOfMsgsPorted = 0;
        /// <summary>
        /// With a 10,000,000 Hz counter it gives 10 ticks per microsecond.
        /// </summary>
        internal static double ticksPerMicrosec = Stopwatch.Frequency / 1000000.0;
        /// <summary>
        /// Configures the shared dispatch timer and both retrieval timers but leaves all three
        /// stopped.
        /// </summary>
        public MonitoringInternalClass(BusNavigatorMonitoringDaqCD a_BusNavigatorMonitoringDaqCD)
        {
            m_BusNavigatorMonitoringDaqCD = a_BusNavigatorMonitoringDaqCD;
            // With auto-reset, dispatch repeats every 180 ms once started. Enabled false keeps it
            // idle until retrieval starts.
            m_tmrCallBackMonitoringClients.AutoReset = true;
            m_tmrCallBackMonitoringClients.Interval = Interval_CallBackMonitoringClients;
            m_tmrCallBackMonitoringClients.Enabled = false;
            m_tmrCallBackMonitoringClients.Elapsed += new ElapsedEventHandler(CallBackRelevantMonitoringClients);
            InitRetrievalTimers(true, true);
        }
        /// <summary>
        /// Reads the shared static timer, so the value reflects a start or stop made through any
        /// instance.
        /// </summary>
        public bool CANRetrievalTimerRunning
        {
            get
            {
                return m_tmrRetrieveCANData.Enabled;
            }
        }
        public bool LINRetrievalTimerRunning
        {
            get
            {
                return m_tmrRetrieveLINData.Enabled;
            }
        }
        /// <summary>
        /// For each requested timer that is not running, sets its interval and auto-reset,
        /// subscribes its elapsed handler, and leaves it stopped. Returns false only if this setup
        /// throws.
        /// </summary>
        private bool InitRetrievalTimers(bool StartCANRetrieval, bool StartLINRetrieval)
        {
            try
            {
                // A running timer is skipped, so its interval and handlers stay as they are.
                if (StartCANRetrieval && (!m_tmrRetrieveCANData.Enabled))
                {
                    m_tmrRetrieveCANData.AutoReset = true;
                    m_tmrRetrieveCANData.Interval = Interval_RetrieveCANData;
                    m_tmrRetrieveCANData.Enabled = false;
                    m_tmrRetrieveCANData.Elapsed += new ElapsedEventHandler(m_tmrRetrieveCANData_Elapsed);
                }
                if (StartLINRetrieval && (!m_tmrRetrieveLINData.Enabled))
                {
                    m_tmrRetrieveLINData.AutoReset = true;
                    m_tmrRetrieveLINData.Interval = Interval_RetrieveLINData;
                    m_tmrRetrieveLINData.Enabled = false;
                    m_tmrRetrieveLINData.Elapsed += new ElapsedEventHandler(m_tmrRetrieveLINData_Elapsed);
                }

            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts dispatch if it is stopped and always returns true.
        /// </summary>
        private bool StartCallbackTimer()
        {
            if (!m_tmrCallBackMonitoringClients.Enabled)
            {
                m_tmrCallBackMonitoringClients.Start();
            }
            return true;
        }
        /// <summary>
        /// Starts each requested retrieval timer that is not already running, then starts dispatch
        /// if at least one retrieval timer runs. For example, (true, false) starts CAN retrieval
        /// and dispatch and leaves LIN as it was.
        /// </summary>
        public void StartCANLINRetrievalTimers(bool StartCANRetrieval, bool StartLINRetrieval)
        {
            if (StartCANRetrieval && (!m_tmrRetrieveCANData.Enabled))
            {
                m_tmrRetrieveCANData.Start();
            }
            if (StartLINRetrieval && (!m_tmrRetrieveLINData.Enabled))
            {
                m_tmrRetrieveLINData.Start();
            }

            // Dispatch runs only while something is retrieving. A call with both flags false and
            // no timer running starts nothing.
            if (m_tmrRetrieveCANData.Enabled || m_tmrRetrieveLINData.Enabled)
            {
                if (!m_tmrCallBackMonitoringClients.Enabled)
                {
                    StartCallbackTimer();
                }
            }
        }
        /// <summary>
        /// Stops dispatch first, then drains both queues synchronously so frames already queued
        /// still reach clients.
        /// </summary>
        private bool StopCallbackTimer()
        {
            m_tmrCallBackMonitoringClients.Stop();
            return FlushMessageQueue();
        }
        /// <summary>
        /// Stops each requested retrieval timer. Returns true only when this call also stopped a
        /// running dispatch timer. So stopping CAN while LIN still runs returns false, and so does
        /// any exception.
        /// </summary>
        public bool StopMessagesRetrieval(bool StopCANRetrieval, bool StopLINRetrieval)
        {
            bool bStatus = false;
            try
            {
                if (StopCANRetrieval && m_tmrRetrieveCANData.Enabled)
                {
                    m_tmrRetrieveCANData.Stop();
                }
                if (StopLINRetrieval && m_tmrRetrieveLINData.Enabled)
                {
                    m_tmrRetrieveLINData.Stop();
                }
                // Dispatch stops only after both buses have stopped, so the bus still running
                // keeps getting delivered.
                if (!m_tmrRetrieveCANData.Enabled && !m_tmrRetrieveLINData.Enabled)
                {
                    if (m_tmrCallBackMonitoringClients.Enabled)
                    {
                        bStatus = StopCallbackTimer();
                    }
                }
            }
            catch
            {
                return false;
            }
            return bStatus;
        }
        /// <summary>
        /// Both flushes always return true, so the &amp;&amp; never skips the LIN flush.
        /// </summary>
        public bool FlushMessageQueue()
        {
            return FlushCANMessageQueue() && FlushLINMessageQueue();
        }
        /// <summary>
        /// Monitor locks are reentrant, so the callback can take GlobalLocker again on this thread
        /// while the loop holds it. The lock keeps fetches, and so new frames, out until the queue
        /// is empty, and it is taken before the queue locks, in the order that a fetch takes them.
        /// Exceptions are swallowed and the result is always true.
        /// </summary>
        public bool FlushCANMessageQueue()
        {
            // The callback reads neither the sender nor the event args, so any values work here.
            object l_objSender = new object();
            ElapsedEventArgs l_objElapsedEventArgs = null;
            try
            {
                lock (GlobalLocker)
                {
                    // One callback empties the whole CAN queue and also the LIN queue. With
                    // fetches locked out, this loop normally runs once.
                    while (m_CANMessageQueue.Count > 0)
                    {
                        CallBackRelevantMonitoringClients(l_objSender, l_objElapsedEventArgs);
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;

        }
        /// <summary>
        /// Works like the CAN flush but loops on the LIN queue. Because each callback drains both
        /// queues, it also delivers any pending CAN frames.
        /// </summary>
        public bool FlushLINMessageQueue()
        {
            object l_objSender = new object();
            ElapsedEventArgs l_objElapsedEventArgs = null;
            try
            {
                lock (GlobalLocker)
                {
                    while (m_LINMessageQueue.Count > 0)
                    {
                        CallBackRelevantMonitoringClients(l_objSender, l_objElapsedEventArgs);
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        #region IMonitoringDAQInternal_dNET Members

        /// <summary>
        /// The pre-start, start and post-start hooks and OnPrepareDAQDataFetch do no work and
        /// always report success.
        /// </summary>
        bool IMonitoringDAQInternal_dNET.OnPreStartCANMonitoring()
        {
            return true;
        }
        bool IMonitoringDAQInternal_dNET.OnStartCANMonitoring()
        {
            return true;
        }

        bool IMonitoringDAQInternal_dNET.OnPostStartCANMonitoring()
        {
            return true;
        }

        bool IMonitoringDAQInternal_dNET.OnPrepareDAQDataFetch()
        {
            return true;
        }

        /// <summary>
        /// Called when a CAN fetch round completes. Records the gap since the previous CAN or LIN
        /// completion in microseconds, restarts the stopwatch and counts the call before decoding.
        /// For example, 2,030,000 ticks at 10 ticks per microsecond gives 203000.
        /// </summary>
        bool IMonitoringDAQInternal_dNET.OnCompleteCANDAQDataFetch()
        {
            elapsedTimeDiff = m_stopwatch.ElapsedTicks / ticksPerMicrosec;
            m_stopwatch.Reset(); m_stopwatch.Start();
            totalNoOfCalls++;
            BusNavigatorMonitoringDaqCD.m_timerMsgList.Add(DateTime.Now + "\tCall from COM DAQ at :\t" + elapsedTimeDiff);
            // The processing stopwatch covers only OnEventCompleteDAQDataFetch, not the logging
            // above.
            m_stpwtchDAQDateProcessing.Reset(); m_stpwtchDAQDateProcessing.Start();
            bool Result = OnEventCompleteDAQDataFetch(ProtocolType.CAN);
            m_stpwtchDAQDateProcessing.Stop();
            return Result;
        }

        /// <summary>
        /// LIN counterpart of the CAN completion. It shares the same stopwatch and counters, so the
        /// logged gap can run back to a CAN call.
        /// </summary>
        bool IMonitoringDAQInternal_dNET.OnCompleteLINDAQDataFetch()
        {
            elapsedTimeDiff = m_stopwatch.ElapsedTicks / ticksPerMicrosec;
            m_stopwatch.Reset(); m_stopwatch.Start();
            totalNoOfCalls++;
            BusNavigatorMonitoringDaqCD.m_timerMsgList.Add(DateTime.Now + "\tCall from COM DAQ at :\t" + elapsedTimeDiff);
            m_stpwtchDAQDateProcessing.Reset(); m_stpwtchDAQDateProcessing.Start();
            bool Result = OnEventCompleteDAQDataFetch(ProtocolType.LIN);
            m_stpwtchDAQDateProcessing.Stop();
            return Result;
        }

        /// <summary>
        /// Null is rejected with false. The first non-null reference is kept, and later calls leave
        /// it unchanged but still return true. Only the CAN-side COM reference is set here.
        /// </summary>
        bool IMonitoringDAQInternal_dNET.SetInternalDAQReference(IMonitoringDAQInternal_COM InternalDAQReference)
        {
            if (null == InternalDAQReference) { return false; }
            if ((null == BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM))
            {
                BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM = InternalDAQReference;
            }
            return true;
        }
        /// <summary>
        /// Reads the count through the explicit IControlDeskMonitoringDAQ implementation on the
        /// shared DAQ object.
        /// </summary>
        int IMonitoringDAQInternal_dNET.RunningCANMonitors()
        {
            return ((IControlDeskMonitoringDAQ)m_BusNavigatorMonitoringDaqCD).RunningCANMonitoringClients;
        }

        int IMonitoringDAQInternal_dNET.RunningLINMonitors()
        {
            return ((IControlDeskMonitoringDAQ)m_BusNavigatorMonitoringDaqCD).RunningLINMonitoringClients;
        }


        #endregion

        /// <summary>
        /// Holds GlobalLocker for the whole fetch, so no dispatch or flush can interleave with it.
        /// Pulls one batch for the given bus from the COM object as parallel arrays, decodes it,
        /// fills DeltaTime and enqueues it. The first batch of a bus, while its previous-frame list
        /// is empty, is timed within itself; later batches are timed against that list. Returns
        /// false if the COM call fails and true for an empty batch; otherwise returns the enqueue
        /// result, which overwrites the decode result.
        /// </summary>
        private bool OnEventCompleteDAQDataFetch(ProtocolType aProtocolType)
        {
            bool bStatus = true;
            int l_iNumberOfMessages = 0;
            object l_objMsgID = null;
            object l_objTimestamps = null;
            object l_objMsgService = null;
            object l_objMsgData1 = null;
            object l_objMsgData2 = null;
            DAQMonitoringMsg[] l_ArrMessageStruct;
            int prevMsgsCount = 0;
            lock (GlobalLocker)
            {
                if (aProtocolType == ProtocolType.CAN)
                {
                    // The list count is read before any update, so an empty list marks the first
                    // CAN batch and the branch below is chosen once per batch.
                    prevMsgsCount = BusNavigatorMonitoringDaqCD.m_previousCANMsgs.Count;
                    bStatus = BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM.GetNewMessages(out l_iNumberOfMessages,
                        out l_objMsgID,
                        out l_objTimestamps,
                        out l_objMsgService,
                        out l_objMsgData1,
                        out l_objMsgData2);
                }
                else if (aProtocolType == ProtocolType.LIN)
                {
                    prevMsgsCount = BusNavigatorMonitoringDaqCD.m_previousLINMsgs.Count;
                    bStatus = BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM_LIN.GetNewMessages(out l_iNumberOfMessages,
                        out l_objMsgID,
                        out l_objTimestamps,
                        out l_objMsgService,
                        out l_objMsgData1,
                        out l_objMsgData2);
                }
                // A zero count skips decoding and returns the COM status.
                if (bStatus && (l_iNumberOfMessages != 0))
                {
                    // One slot per reported message, filled by ParseDAQData.
                    l_ArrMessageStruct = new DAQMonitoringMsg[l_iNumberOfMessages];
                    bStatus = ParseDAQData(aProtocolType,
                        l_iNumberOfMessages,
                        l_objMsgID,
                        l_objTimestamps,
                        l_objMsgService,
                        l_objMsgData1,
                        l_objMsgData2,
                        ref l_ArrMessageStruct);
                    // First batch: deltas are computed between frames of the same ID and
                    // controller inside this batch, and the latest frame of each group seeds the
                    // previous-frame list.
                    if (prevMsgsCount == 0)
                    {
                        {
                            List<MsgIDnTimestamp> tempMsgList = new List<MsgIDnTimestamp>(l_iNumberOfMessages);
                            for (int nMsgs = 0; nMsgs < l_iNumberOfMessages; nMsgs++)
                            {
                                tempMsgList.Add(new MsgIDnTimestamp(l_ArrMessageStruct[nMsgs].FrameID, l_ArrMessageStruct[nMsgs].Timestamp, l_ArrMessageStruct[nMsgs].CANUniqueId));
                            }
                            // Uses the MsgIDnTimestamp comparison. The group walk below advances
                            // by group size, so it depends on this order placing every entry of
                            // one ID and controller together.
                            tempMsgList.Sort();
                            // Assign delta time of zero to the first message
                            int i = 0;
                            List<MsgIDnTimestamp> listUniqueMsgs = new List<MsgIDnTimestamp>(l_iNumberOfMessages);
                            while (i < tempMsgList.Count)
                            {
                                // FindAll returns the same objects that tempMsgList holds, so
                                // setting DeltaTime on a group member also sets it in tempMsgList.
                                listUniqueMsgs = tempMsgList.FindAll(m => m.ID == tempMsgList[i].ID && m.ControllerID == tempMsgList[i].ControllerID);
                                listUniqueMsgs.Sort((MsgIDnTimestamp m1, MsgIDnTimestamp m2) => { return m1.Timestamp.CompareTo(m2.Timestamp); });
                                listUniqueMsgs[0].DeltaTime = 0.0;
                                int j;
                                // Worked example: ID 0x100 on controller 1 at timestamps 1.0, 1.5
                                // and 2.5 gets deltas 0, 0.5 and 1.0.
                                for (j = 0; j < listUniqueMsgs.Count - 1; j++)
                                {
                                    listUniqueMsgs[j + 1].DeltaTime = listUniqueMsgs[j + 1].Timestamp - listUniqueMsgs[j].Timestamp;
                                    foreach (MsgIDnTimestamp msg in tempMsgList)
                                    {
                                        if ( (msg.ID == listUniqueMsgs[j].ID) && (msg.Timestamp == listUniqueMsgs[j].Timestamp) && (msg.ControllerID == listUniqueMsgs[j].ControllerID))
                                        {
                                            msg.DeltaTime = listUniqueMsgs[j].DeltaTime;
                                            break;
                                        }
                                    }
                                }


                                // Moves past the group just handled.
                                i += listUniqueMsgs.Count;
                                if (aProtocolType == ProtocolType.CAN)
                                {
                                    // Keeps the group's latest frame, here timestamp 2.5 with
                                    // delta 1.0, as the reference for the next batch.
                                    BusNavigatorMonitoringDaqCD.m_previousCANMsgs.Add(new MsgIDnTimestamp(listUniqueMsgs[listUniqueMsgs.Count - 1].ID,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].Timestamp,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].ControllerID,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].DeltaTime));
                                }
                                else if (aProtocolType == ProtocolType.LIN)
                                {
                                    BusNavigatorMonitoringDaqCD.m_previousLINMsgs.Add(new MsgIDnTimestamp(listUniqueMsgs[listUniqueMsgs.Count - 1].ID,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].Timestamp,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].ControllerID,
                                        listUniqueMsgs[listUniqueMsgs.Count - 1].DeltaTime));
                                }
                                listUniqueMsgs.Clear();
                            }
                            // Copies deltas back into the decoded frames by matching ID,
                            // controller and timestamp. Two frames that share all three both get
                            // the first match's delta.
                            for (int nMsg = 0; nMsg < l_iNumberOfMessages; nMsg++)
                            {
                                foreach (MsgIDnTimestamp msg in tempMsgList)
                                {
                                    if (msg.ID == l_ArrMessageStruct[nMsg].FrameID &&
                                        msg.ControllerID == l_ArrMessageStruct[nMsg].CANUniqueId &&
                                        msg.Timestamp == l_ArrMessageStruct[nMsg].Timestamp)
                                    {
                                        l_ArrMessageStruct[nMsg].DeltaTime = msg.DeltaTime;
                                        break;
                                    }
                                }
                            }



                        }

                        //copy to queue
                        if (aProtocolType == ProtocolType.CAN)
                        {
                            bStatus = CopyCANMessageArrayToQueue(ref l_ArrMessageStruct);
                        }
                        else if (aProtocolType == ProtocolType.LIN)
                        {
                            bStatus = CopyLINMessageArrayToQueue(ref l_ArrMessageStruct);
                        }
                        // This return sits inside the lock statement, which releases GlobalLocker
                        // on the way out.
                        return bStatus;
                    }
                    //update msg delay times
                    if (aProtocolType == ProtocolType.CAN)
                    {
                        // Later batches take their deltas from the stored previous frame of each
                        // ID and controller.
                        UpdateMsgDeltaTimes(l_iNumberOfMessages, prevMsgsCount, l_ArrMessageStruct, ref BusNavigatorMonitoringDaqCD.m_previousCANMsgs);
                        //copy to queue
                        bStatus = CopyCANMessageArrayToQueue(ref l_ArrMessageStruct);
                    }
                    else if (aProtocolType == ProtocolType.LIN)
                    {
                        UpdateMsgDeltaTimes(l_iNumberOfMessages, prevMsgsCount, l_ArrMessageStruct, ref BusNavigatorMonitoringDaqCD.m_previousLINMsgs);
                        //copy to queue
                        bStatus = CopyLINMessageArrayToQueue(ref l_ArrMessageStruct);
                    }
                }
            }
            return bStatus;

        }


        /// <summary>
        /// Update delta time values of a set of received messages against messages buffered previously
        /// </summary>
        private static bool UpdateMsgDeltaTimes(int l_iNumberOfMessages, int previousMsgsCount, DAQMonitoringMsg[] l_ArrMessageStruct, ref List<MsgIDnTimestamp> previousMsgListToUpdate)
        {
            bool success = false;
            // Walks frames in array order and searches the list linearly for the same ID and
            // controller. A match gives the timestamp difference, clamped at zero, and then stores
            // the new timestamp. For example, stored 2.5 with new 3.0 gives 0.5 and stores 3.0; a
            // following 2.0 gives -1.0, clamped to 0, and stores 2.0. A frame with no match is
            // added and keeps its decoded delta of 0, so a later frame of that ID in the same
            // batch matches it.
            for (int nMessages = 0; nMessages < l_iNumberOfMessages; nMessages++)
            {
                success = false;
                for (int nPrevMessages = 0; nPrevMessages < previousMsgListToUpdate.Count; nPrevMessages++)
                {
                    if ((previousMsgListToUpdate[nPrevMessages].m_ID == l_ArrMessageStruct[nMessages].FrameID) && (previousMsgListToUpdate[nPrevMessages].m_ControllerID == l_ArrMessageStruct[nMessages].CANUniqueId))
                    {
                        l_ArrMessageStruct[nMessages].DeltaTime = l_ArrMessageStruct[nMessages].Timestamp - previousMsgListToUpdate[nPrevMessages].m_Timestamp;
                        if (l_ArrMessageStruct[nMessages].DeltaTime < 0)
                        {
                            l_ArrMessageStruct[nMessages].DeltaTime = 0;
                        }
                        previousMsgListToUpdate[nPrevMessages].m_Timestamp = l_ArrMessageStruct[nMessages].Timestamp;
                        success = true;
                        break;
                    }
                }
                if (!success)
                {
                    previousMsgListToUpdate.Add(new MsgIDnTimestamp(l_ArrMessageStruct[nMessages].FrameID, l_ArrMessageStruct[nMessages].Timestamp, l_ArrMessageStruct[nMessages].CANUniqueId));
                }
            }
            // Reports only whether the last frame found a stored match.
            return success;
        }
        /// <summary>
        /// Casts the COM outputs to uint and double arrays and decodes frame i from element i of
        /// each. A failed cast, or an array shorter than a_iNoOfMsgs, throws inside the try and
        /// returns false, leaving the remaining slots unfilled.
        /// </summary>
        private bool ParseDAQData(ProtocolType aProtocolType,
                                    int a_iNoOfMsgs,
                                    object l_objMsgID,
                                    object l_objTimestamps,
                                    object l_objMsgService,
                                    object l_objMsgData1,
                                    object l_objMsgData2,
                                    ref DAQMonitoringMsg[] l_ArrMessageStruct)
        {
            try
            {
                uint[] l_MsgIDs = (uint[])l_objMsgID;
                uint[] l_MsgService = (uint[])l_objMsgService;
                uint[] l_MsgData1 = (uint[])l_objMsgData1;
                uint[] l_MsgData2 = (uint[])l_objMsgData2;
                double[] l_Timestamps = (double[])l_objTimestamps;
                if (aProtocolType == ProtocolType.CAN)
                {
                    for (int i = 0; i < a_iNoOfMsgs; i++)
                    {
                        l_ArrMessageStruct[i] = new DAQMonitoringMsg();
                        l_ArrMessageStruct[i].ID = l_MsgIDs[i];
                        // CAN: the frame ID is the low 29 bits of the raw ID, while ID keeps the
                        // full raw word.
                        l_ArrMessageStruct[i].FrameID = (l_MsgIDs[i] & 0x1FFFFFFF);
                        l_ArrMessageStruct[i].Data1 = l_MsgData1[i];
                        l_ArrMessageStruct[i].Data2 = l_MsgData2[i];
                        l_ArrMessageStruct[i].Timestamp = l_Timestamps[i];
                        l_ArrMessageStruct[i].Service = l_MsgService[i];
                        // From the service word, bit 0 gives the direction, bits 17 to 24 the
                        // controller and, after the byte cast, bits 1 to 8 the DLC. For example,
                        // service 0x00021011 gives direction 1, controller 1 and DLC 8.
                        l_ArrMessageStruct[i].Direction = (Direction)(l_MsgService[i] & 0x0001);
                        l_ArrMessageStruct[i].CANUniqueId = (l_MsgService[i] >> 17) & 0xFF;
                        l_ArrMessageStruct[i].DeltaTime = 0.0;
                        l_ArrMessageStruct[i].BusType = ProtocolType.CAN;
                        l_ArrMessageStruct[i].TypeOfFrame = ContentType.Undefined;
                        l_ArrMessageStruct[i].DLC = (byte)((l_MsgService[i] >> 1) & 0xFFFF);
                        l_ArrMessageStruct[i].StatusOfFrame = new FrameStatus[] { };
                        l_ArrMessageStruct[i].ErrorInFrame = false;
                        l_ArrMessageStruct[i].LINEventID = 0;
                        l_ArrMessageStruct[i].LINEventSubID = 0;
                    }
                }
                else if (aProtocolType == ProtocolType.LIN)
                {
                    for (int i = 0; i < a_iNoOfMsgs; i++)
                    {
                        l_ArrMessageStruct[i] = new DAQMonitoringMsg();
                        l_ArrMessageStruct[i].ID = l_MsgIDs[i];
                        // LIN: the frame ID is the low 6 bits of the raw ID.
                        l_ArrMessageStruct[i].FrameID = (l_MsgIDs[i] & 0x0000003F);
                        l_ArrMessageStruct[i].Data1 = l_MsgData1[i];
                        l_ArrMessageStruct[i].Data2 = l_MsgData2[i];
                        l_ArrMessageStruct[i].Timestamp = l_Timestamps[i];
                        l_ArrMessageStruct[i].Service = l_MsgService[i];
                        // Direction comes from bit 20 of the raw ID, the same bit that marks
                        // ChecksumIncorrect below. The controller comes from bits 16 to 23 of the
                        // service word, the frame type from bit 30 of the ID, and the DLC from the
                        // low byte of the service word.
                        l_ArrMessageStruct[i].Direction = (Direction)((l_MsgIDs[i] >> 20) & 0x0001); // & 0x00100000
                        l_ArrMessageStruct[i].CANUniqueId = (l_MsgService[i] >> 16) & 0xFF;   //&00FF0000
                        l_ArrMessageStruct[i].DeltaTime = 0.0;
                        l_ArrMessageStruct[i].BusType = ProtocolType.LIN;
                        l_ArrMessageStruct[i].TypeOfFrame = (ContentType)((l_MsgIDs[i] >> 30) & 0x0001); //& 0x40000000
                        l_ArrMessageStruct[i].DLC = (byte)((l_MsgService[i]) & 0xFF); //0x000000FF = 0000 0000 0000 0000 0000 0000 1111 1111
                        // Bits 16 to 21 of the raw ID each add one status, in this order: OK,
                        // IdSent, UnsupportedDLC, MoreThanEightData, ChecksumIncorrect,
                        // TimeoutError.
                        List<FrameStatus> ListStatus = new List<FrameStatus>();
                        if (((l_MsgIDs[i] >> 16) & 0x0001) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.OK);
                        }
                        if (((l_MsgIDs[i] >> 17) & 0x0001) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.IdSent);
                        }
                        if (((l_MsgIDs[i] >> 18) & 0x0001) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.UnsupportedDLC);
                        }
                        if (((l_MsgIDs[i] >> 19) & 0x0001) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.MoreThanEightData);
                        }
                        if (((l_MsgIDs[i] >> 20) & 0x0001) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.ChecksumIncorrect);
                        }
                        if (((l_MsgIDs[i] >> 21) & 0x01) == 0x0001)
                        {
                            ListStatus.Add(FrameStatus.TimeoutError);
                        }
                        l_ArrMessageStruct[i].StatusOfFrame = ListStatus.ToArray();
                        // Any status marks an error, except when the statuses are only
                        // TimeoutError, only ChecksumIncorrect, or exactly those two. For example,
                        // OK plus TimeoutError (bits 16 and 21) stays an error, while bits 20 and
                        // 21 alone do not.
                        if (ListStatus.Count > 0)
                        {
                            l_ArrMessageStruct[i].ErrorInFrame = true;
                            if ((Array.Exists(l_ArrMessageStruct[i].StatusOfFrame, fs => fs == FrameStatus.TimeoutError)) || (Array.Exists(l_ArrMessageStruct[i].StatusOfFrame, fs => fs == FrameStatus.ChecksumIncorrect)))
                            {
                                if (ListStatus.Count == 1)
                                {
                                    l_ArrMessageStruct[i].ErrorInFrame = false;
                                }
                            }
                            if (Array.Exists(l_ArrMessageStruct[i].StatusOfFrame, fs => fs == FrameStatus.TimeoutError))
                            {
                                {
                                    if ((Array.Exists(l_ArrMessageStruct[i].StatusOfFrame, fs => fs == FrameStatus.ChecksumIncorrect)) && (ListStatus.Count == 2))
                                    {
                                        l_ArrMessageStruct[i].ErrorInFrame = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            l_ArrMessageStruct[i].ErrorInFrame = false;
                        }

                        // Controller-action frames get frame ID 0xFF, take their event and
                        // sub-event IDs from bits 16 to 23 and 8 to 15 of the raw ID, and are
                        // never errors, which overrides the status check above.
                        if (l_ArrMessageStruct[i].TypeOfFrame == ContentType.ControllerAction)
                        {
                            l_ArrMessageStruct[i].FrameID = 0xFF;
                            l_ArrMessageStruct[i].LINEventID = (byte)((l_MsgIDs[i] >> 16) & 0xFF); //0x00ff0000 = 0000 0000 1111 1111 0000 0000 0000 0000
                            l_ArrMessageStruct[i].LINEventSubID = (byte)((l_MsgIDs[i] >> 8) & 0xFF);  //0x0000ff00 = 0000 0000 0000 0000 1111 1111 0000 0000
                            l_ArrMessageStruct[i].ErrorInFrame = false;
                        }
                        else
                        {
                            l_ArrMessageStruct[i].LINEventID = 0;
                            l_ArrMessageStruct[i].LINEventSubID = 0;
                        }
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Under CANLocker, appends only frames whose BusType is CAN, in array order. TrimExcess
        /// may shrink the queue's storage before the append. Always returns true.
        /// </summary>
        private bool CopyCANMessageArrayToQueue(ref DAQMonitoringMsg[] l_ArrMessageStruct)
        {
            int iCopiedMsgs = 0;
            lock (CANLocker)
            {
                if ((null != l_ArrMessageStruct) && (null != m_CANMessageQueue))
                {
                    m_CANMessageQueue.TrimExcess();
                    if (l_ArrMessageStruct.Length > 0)
                    {
                        for (int i = 0; i < l_ArrMessageStruct.Length; i++)
                        {
                            if (l_ArrMessageStruct[i].BusType == ProtocolType.CAN)
                            {
                                m_CANMessageQueue.Enqueue(l_ArrMessageStruct[i]);
                                iCopiedMsgs++;

                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// LIN counterpart of the CAN copy: it runs under LINLocker and keeps only LIN frames.
        /// </summary>
        private bool CopyLINMessageArrayToQueue(ref DAQMonitoringMsg[] l_ArrMessageStruct)
        {
            int iCopiedMsgs = 0;
            lock (LINLocker)
            {
                if ((null != l_ArrMessageStruct) && (null != m_LINMessageQueue))
                {
                    m_LINMessageQueue.TrimExcess();
                    if (l_ArrMessageStruct.Length > 0)
                    {
                        for (int i = 0; i < l_ArrMessageStruct.Length; i++)
                        {
                            if (l_ArrMessageStruct[i].BusType == ProtocolType.LIN)
                            {
                                m_LINMessageQueue.Enqueue(l_ArrMessageStruct[i]);
                                iCopiedMsgs++;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Empties the CAN queue into an array in arrival order, under CANLocker. Returns null, not
        /// an empty array, when nothing is queued.
        /// </summary>
        private DAQMonitoringMsg[] CopyCANQueueToArrayMessage()
        {
            DAQMonitoringMsg[] l_DAQMonitoringArrMsg = null;
            int iElementCount = 0;
            lock (CANLocker)
            {
                if (m_CANMessageQueue.Count > 0)
                {
                    l_DAQMonitoringArrMsg = new DAQMonitoringMsg[m_CANMessageQueue.Count];
                    while (m_CANMessageQueue.Count > 0)
                    {
                        l_DAQMonitoringArrMsg[iElementCount++] = m_CANMessageQueue.Dequeue();
                    }
                }
            }
            return l_DAQMonitoringArrMsg;
        }
        /// <summary>
        /// Same as the CAN drain, for the LIN queue.
        /// </summary>
        private DAQMonitoringMsg[] CopyLINQueueToArrayMessage()
        {
            DAQMonitoringMsg[] l_DAQMonitoringArrMsg = null;
            int iElementCount = 0;
            lock (LINLocker)
            {
                if (m_LINMessageQueue.Count > 0)
                {
                    l_DAQMonitoringArrMsg = new DAQMonitoringMsg[m_LINMessageQueue.Count];
                    while (m_LINMessageQueue.Count > 0)
                    {
                        l_DAQMonitoringArrMsg[iElementCount++] = m_LINMessageQueue.Dequeue();
                    }
                }
            }
            return l_DAQMonitoringArrMsg;
        }

        /// <summary>
        /// Retrieval tick: asks the CAN-side COM object for one retrieval round, then drains the
        /// queues to clients. Exceptions are swallowed, and the auto-reset timer keeps ticking.
        /// </summary>
        private void m_tmrRetrieveCANData_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM.TriggerOneRoundMessageRetrieval();
                FlushCANMessageQueue();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// LIN counterpart of the CAN tick; it uses the separate LIN COM reference.
        /// </summary>
        private void m_tmrRetrieveLINData_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                BusNavigatorMonitoringDaqCD.m_MonitoringDAQInternal_COM_LIN.TriggerOneRoundMessageRetrieval();
                FlushLINMessageQueue();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Dispatch entry for the callback timer and for flushes. Each queue is emptied under its
        /// own lock, which is released before GlobalLocker is taken, so this method never holds two
        /// of these locks at once. Frames arrive in queue order; sorting happens per client.
        /// </summary>
        private void CallBackRelevantMonitoringClients(object source, ElapsedEventArgs e)
        {
            DAQMonitoringMsg[] aSortedMessageArray = CopyCANQueueToArrayMessage();
            if (null != aSortedMessageArray)
            {

                lock (GlobalLocker)
                {
                    CallBackRelevantMonitoringClients_Internal(ref aSortedMessageArray, BusType.CAN);
                }
            }
            aSortedMessageArray = null;

            aSortedMessageArray = CopyLINQueueToArrayMessage();
            if (null != aSortedMessageArray)
            {
                lock (GlobalLocker)
                {
                    CallBackRelevantMonitoringClients_Internal(ref aSortedMessageArray, BusType.LIN);
                }
            }
        }
        /// <summary>
        /// For each client being monitored on this bus, rebuilds its message list from the batch.
        /// Pass rules choose frames, block rules then remove frames, and a non-empty result is
        /// sorted by timestamp and passed to OnNewMessages. The client receives its reusable list,
        /// which is cleared at the next dispatch for its bus. Clients on the other bus keep their
        /// lists untouched.
        /// </summary>
        private static void CallBackRelevantMonitoringClients_Internal(ref DAQMonitoringMsg[] SortedMessageArray, BusType aProtocolType)
        {
            int l_numNewMessages = SortedMessageArray.Length;
            // The client count is read once, before the loop.
            int l_MonitoringClients = BusNavigatorMonitoringDaqCD.m_MonitoringClients.Count;
            if (null == SortedMessageArray) { return; }
            #region Filtering
            for (int MonitoringClientsCounter = 0; MonitoringClientsCounter < l_MonitoringClients; MonitoringClientsCounter++)
            {
                if ((BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_CurrentlyMonitored) && (BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_BusType == aProtocolType))
                {
                    BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Clear();
                    for (int iMsgCount = 0; iMsgCount < l_numNewMessages; iMsgCount++)
                    {
                        if (null != SortedMessageArray[iMsgCount])
                        {
                            int l_cntMonitoringPassInfos = BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_MonitoringConfig.m_MonitoringPassInfos.Count;
                            // No pass rules means everything passes: the whole batch is added once
                            // and the frame loop ends.
                            if (l_cntMonitoringPassInfos == 0)
                            {
                                BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.AddRange(SortedMessageArray);
                                break;
                            }
                            for (int i = 0; i < l_cntMonitoringPassInfos; i++)
                            {
                                MonitoringClientWrapper.MonitoringConfig.MonitoringInfo obj_MonitoringInfo = BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_MonitoringConfig.m_MonitoringPassInfos[i];
                                // A Sending or Receiving rule needs the ID in range, a matching
                                // direction and a matching controller.
                                if (obj_MonitoringInfo.m_MsgDirection == Direction.Sending || obj_MonitoringInfo.m_MsgDirection == Direction.Receiving)
                                {
                                    if ((SortedMessageArray[iMsgCount].FrameID >= obj_MonitoringInfo.m_MinId) && (SortedMessageArray[iMsgCount].FrameID <= obj_MonitoringInfo.m_MaxId) &&
                                        (SortedMessageArray[iMsgCount].Direction == obj_MonitoringInfo.m_MsgDirection) && (SortedMessageArray[iMsgCount].CANUniqueId == obj_MonitoringInfo.m_UniqueID))
                                    {
                                        BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Add(SortedMessageArray[iMsgCount]);
                                    }
                                }
                                else if (obj_MonitoringInfo.m_MsgDirection == Direction.Both)
                                {
                                    // A Both rule with both bounds at UInt32.MaxValue ignores the
                                    // ID. It passes frames from the rule's controller, or from
                                    // every controller when its UniqueID is also UInt32.MaxValue.
                                    if ((obj_MonitoringInfo.m_MinId == UInt32.MaxValue) && (obj_MonitoringInfo.m_MaxId == UInt32.MaxValue))
                                    {
                                        if (SortedMessageArray[iMsgCount].CANUniqueId == obj_MonitoringInfo.m_UniqueID)
                                        {
                                            BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Add(SortedMessageArray[iMsgCount]);
                                        }
                                        else if (obj_MonitoringInfo.m_UniqueID == UInt32.MaxValue)
                                        {
                                            BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Add(SortedMessageArray[iMsgCount]);
                                        }
                                    }
                                    else if ((obj_MonitoringInfo.m_MinId >= 0) && (obj_MonitoringInfo.m_MaxId >= 0))
                                    {
                                        // Otherwise a Both rule passes its ID range on its
                                        // controller, in either direction.
                                        if ((SortedMessageArray[iMsgCount].FrameID >= obj_MonitoringInfo.m_MinId) && (SortedMessageArray[iMsgCount].FrameID <= obj_MonitoringInfo.m_MaxId) && (SortedMessageArray[iMsgCount].CANUniqueId == obj_MonitoringInfo.m_UniqueID))
                                        {
                                            BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Add(SortedMessageArray[iMsgCount]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Block rules run after all pass rules, so a block always overrides a pass.
                    int noOfBlockMonitoringInfos = BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_MonitoringConfig.m_MonitoringBlockInfos.Count;
                    for (int i = 0; i < noOfBlockMonitoringInfos; i++)
                    {
                        MonitoringClientWrapper.MonitoringConfig.MonitoringInfo obj_MonitoringInfo = BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_MonitoringConfig.m_MonitoringBlockInfos[i];
                        if (obj_MonitoringInfo.m_MsgDirection == Direction.Sending || obj_MonitoringInfo.m_MsgDirection == Direction.Receiving)
                        {
                            // A block rule drops the frames of its own controller in its range and
                            // direction.
                            BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.RemoveAll(m => (m.FrameID >= obj_MonitoringInfo.m_MinId) && (m.FrameID <= obj_MonitoringInfo.m_MaxId) && (m.Direction == obj_MonitoringInfo.m_MsgDirection) && (m.CANUniqueId == obj_MonitoringInfo.m_UniqueID));
                        }
                        else if (obj_MonitoringInfo.m_MsgDirection == Direction.Both)
                        {
                            // Both bounds at UInt32.MaxValue block everything for this client,
                            // whatever the controller, and the remaining block rules are skipped.
                            if ((obj_MonitoringInfo.m_MinId == UInt32.MaxValue) && (obj_MonitoringInfo.m_MaxId == UInt32.MaxValue))
                            {
                                BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Clear();
                                break;
                            }
                            // A Both rule with a real range removes that range on its controller
                            // in both directions.
                            BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.RemoveAll(m => (m.FrameID >= obj_MonitoringInfo.m_MinId) && (m.FrameID <= obj_MonitoringInfo.m_MaxId) && (m.CANUniqueId == obj_MonitoringInfo.m_UniqueID));
                        }
                    }
                    if (BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Count > 0)
                    {
                        // List.Sort is not stable, so frames with equal timestamps may change
                        // order.
                        BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Sort(delegate(IBnDAQMonitoringMsg m1, IBnDAQMonitoringMsg m2)
                        { return m1.Timestamp.CompareTo(m2.Timestamp); });
                        BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_IBnMonitoringClient.OnNewMessages(BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg);

                        BusNavigatorMonitoringDaqCD.m_timerMsgList.Add(DateTime.Now + "\tOnNewMessages called  at :\t" + m_stopwatch.ElapsedTicks / ticksPerMicrosec);
                        totalNoOfMsgsPorted += BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Count;
                        // Subtracts the shared value, last set by a fetch completion or an earlier
                        // client, from the microseconds since the latest fetch completion, and
                        // keeps the result as the new shared value.
                        elapsedTimeDiff = (m_stopwatch.ElapsedTicks / ticksPerMicrosec) - elapsedTimeDiff;
                        totalElapsedTimeDiff += elapsedTimeDiff;
                        BusNavigatorMonitoringDaqCD.m_timerMsgList.Add(DateTime.Now + " \tTime difference :\t\t" + elapsedTimeDiff);
                        BusNavigatorMonitoringDaqCD.m_timerMsgList.Add(DateTime.Now + " \tMessages transported :\t\t\t" + BusNavigatorMonitoringDaqCD.m_MonitoringClients[MonitoringClientsCounter].m_DAQMonitoringMsg.Count);
                    }
                }
            }
            #endregion
        }
    }
}
