using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>A scene's setup begins (false) and is finished (true).</summary>
    public class CocoSceneInitFinishSignal : Signal<bool>
    {
    }
}
