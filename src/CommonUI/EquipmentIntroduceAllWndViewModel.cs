using System.Collections;
using Autofac;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The equipment list window, as its view model fills it.
    /// </summary>
    public interface IEquipmentIntroduceAllWnd
    {
        void AddUIItem(EquipIntroElementItemVM itemVM);
    }

    /// <summary>
    /// One equipment of the list: its guid, translated name and icon file.
    /// </summary>
    public class EquipIntroElementItemVM
    {
        public string guid { get; }
        public string ElementName { get; }
        public string IconFilePath { get; }

        public EquipIntroElementItemVM(string guid, string elementName, string iconFilePath)
        {
            this.guid = guid;
            ElementName = elementName;
            IconFilePath = iconFilePath;
        }
    }

    /// <summary>
    /// Equipment list: one item per lab equipment that has an introduction; an item opens its introduction.
    /// </summary>
    public class EquipmentIntroduceAllWndViewModel : ViewModelBase
    {
        private readonly IEquipmentIntroduceAllWnd _view;

        public EquipmentIntroduceAllWndViewModel(IEquipmentIntroduceAllWnd view)
        {
            _view = view;
        }

        /// <summary>
        /// Adds the items, one a frame (each loads its icon file)
        /// </summary>
        public IEnumerator AddEquipmentToCurrentPanel()
        {
            // Items keep the order of the scene's equipment list. Equipment without introduction
            // data gets no item.
            foreach (CourseEquipObject equipObject in PlayerEntry.CourseScene.EquipObjectList.EquipObjects)
            {
                EquipIntroData introData = equipObject.IntroData;
                if (introData == null)
                {
                    continue;
                }
                _view.AddUIItem(new EquipIntroElementItemVM(equipObject.Guid, CommonUIUtil.Translate(introData.name), introData.icon));
                // Yields once after each added item, so the list fills over several frames and not
                // in one.
                yield return null;
            }
        }

        /// <summary>
        /// The guid becomes the open data of the introduction window, whose OnOpen looks it up in
        /// the scene's equipment list.
        /// </summary>
        public void OnClickElmentItem(string guid)
        {
            DependencyInjection.Container.Resolve<VLabCommonUIManager>().OpenWnd(typeof(EquipmentIntroduceMainWndViewModel), guid);
        }

        /// <summary>
        /// Nothing to undo: the view closes itself
        /// </summary>
        public void OnClickCloseBtn()
        {
        }
    }
}
