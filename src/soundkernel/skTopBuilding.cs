/*
 * Turns a rectangular block with a chosen roof shape into 3-D outline points, roof lines and 2-D
 * edge vectors, then cuts a height profile through them along a given line. The constructor stores
 * the placement and calls Refresh. OutLines, InLines, both vector arrays and the box x1..y2 are
 * derived there, so Refresh must run again after any field change. GetSection reads only those
 * derived arrays, crossing them with skGeo.CleanCross. It returns the crossings sorted by distance
 * as a typTerrSection.
 */
namespace SoundKernel
{
    public class skTopBuilding
    {

        public double x1;
        public double y1;
        public double x2;
        public double y2;
        public double x0;
        public double y0;
        public enHeightBase ih;
        /// <summary>
        /// h is the top roof height, l is the extent along the unit direction (xi, yi) and w is the
        /// extent across it. ar is a roof slope angle in degrees, as used through Sin in Refresh.
        /// </summary>
        public float h;
        public float l;
        public float w;
        public float xi;
        public float yi;
        public enRoofType ir;
        public float ar;
        /// <summary>
        /// OutLines is a closed polygon whose last point joins the first. InLines holds roof lines
        /// as consecutive start/end pairs.
        /// </summary>
        public typPoint[] OutLines;
        public typPoint[] InLines;
        public typGeoVector2D[] InVectors;
        public typGeoVector2D[] OutVectors;

        public skTopBuilding(double x0_, double y0_, enHeightBase ih_, float h_, float l_, float w_, float xi_, float yi_, enRoofType ir_, float ar_)
        {
            x0 = x0_;
            y0 = y0_;
            ih = ih_;
            h = h_;
            l = l_;
            w = w_;
            xi = xi_;
            yi = yi_;
            ir = ir_;
            ar = ar_;
            Refresh();
        }

