/*
 * Holds the scene's terrain grid, sub-surfaces, screens, roads and buildings in untyped lists, and
 * builds from them the ground profile along a source-to-receiver ray. BuildSection starts from the
 * first grid's section and folds each road, screen and building section with more than one element
 * into it through JoinProfile. JoinProfile merges the two distance axes and, at each distance,
 * keeps the segment with the higher rank. AppendSection instead joins two sections end to end.
 * ReCalcTopIndexes fills TopIndexes with per-cell lists of object bounding boxes, and BuildMirrors
 * rebuilds MirrorBlock from screen edges and building walls.
 */
using System;
using System.Collections;

namespace SoundKernel
{
    /// <summary>
    /// Class containing the full description of the topography and the interface to long distance and mirror methods.
    /// </summary>
    public class skTopography
    {
        #region "Data"

        /// <summary>
        /// BuildSection reads only the first grid and casts it to skTopGrid; the other lists are
        /// likewise cast by position, so each must hold only its own type.
        /// </summary>
        public ArrayList TopGrids = new ArrayList();//Terrain description
        public ArrayList TopSurfs = new ArrayList();//Subterrain description mainly for DXF-import
        public ArrayList TopScreens = new ArrayList();//Barriers
        public ArrayList TopRoads = new ArrayList();//Ground profiles
        public ArrayList TopBuildings = new ArrayList();//Buildings
        /// <summary>
        /// Filled by ReCalcTopIndexes from the constructor; objects added to the lists afterwards
        /// are absent from it until that method runs again.
        /// </summary>
        public skTopIndex TopIndexes = new skTopIndex();//Service index for quick access to topography objects.

        /// <summary>
        /// Initial instance; BuildMirrors replaces it with a new one on every call.
        /// </summary>
        public skMirror2D MirrorBlock = new skMirror2D(1, 1, 1, 1, 100, 200);//Mirror module
        #endregion

        //Constructor
        public skTopography()
        {
            //Default grid
            TopGrids.Add(new skTopGrid(-1000, -1000, 1000, 1000, 0, 201, 201, 10, 10, 0, enGroundType.soft, enForestType.none, enRoughness.plane));
            //One sub-surface
            TopSurfs.Add(new skTopSurface());
            //Just one noise screen
            TopScreens.Add(new skTopScreen(-1000, 20, 1000, 20, 45, enGroundType.F, enGroundType.D, enGroundType.D,
                enHeightBase.terr, 2, 4));
            //Just one road
            TopRoads.Add(new skTopRoad(-1000, 0, 1000, 0, 45, 6, 1, 0.2F, 2, 2, enGroundType.F,
                enGroundType.F, enGroundType.D, enHeightBase.terr, 0));
            //Just one building
            TopBuildings.Add(new skTopBuilding(0, 40, enHeightBase.terr, 8, 12, 8, 1, 0, enRoofType.gabled,30));
            //Initializing service indexes
            ReCalcTopIndexes();
        }

        /// <summary>
        /// Builds the section of the topography along the ray from the source to the receiver.
        /// </summary>
        /// <param name="fx">From point from x coordinate</param>
        /// <param name="fy">From point from y coordinate</param>
        /// <param name="tx">To point x coordinate</param>
        /// <param name="ty">To point y coordinate</param>
        /// <returns></returns>
        public typTerrSection BuildSection(double fx, double fy, double tx, double ty)
        {
            // The grid section is the base profile. Each later object is merged on top in list
            // order: roads first, then screens, then buildings. Where ranks tie in JoinProfile,
            // the later object wins.
            typTerrSection sct;
            sct = ((skTopGrid)(TopGrids[0])).GetSection(fx, fy, tx, ty);
            typTerrSection sct1;

            for (int i = 0; i < TopRoads.Count; i++)
            {
                skTopRoad road;
                road = (skTopRoad)(TopRoads[i]);
                sct1 = road.GetSection(fx, fy, tx, ty);
                // road.a is the angle JoinProfile uses to project cut_fill edges onto the profile
                // built so far.
                sct = JoinProfile(sct, sct1, road.a);
            }
            for (int i = 0; i < TopScreens.Count; i++)
            {
                skTopScreen sctn;
                sctn = (skTopScreen)(TopScreens[i]);
                sct1 = sctn.GetSection(fx, fy, tx, ty);
                sct = JoinProfile(sct, sct1, sctn.a);
            }
            for (int i = 0; i < TopBuildings.Count; i++)
            {
                sct1 = ((skTopBuilding)(TopBuildings[i])).GetSection(fx, fy, tx, ty);
                // Only building sections with more than one element are joined, and they use a
                // fixed angle of 90.
                if (sct1.Elem.Length > 1)
                {
                    sct = JoinProfile(sct, sct1, 90);
                }
            }
            // Endpoints and atmosphere are set after joining because JoinProfile leaves them zero:
            // end heights 0, Temp 15, RH 70, C0 343, and no gradient or wind, whatever the parts
            // held.
            sct.x1 = (float)fx;
            sct.y1 = (float)fy;
            sct.z1 = 0;
            sct.x2 = (float)tx;
            sct.y2 = (float)ty;
            sct.z2 = 0;
            sct.Temp = 15;
            sct.RH = 70;
            sct.C0 = 343;
            sct.TempGrad = 0;
            sct.Wind = 0;
            // nt mirrors the merged element count; AppendSection reads nt rather than Elem.Length.
            sct.nt = sct.Elem.Length;
            return sct;
        }

