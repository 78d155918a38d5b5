// Stand-in for the StrangeIoC framework's mediation views (strange.extensions.mediation.impl).
using strange.extensions.context.impl;

namespace strange.extensions.mediation.impl
{
    /// <summary>
    /// A MonoBehaviour that injects its [Inject] properties from <see cref="Context.firstContext"/>
    /// in Awake (or, if no context existed yet, in Start). Subclasses that override Awake/Start
    /// must call the base method to be injected.
    /// </summary>
    public class View : UnityEngine.MonoBehaviour
    {
        public bool registeredWithContext { get; set; }

        /// <summary>When false, Awake/Start do not register; call Register() yourself.</summary>
        public virtual bool autoRegisterWithContext => true;

        protected virtual void Awake()
        {
            if (autoRegisterWithContext && !registeredWithContext) Register();
        }

        protected virtual void Start()
        {
            if (autoRegisterWithContext && !registeredWithContext) Register();
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Injects this view from the first context; returns false if there is none.</summary>
        public bool Register()
        {
            Context context = Context.firstContext;
            if (context?.injectionBinder == null) return false;
            context.injectionBinder.Inject(this);
            registeredWithContext = true;
            return true;
        }
    }
}