        public void Refresh()
        {
            // A zero size falls back to 12 by 8, and a zero direction to (1, 0). Any other
            // direction is scaled to unit length, so repeated calls leave it unchanged.
            if (l == 0f)
            {
                l = 12f;
            }
            if (w == 0f)
            {
                w = 8f;
            }
            if (xi == 0f & yi == 0f)
            {
                xi = 1f;
            }
            else
            {
                float L = (float)System.Math.Sqrt(xi * xi + yi * yi);
                xi /= L;
                yi /= L;
            }
            // Pts[0..3] go around the rectangle: with centre (0,0), direction (1,0), l = 12 and w
            // = 8 they are (-6,-4), (6,-4), (6,4) and (-6,4). Pts[4] and Pts[5] are ridge ends,
            // used only for gabled and hip roofs.
            typPoint[] Pts = new typPoint[6];
            Pts[0].X = x0 - l / 2f * xi + w / 2f * yi;
            Pts[0].Y = y0 - w / 2f * xi - l / 2f * yi;
            Pts[1].X = x0 + l / 2f * xi + w / 2f * yi;
            Pts[1].Y = y0 - w / 2f * xi + l / 2f * yi;
            Pts[2].X = x0 + l / 2f * xi - w / 2f * yi;
            Pts[2].Y = y0 + w / 2f * xi + l / 2f * yi;
            Pts[3].X = x0 - l / 2f * xi - w / 2f * yi;
            Pts[3].Y = y0 + w / 2f * xi - l / 2f * yi;
            if (ir == enRoofType.gabled | ir == enRoofType.hiproof)
            {
                // Ridge ends are corner averages whose weights sum to 1. Gabled (ri = 0) puts them
                // mid short side, at (-6,0) and (6,0) in the example. Hiproof moves each inward by
                // w/2: ri = 8/48 ≈ 0.167 and re ≈ 0.333 give (-2,0) and (2,0).
                double re = 0.5;
                double ri = 0d;
                if (ir == enRoofType.hiproof)
                {
                    ri = w / 4f / l;
                    re = 0.5 - ri;
                }
                Pts[4].X = re * Pts[0].X + ri * Pts[1].X + ri * Pts[2].X + re * Pts[3].X;
                Pts[4].Y = re * Pts[0].Y + ri * Pts[1].Y + ri * Pts[2].Y + re * Pts[3].Y;
                Pts[5].X = ri * Pts[0].X + re * Pts[1].X + re * Pts[2].X + ri * Pts[3].X;
                Pts[5].Y = ri * Pts[0].Y + re * Pts[1].Y + re * Pts[2].Y + ri * Pts[3].Y;
                // Eaves drop from h over half the width, e.g. h = 10, w = 8 and ar = 30 give hr =
                // 8.
                float hr = h - w / 2f * (float)System.Math.Sin(System.Math.PI / 180d * ar);
                Pts[0].Z = hr;
                Pts[1].Z = hr;
                Pts[2].Z = hr;
                Pts[3].Z = hr;
                Pts[4].Z = h;
                Pts[5].Z = h;
            }
            else
            {
                // One slope spans the full width, so the same input gives hr = 6. slant_left keeps
                // the Pts[0]-Pts[1] side high and slant_right the Pts[2]-Pts[3] side; any other
                // type is flat at h.
                float hr = h - w * (float)System.Math.Sin(System.Math.PI / 180d * ar);
                if (ir == enRoofType.slant_left)
                {
                    Pts[0].Z = h;
                    Pts[1].Z = h;
                    Pts[2].Z = hr;
                    Pts[3].Z = hr;
                }
                else if (ir == enRoofType.slant_right)
                {
                    Pts[0].Z = hr;
                    Pts[1].Z = hr;
                    Pts[2].Z = h;
                    Pts[3].Z = h;
                }
                else
                {
                    Pts[0].Z = h;
                    Pts[1].Z = h;
                    Pts[2].Z = h;
                    Pts[3].Z = h;
                }
            }
            if (ir == enRoofType.gabled)
            {
                // The gabled outline passes through the ridge ends on the short sides, so wall
                // tops in GetSection rise to h there. The ridge is the only inner line.
                OutLines = new typPoint[6];
                MapPointToPoint(Pts[0], ref OutLines[0]);
                MapPointToPoint(Pts[1], ref OutLines[1]);
                MapPointToPoint(Pts[5], ref OutLines[2]);
                MapPointToPoint(Pts[2], ref OutLines[3]);
                MapPointToPoint(Pts[3], ref OutLines[4]);
                MapPointToPoint(Pts[4], ref OutLines[5]);
                InLines = new typPoint[2];
                MapPointToPoint(Pts[4], ref InLines[0]);
                MapPointToPoint(Pts[5], ref InLines[1]);
            }
            else if (ir == enRoofType.hiproof)
            {
                OutLines = new typPoint[4];
                MapPointToPoint(Pts[0], ref OutLines[0]);
                MapPointToPoint(Pts[1], ref OutLines[1]);
                MapPointToPoint(Pts[2], ref OutLines[2]);
                MapPointToPoint(Pts[3], ref OutLines[3]);
                // Five pairs: the ridge plus one hip from each corner to its nearer ridge end.
                InLines = new typPoint[10];
                MapPointToPoint(Pts[4], ref InLines[0]);
                MapPointToPoint(Pts[5], ref InLines[1]);
                MapPointToPoint(Pts[0], ref InLines[2]);
                MapPointToPoint(Pts[4], ref InLines[3]);
                MapPointToPoint(Pts[1], ref InLines[4]);
                MapPointToPoint(Pts[5], ref InLines[5]);
                MapPointToPoint(Pts[2], ref InLines[6]);
                MapPointToPoint(Pts[5], ref InLines[7]);
                MapPointToPoint(Pts[3], ref InLines[8]);
                MapPointToPoint(Pts[4], ref InLines[9]);
            }
            else
            {
                OutLines = new typPoint[4];
                MapPointToPoint(Pts[0], ref OutLines[0]);
                MapPointToPoint(Pts[1], ref OutLines[1]);
                MapPointToPoint(Pts[2], ref OutLines[2]);
                MapPointToPoint(Pts[3], ref OutLines[3]);
                InLines = new typPoint[0];
            }
            x1 = OutLines[0].X;
            y1 = OutLines[0].Y;
            x2 = x1;
            y2 = y1;
            int ne = OutLines.GetLength(0);
            for (int i = 1; i < ne; i++)
            {
                x1 = System.Math.Min(x1, OutLines[i].X);
                y1 = System.Math.Min(y1, OutLines[i].Y);
                x2 = System.Math.Max(x2, OutLines[i].X);
                y2 = System.Math.Max(y2, OutLines[i].Y);
            }

            OutVectors = new typGeoVector2D[ne];
            for (int i = 0; i <= ne - 2; i++)
                OutVectors[i] = skGeo.CalcVector(OutLines[i].X, OutLines[i].Y, OutLines[i + 1].X, OutLines[i + 1].Y);
            // The closing edge runs from the last point back to the first, so OutVectors[i] always
            // starts at OutLines[i]. GetSection relies on that index match for heights.
            OutVectors[ne - 1] = skGeo.CalcVector(OutLines[ne - 1].X, OutLines[ne - 1].Y, OutLines[0].X, OutLines[0].Y);
            int qi = InLines.Length;
            InVectors = new typGeoVector2D[qi / 2];
            if (qi > 1)
            {
                for (int i = 0; i <= qi - 2; i += 2)
                    InVectors[i / 2] = skGeo.CalcVector(InLines[i].X, InLines[i].Y, InLines[i + 1].X, InLines[i + 1].Y);
            }
        }

