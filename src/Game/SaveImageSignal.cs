using System;

namespace Game
{
    /// <summary>Asks to keep the picture at a path in the photo album; the callback hears whether it was kept.</summary>
    public class SaveImageSignal : strange.extensions.signal.impl.Signal<string, Action<bool>>
    {
    }
}
