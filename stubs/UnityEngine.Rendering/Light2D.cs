// Stand-in for the Universal Render Pipeline's Light2D: nothing is lit; the light holds the values
// the scripts set and read back.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float pointLightOuterAngle { get; set; } = 360f;
    }
}