        /// <summary>
        /// Joins the two sections around the point from the point of view of ray propagation.
        /// </summary>
        /// <param name="SctOne">The section to the left of the point.</param>
        /// <param name="SctTwo">The section to the right of the point.</param>
        /// <returns></returns>
        public typTerrSection AppendSection(typTerrSection SctOne, typTerrSection SctTwo)
        {
            // Averages the atmospheric fields of both inputs. nt, not Elem.Length, sets how many
            // elements are read from each input, so nt must not exceed the array length.
            typTerrSection Sct;
            Sct = new typTerrSection();
            Sct.x1 = SctOne.x1;
            Sct.y1 = SctOne.y1;
            Sct.z1 = SctOne.z1;
            Sct.x2 = SctTwo.x2;
            Sct.y2 = SctTwo.y2;
            Sct.z2 = SctTwo.z2;
            Sct.Temp = (SctOne.Temp + SctTwo.Temp) / 2f;
            Sct.RH = (SctOne.RH + SctTwo.RH) / 2f;
            Sct.C0 = (SctOne.C0 + SctTwo.C0) / 2f;
            Sct.TempGrad = (SctOne.TempGrad + SctTwo.TempGrad) / 2f;
            Sct.Wind = (SctOne.Wind + SctTwo.Wind) / 2f;
            Sct.nt = SctOne.nt + SctTwo.nt;
            Sct.Elem = new typTerrElement[(SctOne.nt + SctTwo.nt)];
            int ntOut = 0;
            // Distances in the first section become a running maximum of absolute values, so they
            // never decrease. The second section is offset by the last of them. Example: first 0,
            // 10, 25 and second 0, 5 give 0, 10, 25, 25, 30.
            float D_Left = 0;
            for (int i = 0; i < SctOne.nt; i++)
            {
                if (D_Left < Math.Abs(SctOne.Elem[i].dist_h))
                    D_Left = Math.Abs(SctOne.Elem[i].dist_h);
                Sct.Elem[ntOut].dist_h = D_Left;
                Sct.Elem[ntOut].height = SctOne.Elem[i].height;
                Sct.Elem[ntOut].SegType = SctOne.Elem[i].SegType;
                Sct.Elem[ntOut].length = SctOne.Elem[i].length;
                Sct.Elem[ntOut].rough = SctOne.Elem[i].rough;
                Sct.Elem[ntOut].scatter_type = SctOne.Elem[i].scatter_type;
                Sct.Elem[ntOut].scatter_height = SctOne.Elem[i].scatter_height;
                Sct.Elem[ntOut].scatter_alpha = SctOne.Elem[i].scatter_alpha;
                Sct.Elem[ntOut].scatter_nQ = SctOne.Elem[i].scatter_nQ;
                Sct.Elem[ntOut].scatter_thick = SctOne.Elem[i].scatter_thick;
                Sct.Elem[ntOut].GroundType = SctOne.Elem[i].GroundType;
                ntOut++;
            }

            for (int i = 0; i < SctTwo.nt; i++)
            {
                Sct.Elem[ntOut].dist_h = D_Left + Math.Abs(SctTwo.Elem[i].dist_h);
                Sct.Elem[ntOut].height = SctTwo.Elem[i].height;
                Sct.Elem[ntOut].SegType = SctTwo.Elem[i].SegType;
                Sct.Elem[ntOut].length = SctTwo.Elem[i].length;
                Sct.Elem[ntOut].rough = SctTwo.Elem[i].rough;
                Sct.Elem[ntOut].scatter_type = SctTwo.Elem[i].scatter_type;
                Sct.Elem[ntOut].scatter_height = SctTwo.Elem[i].scatter_height;
                Sct.Elem[ntOut].scatter_alpha = SctTwo.Elem[i].scatter_alpha;
                Sct.Elem[ntOut].scatter_nQ = SctTwo.Elem[i].scatter_nQ;
                Sct.Elem[ntOut].scatter_thick = SctTwo.Elem[i].scatter_thick;
                Sct.Elem[ntOut].GroundType = SctTwo.Elem[i].GroundType;
                ntOut++;
            }
            return Sct;
        }

