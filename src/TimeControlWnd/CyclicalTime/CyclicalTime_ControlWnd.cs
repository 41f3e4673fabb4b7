/*
 * Drives a cyclical time-control window: a title with a speed arrow, a progress bar with
 * watch-point markers and an end marker, and one button. The button toggles between running at the
 * view model's speed and running at normal speed. InitData sets the end time and the Invalid
 * state, InitUI lays out markers from the watch points, and InitFinish enters the first running
 * state. From then on, OnFixedUpdateState, called from outside, recomputes elapsed lab time from
 * Time.time, halts acceleration at watch points and switches to End once the end time is reached.
 * Every state change sets the button label and visuals from one shared key table.
 */
using System;
using System.Collections.Generic;
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using RalvoRo.VLabPlayerViewPad.Common.StateChange;
using UnityEngine;
using UnityEngine.UI;
using VLabUIFrame.DataBinding.Binding;

namespace RalvoRo.VLabPlayerViewPad.TimeControlWnd.CyclicalTime
{
    public class CyclicalTime_ControlWnd : CommonUIView, ICyclicalTimeControlWndView
    {
        /// <summary>
        /// Invalid means not yet started. SpeedUp and SpeedDown run at the view model's speed
        /// (above or below 1), Stop runs at normal speed, and End is final.
        /// </summary>
        private enum CtrlState
        {
            Invalid,
            SpeedUp,
            SpeedDown,
            Stop,
            End
        }

        [SerializeField]
        private Sprite m_speedUpSprite;

        [SerializeField]
        private Sprite m_speedDownSprite;

        /// <summary>
        /// Bar layout in UI units. The bar is 650 long from zero to the end time, and a tail of 50
        /// sits beyond it. Each marker is 16 wide, and the title shifts by 29 when the arrow shows.
        /// </summary>
        private int m_totalLength = 650;

        private int m_tailLength = 50;

        private int m_pointLength = 16;

        private int m_titleOffset = 29;

        /// <summary>
        /// When set, marker positions are negated, mirroring the bar.
        /// </summary>
        private bool m_reversePos;

        private Text m_txtTitle;

        private Button m_btnStart;

        private Animator m_btnStartAnim;

        private Text m_btnStartText;

        private UIState_Change m_btnState;

        private ControlPoint m_endPoint;

        private Image m_progressBar;

        private Image m_speedImg;

        private Animator m_speedImgAnim;

        private List<ControlPoint> m_points = new List<ControlPoint>();

        /// <summary>
        /// Maps button state keys to localisation IDs; the same keys are the state names passed to
        /// UIState_Change.
        /// </summary>
        private Dictionary<string, string> _buttonLanague = new Dictionary<string, string>
        {
            { "SpeedUp", "Multi_CU_TimeControl_SpeedUp" },
            { "SpeedDown", "Multi_CU_TimeControl_SpeedDown" },
            { "StopUp", "Multi_CU_TimeControl_StopUp" },
            { "StopDown", "Multi_CU_TimeControl_StopDown" },
            { "End", "Multi_CU_TimeControl_End" },
        };

        private CtrlState m_ctrlState;

        /// <summary>
        /// Time.time at which the current segment began. A value of 0 means no segment is open yet.
        /// </summary>
        private float m_startTime;

        /// <summary>
        /// Lab time accumulated over closed segments, already scaled by speed where the segment was
        /// running.
        /// </summary>
        private float m_passdTime;

        private float m_totalTime;

        private float m_endTime;

        /// <summary>
        /// Filled only through AddWatchPoint; markers in m_points are matched to these entries by
        /// index.
        /// </summary>
        private List<WatchPoint> m_watchPoints = new List<WatchPoint>();

        /// <summary>
        /// Watch point most recently reached. It is reported as exited when the window is finished
        /// through the button.
        /// </summary>
        private WatchPoint m_curWatchPoint;

        private CyclicalTimeControlViewModel m_viewModel;

