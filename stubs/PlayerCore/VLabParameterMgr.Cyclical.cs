// Stand-in for the player's RalvoRo.PlayerCore.Player.VLabParameterMgr (host): the timed process requests, recorded;
// its tick (raised each frame by a hidden object's Update) and its exit from a timed process (the host calls
// ExitPeriodTime).
using System;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public partial class VLabParameterMgr
    {
        private Action fixedUpdate;
        private GameObject ticker;

        public event Action OnFixedUpdate
        {
            add
            {
                if (ticker == null)
                {
                    ticker = new GameObject("PlayerTicker");
                    ticker.AddComponent<PlayerTicker>().Tick = () => fixedUpdate?.Invoke();
                }
                fixedUpdate += value;
            }
            remove { fixedUpdate -= value; }
        }

        public event Action<string> OnExitPeriodTime;

        public void SetSpeedRate(float speedRate)
        {
            AddCall(nameof(SetSpeedRate), speedRate);
        }

        public void SetPeriodTimeKey(string entityId, string paramKey, string value)
        {
            AddCall(nameof(SetPeriodTimeKey), entityId, paramKey, value);
        }

        public void ExitWatchPoint(string entityId, string paramKey, string value)
        {
            AddCall(nameof(ExitWatchPoint), entityId, paramKey, value);
        }

        public void PeriodTimeEnd(string entityId)
        {
            AddCall(nameof(PeriodTimeEnd), entityId);
        }

        /// <summary>The host: the player leaves the timed process of the entity id.</summary>
        public void ExitPeriodTime(string entityId)
        {
            OnExitPeriodTime?.Invoke(entityId);
        }
    }

    /// <summary>Raises the player's tick each frame.</summary>
    internal class PlayerTicker : MonoBehaviour
    {
        public Action Tick;

        private void Update()
        {
            Tick();
        }
    }
}
