namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The cyclical time control window, as its view model calls it.
    /// </summary>
    public interface ICyclicalTimeControlWndView
    {
        void InitData(float realTime);

        void InitUI(string name);

        void InitFinish(int triggerType);

        /// <summary>
        /// Called once for each watch point, which carries its own time and parameter key.
        /// </summary>
        void AddWatchPoint(WatchPoint point);

        void OnFixedUpdateState();

        void CloseWnd();
    }
}
