// Stand-in for the publisher SDK's base view (TabTale.GameView): a strange View with register/unregister hooks.
using strange.extensions.mediation.impl;

namespace TabTale
{
    /// <summary>
    /// A view that calls <see cref="OnRegister"/> (which calls <see cref="AddListeners"/>) once it
    /// has been injected in Awake or Start, and <see cref="OnUnRegister"/> (which calls
    /// <see cref="RemoveListeners"/>) in OnDestroy, only if OnRegister ran.
    /// Subclasses that override Awake, Start or OnDestroy must call the base method.
    /// </summary>
    public class GameView : View
    {
        private bool registerCalled;

        protected override void Awake()
        {
            base.Awake();
            CallOnRegister();
        }

        protected override void Start()
        {
            base.Start();
            CallOnRegister();
        }

        protected virtual void OnDisable()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!registerCalled)
            {
                return;
            }
            registerCalled = false;
            OnUnRegister();
        }

        protected virtual void OnRegister()
        {
            AddListeners();
        }

        protected virtual void OnUnRegister()
        {
            RemoveListeners();
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }

        private void CallOnRegister()
        {
            if (registerCalled || !registeredWithContext)
            {
                return;
            }
            // Set first, so a view whose OnRegister throws half way still gets OnUnRegister.
            registerCalled = true;
            OnRegister();
        }
    }
}
