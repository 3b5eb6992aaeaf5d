/*
 * End-to-end tests of skKernel.Calculate with one point source in a 10 x 10 receiver grid.
 * NewKernel builds the scene, and Run drives start and then proceed until the status leaves
 * running. Run returns the contributions of the grid's first transfer function, indexed by grid
 * column, row and two more indices held at 0 here. The tests check shadowing, the stop control,
 * source points and the frequency mask.
 */
using Xunit;

namespace SoundKernel.Tests
{
    public class KernelTests
    {
        // As a caller sets it up: one point source, a 10 x 10 grid x = -50 .. 40, y = -100 .. 80, met class 15 °C / 70 %
        private static skKernel NewKernel(double x0, double y0)
        {
            skKernel kernel = new skKernel();
            skSource source = new skSource();
            source.x0 = x0;
            source.y0 = y0;
            kernel.SoundSources.Clear();
            kernel.SoundSources.Add(source);
            skReciever grid = (skReciever)kernel.SoundRecievers[0];
            grid.x1 = -50;
            grid.y1 = -100;
            grid.nu = 10;
            grid.nv = 10;
            grid.du = 10;
            grid.dv = 20;
            skMetClass met = (skMetClass)kernel.MetClasses[0];
            met.Temp = 15;
            met.RH = 70;
            return kernel;
        }

        private static float[,,,] Run(skKernel kernel)
        {
            kernel.Calculate(skKernel.enCalcControl.start, 0.01);
            // The loop ends once the status is anything but running, so a run ended by stop does
            // not loop.
            while (kernel.RunStatus == skKernel.enRunStatus.running)
            {
                kernel.Calculate(skKernel.enCalcControl.proceed, 0.01);
            }
            return ((skTransFunc)((skReciever)kernel.SoundRecievers[0]).TransFuncs[0]).Contrib;
        }

        [Fact]
        public void CalculateFillsTheGridWithShadowsBehindScreenAndBuilding()
        {
            skKernel kernel = NewKernel(0, -200);
            float[,,,] c = Run(kernel);

            Assert.Equal(skKernel.enRunStatus.finished, kernel.RunStatus);
            // One point-pair per grid point: 10 x 10 = 100 for a single source point.
            Assert.Equal(100, kernel.ppDone);
            Assert.Equal(100, kernel.ppTarget);
            for (int i = 0; i < 10; i++)
            {
                // rows y = -100 .. 0 (j 0..5) stand before the screen at y = 20, rows y = 40 .. 80 (j 7..9) behind it
                Assert.True(c[i, 9, 0, 0] > 0);
                // Less than half the level in front means more than 3 dB of shadow.
                Assert.True(c[i, 7, 0, 0] * 2 < c[i, 5, 0, 0]);
            }
            for (int j = 8; j <= 9; j++)
            {
                // column x = 0 (i 5) behind the building
                Assert.True(c[5, j, 0, 0] * 2 < c[4, j, 0, 0]);
                Assert.True(c[5, j, 0, 0] * 2 < c[6, j, 0, 0]);
            }

            // Moving the source to (-50, -120) puts it 20 from the corner (-50, -100) instead of
            // about 112, so that corner must gain more than tenfold.
            float[,,,] moved = Run(NewKernel(-50, -120));
            Assert.True(moved[0, 0, 0, 0] > 10 * c[0, 0, 0, 0]);
        }

        [Fact]
        public void StopEndsTheRunSoProceedDoesNotGoOn()
        {
            skKernel kernel = NewKernel(0, -200);
            kernel.Calculate(skKernel.enCalcControl.start, 0);
            kernel.Calculate(skKernel.enCalcControl.stop, 0);
            kernel.Calculate(skKernel.enCalcControl.proceed, 10);

            // stop returns the kernel to ready, and the following proceed computes no point.
            Assert.Equal(skKernel.enRunStatus.ready, kernel.RunStatus);
            Assert.Equal(0, kernel.ppDone);
        }

        [Fact]
        public void SourcePointsShareTheSourceAndMaskedBandsAddNothing()
        {
            float[,,,] one = Run(NewKernel(0, -200));

            skKernel twoPoints = NewKernel(0, -200);
            skSource source = (skSource)twoPoints.SoundSources[0];
            // Two source points double the work (2 x 100 = 200), yet their sum matches the
            // one-point result, so the points share the source rather than each adding it in full.
            source.nv = 2;
            source.pGon = new double[2, 2];
            source.h = new float[2];
            float[,,,] two = Run(twoPoints);
            Assert.Equal(200, twoPoints.ppDone);
            Assert.Equal(one[3, 3, 0, 0], two[3, 3, 0, 0], 1e-9);

            skKernel masked = NewKernel(0, -200);
            for (int b = 0; b < masked.numFreq; b++)
            {
                // Only band 0 stays unmasked; it must still contribute, but less than a tenth of
                // all bands together.
                masked.FreqMask[b] = b != 0;
            }
            float[,,,] low = Run(masked);
            Assert.True(low[3, 3, 0, 0] > 0);
            Assert.True(low[3, 3, 0, 0] * 10 < one[3, 3, 0, 0]);
        }
    }
}
