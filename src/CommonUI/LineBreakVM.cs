using Autofac;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad.LineBreak;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>The break item of one node of an electric line. Open data: object[] { line entity id, node id }.</summary>
    public class LineBreakVM : ViewModelBase
    {
        public LineBreak_Item LineBreak;
        private string lineId;
        private string nodeId;

        /// <summary>
        /// Only the view is kept.
        /// </summary>
        public LineBreakVM(LineBreak_Item view, GameObject itemObj)
        {
            LineBreak = view;
        }

        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            var args = (object[])data;
            // Both arguments must be strings, because the casts throw otherwise.
            lineId = (string)args[0];
            nodeId = (string)args[1];
        }

        public void LineBreakClick()
        {
            // The item closes before the link of its node is broken.
            LineBreak.CloseWnd();
            DependencyInjection.Container.Resolve<IVLabParameterMgr>().BreakLineLinks(lineId, nodeId);
        }
    }
}