        /// <summary>
        /// Creates the view model with this view, makes it the binding data context, and keeps a
        /// typed reference in m_viewModel alongside the base viewModel.
        /// </summary>
        protected override void BindViewModel()
        {
            CyclicalTimeControlViewModel cyclicalTimeControlViewModel = new CyclicalTimeControlViewModel(this);
            this.BindingContext().DataContext = cyclicalTimeControlViewModel;
            m_viewModel = cyclicalTimeControlViewModel;
            base.viewModel = cyclicalTimeControlViewModel;
            this.CreateBindingSet<CyclicalTime_ControlWnd, CyclicalTimeControlViewModel>(cyclicalTimeControlViewModel).Build();
        }

        protected override void InitWnd()
        {
            base.InitWnd();
            InitUIs();
            RegisterEvents();
        }

        /// <summary>
        /// Only one Point exists under the bar at first; it becomes the template that AddPoint
        /// clones. ControlPoint components are added here at runtime.
        /// </summary>
        private void InitUIs()
        {
            string mainBGPath = "MainBG";
            m_txtTitle = base.transform.Find(mainBGPath + "/Title").GetComponent<Text>();
            m_speedImg = base.transform.Find(mainBGPath + "/Title/Arrow").GetComponent<Image>();
            m_speedImgAnim = base.transform.Find(mainBGPath + "/Title/Arrow").GetComponent<Animator>();
            string progressPath = mainBGPath + "/Progress";
            Transform btnStartTransform = base.transform.Find(progressPath + "/Button");
            m_btnStart = btnStartTransform.GetComponent<Button>();
            m_btnStartAnim = btnStartTransform.GetComponent<Animator>();
            m_btnStartText = btnStartTransform.Find("Text").GetComponent<Text>();
            m_btnState = base.transform.Find(progressPath + "/ButtonState").GetComponent<UIState_Change>();
            string barPath = progressPath + "/Bar";
            m_progressBar = base.transform.Find(barPath + "/Bar_BG/Bar_FG").GetComponent<Image>();
            m_endPoint = base.transform.Find(barPath + "/EndPoint").gameObject.AddComponent<ControlPoint>();
            m_points.Add(base.transform.Find(barPath + "/Point").gameObject.AddComponent<ControlPoint>());
        }

        /// <summary>
        /// Removes the handlers added in RegisterEvents before the base close and the view model's
        /// own close.
        /// </summary>
        protected override void OnClose()
        {
            UnRegisterEvents();
            base.OnClose();
            m_viewModel.OnClose();
        }

        /// <summary>
        /// True only in SpeedUp, SpeedDown or Stop, that is, after the first state change and
        /// before End.
        /// </summary>
        public bool CanResetTimeControl()
        {
            if (m_ctrlState != CtrlState.Invalid)
            {
                return m_ctrlState != CtrlState.End;
            }
            return false;
        }

        protected override void Setlanguage()
        {
            base.Setlanguage();
            // Before the first state change the button has no label yet, so nothing is
            // relocalised. Afterwards the current state key is reapplied so the label switches
            // language.
            if (m_ctrlState != CtrlState.Invalid)
            {
                for (int i = 0; i < m_points.Count; i++)
                {
                    m_points[i].SetLanguage();
                }
                m_endPoint.SetLanguage();
                ChangeButtonState(m_btnState.StateKey);
            }
        }

        private void RegisterEvents()
        {
            m_btnStart.onClick.AddListener(OnClickButton);
            // Opening or refreshing a lab closes this window.
            m_viewModel.RegisterMessageUI("Editor_OpenLoadLabFile", OnOpenNewLab);
            m_viewModel.RegisterMessageUI("Editor_NewLabUpdate", OnOpenNewLab);
            m_viewModel.AddListenOnExitPeriodTime(OnExitPeriodTime);
        }

        private void OnOpenNewLab(string str, object obj)
        {
            m_viewModel.CloseWnd();
        }

