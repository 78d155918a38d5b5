using System;
using strange.extensions.context.impl;
using strange.extensions.injector.impl;

namespace CocoPlay
{
    /// <summary>
    /// App-wide instances: one injection binder shared by the main controller and the scene modules,
    /// so an instance a scene module binds is reached here too.
    /// </summary>
    public static class CocoRoot
    {
        public static InjectionBinder Binder => Context.firstContext.injectionBinder;

        /// <summary>The bound instance; only unnamed bindings exist, so the name is null.</summary>
        public static T GetInstance<T>(object name = null) => (T)Binder.GetInstance(typeof(T));

        public static object GetInstance(Type type) => Binder.GetInstance(type);

        public static InjectionBinding Bind<T>() => Binder.Bind<T>();

        public static void BindValue<T>(T value) => Binder.Bind<T>().ToValue(value);

        public static void Unbind<T>() => Binder.Unbind<T>();

        public static bool HasBinding<T>() => Binder.HasBinding<T>();

        public static void Inject(object target) => Binder.Inject(target);
    }
}
