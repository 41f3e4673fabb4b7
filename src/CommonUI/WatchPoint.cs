namespace RalvoRo.CommonUI
{
    /// <summary>
    /// A watch point of a timed process: at its time the player gets its parameter key.
    /// </summary>
    public class WatchPoint
    {
        public float WatchPointTime { get; private set; }

        public string ParamKey { get; private set; }

        /// <summary>
        /// True until the time has entered the watch point.
        /// </summary>
        public bool IsEnterWatchPoint { get; set; }

        /// <summary>
        /// IsEnterWatchPoint starts true, because the time has not yet reached this point. Time and
        /// key stay fixed after construction.
        /// </summary>
        public WatchPoint(float watchPointTime, string paramKey)
        {
            WatchPointTime = watchPointTime;
            ParamKey = paramKey;
            IsEnterWatchPoint = true;
        }
    }
}