        private void MapPointToPoint(typPoint From, ref typPoint To)
        {
            To.X = From.X;
            To.Y = From.Y;
            To.Z = From.Z;
        }

        /// <summary>
        /// Distances are measured from (fx, fy). If no outline edge is crossed strictly between the
        /// ends, the result has one default element and roof lines are never checked.
        /// </summary>
        public typTerrSection GetSection(double fx, double fy, double tx, double ty)
        {
            var Sect = default(typTerrSection);
            Sect.Elem = new typTerrElement[1];
            int vi = 0;
            int no = OutLines.Length;
            int ni = InLines.Length / 2;
            double[] Dists = new double[no + ni];
            double[] Heights = new double[no + ni];
            enGroundType[] Ground = new enGroundType[no + ni];
            enTopSegType[] SegType = new enTopSegType[no + ni];
            typGeoVector2D Ray = skGeo.CalcVector(fx, fy, tx, ty);
            for (int i = 0; i < no; i++)
            {
                double xc = 0d;
                double yc = 0d;
                if (skGeo.CleanCross(fx, fy, tx, ty, OutVectors[i].X1, OutVectors[i].Y1, OutVectors[i].X2, OutVectors[i].Y2, ref xc, ref yc))
                {
                    // Crossings at the start point or beyond the far end are dropped. A line
                    // through a corner meets both adjacent edges, which gives two entries at the
                    // same distance.
                    double dc = System.Math.Sqrt((xc - fx) * (xc - fx) + (yc - fy) * (yc - fy));
                    if (dc > 0d & dc < Ray.D)
                    {
                        double dr = 1d;
                        // dr is the crossing's fraction along the edge, measured on the edge's
                        // longer axis so a near-vertical edge does not divide by a tiny x span.
                        // The wall top height is interpolated between the edge's end Z values.
                        if (System.Math.Abs(OutVectors[i].X1 - OutVectors[i].X2) > System.Math.Abs(OutVectors[i].Y1 - OutVectors[i].Y2))
                            dr = (xc - OutVectors[i].X1) / (OutVectors[i].X2 - OutVectors[i].X1);
                        else
                            dr = (yc - OutVectors[i].Y1) / (OutVectors[i].Y2 - OutVectors[i].Y1);
                        double h1 = OutLines[i].Z;
                        double h2;
                        if (i == no - 1)
                            h2 = OutLines[0].Z;
                        else
                            h2 = OutLines[i + 1].Z;
                        Heights[vi] = h1 + dr * (h2 - h1);
                        Dists[vi] = dc;
                        Ground[vi] = enGroundType.hard;
                        SegType[vi] = enTopSegType.housewall;
                        vi += 1;
                    }
                }
            }

            if (vi > 0)
            {
                for (int i = 0; i < ni; i++)
                {
                    double xc = 0d;
                    double yc = 0d;
                    if (skGeo.CleanCross(fx, fy, tx, ty, InVectors[i].X1, InVectors[i].Y1, InVectors[i].X2, InVectors[i].Y2, ref xc, ref yc))
                    {
                        double dc = System.Math.Sqrt((xc - fx) * (xc - fx) + (yc - fy) * (yc - fy));
                        if (dc > 0d & dc < Ray.D)
                        {
                            double dr = 1d;
                            if (System.Math.Abs(InVectors[i].X1 - InVectors[i].X2) > System.Math.Abs(InVectors[i].Y1 - InVectors[i].Y2))
                                dr = (xc - InVectors[i].X1) / (InVectors[i].X2 - InVectors[i].X1);
                            else
                                dr = (yc - InVectors[i].Y1) / (InVectors[i].Y2 - InVectors[i].Y1);
                            // A hip from an eave at 8 to a ridge end at 10, crossed halfway, gives
                            // 9.
                            double h1 = InLines[2 * i].Z;
                            double h2 = InLines[2 * i + 1].Z;
                            Heights[vi] = h1 + dr * (h2 - h1);
                            Dists[vi] = dc;
                            Ground[vi] = enGroundType.hard;
                            SegType[vi] = enTopSegType.roof;
                            vi += 1;
                        }
                    }
                }
            }
            else
            {
                return Sect;
            }

            // Sorting the first vi distances permutes idx alongside them, so Heights[idx[i]]
            // belongs to Dists[i].
            int[] idx = new int[no + ni];
            for (int i = 0; i < vi; i++)
                idx[i] = i;
            System.Array.Sort(Dists, idx, 0, vi);
            // Ground-level points 0.1 before the first and after the last crossing bracket the
            // profile. Example: a flat block at h = 10 from above, crossed by (-20,0)→(20,0),
            // gives (13.9, 0), (14, 10), (26, 10) and (26.1, 0).
            Sect.Elem = new typTerrElement[vi + 2];
            int ci = idx[0];
            Sect.Elem[0].dist_h = (float)Dists[0] - 0.1f;
            Sect.Elem[0].height = 0f;
            Sect.Elem[0].GroundType = enGroundType.hard;
            Sect.Elem[0].SegType = enTopSegType.housewall;
            for (int i = 0; i < vi; i++)
            {
                ci = idx[i];
                Sect.Elem[i + 1].dist_h = (float)Dists[i];
                Sect.Elem[i + 1].height = (float)Heights[ci];
                Sect.Elem[i + 1].GroundType = enGroundType.hard;
                Sect.Elem[i + 1].SegType = enTopSegType.roof;
            }

            // All inner elements are typed roof first, then the last crossing is retyped as
            // housewall to match the opening one.
            Sect.Elem[vi].SegType = enTopSegType.housewall;
            Sect.Elem[vi + 1].dist_h = Sect.Elem[vi].dist_h + 0.1f;
            Sect.Elem[vi + 1].height = 0f;
            Sect.Elem[vi + 1].GroundType = enGroundType.unknown;
            Sect.Elem[vi + 1].SegType = enTopSegType.nothing;
            return Sect;
        }
    }
}
