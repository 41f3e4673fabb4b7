// Stand-in for the player's RalvoRo.PlayerCore.Player.IVLabParameterMgr (host): the timed process (cyclical time)
// requests of the time control window (CyclicalTimeControlViewModel), the player's tick and its exit event.
using System;

namespace RalvoRo.PlayerCore.Player
{
    public partial interface IVLabParameterMgr
    {
        /// <summary>The player's tick, every frame.</summary>
        event Action OnFixedUpdate;

        /// <summary>The player left the timed process of the entity id.</summary>
        event Action<string> OnExitPeriodTime;

        /// <summary>The lab time runs at this rate.</summary>
        void SetSpeedRate(float speedRate);

        /// <summary>The time of the process reached the watch point of the key.</summary>
        void SetPeriodTimeKey(string entityId, string paramKey, string value);

        /// <summary>The user left the watch point of the key.</summary>
        void ExitWatchPoint(string entityId, string paramKey, string value);

        /// <summary>The time of the process reached its end.</summary>
        void PeriodTimeEnd(string entityId);
    }
}
