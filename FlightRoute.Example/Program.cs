/*
 * Reads the route file named in args[0] and prints the aircraft pairs that FlyBase.AirImitation
 * reports between its first two position sets. It then runs FlyBase.ExeABypassB on the same two
 * sets, using Console.WriteLine as the log, and prints the outcome and every returned waypoint.
 */
using System;
using System.Collections.Generic;

namespace FlightRoute.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] flightPointNames;
            List<Vector3[]> v2Pos = FlyBase.TxtToPos(args[0], out flightPointNames);

            // 碰撞排序
            List<int[]> outP = FlyBase.AirImitation(v2Pos[0], v2Pos[1], FlyBase.TestR, FlyBase.TestV, 10);
            string pathStr = "";
            foreach (var oP in outP)
            {
                // Each pair prints as "a-b,", so the line ends in a comma, and an empty line means
                // no pair came back.
                pathStr += oP[0] + "-" + oP[1] + ",";
            }
            Console.WriteLine(pathStr);

            // A绕B
            bool isSuccess;
            List<Vector3[]> newPos = FlyBase.ExeABypassB(v2Pos[0], v2Pos[1], out isSuccess, Console.WriteLine);
            Console.WriteLine(isSuccess ? "成功" : "未成功");
            foreach (var arr in newPos)
            {
                // lin is declared inside the outer loop, so numbering restarts at 1 for every
                // returned array.
                int lin = 1;
                foreach (var pos in arr)
                {
                    Console.WriteLine($"{lin} 0 {pos.x} {pos.y} {pos.z}");
                    lin++;
                }
            }
        }
    }
}