        /// <summary>
        /// Overlays SctTwo on SctOne. Angle a projects cut_fill edges onto SctOne; then the
        /// distance axes are merged. Each merged point takes shape, ground and height from
        /// whichever covering section ranks higher. Only dist_h, height, GroundType and SegType are
        /// set; other element fields and all section-level fields stay at default.
        /// </summary>
        public typTerrSection JoinProfile(typTerrSection SctOne, typTerrSection SctTwo, double a)
        {
            double Xcut = 0;
            double Ycut = 0;

            // SctTwo is a struct copy but Elem is a shared array, so these edge changes also alter
            // the caller's elements. If the first element is cut_fill, a ray from element 1 at
            // angle a is cast backwards onto SctOne, and element 0 moves to the hit when there is
            // one; this needs at least two elements.
            if (SctTwo.Elem[0].SegType == enTopSegType.cut_fill)
            {
                if (skGeo.GetRaySectionHit(SctTwo.Elem[1].dist_h, SctTwo.Elem[1].height, a, false, SctOne, ref Xcut, ref Ycut))
                {
                    SctTwo.Elem[0].dist_h = (float)Xcut;
                    SctTwo.Elem[0].height = (float)Ycut;
                }
            }
            // The trailing edge is adjusted the same way, casting forward from the second-to-last
            // element. This happens only when that element is cut_fill and the last is nothing; jj
            // > 0 requires at least three elements.
            int jj = SctTwo.Elem.Length - 2;
            if (jj > 0 && SctTwo.Elem[jj].SegType == enTopSegType.cut_fill && SctTwo.Elem[jj + 1].SegType == enTopSegType.nothing)
            {
                if (skGeo.GetRaySectionHit(SctTwo.Elem[jj].dist_h, SctTwo.Elem[jj].height, a, true, SctOne, ref Xcut, ref Ycut))
                {
                    SctTwo.Elem[jj + 1].dist_h = (float)Xcut;
                    SctTwo.Elem[jj + 1].height = (float)Ycut;
                }
            }
            typTerrSection Sct;
            Sct = new typTerrSection();
            int Lb = SctOne.Elem.Length + SctTwo.Elem.Length;
            Sct.Elem = new typTerrElement[Lb];

            // Fill the Dist axis
            int ii = 0;
            int Lf = 0;
            int Lo = 0;
            // Merges the two distance axes, each assumed ordered by dist_h, into Lb points. On
            // equal distances SctTwo is taken first and nothing is dropped, so a shared distance
            // appears twice.
            for (int i = 0; i < Lb; i++)
            {
                if (Lf < SctOne.Elem.Length && Lo < SctTwo.Elem.Length)
                {
                    if (SctOne.Elem[Lf].dist_h < SctTwo.Elem[Lo].dist_h)
                    {
                        Sct.Elem[ii].dist_h = SctOne.Elem[Lf].dist_h;
                        Lf += 1;
                        ii += 1;
                    }
                    else
                    {
                        Sct.Elem[ii].dist_h = SctTwo.Elem[Lo].dist_h;
                        Lo += 1;
                        ii += 1;
                    }
                }
                else if (Lf < SctOne.Elem.Length)
                {
                    Sct.Elem[ii].dist_h = SctOne.Elem[Lf].dist_h;
                    Lf += 1;
                    ii += 1;
                }
                else if (Lo < SctTwo.Elem.Length)
                {
                    Sct.Elem[ii].dist_h = SctTwo.Elem[Lo].dist_h;
                    Lo += 1;
                    ii += 1;
                }
            }

            // Fill the Height axis
            for (int i = 0; i < Lb; i++)
            {
                // Finds the SctOne element that starts the segment containing the merged distance:
                // the index before the first element lying further out. It is the last index when
                // the distance equals the last point, and -1 otherwise. With distances 0, 10, 20:
                // 15 gives 1, 20 gives 2, and 25 or -5 gives -1.
                Lf = SctOne.Elem[SctOne.Elem.Length - 1].dist_h == Sct.Elem[i].dist_h ? SctOne.Elem.Length - 1 : -1;
                for (int j = 0; j < SctOne.Elem.Length; j++)
                {
                    if (SctOne.Elem[j].dist_h > Sct.Elem[i].dist_h)
                    {
                        Lf = j - 1;
                        break;
                    }
                }

                Lo = SctTwo.Elem[SctTwo.Elem.Length - 1].dist_h == Sct.Elem[i].dist_h ? SctTwo.Elem.Length - 1 : -1;
                for (int j = 0; j < SctTwo.Elem.Length; j++)
                {
                    if (SctTwo.Elem[j].dist_h > Sct.Elem[i].dist_h)
                    {
                        Lo = j - 1;
                        break;
                    }
                }
                bool bm;
                bool be;

                bm = true;
                be = false;
                if (Lf >= 0 && Lo >= 0)
                {
                    // When both sections cover the distance, SctOne wins only with a strictly
                    // higher GetRank for its segment type, so ties go to SctTwo. A section that
                    // covers the distance alone wins. If neither covers it, the point becomes an
                    // empty nothing point at height 0.
                    bm = skGeo.GetRank(SctOne.Elem[Lf].SegType) > skGeo.GetRank(SctTwo.Elem[Lo].SegType);
                }
                else if (Lf >= 0)
                {
                    bm = true;
                }
                else if (Lo >= 0)
                {
                    bm = false;
                }
                else
                {
                    be = true;
                }
                if (be)
                {
                    Sct.Elem[i].height = 0;
                    Sct.Elem[i].GroundType = enGroundType.unknown;
                    Sct.Elem[i].SegType = enTopSegType.nothing;
                }
                else if (bm)
                {
                    Sct.Elem[i].GroundType = SctOne.Elem[Lf].GroundType;
                    Sct.Elem[i].SegType = SctOne.Elem[Lf].SegType;
                    Sct.Elem[i].height = SctOne.Elem[Lf].height;
                    // Inside a segment, InterpolLin receives the start height, height change,
                    // segment length and offset. At a section's last point, the stored height is
                    // used as it is.
                    if (Lf >= 0 && Lf < SctOne.Elem.Length - 1)
                    {
                        Sct.Elem[i].height = (float)skGeo.InterpolLin(SctOne.Elem[Lf].height, SctOne.Elem[Lf + 1].height - SctOne.Elem[Lf].height, SctOne.Elem[Lf + 1].dist_h - SctOne.Elem[Lf].dist_h, Sct.Elem[i].dist_h - SctOne.Elem[Lf].dist_h);
                    }
                }
                else
                {
                    Sct.Elem[i].GroundType = SctTwo.Elem[Lo].GroundType;
                    Sct.Elem[i].SegType = SctTwo.Elem[Lo].SegType;
                    Sct.Elem[i].height = SctTwo.Elem[Lo].height;
                    if (Lo >= 0 && Lo < SctTwo.Elem.Length - 1)
                    {
                        Sct.Elem[i].height = (float)skGeo.InterpolLin(SctTwo.Elem[Lo].height, SctTwo.Elem[Lo + 1].height - SctTwo.Elem[Lo].height, SctTwo.Elem[Lo + 1].dist_h - SctTwo.Elem[Lo].dist_h, Sct.Elem[i].dist_h - SctTwo.Elem[Lo].dist_h);
                    }
                }
            }
            return Sct;
        }

