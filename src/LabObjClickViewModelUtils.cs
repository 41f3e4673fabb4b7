/*
 * Builds the display text for a clicked lab object and shortens long names. GetLabObjectName maps
 * the view model id to a guid, finds either the equipment object or a slave entry for it, and
 * picks a translation key plus fallback text by priority. A radio parameter's type name can then
 * override both, and the pair goes to CommonUIUtil.Translate.
 */
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabObjClickViewModelUtils
    {
        /// <summary>
        /// Names longer than length keep length-1 characters and gain "...", so "ABCDEFGH" with
        /// length 5 becomes "ABCD..." (7 characters); length must be at least 1 for Substring.
        /// </summary>
        public static string SplitLabObjectName(string srcName, int length)
        {
            string result = srcName;
            if (srcName.Length > length)
            {
                result = srcName.Substring(0, length - 1);
                result += "...";
            }

            return result;
        }

        public static string GetLabObjectName(LabObjClickViewModel viewModel, LabObjectParameter paras)
        {
            string guid = LabObjectIdManager.Instance.GetGuid(viewModel.id);
            // Key and fallback text start as the parameter's object name and stay so when no
            // branch below replaces them.
            string key = paras.LabObjectName;
            string defaultText = paras.LabObjectName;

            CourseEquipObject equipObject = PlayerEntry.CourseScene.EquipObjectList.GetEquipObject(guid);
            if (equipObject != null)
            {
                //药品
                if (equipObject.DrugCfg != null)
                {
                    // For a renamed drug, the DrugBack input value is cut out of the rename, so a
                    // rename "Beaker-A" with DrugBack "-A" gives "Beaker"; the rename is used as
                    // both key and text.
                    if (!string.IsNullOrEmpty(equipObject.EquipData.EquipRename))
                    {
                        foreach (ValuePara valuePara in paras.ValueParas)
                        {
                            if (valuePara.ParaKey.Equals("DrugBack"))
                            {
                                string drugBack = (valuePara as InputValuePara).DisplayValue;
                                // With an empty DrugBack the rename or combination name is used
                                // whole.
                                if (string.IsNullOrEmpty(drugBack))
                                {
                                    defaultText = equipObject.EquipData.EquipRename;
                                    key = defaultText;
                                }
                                else
                                {
                                    defaultText = equipObject.EquipData.EquipRename.Replace(drugBack, string.Empty);
                                    key = defaultText;
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(equipObject.EquipData.EquipCombinaName))
                    {
                        foreach (ValuePara valuePara in paras.ValueParas)
                        {
                            if (valuePara.ParaKey.Equals("DrugBack"))
                            {
                                string drugBack = (valuePara as InputValuePara).DisplayValue;
                                if (string.IsNullOrEmpty(drugBack))
                                {
                                    defaultText = equipObject.EquipData.EquipCombinaName;
                                    key = defaultText;
                                }
                                else
                                {
                                    defaultText = equipObject.EquipData.EquipCombinaName.Replace(drugBack, string.Empty);
                                    key = defaultText;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A drug with neither rename nor combination name shows its config name
                        // under a key built from the drug code, such as "I18N/X1/ObjName" for code
                        // "X1".
                        defaultText = equipObject.DrugCfg.Name;
                        key = string.Format("I18N/{0}/ObjName", equipObject.DrugCfg.Code);
                    }
                }
                else if (!string.IsNullOrEmpty(equipObject.EquipData.EquipRename))
                {
                    defaultText = equipObject.EquipData.EquipRename;
                    key = defaultText;
                }
                else if (!string.IsNullOrEmpty(equipObject.EquipData.EquipCombinaName))
                {
                    defaultText = equipObject.EquipData.EquipCombinaName;
                    key = string.Format("I18N/{0}/ObjName", equipObject.EquipCode);
                }
                else
                {
                    defaultText = equipObject.EquipName;
                    key = string.Format("I18N/{0}/ObjName", equipObject.EquipCode);
                }
            }
            else
            {
                // When the guid has no equipment object it is looked up as a slave entry, with the
                // same rename, combination name, name order but no drug handling.
                CourseEquipData slaveEquip = PlayerEntry.CourseScene.EquipObjectList.GetSlave(guid);
                if (!string.IsNullOrEmpty(slaveEquip.EquipRename))
                {
                    defaultText = slaveEquip.EquipRename;
                    key = defaultText;
                }
                else if (!string.IsNullOrEmpty(slaveEquip.EquipCombinaName))
                {
                    defaultText = slaveEquip.EquipCombinaName;
                    key = string.Format("I18N/{0}/ObjName", slaveEquip.EquipCode);
                }
                else
                {
                    defaultText = slaveEquip.EquipName;
                    key = string.Format("I18N/{0}/ObjName", slaveEquip.EquipCode);
                }
            }

            if (paras.ValueParas != null)
            {
                // The first radio parameter with a non-empty type name replaces both key and text;
                // the break keeps later radio parameters from overriding it.
                foreach (ValuePara valuePara in paras.ValueParas)
                {
                    if (valuePara is RadioValuePara)
                    {
                        string typeName = (valuePara as RadioValuePara).GetTypeName();
                        if (!string.IsNullOrEmpty(typeName))
                        {
                            key = defaultText = typeName;
                            break;
                        }
                    }
                }
            }

            return CommonUIUtil.Translate(key, defaultText);
        }
    }
}
