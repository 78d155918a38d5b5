using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The view of a bear, category or item button. A category button takes its data from
    /// initComBtnDataSignal and an item button its item from intItemBtnSignal, each the first one
    /// announced after it is made; a bear button is given its data. A click on a bear or category
    /// dispatches comBtnSelectSignal; a click on an item puts it on the current bear and dispatches
    /// playAnimByCategorySignal, unless the item is locked (not free and all items not bought),
    /// which opens the store. In the instrument shop a click on an item dispatches addInstrumentSignal and
    /// itemClickedSignal instead. selectedImage shows while the current bear wears (or holds) the item.
    /// </summary>
    public class ComBtnView : GameView, IPointerClickHandler
    {
        [Inject]
        public CommonData comData { get; set; }

        [Inject]
        public CocoRoleControl roleControl { get; set; }

        [Inject]
        public CocoStoreControl storeControl { get; set; }

        /// <summary>Bound in the instrument shop only: there an item is an instrument, not a dress item.</summary>
        [Inject]
        public InstrumentsData insData { get; set; }

        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        public ComBtnData btnData;

        public Image iconImage;

        public GameObject selectedImage;

        private CocoRoleDressItemHolder itemHolder;

        protected override void AddListeners()
        {
            base.AddListeners();
            comData.initComBtnDataSignal.AddListener(OnInitBtnData);
            comData.intItemBtnSignal.AddListener(OnInitItem);
            comData.refresItemSignal.AddListener(RefreshItem);
        }

        protected override void RemoveListeners()
        {
            comData.initComBtnDataSignal.RemoveListener(OnInitBtnData);
            comData.intItemBtnSignal.RemoveListener(OnInitItem);
            comData.refresItemSignal.RemoveListener(RefreshItem);
            base.RemoveListeners();
        }

        private void OnInitBtnData(ComBtnData pData)
        {
            if (btnData == null && itemHolder == null)
                btnData = pData;
        }

        private void OnInitItem(CocoRoleDressItemHolder pItem)
        {
            if (btnData != null || itemHolder != null)
                return;
            itemHolder = pItem;
            pItem.LinkedDressItemHolder.LoadIconImage(iconImage, false);
            RefreshItem();
        }

        private void RefreshItem()
        {
            if (itemHolder != null && insData != null)
                selectedImage.SetActive(gameGlobalData.curRoleData.instrumentId == itemHolder.id);
            else if (itemHolder != null)
                selectedImage.SetActive(roleControl.CurRole != null && roleControl.CurRole.Dress.GetDressItem(itemHolder.id) != null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (itemHolder == null)
            {
                if (btnData != null)
                    comData.comBtnSelectSignal.Dispatch(btnData);
                return;
            }
            if (itemHolder.lockType != DressLockType.FreeForAll && !storeControl.IsPurchased(CocoStoreID.AllItems))
            {
                CocoMainController.Instance.ShowMainStorePopup(transform.position, CocoStoreID.AllItems);
                return;
            }
            if (insData != null)
            {
                insData.addInstrumentSignal.Dispatch(itemHolder.LinkedDressItemHolder);
                insData.itemClickedSignal.Dispatch(itemHolder.id);
                comData.refresItemSignal.Dispatch();
                return;
            }
            roleControl.CurRole.Dress.AddDressItem(itemHolder.id);
            comData.refresItemSignal.Dispatch();
            comData.playAnimByCategorySignal.Dispatch(itemHolder.id);
        }
    }
}