        private void UnRegisterEvents()
        {
            m_btnStart.onClick.RemoveListener(OnClickButton);
            m_viewModel.UnRegisterMessageUI("Editor_OpenLoadLabFile", OnOpenNewLab);
            m_viewModel.UnRegisterMessageUI("Editor_NewLabUpdate", OnOpenNewLab);
            m_viewModel.RemoveListenOnExitPeriodTime(OnExitPeriodTime);
        }

        public void ResetTimeControl()
        {
            if (m_ctrlState != CtrlState.Invalid && m_ctrlState != CtrlState.End)
            {
                SetCtrlState(CtrlState.End);
            }
        }

        /// <summary>
        /// realTime becomes the time the bar's end represents. Resetting m_startTime to 0 keeps the
        /// first Start or Stop from adding any elapsed time.
        /// </summary>
        public void InitData(float realTime)
        {
            m_startTime = 0f;
            m_passdTime = 0f;
            m_endTime = realTime;
            m_ctrlState = CtrlState.Invalid;
        }

        /// <summary>
        /// Depends on m_endTime from InitData, because marker positions and the bar fill divide by
        /// it. UpdateTime(0) then shows an empty bar.
        /// </summary>
        public void InitUI(string name)
        {
            m_txtTitle.text = name;
            InitSpeedImg();
            InitWatchPoints();
            UpdateTime(0f);
        }

        private void InitSpeedImg()
        {
            if (IsSpeedUp())
            {
                m_speedImg.sprite = m_speedUpSprite;
            }
            else
            {
                m_speedImg.sprite = m_speedDownSprite;
            }
            StopSpeedImgAnim();
        }

        /// <summary>
        /// Trigger type 0 starts at the view model's speed; any other value starts at normal speed.
        /// One immediate update then draws the bar.
        /// </summary>
        public void InitFinish(int triggerType)
        {
            if (triggerType == 0)
            {
                OnClickStart();
            }
            else
            {
                OnClickStop();
            }
            OnFixedUpdateState();
        }

        /// <summary>
        /// Setting the current state again does nothing.
        /// </summary>
        private void SetCtrlState(CtrlState state)
        {
            Debug.LogFormat("[TimeControl][CyclicalTimeControlWnd] SetCtrlState {0}", state);
            if (m_ctrlState == state)
            {
                return;
            }
            // Read before the state is overwritten. End closes a scaled segment only when the old
            // state was not Stop.
            bool needStop = m_ctrlState != CtrlState.Stop;
            m_ctrlState = state;
            switch (state)
            {
                case CtrlState.SpeedUp:
                case CtrlState.SpeedDown:
                    StartTimeControl();
                    break;
                case CtrlState.Stop:
                    StopTimeControl();
                    break;
                case CtrlState.End:
                    TimeControlEnd(needStop);
                    break;
                // Invalid has no action.
                default:
                    return;
            }
        }

        /// <summary>
        /// Closes the preceding normal-speed segment without scaling. Example: stopped at t=10 with
        /// m_passdTime 4, then started at t=15; m_passdTime becomes 9 and m_startTime 15. The
        /// button then offers stopping in the current direction.
        /// </summary>
        private void StartTimeControl()
        {
            float curTime = GetCurTime();
            if (!Mathf.Approximately(m_startTime, 0f))
            {
                m_passdTime += curTime - m_startTime;
            }
            m_startTime = curTime;
            m_viewModel.SetSpeedRate(m_viewModel.GetSpeed());
            if (m_ctrlState == CtrlState.SpeedUp)
            {
                ChangeButtonState("StopUp");
            }
            else
            {
                ChangeButtonState("StopDown");
            }
            StopButtonAnim();
            PlaySpeedImgAnim();
        }

        /// <summary>
        /// Closes the running segment scaled by speed. Running from t=15 to t=20 at speed 2 adds
        /// 10. The rate then returns to 1, and the button offers resuming in the direction the
        /// speed implies.
        /// </summary>
        private void StopTimeControl()
        {
            float curTime = GetCurTime();
            if (!Mathf.Approximately(m_startTime, 0f))
            {
                float elapsed = curTime - m_startTime;
                elapsed *= m_viewModel.GetSpeed();
                m_passdTime += elapsed;
            }
            m_startTime = curTime;
            m_viewModel.SetSpeedRate(1f);
            ChangeButtonState(IsSpeedUp() ? "SpeedUp" : "SpeedDown");
            StopButtonAnim();
            StopSpeedImgAnim();
        }

