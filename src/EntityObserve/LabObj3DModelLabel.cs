/*
 * Draws labels for points on 3D models shown in a UI panel, each joined by a LineRenderer to a
 * model child transform found by path. DrawLabel builds or reuses one IntegratedLabelItem per
 * path. ShowLabel hides every item, asks the view model to draw again, and one frame later runs
 * UpdateLinePos and then UpdateLinePosEnd. UpdateLinePos projects each active mount point, sorts
 * items into four quadrants around the first model's position and places labels diagonally out
 * from it. UpdateLinePosEnd then spaces crowded quadrants vertically and pushes overlapping left
 * and right labels apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class LabObj3DModelLabel : EntityObserve_BaseView, IModelLabelView
    {
        /// <summary>
        /// Keyed by mount path alone, not by model id, so a later DrawLabel for the same path on
        /// another model reuses the existing entry. Hidden items stay here; only ClearAllLabelItems
        /// destroys and removes them.
        /// </summary>
        Dictionary<string, IntegratedLabelItem> integratedLabels = new Dictionary<string, IntegratedLabelItem>();

        GameObject labelItemPrefab;
        GameObject linePrefab;
        GameObject lineDot;
        LabObj3DModelDrag modelDrag;
        /// <summary>
        /// Parent of the label template. Every cloned label, line and dot goes under it, and its
        /// rect is the local space used for all label coordinates.
        /// </summary>
        Transform labItemParent;
        /// <summary>
        /// Rect of the drag area; ClamEndposInRect keeps label end positions within half its size
        /// minus fixed margins.
        /// </summary>
        RectTransform showRect;

        /// <summary>
        /// Bundles the label, its leader line and a dot for one mount path. isActive tells
        /// UpdateLinePos whether to reposition the item.
        /// </summary>
        public class IntegratedLabelItem
        {
            public  bool    isActive { get; protected set; }
            public  string  modelId;
            public  string  path;
            public  LineRenderer line;
            public  ThreeDModelLabelItem label;
            public  RectTransform lineDot;

            /// <summary>
            /// New items start active with the dot hidden. No state change in this class ever shows
            /// the dot, though DrawLine and UpdateLinePos still move it.
            /// </summary>
            public IntegratedLabelItem(string id, string p, LineRenderer lineRenderer, ThreeDModelLabelItem item, RectTransform dotRect)
            {
                modelId = id;
                path = p;
                line = lineRenderer;
                label = item;
                lineDot = dotRect;
                isActive = true;

                lineDot.gameObject.SetActive(false);
            }


            /// <summary>
            /// Reshows an existing item and refreshes its text from the given view model instead of
            /// building new objects.
            /// </summary>
            public void ShowLabel(ThreeDModelLabelItemVM vm)
            {
                line.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                lineDot.gameObject.SetActive(false);
                isActive = true;
                label.UpdateLabelData(vm);
            }

            public void HideLabel()
            {
                line.gameObject.SetActive(false);
                label.gameObject.SetActive(false);
                lineDot.gameObject.SetActive(false);
                isActive = false;

            }

            /// <summary>
            /// DestroyImmediate removes the objects at once. The caller must then drop the item
            /// from integratedLabels, as ClearAllLabelItems does.
            /// </summary>
            public void DestroyLabel()
            {
                GameObject.DestroyImmediate(line.gameObject);
                GameObject.DestroyImmediate(label.gameObject);
                GameObject.DestroyImmediate(lineDot.gameObject);
            }
        }


        bool                    isNew;
        /// <summary>
        /// True between UpdateLinePos and UpdateLinePosEnd. UpdateLablesPosWhichIntersected stops
        /// its loop when it finds this set.
        /// </summary>
        bool                    isLabelUpdate;

        /// <summary>
        /// Applied as an offset on each axis, so a label starts about 170 units diagonally from its
        /// mount point before clamping.
        /// </summary>
        float                  lineLength = 120f;
        /// <summary>
        /// Quadrants around the first model's projected position: One is right-up, Two left-up,
        /// Three left-down, Four right-down. With None the end position gets no offset.
        /// </summary>
        public enum LabelQuadrant
        {
            None = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4
        }

        /// <summary>
        /// 象限字典容器    label 根据起始位置分类到四个象限中
        /// 进入象限后的排序处理
        /// </summary>
        Dictionary<LabelQuadrant, List<IntegratedLabelItem>> dicLabelItemsInQuadrant = new Dictionary<LabelQuadrant, List<IntegratedLabelItem>>();

        private CommonUI.LabObj3DModelLabelVM modelLabelVM
        {
            get => _viewModel as CommonUI.LabObj3DModelLabelVM;
        }

        public Action<ThreeDModelLabelItemVM> OnLabelItemClick { get; set; }

        /// <summary>
        /// Order matters here. Old items are destroyed before the templates are looked up, and the
        /// final HideLabels needs modelDrag, which is only found here. On the first call modelDrag
        /// is still null, so ClearAllLabelItems skips the drag notification.
        /// </summary>
        public override void InitUI()
        {
            ClearAllLabelItems();

            labelItemPrefab = transform.Find("Middle/3DModelLabel").gameObject;
            linePrefab      = transform.Find("Middle/Line").gameObject;
            lineDot         = transform.Find("Middle/LineDot").gameObject;
            modelDrag       = GetComponentInChildren<LabObj3DModelDrag>();

            // Clones become siblings of the templates, so they share the templates' coordinate
            // space.
            labItemParent   = labelItemPrefab.transform.parent;
            showRect        = modelDrag.GetComponent<RectTransform>();

            isNew = true;
            InitLabelItemsInQuadrantDict();

            HideLabels();
        }



        /// <summary>
        /// Every refresh throws away all items; labels come back only through later DrawLabel
        /// calls.
        /// </summary>
        public override void UpdateUI()
        {
            ClearAllLabelItems();
        }


        /// <summary>
        /// The dictionary is cleared before Add because Dictionary.Add throws on a key that is
        /// already present, which a second InitUI would otherwise hit.
        /// </summary>
        void InitLabelItemsInQuadrantDict()
        {
            dicLabelItemsInQuadrant.Clear();
            dicLabelItemsInQuadrant.Add(LabelQuadrant.One, new List<IntegratedLabelItem>());
            dicLabelItemsInQuadrant.Add(LabelQuadrant.Two, new List<IntegratedLabelItem>());
            dicLabelItemsInQuadrant.Add(LabelQuadrant.Three, new List<IntegratedLabelItem>());
            dicLabelItemsInQuadrant.Add(LabelQuadrant.Four, new List<IntegratedLabelItem>());
        }


        private void TextShowOrHideCallBack(string t_sMsg, object t_oObject)
        {
            //update line right now
            if (gameObject.activeSelf)
            {
                StartCoroutine(DelayUpdateLinePos());
            }
        }

        IEnumerator DelayUpdateLinePos()
        {
            // Yielding a plain number waits one frame before the lines and label positions are
            // recomputed.
            yield return 2;
            UpdateLinePos();
            UpdateLinePosEnd();
        }


        #region Interface Implement


        public void ClearAllLabelItems()
        {
            // modelDrag is null until InitUI has found it.
            if (modelDrag != null)
            {
                modelDrag.OnHideModelLabel();
            }

            foreach (var lb in integratedLabels)
            {
                lb.Value.DestroyLabel();
            }

            integratedLabels.Clear();
        }

        /// <summary>
        /// Every existing item is hidden first. Any item that is not shown again through DrawLabel
        /// during DrawLabels stays hidden, and UpdateLinePos skips it.
        /// </summary>
        public void ShowLabel()
        {
            Debug.Log("****** show model label******");
            modelDrag.OnShowModelLabel();

            foreach (var kv in integratedLabels)
            {
                kv.Value.HideLabel();
            }
            modelLabelVM.DrawLabels();
            StartCoroutine(DelayUpdateLinePos());
        }

        public void  DrawLabel(string guid, ThreeDModelLabelItemVM itemVm)
        {
            LabelQuadrant   quadrant   = (LabelQuadrant)itemVm.Quadrant;
            string          path       = itemVm.Path;
            string          showName   = itemVm.DisplayName;

            // An existing path is only reshown with new data. Its position is not set here but by
            // the next UpdateLinePos.
            if (integratedLabels.ContainsKey(path))
            {
                integratedLabels[path].ShowLabel(itemVm);
                return;
            }

            //draw label
            var itemLabel   = InitLabel(itemVm);
            var itemLine    = InitLine();
            var itemDot     = InitLineDot();

            // If the mount point is missing, labelPos stays zero, yet the label is still created
            // and stored.
            Vector2 labelPos;
            DrawLine(guid, itemLine, path, itemDot, out labelPos);
            itemLabel.SetPos(labelPos, quadrant);

            IntegratedLabelItem item = new IntegratedLabelItem(guid, path, itemLine, itemLabel, itemDot);
            integratedLabels.Add(item.path, item);
        }

        /// <summary>
        /// Hides without destroying, so a later ShowLabel can reuse the same objects.
        /// </summary>
        public void HideLabels()
        {
            modelDrag.OnHideModelLabel();

            foreach (var kv in integratedLabels)
            {
                kv.Value.HideLabel();
            }
        }
        #endregion


        #region private function

        private void OnDestroy()
        {
            ClearAllLabelItems();
            StopAllCoroutines();
        }

        /// <summary>
        /// The line has two points: 0 at the mount point and 1 at the label end, both in the line's
        /// local space. It is half-transparent white and 0.02 units wide.
        /// </summary>
        LineRenderer InitLine()
        {
            GameObject line = Instantiate(linePrefab);
            line.layer = LayerMask.NameToLayer("Model3D");
            line.transform.SetParent(labItemParent, false);
            line.SetActive(true);
            LineRenderer lr = line.GetComponent<LineRenderer>();
            lr.positionCount = 2;
            lr.startWidth = 0.02f;
            lr.endWidth = 0.02f;
            lr.startColor = new Color(1, 1, 1, 0.5f);
            lr.endColor = new Color(1, 1, 1, 0.5f);

            return lr;
        }

        RectTransform InitLineDot()
        {
            GameObject lineHot = Instantiate(lineDot);
            lineHot.transform.SetParent(labItemParent, false);
            lineHot.SetActive(true);
            return lineHot.GetComponent<RectTransform>();
        }

        ThreeDModelLabelItem InitLabel(ThreeDModelLabelItemVM vm)
        {
            GameObject item = Instantiate(labelItemPrefab);
            item.transform.SetParent(labItemParent, false);
            item.SetActive(true);

            // Each clone gets its own ThreeDModelLabelItem. Clicks pass through OnClickLabelItem
            // to OnLabelItemClick, and nothing happens if that is null.
            ThreeDModelLabelItem itemView = item.AddComponent<ThreeDModelLabelItem>();
            itemView.Init(vm, OnClickLabelItem);
            return itemView;
        }

        void OnClickLabelItem(ThreeDModelLabelItemVM vm)
        {
            OnLabelItemClick?.Invoke(vm);
        }

        /// <summary>
        /// Sets both line ends for a new item and returns, through endPos, the label position in
        /// labItemParent's local space. guid must be a key of DictModels. A missing mount point
        /// logs an error, leaves the line untouched and returns false with endPos at zero.
        /// </summary>
        bool DrawLine(string guid, LineRenderer line, string path, RectTransform lineDot, out Vector2 endPos)
        {
            var modelTrans = modelLabelVM.DictModels[guid];

            Transform mountPoint = modelTrans.Find(path);

            if (mountPoint == null)
            {
                Debug.LogErrorFormat("*** mountPoint == null **** {0}", path);
                endPos = Vector2.zero;
                return false;
            }


            var centerPos = mountPoint.transform.position;
            // The mount point is projected with the model camera. That screen point is then
            // converted into labItemParent coordinates with the UI camera, so it can be compared
            // with label positions.
            Vector2 screenPoint = modelLabelVM.ModelCam.WorldToScreenPoint(centerPos);
            Vector2 anchorPos = Vector2.zero;

            RectTransformUtility.ScreenPointToLocalPointInRectangle((labItemParent) as RectTransform, screenPoint,
                modelLabelVM.UICam, out anchorPos);

            // The start is the mount point itself, moved into the line's local space.
            Vector3 start = line.transform.InverseTransformPoint(centerPos);
            line.SetPosition(0, start);

            LabelQuadrant quadrant = CaculateStartPosQuadrant(anchorPos);

            endPos = CaculateLineEndPos(anchorPos, quadrant);

            // For active items, this point 1 is replaced when UpdateLinePos next calls
            // SetLineEndPosition.
            var worldEndpos        = modelLabelVM.ModelCam.ScreenToWorldPoint(endPos);
            var inverseEnvPos      = line.transform.InverseTransformPoint(worldEndpos);
            line.SetPosition(1, inverseEnvPos);

            // The dot sits at the projected mount point.
            lineDot.anchoredPosition = anchorPos;

            return true;
        }

        /// <summary>
        /// Moves the start lineLength out on each axis in the quadrant's diagonal direction, then
        /// clamps. Example: start (50, 30) in quadrant Two gives (-70, 150). With None the offset
        /// stays zero and only clamping applies.
        /// </summary>
        Vector2 CaculateLineEndPos(Vector2 startPos, LabelQuadrant q)
        {
            Vector2 endPos = Vector2.zero;
            switch (q)
            {
                case LabelQuadrant.One:
                    endPos = Vector2.one * lineLength;
                    break;

                case LabelQuadrant.Two:
                    endPos = new Vector2(-1, 1) * lineLength;
                    break;

                case LabelQuadrant.Three:
                    endPos = new Vector2(-1, -1) * lineLength;
                    break;

                case LabelQuadrant.Four:
                    endPos = new Vector2(1, -1) * lineLength;
                    break;
                default:
                    break;
            }
            endPos += startPos;

     

            endPos = ClamEndposInRect(showRect, endPos);

            return endPos;
        }

        /// <summary>
        /// 更新连线
        /// </summary>
        public void UpdateLinePos()
        {
            // Quadrant lists are rebuilt on every pass, so UpdateLinePosEnd sees only this pass's
            // active items.
            ClearListInQuadrant();

            isLabelUpdate = true;

            foreach (var kvp in integratedLabels)
            {
                if(kvp.Value.isActive)
                {
                    // Projects the same way as DrawLine, but the line end is set after the label
                    // is placed, from the label's actual transform position.
                    var trans = modelLabelVM.DictModels[kvp.Value.modelId].Find(kvp.Value.path);
                    if (trans == null)
                    {
                        Debug.LogErrorFormat("*** mountPoint == null **** {0}", kvp.Value.path);
                        continue;
                    }

                    var centerPos = trans.transform.position;
                    Vector2 screenPoint = modelLabelVM.ModelCam.WorldToScreenPoint(centerPos);
                    Vector2 anchorPos = Vector2.zero;

                    RectTransformUtility.ScreenPointToLocalPointInRectangle((labItemParent) as RectTransform, screenPoint, modelLabelVM.UICam, out anchorPos);

                    Vector3 start = kvp.Value.line.transform.InverseTransformPoint(centerPos);
                    kvp.Value.line.SetPosition(0, start);
                    kvp.Value.lineDot.anchoredPosition = anchorPos;

                    LabelQuadrant quadrant = CaculateStartPosQuadrant(anchorPos);

                    // Items with quadrant None are still positioned but take no part in the
                    // spacing and overlap passes.
                    if (quadrant != LabelQuadrant.None)
                    {
                        dicLabelItemsInQuadrant[quadrant].Add(kvp.Value);
                    }

                    Vector2 endPos = CaculateLineEndPos(anchorPos, quadrant);
                    kvp.Value.label.SetPos(endPos, quadrant);


                    // The line ends wherever the label actually landed after SetPos.
                    SetLineEndPosition(kvp.Value.line, kvp.Value.label.transform.position);
                }
            }


        }

        /// <summary>
        /// Maps a point seen by the UI camera to the model-camera world point at the same place on
        /// screen: world to screen to viewport with the UI camera, then viewport to world with the
        /// model camera. z is forced back to labelPos.z before the point is moved into the line's
        /// local space.
        /// </summary>
        void SetLineEndPosition(LineRenderer line,Vector3 labelPos)
        {
            var screenPos = modelLabelVM.UICam.WorldToScreenPoint(labelPos);

            var uiCam2mdCam = modelLabelVM.UICam.ScreenToViewportPoint(screenPos);

            Vector3 worldPos = modelLabelVM.ModelCam.ViewportToWorldPoint(uiCam2mdCam);

            worldPos = new Vector3(worldPos.x, worldPos.y, labelPos.z);


            var inverseWorldPos = line.transform.InverseTransformPoint(worldPos);
            line.SetPosition(1, inverseWorldPos);
        }

        void ClearListInQuadrant()
        {
            foreach (var kv in dicLabelItemsInQuadrant)
            {
                kv.Value.Clear();
            }
        }

        /// <summary>
        /// Must run after UpdateLinePos, which fills the quadrant lists. It first spaces labels
        /// vertically inside each quadrant, then pushes quadrant One labels sideways away from Two,
        /// and Four away from Three.
        /// </summary>
        public void UpdateLinePosEnd()
        {
            isLabelUpdate = false;

            foreach (var kv in dicLabelItemsInQuadrant)
            {
                var itemsInQuadrant = kv.Value;
                // Quadrants with a single item or more than eight items keep the positions
                // UpdateLinePos gave them.
                if (itemsInQuadrant.Count <= 8 && itemsInQuadrant.Count > 1)
                {
                    // 当标签个数为2到8个时，标签在象限空间内以中间标签为基准等距布局

                    // 先按标签线末端y轴坐标升序排列
                    itemsInQuadrant.Sort((a, b) =>
                    {
                        Vector3 posA = a.line.GetPosition(1);
                        Vector3 posB = b.line.GetPosition(1);
                        return posA.y.CompareTo(posB.y);
                    });

                    // With five items middleItem is 2. Items 0 and 1 go 120 and 60 below the
                    // middle label, items 3 and 4 go 60 and 120 above it, and each keeps its own
                    // x. The middle label does not move.
                    int middleItem = itemsInQuadrant.Count / 2;

                    for (int i = 0; i < middleItem; i++)
                    {
                        Vector2 posOri = new Vector2(itemsInQuadrant[i].label.ArchorPos.x, itemsInQuadrant[middleItem].label.ArchorPos.y - (middleItem - i) * 60);

                        itemsInQuadrant[i].label.SetPos(posOri, LabelQuadrant.None);
                        SetLineEndPosition(itemsInQuadrant[i].line, itemsInQuadrant[i].label.transform.position);
                    }

                    for (int i = middleItem + 1; i < itemsInQuadrant.Count; i++)
                    {
                        Vector2 posOri = new Vector2(itemsInQuadrant[i].label.ArchorPos.x, itemsInQuadrant[middleItem].label.ArchorPos.y + (i - middleItem) * 60);

                        itemsInQuadrant[i].label.SetPos(posOri, LabelQuadrant.None);
                        SetLineEndPosition(itemsInQuadrant[i].line, itemsInQuadrant[i].label.transform.position);
                    }
                }
            }

            // Every One label is checked against every Two label. A label can be moved by several
            // pairs, and earlier pairs are not checked again after later moves.
            for (int i = 0; i < dicLabelItemsInQuadrant[LabelQuadrant.One].Count; i++)
            {
                for (int j = 0; j < dicLabelItemsInQuadrant[LabelQuadrant.Two].Count; j++)
                {
                    IntegratedLabelItem labelA = dicLabelItemsInQuadrant[LabelQuadrant.One][i];
                    IntegratedLabelItem labelB = dicLabelItemsInQuadrant[LabelQuadrant.Two][j];

                    //检查是否相交
                    RepositionLabelItemsInAxis_X(labelA, labelB);
                }
            }

            for (int i = 0; i < dicLabelItemsInQuadrant[LabelQuadrant.Four].Count; i++)
            {
                for (int j = 0; j < dicLabelItemsInQuadrant[LabelQuadrant.Three].Count; j++)
                {
                    IntegratedLabelItem labelA = dicLabelItemsInQuadrant[LabelQuadrant.Four][i];
                    IntegratedLabelItem labelB = dicLabelItemsInQuadrant[LabelQuadrant.Three][j];
                    //检查是否相交
                    RepositionLabelItemsInAxis_X(labelA, labelB);
                }
            }
        }

        /// <summary>
        /// A always moves right and B left, each by half the overlap, so their centre distance
        /// becomes exactly half the summed widths. Example: x values 100 and 40 with widths 80 and
        /// 60 give distance 60 and overlap 10, so A moves to 105 and B to 35. The strict less-than
        /// in CheckTwoLabelsIsIntersected then counts them as apart.
        /// </summary>
        void RepositionLabelItemsInAxis_X(IntegratedLabelItem labelA, IntegratedLabelItem labelB)
        {
            if (CheckTwoLabelsIsIntersected(labelA, labelB))
            {
                //两个文本重合时，两个文本沿横轴分开
                float dis = Mathf.Abs(labelA.label.ArchorPos.x - labelB.label.ArchorPos.x);
                float h = (labelA.label.Width + labelB.label.Width) * 0.5f - dis;

                Vector2 posA = new Vector2(labelA.label.ArchorPos.x + h * 0.5f, labelA.label.ArchorPos.y);
                labelA.label.SetPos(posA, LabelQuadrant.None);
                SetLineEndPosition(labelA.line, labelA.label.transform.position);

                Vector2 posB = new Vector2(labelB.label.ArchorPos.x - h * 0.5f, labelB.label.ArchorPos.y);
                labelB.label.SetPos(posB, LabelQuadrant.None);
                SetLineEndPosition(labelB.line, labelB.label.transform.position);
            }
        }

        /// <summary>
        /// Nudges both line ends and labels 5 units apart vertically every 0.2 seconds until they
        /// no longer overlap. It stops early if isLabelUpdate is set when it checks.
        /// </summary>
        IEnumerator UpdateLablesPosWhichIntersected(IntegratedLabelItem labelA, IntegratedLabelItem labelB)
        {
            while (CheckTwoLabelsIsIntersected(labelA, labelB))
            {
                if (isLabelUpdate)
                {
                    Debug.Log("**** UpdateLablesPosWhichIntersected *** break ***");
                    yield break;
                }

                Vector2 posA = labelA.line.GetPosition(1);
                Vector2 posB = labelB.line.GetPosition(1);

                // The higher end moves up and the lower one moves down; on a tie A moves up.
                if (posA.y >= posB.y)
                {
                    posA += new Vector2(0, 5);
                    posB -= new Vector2(0, 5);
                }
                else
                {
                    posA -= new Vector2(0, 5);
                    posB += new Vector2(0, 5);
                }

                labelA.line.SetPosition(1, posA);
                labelA.label.SetPos(posA, LabelQuadrant.None);

                labelB.line.SetPosition(1, posB);
                labelB.label.SetPos(posB, LabelQuadrant.None);

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// 检查两个标签是否重合
        /// </summary>
        /// <param name="labelA">文本A</param>
        /// <param name="labelB">文本B</param>
        /// <returns>是否重合</returns>
        bool CheckTwoLabelsIsIntersected(IntegratedLabelItem labelA, IntegratedLabelItem labelB)
        {
            // 判断是否在同一条轴线上
            if (Mathf.Abs(labelA.label.ArchorPos.y - labelB.label.ArchorPos.y) > 40)
            {
                return false;
            }

            //检查是否相交
            float dis = Mathf.Abs(labelA.label.ArchorPos.x - labelB.label.ArchorPos.x);
            // Overlap means the centres are closer than half the summed widths, so a distance
            // exactly equal counts as apart. Labels more than 40 apart vertically never count as
            // overlapping, whatever their x.
            float lens = (labelA.label.Width + labelB.label.Width) * 0.5f;

            if (dis < lens)
            {
                Debug.Log(" labelA and label B is intersect !!!!! ");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Limits y to half the rect height minus 30 and x to half the width minus 90, keeping the
        /// sign. Example: with an 800 by 600 rect, (400, -350) becomes (310, -270).
        /// </summary>
        Vector2 ClamEndposInRect(RectTransform rect, Vector2 endPos)
        {
            // y轴上限制
            float hight = rect.rect.height * 0.5f - 30;

            Vector2 posY = endPos;
            if (Mathf.Abs(endPos.y) > hight)
            {
                posY = endPos.y >= 0 ? new Vector2(endPos.x, hight) : new Vector2(endPos.x, -hight);
            }

            // x轴上限制
            float width = rect.rect.width * 0.5f - 90;

            Vector2 posX = posY;
            if (Mathf.Abs(endPos.x) > width)
            {
                posX = endPos.x >= 0 ? new Vector2(width, posY.y) : new Vector2(-width, posY.y);
            }

            return posX;
        }

        Image _img = null;
        /// <summary>
        /// Created on first read as a 10 by 10 Image named centerPos under labItemParent.
        /// </summary>
        Image img
        {
            get
            {
                if (_img == null)
                {
                    var go = new GameObject();
                    go.name = "centerPos";
                    go.transform.SetParent(labItemParent, true);
                    _img = go.AddComponent<Image>();
                    _img.rectTransform.sizeDelta = new Vector2(10, 10);
                }
                return _img;
            }
        }

        /// <summary>
        /// Compares the start point with the first model given by DictModels' enumerator, projected
        /// into labItemParent space, so DictModels must hold at least one model. A point on the
        /// centre's x counts as right (One or Four), and one on its y counts as up (One or Two).
        /// </summary>
        LabelQuadrant CaculateStartPosQuadrant(Vector2 startPos)
        {

            var vmenum = modelLabelVM.DictModels.GetEnumerator();
            vmenum.MoveNext();

            Vector3 centerWorldPos = CaculateTransformCenterPos(vmenum.Current.Value);
            Vector2 screenPoint = modelLabelVM.ModelCam.WorldToScreenPoint(centerWorldPos);
            Vector2 anchorPos = Vector2.zero;

            RectTransformUtility.ScreenPointToLocalPointInRectangle((labItemParent) as RectTransform, screenPoint, modelLabelVM.UICam, out anchorPos);


            LabelQuadrant q = LabelQuadrant.None;
            if (startPos.x >= anchorPos.x && startPos.y >= anchorPos.y)
            {
                q = LabelQuadrant.One;
            }
            else if (startPos.x < anchorPos.x && startPos.y >= anchorPos.y)
            {
                q = LabelQuadrant.Two;
            }
            else if (startPos.x < anchorPos.x && startPos.y < anchorPos.y)
            {
                q = LabelQuadrant.Three;
            }
            else if (startPos.x >= anchorPos.x && startPos.y < anchorPos.y)
            {
                q = LabelQuadrant.Four;
            }

            return q;
        }

        Vector3 CaculateTransformCenterPos(Transform targetTrans)
        {
            return targetTrans.position;
        }

        #endregion



    }
}
