// Stand-in for the player's RalvoRo.PlayerCore.Player.IVLabParameterMgr (host): the requests of the lab object
// click menu (LabObjClickViewModel, LineBreakVM).
namespace RalvoRo.PlayerCore.Player
{
    public partial interface IVLabParameterMgr
    {
        /// <summary>Repairs the broken object.</summary>
        void FixLabObject(string entityId);

        /// <summary>Breaks every link of the electric line.</summary>
        void BreakLineLinks(string entityId);

        /// <summary>Breaks the line's links to the node.</summary>
        void BreakLineLinks(string entityId, string nodeId);

        /// <summary>Deletes the object from the lab.</summary>
        void DeleteLabObject(string entityId);

        /// <summary>Brings the camera close to the object.</summary>
        void FocusLabObject(string entityId);
    }
}
