/*
 * Pairs a message ID with its timestamp, controller ID and optional delta time, and defines an
 * ordering for sorting such pairs. CompareTo ranks by ID first and by controller ID only on a tie.
 * Timestamp and delta time never take part, so two entries with equal ID and controller compare as
 * equal.
 */
using System;

namespace ControlDesk.BusNavigatorInterfacesCD
{
    public class MsgIDnTimestamp : IComparable  
    {
        public uint m_ID;
        public double m_Timestamp;
        public uint m_ControllerID;
        private double m_DetlaTime;

        /// <summary>
        /// The delta time is left at 0.0, and the canUniqueID argument is stored as the controller
        /// ID.
        /// </summary>
        public MsgIDnTimestamp(uint id, double timestamp, uint canUniqueID)
        {
            m_ID          = id;
            m_Timestamp   = timestamp;
            m_ControllerID    = canUniqueID;
            m_DetlaTime = 0.0;
        }

        public MsgIDnTimestamp(uint id, double timestamp, uint canUniqueID, double deltaTime)
        {
            m_ID = id;
            m_Timestamp = timestamp;
            m_ControllerID = canUniqueID;
            m_DetlaTime= deltaTime;
        }

        #region Properties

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

        public uint ControllerID
        {
            get
            {
                return m_ControllerID;
            }
            set
            {
                m_ControllerID = value;
            }
        }

        #endregion // Properties

        #region IComparable Members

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
        /// <summary>
        /// For example, ID 5 with controller 2 against ID 5 with controller 7 returns a negative
        /// value, while ID 9 against ID 5 returns a positive value whatever the controllers are.
        /// Any other type, including null, fails the type test and throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is MsgIDnTimestamp)
            {
                MsgIDnTimestamp temp = (MsgIDnTimestamp)obj;
                if (this.ID != temp.ID)
                    return this.ID.CompareTo(temp.ID);
                else
                    return this.ControllerID.CompareTo(temp.ControllerID);
            }
            throw new ArgumentException();
        }
        #endregion
    }
} // end of namespace ControlDesk.BusNavigatorInterfacesCD
