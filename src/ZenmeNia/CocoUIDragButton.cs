using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenmeNia
{
    /// <summary>
    /// A button that can be dragged: a drag start calls OnCCDragStart (which sets m_InDrag), each
    /// move while m_InDrag calls OnCCDragMove (m_DragTrans follows the pointer on the UI camera),
    /// and the end calls OnCCDragEnd (which may also be called by code, with null), after which
    /// the dragged object moves back to where the press began and OnMoveBackFinish runs.
    /// A press that turned into a drag does not click.
    /// </summary>
    public class CocoUIDragButton : CocoUINormalButton, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>Seconds the dragged object takes to move back; 0 puts it back at once.</summary>
        public float moveBackTime = 0.2f;

        protected bool m_InDrag;
        protected Transform m_DragTrans;
        protected Vector3 m_DragOriginPos;

        private bool m_Dragged;
        private bool m_MovingBack;

        protected override void Awake()
        {
            m_DragTrans = transform;
            m_DragOriginPos = m_DragTrans.position;
            base.Awake();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            m_Dragged = false;
            if (m_DragTrans == null)
            {
                m_DragTrans = transform;
            }
            if (m_MovingBack)
            {
                // The object is on its way back: it stops there, and the old origin is kept.
                LeanTween.cancel(m_DragTrans.gameObject);
                m_MovingBack = false;
            }
            else if (!m_InDrag)
            {
                m_DragOriginPos = m_DragTrans.position;
            }
            base.OnPointerDown(eventData);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (m_Dragged)
            {
                return;
            }
            base.OnPointerClick(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_Dragged = true;
            OnCCDragStart(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_InDrag)
            {
                return;
            }
            OnCCDragMove(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_InDrag)
            {
                return;
            }
            OnCCDragEnd(eventData);
        }

        protected virtual void OnCCDragStart(PointerEventData eventData)
        {
            m_InDrag = true;
        }

        /// <summary>Puts the dragged object under the pointer (its z is kept).</summary>
        protected virtual void OnCCDragMove(PointerEventData eventData)
        {
            if (eventData == null || m_DragTrans == null)
            {
                return;
            }
            Camera cam = CocoMainController.UICamera;
            if (cam == null)
            {
                cam = Camera.main;
            }
            if (cam == null)
            {
                return;
            }
            Vector3 current = m_DragTrans.position;
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, current.z));
            m_DragTrans.position = new Vector3(world.x, world.y, current.z);
        }

        /// <summary>Ends the drag and moves the dragged object back to its origin.</summary>
        protected virtual void OnCCDragEnd(PointerEventData eventData)
        {
            m_InDrag = false;
            if (m_DragTrans == null)
            {
                return;
            }
            LeanTween.cancel(m_DragTrans.gameObject);
            if (moveBackTime <= 0f)
            {
                m_DragTrans.position = m_DragOriginPos;
                OnMoveBackFinish();
                return;
            }
            m_MovingBack = true;
            LeanTween.move(m_DragTrans.gameObject, m_DragOriginPos, moveBackTime).setOnComplete(() =>
            {
                m_MovingBack = false;
                OnMoveBackFinish();
            });
        }

        /// <summary>Called once the dragged object is back at its origin.</summary>
        protected virtual void OnMoveBackFinish()
        {
        }
    }
}
