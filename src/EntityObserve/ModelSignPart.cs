/*
 * Manages a row of mode tabs (photo, video, model, structure and micro) for the observed equipment
 * and tells listeners which page to show. InitUI looks up each tab under back, adds a ModeSignItem
 * to it, labels it and hides it. UpdateUI then shows only the tabs the view model has data for and
 * switches to the model page. A tab click goes through SwichPage, which ignores a repeat of the
 * current type, updates the selected look of every tab and raises OnSwitchPageAction.
 */
using System;
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class ModelSignPart : EntityObserve_BaseView
    {
        private List<ModeSignItem> _signItemList = new List<ModeSignItem>();
        private ModeSignItem _picSign;
        private ModeSignItem _videoSign;
        private ModeSignItem _modelSign;
        private ModeSignItem _structureSign;
        private ModeSignItem _microSign;
        private GameObject _bgObj;
        private EModeSignType _curSignType = EModeSignType.None;

        public Action<EModeSignType> OnSwitchPageAction { get; set; }

        public override void InitUI()
        {
            _bgObj = transform.Find("back").gameObject;
            _signItemList.Clear();
            // A tab whose node is missing comes back null and is left out of _signItemList, so
            // SwichPage only touches tabs that exist.
            _picSign = InitSignItem(EModeSignType.PhotoSign);
            if (_picSign != null)
            {
                _signItemList.Add(_picSign);
            }

            _videoSign = InitSignItem(EModeSignType.VideoSign);
            if (_videoSign != null)
            {
                _signItemList.Add(_videoSign);
            }

            _modelSign = InitSignItem(EModeSignType.ModelSign);
            if (_modelSign != null)
            {
                _signItemList.Add(_modelSign);
            }

            _structureSign = InitSignItem(EModeSignType.StructureSign);
            if (_structureSign != null)
            {
                _signItemList.Add(_structureSign);
            }

            _microSign = InitSignItem(EModeSignType.MicroSign);
            if (_microSign != null)
            {
                _signItemList.Add(_microSign);
            }
        }

        private ModeSignItem InitSignItem(EModeSignType type)
        {
            string btnName = "";
            string language = "";
            switch (type)
            {
                case EModeSignType.MicroSign:
                    btnName = "back/MicrocosmiclSign";
                    language = CommonUIUtil.GetStringByID("Multi_CU_EIW_Microcosmic");
                    break;
                case EModeSignType.ModelSign:
                    btnName = "back/ModelSign";
                    language = CommonUIUtil.GetStringByID("Multi_CU_EIW_Model");
                    break;
                case EModeSignType.PhotoSign:
                    btnName = "back/PicSign";
                    language = CommonUIUtil.GetStringByID("Multi_CU_EIW_Image");
                    break;
                case EModeSignType.StructureSign:
                    btnName = "back/StructureSign";
                    language = CommonUIUtil.GetStringByID("Multi_CU_EIW_Structure");
                    break;
                case EModeSignType.VideoSign:
                    btnName = "back/VideoSign";
                    language = CommonUIUtil.GetStringByID("Multi_CU_EIW_Video");
                    break;
                case EModeSignType.None:
                default:
                    break;
            }

            Transform objTrans = transform.Find(btnName);
            if (objTrans == null)
            {
                return null;
            }

            ModeSignItem item = objTrans.gameObject.AddComponent<ModeSignItem>();
            if (item != null)
            {
                item.modeSignType = type;
                item.SetLanguage(language);
                item.AddListener(SwichPage);
                // Every tab starts hidden, and RefreshBtnItems decides which ones appear.
                item.gameObject.SetActive(false);
            }


            return item;
        }

        private void SwichPage(EModeSignType type)
        {
            // _curSignType survives across UpdateUI calls. When the model page is already current,
            // the SwichPage call in UpdateUI returns here and OnSwitchPageAction is not raised
            // again.
            if (_curSignType == type)
            {
                return;
            }
            _curSignType = type;
            for (int i = 0; i < _signItemList.Count; i++)
            {
                _signItemList[i].Select(type == _signItemList[i].modeSignType );
            }


            OnSwitchPageAction?.Invoke(type);
        }

        public override void UpdateUI()
        {
            RefreshBtnItems();
            SwichPage(EModeSignType.ModelSign);

        }

        void RefreshBtnItems()
        {
            EquipIntroModelSignVM vm = _viewModel as EquipIntroModelSignVM;
            _picSign.gameObject.SetActive(false);
            _videoSign.gameObject.SetActive(false);
            _structureSign.gameObject.SetActive(false);
            _microSign.gameObject.SetActive(false);

            // The model tab is always shown. Each other tab is shown only when the view model
            // reports data for it, and its type is OR-ed into the mask.
            int shownSignMask = 0;
            shownSignMask |= (int)EModeSignType.ModelSign;
            _modelSign.gameObject.SetActive(true);

            if (vm.hasStructureData)
            {
                shownSignMask |= (int)EModeSignType.StructureSign;
                _structureSign.gameObject.SetActive(true);
            }
            if (vm.HasMicroData)
            {
                shownSignMask |= (int)EModeSignType.MicroSign;
                _microSign.gameObject.SetActive(true);
            }
            if (vm.HasPictureData)
            {
                shownSignMask |= (int)EModeSignType.PhotoSign;
                _picSign.gameObject.SetActive(true);
            }

            if (vm.HasVideoData)
            {
                shownSignMask |= (int)EModeSignType.VideoSign;
                _videoSign.gameObject.SetActive(true);
            }

            int sign = shownSignMask;
            int count = 0;

            // Counts the set bits in the mask, which equals the number of shown tabs when each
            // type value used is a single distinct bit. With the model and video tabs shown the
            // count is 2 and back stays visible; with only the model tab it is 1.
            while (sign > 0)
            {
                if ((sign & 1) > 0)
                    count++;
                sign >>= 1;
            }

            // With fewer than two tabs there is nothing to switch between. The back node, which
            // parents every tab, is hidden along with them.
            if (count < 2)
            {
                _bgObj.SetActive(false);
            }
            else
            {
                _bgObj.SetActive(true);
            }

        }


    }



}
