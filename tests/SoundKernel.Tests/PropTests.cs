/*
 * Tests skProp over its 27 bands. N2kR is checked on the default topography's section across road,
 * screen and building against the same line with those objects removed. AirAbs is checked at 100
 * and 1000.
 */
using Xunit;

namespace SoundKernel.Tests
{
    public class PropTests
    {
        [Fact]
        public void N2kRScreensTheBlockedLineAndPassesTheClearOne()
        {
            skTopography topo = new skTopography();
            double[] blocked = skProp.N2kR(topo.BuildSection(0, -100, 0, 100), 2, 4, false, 0);

            Assert.Equal(27, blocked.Length);
            Assert.True(blocked[0] < 1);
            for (int b = 1; b < 27; b++)
            {
                Assert.True(blocked[b] <= blocked[b - 1]);
            }
            // The highest band is screened down to a factor of 0.01, that is 20 dB.
            Assert.Equal(0.01, blocked[26], 6);

            topo.TopRoads.Clear();
            topo.TopScreens.Clear();
            topo.TopBuildings.Clear();
            double[] clear = skProp.N2kR(topo.BuildSection(0, -100, 0, 100), 2, 4, false, 0);
            // With the roads, screens and buildings cleared, every band passes unchanged.
            Assert.All(clear, f => Assert.Equal(1, f, 9));
        }

        [Fact]
        public void AirAbsGrowsWithFrequencyAndDistance()
        {
            double[] near = skProp.AirAbs(15, 70, 100);
            double[] far = skProp.AirAbs(15, 70, 1000);

            Assert.Equal(27, near.Length);
            for (int b = 0; b < 27; b++)
            {
                Assert.True(near[b] <= 0);
                Assert.True(far[b] < near[b]);
                if (b > 0) Assert.True(near[b] < near[b - 1]);
            }
            // At 100, band 16 loses between 0.3 and 0.6.
            Assert.InRange(near[16], -0.6, -0.3);
        }
    }
}
