/*
 * Holds a grid index over a square area and a table of link entries, both zero-filled by the
 * constructor. Link and LinkList are sized with literals, so nx, ny and numLinks must stay at or
 * below 201, 201 and 1000 for these loops.
 */
namespace SoundKernel
{
    public class skTopIndex
    {

        public double x1 = -1000d;             // Mindste x
        public double y1 = -1000d;             // Mindste y
        public double x2 = 1000d;              // Største x
        public double y2 = 1000d;              // Største y
        /// <summary>
        /// The defaults agree: (x2 - x1) / dx + 1 = 2000 / 10 + 1 = 201.
        /// </summary>
        public int nx = 201;                   // Antal med tilsvarende forskellige x
        public int ny = 201;                   // Antal med tilsvarende forskellige y
        public float dx = 10f;                 // Dimension i x-retning
        public float dy = 10f;                 // Dimension i y-retning
        public int[,,] Link = new int[201, 201, 2];
        public int numLinks = 1000;
        public int[,] LinkList = new int[1000, 4];

        public skTopIndex()
        {

            // Projektfelt
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                    Link[i, j, 0] = 0;
            }

            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                    Link[i, j, 1] = 0;
            }

            for (int h = 0; h < numLinks; h++)
                LinkList[h, 0] = 0;
            for (int h = 0; h < numLinks; h++)
                LinkList[h, 1] = 0;
            for (int h = 0; h < numLinks; h++)
                LinkList[h, 2] = 0;
            for (int h = 0; h < numLinks; h++)
                LinkList[h, 3] = 0;
        }
    }
}
