/*
 * Relays one timed lab process between the player's parameter manager and the cyclical time
 * window. OnOpen takes the open data as CyclicalTimeData, fills the view from it and hooks the
 * view's fixed-update handler to the manager; OnClose unhooks it. The getters read the stored
 * data, so they need OnOpen to have run first. The remaining methods pass the view's speed,
 * watch-point and period-end actions straight to the manager.
 */
using System;
using System.Collections.Generic;
using Autofac;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// What the player opens the cyclical time control window with: the timed process of a lab object.
    /// </summary>
    public class CyclicalTimeData
    {
        public string EntityId;
        public string Name;
        public float RealTime;
        public float Speed;
        public int TriggerType;
        public List<WatchPoint> WatchPoints = new List<WatchPoint>();
    }

    /// <summary>
    /// The cyclical time control window's view model: hands the timed process to the view and the user's controls to the player.
    /// </summary>
    public class CyclicalTimeControlViewModel : ViewModelBase
    {
        private ICyclicalTimeControlWndView m_view;

        private IVLabParameterMgr m_paramMgr;

        private CyclicalTimeData m_data;

        public CyclicalTimeControlViewModel(ICyclicalTimeControlWndView view)
        {
            m_view = view;
            // Resolved once at construction; every forwarding method and both event hooks use this
            // one manager.
            m_paramMgr = DependencyInjection.Container.Resolve<IVLabParameterMgr>();
        }

        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            // The open data must be a CyclicalTimeData, because the next lines and the getters
            // dereference m_data without a check.
            m_data = data as CyclicalTimeData;
            m_view.InitData(m_data.RealTime);
            m_view.InitUI(m_data.Name);
            m_view.InitFinish(m_data.TriggerType);
            // Removing before adding leaves exactly one subscription when the window is opened
            // again without OnClose, since removing an absent delegate does nothing.
            m_paramMgr.OnFixedUpdate -= m_view.OnFixedUpdateState;
            m_paramMgr.OnFixedUpdate += m_view.OnFixedUpdateState;
        }

        public void OnClose()
        {
            // Pairs with the subscription made in OnOpen, so a closed view no longer receives the
            // manager's fixed updates.
            m_paramMgr.OnFixedUpdate -= m_view.OnFixedUpdateState;
        }

        public void CloseWnd()
        {
            m_view.CloseWnd();
        }

        public float GetSpeed()
        {
            return m_data.Speed;
        }

        public string GetEntityId()
        {
            return m_data.EntityId;
        }

        public void InitWatchPointData()
        {
            foreach (WatchPoint point in m_data.WatchPoints)
            {
                // Each point reaches the view as a new WatchPoint built from its time and key. The
                // instance in m_data is not handed over, and an empty list adds nothing.
                m_view.AddWatchPoint(new WatchPoint(point.WatchPointTime, point.ParamKey));
            }
        }

        public void SetSpeedRate(float speedRate)
        {
            m_paramMgr.SetSpeedRate(speedRate);
        }

        public void SendPeriodTimeKey(string entityId, string paramKey, string value)
        {
            m_paramMgr.SetPeriodTimeKey(entityId, paramKey, value);
        }

        public void SendExitWatchPoint(string entityId, string paramKey, string value)
        {
            m_paramMgr.ExitWatchPoint(entityId, paramKey, value);
        }

        public void TriggerPeriodTimeEnd()
        {
            // Uses the entity of the opened data, whereas the two Send methods take the entity id
            // from their caller.
            m_paramMgr.PeriodTimeEnd(m_data.EntityId);
        }

        public void AddListenOnExitPeriodTime(Action<string> callback)
        {
            // The callback goes directly on the manager's event, so the same delegate must later
            // be passed to RemoveListenOnExitPeriodTime.
            m_paramMgr.OnExitPeriodTime += callback;
        }

        public void RemoveListenOnExitPeriodTime(Action<string> callback)
        {
            m_paramMgr.OnExitPeriodTime -= callback;
        }
    }
}
