// Stand-in for the player's RalvoRo.PlayerCore.Player.IVLabParameterMgr (host): what the pad asks of the player.
// Partial: each view model job adds its requests in IVLabParameterMgr.<Job>.cs.
namespace RalvoRo.PlayerCore.Player
{
    public partial interface IVLabParameterMgr
    {
        /// <summary>The parameters of the lab object of the entity id.</summary>
        LabObjectParameter GetParams(string entityId);

        /// <summary>{ entity id, parameter key, values... }: the user changed a parameter or used an operation.</summary>
        void SetParam(string[] paras);

        /// <summary>The user interacted with the equipment of the guid (key: the interaction, value: what was done).</summary>
        void OnEquipInteractted(string equipGuid, string paraKey, string value);

        /// <summary>The user clicked a menu item.</summary>
        void OnClickUI();
    }
}
