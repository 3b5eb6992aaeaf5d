namespace SoundKernel
{
    public class skSource
    {
        public float z1;            // Max height for source segment
        public float z2;            // Min height for source segment
        public double x0;           // Central point x
        public double y0;           // Central point y
        public enHeightBase ih;     // Height base for central point (H0)
        public float h1;            // Height of t1 relative to h0
        public float h2;            // Height below bottom edge
        public enActType ActTyp;    // Actiivty type,ny: blast, moving, turbine, other
        public enPlaceType PlcTyp;  // Placement type, free, tracks, road, airfield
        public enAiming RetTyp;     // Retardation type, no, distance, tracks, road
        public double xi;           // x-direction for local grid & the direction for directive sources
        public double yi;           // y-direction for local grid & the direction for directive sources
        public float hi;            // Height of axle
        public float L;             // Length of non-point elements
        public double x1 = -100d;         // Lower left x
        public double y1 = -100d;         // Lower left y
        public double x2 = 100d;          // Upper right x
        public double y2 = 100d;          // upper right y
        public float dMin = 2f;           // Min distance for grid (about twice the side dimension)
        /// <summary>
        /// 13.89 m/s is 50 km/h, since 13.89 x 3.6 is about 50.
        /// </summary>
        public float V = 13.89f;          // Max speed (road 50 kmph, train: 200 kmph)
        public enQuantityUnit U = enQuantityUnit.ydt;
        public float Q = 1000f;   // Number y day
        public float[,,] TFac = new float[24, 7, 53];  // Adjustment factors for hour, Weekday, day-of-year
        public int numLok = 1;   // Number of locomotives
        public float ss_V0 = 1000f;
        public float ss_dV = -1f;
        public float ss_K = 1f;
        public int numSubs = 3;   // Number of subsources
        /// <summary>
        /// Sized for numSubs = 3. The constructor loop runs to numSubs, so the two must change
        /// together.
        /// </summary>
        public typSubSource[] Subs = new typSubSource[3];
        public int nv = 1;
        public double[,] pGon = new double[1, 2];
        public float[] h = new float[1];

        public skSource()
        {
            // Some default values
            for (int i = 0; i < numSubs; i++)
            {
                Subs[i].dH = 0f;                   // Source height relative to central point h0
                Subs[i].typF = 0;                  // Reference curve type, step=0, one-third=1
                Subs[i].firstF = 0;              // Frequency matrix position of first centre (63.Hz)
                Subs[i].numF = 25;               // Number of frequencies (63Hz to 10 kHz)
                Subs[i].numV = 5;                // Number of speeds (-30, -15, 0, 15, 30)
                Subs[i].numP = 2;                // Number of operating methods (light, heavy)
                Subs[i].typNoise = enSourceType.continous;   // 0 = continous, 1 = Impulsive
                Subs[i].Lw = 100f;                 // Sound power level
                Subs[i].Ls = 100f;                 // Sound current level
                Subs[i].Lf = 101f;                 // Frontwards reference level
                Subs[i].Li = 102f;                 // Idle motor reference level
                // dL is 25 x 5 x 2, matching numF, numV and numP above. The loop below is bounded
                // by numF and numV, so those must not exceed the array.
                Subs[i].dL = new float[25, 5, 2];    // Reference level matrix
                                                     // Emission reference matrix
                for (int dF = 0; dF < Subs[i].numF; dF++)
                {
                    for (int dV = 0; dV < Subs[i].numV; dV++)
                        Subs[i].dL[dF, dV, 0] = 0f;
                }
            }

            // Adjustment factor matrix
            for (int hour = 0; hour <= TFac.GetUpperBound(0); hour++)
            {
                // All 24 x 7 x 53 adjustment factors start at 1.
                for (int ldag = 0; ldag <= TFac.GetUpperBound(1); ldag++)
                {
                    for (int dayindex = 0; dayindex <= TFac.GetUpperBound(2); dayindex++)
                        TFac[hour, ldag, dayindex] = 1f;
                }
            }
            // pGon rows and h entries must number at least nv. Both are allocated for nv = 1.
            for (int s = 0; s < nv; s++)
            {
                pGon[s, 0] = 0d;
                pGon[s, 1] = 0d;
                h[s] = 0f;
            }
        }
    }
}
