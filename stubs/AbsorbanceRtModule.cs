// Small working replacement for the maker's real-time absorbance module, which no registry serves.
using System;
using Jallavia.Breeze.Api.Util.Matrix;

namespace Jallavia.Breeze.Api.RealTime.Module
{
    public class AbsorbanceRtModule
    {
        // Turns each element of the frame, in place, into its absorbance, -log10 of the value.
        // The index is not used by this replacement.
        public void Apply(FloatMatrix frame, int index)
        {
            var data = frame.Data;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = -MathF.Log10(data[i]);
            }
        }
    }
}
