/*
 * xUnit tests for FlyBase. Write puts each input text in its own temp file, which the parser tests
 * then read: a TXT file of named blocks, SVG circles and OBJ vertices. The route tests use small
 * hand-built geometry to fix which aircraft FlyBase treats as conflicting, and they check that
 * CollisionLayer and ExeABypassB leave no conflict behind. OnlyImitation serves as the conflict
 * check throughout.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace FlightRoute.Tests
{
    public class FlyBaseTests
    {
        // 0与1在原点交叉,2远离两者
        static readonly Vector3[] CrossStart = { new Vector3(-3000, 0, 0), new Vector3(0, 0, -3000), new Vector3(-3000, 0, 10000) };
        static readonly Vector3[] CrossEnd = { new Vector3(3000, 0, 0), new Vector3(0, 0, 3000), new Vector3(3000, 0, 10000) };

        /// <summary>
        /// The x order is reversed between the blocks, so all four routes pass through
        /// (3000,0,3000) at their halfway point, and the bypass log expects 4 aircraft.
        /// </summary>
        const string FourCrossing = "start\n1 0 0 0\n2 2000 0 0\n3 4000 0 0\n4 6000 0 0\nend\n1 6000 0 6000\n2 4000 0 6000\n3 2000 0 6000\n4 0 0 6000\n";
        const string Svg = "<svg>\n<circle cx=\"30\" cy=\"40\" r=\"2\"/>\n<circle cx=\"10\" cy=\"0\" r=\"1\"/>\n</svg>\n";

        static string Write(string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "input.txt");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void TxtToPos_ReadsOneArrayAndOneNamePerBlock()
        {
            string[] names;
            List<Vector3[]> routes = FlyBase.TxtToPos(Write("a\n1 0 0 0\n2 10 20 30\nb\n1 1 2 3\n2 4 5 6\n"), out names);

            Assert.Equal(new[] { "a", "b" }, names);
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(10, 20, 30) }, routes[0]);
            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, routes[1]);
        }

        [Fact]
        public void SvgToPos_ScalesByRadiusNegatesYAndCentres()
        {
            // (1500,0,-2000)与(1000,0,0),形心(1250,0,-1000)
            Vector3[] pos = FlyBase.SvgToPos(Write(Svg));

            Assert.Equal(new[] { new Vector3(250, 0, -1000), new Vector3(-250, 0, 1000) }, pos);
        }

        [Fact]
        public void SvgToPosForLight_KeepsCentresAsDrawn()
        {
            Vector3[] pos = FlyBase.SvgToPosForLight(Write(Svg));

            Assert.Equal(new[] { new Vector3(30, 0, 40), new Vector3(10, 0, 0) }, pos);
        }

        [Fact]
        public void ObjToPos_ReadsTheVerticesAboveEachCount()
        {
            // Only the v lines become points, in file order; the o, # and f lines add none.
            Vector3[] pos = FlyBase.ObjToPos(Write("o box\nv 1 2 3\nv -4 5.5 6\n# 2 vertices\nv 7 8 9\n# 1 vertices\nf 1 2 3\n"));

            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(-4, 5.5, 6), new Vector3(7, 8, 9) }, pos);
        }

        [Fact]
        public void AirImitation_ReportsTheCrossingPairOnly()
        {
            // The clone lets the test confirm that AirImitation left the end array unchanged
            // without touching the shared static fixture.
            Vector3[] end = (Vector3[])CrossEnd.Clone();
            List<int[]> pairs = FlyBase.AirImitation(CrossStart, end, FlyBase.TestR, FlyBase.TestV, 10);

            Assert.Equal(new[] { new[] { 0, 1 } }, pairs);
            Assert.Equal(CrossEnd, end);
        }

        [Fact]
        public void OnlyImitation_IsTrueForACrossingRouteAndFalseForAFarOne()
        {
            Assert.True(FlyBase.OnlyImitation(0, CrossStart, CrossEnd));
            Assert.False(FlyBase.OnlyImitation(2, CrossStart, CrossEnd));
        }

        [Fact]
        public void OnlyImitation_ParallelAndHoveringRoutes()
        {
            // 平行航线相距100,1号落后1000
            Vector3[] start = { new Vector3(0, 0, 0), new Vector3(1000, 0, 100) };
            Vector3[] end = { new Vector3(6000, 0, 0), new Vector3(7000, 0, 100) };
            Assert.True(FlyBase.OnlyImitation(0, start, end));

            // 起点与终点相同的飞机悬停在原点,0号航线从它身上穿过
            Vector3[] hoverStart = { new Vector3(-3000, 0, 0), new Vector3(0, 0, 0) };
            Vector3[] hoverEnd = { new Vector3(3000, 0, 0), new Vector3(0, 0, 0) };
            // Index 1 is the hovering aircraft, so a route that does not move must still be
            // flagged.
            Assert.True(FlyBase.OnlyImitation(1, hoverStart, hoverEnd));
        }

        [Fact]
        public void CollisionLayer_LeavesNoRouteInConflict()
        {
            string[] names;
            List<Vector3[]> routes = FlyBase.TxtToPos(Write(FourCrossing), out names);

            ArrayList re = FlyBase.CollisionLayer(routes[0], routes[1]);

            // Assert.Same requires the very arrays passed in, so CollisionLayer's changes land in
            // the caller's routes, which the loop then rechecks.
            Assert.Same(routes[0], re[0]);
            Assert.Same(routes[1], re[1]);
            for (int i = 0; i < routes[0].Length; i++)
            {
                Assert.False(FlyBase.OnlyImitation(i, routes[0], routes[1]));
            }
        }

        [Fact]
        public void ExeABypassB_GivesWaypointsThatClearBothLegs()
        {
            string[] names;
            List<Vector3[]> routes = FlyBase.TxtToPos(Write(FourCrossing), out names);
            List<string> log = new List<string>();
            bool isSuccess;

            List<Vector3[]> newPos = FlyBase.ExeABypassB(routes[0], routes[1], out isSuccess, log.Add);

            Assert.True(isSuccess);
            Assert.Equal(new[] { "中(二)段绕行开始", "需要绕行总共4架。" }, log.GetRange(0, 2));
            Vector3[] mid = Assert.Single(newPos);
            for (int i = 0; i < mid.Length; i++)
            {
                // Every aircraft must clear both the leg into mid and the leg out of it.
                Assert.False(FlyBase.OnlyImitation(i, routes[0], mid));
                Assert.False(FlyBase.OnlyImitation(i, mid, routes[1]));
            }
        }

        [Fact]
        public void CollisionTaxis_GivesTheAircraftOfEveryConflictingPair()
        {
            // 0与1在第一段交叉,第二段相互远离
            Vector3[] middle = { new Vector3(3000, 0, 0), new Vector3(0, 0, 3000), new Vector3(3000, 0, 10000) };
            Vector3[] end = { new Vector3(3000, 0, -6000), new Vector3(0, 0, 9000), new Vector3(9000, 0, 10000) };
            Assert.Equal(new[] { 0, 1 }, FlyBase.CollisionTaxis(CrossStart, middle, end));

            // Without route 1, the far route and route 0 are renumbered 0 and 1, and no conflict
            // is expected.
            Assert.Empty(FlyBase.CollisionTaxis(new[] { CrossStart[0], CrossStart[2] }, new[] { middle[0], middle[2] }, new[] { end[0], end[2] }));
        }
    }
}
