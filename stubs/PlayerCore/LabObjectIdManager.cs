// Stand-in for the player's RalvoRo.PlayerCore.Player.LabObjectIdManager (host): entity id <-> guid of the lab
// objects, from the lab file.
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Player
{
    public class LabObjectIdManager
    {
        public static LabObjectIdManager Instance { get; } = new LabObjectIdManager();

        private readonly Dictionary<string, string> guids = new Dictionary<string, string>();
        private readonly Dictionary<string, string> entityIds = new Dictionary<string, string>();

        public string GetGuid(string entityId)
        {
            guids.TryGetValue(entityId, out var guid);
            return guid;
        }

        public string GetEntityId(string guid)
        {
            entityIds.TryGetValue(guid, out var entityId);
            return entityId;
        }

        internal void Clear()
        {
            guids.Clear();
            entityIds.Clear();
        }

        internal void Add(string entityId, string guid)
        {
            guids[entityId] = guid;
            entityIds[guid] = entityId;
        }
    }
}
