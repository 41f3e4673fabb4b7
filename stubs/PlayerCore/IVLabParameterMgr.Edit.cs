// Stand-in for the player's RalvoRo.PlayerCore.Player.IVLabParameterMgr (host): what the parameter edit window
// (LabObjEditViewModel) asks of the player.
namespace RalvoRo.PlayerCore.Player
{
    public partial interface IVLabParameterMgr
    {
        /// <summary>The player runs in editor mode (the lab is being made), not in play.</summary>
        bool IsEditor { get; }
    }
}
