// Stand-in for the player's equipment introduction data (RalvoRo.CommonUI): the introduction the player keeps
// for an equipment (CourseEquipObject.IntroData, read from the lab file's object "intro"): its name, chemical
// formula, icon file, introduce texts and pictures, and whether it has micro and video pages.
// The 3D model's data (labels, observation points, structures) is in EquipIntroData.Model.cs.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalvoRo.CommonUI
{
    public partial class EquipIntroData
    {
        public string guid;
        public string name;
        public string formula;
        public string icon;
        public List<EquipIntroContentData> contentList = new List<EquipIntroContentData>();
        public List<EquipIntroPictureData> pictureList = new List<EquipIntroPictureData>();
        public bool hasMicro;
        public bool hasVideo;
    }

    /// <summary>One introduce text: its title and content (translation keys or texts); guid names it for a picture's jump.</summary>
    public class EquipIntroContentData
    {
        public string guid;
        public string title;
        public string content;

        public EquipIntroContentData(string guid, string title, string content)
        {
            this.guid = guid;
            this.title = title;
            this.content = content;
        }
    }

    /// <summary>One picture: its title and image file (in the lab file "kind": "Related" for the related one).</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
    [JsonDerivedType(typeof(EquipIntroPictureData))]
    [JsonDerivedType(typeof(EquipIntroPictureDataEx), "Related")]
    public class EquipIntroPictureData
    {
        public string title;
        public string picPath;
    }

    /// <summary>A picture related to one introduce text (the content's guid).</summary>
    public class EquipIntroPictureDataEx : EquipIntroPictureData
    {
        public string relatedGuid;
    }
}
