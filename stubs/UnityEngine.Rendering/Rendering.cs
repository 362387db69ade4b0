// Stand-in for the Unity engine's UnityEngine.Rendering part: the engine's own splash screen (none is
// shown, so it has finished) and the render pipeline's camera callbacks (nothing renders, so they
// never fire; handlers are kept).
using System;

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished => true;
    }

    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
#pragma warning disable CS0067 // no camera ever renders
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
#pragma warning restore CS0067
    }
}