        private void TimeControlEnd(bool needStop)
        {
            // Closing an open scaled segment first completes m_passdTime before the end is
            // reported and the button shows End.
            if (needStop)
            {
                StopTimeControl();
            }
            m_viewModel.TriggerPeriodTimeEnd();
            ChangeButtonState("End");
        }

        private void ChangeButtonState(string stateKey)
        {
            string key;
            _buttonLanague.TryGetValue(stateKey, out key);
            m_btnStartText.text = CommonUIUtil.GetStringByID(key);
            m_btnState.ChangeState(stateKey);
        }

        private void PlayButtonAnim()
        {
            m_btnStartAnim.enabled = true;
        }

        private void StopButtonAnim()
        {
            m_btnStartAnim.enabled = false;
            // Alpha is reset to 1 so the button is fully opaque once its animation stops.
            m_btnStart.image.color = ChangeColorAlpha(m_btnStart.image.color, 1f);
        }

        /// <summary>
        /// The arrow animation follows the lab speed, limited to 1–3 when faster and 0.1–1 when
        /// slower. Speed 5 plays at 3 and 0.05 at 0.1. The arrow is hidden only when the speed is
        /// exactly 1.
        /// </summary>
        private void PlaySpeedImgAnim()
        {
            float speed = m_viewModel.GetSpeed();
            if (speed > 1f)
            {
                speed = Mathf.Clamp(speed, 1f, 3f);
            }
            else if (speed > 0f && speed < 1f)
            {
                speed = Mathf.Clamp(speed, 0.1f, 1f);
            }
            m_speedImgAnim.speed = speed;
            m_speedImgAnim.enabled = true;
            ShowSpeedImg(speed != 1f);
        }

        public void AddWatchPoint(WatchPoint point)
        {
            m_watchPoints.Add(point);
        }

        private void StopSpeedImgAnim()
        {
            m_speedImg.color = ChangeColorAlpha(m_speedImg.color, 1f);
            m_speedImgAnim.speed = 0f;
            m_speedImgAnim.enabled = false;
            ShowSpeedImg(show: false);
        }

        private void ShowSpeedImg(bool show)
        {
            m_speedImg.enabled = show;
            Vector2 anchoredPosition = m_txtTitle.rectTransform.anchoredPosition;
            // The title moves right by m_titleOffset to make room for the arrow, and back to 0
            // when the arrow is hidden.
            anchoredPosition.x = (show ? m_titleOffset : 0);
            m_txtTitle.rectTransform.anchoredPosition = anchoredPosition;
        }

        private float GetCurTime()
        {
            return Time.time;
        }

        /// <summary>
        /// Only speeds above 1 count as speed-up, so a speed of 1 uses the slow-down sprite and
        /// labels.
        /// </summary>
        private bool IsSpeedUp()
        {
            return m_viewModel.GetSpeed() > 1f;
        }

        /// <summary>
        /// Each click first sends a tracking event. A running state goes to Stop, Stop resumes in
        /// the speed's direction, End closes the window, and Invalid is ignored.
        /// </summary>
        private void OnClickButton()
        {
            Debug.LogFormat("[TimeControl][CyclicalTimeControlWnd] OnClickButton {0}", m_ctrlState);
            switch (m_ctrlState)
            {
                case CtrlState.SpeedUp:
                    SendMessageDataTracking("TOOL_TIME_PERIOD_STOP_SPEEDUP");
                    OnClickStop();
                    break;
                case CtrlState.SpeedDown:
                    SendMessageDataTracking("TOOL_TIME_PERIOD_STOP_SPEEDCUT");
                    OnClickStop();
                    break;
                case CtrlState.Stop:
                    if (IsSpeedUp())
                    {
                        SendMessageDataTracking("TOOL_TIME_PERIOD_SPEEDUP");
                    }
                    else
                    {
                        SendMessageDataTracking("TOOL_TIME_PERIOD_SPEEDCUT");
                    }
                    OnClickStart();
                    break;
                case CtrlState.End:
                    SendMessageDataTracking("TOOL_TIME_PERIOD_FINISH");
                    OnClickEnd();
                    break;
                default:
                    return;
            }
        }

