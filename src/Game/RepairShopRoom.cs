using System.Linq;
using TabTale;

namespace Game
{
    /// <summary>
    /// The room of one item, holding its tools: it opens when its item's room is entered and closes
    /// when the room is left. Once every tool in it has finished (a finished tool disables itself),
    /// the item is repaired.
    /// </summary>
    public class RepairShopRoom : GameView
    {
        public RepairShopItemId itemId;

        [Inject]
        public GameRepairShopData repairShopData { get; set; }

        protected override void Start()
        {
            base.Start();
            gameObject.SetActive(false);
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            repairShopData.enterRoomSignal.AddListener(OnEnterRoom);
            repairShopData.leaveRoomSinal.AddListener(OnLeaveRoom);
            repairShopData.onToolFinishSignal.AddListener(OnToolFinish);
        }

        protected override void RemoveListeners()
        {
            repairShopData.enterRoomSignal.RemoveListener(OnEnterRoom);
            repairShopData.leaveRoomSinal.RemoveListener(OnLeaveRoom);
            repairShopData.onToolFinishSignal.RemoveListener(OnToolFinish);
            base.RemoveListeners();
        }

        private void OnEnterRoom(RepairShopItemId id)
        {
            if (id == itemId)
            {
                gameObject.SetActive(true);
            }
        }

        private void OnLeaveRoom()
        {
            gameObject.SetActive(false);
        }

        private void OnToolFinish(RepairShopItemId id, string toolName)
        {
            if (id == itemId && GetComponentsInChildren<RepairBasicItem>(true).All(tool => !tool.enabled))
            {
                repairShopData.repairFinishSignal.Dispatch(itemId);
            }
        }
    }
}
