using System;
using Game;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenmeNia
{
    /// <summary>Raised by a framework button when it is clicked; scene managers and popups route it.</summary>
    public class CocoUIButtonClickSignal : Signal<CocoUINormalButton>
    {
    }

    /// <summary>How a button grows while it is held.</summary>
    [Serializable]
    public class CocoUIPressScale
    {
        public bool Used = true;
        public float Scale = 1.1f;
    }

    /// <summary>
    /// A framework button. Press and release call OnButtonPress(true/false) (the button grows by
    /// pressScale while held); a click calls OnClick, which plays clickAudio and dispatches the
    /// CocoUIButtonClickSignal with this button. A button is known by its ButtonKey, or by its
    /// ButtonID when UseButtonID is set.
    /// </summary>
    public class CocoUINormalButton : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [SerializeField]
        private string m_ButtonKey;

        [SerializeField]
        private bool m_UseButtonID;

        [SerializeField]
        private CocoUIButtonID m_ButtonID = CocoUIButtonID.None;

        public CocoUIPressScale pressScale = new CocoUIPressScale();

        /// <summary>When false, clicks are ignored (presses still show).</summary>
        public bool handleClick = true;

        /// <summary>Played on click; None plays nothing.</summary>
        public CocoAudioID clickAudio = CocoAudioID.Button_Normal;

        private bool m_Pressed;
        private bool m_ScaleSaved;
        private Vector3 m_ScaleBeforePress;

        [Inject]
        public CocoUIButtonClickSignal buttonClickSignal { get; set; }

        /// <summary>
        /// The key the button is routed by: the set key; else, for an id button, the id's name;
        /// else the object's name.
        /// </summary>
        public string ButtonKey
        {
            get
            {
                if (!string.IsNullOrEmpty(m_ButtonKey))
                {
                    return m_ButtonKey;
                }
                if (m_UseButtonID && m_ButtonID != CocoUIButtonID.None)
                {
                    return m_ButtonID.ToString();
                }
                return gameObject.name;
            }
            set { m_ButtonKey = value; }
        }

        /// <summary>Whether the button is routed by ButtonID instead of ButtonKey.</summary>
        public bool UseButtonID
        {
            get { return m_UseButtonID; }
            set { m_UseButtonID = value; }
        }

        /// <summary>The button's id; setting an id other than None also sets UseButtonID.</summary>
        public CocoUIButtonID ButtonID
        {
            get { return m_ButtonID; }
            set
            {
                m_ButtonID = value;
                m_UseButtonID = value != CocoUIButtonID.None;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            m_Pressed = true;
            OnButtonPress(true);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!m_Pressed)
            {
                return;
            }
            m_Pressed = false;
            OnButtonPress(false);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!handleClick)
            {
                return;
            }
            OnClick();
        }

        /// <summary>Grows the button while pressed and gives it back its scale on release.</summary>
        protected virtual void OnButtonPress(bool press)
        {
            if (press)
            {
                if (pressScale == null || !pressScale.Used)
                {
                    return;
                }
                if (!m_ScaleSaved)
                {
                    m_ScaleBeforePress = transform.localScale;
                    m_ScaleSaved = true;
                }
                transform.localScale = m_ScaleBeforePress * pressScale.Scale;
            }
            else if (m_ScaleSaved)
            {
                m_ScaleSaved = false;
                transform.localScale = m_ScaleBeforePress;
            }
        }

        /// <summary>Plays the click sound and reports the click.</summary>
        protected virtual void OnClick()
        {
            if (clickAudio != CocoAudioID.None)
            {
                CocoAudio.PlaySound(clickAudio);
            }
            CocoUIButtonClickSignal signal = buttonClickSignal;
            if (signal == null && CocoPlay.CocoRoot.HasBinding<CocoUIButtonClickSignal>())
            {
                signal = CocoPlay.CocoRoot.GetInstance<CocoUIButtonClickSignal>();
            }
            signal?.Dispatch(this);
        }
    }
}