        private void OnClickStart()
        {
            if (IsSpeedUp())
            {
                SetCtrlState(CtrlState.SpeedUp);
            }
            else
            {
                SetCtrlState(CtrlState.SpeedDown);
            }
        }

        private void OnClickStop()
        {
            SetCtrlState(CtrlState.Stop);
        }

        private void OnClickEnd()
        {
            // Reports the pending watch point as exited, then clears it so it is not reported
            // twice.
            if (m_curWatchPoint != null)
            {
                m_viewModel.SendExitWatchPoint(m_viewModel.GetEntityId(), m_curWatchPoint.ParamKey, "true");
                m_curWatchPoint = null;
            }
            CloseWnd();
        }

        private void OnRunningStateChanged(int newState)
        {
            Debug.LogFormat("[TimeControl][CyclicalTimeControlWnd] OnRunningStateChanged {0}", newState);
        }

        private void OnSpeedRateChanged(float speedRate)
        {
            Debug.LogFormat("[TimeControl][CyclicalTimeControlWnd] OnSpeedRateChanged {0}", speedRate);
        }

        /// <summary>
        /// Handles a broadcast and acts only for this window's entity.
        /// </summary>
        private void OnExitPeriodTime(string entity_id)
        {
            if (m_viewModel.GetEntityId() == entity_id)
            {
                SetCtrlState(CtrlState.End);
                CloseWnd();
            }
        }

        /// <summary>
        /// interval is the lab time one marker width covers. With endTime 130 it is 16*130/650 =
        /// 3.2. A watch point at 65 is placed at round((65-1.6)/130*650) = 317, so its 16-wide
        /// marker centres on 325. Time labels show only when at least one watch point exists.
        /// </summary>
        private void InitWatchPoints()
        {
            InitWatchPointData();
            bool showTime = m_watchPoints.Count > 0;
            // Clones are added only when there are too few markers; surplus markers are hidden
            // below and reused later.
            if (m_points.Count < m_watchPoints.Count)
            {
                AddPoint(m_watchPoints.Count - m_points.Count);
            }
            float interval = (float)m_pointLength * m_endTime / (float)m_totalLength;
            for (int i = 0; i < m_watchPoints.Count; i++)
            {
                float watchPointTime = m_watchPoints[i].WatchPointTime;
                ControlPoint controlPoint = m_points[i];
                int pointPos = CalcPointPos(watchPointTime - interval * 0.5f);
                controlPoint.InitTime(watchPointTime, interval, showTime);
                controlPoint.SetPointPos(pointPos);
                controlPoint.SetActive(active: true);
            }
            for (int j = m_watchPoints.Count; j < m_points.Count; j++)
            {
                m_points[j].SetActive(active: false);
            }
            float endTime = m_endTime;
            int endPointPos = CalcPointPos(endTime - interval * 0.5f);
            m_endPoint.InitTime(endTime, interval, showTime);
            m_endPoint.SetPointPos(endPointPos);
            m_endPoint.SetActive(active: true);
        }

        public float GetEndTime()
        {
            return m_endTime;
        }

        private void InitWatchPointData()
        {
            // m_watchPoints grows only through AddWatchPoint, so clearing first stops a repeated
            // InitUI from stacking entries. The logged count is whatever the view model call left.
            m_watchPoints.Clear();
            m_viewModel.InitWatchPointData();
            Debug.LogFormat("[TimeControl][CyclicalTimeControlWnd] InitWatchPointData: count {0}", m_watchPoints.Count);
        }

