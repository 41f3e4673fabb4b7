/*
 * Lets the user rotate and zoom a 3D model shown in a UI panel, using mouse drag and scroll wheel
 * or one-finger drag and two-finger pinch. Nothing happens until SetModel supplies the model
 * transform and while the pointer is not over the panel. Update reads input into axisX, axisY and
 * dz, rotates the model directly, and folds zoom into targetScale. LateUpdate then moves the
 * transform toward targetRot and targetScale, copies the scale to the slave transforms, and
 * reports progress through the label-line and camera-view callbacks one frame later.
 */
using System;
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class LabObj3DModelDrag : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private bool onDrag = false;
        public float speed = 6.0f;
        public float rotateSmoothing = 1.0f;
        public UnityAction<bool> ToggleModelAnimation { get; set; }
        public UnityAction<bool> OnChangeCameraView { get; set; }
        public Action UpdateLinePos { get; set; }
        public Action UpdateLinePosEnd { get; set; }
        /// <summary>
        /// Rotation that LateUpdate eases the model toward; Update overwrites it with the current
        /// rotation after each direct rotate.
        /// </summary>
        Quaternion targetRot = Quaternion.identity;
        private float tempSpeed;

        private float axisX, axisY, dz;

        /// <summary>
        /// Both cameras come from the nearest ThreeDModelPart ancestor and are null when there is
        /// none.
        /// </summary>
        private Camera uiCam => ModelView == null ? null : ModelView.uICam;
        private Camera modelCam => ModelView == null ? null : ModelView.modelCam;
        private bool isZoom = false;
        private float DoubleTouchCurrDis = 0;
        private float DoubleTouchLastDis = 0;
        private Transform modelTransform;
        private Vector3 euler;

        private Quaternion targetOrgRot;
        private Vector3 originScale;
        private Vector3 targetScale;
        private Vector3 maxScale;
        private Vector3 minScale;
        private List<Transform> slaveTrans = new List<Transform>();

        private bool isShowLabel;
        private bool updateEnd;
        private ThreeDModelPart modelView;
        private bool isEnter = false;
        private bool actionInvokeValue;
        //本地观察前部件的状态
        private Vector3 localObScale;
        private Quaternion localObQua;

        /// <summary>
        /// Must be called before any input has effect. Zoom is limited to half and one and a half
        /// times the starting scale, e.g. an origin of (2,2,2) allows (1,1,1) to (3,3,3).
        /// </summary>
        public void SetModel(Transform mainTrans, List<Transform> slaves)
        {
            modelTransform = mainTrans;
            // Assigning a Vector2 to this Vector3 field leaves z at 0.
            euler = new Vector2(modelTransform.localEulerAngles.x, modelTransform.localEulerAngles.y);
            targetOrgRot = modelTransform.localRotation;
            originScale = modelTransform.localScale;
            targetScale = originScale;
            minScale = originScale * 0.5f;
            maxScale = originScale * 1.5f;
            slaveTrans = slaves;
        }


        /// <summary>
        /// Looks up the ancestor component on first use and caches it.
        /// </summary>
        private ThreeDModelPart ModelView => modelView == null ? (modelView = GetComponentInParent<ThreeDModelPart>()) : modelView;

        /// <summary>
        /// Clears rotation input and the inside flag so a re-enabled panel does not keep spinning
        /// or react before the pointer is over it.
        /// </summary>
        private void OnDisable()
        {
            euler = Vector2.zero;
            axisX = 0;
            axisY = 0;
            isEnter = false;
        }

        /// <summary>
        /// A pointer already over the panel when it is enabled counts as inside without waiting for
        /// OnPointerEnter; touch uses the first finger, otherwise the mouse.
        /// </summary>
        private void OnEnable()
        {
            if (Input.touchCount >= 1) //触屏操作
            {
                //触摸的第一根手指在主界面的范围中
                bool enter =
                    RectTransformUtility.RectangleContainsScreenPoint(
                        transform as RectTransform, Input.GetTouch(0).position, uiCam);
                if (enter)
                {
                    isEnter = true;
                }
            }
            else
            {
                bool enter =
                    RectTransformUtility.RectangleContainsScreenPoint(
                        transform as RectTransform, Input.mousePosition, uiCam);
                if (enter)
                {
                    isEnter = true;
                }
            }
        }

        private void OnDestroy()
        {
        }

        public void OnShowModelLabel()
        {
            isShowLabel = true;
        }

        public void OnHideModelLabel()
        {
            isShowLabel = false;
        }
        private void Update()
        {
            if (modelTransform == null||!isEnter)
            {
                return;
            }
            //单指操作
            HandleModelByFinger();
            //鼠标操作
            HandleModelByMouse();
            //缩放模型
            if (!Mathf.Approximately(dz, 0))
            {
                // Only targetScale changes here; the transform is scaled in LateUpdate.
                ZoomModelObj(dz);
            }
            //模型旋转
            if (axisX != 0 || axisY != 0)
            {
                // Turning about the camera's up and right axes in world space makes drag direction
                // follow the screen whatever the model's current orientation.
                modelTransform.Rotate(modelCam.transform.up * axisX * speed, Space.World);
                modelTransform.Rotate(modelCam.transform.right * axisY * speed, Space.World);
                // Syncing the target to the new rotation makes LateUpdate see the rotation as
                // reached, so it does not pull the model back.
                targetRot = modelTransform.localRotation;
                // Label lines are refreshed only while a drag is active.
                if (DragSpeed() > 0)
                {
                    StartCoroutine(SendLabelLineUpdateMsg());
                }
            }
        }

        private void HandleModelByMouse()
        {
            if (Input.touchCount > 0)//触屏时代码分支不走
            {
                return;
            }
            // Holding the left button rotates and ignores the wheel; releasing it stops rotation
            // and lets the wheel drive zoom.
            if (Input.GetMouseButton(0))
            {
                onDrag = true;
                axisX = -Input.GetAxis("Mouse X");
                axisY = Input.GetAxis("Mouse Y");
                dz = 0;
            }
            else
            {
                onDrag = false;
                axisX = 0;
                axisY = 0;
                dz = Input.GetAxis("Mouse ScrollWheel");
            }
        }

        private void HandleModelByFinger()
        {
            if (Input.touchCount <= 0)
            {
                return;
            }

            // A moved single finger rotates: a 30 px horizontal delta gives axisX -3, and with
            // speed 6 that turns the model -18 degrees about the camera's up axis.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                onDrag = true;
                axisX = -Input.GetTouch(0).deltaPosition.x * 0.1f;
                axisY = Input.GetTouch(0).deltaPosition.y * 0.1f;
            }
            else
            {
                onDrag = false;
                axisX = 0;
                axisY = 0;
            }

            //zoom in and zoom out
            if (Input.touchCount > 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    var m_Touch0 = Input.GetTouch(0);
                    var m_Touch1 = Input.GetTouch(1);
                    // The pinch counts only while the first finger is over this object; otherwise
                    // zoom state is reset and this frame stops here.
                    var isInModelRt = UIViewHelper.IsPointerOverTargetUIObject(m_Touch0.position, gameObject, false);
                    if (!isInModelRt)
                    {
                        isZoom = false;
                        dz = 0;
                        return;
                    }
                    DoubleTouchCurrDis = Vector2.Distance(m_Touch0.position, m_Touch1.position);
                    // The first frame of a pinch takes the current distance as its baseline, so dz
                    // is 0 instead of a jump. Afterwards, fingers going from 200 to 250 px apart
                    // give dz 0.5.
                    if (!isZoom)
                    {
                        DoubleTouchLastDis = DoubleTouchCurrDis;
                        isZoom = true;
                    }
                    dz = (DoubleTouchCurrDis - DoubleTouchLastDis) * 0.01f;
                    DoubleTouchLastDis = DoubleTouchCurrDis;
                }
                else
                {
                    isZoom = false;
                    dz = 0;
                }
            }
            else
            {
                isZoom = false;
                dz = 0;
            }
        }

        /// <summary>
        /// 手动拖动模型时调用
        /// </summary>
        /// <param name="open"></param>
        private void InvokeModelDragBegin(bool open)
        {
            // Callbacks fire only when the state changes; since the flag starts false, an end
            // without a begin does nothing. The animation toggle receives the inverse, so it is
            // off while dragging.
            if (actionInvokeValue == open)
            {
                return;
            }
            ToggleModelAnimation?.Invoke(!open);
            actionInvokeValue = open;
        }

        /// <summary>
        /// 缩放模型
        /// </summary>
        /// <param name="value"></param>
        private void ZoomModelObj(float value)
        {
            // Zoom is multiplicative: dz 0.1 turns a scale of 2 into 2.2 before clamping.
            targetScale *= (1 + value);
            targetScale = ClampScale(targetScale);
        }
        /// <summary>
        /// 更新模型旋转和缩放
        /// </summary>
        private void UpdateModelRotAndScale()
        {
            if (!modelTransform) return;
            // A dot product of 1 or -1 means the same rotation, because q and -q describe one
            // orientation.
            var dotValue = Quaternion.Dot(modelTransform.localRotation, targetRot);
            var isLock = Mathf.Approximately(dotValue, 1) || Mathf.Approximately(dotValue, -1);
            if (!isLock)//模型没有旋转到指定的地方
            {
                //将模型进行旋转
                modelTransform.localRotation = Quaternion.Slerp(modelTransform.localRotation, targetRot, rotateSmoothing);
                StartCoroutine(SendLabelLineUpdateMsg());
            }
            // Only the x components are compared. Vector3.Slerp with t of 1 returns targetScale,
            // and the slave transforms get the same scale.
            if (modelTransform.localScale.x.Equals(targetScale.x) == false)
            {
                var curScale = Vector3.Slerp(modelTransform.localScale, targetScale, 1);
                modelTransform.localScale = curScale;
                foreach (var trans in slaveTrans)
                {
                    trans.localScale = curScale;
                }
                StartCoroutine(SendLabelLineUpdateMsg());
            }

            // The end message is queued only once rotation and scale have both settled.
            if (isLock)//模型旋转到指定的地方
            {
                if (modelTransform.localScale.x.Equals(targetScale.x))
                {
                    StartCoroutine(SendLabelLineUpdataEnd());
                }
            }
            // Every frame reports false when the model is at its original rotation and exact
            // original scale, and true otherwise.
            var orgDotValue = Quaternion.Dot(modelTransform.localRotation, targetOrgRot);
            var isOrgView = Mathf.Approximately(orgDotValue, 1) || Mathf.Approximately(orgDotValue, -1);
            if (isOrgView)
            {
                if (modelTransform.localScale.Equals(originScale))
                {
                    OnChangeCameraView?.Invoke(false);
                    return;
                }
            }
            OnChangeCameraView?.Invoke(true);
        }

        private void LateUpdate()
        {
            UpdateModelRotAndScale();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isEnter = true;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            isEnter = false;
        }

        /// <summary>
        /// Builds the target from the original rotation's x and y angles with z zeroed, and
        /// LateUpdate then moves the model back.
        /// </summary>
        public void SetDefaultView()
        {
            euler = new Vector3(targetOrgRot.eulerAngles.x, targetOrgRot.eulerAngles.y, 0);
            targetRot = Quaternion.Euler(euler.x, euler.y, 0);
            targetScale = originScale;
        }

        /// <summary>
        /// Snaps the transform first, then sets the targets to match, so LateUpdate does not move
        /// it afterwards.
        /// </summary>
        public void SetDefaulViewImmediatly()
        {
            modelTransform.localRotation = targetOrgRot;
            modelTransform.localScale = originScale;
            SetDefaultView();
        }

        /// <summary>
        /// 进入本地观察
        /// </summary>
        public void OnEnterLocalObservationPart()
        {
            // Saves the pose before local observation so OnExitLocalObservationPart can return to
            // it.
            localObQua = modelTransform.localRotation;
            localObScale = modelTransform.localScale;
        }
        public void OnExitLocalObservationPart()
        {
            // Only the targets are restored; LateUpdate applies them.
            targetRot = localObQua;
            targetScale = localObScale;
        }

        /// <summary>
        /// Returns speed while dragging and 0 otherwise; Update only tests whether it is above 0.
        /// </summary>
        private float DragSpeed()
        {
            if (onDrag)
                tempSpeed = speed;
            else
                tempSpeed = 0f;
            return tempSpeed;
        }

        private Vector3 ClampScale(Vector3 curScale)
        {
            // Only x is compared, and the whole bound vector is returned when it is out of range.
            if (curScale.x < minScale.x)
            {
                return minScale;
            }
            if (curScale.x > maxScale.x)
            {
                return maxScale;
            }
            return curScale;
        }

        private System.Collections.IEnumerator SendLabelLineUpdateMsg()
        {
            // Yielding a plain value waits one frame, so listeners read the transform after this
            // frame's changes.
            yield return 1;
            if (isShowLabel)
            {
                UpdateLinePos?.Invoke();
                // Clearing the flag lets the next settle send the end message again.
                updateEnd = false;
            }
        }

        private System.Collections.IEnumerator SendLabelLineUpdataEnd()
        {
            yield return 1;
            if (isShowLabel)
            {
                // The end callback fires once per run of updates, not on every settled frame.
                if (updateEnd == false)
                {
                    UpdateLinePosEnd?.Invoke();
                    updateEnd = true;
                }
            }
        }

        /// <summary>
        /// Drag start and end from the event system switch model animation through
        /// InvokeModelDragBegin; rotation itself is read from raw input in Update.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            InvokeModelDragBegin(true);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            InvokeModelDragBegin(false);
        }

        public void OnDrag(PointerEventData eventData)
        {
        }
    }
}
