// Stand-in for the UI framework's RalvoRo.CommonUI.DependencyInjection (host): the Autofac container the
// host builds (it registers VLabCommonUIManager and the player's IVLabParameterMgr as single instances).
using Autofac;

namespace RalvoRo.CommonUI
{
    public static class DependencyInjection
    {
        public static IContainer Container { get; set; }
    }
}
