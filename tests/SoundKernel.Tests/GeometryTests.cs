/*
 * Unit tests for the geometry helpers in skGeo and for the building and grid topography objects,
 * each built directly from literal inputs. Crossing, side and interpolation checks fix the sign
 * and boundary conventions. The ray-section and Fresnel checks pin down results that can be worked
 * out by hand. The building and grid tests check the outline counts, the corners and the heights
 * that GetSection and GetTopPoint derive from the constructor arguments.
 */
using Xunit;

namespace SoundKernel.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void CrossingsTakeSegmentEndsAndRaysGoOnPastThem()
        {
            double xc = 0, yc = 0;
            Assert.True(skGeo.CleanCross(0, 0, 10, 0, 4, -5, 4, 5, ref xc, ref yc));
            Assert.Equal(4, xc, 9);
            Assert.Equal(0, yc, 9);
            // The diagonal reaches x = 10 only at its own end point, so a touch at a segment end
            // counts as a crossing, at y = 10.
            Assert.True(skGeo.CleanCross(0, 0, 10, 10, 10, 0, 10, 20, ref xc, ref yc));
            Assert.Equal(10, yc, 9);
            // x = 12 lies beyond the end (10, 0) of the first segment, and the lines y = 0 and y =
            // 1 are parallel, so both fail.
            Assert.False(skGeo.CleanCross(0, 0, 10, 0, 12, -5, 12, 5, ref xc, ref yc));
            Assert.False(skGeo.CleanCross(0, 0, 10, 0, 0, 1, 10, 1, ref xc, ref yc));
            // RayCross extends the first segment past (10, 0), so it finds x = 12 where CleanCross
            // failed.
            Assert.True(skGeo.RayCross(0, 0, 10, 0, 12, -5, 12, 5, ref xc, ref yc));
            Assert.Equal(12, xc, 9);
        }

        [Fact]
        public void SidesOfPointsAndHits()
        {
            // Along the eastward direction (0, 0)-(10, 0), a point below (y = -1) is on the right
            // and a point above is on the left.
            Assert.Equal(enVecSide.right, skGeo.PointSide(0, 0, 10, 0, 5, -1));
            Assert.Equal(enVecSide.left, skGeo.PointSide(0, 0, 10, 0, 5, 1));
            // A ray going north hits an eastward segment on its right (south) side, a ray going south on its left
            Assert.Equal(enVecSide.right, skGeo.HitSide(0, 1, 1, 0));
            Assert.Equal(enVecSide.left, skGeo.HitSide(0, -1, 1, 0));
            // A ray going east approaches a northward segment from the west, which is that
            // segment's left.
            Assert.Equal(enVecSide.left, skGeo.HitSide(1, 0, 0, 1));
        }

        [Fact]
        public void InterpolationRanksAndRayHits()
        {
            Assert.Equal(3.0, skGeo.InterpolLin(2.0, 4.0, 8.0, 2.0), 9);
            // A zero third argument returns the first argument unchanged.
            Assert.Equal(2.0, skGeo.InterpolLin(2.0, 4.0, 0.0, 2.0), 9);

            // Listed from highest to lowest rank; the loop needs each rank to be strictly greater
            // than the next, so a tie between neighbours fails.
            enTopSegType[] order = { enTopSegType.roadway, enTopSegType.pavement, enTopSegType.bridge_bottom, enTopSegType.mound,
                enTopSegType.screenwall, enTopSegType.roof, enTopSegType.housewall, enTopSegType.house_bottom, enTopSegType.ditch,
                enTopSegType.cut_fill, enTopSegType.ground, enTopSegType.nothing };
            for (int i = 1; i < order.Length; i++)
            {
                Assert.True(skGeo.GetRank(order[i - 1]) > skGeo.GetRank(order[i]));
            }

            // Unset fields stay zero, so the profile runs flat at height 0 from distance 0 to 10,
            // then rises to height 10 at distance 20.
            typTerrSection sct = new typTerrSection();
            sct.Elem = new typTerrElement[3];
            sct.Elem[1].dist_h = 10;
            sct.Elem[2].dist_h = 20;
            sct.Elem[2].height = 10;
            double d1 = 0, h1 = 0;
            // Both rays follow a line falling 45° as distance grows: from (0, 5) toward larger
            // distances it meets the flat part at d = 5; from (20, 5) toward smaller distances 5 +
            // (20 - d) = d - 10 gives d = 17.5, h = 7.5.
            Assert.True(skGeo.GetRaySectionHit(0, 5, 45, true, sct, ref d1, ref h1));
            Assert.Equal(5, d1, 6);
            Assert.Equal(0, h1, 6);
            Assert.True(skGeo.GetRaySectionHit(20, 5, 45, false, sct, ref d1, ref h1));
            Assert.Equal(17.5, d1, 6);
            Assert.Equal(7.5, h1, 6);
            // The start at 30 lies past the last point at 20, so there is nothing ahead to hit.
            Assert.False(skGeo.GetRaySectionHit(30, 5, 45, true, sct, ref d1, ref h1));
        }

        [Fact]
        public void FresnelPartIsWholeMidEdgePartlyNearAnEndAndNoneOutside()
        {
            // A straight edge along x = 0, 200 long from y = -100 to y = 100.
            typGeoVector2D vec = skGeo.CalcVector(0, -100, 0, 100);

            Assert.Equal(1, skGeo.FresnelPart(16, 50, 50, 0, 0, 0, vec), 9);
            double nearEnd = skGeo.FresnelPart(16, 50, 50, 0, 99.5, 0, vec);
            Assert.InRange(nearEnd, 0.5, 0.9);
            Assert.Equal(0, skGeo.FresnelPart(16, 50, 50, 0, 200, 0, vec), 9);
        }

        [Fact]
        public void BuildingOutlineAndRoofLinesByRoofType()
        {
            // The asserted corners give a footprint from x = -6 to 6 and y = 36 to 44 around (0,
            // 40), with eaves at 6 and ridge at 8.
            skTopBuilding gabled = new skTopBuilding(0, 40, enHeightBase.terr, 8, 12, 8, 1, 0, enRoofType.gabled, 30);
            Assert.Equal(6, gabled.OutLines.Length);
            Assert.Single(gabled.InVectors);
            Assert.Equal(8, gabled.InLines[0].Z);
            Assert.Equal(6, gabled.OutLines[0].Z);
            Assert.Equal(-6, gabled.x1);
            Assert.Equal(36, gabled.y1);
            Assert.Equal(6, gabled.x2);
            Assert.Equal(44, gabled.y2);
            // A ray along y = 38 meets the closing gable edge (-6, 40, 8)-(-6, 36, 6) halfway up, as the opposite one
            typTerrSection cut = gabled.GetSection(-20, 38, 20, 38);
            // The ray from x = -20 reaches x = -6 after 14; y = 38 is halfway between y = 36
            // (height 6) and y = 40 (height 8), so the height is 7.
            Assert.Equal(14, cut.Elem[1].dist_h, 3);
            Assert.Equal(7, cut.Elem[1].height, 3);
            Assert.Equal(7, cut.Elem[2].height, 3);

            skTopBuilding hip = new skTopBuilding(0, 40, enHeightBase.terr, 8, 12, 8, 1, 0, enRoofType.hiproof, 30);
            Assert.Equal(4, hip.OutLines.Length);
            Assert.Equal(5, hip.InVectors.Length);

            // With the sixth and seventh arguments swapped to 0, 1, the corner moves to (-4, 34).
            skTopBuilding flat = new skTopBuilding(0, 40, enHeightBase.terr, 8, 12, 8, 0, 1, enRoofType.flat, 30);
            Assert.Equal(4, flat.OutVectors.Length);
            Assert.Empty(flat.InVectors);
            Assert.Equal(-4, flat.x1);
            Assert.Equal(34, flat.y1);
        }

        [Fact]
        public void GetTopPointInterpolatesFromTheGridCorner()
        {
            // 201 points over 2000 give 10 m steps; a height equal to the column index rises 1 per
            // 10 m in x, so x = -5 maps to index (−5 + 1000) / 10 = 99.5.
            skTopGrid grid = new skTopGrid(-1000, -1000, 1000, 1000, 0, 201, 201, 10, 10, 0, enGroundType.soft, enForestType.none, enRoughness.plane);
            for (int i = 0; i < grid.nx; i++)
            {
                for (int j = 0; j < grid.ny; j++)
                    grid.zGrid[i, j] = i;
            }
            float z;
            enGroundType m;
            grid.GetTopPoint(-5, 0, out z, out m);
            Assert.Equal(99.5, z, 4);
            Assert.Equal(enGroundType.soft, m);
            grid.GetTopPoint(-15, 0, out z, out m);
            Assert.Equal(98.5, z, 4);
            grid.GetTopPoint(15, 0, out z, out m);
            Assert.Equal(101.5, z, 4);
            // Ten grid steps along the slope: the last interval is as long as the others
            typTerrSection s = grid.GetSection(-50, 0, 50, 0);
            Assert.Equal(s.Elem[1].dist_h, s.Elem[9].dist_h - s.Elem[8].dist_h, 3);
            Assert.Equal(95 + s.Elem[8].dist_h / 10, s.Elem[8].height, 3);
            // A point outside the grid gets height 0 and ground type D.
            grid.GetTopPoint(2000, 0, out z, out m);
            Assert.Equal(0, z);
            Assert.Equal(enGroundType.D, m);
        }
    }
}