        /// <summary>
        /// Clones the template m_points[0] under the same parent with the same local transform.
        /// Each clone stays hidden until InitWatchPoints positions it. This relies on InitUIs
        /// having added the template.
        /// </summary>
        private void AddPoint(int count)
        {
            ControlPoint controlPoint = m_points[0];
            for (int i = 0; i < count; i++)
            {
                ControlPoint newPoint = UnityEngine.Object.Instantiate(controlPoint).GetComponent<ControlPoint>();
                newPoint.transform.SetParent(controlPoint.transform.parent);
                newPoint.transform.SetAsLastSibling();
                newPoint.transform.localPosition = controlPoint.transform.localPosition;
                newPoint.transform.localRotation = controlPoint.transform.localRotation;
                newPoint.transform.localScale = controlPoint.transform.localScale;
                newPoint.SetActive(active: false);
                m_points.Add(newPoint);
            }
        }

        private int CalcPointPos(float point_time)
        {
            // Converts lab time to a bar position. With endTime 130, t=26 gives round(26/130*650)
            // = 130.
            int pos = Mathf.RoundToInt(point_time / m_endTime * (float)m_totalLength);
            if (m_reversePos)
            {
                pos = -pos;
            }
            return pos;
        }

        public void UpdateState()
        {
        }

        /// <summary>
        /// Does nothing before the first state change. Reaching the end time switches to End once,
        /// watch points are checked only until End, and the bar is refreshed on every call.
        /// </summary>
        public void OnFixedUpdateState()
        {
            if (m_ctrlState != CtrlState.Invalid)
            {
                float totalTime = CalcTotalTime();
                if (totalTime >= m_endTime && m_ctrlState != CtrlState.End)
                {
                    SetCtrlState(CtrlState.End);
                }
                if (m_ctrlState != CtrlState.End)
                {
                    CheckWatchPoint(totalTime);
                }
                UpdateTime(totalTime);
            }
        }

        private void UpdateTime(float time)
        {
            m_totalTime = time;
            // The fill uses the bar plus its tail as the whole. With endTime 100, time 50 fills
            // 50/100*650/700 ≈ 0.464, and the end time fills ≈ 0.929, leaving the tail.
            m_progressBar.fillAmount = time / m_endTime * (float)m_totalLength / ((float)m_totalLength + (float)m_tailLength);
            // Only the first m_watchPoints.Count markers are updated, matching the ones
            // InitWatchPoints activated.
            for (int i = 0; i < m_watchPoints.Count; i++)
            {
                m_points[i].UpdateTime(time);
            }
            m_endPoint.UpdateTime(time);
        }

        /// <summary>
        /// Lab time is the closed segments plus the open one. The open segment is scaled only in
        /// SpeedUp or SpeedDown; Stop and End count real time.
        /// </summary>
        private float CalcTotalTime()
        {
            float elapsed = GetCurTime() - m_startTime;
            if (m_ctrlState == CtrlState.SpeedUp || m_ctrlState == CtrlState.SpeedDown)
            {
                elapsed *= m_viewModel.GetSpeed();
            }
            return m_passdTime + elapsed;
        }

        /// <summary>
        /// Each watch point fires once, because its flag is cleared on the first pass. When
        /// speeding up, the window drops to normal speed and animates the button to prompt the
        /// user; when slowing down, it continues. The reached key is sent to the view model and
        /// remembered, and if several points pass in one call, the last one is kept.
        /// </summary>
        private void CheckWatchPoint(float totalTime)
        {
            for (int i = 0; i < m_watchPoints.Count; i++)
            {
                WatchPoint watchPoint = m_watchPoints[i];
                if (watchPoint.IsEnterWatchPoint && watchPoint.WatchPointTime <= totalTime)
                {
                    watchPoint.IsEnterWatchPoint = false;
                    if (IsSpeedUp())
                    {
                        SetCtrlState(CtrlState.Stop);
                        PlayButtonAnim();
                    }
                    m_viewModel.SendPeriodTimeKey(m_viewModel.GetEntityId(), watchPoint.ParamKey, "true");
                    m_curWatchPoint = watchPoint;
                }
            }
        }

        private static Color ChangeColorAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}
