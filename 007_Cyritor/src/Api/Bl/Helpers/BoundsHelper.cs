/*
 * Computes a bounding box for a model, plus a shift that brings its center near the origin. The
 * product overload gathers per-product boxes and passes them to the box overload. That overload
 * takes the per-axis median of the box centers and keeps only boxes near that median point, so
 * distant stray geometry does not widen the result. It then measures their combined extent and
 * rounds each far-off axis of the center back toward zero. The shift is returned separately as the
 * offset.
 */
using System.Numerics;
using Cyritor.Bim.Ifc;
using Cyritor.Bim.Ifc.Engine;
using Cyritor.Engine.Logging;
using Cyritor.Shared;

namespace Cyritor.Api.Bl.Helpers;

internal static class BoundsHelper
{
    /// <summary>
    /// An axis is shifted only when its center lies farther than this from zero.
    /// </summary>
    private const double SHIFT_THRESHOLD = 1000;
    private const double SHIFT_STEP = 500;
    private const double MASS_CENTER_THRESHOLD = 100;


    public static void GetBoundsAndOffset(IEnumerable<Item> products, out Bounds bounds, out VectorD3 offset)
    {
        // Site and space products are left out of the bounds.
        var boundingBoxes = products.Where(p => p.Type != IfcType.IfcSite && p.Type != IfcType.IfcSpace).Select(p => p.GetBoundingBox()).ToArray();

        GetBoundsAndOffset(boundingBoxes, out bounds, out offset);
    }

    public static void GetBoundsAndOffset(IReadOnlyList<BoundingBox> boxes, out Bounds bounds, out VectorD3 offset)
    {
        offset = VectorD3.Zero;

        // Degenerate boxes where Start equals End are dropped before the median of each axis is taken.
        boxes = boxes.Where(b => b.Start != b.End).ToArray();

        // The median is found by sorting; for an even count, Count / 2 picks the upper middle
        // value, and an empty list yields 0.
        var massCenterX = boxes.Select(b => b.Center.X).OrderBy(v => v).ElementAtOrDefault(boxes.Count / 2);
        var massCenterY = boxes.Select(b => b.Center.Y).OrderBy(v => v).ElementAtOrDefault(boxes.Count / 2);
        var massCenterZ = boxes.Select(b => b.Center.Z).OrderBy(v => v).ElementAtOrDefault(boxes.Count / 2);
        var massCenter = new VectorD3(massCenterX, massCenterY, massCenterZ);

        // A box counts only if its center is within 100 of the median point on all three axes.
        var boxesAroundMassCenter = boxes.Where(b =>
            Math.Abs(b.Center.X - massCenter.X) < MASS_CENTER_THRESHOLD &&
            Math.Abs(b.Center.Y - massCenter.Y) < MASS_CENTER_THRESHOLD &&
            Math.Abs(b.Center.Z - massCenter.Z) < MASS_CENTER_THRESHOLD
        ).ToArray();

        // Reached when no box survives, which includes empty input; the bounds fall back to a unit
        // box at the origin and the offset stays zero.
        if (boxesAroundMassCenter.Length == 0)
        {
            Log.Error($"trying to calculate bounding box of an ifc model with no products at all. This file seems to be empty or broken");
            bounds = new Bounds(Vector3.Zero, Vector3.One);
            return;
        }
        var min = new VectorD3(boxesAroundMassCenter.Min(b => b.Start.X), boxesAroundMassCenter.Min(b => b.Start.Y), boxesAroundMassCenter.Min(b => b.Start.Z));
        // Holds the extent, not the upper corner, because min is subtracted.
        var max = new VectorD3(boxesAroundMassCenter.Max(b => b.End.X), boxesAroundMassCenter.Max(b => b.End.Y), boxesAroundMassCenter.Max(b => b.End.Z)) - min;
        var center = min + max * 0.5;

        // shift the model so the center is around zero
        // world objects get drawn around zero cause of precision loss of floats
        if (Math.Abs(center.X) > SHIFT_THRESHOLD)
        {
            // Offsets are whole multiples of 500; e.g. a center X of 2740 gives Round(5.48) = 5,
            // so the offset is 2500 and the shifted center is 240.
            offset.X = Math.Round(center.X / SHIFT_STEP, 0) * SHIFT_STEP;
            center.X -= offset.X;
        }
        if (Math.Abs(center.Y) > SHIFT_THRESHOLD)
        {
            offset.Y = Math.Round(center.Y / SHIFT_STEP, 0) * SHIFT_STEP;
            center.Y -= offset.Y;
        }
        if (Math.Abs(center.Z) > SHIFT_THRESHOLD)
        {
            offset.Z = Math.Round(center.Z / SHIFT_STEP, 0) * SHIFT_STEP;
            center.Z -= offset.Z;
        }

        // Bounds carries the shifted center and the extent, narrowed to float.
        bounds = new Bounds((Vector3)center, (Vector3)max);
    }
}
