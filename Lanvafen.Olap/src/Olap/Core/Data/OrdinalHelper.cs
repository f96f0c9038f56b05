using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// Turns a cell's coordinates on a cell set's axes into its ordinal and back. The first axis
    /// varies fastest: the ordinal of (c0, c1, c2) is c0 + c1 * size0 + c2 * size0 * size1.
    /// </summary>
    public class OrdinalHelper
    {
        private readonly int[] _axisSizes;
        private readonly bool _checkBounds;

        public OrdinalHelper(IEnumerable<int> axisSizes, bool checkBounds)
        {
            _axisSizes = axisSizes.ToArray();
            _checkBounds = checkBounds;
            Size = _axisSizes.Aggregate(1, (size, axisSize) => size * axisSize);
        }

        /// <summary>
        /// The number of cells: the product of the axis sizes (1 without axes).
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// False when the number of coordinates differs from the number of axes, or, with bounds
        /// checked, a coordinate is outside its axis.
        /// </summary>
        public bool TryGetOrdinal(int[] coordinates, out long ordinal)
        {
            ordinal = -1;
            if (coordinates == null || coordinates.Length != _axisSizes.Length)
                return false;

            long result = 0;
            long stride = 1;
            for (var i = 0; i < coordinates.Length; i++)
            {
                if (_checkBounds && (coordinates[i] < 0 || coordinates[i] >= _axisSizes[i]))
                    return false;
                result += coordinates[i] * stride;
                stride *= _axisSizes[i];
            }
            ordinal = result;
            return true;
        }

        /// <summary>
        /// The ordinal of the cell at axis0 on the first axis and at 0 on any other.
        /// </summary>
        public bool TryGetDefaultOrdinal(int axis0, out long ordinal)
        {
            return TryGetOrdinal(DefaultCoordinates(axis0), out ordinal);
        }

        /// <summary>
        /// The ordinal of the cell at axis0 and axis1 on the first two axes and at 0 on any other.
        /// </summary>
        public bool TryGetDefaultOrdinal(int axis0, int axis1, out long ordinal)
        {
            if (_axisSizes.Length < 2)
            {
                ordinal = -1;
                return false;
            }
            return TryGetOrdinal(DefaultCoordinates(axis0, axis1), out ordinal);
        }

        private int[] DefaultCoordinates(params int[] leading)
        {
            if (_axisSizes.Length < leading.Length)
                return null;
            var coordinates = new int[_axisSizes.Length];
            leading.CopyTo(coordinates, 0);
            return coordinates;
        }

        /// <summary>
        /// The coordinates of the cell with that ordinal, written into indices (created when null).
        /// </summary>
        public List<int> FillIndices(long ordinal, ref List<int> indices)
        {
            if (indices == null)
                indices = new List<int>(_axisSizes.Length);
            indices.Clear();
            foreach (var axisSize in _axisSizes)
            {
                indices.Add(axisSize == 0 ? 0 : (int)(ordinal % axisSize));
                ordinal = axisSize == 0 ? 0 : ordinal / axisSize;
            }
            return indices;
        }
    }
}
