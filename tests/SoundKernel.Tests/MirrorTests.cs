using Xunit;

namespace SoundKernel.Tests
{
    public class MirrorTests
    {
        private static int FindImage(skMirror2D mb, double x, double y)
        {
            for (int k = 0; k < mb.numImages; k++)
            {
                // Images are matched by position within 1e-6, and -1 means no such image.
                if (System.Math.Abs(mb.Images[k, 0] - x) < 1e-6 && System.Math.Abs(mb.Images[k, 1] - y) < 1e-6)
                    return k;
            }
            return -1;
        }

        [Fact]
        public void BuildMirrorsFindsImagesOfScreenAndBuildingAndTheirHits()
        {
            skTopography topo = new skTopography();
            topo.BuildMirrors(50, 0);
            skMirror2D mb = topo.MirrorBlock;

            // The source (50, 0) mirrored in the screen line y = 20 lands at 2 · 20 − 0 = 40.
            int screen = FindImage(mb, 50, 40);
            Assert.True(screen >= 0);
            Assert.Equal(0.64, mb.ImageFactor[screen], 6);
            Assert.Equal(1, mb.ImageOrder[screen]);
            int hits = 0;
            for (int k = 0; k < mb.numHits; k++)
            {
                if (mb.HitImage[k] == screen)
                {
                    hits++;
                    Assert.Equal(0, mb.HitT1[k], 6);
                    Assert.Equal(0.502, mb.HitT2[k], 6);
                }
            }
            Assert.Equal(1, hits);
            Assert.True(FindImage(mb, 50, 72) >= 0);
            Assert.True(FindImage(mb, -38, 0) >= 0);
        }

        [Fact]
        public void RefreshKeepsToSidesOrdersDistanceAndRoom()
        {
            // Two facing walls: A reflects below y = 0, B above y = -10; a screen added both ways at y = 20
            skMirror2D mb = new skMirror2D(1, 1, 4, 20, 20, 100);
            // A second source is refused, as is the fifth mirror below.
            Assert.True(mb.AddSource(5, -5));
            Assert.False(mb.AddSource(0, 0));
            Assert.True(mb.AddReciever(20, 10, 20, -30));
            // The reflecting side lies right of the direction from first to second point: A runs
            // toward +x and reflects below, B runs toward −x and reflects above.
            Assert.True(mb.AddMirror(0, 0, 10, 0, 0.2F, 3, 2));
            Assert.True(mb.AddMirror(10, -10, 0, -10, 0.5F, 3, 1));
            Assert.True(mb.AddMirror(-100, 20, 100, 20, 0.36F, 4, 2));
            Assert.True(mb.AddMirror(100, 20, -100, 20, 0.36F, 4, 2));
            Assert.False(mb.AddMirror(0, 0, 1, 1, 0.36F, 4, 2));
            mb.Refresh();

            // First order: A, B and the front face of the screen; B allows no second order,
            // and the front face's image is not mirrored again in the back face
            Assert.Equal(0.8, mb.ImageFactor[FindImage(mb, 5, 5)], 6);
            Assert.Equal(0.5, mb.ImageFactor[FindImage(mb, 5, -15)], 6);
            Assert.Equal(2, mb.ImageMirror[FindImage(mb, 5, 45)]);
            Assert.Equal(3, mb.numImages);

            // The receiver line x = 20 from y = 10 to -30: A's image lights it below y = -10, B's above y = 0
            Assert.Equal(3, mb.numHits);
            // Hit fractions run along the receiver line from y = 10 over its length of 40: y = -10
            // is 0.5, y = -30 is 1 and y = 0 is 0.25.
            Assert.Equal(0.5, mb.HitT1[0], 6);
            Assert.Equal(1, mb.HitT2[0], 6);
            Assert.Equal(0, mb.HitT1[1], 6);
            Assert.Equal(0.25, mb.HitT2[1], 6);

            // Second order once B allows it: A and B mirror each other's image, the screen B's image
            mb.Order[1] = 2;
            mb.Refresh();
            int ba = FindImage(mb, 5, 15);
            // This is B's image (5, -15) mirrored in A: the factors multiply, the order is 2 and
            // the last mirror is A, index 0.
            Assert.Equal(0.5 * 0.8, mb.ImageFactor[ba], 6);
            Assert.Equal(2, mb.ImageOrder[ba]);
            Assert.Equal(0, mb.ImageMirror[ba]);
            // A's image mirrored in B lands at -25, and B's image in the screen lands at 2 · 20 +
            // 15 = 55.
            Assert.True(FindImage(mb, 5, -25) >= 0);
            Assert.True(FindImage(mb, 5, 55) >= 0);
            Assert.Equal(6, mb.numImages);

            mb.maxDist = 35;
            mb.Refresh();
            // With maxDist 35 the two screen images, 50 and 60 from the source, drop out, while
            // the four others lie within 20 of it.
            Assert.Equal(-1, FindImage(mb, 5, 45));
            Assert.Equal(-1, FindImage(mb, 5, 55));
            Assert.Equal(4, mb.numImages);

            // Highest order zero: the mirror reflects nothing
            mb.Order[0] = 0;
            mb.Refresh();
            Assert.Equal(-1, FindImage(mb, 5, 5));
        }
    }
}