        /// <summary>
        /// Builds the spatial index. Screens, roads and buildings each get a box {kind, index,
        /// minX, minY, maxX, maxY}, with kind 1, 2 and 3 respectively. Each index cell then stores
        /// in Link[i, j, 0] its first row in LinkList and in Link[i, j, 1] its row count; each row
        /// holds the kind, object index and cell.
        /// </summary>
        private void ReCalcTopIndexes()
        {
            skTopIndex ti = TopIndexes;
            ArrayList boxes = new ArrayList();//Kind, index and bounding box of each object
            for (int k = 0; k < TopScreens.Count; k++)
                boxes.Add(PolyBox(1, k, ((skTopScreen)TopScreens[k]).pGon));
            for (int k = 0; k < TopRoads.Count; k++)
                boxes.Add(PolyBox(2, k, ((skTopRoad)TopRoads[k]).pGon));
            for (int k = 0; k < TopBuildings.Count; k++)
            {
                skTopBuilding bld = (skTopBuilding)TopBuildings[k];
                // Building boxes use x1, y1, x2, y2 directly as corners, so the overlap test below
                // relies on x1 <= x2 and y1 <= y2.
                boxes.Add(new double[] { 3, k, bld.x1, bld.y1, bld.x2, bld.y2 });
            }
            int h = 0;
            for (int i = 0; i < ti.nx; i++)
            {
                for (int j = 0; j < ti.ny; j++)
                {
                    double cx = ti.x1 + i * ti.dx;
                    double cy = ti.y1 + j * ti.dy;
                    ti.Link[i, j, 0] = h;
                    foreach (double[] b in boxes)
                    {
                        // A box overlaps cell (i, j) when the ranges meet, borders included. Cell
                        // i spans x1 + i*dx to x1 + (i+1)*dx; e.g. x1 = -1000, dx = 100, i = 2
                        // gives -800 to -700. Once h reaches numLinks, further matches are
                        // dropped, and cell counts include only stored rows.
                        if (h < ti.numLinks && b[2] <= cx + ti.dx && b[4] >= cx && b[3] <= cy + ti.dy && b[5] >= cy)
                        {
                            ti.LinkList[h, 0] = (int)b[0];
                            ti.LinkList[h, 1] = (int)b[1];
                            ti.LinkList[h, 2] = i;
                            ti.LinkList[h, 3] = j;
                            h++;
                        }
                    }
                    ti.Link[i, j, 1] = h - ti.Link[i, j, 0];
                }
            }
        }

