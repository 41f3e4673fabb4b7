/*
 * Two UI classes for the 3D model observation view. ThreeDModelLabelItem is a clickable name
 * label: Init sizes it to its translated text and routes clicks to a callback supplied by the
 * caller, and SetPos places it in its parent's anchored space. ThreeDModelPart hosts the 3D model:
 * UpdateUI or Show3DLabObject asks the EquipIntro3DModelViewModel to build a model, and
 * Create3DModel parents, fits and freezes it, then waits 0.5 s before putting it on the model
 * layer and showing it. While the part is enabled, the model camera renders and the main camera
 * object is hidden; disabling reverses this. OnEnable, OnDisable and the model methods use the
 * drag component that InitUI creates, so InitUI has to run first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class ThreeDModelLabelItem : MonoBehaviour
    {
        private Image bgImg;    // 背景图
        private Text text; // 文本
        private RectTransform rectTransform;
        private LabObj3DModelLabel.LabelQuadrant quadrant;  // item位置象限

        private Button btn;

        private CommonUI.ThreeDModelLabelItemVM labelItemVM;    // 成分标签vm

        private float minWidth = 30;     // 标签最小宽度
        private float padding = 20;

        public Vector2 ArchorPos => rectTransform.anchoredPosition;
        public float Width => rectTransform.rect.width;


        public void Init(CommonUI.ThreeDModelLabelItemVM vm, Action<CommonUI.ThreeDModelLabelItemVM> onClickCallBack)
        {
            bgImg = GetComponent<Image>();
            text = transform.Find("Text").GetComponent<Text>();
            labelItemVM = vm;
            var name = CommonUI.CommonUIUtil.Translate(vm.DisplayName);
            //字体太大了超出文本没更新宽度
            text.fontSize = 24;
            text.text = name;

            rectTransform = transform as RectTransform;
            // The width is the text's preferred width plus 20, with a minimum of 30: a 5-wide text
            // gives 25, which is raised to 30; a 120-wide text gives 140.
            var width = text.preferredWidth + padding;
            width = Mathf.Max(width, minWidth);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            var rect = bgImg.GetComponent<RectTransform>();
            // The background height is fixed at 40 whatever the text size.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 40);

            btn = gameObject.GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                // The callback receives the vm passed to Init; a later UpdateLabelData changes the
                // stored labelItemVM but not this argument.
                onClickCallBack?.Invoke(vm);
            });
        }

        public void UpdateLabelData(CommonUI.ThreeDModelLabelItemVM vm)
        {
            labelItemVM = vm;
        }

        /// <summary>
        /// 设置标签item本地坐标
        /// </summary>
        /// <param name="localPos"></param>
        /// <param name="q"></param>
        public void SetPos(Vector2 localPos, LabObj3DModelLabel.LabelQuadrant q = LabObj3DModelLabel.LabelQuadrant.None)
        {
            var pos = localPos;
            // The quadrant is kept when q is None, so a call that only sets a position does not
            // clear an earlier quadrant; the position itself is always applied.
            if (q != LabObj3DModelLabel.LabelQuadrant.None)
            {
                this.quadrant = q;
            }
            rectTransform.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// 3D模型管理
    /// </summary>
    internal class ThreeDModelPart : EntityObserve_BaseView
    {
        /// <summary>
        /// 观察状态切换视角操作
        /// </summary>
        public Action<bool> OnChangeCameraView { private get; set; }


        /// <summary>
        /// 刷新描线UI接口
        /// </summary>
        public Action UpdateLinePos { get; set; }
        public Action UpdateLinePosEnd { get; set; }
        
        private Transform _model3DTrans;       // 3D模型挂点     
        private LabObj3DModelDrag _modelDrag;          // 模型拖拽组件
        private RectTransform _middleTrans;     // 中间区域
        private GameObject _modelBg; // 3D对象的背景
        private float _rectRatio;
        /// <summary>
        /// -1 marks the Middle area's world size as not yet measured; ClamModelScale fills these
        /// values once and then reuses them.
        /// </summary>
        private float _rectHeightInWorld = -1;
        private float _rectWidthInWorld = -1;

        private Texture _bgTex;
        private Material _bgMat;
        
        
        /// <summary>
        /// Guid of the model last built. UpdateUI skips rebuilding while the view model's ChoseGuid
        /// equals it, and InitUI and SetViewModel reset it to force a rebuild.
        /// </summary>
        private string _oldChoseGuid;

        private string modelGuid => intro3DModelViewModel != null ? intro3DModelViewModel.ModelGuid : string.Empty;

        private GameObject modelBg
        {
            get
            {
                if (_viewModel == null)
                {
                    return null;
                }
                // The BG object under the model camera is looked up once and then cached; with no
                // view model, this returns null.
                if (_modelBg == null)
                {
                    _modelBg = (_viewModel as CommonUI.EquipIntro3DModelViewModel).ModelCam.transform.Find("BG").gameObject;
                }
                return _modelBg;
            }
        }


        /// <summary>
        /// UI相机
        /// </summary>
        public Camera uICam => intro3DModelViewModel == null ? null : intro3DModelViewModel.UICam;

        /// <summary>
        /// 模型相机
        /// </summary>
        public Camera modelCam => intro3DModelViewModel == null ? null : intro3DModelViewModel.ModelCam;

        /// <summary>
        /// 3D模型表现层模型数据
        /// </summary>
        private CommonUI.EquipIntro3DModelViewModel intro3DModelViewModel => _viewModel != null ? _viewModel as CommonUI.EquipIntro3DModelViewModel : null;

        private void OnEnable()
        {
            if (intro3DModelViewModel == null) return;

            intro3DModelViewModel.SetEnterModelObserve();
            modelBg.SetActive(true);
            SetCameraActive(true);
            _modelDrag.enabled = true;
        }

        private void OnDisable()
        {
            _modelDrag.enabled = false;
            // Stops the delayed label and layer coroutines started by Create3DModel if the part is
            // hidden during their 0.5 s wait.
            StopAllCoroutines();

            SetCameraActive(false);
            modelBg.SetActive(false);
        }

        private void OnDestroy()
        {
            DestroyModel();
        }

        /// <summary>
        /// 初始化模型UI
        /// </summary>
        public override void InitUI()
        {
            _model3DTrans = transform.Find("Middle/3DModel");
            _middleTrans = transform.Find("Middle") as RectTransform;
            // The drag component is added to the Middle area at runtime. It forwards animation,
            // view-change and line-update events to this part's delegates, which are read at call
            // time, so they can be assigned after InitUI.
            _modelDrag = _middleTrans.gameObject.AddComponent<LabObj3DModelDrag>();
            _modelDrag.speed = 6;
            _modelDrag.rotateSmoothing = 1;
            _modelDrag.ToggleModelAnimation = value =>
            {
                intro3DModelViewModel.ToggleModelAnimation(value);
            };

            _modelDrag.OnChangeCameraView = value =>
            {
                OnChangeCameraView?.Invoke(value);
            };

            _modelDrag.UpdateLinePos = () =>
            {
                UpdateLinePos?.Invoke();
            };
            _modelDrag.UpdateLinePosEnd = () =>
            {
                UpdateLinePosEnd?.Invoke();
            };

            
            _bgTex = transform.Find("BG").GetComponent<Image>().mainTexture;
            // The BG image's texture goes onto a new UI/Default material, which UpdateUI later
            // puts on the model camera's background renderer.
            _bgMat = new Material(Shader.Find("UI/Default"));
            _bgMat.mainTexture = _bgTex;
            _oldChoseGuid = null;
        }
        
        
        /// <summary>
        /// 设置3D模型ViewModel
        /// </summary>
        /// <param name="vm"></param>
        public void SetViewModel(CommonUI.EquipIntro3DModelViewModel vm)
        {
            _viewModel = vm;
            _oldChoseGuid = null;
        }

        /// <summary>
        /// 初始化模型UI
        /// </summary>
        public override void UpdateUI()
        {
            //关卡的生成介绍可以复用eventCode字段 但是所有的介绍行为都需要当前区域激活了才能显示
            if (!gameObject.activeSelf)
            {
                // Activating the object here can also fire OnEnable, which enters observe mode and
                // turns on the camera and drag.
                gameObject.SetActive(true);
            }

            // A non-empty guid equal to the current choice means the model is already shown, so
            // nothing is rebuilt or reset.
            if (!string.IsNullOrEmpty(_oldChoseGuid) && _oldChoseGuid == intro3DModelViewModel.ChoseGuid)
            {
                return;
            }

            SetCameraActive(true);
            modelBg.GetComponent<Renderer>().material = _bgMat;
            modelBg.SetActive(true);
            Show3DLabObject(intro3DModelViewModel.ChoseEquipCode,intro3DModelViewModel.ChoseGuid);
        }

        /// <summary>
        /// 更换相机显示状态
        /// </summary>
        /// <param name="isActive"></param>
        private void SetCameraActive(bool isActive)
        {
            if (intro3DModelViewModel == null || intro3DModelViewModel.ModelCam == null) return;
            // The model camera and the main camera object are switched in opposite directions; a
            // missing view model or model camera leaves both untouched.
            intro3DModelViewModel.ModelCam.enabled = isActive;
            intro3DModelViewModel.MainCam.gameObject.SetActive(!isActive);
        }

        /// <summary>
        /// 显示3D 模型
        /// </summary>
        /// <param name="equipCode">仪器或实验室代码</param>
        public void Show3DLabObject(string equipCode, string choseGuid)
        {
            // Any existing model is released through the view model before the mount's children
            // are destroyed and the new model is created.
            if (!string.IsNullOrEmpty(modelGuid))
            {
                DestroyModel();
            }

            CommonUI.CommonUIUtil.DestroyAllChild(_model3DTrans.gameObject);
            Create3DModel(choseGuid,equipCode, _model3DTrans);
            _oldChoseGuid = choseGuid;
            intro3DModelViewModel.SetEnterModelObserve();
            SetModelDefaultView();
        }

        /// <summary>
        /// 销毁3D模型
        /// </summary>
        private void DestroyModel()
        {
            intro3DModelViewModel.DestroyModel();
        }

        /// <summary>
        /// 3D模型重置镜头位置
        /// </summary>
        internal void SetModelDefaultView()
        {
            _modelDrag.SetDefaultView();
        }

        
        /// <summary>
        /// 3D模型拖拽开关
        /// </summary>
        internal void ToggleModelDrag(bool isOn)
        {
            _modelDrag.enabled = isOn;
        }        

        
        internal void OnEnterLocalObservationPart()
        {
            _modelDrag.OnEnterLocalObservationPart();
        }

        internal void OnExitLocalObservationPart()
        {
            _modelDrag.OnExitLocalObservationPart();
        }
         
        internal void SetDefaulViewImmediatly()
        {
            _modelDrag.SetDefaulViewImmediatly();
        }

        /// <summary>
        /// 创建3D模型
        /// </summary>
        private void Create3DModel(string choseGuid,string equipCode, Transform parent)
        {
            var go = intro3DModelViewModel.Create3DModel(choseGuid, equipCode);
            if (go != null)
            {
                go.transform.SetParent(parent, false);
                go.transform.localScale = Vector3.one;

                // The mount is placed 15 units along the model camera's forward axis, plus an
                // offset of x -0.5, y 1; when IsArabic is set, x is mirrored to +0.5.
                var pos = new Vector3(-0.5f, 1, 0);
                if (CommonUI.VLabUIAssit.Instance.IsArabic)
                    pos = new Vector3(0.5f, 1, 0);

                parent.position = intro3DModelViewModel.ModelCam.transform.position + intro3DModelViewModel.ModelCam.transform.forward * 15
                                                                                    + pos;
                // Order matters: slaves are collected before scaling so they get the model's
                // scale, colliders are disabled only after ClamModelScale has measured collider
                // bounds, and the drag receives the model before the delayed steps show it.
                var slaves = GetSlaveTransforms();
                SetModelScaleAndPos(go, slaves);
                CloseLabModelRigidbody(go.transform, slaves);
                _modelDrag.SetModel(go.transform, slaves);
                // Both coroutines wait 0.5 s; until then, SetModelScaleAndPos keeps the model and
                // slaves hidden.
                StartCoroutine(CloseChemistryLabel(go));
                StartCoroutine(SetModelAndSlavesLayer(go.transform, slaves));
            }
        }

        /// <summary>
        /// 获取从体Transform
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.List<Transform> GetSlaveTransforms()
        {
            System.Collections.Generic.List<Transform> slaves = new System.Collections.Generic.List<Transform>();
            foreach (var item in intro3DModelViewModel.ModelDict)
            {
                // Every model in ModelDict except the main one (the entry whose key equals
                // ModelGuid) is treated as a slave.
                if (item.Key == intro3DModelViewModel.ModelGuid) continue;
                slaves.Add(item.Value);
            }
            return slaves;
        }

        /// <summary>
        /// 设置适应的模型大小和方位
        /// </summary>
        /// <param name="go"></param>
        /// <param name="slavesTrans"></param>
        private void SetModelScaleAndPos(GameObject go, System.Collections.Generic.List<Transform> slavesTrans)
        {
            // The model is first enlarged 100 times, then ClamModelScale multiplies that scale by
            // the fit factor.
            go.transform.localScale = go.transform.localScale * 100;
            Bounds tBounds = CommonUI.UIBoundsHelper.GetRenderBounds(go.transform);
            
            ClamModelScale(go);
            go.transform.localRotation = Quaternion.identity;
            if (slavesTrans != null)
            {
                for (int i = 0; i < slavesTrans.Count; i++)
                {
                    // Slaves move to the mount next to the model, copy its final local scale, and
                    // stay hidden until SetModelAndSlavesLayer shows them.
                    slavesTrans[i].SetParent(go.transform.parent, false);
                    slavesTrans[i].localScale = go.transform.localScale;
                    slavesTrans[i].gameObject.SetActive(false);
                }
            }
            go.SetActive(false);
        }

        /// <summary>
        /// 钳制模型大小
        /// </summary>
        /// <param name="go"></param>
        private void ClamModelScale(GameObject go)
        {
            // Measured once. GetWorldCorners fills bottom-left, top-left, top-right and
            // bottom-right, so the height is top-left y minus bottom-left y and the width is the
            // length of the top edge. Later layout changes to Middle are not picked up.
            if (_rectHeightInWorld < 0)
            {
                var corners = new Vector3[4];
                _middleTrans.GetWorldCorners(corners);
                _rectHeightInWorld = corners[1].y - corners[0].y;
                _rectWidthInWorld = Mathf.Abs(corners[2].x - corners[1].x);
                _rectRatio = _rectWidthInWorld / _rectHeightInWorld;
            }

            Bounds tBounds = new Bounds(); //防止以前画过，上面余留数据
            tBounds = CommonUI.UIBoundsHelper.GetColliderBounds(go.transform);

            var modelRatio = tBounds.size.x / tBounds.size.y;
            var scale = 0f;
            // The model is fitted on its limiting side. With an 8x4 area (ratio 2), a 10x2 model
            // (ratio 5) is fitted by width, 8 / 10 = 0.8; a 2x2 model (ratio 1) is fitted by
            // height, 4 / 2 = 2.
            if (modelRatio >= _rectRatio)
            {
                scale = _rectWidthInWorld / tBounds.size.x;
            }
            else
            {
                scale = _rectHeightInWorld / tBounds.size.y;
            }

            //调整模型大小
            go.transform.localScale *= scale;
        }

        /// <summary>
        /// 关闭模型刚体特性
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="slavesTrans"></param>
        private void CloseLabModelRigidbody(Transform trans, System.Collections.Generic.List<Transform> slavesTrans)
        {
            // The root body is fully frozen (no gravity, kinematic, discrete collision).
            // GetComponentsInChildren includes the root, so every body in the model becomes
            // kinematic.
            if (trans.GetComponent<Rigidbody>())
            {
                var rigidbody = trans.GetComponent<Rigidbody>();
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }

            foreach (var eachRigidbody in trans.GetComponentsInChildren<Rigidbody>())
            {
                eachRigidbody.isKinematic = true;
            }
            SetModelColliderTrigger(trans);

            if (slavesTrans != null)
            {
                for (int i = 0; i < slavesTrans.Count; i++)
                {
                    // For slaves, only the slave's own Rigidbody is made kinematic; colliders are
                    // disabled on the slave and on all its descendants.
                    if (slavesTrans[i].GetComponent<Rigidbody>())
                    {
                        slavesTrans[i].GetComponent<Rigidbody>().isKinematic = true;
                    }

                    SetModelColliderTrigger(slavesTrans[i]);
                }
            }
        }

        /// <summary>
        /// 关闭碰撞体触发器合集
        /// </summary>
        /// <param name="trans"></param>
        private void SetModelColliderTrigger(Transform trans)
        {
            var col = trans.GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = false;
            }
            CloseModelColliderRecursion(trans);
        }

        /// <summary>
        /// 递归关闭碰撞体
        /// </summary>
        /// <param name="trans"></param>
        private void CloseModelColliderRecursion(Transform trans)
        {
            // Depth-first walk over all descendants that disables each Collider;
            // SetModelColliderTrigger handles the root's own collider.
            int childLen = trans.childCount;
            if (childLen == 0) return;

            for (int i = 0; i < childLen; i++)
            {
                var childTrans = trans.GetChild(i);
                if (childTrans.GetComponent<Collider>() != null)
                {
                    childTrans.GetComponent<Collider>().enabled = false;
                }
                CloseModelColliderRecursion(childTrans);
            }
        }

        /// <summary>
        /// 关闭模型中化学标签
        /// </summary>
        /// <param name="go"></param>
        private System.Collections.IEnumerator CloseChemistryLabel(GameObject go)
        {
            yield return new WaitForSeconds(0.5f);
            intro3DModelViewModel.CloseChemistryLabel(go);
        }

        /// <summary>
        /// 设置实验室图层
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="slavesTrans"></param>
        private System.Collections.IEnumerator SetModelAndSlavesLayer(Transform trans, System.Collections.Generic.List<Transform> slavesTrans)
        {
            yield return new WaitForSeconds(0.5f);
            // If the model was destroyed during the wait, for example when Show3DLabObject
            // replaced it, the layer and show steps are skipped.
            if (trans == null)
            {
                yield break;
            }
            CommonUI.CommonUIUtil.SetLayer(trans.gameObject, LayerMasker.Model3DLayer);
            if (trans != null)
            {
                CommonUI.CommonUIUtil.SetLayerRecursively(trans.gameObject, LayerMasker.Model3DLayer);
            }
            if (slavesTrans != null)
            {
                for (int i = 0; i < slavesTrans.Count; i++)
                {
                    CommonUI.CommonUIUtil.SetLayerRecursively(slavesTrans[i].gameObject, LayerMasker.Model3DLayer);
                    // Slaves and then the model are shown only after they are on the model layer,
                    // and the model camera and drag are switched on again.
                    slavesTrans[i].gameObject.SetActive(true);
                }
            }
            trans.gameObject.SetActive(true);
            SetCameraActive(true);
            _modelDrag.enabled = true;
        }
    }
}
