using System;
using System.Collections.Generic;
using strange.extensions.context.impl;
using strange.extensions.injector.impl;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A scene's module: made first when its scene loads, it binds the scene's signals and data into
    /// the app-wide binder (InitSignals, InitDatas); the main controller calls CleanSignals and
    /// CleanDatas when the scene is left.
    /// </summary>
    public class CocoSceneModuleBase : MonoBehaviour
    {
        private readonly List<Type> boundCommands = new List<Type>();
        private bool cleaned;

        protected virtual void Awake()
        {
            InitSignals();
            InitDatas();
        }

        protected virtual void InitSignals()
        {
        }

        protected virtual void InitDatas()
        {
        }

        protected virtual void CleanSignals()
        {
            foreach (var signalType in boundCommands)
            {
                Context.firstContext.commandBinder.Unbind(signalType);
            }
            boundCommands.Clear();
        }

        protected virtual void CleanDatas()
        {
        }

        /// <summary>Called by the main controller when the scene is left.</summary>
        public void Clean()
        {
            if (cleaned)
                return;
            cleaned = true;
            CleanSignals();
            CleanDatas();
        }

        protected InjectionBinding Bind<T>()
        {
            return CocoRoot.Bind<T>();
        }

        protected void BindValue<T>(T value)
        {
            CocoRoot.BindValue(value);
        }

        protected void BindCommand<TSignal, TCommand>() where TSignal : strange.extensions.signal.impl.BaseSignal where TCommand : strange.extensions.command.impl.Command, new()
        {
            Context.firstContext.commandBinder.Bind<TSignal>().To<TCommand>();
            boundCommands.Add(typeof(TSignal));
        }

        protected void Unbind<T>()
        {
            CocoRoot.Unbind<T>();
        }
    }
}
