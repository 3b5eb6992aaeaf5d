namespace SoundKernel
{
    public class skReciever
    {
        public enHeightBase ih;        // Height base for central reciever (0=Grd,3-m,H-top,B-Top)
        public double x0;          // x coordinate for central receiver
        public double y0;          // y coordinate for central receiver
        public double x1 = -1000d;      // low left x coordinate for computational grid
        public double y1 = -1000d;      // low left y coordinate for computational grid
        public double x2 = 1000d;       // up right x coordinate for computational grid
        public double y2 = 1000d;       // up right y coordinate for computational grid
        public float yi;           // y direction
        public float zi;           // z direction
        public float h = 4f;       // Height of reciever
        public float xi = 1f;      // x-components of  normal for flat grid
        public int Method;       // Calculation method
        public enDetailType DetailType;     // For smooth Gauss-Laguerre calculations: Types, equalized, whitenoise, various
        public int Version;      // For transfer functions, recalculation versions, full, partial, attenuation
        public int nu = 100;     // number of points (x-direction)
        public int nv = 100;     // number of points (y-direction)
        public float du = 10f;     // distance between points
        public float dv = 10f;     // distance between points
        public int numUnits = 1;                          // Integer values
        public typUnit[] Units = new typUnit[1];      // Noise unit definitions
        public int numDetail = 1;                         // Number of detailed frequency collumns
        public bool[,,] TMask = new bool[24, 7, 53];  // Mask for valid time parameters
        /// <summary>
        /// Allocated to match the initial nu, nv, numUnits and numDetail. The reset loops index by
        /// those fields, so they must not exceed these dimensions.
        /// </summary>
        public float[,,,] RecGrid = new float[100, 100, 1, 1];
        public System.Collections.ArrayList TransFuncs = new System.Collections.ArrayList();

        /// <summary>
        /// Field initializers run before this body, so the loops see nu = 100, nv = 100, numUnits =
        /// 1 and numDetail = 1.
        /// </summary>
        public skReciever()
        {
            // Some default values
            for (int iUnit = 0; iUnit < numUnits; iUnit++)
            {
                Units[iUnit].Unit = enSoundUnit.Leq;
                Units[iUnit].FW = enFreqWeight.A;
                Units[iUnit].f1 = 0.1f;
                Units[iUnit].f2 = 25000f;
                Units[iUnit].TW = enTimeWeight.none;
                Units[iUnit].Toler = 0f;
                Units[iUnit].L1 = 10f;
                Units[iUnit].L2 = 150f;
            }

            // Time mask. True if transferfunctions are to be calculated
            for (int ihour = 0; ihour < 24; ihour++)
            {
                // All 24 x 7 x 53 mask entries start true.
                for (int idow = 0; idow < 7; idow++)
                {
                    for (int iwoy = 0; iwoy < 53; iwoy++)
                        TMask[ihour, idow, iwoy] = true;
                }
            }

            // Reset receiver grid
            for (int iu = 0; iu < nu; iu++)
            {
                for (int iv = 0; iv < nv; iv++)
                {
                    for (int iUnit = 0; iUnit < numUnits; iUnit++)
                    {
                        // Every grid cell starts at -200 before any result is written.
                        for (int iDetail = 0; iDetail < numDetail; iDetail++)
                            RecGrid[iu, iv, iUnit, iDetail] = -200f;
                    }
                }
            }

            // Add structure element for transferfunction, needed for dense calculations (not virtual points)
            TransFuncs.Add(new skTransFunc(numUnits, 1));
        }
    }
}
