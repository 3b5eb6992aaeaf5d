namespace SoundKernel
{
    public class skTransFunc
    {
        public int SourceIndex;  // Index for relevant source
        public int I1;           // Start of sparse matrix for dense calculations
        public int J1;           // Start of sparse matrix for dense calculations
        public float[,,,] Contrib;
        public int Version;      // Handling of topping indices: 0 for no tops, 1 for tops on source, 2 for with view line from reciever, 3 for received top
        public double minX = -1000d;   // Minimum x
        public double minY = -1000d;   // Minimum y
        public double maxX = 1000d;    // Maximum x
        public double maxY = 1000d;    // Maximum y
        public int numI = 20;           // Number of x positions
        public int numJ = 20;           // Number of y positions

        // Structure constructor for dense matrix systems
        public skTransFunc(int nUnits, int nDetails)
        {
            // The first two sizes come from numI and numJ as initialised, 20 x 20. Changing those
            // fields later does not resize Contrib, and every entry starts at 0.
            Contrib = new float[numI, numJ, nUnits, nDetails];
            for (int i = 0; i < numI; i++)
            {
                for (int j = 0; j < numJ; j++)
                {
                    for (int u = 0; u < nUnits; u++)
                    {
                        for (int d = 0; d < nDetails; d++)
                            Contrib[i, j, u, d] = 0f;
                    }
                }
            }
        }
    }
}
