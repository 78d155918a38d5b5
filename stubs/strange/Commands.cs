// Stand-in for the StrangeIoC framework's commands (strange.extensions.command.api / .impl).
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        bool retain { get; }
        bool failed { get; }
        void Execute();
        void Retain();
        void Release();
    }
}

namespace strange.extensions.command.impl
{
    /// <summary>
    /// A unit of work created per signal dispatch. The signal's values and the binder's bindings
    /// are injected into its [Inject] properties before Execute runs. Retain() keeps it alive
    /// (held by its binder) after Execute returns, until Release().
    /// </summary>
    public abstract class Command : ICommand
    {
        public InjectionBinder injectionBinder { get; set; }
        public bool retain { get; private set; }
        public bool failed { get; private set; }

        internal SignalCommandBinder commandBinder;

        public virtual void Execute() { }

        public void Retain()
        {
            retain = true;
            commandBinder?.Hold(this);
        }

        public void Release()
        {
            retain = false;
            commandBinder?.Drop(this);
        }
    }

    /// <summary>The commands run, in binding order, each time one signal type is dispatched.</summary>
    public class CommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        internal BaseSignal signal;
        internal Action<object[]> handler;

        public Type signalType { get; }

        internal CommandBinding(Type signalType) => this.signalType = signalType;

        /// <summary>Adds a command to run on dispatch; binding the same command twice has no extra effect.</summary>
        public CommandBinding To<TCommand>() where TCommand : Command, new()
        {
            if (!commands.Contains(typeof(TCommand))) commands.Add(typeof(TCommand));
            return this;
        }
    }

    /// <summary>
    /// Maps signal types to commands. The signal instance comes from the injection binder (bound
    /// there as a shared instance if it is not bound yet).
    /// </summary>
    public class SignalCommandBinder
    {
        public InjectionBinder injectionBinder { get; }

        private readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();
        private readonly HashSet<Command> retained = new HashSet<Command>();

        public SignalCommandBinder(InjectionBinder injectionBinder)
        {
            this.injectionBinder = injectionBinder ?? throw new ArgumentNullException(nameof(injectionBinder));
        }

        /// <summary>
        /// Returns the binding for TSignal (existing or new). If the injection binder now supplies a
        /// different signal instance than the one hooked before, the binding moves to the new one.
        /// </summary>
        public CommandBinding Bind<TSignal>() where TSignal : BaseSignal
        {
            if (!injectionBinder.HasBinding(typeof(TSignal))) injectionBinder.Bind<TSignal>();
            var signal = injectionBinder.GetInstance<TSignal>();

            if (!bindings.TryGetValue(typeof(TSignal), out CommandBinding binding))
            {
                binding = new CommandBinding(typeof(TSignal));
                bindings[typeof(TSignal)] = binding;
            }
            if (binding.signal != signal)
            {
                Unhook(binding);
                binding.signal = signal;
                binding.handler = values => Run(binding, values);
                signal.dispatched += binding.handler;
            }
            return binding;
        }

        public void Unbind(Type signalType)
        {
            if (!bindings.TryGetValue(signalType, out CommandBinding binding)) return;
            Unhook(binding);
            bindings.Remove(signalType);
        }

        public bool HasBinding<TSignal>() => bindings.ContainsKey(typeof(TSignal));

        internal void Hold(Command c) => retained.Add(c);
        internal void Drop(Command c) => retained.Remove(c);

        private static void Unhook(CommandBinding binding)
        {
            if (binding.signal != null) binding.signal.dispatched -= binding.handler;
            binding.signal = null;
            binding.handler = null;
        }

        private void Run(CommandBinding binding, object[] values)
        {
            Type[] types = binding.signal.GetTypes();
            // Each property takes the first dispatched value whose declared type matches exactly,
            // else the first whose declared type is assignable to it, else the binder's binding.
            (bool, object) Supply(Type wanted)
            {
                for (int i = 0; i < types.Length; i++)
                    if (types[i] == wanted) return (true, values[i]);
                for (int i = 0; i < types.Length; i++)
                    if (wanted.IsAssignableFrom(types[i])) return (true, values[i]);
                return (false, null);
            }

            foreach (Type type in binding.commands.ToArray())
            {
                var command = (Command)InjectionBinder.CreateRaw(type);
                command.injectionBinder = injectionBinder;
                command.commandBinder = this;
                injectionBinder.Inject(command, Supply);
                command.Execute();
                if (command.failed) break;
            }
        }
    }
}