        /// <summary>
        /// Bounding box of a polygon whose rows are vertices, with x in column 0 and y in column 1;
        /// it needs at least one row. Example: vertices (0,5) and (4,1) give 0, 1, 4, 5.
        /// </summary>
        private static double[] PolyBox(int kind, int k, double[,] pGon)
        {
            double[] b = { kind, k, pGon[0, 0], pGon[0, 1], pGon[0, 0], pGon[0, 1] };
            for (int v = 1; v < pGon.GetLength(0); v++)
            {
                b[2] = Math.Min(b[2], pGon[v, 0]);
                b[3] = Math.Min(b[3], pGon[v, 1]);
                b[4] = Math.Max(b[4], pGon[v, 0]);
                b[5] = Math.Max(b[5], pGon[v, 1]);
            }
            return b;
        }

        /// <summary>
        /// Defines all mirrors in the MirrorBlock object.
        /// </summary>
        /// <param name="CalcX"></param>
        /// <param name="CalcY"></param>
        public void BuildMirrors(double CalcX, double CalcY)
        {
            // Replaces MirrorBlock with a new instance, adds the calculation point as source, then
            // the receiver and the walls, and calls Refresh once after all mirrors are added.
            MirrorBlock = new skMirror2D(1, 1, 1000 * 6, 300 * 100, 200 * 300, 1000 * 300);
            bool skc = true;
            MirrorBlock.AddSource(CalcX, CalcY);
            MirrorBlock.AddReciever(0, -5000, 0, 5000);//Receiver
            for (int i = 0; i < TopScreens.Count; i++)
            {
                skTopScreen sctn = (skTopScreen)(TopScreens[i]);
                // Each screen edge is added twice with its endpoints swapped, once per direction,
                // using that edge's h2 height. The inner loop continues while skc, which holds the
                // second call's result, is true.
                for (int j = 0; j < sctn.pGon.GetLength(0) - 1 && skc; j++)
                {
                    skc = MirrorBlock.AddMirror(sctn.pGon[j, 0], sctn.pGon[j, 1], sctn.pGon[j + 1, 0], sctn.pGon[j + 1, 1], 0.36F, sctn.h2[j], 2);
                    skc = MirrorBlock.AddMirror(sctn.pGon[j + 1, 0], sctn.pGon[j + 1, 1], sctn.pGon[j, 0], sctn.pGon[j, 1], 0.36F, sctn.h2[j], 2);
                }
            }
            // Building walls come from OutVectors at the building height h. Their AddMirror
            // results are not stored, so only a false from the screen stage ends this loop.
            for (int i = 0; i < TopBuildings.Count && skc; i++)
            {
                skTopBuilding bld;
                bld = (skTopBuilding)(TopBuildings[i]);
                for (int j = 0; j < bld.OutVectors.Length && skc; j++)
                {
                    MirrorBlock.AddMirror(bld.OutVectors[j].X1, bld.OutVectors[j].Y1, bld.OutVectors[j].X2, bld.OutVectors[j].Y2, 0.36F, bld.h, 2);
                }
            }
            MirrorBlock.Refresh();
        }
    }
}
