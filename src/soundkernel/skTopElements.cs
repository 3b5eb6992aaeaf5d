/*
 * Builds terrain profiles along a straight path between two points, one kind of terrain element at
 * a time. skTopGrid samples a height and ground-type raster along the path using bilinear
 * interpolation. skTopScreen and skTopRoad find where the path crosses their polyline segments and
 * emit break points (horizontal distance from the start, height, ground type, segment type) around
 * each crossing. Screens and roads need Refresh after their vertices change, because GetSection
 * reads the cached segment vectors.
 */
using System;

namespace SoundKernel
{
    /// <summary>
    /// Raster of heights plus ground, forest and roughness types: nx × ny cells starting at (x1,
    /// y1) with spacing dx and dy.
    /// </summary>
    public class skTopGrid
    {
        public double x1;
        public double y1;
        public double x2;
        public double y2;
        public float a;
        public int nx;
        public int ny;
        public float dx;
        public float dy;

        public float[,] zGrid;
        public enGroundType[,] mGrid;
        public enForestType[,] sGrid;
        public enRoughness[,] rGrid;

        public skTopGrid(double x1_, double y1_, double x2_, double y2_, float a_, int nx_, int ny_, float dx_, float dy_, float z_, enGroundType m_, enForestType s_, enRoughness r_)
        {
            this.x1 = x1_;
            this.y1 = y1_;
            this.x2 = x2_;
            this.y2 = y2_;
            this.a = a_;
            this.nx = nx_;
            this.ny = ny_;
            this.dx = dx_;
            this.dy = dy_;

            // Every cell starts with the single height and types passed to the constructor.
            zGrid = new float[nx_, ny_];
            mGrid = new enGroundType[nx_, ny_];
            sGrid = new enForestType[nx_, ny_];
            rGrid = new enRoughness[nx_, ny_];

            for (int i = 0; i < nx_; i++)
            {
                for (int j = 0; j < ny_; j++)
                {
                    this.zGrid[i, j] = z_;
                    this.mGrid[i, j] = m_;
                    this.sGrid[i, j] = s_;
                    this.rGrid[i, j] = r_;
                }
            }
        }

        /// <summary>
        /// Samples the grid along the path and returns one ground element per kept sample, with
        /// dist_h measured from (fx, fy).
        /// </summary>
        public typTerrSection GetSection(double fx, double fy, double tx, double ty)
        {
            typTerrSection sct = new typTerrSection();

            double dx = tx - fx;
            double dy = ty - fy;
            double dist = Math.Sqrt(dx * dx + dy * dy);

            // Sample spacing is roughly the finer grid spacing, with at least the two end points.
            // A path 100 long with dx = dy = 10 gives np 10 and steps of 100/9 ≈ 11.1.
            int np = (int)(dist / Math.Min(this.dx, this.dy));
            if (np < 2)
            {
                np = 2;
            }

            double sx = dx / (np - 1);
            double sy = dy / (np - 1);
            double d1 = dist / (np - 1);

            typPoint[] pnt = new typPoint[np];

            double[] hx = new double[np];
            enGroundType[] mx = new enGroundType[np];

            float z1;

            enGroundType m1;

            GetTopPoint(fx, fy, out z1, out m1);
            pnt[0].X = fx; pnt[0].Y = fy; pnt[0].Z = z1; hx[0] = 0; mx[0] = m1;
            int k = 1;

            double x = fx;
            double y = fy;
            double d = 0;

            // Covers interior samples only; the end point is added after the loop at its exact
            // distance dist.
            for (int i = 1; i < np - 1; i++)
            {
                x = x + sx;
                y = y + sy;
                d = d + d1;

                GetTopPoint(x, y, out z1, out m1);
                // Collapses flat runs. When the new height matches the last two kept points and
                // those two share a ground type, the last kept point is overwritten. Heights 5, 5,
                // 5, 5 therefore keep only the first sample and the latest one.
                if (k > 1 && z1 == pnt[k - 1].Z && z1 == pnt[k - 2].Z && mx[k - 2] == mx[k - 1])
                {
                    k--;
                }
                pnt[k].X = x; pnt[k].Y = y; pnt[k].Z = z1; hx[k] = d; mx[k] = m1; k++;
            }

            GetTopPoint(tx, ty, out z1, out m1);
            pnt[k].X = tx; pnt[k].Y = ty; pnt[k].Z = z1; hx[k] = dist; mx[k] = m1; k++;

            // k never exceeds np, and Elem holds only the kept points.
            sct.Elem = new typTerrElement[k];
            for (int i = 0; i < k; i++)
            {
                sct.Elem[i].dist_h = (float)hx[i];
                sct.Elem[i].height = (float)pnt[i].Z;
                sct.Elem[i].GroundType = mx[i];
                sct.Elem[i].SegType = enTopSegType.ground;
            }

            return sct;
        }

