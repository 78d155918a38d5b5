// Stand-in for the StrangeIoC framework's context (strange.extensions.context.impl).
using strange.extensions.command.impl;
using strange.extensions.injector.impl;

namespace strange.extensions.context.impl
{
    /// <summary>
    /// Holds the app-wide binders. The first context created becomes <see cref="firstContext"/>,
    /// which views use to inject themselves. The binders are bound to themselves, so [Inject]
    /// properties of type InjectionBinder, SignalCommandBinder or Context are filled too.
    /// </summary>
    public class Context
    {
        public static Context firstContext { get; set; }

        public InjectionBinder injectionBinder { get; set; }
        public SignalCommandBinder commandBinder { get; set; }

        public Context()
        {
            injectionBinder = new InjectionBinder();
            commandBinder = new SignalCommandBinder(injectionBinder);
            injectionBinder.Bind<InjectionBinder>().ToValue(injectionBinder);
            injectionBinder.Bind<SignalCommandBinder>().ToValue(commandBinder);
            injectionBinder.Bind<Context>().ToValue(this);
            if (firstContext == null) firstContext = this;
        }

        /// <summary>Forgets the first context, so the next one created takes its place (for tests and restarts).</summary>
        public static void Reset() => firstContext = null;
    }

    public class MVCSContext : Context
    {
    }
}
