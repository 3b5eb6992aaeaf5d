namespace SoundKernel
{
    /// <summary>
    /// Mirror module: image sources of the 2D mirror method and the parts of the receiver lines they light.
    /// </summary>
    public class skMirror2D
    {
        public int maxSources;                  // Room for sources
        public int maxRecievers;                // Room for receiver lines
        public int maxMirrors;                  // Room for mirrors
        public int maxImages;                   // Room for image sources
        public int maxHits;                     // Room for hits
        public double maxDist;                  // Longest distance from the reflected point to its image

        public int numSources;
        public double[,] Sources;               // x, y
        public int numRecievers;
        public typGeoVector2D[] Recievers;      // Receiver lines
        public int numMirrors;
        public typGeoVector2D[] Mirrors;        // Reflecting on the right-hand side only
        public float[] Alpha;                   // Absorption coefficient
        public float[] Height;                  // Height of the mirror
        public int[] Order;                     // Highest reflection order using the mirror

        public int numImages;
        public double[,] Images;                // x, y
        public double[] ImageFactor;            // Product of the reflection factors
        public int[] ImageOrder;                // Reflection order
        public int[] ImageMirror;               // Last mirror reflecting the image

        public int numHits;
        public int[] HitImage;                  // Image lighting the receiver line
        public int[] HitReciever;               // Receiver line
        public double[] HitT1;                  // Start of the lit part along the line (0 to 1)
        public double[] HitT2;                  // End of the lit part along the line (0 to 1)

        public skMirror2D(int maxSources_, int maxRecievers_, int maxMirrors_, int maxImages_, int maxHits_, double maxDist_)
        {
            maxSources = maxSources_;
            maxRecievers = maxRecievers_;
            maxMirrors = maxMirrors_;
            maxImages = maxImages_;
            maxHits = maxHits_;
            maxDist = maxDist_;
            Sources = new double[maxSources, 2];
            Recievers = new typGeoVector2D[maxRecievers];
            Mirrors = new typGeoVector2D[maxMirrors];
            Alpha = new float[maxMirrors];
            Height = new float[maxMirrors];
            Order = new int[maxMirrors];
            Images = new double[maxImages, 2];
            ImageFactor = new double[maxImages];
            ImageOrder = new int[maxImages];
            ImageMirror = new int[maxImages];
            HitImage = new int[maxHits];
            HitReciever = new int[maxHits];
            HitT1 = new double[maxHits];
            HitT2 = new double[maxHits];
        }

        public bool AddSource(double x, double y)
        {
            if (numSources >= maxSources) return false;
            Sources[numSources, 0] = x;
            Sources[numSources, 1] = y;
            numSources++;
            return true;
        }

        public bool AddReciever(double x1, double y1, double x2, double y2)
        {
            if (numRecievers >= maxRecievers) return false;
            Recievers[numRecievers] = skGeo.CalcVector(x1, y1, x2, y2);
            numRecievers++;
            return true;
        }

        public bool AddMirror(double x1, double y1, double x2, double y2, float alpha, float h, int order)
        {
            if (numMirrors >= maxMirrors) return false;
            Mirrors[numMirrors] = skGeo.CalcVector(x1, y1, x2, y2);
            Alpha[numMirrors] = alpha;
            Height[numMirrors] = h;
            Order[numMirrors] = order;
            numMirrors++;
            return true;
        }

        /// <summary>
        /// Computes the image sources and the hits on the receiver lines anew.
        /// </summary>
        public void Refresh()
        {
            numImages = 0;
            numHits = 0;
            // First order: every source in every mirror.
            for (int s = 0; s < numSources; s++)
            {
                for (int m = 0; m < numMirrors; m++)
                {
                    AddImage(Sources[s, 0], Sources[s, 1], m, 1, 1);
                }
            }
            // Images of images, appended to the list while it is walked
            for (int k = 0; k < numImages; k++)
            {
                int m1 = ImageMirror[k];
                for (int m = 0; m < numMirrors; m++)
                {
                    // An image is mirrored again only in a different mirror, below both mirrors'
                    // order limits, and only if that mirror has an end on the reflecting side of
                    // the image's last mirror.
                    if (m != m1 && ImageOrder[k] < System.Math.Min(Order[m1], Order[m]) &&
                        (InFront(m1, Mirrors[m].X1, Mirrors[m].Y1) || InFront(m1, Mirrors[m].X2, Mirrors[m].Y2)))
                    {
                        AddImage(Images[k, 0], Images[k, 1], m, ImageOrder[k] + 1, ImageFactor[k]);
                    }
                }
            }
            for (int k = 0; k < numImages; k++)
            {
                // AddHit does not check maxHits itself; this guard keeps the hit arrays in bounds.
                for (int r = 0; r < numRecievers && numHits < maxHits; r++)
                {
                    AddHit(k, r);
                }
            }
        }

        // Strictly on the reflecting side of mirror m, not on its line
        private bool InFront(int m, double x, double y)
        {
            return skGeo.PointSide(Mirrors[m].X2, Mirrors[m].Y2, Mirrors[m].X1, Mirrors[m].Y1, x, y) == enVecSide.left;
        }

        // Mirrors the point (x, y) in mirror m
        private void AddImage(double x, double y, int m, int order, double factor)
        {
            typGeoVector2D M = Mirrors[m];
            // Order[m] = 0 keeps mirror m from making any image.
            if (numImages >= maxImages || order > Order[m] || !InFront(m, x, y)) return;
            // Foot of the perpendicular from the point onto the mirror line, treated as unbounded.
            // The mirror's ends only matter in AddHit. Mirror (0,0)-(10,0) and point (3,-4) give p
            // = 3 and image (3,4).
            double p = (x - M.X1) * M.uX + (y - M.Y1) * M.uY;
            double ix = 2 * (M.X1 + p * M.uX) - x;
            double iy = 2 * (M.Y1 + p * M.uY) - y;
            // The image lies twice the line distance away, so maxDist = 100 keeps points up to 50
            // from the mirror line.
            if ((ix - x) * (ix - x) + (iy - y) * (iy - y) > maxDist * maxDist) return;
            Images[numImages, 0] = ix;
            Images[numImages, 1] = iy;
            // Reflection factors multiply: two reflections with alpha 0.2 give 0.64.
            ImageFactor[numImages] = factor * (1 - Alpha[m]);
            ImageOrder[numImages] = order;
            ImageMirror[numImages] = m;
            numImages++;
        }

        // The part of receiver line r that image k lights through its mirror:
        // beyond the mirror's line and inside the wedge from the image through the mirror's ends
        private void AddHit(int k, int r)
        {
            typGeoVector2D M = Mirrors[ImageMirror[k]];
            typGeoVector2D R = Recievers[r];
            double ix = Images[k, 0];
            double iy = Images[k, 1];
            // Each row is an edge start, edge end and a reference point. Rows 0 and 1 keep the
            // side of the ray from the image holding the other mirror end.
            double[,] Edges = { { ix, iy, M.X1, M.Y1, M.X2, M.Y2 }, { ix, iy, M.X2, M.Y2, M.X1, M.Y1 }, { M.X1, M.Y1, M.X2, M.Y2, ix, iy } };
            double t1 = 0;
            double t2 = 1;
            for (int e = 0; e < 3; e++)
            {
                // f0 + t * (f1 - f0) >= 0 where the point at t stands on the kept side of the edge
                double ax = Edges[e, 2] - Edges[e, 0];
                double ay = Edges[e, 3] - Edges[e, 1];
                double inner = ax * (Edges[e, 5] - Edges[e, 1]) - ay * (Edges[e, 4] - Edges[e, 0]);
                // For the mirror line itself, the kept side is the one away from the image.
                if (e == 2) inner = -inner;
                double f0 = (ax * (R.Y1 - Edges[e, 1]) - ay * (R.X1 - Edges[e, 0])) * inner;
                double f1 = (ax * (R.Y2 - Edges[e, 1]) - ay * (R.X2 - Edges[e, 0])) * inner;
                // Equal values mean the receiver line runs parallel to the edge: it is wholly kept
                // or wholly lost.
                if (f0 == f1)
                {
                    if (f0 < 0) return;
                }
                else if (f1 > f0)
                {
                    // f0 / (f0 - f1) is where the sign changes. f0 = -2, f1 = 2 gives t = 0.5 as
                    // the new lower bound.
                    t1 = System.Math.Max(t1, f0 / (f0 - f1));
                }
                else
                {
                    t2 = System.Math.Min(t2, f0 / (f0 - f1));
                }
            }
            // An empty or single-point lit part is not recorded.
            if (t1 >= t2) return;
            HitImage[numHits] = k;
            HitReciever[numHits] = r;
            HitT1[numHits] = t1;
            HitT2[numHits] = t2;
            numHits++;
        }
    }
}
