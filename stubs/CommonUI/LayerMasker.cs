// Stand-in for the player's RalvoRo.LayerMasker (host): the layers the player renders with.
using UnityEngine;

namespace RalvoRo
{
    public static class LayerMasker
    {
        /// <summary>The layer the equipment introduction's model camera renders.</summary>
        public static int Model3DLayer => LayerMask.NameToLayer("Model3D");
    }
}
