using GeometryGym.Ifc;
using System.Collections.Generic;

/// <summary>
/// Maintains a deterministic mapping from points to indexes using exact Point3D equality/hashcode.
/// This preserves first-occurrence order and yields consistent indexing across runs.
/// </summary>
namespace IFCoutCommon
{
    /// <summary>
    /// Index values are positions in UniquePoints, assigned in first-occurrence order, so the same
    /// input sequence always gives the same numbering.
    /// </summary>
    public sealed class PointIndex
    {
        // First-occurrence unique order
        private readonly List<IfcCartesianPoint> _unique;
        // Exact, deterministic lookup (no coordinate rounding)
        private readonly Dictionary<Point3D, int> _index;

        public IReadOnlyList<IfcCartesianPoint> UniquePoints => _unique;

        private PointIndex(List<IfcCartesianPoint> unique, Dictionary<Point3D, int> index)
        {
            _unique = unique;
            _index = index;
        }

        /// <summary>
        /// Builds a deterministic index from the supplied points (in order they appear).
        /// If a point is equal to one already present, we reuse the existing entity.
        /// </summary>
        public static PointIndex Build(IReadOnlyList<Point3D> input, DatabaseIfc _db)
        {
            // A null input is treated as empty and gives an index with no points.
            int n = input?.Count ?? 0;
            var unique = new List<IfcCartesianPoint>(n);
            var index = new Dictionary<Point3D, int>(n);

            for (int i = 0; i < n; i++)
            {
                var p = input[i];
                // Duplicates, as judged by Point3D's own equality and hash, keep the index and IFC
                // entity of their first occurrence.
                if (!index.TryGetValue(p, out _))
                {
                    int newIdx = unique.Count;
                    // Construct IFC point from exact values you captured at creation time.
                    unique.Add(new IfcCartesianPoint(_db, p.X, p.Y, p.Z));
                    index[p] = newIdx;
                }
            }
            return new PointIndex(unique, index);
        }

        /// <summary>
        /// Lookup an index for a given point; returns -1 if not found.
        /// </summary>
        public int FindIndex(Point3D p)
        {
            // Points that were not in the input passed to Build return -1.
            return _index.TryGetValue(p, out int idx) ? idx : -1;
        }
    }
}
