/*
 * Shows a horizontally scrolling strip of introduction pictures, with one tab button per picture
 * and previous/next page buttons. UpdateUI rebuilds everything from the view model's current
 * picture list: ClearData destroys the old clones, CreateImage clones the hidden image and button
 * templates for each .png or .jpg path, and the strip is laid out one template width per picture.
 * Every page change, including those from the page buttons, goes through the tab's UIEventExtend
 * onClick handler, which may send the picture's jump ID and then calls UpdatePage to tween the
 * strip and move the selection marker. _uiImageList and _uiButtonList are filled and cleared
 * together, so an index is valid in both.
 */
using System.Collections.Generic;
using DG.Tweening;
using RalvoRo.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 介绍图模块
    /// </summary>
    class PicturePart : EntityObserve_BaseView
    {      
        // 分页上一页/下一页
        private ButtonAdvanced _pageUpBtn;
        private ButtonAdvanced _pageDownBtn;
   
        /// <summary>
        /// Hidden templates: _buttonPre for tab buttons and _imageObjPre for picture pages; the
        /// size of _uiImagePre is the reference size for fitting loaded pictures.
        /// </summary>
        private GameObject _buttonPre;
        private GameObject _imageObjPre;
        private Image _uiImagePre;
        private GameObject _uiContent;
        private RectTransform _uiContentRectTransform;

        private List<GameObject> _uiImageList = new List<GameObject>();
        private List<GameObject> _uiButtonList = new List<GameObject>();
        private int _index = 0;

        /// <summary>
        /// 初始化图文覆盖UI
        /// </summary>
        public override void InitUI()
        {
            _pageUpBtn = transform.Find("pageUpBtn").GetComponent<ButtonAdvanced>();
            _pageDownBtn = transform.Find("pageDownBtn").GetComponent<ButtonAdvanced>();

            _buttonPre = transform.Find("SwichPage/buttonpre").gameObject;
            _buttonPre.SetActive(false);

            _imageObjPre = transform.Find("ImageNode/Content/ImagePre").gameObject;
            _imageObjPre.SetActive(false);

            _uiImagePre = _imageObjPre.transform.Find("Image").GetComponent<Image>();

            _uiContent = transform.Find("ImageNode/Content").gameObject;
            _uiContentRectTransform = _uiContent.GetComponent<RectTransform>();
            _pageUpBtn.onClick.AddListener(PageUpClick);
            _pageDownBtn.onClick.AddListener(PageDownClick);
        }

        private void PageUpClick()
        {
            // Wraps around: with three pictures and _index 0 the target becomes 2. With no
            // pictures the index stays -1, and the next check returns.
            int t_curIndex = _index - 1;
            if (t_curIndex < 0) { t_curIndex = _uiImageList.Count - 1; }
            if (t_curIndex < 0 || t_curIndex >= _uiImageList.Count) { return; }
            GameObject go = _uiButtonList[t_curIndex];
            // Invokes the tab's click handler, so the jump message and UpdatePage run exactly as
            // for a direct tab press.
            UIEventExtend.Get(go).onClick(go.gameObject);
        }

        private void PageDownClick()
        {
            int t_curIndex = _index + 1;
            // Wraps from the last page to the first: _index 2 of three pictures goes to 0.
            if (t_curIndex >= _uiImageList.Count) { t_curIndex = 0;}
            if (t_curIndex < 0 || t_curIndex >= _uiImageList.Count) { return; }
            GameObject go = _uiButtonList[t_curIndex];
            UIEventExtend.Get(go).onClick(go.gameObject);
        }

        /// <summary>
        /// 初始化图模块
        /// </summary>
        public override void UpdateUI()
        {
            UpdatePictures(_viewModel.curIntroData.pictureList);
        }

        /// <summary>
        /// 创建图列表
        /// </summary>
        /// <param name="datas"></param>
        private void UpdatePictures(List<CommonUI.EquipIntroPictureData> datas)
        {
            ClearData();
            if (datas == null || datas.Count == 0)
            {
                for (int i = 0; i < _uiButtonList.Count; i++)
                {
                    _uiButtonList[i].SetActive(false);
                }
                ShowPageBtn(false);
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                // The jump ID defaults to the translated title; EquipIntroPictureDataEx entries
                // replace it with their relatedGuid.
                string t_jumpID = CommonUI.CommonUIUtil.Translate(datas[i].title);
                if (datas[i] is CommonUI.EquipIntroPictureDataEx t_dataEx)
                {
                    t_jumpID = t_dataEx.relatedGuid;
                }
                CreateImage(datas[i].picPath, t_jumpID);                   
            }

            // Tab buttons are hidden when fewer than two entries are listed. This counts list
            // entries, while the page buttons below count the pictures actually created.
            if (datas.Count < 2)
            {
                for (int i = 0; i < _uiButtonList.Count; i++)
                {
                    _uiButtonList[i].SetActive(false);
                }
            }

            // The strip width is template width times picture count; a 700-wide template and three
            // pictures give 2100.
            _uiContentRectTransform.sizeDelta = new Vector2(_uiImagePre.rectTransform.sizeDelta.x * _uiImageList.Count,
            _uiContentRectTransform.sizeDelta.y);

            // -350 is the strip offset for page 0, and UpdatePage uses the same offset for later
            // pages.
            _uiContentRectTransform.anchoredPosition = new Vector2(-350, 0);

            for (int i = 0; i < _uiImageList.Count; i++)
            {
                float pos = i * (_imageObjPre.transform as RectTransform).sizeDelta.x;
                _uiImageList[i].transform.localPosition = new Vector3(pos, 0, 0);
            }
            
            ShowPageBtn(_uiImageList.Count > 1);
            // ClearData reset _index to 0, so the first tab is marked selected. The call below
            // then sends the first jump ID, but UpdatePage returns early because _index is already
            // 0, so the strip keeps the position set above.
            SelectTabButton();
            // 切换下第一张
            if (_uiButtonList.Count > 0)
            {
                UIEventExtend.Get(_uiButtonList[0]).onClick(_uiButtonList[0].gameObject);
            }
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        private void ClearData()
        {
            for (int i = 0; i < _uiImageList.Count; i++)
            {
                Object.Destroy(_uiImageList[i]);
            }
            for (int i = 0; i < _uiButtonList.Count; i++)
            {
                Object.Destroy(_uiButtonList[i]);
            }
            _uiImageList.Clear();
            _uiButtonList.Clear();
            _index = 0;
        }

        /// <summary>
        /// 创建图文
        /// </summary>
        /// <param name="picPath"></param>
        /// <param name="jumpID"></param>
        protected void CreateImage(string picPath, string jumpID)
        {
            // Only .png and .jpg paths (case-insensitive) create a page and a tab; other paths add
            // nothing, so picture indices can differ from indices in the source list.
            if (picPath.EndsWith(".png", true, null) || picPath.EndsWith(".jpg", true, null))
            {
                GameObject uiObjTemp = Object.Instantiate(_imageObjPre, _imageObjPre.transform.parent);
                Image _uiImg = uiObjTemp.transform.Find("Image").GetComponent<Image>();
                uiObjTemp.SetActive(true);

                string t_picPath = picPath;
                t_picPath = t_picPath.Replace("//", "/");

                CommonUI.UIViewHelper.LoadImageFromFile(_uiImg, t_picPath, t_uiImage =>
                {
                    SetNativeSize(t_uiImage);
                });

                GameObject uiObjButton = Object.Instantiate(_buttonPre, _buttonPre.transform.parent);
                uiObjButton.SetActive(true);

                _uiImageList.Add(uiObjTemp);
                _uiButtonList.Add(uiObjButton);

                // The index is captured per button, so each tab handler pages to its own picture.
                int t_uiImageIndex = _uiImageList.Count - 1;
                UIEventExtend.Get(uiObjButton).onClick += (go) =>
                {
                    if (!string.IsNullOrEmpty(jumpID))
                    {
                        (_viewModel as CommonUI.EquipIntroPicturePartVM).SendPictureChangeMsg(jumpID);
                    }
                    UpdatePage(t_uiImageIndex);
                };
            }
            else
            {
                if (picPath.EndsWith(".gif", true, null))
                {
                    Debug.LogError("not support gif in android ?? ");
                }               
            }
        }

        /// <summary>
        /// 调整图片显示大小
        /// </summary>
        /// <param name="img"></param>
        protected void SetNativeSize(Image img)
        {
            // Runs after the image loads; an image without a sprite keeps its template size.
            if (null == img || null == img.sprite) { return; }

            RectTransform t_preRectTransform = _uiImagePre.rectTransform;

            // If the texture width differs from the template width, the picture is scaled to the
            // template width and keeps its aspect ratio: a 1400x900 texture in a 700-wide template
            // becomes 700x450. Only when the widths match and the texture is taller than the
            // template is it fitted to the template height instead.
            if (img.sprite.texture.width != t_preRectTransform.sizeDelta.x)
            {
                float t_ratio = (float)img.sprite.texture.height / (float)img.sprite.texture.width;
                img.rectTransform.sizeDelta = new Vector2(t_preRectTransform.sizeDelta.x, t_preRectTransform.sizeDelta.x * t_ratio);
            }
            else if (img.sprite.texture.height > t_preRectTransform.sizeDelta.y)
            {
                float t_ratio = (float)img.sprite.texture.width / (float)img.sprite.texture.height;
                img.rectTransform.sizeDelta = new Vector2(t_preRectTransform.sizeDelta.y * t_ratio, t_preRectTransform.sizeDelta.y);
            }
        }
       
        /// <summary>
        /// 更新当前页面
        /// </summary>
        /// <param name="curIndex"></param>
        private void UpdatePage(int curIndex)
        {
            if (curIndex < 0 || curIndex >= _uiImageList.Count) { return; }

            // Selecting the page already shown does nothing: no tween and no selection update.
            if (_index == curIndex) { return; }
         
            // Page n sits at -n times template width minus 350; with a 700-wide template, page 2
            // is at -1750, reached by a 0.2 s tween.
            float toPosX = -curIndex * (_imageObjPre.transform as RectTransform).sizeDelta.x - 350;

            _uiContentRectTransform.DOAnchorPos(new Vector2(toPosX, 0), 0.2f);

            _index = curIndex;
            SelectTabButton();
        }

        /// <summary>
        /// 更新选择按钮的UI
        /// </summary>
        private void SelectTabButton()
        {
            for (int i = 0; i < _uiButtonList.Count; i++)
            {
                _uiButtonList[i].transform.Find("select").gameObject.SetActive(i == _index);
            }
        }

        /// <summary>
        /// 显示隐藏主页面两个分页按钮
        /// </summary>
        /// <param name="b"></param>
        private void ShowPageBtn(bool b)
        {
            _pageUpBtn.gameObject.SetActive(b);
            _pageDownBtn.gameObject.SetActive(b);
        }
    }
}
