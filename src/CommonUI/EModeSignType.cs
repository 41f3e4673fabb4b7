using System;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// Pages (sign tabs) of the equipment introduction window, one bit each.
    /// EMST_MODEL / EMST_MISSION / EMST_LOOK are the window's names for the model, picture and structure pages.
    /// </summary>
    [Flags]
    public enum EModeSignType
    {
        None = 0,
        /// <summary>
        /// Each page is its own bit, so pages combine with |. The aliases below share these values
        /// and compare equal to them.
        /// </summary>
        ModelSign = 1,
        PhotoSign = 2,
        VideoSign = 4,
        StructureSign = 8,
        MicroSign = 16,

        EMST_MODEL = ModelSign,
        EMST_MISSION = PhotoSign,
        EMST_LOOK = StructureSign,
    }
}
