/*
 * Checks the plain geometry types of the 3D viewer: triangle orientation, growing a bounding box,
 * and point rotation, comparison and validation. The tests show that the operations return new or
 * identical instances instead of changing the receiver, and that NaN and infinite coordinates are
 * refused with ArgumentException. Comparison is approximate, with a default tolerance that is
 * finer than 0.01, and == and != allow a difference below 0.001.
 */
using System;
using nsBELLATIA.nsFramework.ns35.nsViewer3D;
using Xunit;

namespace nsBELLATIA.nsTests
{
    // Job N16: the plain geometry of the 3D viewer (the viewer, tools and meshes are WPF).
    public class Viewer3DTests
    {
        [Fact]
        public void N16_Triangle_GetClockwise()
        {
            // Seen from +Z, (0,0,0), (1,0,0), (0,1,0) run counterclockwise.
            TPoint3D p0 = new TPoint3D(0, 0, 0), p1 = new TPoint3D(1, 0, 0), p2 = new TPoint3D(0, 1, 0);
            TTriangle3D counterClockwise = new TTriangle3D(p0, p1, p2);

            TTriangle3D clockwise = counterClockwise.GetClockwise();
            Assert.NotSame(counterClockwise, clockwise);
            // GetClockwise gives a new triangle with Point1 and Point2 swapped. Calling it on a
            // clockwise triangle returns that same instance.
            Assert.Equal(new[] { p0, p2, p1 }, new[] { clockwise.Point0, clockwise.Point1, clockwise.Point2 });
            Assert.Same(clockwise, clockwise.GetClockwise());
            Assert.Throws<ArgumentNullException>(() => new TTriangle3D(p0, null, p2));
        }

        [Fact]
        public void N16_BoundingBox_ExtendsWithoutChangingEmpty()
        {
            // Extend returns a new box, and Empty itself stays empty, as the next line checks.
            TBoundingBox3D box = TBoundingBox3D.Empty.Extend(1, 2, 3).Extend(-1, 4, 3);

            Assert.True(TBoundingBox3D.Empty.IsEmpty);
            Assert.True(double.IsNaN(TBoundingBox3D.Empty.SizeX));
            Assert.Equal(new[] { -1.0, 2, 3, 1, 4, 3 }, new[] { box.MinX, box.MinY, box.MinZ, box.MaxX, box.MaxY, box.MaxZ });
            // Size is Max − Min: 1 − (−1) = 2, 4 − 2 = 2, 3 − 3 = 0. Mid is halfway: 0, 3, 3.
            Assert.Equal(new[] { 2.0, 2, 0, 0, 3, 3 }, new[] { box.SizeX, box.SizeY, box.SizeZ, box.MidX, box.MidY, box.MidZ });
            // Extending by the empty box returns the same instance unchanged.
            Assert.Same(box, box.Extend(TBoundingBox3D.Empty));
            Assert.Equal(5, TBoundingBox3D.Empty.Extend(box).Extend(0, 0, 5).MaxZ);
            Assert.Throws<ArgumentException>(() => box.Extend(double.NaN, 0, 0));
            Assert.Throws<ArgumentException>(() => box.Extend(0, 0, double.PositiveInfinity));
        }

        [Fact]
        public void N16_Point_RotatesComparesAndRefusesNaNOrInfinity()
        {
            TPoint3D point = new TPoint3D(1, 0, 0);

            // By 90° about Z, (1,0,0) turns into (0,1,0); about Y it turns into (0,0,−1), and
            // (0,1,0) about X turns into (0,0,1).
            Assert.True(point.RotateZ(Math.PI / 2).IsEqualTo(new TPoint3D(0, 1, 0)));
            Assert.True(point.RotateY(Math.PI / 2).IsEqualTo(new TPoint3D(0, 0, -1)));
            Assert.True(new TPoint3D(0, 1, 0).RotateX(Math.PI / 2).IsEqualTo(new TPoint3D(0, 0, 1)));
            Assert.False(point.IsEqualTo(new TPoint3D(1, 0.01, 0)));
            // A difference of 0.01 fails the default tolerance but passes an explicit tolerance of
            // 0.1.
            Assert.True(point.IsEqualTo(new TPoint3D(1, 0.01, 0), 0.1));
            Assert.Equal(new TPoint3D(1, 0, 0), point);
            Assert.True(TPoint3D.Zero.Equals(new TPoint3D()));
            TPoint3D origin = TPoint3D.Zero;
            origin.X = 10;
            // Zero hands out a new point each time, so setting X on one copy leaves later ones at
            // the origin.
            Assert.Equal(0, TPoint3D.Zero.X);                                  // jeder bekommt einen frischen Ursprung
            Assert.True(point == new TPoint3D(1, 0.0005, 0));                  // gleich innerhalb 0.001
            Assert.True(point != new TPoint3D(1, 0.01, 0));
            Assert.True(point != null);
            Assert.False(point == null);
            // ToString joins X, Y and Z with commas.
            Assert.Equal("1,2,3", new TPoint3D(1, 2, 3).ToString());

            // The exception message names the bad coordinate. The Y setter at the end also refuses
            // NaN.
            Assert.Contains("X", Assert.Throws<ArgumentException>(() => new TPoint3D(double.NaN, 0, 0)).Message);
            Assert.Contains("Z", Assert.Throws<ArgumentException>(() => new TPoint3D(0, 0, double.NegativeInfinity)).Message);
            Assert.Throws<ArgumentException>(() => point.Y = double.NaN);
        }
    }
}
