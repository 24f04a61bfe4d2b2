// Small working replacement for the maker's matrix library, which no registry serves.
namespace Jallavia.Breeze.Api.Util.Matrix
{
    public class FloatMatrix
    {
        public FloatMatrix(int rows, int columns)
        {
            Data = new float[rows * columns];
        }

        // The elements, row after row.
        public float[] Data { get; }
    }
}
