/*
 * Stateless 2-D geometry helpers: crossings of two segments or two infinite lines, a vector record
 * with length and unit direction, side-of-line tests, linear interpolation, a ray search over a
 * height profile, a rank per segment type and a diffraction weight per one-third octave band.
 * GetRaySectionHit passes each pair of profile points to CleanCross and stops at the first
 * crossing. CalcVector builds the typGeoVector2D values that FresnelPart reads for end points and
 * length. Crossings come back through ref parameters, and the bool says whether they count.
 */
namespace SoundKernel
{
    public class skGeo
    {

        // Gets cross point between two vectors, including end points
        public static bool CleanCross(double fx, double fy, double tx, double ty, double x1, double y1, double x2, double y2, ref double xc, ref double yc)
        {

            // Trivial situations
            if (fx == tx & fy == ty)            // Has zero original lenght
                return false;
            if (x1 == x2 & y1 == y2)                // Has zero terrain lenght
                return false;

            // Bounbding Box method
            double x1min = System.Math.Min(fx, tx);
            double y1min = System.Math.Min(fy, ty);
            double x1max = System.Math.Max(fx, tx);
            double y1max = System.Math.Max(fy, ty);
            // A terrain segment with both ends beyond the same side of the first segment's box
            // cannot cross it. One that straddles the box still goes on to the exact test.
            if (x1 > x1max && x2 > x1max)
                return false;
            if (x1 < x1min && x2 < x1min)
                return false;
            if (y1 > y1max && y2 > y1max)
                return false;
            if (y1 < y1min && y2 < y1min)
                return false;

            // No bounbding area cancel
            double dx = x2 - x1;
            // dx is the terrain segment's x span, and dy is the first segment's x span, not a y
            // span. A zero means that segment is vertical, so xc is taken from it and yc from the
            // other line; two verticals count as parallel.
            double dy = tx - fx;

            // Rays are statisfied
            if (dx == 0)
            {
                if (dy == 0)
                {
                    return false;                       // Paralel lines
                }
                xc = x1;
                yc = fy + (ty - fy) * (xc - fx) / dy;
            }
            else if (dy == 0)
            {
                xc = fx;
                yc = y1 + (y2 - y1) * (xc - x1) / dx;
            }
            else
            {
                // Calculate crossingpoint
                double A1 = (y2 - y1) / dx;
                // Slopes are compared exactly, so collinear overlapping segments also return
                // false. Nearly parallel ones meet far away and then fail the limit checks.
                double A2 = (ty - fy) / dy;

                // Paralel lines
                if (A1 == A2) 
                    return false;

                // Solving A1*x + B1 = A2*x + B2, e.g. first segment (0,0)-(10,10) and terrain
                // (0,10)-(10,0) give A2 = 1, B2 = 0, A1 = -1, B1 = 10, so xc = 5 and yc = 5.
                double B1 = y1 - A1 * x1;
                double B2 = ty - A2 * tx;
                xc = (B2 - B1) / (A1 - A2);
                yc = A1 * xc + B1;
            }

            // Check segment limit
            if ((xc - x1) * (xc - x2) > 0.00001)
                return false;
            // Each check multiplies the distances to a segment's two ends, which is zero or
            // negative inside and positive outside. The 0.00001 allowance on the product lets end
            // points pass. Both axes are checked because a vertical or horizontal segment bounds
            // only one. xc and yc are already written, so a false return still leaves the line
            // crossing in them.
            if ((xc - fx) * (xc - tx) > 0.00001)
                return false;
            if ((yc - y1) * (yc - y2) > 0.00001)
                return false;
            if ((yc - fy) * (yc - ty) > 0.00001)
                return false;
            return true;
        }

        // Gets cross point between two vectors, not including end points
        public static bool RayCross(double fx, double fy, double tx, double ty, double x1, double y1, double x2, double y2, ref double xc, ref double yc)
        {

            // Trivial situations
            if (fx == tx & fy == ty)  // Has zero original lenght
                return false;
            if (x1 == x2 & y1 == y2)      // Has zero terrain lenght
                return false;
            // Same crossing as CleanCross but without the box test or limit checks: the result is
            // where the two infinite lines meet. Any non-parallel pair returns true, however far
            // apart the segments are.
            double dx = x2 - x1;
            double dy = tx - fx;

            // Rays are statisfied
            if (dx == 0)
            {
                if (dy == 0)
                {
                    return false;
                }    // Paralel lines
                xc = x1;
                yc = fy + (ty - fy) * (xc - fx) / dy;
            }
            else if (dy == 0)
            {
                xc = fx;
                yc = y1 + (y2 - y1) * (xc - x1) / dx;
            }
            else
            {        // Calculate crossingpoint
                double A1 = (y2 - y1) / dx;
                double A2 = (ty - fy) / dy;

                // Paralel lines
                if (A1 == A2) 
                    return false;

                double B1 = y1 - A1 * x1;
                double B2 = ty - A2 * tx;
                xc = (B2 - B1) / (A1 - A2);
                yc = A1 * xc + B1;
            }
            return true;
        }

