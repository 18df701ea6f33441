/*
 * Holds one monitored bus frame as a mutable object behind the IBnDAQMonitoringMsg interface.
 * Every property reads and writes its own private field directly, with no validation, conversion
 * or change notification, so a reader sees exactly what a caller last set. Until they are set,
 * numeric fields read as zero, flags as false, enums as their zero value and StatusOfFrame as
 * null.
 */
using dSPACE.BusNavigator.Automation;

namespace ControlDesk.BusNavigatorInterfacesCD
{
    public class DAQMonitoringMsg : dSPACE.BusNavigator.Internal.IBnDAQMonitoringMsg
    {
        private double m_Timestamp;
        private uint m_FrameId;
        private uint m_ID;
        private uint m_Service;
        private uint m_Data1;
        private uint m_Data2;
        private uint m_CANLINUniqueId;
        private double m_DetlaTime;
        private byte m_DLC;
        private dSPACE.BusNavigator.Automation.Direction m_Direction;
        private dSPACE.BusNavigator.Automation.ProtocolType m_ProtocolType;
        private dSPACE.BusNavigator.Automation.ContentType m_ContentType;
        /// <summary>
        /// This holds an array reference, and the property hands out and accepts that same array,
        /// so element changes made through either reference show up in this message.
        /// </summary>
        private dSPACE.BusNavigator.Automation.FrameStatus[] m_StatusOfFrame;
        private bool m_ErrorInFrame;
        private byte m_LINEventID; // event ID or corrected pid
        private byte m_LINEventSubID;

        #region IBnDAQMonitoringMsg Members

        public double Timestamp
        {
            get
            {
                return m_Timestamp;
            }
            set
            {
                m_Timestamp = value;
            }
        }
       
        public uint FrameID
        {
            get
            {
                return m_FrameId;
            }
            set
            {
                m_FrameId = value;
            }
        }
       
        public uint ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
       
        public uint Service
        {
            get
            {
                return m_Service;
            }
            set
            {
                m_Service = value;
            }
        }
       
        public uint Data1
        {
            get
            {
                return m_Data1;
            }
            set
            {
                m_Data1 = value;
            }
        }
       
        public uint Data2
        {
            get
            {
                return m_Data2;
            }
            set
            {
                m_Data2 = value;
            }
        }
       
        /// <summary>
        /// The property is backed by m_CANLINUniqueId, the only unique-ID storage in the class,
        /// even though the property name mentions only CAN.
        /// </summary>
        public uint CANUniqueId
        {
            get
            {
                return m_CANLINUniqueId;
            }
            set
            {
                m_CANLINUniqueId = value;
            }
        }
       
        /// <summary>
        /// The property is backed by m_DetlaTime and stores the value as given; nothing here
        /// derives it from Timestamp.
        /// </summary>
        public double DeltaTime
        {
            get
            {
                return m_DetlaTime;
            }
            set
            {
                m_DetlaTime = value;
            }
        }

        public Direction Direction
        {
            get
            {
                return m_Direction;
            }
            set
            {
                m_Direction = value;
            }
        }

        /// <summary>
        /// The stored ProtocolType is exposed under the interface name BusType, with no mapping
        /// between the two.
        /// </summary>
        public ProtocolType BusType
        {
            get
            {
                return m_ProtocolType;
            }
            set
            {
                m_ProtocolType = value;
            }
        }
       
        /// <summary>
        /// The ContentType field is exposed unchanged as TypeOfFrame.
        /// </summary>
        public ContentType TypeOfFrame
        {
            get
            {
                return m_ContentType;
            }
            set
            {
                m_ContentType = value;
            }
        }
       
        /// <summary>
        /// Any byte value from 0 to 255 is accepted, and nothing checks it against StatusOfFrame or
        /// the other fields.
        /// </summary>
        public byte DLC
        {
            get
            {
                return m_DLC;
            }
            set
            {
                m_DLC = value;
            }
        }
       
        public FrameStatus[] StatusOfFrame
        {
            get
            {
                return m_StatusOfFrame;
            }
            set
            {
                m_StatusOfFrame = value;
            }
        }
       
        /// <summary>
        /// This flag is independent of StatusOfFrame, so setting one does not update the other.
        /// </summary>
        public bool ErrorInFrame
        {
            get
            {
                return m_ErrorInFrame;
            }
            set
            {
                m_ErrorInFrame = value;
            }
        }

        public byte LINEventID
        {
            get
            {
                return m_LINEventID;
            }
            set
            {
                m_LINEventID = value;
            }
        }

        /// <summary>
        /// It is stored beside LINEventID with no link between them, and each is set on its own.
        /// </summary>
        public byte LINEventSubID
        {
            get
            {
                return m_LINEventSubID;
            }
            set
            {
                m_LINEventSubID = value;
            }
        }
        #endregion
    }
}