        /// <summary>
        /// Interpolates height bilinearly inside cell (i, j) and takes the ground type from corner
        /// [i, j] without interpolating. Cell indices below 0, or at nx-1 or ny-1 and above, return
        /// height 0 and type D.
        /// </summary>
        public void GetTopPoint(double X, double Y, out float Z, out enGroundType m)
        {
            Z = 0;
            m = enGroundType.D;

            int i = (int)((X - this.x1) / this.dx);
            if (i < 0 | i >= nx - 1) { return; }
            int j = (int)((Y - this.y1) / this.dy);
            if (j < 0 | j >= ny - 1) { return; }

            // Fractional position inside the cell. With x1 at 0, dx 10 and X 25, i is 2 and xf is
            // 0.5.
            double xf = ((X - this.x1) % dx) / dx;
            double yf = ((Y - this.y1) % dy) / dy;

            double pZ = (1 - xf) * (1 - yf) * this.zGrid[i, j] +
                 xf * (1 - yf) * this.zGrid[i + 1, j] +
                 yf * (1 - xf) * this.zGrid[i, j + 1] +
                 xf * yf * this.zGrid[i + 1, j + 1];

            Z = (float)pZ;
            m = this.mGrid[i, j];
        }
    }

    /// <summary>
    /// Surface area with a default extent of ±1000 around the origin; the constructor only zeroes
    /// its 10 polygon vertices.
    /// </summary>
    public class skTopSurface
    {
        public double x1 = -1000;
        public double y1 = -1000;
        public double x2 = +1000;
        public double y2 = +1000;
        public float z1;
        public float z2;
        public float a = 90;

        public enTopAct ia;
        public enHeightBase ih;

        public float hz;
        public float izx;
        public float izy;

        public int nv = 10;
        public double[,] pGon = new double[10, 2];

        public enGroundType m;
        public enForestType r;
        public enRoughness s;

        public skTopSurface()
        {
            for (int i = 0; i < nv; i++)
            {
                pGon[i, 0] = 0;
                pGon[i, 1] = 0;
            }
        }
    }

    /// <summary>
    /// Screen wall along a polyline with per-vertex heights h1 and h2. Ground type m is used for
    /// the mound points, and m1 and m2 for the two wall faces.
    /// </summary>
    public class skTopScreen
    {
        public double x1;
        public double y1;
        public double x2;
        public double y2;
        public float a;
        public enGroundType m;
        public enGroundType m1;
        public enGroundType m2;
        public enHeightBase ih;

        public int nv;
        public double[,] pGon;
        public float[] h1;
        public float[] h2;
        public typGeoVector2D[] Vector;

        public skTopScreen(double x1_, double y1_, double x2_, double y2_, float a_, enGroundType m_, enGroundType m1_, enGroundType m2_, enHeightBase ih_, float h1_, float h2_)
        {
            this.x1 = x1_;
            this.y1 = y1_;
            this.x2 = x2_;
            this.y2 = y2_;
            this.a = a_;
            this.m = m_;
            this.m1 = m1_;
            this.m2 = m2_;
            this.ih = ih_;

            // The constructor makes a single straight segment from (x1, y1) to (x2, y2), with the
            // same heights at both ends.
            nv = 2;

            pGon = new double[nv, 2];
            h1 = new float[nv];
            h2 = new float[nv];

            pGon[0, 0] = x1_;
            pGon[0, 1] = y1_;
            h1[0] = h1_;
            h2[0] = h2_;
            pGon[1, 0] = x2_;
            pGon[1, 1] = y2_;
            h1[1] = h1_;
            h2[1] = h2_;
            Refresh();
        }