        /// <summary>
        /// Example: (0,0)-(3,4) gives dX = 3, dY = 4, D = 5, uX = 0.6 and uY = 0.8. Equal points
        /// give D = 0 and NaN unit components, so callers that use uX or uY need distinct points.
        /// </summary>
        public static typGeoVector2D CalcVector(double x1, double y1, double x2, double y2)
        {
            var Vec = default(typGeoVector2D);
            Vec.X1 = x1;
            Vec.X2 = x2;
            Vec.Y1 = y1;
            Vec.Y2 = y2;
            Vec.dX = x2 - x1;
            Vec.dY = y2 - y1;
            Vec.D = System.Math.Sqrt(Vec.dX * Vec.dX + Vec.dY * Vec.dY);
            Vec.uX = Vec.dX / Vec.D;
            Vec.uY = Vec.dY / Vec.D;
            return Vec;
        }

        /// <summary>
        /// M is the cross product of B→A and B→C. With B = (0,0), C = (1,0) and A = (0,-1), M = 1,
        /// so A is right of the direction from B to C. Points on the line (M = 0) count as right.
        /// </summary>
        public static enVecSide PointSide(double xA, double yA, double xB, double yB, double xC, double yC)
        {
            double M = (xA - xB) * (yC - yB) - (yA - yB) * (xC - xB);
            if (M >= 0)                                    // Den højre side av referencen
                return enVecSide.right;
            return enVecSide.left;
        }

        /// <summary>
        /// Returns right unless one of the patterns below holds. It splits on the signs of B's
        /// components, then on A's, and several cases compare x components rather than angles. Zero
        /// components take the non-positive branch. Example: B = (1,1), A = (2,1) gives left since
        /// 2 &gt; 1, while A = (0.5,1) gives right.
        /// </summary>
        public static enVecSide HitSide(double dAx, double dAy, double dBx, double dBy)
        {
            enVecSide R = enVecSide.right;
            if (dBx > 0d)
            {
                if (dBy > 0d)
                {
                    if (dAx > 0d)
                    {
                        if (dAy > 0d)
                        {                                             // 1 til 2
                            if (dAx > dBx) { R = enVecSide.left; }
                        }
                        else
                        {                                          // 3 til 4
                            R = enVecSide.left;
                        }
                    }
                    else if (dAy < 0d && -dAx < dBx)
                    {                                    // 6 til 5
                        R = enVecSide.left;
                    }
                }
                else if (dAx > 0d)
                {
                    if (dAy < 0d && dAx < dBx)
                    {                                    // 8 til 7
                        R = enVecSide.left;
                    }
                }
                else if (dAy > 0d)
                {
                    if (-dAx > dBx)
                    {                                    // 9 til 10
                        R = enVecSide.left;
                    }
                }
                else
                {                                                 // 11 til 12
                    R = enVecSide.left;
                }
            }
            else if (dBy > 0d)
            {
                if (dAx < 0d)
                {
                    if (dAy > 0d && -dAx < -dBx)
                    {                                    // 14 til 13
                        R = enVecSide.left;
                    }
                }
                else if (dAy < 0d)
                {
                    if (dAx > -dBx)
                    {                                    // 16 til 15
                        R = enVecSide.left;
                    }
                }
                else
                {                                                 // 17 til 18
                    R = enVecSide.left;
                }
            }
            else if (dAx < 0d)
            {
                if (dAy < 0d)
                {
                    if (-dAx > -dBx)
                    {                                    // 19 til 20
                        R = enVecSide.left;
                    }
                }
                else
                {                                                 // 21 til 22
                    R = enVecSide.left;
                }
            }
            else if (dAy > 0d && dAx < -dBx)
            {                                    // 24 til 23
                R = enVecSide.left;
            }
            return R;
        }

