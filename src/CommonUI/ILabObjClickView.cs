namespace RalvoRo.CommonUI
{
    /// <summary>The lab object click menu, as its view model drives it.</summary>
    public interface ILabObjClickView
    {
        /// <summary>
        /// Rebuilds the menu from the view model. It runs on open and on every change of this
        /// object.
        /// </summary>
        void UpdateMenu();
    }
}
