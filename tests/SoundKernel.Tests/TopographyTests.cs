/*
 * Tests how skTopography turns its default road, screen, building and grid into terrain sections
 * and cell indexes. Find looks up an element by type, by distance within 0.2 and by height within
 * 0.01. Names checks whether a cell's slice of LinkList holds an entry of a given kind for that
 * cell. The section tests rely on distances that start at 0 at the first point, so that a position
 * along x = 0 maps to y + 100.
 */
using Xunit;

namespace SoundKernel.Tests
{
    public class TopographyTests
    {
        private static int Find(typTerrSection s, enTopSegType type, float dist, float height)
        {
            for (int i = 0; i < s.Elem.Length; i++)
            {
                if (s.Elem[i].SegType == type && System.Math.Abs(s.Elem[i].dist_h - dist) < 0.2 && System.Math.Abs(s.Elem[i].height - height) < 0.01)
                    return i;
            }
            return -1;
        }

        [Fact]
        public void BuildSectionJoinsRoadScreenAndBuildingInOrder()
        {
            // Along x = 0 from y = -100, the distance is y + 100: the screen at y = 20 sits at 120
            // and the building's ridge at y = 40 sits at 140.
            typTerrSection s = new skTopography().BuildSection(0, -100, 0, 100);

            int road = Find(s, enTopSegType.roadway, 100, 0);
            int screen = Find(s, enTopSegType.screenwall, 120, 4);
            int roof1 = Find(s, enTopSegType.roof, 136, 6);
            int ridge = Find(s, enTopSegType.roof, 140, 8);
            // The far eave at distance 144 is typed housewall, not roof.
            int roof2 = Find(s, enTopSegType.housewall, 144, 6);
            Assert.True(road >= 0 && road < screen && screen < roof1 && roof1 < ridge && ridge < roof2);
            Assert.Equal(enGroundType.F, s.Elem[road].GroundType);
            for (int i = 1; i < s.nt; i++)
            {
                Assert.True(s.Elem[i].dist_h >= s.Elem[i - 1].dist_h);
            }
            // The profile ends at the full length 200, with plain ground.
            Assert.Equal(200, s.Elem[s.nt - 1].dist_h);
            Assert.Equal(enTopSegType.ground, s.Elem[s.nt - 1].SegType);
        }

        [Fact]
        public void AppendSectionContinuesTheSecondAfterTheFirst()
        {
            skTopography topo = new skTopography();
            typTerrSection one = topo.BuildSection(0, -100, 0, 0);
            typTerrSection two = topo.BuildSection(0, 0, 0, 100);
            typTerrSection s = topo.AppendSection(one, two);

            Assert.Equal(one.nt + two.nt, s.nt);
            Assert.Equal(-100, s.y1);
            Assert.Equal(100, s.y2);
            for (int i = 0; i < two.nt; i++)
            {
                // Each element of the second section is shifted by the first section's length,
                // 100.
                Assert.Equal(100 + two.Elem[i].dist_h, s.Elem[one.nt + i].dist_h);
                Assert.Equal(two.Elem[i].SegType, s.Elem[one.nt + i].SegType);
            }
            Assert.Equal(enTopSegType.screenwall, s.Elem[Find(s, enTopSegType.screenwall, 120, 4)].SegType);
        }

        [Fact]
        public void JoinProfileKeepsTheGroundAtTheLastPoint()
        {
            skTopography topo = new skTopography();
            skTopGrid grid = (skTopGrid)topo.TopGrids[0];
            for (int i = 0; i < grid.nx; i++)
            {
                for (int j = 0; j < grid.ny; j++)
                    grid.zGrid[i, j] = i;
            }
            topo.TopScreens.Clear();
            topo.TopBuildings.Clear();
            // With the height equal to the column index, the line y = 0 from x = -50 to 50 starts
            // at 95 and ends at 105. Ground type and segment type must still come from the grid at
            // the last point.
            typTerrSection s = topo.BuildSection(-50, 0, 50, 0);

            typTerrElement last = s.Elem[s.nt - 1];
            Assert.Equal(100, last.dist_h);
            Assert.Equal(105, last.height, 3);
            Assert.Equal(enTopSegType.ground, last.SegType);
            Assert.Equal(enGroundType.soft, last.GroundType);
            Assert.Equal(95, s.Elem[0].height, 3);
        }

        private static bool Names(skTopIndex ti, double x, double y, int kind)
        {
            // Cell indexes truncate toward zero. Link[i, j, 0] is the first LinkList row of the
            // cell and Link[i, j, 1] is the count of rows.
            int i = (int)((x - ti.x1) / ti.dx);
            int j = (int)((y - ti.y1) / ti.dy);
            for (int h = ti.Link[i, j, 0]; h < ti.Link[i, j, 0] + ti.Link[i, j, 1]; h++)
            {
                if (ti.LinkList[h, 0] == kind && ti.LinkList[h, 1] == 0 && ti.LinkList[h, 2] == i && ti.LinkList[h, 3] == j)
                    return true;
            }
            return false;
        }

        [Fact]
        public void TopIndexesNameTheObjectsOfEachCell()
        {
            skTopIndex ti = new skTopography().TopIndexes;

            // The cell holding (0, 40) lists a kind 3 entry but no kind 1 entry.
            Assert.True(Names(ti, 0, 40, 3));
            Assert.False(Names(ti, 0, 40, 1));
            Assert.True(Names(ti, -995, 25, 1));
            Assert.True(Names(ti, 505, 25, 1));
            Assert.True(Names(ti, 505, 5, 2));
            Assert.False(Names(ti, 505, 5, 3));
            // Cell (10, 150) lists no entry at all.
            Assert.Equal(0, ti.Link[10, 150, 1]);
        }
    }
}