        /// <summary>
        /// Recomputes one segment vector per pair of consecutive vertices. GetSection uses these,
        /// so call this after changing pGon or nv.
        /// </summary>
        public void Refresh()
        {
            this.Vector = new typGeoVector2D[this.nv - 1];
            for (int i = 0; i < this.nv - 1; i++)
            {
                this.Vector[i] = skGeo.CalcVector(this.pGon[i, 0], this.pGon[i, 1], this.pGon[i + 1, 0], this.pGon[i + 1, 1]);
            }
        }

        /// <summary>
        /// For each segment the path crosses, adds up to five profile points around the crossing at
        /// distance d from (fx, fy). Points from several segments are appended in segment order,
        /// without sorting.
        /// </summary>
        public typTerrSection GetSection(double fx, double fy, double tx, double ty)
        {
            typTerrSection sct = new typTerrSection();
            // If no point falls within range, the section keeps this single default element.
            sct.Elem = new typTerrElement[1];

            int n = 0;
            // Five points per crossing fit, since there are nv - 1 segments.
            double[] hx = new double[nv * 6];
            double[] hg = new double[nv * 6];
            enGroundType[] mx = new enGroundType[nv * 6];
            enTopSegType[] st = new enTopSegType[nv * 6];

            typGeoVector2D Vec1 = skGeo.CalcVector(fx, fy, tx, ty);

            for (int i = 0; i < this.nv - 1; i++)
            {
                double cX = 0;
                double cY = 0;
                if (skGeo.CleanCross(fx, fy, tx, ty, Vector[i].X1, Vector[i].Y1, Vector[i].X2, Vector[i].Y2,
                                     ref cX, ref cY) == true)
                {
                    enGroundType m1;
                    enGroundType m2;
                    // The side the path arrives from decides which wall face type comes first
                    // along the path.
                    if (skGeo.HitSide(Vec1.uX, Vec1.uY, this.Vector[i].uX, this.Vector[i].uY) == enVecSide.right)
                    {
                        m1 = this.m1;
                        m2 = this.m2;
                    }
                    else
                    {
                        m1 = this.m2;
                        m2 = this.m1;
                    }

                    // kb = 1/sin of the angle between path and segment, which stretches
                    // across-wall widths into distances along the path. A perpendicular crossing
                    // gives 1 and a 30° crossing gives 2. Near-parallel paths use 1e10, which
                    // pushes the offset points out of the path range.
                    double cosb = Vec1.uX * this.Vector[i].uX + Vec1.uY * this.Vector[i].uY;
                    double kb = 10000000000;
                    if (1 - Math.Abs(cosb) > 0.0000000001)
                    {
                        kb = 1 / Math.Sqrt(1 - cosb * cosb);
                    }
                    // Half the wall thickness along the path: 0.1 scaled by kb.
                    double kk = kb * 0.1;
                    double hh = 0;

                    // Horizontal run of the mound for a slope angle a in degrees between 1 and 89;
                    // other angles give no mound width. With a at 45, h1 of 2 and kb of 1, hh is
                    // 2.
                    if (this.a > 1 && this.a < 89)
                    {
                        hh = kb * this.h1[i] / Math.Tan((this.a / 180.0) * Math.PI);
                    }

                    double d = Math.Sqrt((cX - fx) * (cX - fx) + (cY - fy) * (cY - fy));
                    // Points go at d-kk-hh, d-kk, d, d+kk and d+kk+hh, each kept only if it lies
                    // within 0..Vec1.D. With d at 50 and the numbers above, they fall at 47.9,
                    // 49.9, 50, 50.1 and 52.1.
                    double dd = d - kk - hh;

                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = 0;
                        mx[n] = this.m;
                        st[n] = enTopSegType.mound;
                        n++;
                    }

                    // The wall profile rises to h1 at d-kk, takes h2 at the crossing and returns
                    // to h1 at d+kk before dropping to 0.
                    dd = d - kk;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.h1[i];
                        mx[n] = m1;
                        st[n] = enTopSegType.screenwall;
                        n++;
                    }
        
                    dd = d;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.h2[i];
                        mx[n] = m2;
                        st[n] = enTopSegType.screenwall;
                        n++;
                    }

                    dd = d + kk;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.h1[i];
                        mx[n] = this.m;
                        st[n] = enTopSegType.mound;
                        n++;
                    }