        /// <summary>
        /// Example: y0 = 10, dy = 4, dx = 2, fx = 1 gives 12, and dx = 0 returns y0 unchanged. The
        /// double overload works the same way.
        /// </summary>
        public static float InterpolLin(float y0, float dy, float dx, float fx)
        {
            float R = y0;
            if (dx != 0)
                R = y0 + dy * fx / dx;
            return R;
        }

        public static double InterpolLin(double y0, double dy, double dx, double fx)
        {
            double R = y0;
            if (dx != 0)
                R = y0 + dy * fx / dx;
            return R;
        }

        /// <summary>
        /// Casts a 10000-unit ray from (d0, h0) at a degrees above horizontal, plus its mirror
        /// below, against each pair of elements (dist_h, height). Forward walks the pairs by rising
        /// index with the rays pointing to larger distance. Backward walks from the last pair with
        /// the rays pointing back. The first hit in pair order wins, and fewer than two elements
        /// return false.
        /// </summary>
        public static bool GetRaySectionHit(double d0, double h0, double a, bool Forward, typTerrSection Sct, ref double d1, ref double h1)
        {
            int ne = Sct.Elem.Length;
            // a = 45 gives dx = dy ≈ 7071, and a = 0 gives dy = 0 so both rays coincide.
            double dx = 10000d * System.Math.Cos(a / 180d * System.Math.PI);
            double dy = 10000d * System.Math.Sin(a / 180d * System.Math.PI);
            if (Forward)
            {
                for (int i = 0; i <= ne - 2; i++)
                {
                    // CleanCross writes d1 and h1 before its limit checks, so they can change even
                    // when false is returned.
                    if (CleanCross(d0, h0, d0 + dx, h0 + dy, Sct.Elem[i].dist_h, Sct.Elem[i].height, Sct.Elem[i + 1].dist_h, Sct.Elem[i + 1].height, ref d1, ref h1))
                        return true;
                    if (CleanCross(d0, h0, d0 + dx, h0 - dy, Sct.Elem[i].dist_h, Sct.Elem[i].height, Sct.Elem[i + 1].dist_h, Sct.Elem[i + 1].height, ref d1, ref h1))
                        return true;
                }
            }
            else
            {
                for (int i = ne - 2; i >= 0; i -= 1)
                {
                    if (CleanCross(d0, h0, d0 - dx, h0 + dy, Sct.Elem[i].dist_h, Sct.Elem[i].height, Sct.Elem[i + 1].dist_h, Sct.Elem[i + 1].height, ref d1, ref h1))
                        return true;
                    if (CleanCross(d0, h0, d0 - dx, h0 - dy, Sct.Elem[i].dist_h, Sct.Elem[i].height, Sct.Elem[i + 1].dist_h, Sct.Elem[i + 1].height, ref d1, ref h1))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Ranks run from 12 for roadway down to 1 for nothing. Any value not listed keeps 0.
        /// </summary>
        public static int GetRank(enTopSegType SegType)
        {
            int R = 0;
            switch (SegType)
            {
                case enTopSegType.roadway:
                    {
                        R = 12;
                        break;
                    }
                case enTopSegType.pavement:
                    {
                        R = 11;
                        break;
                    }
                case enTopSegType.bridge_bottom:
                    {
                        R = 10;
                        break;
                    }
                case enTopSegType.mound:
                    {
                        R = 9;
                        break;
                    }
                case enTopSegType.screenwall:
                    {
                        R = 8;
                        break;
                    }
                case enTopSegType.roof:
                    {
                        R = 7;
                        break;
                    }
                case enTopSegType.housewall:
                    {
                        R = 6;
                        break;
                    }
                case enTopSegType.house_bottom:
                    {
                        R = 5;
                        break;
                    }
                case enTopSegType.ditch:
                    {
                        R = 4;
                        break;
                    }
                case enTopSegType.cut_fill:
                    {
                        R = 3;
                        break;
                    }
                case enTopSegType.ground:
                    {
                        R = 2;
                        break;
                    }
                case enTopSegType.nothing:
                    {
                        R = 1;
                        break;
                    }
            }
            return R;
        }

        // Function which calculation the  and solves the second deg eq from Maekawa& Pierce
        public static double FresnelPart(int iFr, double D1, double D2, double xc, double yc, double CosAngle, typGeoVector2D Vec)
        {
            double A, C, h, h1c, h2c;

            // Constant diffiction accuracy
            double iAcc = 8d;
            // One-third octave centre frequencies
            double[] dFreq = new[] { 25d, 31.5, 40d, 50d, 63d, 80d, 100d, 125d, 160d, 200d, 250d, 315d, 400d, 500d, 630d, 800d, 1000d, 1250d, 1600d, 2000d, 2500d, 3150d, 4000d, 5000d, 6300d, 8000d, 10000d };
            // iFr indexes the 27 bands, from 0 for 25 Hz to 26 for 10 kHz, and must stay in that
            // range. At 343 m/s, iFr = 16 (1000 Hz) gives lamda = 0.343.
            double lamda = 343d / dFreq[iFr];
            double R1 = D1;
            double R2 = D2;
            C = D1 + D2;
            // D is the direct path D1 + D2 plus an eighth of a wavelength, e.g. D1 = D2 = 100 at
            // 1000 Hz gives D ≈ 200.043.
            double D = C + lamda / iAcc;
            // Solve 2. deg eq=0
            A = D * D;
            // With CosAngle = 0, h solves sqrt(R1² + h²) + sqrt(R2² + h²) = D. Equal distances
            // reduce this to sqrt(D²/4 - R²), so R = 100 and D ≈ 200.043 give h ≈ 2.07.
            if (CosAngle == 0d)
            {
                if (R1 == R2)
                {
                    h = System.Math.Sqrt(A / 4d - R2 * R2);
                }
                else
                {
                    h = System.Math.Sqrt(A / 4d - (R1 * R1 + R2 * R2) / 2d + (R1 * R1 - R2 * R2) * (R1 * R1 - R2 * R2) / 4d / A);
                }
            }
            else
            {
                double A2 = 4d * (A - C * C * CosAngle * CosAngle);
                double B2 = 4d * C * CosAngle * (R2 * R2 - R1 * R1) + 4d * (R1 - R2) * A * CosAngle;
                double C2 = -A * A + 2d * (R1 * R1 + R2 * R2) * A - (R1 * R1 - R2 * R2) * (R1 * R1 - R2 * R2);
                h = (-B2 + System.Math.Sqrt(B2 * B2 - 4d * A2 * C2)) / 2d / A2;
            }
            // h1c + h2c equals Vec.D only when the crossing lies on the segment, and the test
            // below allows 0.001 for that.
            h1c = System.Math.Sqrt((xc - Vec.X1) * (xc - Vec.X1) + (yc - Vec.Y1) * (yc - Vec.Y1));
            h2c = System.Math.Sqrt((xc - Vec.X2) * (xc - Vec.X2) + (yc - Vec.Y2) * (yc - Vec.Y2));
            double F = 0d;
            // The crossing point, is between vector end-points, calculates just difference between height and vector height (neg meaning not hit)
            if (h1c + h2c < Vec.D + 0.001)
            {
                // Ratios are capped at 1, so an end nearer than h lowers the weight: h = 2, h1c =
                // 1 and h2c = 5 give r1 = 0.5, r2 = 1 and F = 0.75.
                double r1 = 1d;
                if (h > h1c)
                {
                    r1 = h1c / h;
                }

                double r2 = 1d;
                if (h > h2c)
                {
                    r2 = h2c / h;
                }

                F = (r1 + r2) / 2d;
            }
            // Outside vector end-points, calculates just difference between height and closest end point
            else
            {
                // Off the segment the nearest end decides: h = 2 with nearest end 1 gives 0.25. An
                // end farther than h gives a negative value, which is clamped to 0.
                F = (h - System.Math.Min(h1c, h2c)) / 2d / h;
            }
            if (F < 0d)
            {
                F = 0d;
            }

            if (F > 1d)
            {
                F = 1d;
            }

            // Maximum distance between the two points constitutes curvature, at longer distance included in geometrical diffraction
            double hmax = Vec.D;
            // The attenuation is dependent on radius of curvature. Curvature smaller than quarter wavelength constitutes maximum diffraction, larger orientated towards no diffraction
            double Rc = 343d * D1 * D2 / hmax * CosAngle / hmax * CosAngle / (D1 + D2);
            // The screen has become a corner therefore, no diffraction
            if (dFreq[iFr] < Rc)
            {
                // Rc works out to 343·D1·D2·CosAngle²/(Vec.D²·(D1 + D2)), and bands below it get
                // 0. Example: D1 = D2 = 100, Vec.D = 10, CosAngle = 1 give Rc = 171.5, zeroing 25
                // to 160 Hz. CosAngle = 0 makes Rc 0, so nothing is zeroed.
                F = 0d;
            }

            return F;
        }
    }
}
