using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.TimeControlWnd.CyclicalTime
{
    /// <summary>
    /// A mark on the progress bar: its time label ("Time"), its place, and whether the time has reached it ("Reached").
    /// </summary>
    public class ControlPoint : MonoBehaviour
    {
        private float m_time;

        private float m_interval;

        /// <summary>
        /// interval is the span of time the mark's width covers on the bar; showTime false hides
        /// only the time label, not the mark.
        /// </summary>
        public void InitTime(float time, float interval, bool showTime)
        {
            m_time = time;
            m_interval = interval;
            transform.Find("Time").gameObject.SetActive(showTime);
            SetLanguage();
            // A mark whose time is no more than half an interval above zero already reads reached
            // at time 0.
            UpdateTime(0f);
        }

        public void SetPointPos(float x)
        {
            RectTransform rectTransform = (RectTransform)transform;
            Vector2 anchoredPosition = rectTransform.anchoredPosition;
            anchoredPosition.x = x;
            rectTransform.anchoredPosition = anchoredPosition;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetLanguage()
        {
            // "0.##" drops trailing zeros, so 3 shows as "3" and 2.5 as "2.5", followed by the
            // translated seconds suffix.
            transform.Find("Time").GetComponent<Text>().text = m_time.ToString("0.##") + CommonUIUtil.GetStringByID("Multi_CU_TimeControl_Second");
        }

        /// <summary>
        /// The mark is reached once the bar fills up to it (the mark spans the interval around its time).
        /// </summary>
        public void UpdateTime(float time)
        {
            // Reached from half an interval before the mark's time, so time 10 with interval 2
            // reads reached from 9 on.
            transform.Find("Reached").gameObject.SetActive(time >= m_time - m_interval * 0.5f);
        }
    }
}
