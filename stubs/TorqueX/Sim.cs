// Stand-in for the Torque X engine (GarageGames.Torque.*), which no registry serves: written from this
// game's calls alone, it runs tick callbacks and game-time events.
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
    /// <summary>
    /// A player's input for one tick; the game reads none of it.
    /// </summary>
    public class Move
    {
    }

    public interface ITickObject
    {
        void ProcessTick(Move move, float dt);
        void InterpolateTick(float k);
    }

    /// <summary>
    /// Ticks each callback once a frame while its owner is registered.
    /// </summary>
    public class ProcessList
    {
        public static ProcessList Instance { get; internal set; } = new ProcessList();

        private readonly List<KeyValuePair<TorqueObject, ITickObject>> m_axCallbacks = new List<KeyValuePair<TorqueObject, ITickObject>>();

        public void AddTickCallback(TorqueObject owner, ITickObject tickObject)
        {
            m_axCallbacks.Add(new KeyValuePair<TorqueObject, ITickObject>(owner, tickObject));
        }

        internal void Remove(TorqueObject xOwner)
        {
            m_axCallbacks.RemoveAll(x => x.Key == xOwner);
        }

        internal void Tick(float fDt)
        {
            foreach (KeyValuePair<TorqueObject, ITickObject> xCallback in m_axCallbacks.ToList())
            {
                xCallback.Value.ProcessTick(null, fDt);
            }
        }
    }

    public class ScheduledEventArguments
    {
        public object DataToSend;
    }

    public delegate void ScheduledEventDelegate(object sender, ScheduledEventArguments e);

    /// <summary>
    /// Runs each handler once, when its delay of game time has passed.
    /// </summary>
    public class TimeSchedule
    {
        private class Event
        {
            public int m_iId;
            public double m_fDueMs;
            public ScheduledEventDelegate m_xHandler;
            public object m_xData;
        }

        private readonly List<Event> m_axEvents = new List<Event>();
        private double m_fNowMs;
        private int m_iNextId = 1;

        public int Schedule(float fMs, ScheduledEventDelegate xHandler, object xData = null)
        {
            Event xEvent = new Event { m_iId = m_iNextId++, m_fDueMs = m_fNowMs + fMs, m_xHandler = xHandler, m_xData = xData };
            m_axEvents.Add(xEvent);
            return xEvent.m_iId;
        }

        public void Remove(int iId)
        {
            m_axEvents.RemoveAll(e => e.m_iId == iId);
        }

        /// <summary>
        /// Lets fMs of game time pass and runs the events now due, earliest first.
        /// </summary>
        internal void Advance(double fMs)
        {
            m_fNowMs += fMs;
            Event xDue;
            while ((xDue = m_axEvents.Where(e => e.m_fDueMs <= m_fNowMs).OrderBy(e => e.m_fDueMs).FirstOrDefault()) != null)
            {
                m_axEvents.Remove(xDue);
                xDue.m_xHandler(this, new ScheduledEventArguments { DataToSend = xDue.m_xData });
            }
        }
    }
}
