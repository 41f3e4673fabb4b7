// Stand-in for the player's equipment introduction data (RalvoRo.CommonUI.EquipIntroData), its 3D model part:
// the labels on the model's parts, the local observation points and the interior structures, from the lab file.
using System.Collections.Generic;

namespace RalvoRo.CommonUI
{
    public partial class EquipIntroData
    {
        public List<EquipIntroLabelData> labels = new List<EquipIntroLabelData>();
        public List<EquipIntroObservationData> observationPoints = new List<EquipIntroObservationData>();
        public List<EquipIntroStructureData> structures = new List<EquipIntroStructureData>();
    }

    /// <summary>A label on a part of the model (path below the model's root).</summary>
    public class EquipIntroLabelData
    {
        public string labelId;
        public string path;
        public string displayName;
        public int quadrant;
        public string introduce;
    }

    /// <summary>A local observation point: the part the model camera turns to.</summary>
    public class EquipIntroObservationData
    {
        public string labelId;
        public string displayName;
        public string partPath;
        public string introduce;
    }

    /// <summary>An interior structure: the part of the model it shows.</summary>
    public class EquipIntroStructureData
    {
        public string structureId;
        public string displayName;
        public string partPath;
        public string introduce;
        public bool hideLabelOnEnter;
    }
}