                    dd = d + kk + hh;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = 0;
                        mx[n] = enGroundType.unknown;
                        st[n] = enTopSegType.nothing;
                        n++;
                    }
                }
            }

            if (n == 0) return sct;

            sct.Elem = new typTerrElement[n];
            for (int i = 0; i < n; i++)
            {
                sct.Elem[i].dist_h = (float)hx[i];
                sct.Elem[i].height = (float)hg[i];
                sct.Elem[i].GroundType = mx[i];
                sct.Elem[i].SegType = st[i];
            }

            return sct;
        }

    }

    /// <summary>
    /// Road along a polyline: a roadway of width b at height hs, side strips of widths b1 and b2
    /// raised by ht, and ditches of depth g whose sides slope at angle a.
    /// </summary>
    public class skTopRoad
    {
        public double x1;
        public double y1;
        public double x2;
        public double y2;
        public float a;
        public float b;
        public float g;
        public float ht;
        public float b1;
        public float b2;
        public enGroundType m1;
        public enGroundType m2;
        public enGroundType m3;
        public enHeightBase ih;

        public int nv;
        public double[,] pGon;
        public float[] hs;
        public float[] dos;
        public float[] tb;
        public typGeoVector2D[] Vector;

        public skTopRoad(double x1_, double y1_, double x2_, double y2_, float a_, float b_, float g_, float ht_, float b1_, float b2_, enGroundType m1_, enGroundType m2_, enGroundType m3_, enHeightBase ih_, float hs_)
        {
            this.x1 = x1_;
            this.y1 = y1_;
            this.x2 = x2_;
            this.y2 = y2_;
            this.a = a_;
            this.b = b_;
            this.g = g_;
            this.ht = ht_;
            this.b1 = b1_;
            this.b2 = b2_;
            this.m1 = m1_;
            this.m2 = m2_;
            this.m3 = m3_;
            this.ih = ih_;

            // A single straight segment with the same road height hs at both ends; dos and tb
            // start at zero.
            nv = 2;
            pGon = new double[nv, 2];
            hs = new float[nv];
            dos = new float[nv];
            tb = new float[nv];
            pGon[0, 0] = x1_;
            pGon[0, 1] = y1_;
            hs[0] = hs_;
            dos[0] = 0;
            tb[0] = 0;
            pGon[1, 0] = x2_;
            pGon[1, 1] = y2_;
            hs[1] = hs_;
            dos[1] = 0;
            tb[1] = 0;
            Refresh();
        }

        /// <summary>
        /// Recomputes the segment vectors that GetSection reads; call it after changing pGon or nv.
        /// </summary>
        public void Refresh()
        {
            this.Vector = new typGeoVector2D[this.nv - 1];
            for (int i = 0; i < this.nv - 1; i++)
            {
                this.Vector[i] = skGeo.CalcVector(this.pGon[i, 0], this.pGon[i, 1], this.pGon[i + 1, 0], this.pGon[i + 1, 1]);
            }
        }

        /// <summary>
        /// For each crossed segment, emits up to eleven points outlining the cross-section from
        /// near side to far side. Going outward on each side from the roadway edge come a strip
        /// step, the strip outer edge, the ditch bottom and the outer edge. The near side has the
        /// same steps mirrored, and the centre line lies between the two sides.
        /// </summary>
        public typTerrSection GetSection(double fx, double fy, double tx, double ty)
        {
            typTerrSection sct = new typTerrSection();
            sct.Elem = new typTerrElement[1];

            int n = 0;
            double[] hx = new double[nv * 11];
            double[] hg = new double[nv * 11];
            enGroundType[] mx = new enGroundType[nv * 11];
            enTopSegType[] st = new enTopSegType[nv * 11];

            typGeoVector2D Vec1 = skGeo.CalcVector(fx, fy, tx, ty);

            for (int i = 0; i < this.nv - 1; i++)
            {
                double cX = 0;
                double cY = 0;
                if (skGeo.CleanCross(fx, fy, tx, ty, Vector[i].X1, Vector[i].Y1, Vector[i].X2, Vector[i].Y2,
                                     ref cX, ref cY) == true)
                {

                    double cosb = Vec1.uX * this.Vector[i].uX + Vec1.uY * this.Vector[i].uY;
                    double kb = 10000000000;
                    if (1 - Math.Abs(cosb) > 0.0000000001)
                    {
                        kb = 1 / Math.Sqrt(1 - cosb * cosb);
                    }
                    // Half the roadway width, measured along the path.
                    double kk = kb * this.b / 2;

                    double wb1, wb2;
                    // Strip widths are swapped by arrival side, so wb1 is the strip met first.
                    if (skGeo.HitSide(Vec1.uX, Vec1.uY, this.Vector[i].uX, this.Vector[i].uY) == enVecSide.right)
                    {
                        wb1 = kb * this.b1;
                        wb2 = kb * this.b2;
                    }
                    else
                    {
                        wb1 = kb * this.b2;
                        wb2 = kb * this.b1;
                    }

                    // Horizontal run of one ditch side for depth g; it stays 0 unless g > 0 and a
                    // lies between 1 and 89 degrees.
                    double kd = 0;
                    if (this.g > 0 && this.a > 1 && this.a < 89)
                    {
                        kd = kb * this.g / Math.Tan((this.a / 180.0) * Math.PI);
                    }

                    double d = Math.Sqrt((cX - fx) * (cX - fx) + (cY - fy) * (cY - fy));
                    // Example for a perpendicular crossing (kb 1) at d 100 with b 7, b1 = b2 = 2,
                    // g 1, a 45, hs 0 and ht 0.5, so kk is 3.5 and kd is 1. Points fall at 92.5,
                    // 93.5, 94.5 (twice), 96.5, 100, 103.5 (twice), 105.5, 106.5 and 107.5. Their
                    // heights are 0.5, -0.5, 0.5 and 0, 0, 0, 0 and 0.5, 0.5, -0.5 and 0.5.
                    double dd = d - kk - wb1 - kd - kd;

                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht;
                        mx[n] = this.m3;
                        st[n] = enTopSegType.cut_fill;
                        n++;
                    }

                    dd = d - kk - wb1 - kd;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht - this.g;
                        mx[n] = this.m3;
                        st[n] = enTopSegType.ditch;
                        n++;
                    }

                    dd = d - kk - wb1;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht;
                        mx[n] = this.m2;
                        st[n] = enTopSegType.pavement;
                        n++;

                        // A second point at the same distance makes a vertical step from hs+ht
                        // down to the roadway height hs.
                        hx[n] = dd;
                        hg[n] = this.hs[i];
                        mx[n] = this.m2;
                        st[n] = enTopSegType.pavement;
                        n++;
                    }

                    dd = d - kk;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i];
                        mx[n] = this.m1;
                        st[n] = enTopSegType.roadway;
                        n++;
                    }

                    dd = d;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i];
                        mx[n] = this.m1;
                        st[n] = enTopSegType.roadway;
                        n++;
                    }

                    dd = d + kk;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i];
                        mx[n] = this.m2;
                        st[n] = enTopSegType.pavement;
                        n++;

                        // Mirrored step back up from hs to hs+ht.
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht;
                        mx[n] = this.m2;
                        st[n] = enTopSegType.pavement;
                        n++;
                    }

                    dd = d + kk + wb2;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht;
                        mx[n] = this.m3;
                        st[n] = enTopSegType.ditch;
                        n++;
                    }

                    dd = d + kk + wb2 + kd;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht - this.g;
                        mx[n] = this.m3;
                        st[n] = enTopSegType.cut_fill;
                        n++;
                    }

                    dd = d + kk + wb2 + kd + kd;
                    if (dd >= 0 && dd <= Vec1.D)
                    {
                        hx[n] = dd;
                        hg[n] = this.hs[i] + this.ht;
                        mx[n] = enGroundType.unknown;
                        st[n] = enTopSegType.nothing;
                        n++;
                    }
                }
            }

            // If no point falls within range, the section keeps the single default element created
            // above.
            if (n == 0) return sct;

            sct.Elem = new typTerrElement[n];
            for (int i = 0; i < n; i++)
            {
                sct.Elem[i].dist_h = (float)hx[i];
                sct.Elem[i].height = (float)hg[i];
                sct.Elem[i].GroundType = mx[i];
                sct.Elem[i].SegType = st[i];
            }

            return sct;
        }

    }
}
