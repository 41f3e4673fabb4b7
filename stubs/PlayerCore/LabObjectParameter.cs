// Stand-in for the player's lab object parameters (RalvoRo.PlayerCore.Player, host): what a lab object shows and
// lets the user change: value parameters (the edit window), interactions and operations (the click menu).
// Read from the lab file's objects; the "type"/"kind" members name the subclass there.
using System.Text.Json.Serialization;

namespace RalvoRo.PlayerCore.Player
{
    public class LabObjectParameter
    {
        public string LabObjectName;
        public ValuePara[] ValueParas = new ValuePara[0];
        public InteractPara[] InteractParas = new InteractPara[0];
        public OperatePara[] OperateParas = new OperatePara[0];
        /// <summary>false: the object is broken (the menu offers a repair).</summary>
        public bool State = true;
        /// <summary>The object is an electric line; LineNodes are the ids of the nodes it links.</summary>
        public bool IsEleLine;
        public string[] LineNodes = new string[0];
    }

    /// <summary>The control a value parameter is edited with.</summary>
    public enum BoxType
    {
        IntNumBox,
        FloatNumBox,
        DoubleNumBox,
        SliderBox,
        DropDownBox,
        RadioBox,
        CheckBox,
        CompositeBox,
        InputBox,
    }

    /// <summary>A value parameter. DisplayValue is its value as text (several values joined with ",").</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
    [JsonDerivedType(typeof(ValuePara))]
    [JsonDerivedType(typeof(InputValuePara), "Input")]
    [JsonDerivedType(typeof(RadioValuePara), "Radio")]
    public class ValuePara
    {
        public string ParaKey;
        public string ParaName;
        public string ParaUnit;
        public bool Editable = true;
        public BoxType BoxType;
        public float MinValue;
        public float MaxValue;
        public float StepValue = 1;
        public string Format;
        public string[] Options = new string[0];
        public string DisplayValue;
        /// <summary>The parts of a CompositeBox parameter.</summary>
        public ValuePara[] SubParas = new ValuePara[0];
    }

    public class InputValuePara : ValuePara
    {
    }

    /// <summary>A parameter chosen among Options.</summary>
    public class RadioValuePara : ValuePara
    {
        /// <summary>The chosen option names the object's type (and so the object).</summary>
        public bool IsTypeName;

        public string GetTypeName()
        {
            return IsTypeName ? DisplayValue : null;
        }
    }

    public enum InteractParaType
    {
        Progress,
        Grade,
        Trigger,
    }

    /// <summary>An interaction with the object's equipment (EquipGuid), sent as OnEquipInteractted.</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "type")]
    [JsonDerivedType(typeof(ProgressInteractPara), "Progress")]
    [JsonDerivedType(typeof(GradePlaceInteractPara), "Grade")]
    [JsonDerivedType(typeof(TriggerInteractPara), "Trigger")]
    public abstract class InteractPara
    {
        public string DisplayName;
        public string EquipGuid;
        public string ParaKey;
        public bool CanOperate = true;

        public abstract InteractParaType ParaType { get; }
    }

    /// <summary>A value from 0 to 1 (a slider).</summary>
    public class ProgressInteractPara : InteractPara
    {
        public override InteractParaType ParaType => InteractParaType.Progress;
    }

    /// <summary>Five grades, each a name and the value sent.</summary>
    public class GradePlaceInteractPara : InteractPara
    {
        public string[] GradeNames = new string[0];
        public float[] GradeValues = new float[0];

        public override InteractParaType ParaType => InteractParaType.Grade;
    }

    /// <summary>A button: sends ClickDownName, then ClickUpName.</summary>
    public class TriggerInteractPara : InteractPara
    {
        public string ClickDownName;
        public string ClickUpName;

        public override InteractParaType ParaType => InteractParaType.Trigger;
    }

    public enum OperateParaType
    {
        Button,
        Toggle,
    }

    /// <summary>An operation of the object (ID: the guid of the object it acts on), sent as SetParam(entity id, ParaKey).</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "type")]
    [JsonDerivedType(typeof(ButtonOperatePara), "Button")]
    [JsonDerivedType(typeof(ToggleOperatePara), "Toggle")]
    public abstract class OperatePara
    {
        public string ID;
        public string ParaKey;
        public bool CanOperate = true;
        public bool IsShow = true;

        public abstract OperateParaType ParaType { get; }
    }

    public class ButtonOperatePara : OperatePara
    {
        public string DisplayName;

        public override OperateParaType ParaType => OperateParaType.Button;
    }

    /// <summary>An on/off operation; its name shows the state (TrueName when on).</summary>
    public class ToggleOperatePara : OperatePara
    {
        public bool ParaState;
        public string TrueName;
        public string FalseName;

        public override OperateParaType ParaType => OperateParaType.Toggle;
    }
}
