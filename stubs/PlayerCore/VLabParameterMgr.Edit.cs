// Stand-in for the player's RalvoRo.PlayerCore.Player.VLabParameterMgr (host): the player's mode, read by the
// parameter edit window.
namespace RalvoRo.PlayerCore.Player
{
    public partial class VLabParameterMgr
    {
        /// <summary>The player runs in editor mode; the host sets it (default: play).</summary>
        public bool IsEditor { get; set; }
    }
}
