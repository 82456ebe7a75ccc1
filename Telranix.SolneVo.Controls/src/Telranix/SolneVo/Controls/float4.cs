/*
 * Holds a color as hue, saturation, value and alpha in four public float fields.
 */
namespace Telranix.SolneVo.Controls
{
    public struct float4
    {
        public float Hue;
        public float Saturation;
        public float Value;
        public float Alpha;


        /// <summary>
        /// If the caller leaves out alpha, it is set to 1.
        /// </summary>
        public float4(float h, float s, float v, float a = 1)
        {
            Hue = h;
            Saturation = s;
            Value = v;
            Alpha = a;
        }

    }
}
