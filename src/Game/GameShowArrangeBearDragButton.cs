using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// One of the five bear icons of the arrange panel: dropped, it sends the release point and
    /// its bear's index, and moves back to its place.
    /// </summary>
    public class GameShowArrangeBearDragButton : CocoUIDragButton
    {
        public int bearIndex;

        [Inject]
        public GameShowArrangeBearScreenPosSignal arrangeBearPosSignal { get; set; }

        protected override void OnCCDragEnd(PointerEventData eventData)
        {
            base.OnCCDragEnd(eventData);
            if (eventData != null)
            {
                arrangeBearPosSignal.Dispatch(eventData.position, bearIndex);
            }
        }
    }
}
