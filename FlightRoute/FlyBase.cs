/*
 * Reads point sets from SVG, text and OBJ route files into Vector3 arrays, then tests straight
 * routes between start and end points for near misses and reshapes them. ReadFile supplies raw
 * lines to the three readers, which collect points in an ArrayList and copy them out through
 * ArrToVec. RecentlyOfLine gives the closest distance between two route segments. AirImitation and
 * OnlyImitation use it as a first filter, then step aircraft along their routes frame by frame and
 * compare their separation with a threshold. CollisionLayer resolves conflicts by changing height,
 * while ExeABypassB inserts waypoints through ABNeedCheck and ABypassB. Many of these methods
 * change the caller's position arrays in place, so later calls see earlier edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

namespace FlightRoute
{
    /// <summary>
    /// Static helper class with no mutable fields; all working state travels in the position arrays
    /// passed between its methods.
    /// </summary>
    public static class FlyBase
    {
        // AirImitation的默认航线间距和飞行间距
        public const double TestR = 180;
        /// <summary>
        /// OnlyImitation does not use these constants; its defaults are its own literals 190 and
        /// 1600.
        /// </summary>
        public const double TestV = 900;

        // 读取全部文件行
        private static string[] ReadFile(string path)
        {
            // Reads with Encoding.Default, the platform's default text encoding, so non-ASCII
            // point names depend on how the file was saved.
            StreamReader sr = new StreamReader(path, Encoding.Default);
            string line;
            ArrayList line_all = new ArrayList();
            while ((line = sr.ReadLine()) != null)
            {
                line_all.Add(line);
            }
            sr.Close();
            // A file stored as one physical line, such as a compact SVG, is split after each "/>"
            // so every element becomes its own entry for the line-based readers; files with
            // several lines are returned as they are.
            if (line_all.Count == 1)
            {
                string line_one = (string)line_all[0];
                string[] line_split=Regex.Split(line_one, "/>");
                return line_split;
            }
            else
            {
                string[] linesA = new string[line_all.Count];
                int i = 0;
                foreach (string item in line_all)
                {
                    linesA[i] = item;
                    i++;
                }
                return linesA;
            }

        }

        /// <summary>
        /// Takes every circle's cx and cy as x and z, with y set to 0, and applies none of the
        /// radius scaling, y flip or recentring that SvgToPos performs.
        /// </summary>
        public static Vector3[] SvgToPosForLight(string path)
        {
            // 读取svg文件,找到圆心位置,返回单位向量
            string[] lines = ReadFile(path);
            ArrayList pos_list = new ArrayList();
            string pattern_x = @"cx=\""(?<mark>\-{0,1}\d*\.{0,1}\d*)\""";
            string pattern_y = @"cy=\""(?<mark>\-{0,1}\d*\.{0,1}\d*)\""";

            foreach (string line in lines)
            {
                if (line.IndexOf("<circle") >= 0)
                {
                    Regex pp = new Regex(pattern_x);
                    string x_str = pp.Match(line).Groups["mark"].ToString();
                    pp = new Regex(pattern_y);
                    string y_str = pp.Match(line).Groups["mark"].ToString();

                    double px = Convert.ToDouble(x_str, CultureInfo.InvariantCulture);
                    double pz = Convert.ToDouble(y_str, CultureInfo.InvariantCulture);
                    pos_list.Add(new Vector3(px, 0, pz));
                }
            }

            Vector3[] arr_result = ArrToVec(pos_list);
            return arr_result;
        }

        /// <summary>
        /// Expects blocks made of one name line followed by flightNum coordinate lines per
        /// aircraft, and returns one Vector3 array per block in file order.
        /// </summary>
        public static List<Vector3[]> TxtToPos(string path, out string[] flightPointNames)
        {
            string[] lines = ReadFile(path);

            // 计算待机点个数
            int planeNum = 0;
            foreach (string line in lines)
            {
                // A line counts as a name line when it has no space or begins with one, so
                // coordinate lines must contain a space after their first field.
                if (line.IndexOf(" ") <= 0)
                {
                    planeNum++;
                }
            }
            // 计算飞行点个数
            int flightNum = (lines.Length - planeNum) / planeNum;

            // 存储关键点名称
            flightPointNames = new string[planeNum];
            int j = 0;

            int pl = 0;// 飞机个数计数器
            Vector3[] pos = new Vector3[flightNum];
            List<Vector3[]> pos_all = new List<Vector3[]>();
            // 删除路径点名称
            for (int i = 0; i < lines.Length; i++)
            {
                // With two aircraft of three points each there are 8 lines: planeNum is 2,
                // flightNum is (8 - 2) / 2 = 3, and names sit at indices 0 and 4.
                if (i % (flightNum + 1) == 0)
                {
                    flightPointNames[j] = lines[i];
                    j++;
                }
                else
                {
                    string[] poss = lines[i].Split(' ');
                    // Field 0 of each coordinate line is skipped and fields 1 to 3 become x, y, z;
                    // splitting on single spaces means repeated spaces shift the fields.
                    pos[pl % flightNum] = new Vector3(Convert.ToDouble(poss[1], CultureInfo.InvariantCulture), Convert.ToDouble(poss[2], CultureInfo.InvariantCulture), Convert.ToDouble(poss[3], CultureInfo.InvariantCulture));
                    // When the last point of a block is filled, the array is stored and a fresh
                    // one is started, so each stored array belongs to a single aircraft.
                    if (pl % flightNum == flightNum - 1)
                    {
                        pos_all.Add(pos);
                        pos = new Vector3[flightNum];
                    }
                    pl++;
                }
            }
            return pos_all;
        }

        /// <summary>
        /// Unlike SvgToPosForLight, this scales each circle by its own radius, flips the SVG y axis
        /// into z, and then recentres the whole set on its centroid.
        /// </summary>
        public static Vector3[] SvgToPos(string path)
        {
            // 读取svg文件,返回单位向量
            string[] lines = ReadFile(path);
            ArrayList pos_list = new ArrayList();
            string pattern_x = @"cx=\""(?<mark>\-{0,1}\d*\.{0,1}\d*)\""";
            string pattern_y = @"cy=\""(?<mark>\-{0,1}\d*\.{0,1}\d*)\""";
            string pattern_r = @"r=\""(?<mark>\d*\.{0,1}\d*)\""";

            foreach (string line in lines)
            {
                if (line.IndexOf("<circle") >= 0)
                {
                    Regex pp = new Regex(pattern_x);
                    string x_str = pp.Match(line).Groups["mark"].ToString();
                    pp = new Regex(pattern_y);
                    string y_str = pp.Match(line).Groups["mark"].ToString();
                    pp = new Regex(pattern_r);
                    string r_str = pp.Match(line).Groups["mark"].ToString();

                    // The scale makes each circle's radius count as 100; for example cx=50, cy=20,
                    // r=5 gives a scale of 20, so px = 1000 and pz = -400.
                    double scale = 100 / Convert.ToDouble(r_str, CultureInfo.InvariantCulture);
                    double px = scale * Convert.ToDouble(x_str, CultureInfo.InvariantCulture);
                    double pz = scale * Convert.ToDouble(y_str, CultureInfo.InvariantCulture) * -1;
                    pos_list.Add(new Vector3(px, 0, pz));
                }
            }

            var arr_result = ArrToVec(pos_list);

            // 矫正路线图以中心为原点(0,0,0)
            var center = GetPosCenter(arr_result);
            int k = 0;
            foreach (var item in arr_result)
            {
                // Each shifted item is written back into arr_result at index k after setZero.
                item.setZero(center);
                arr_result[k] = item;
                k++;
            };

            return arr_result;
        }

        /// <summary>
        /// Vertices are located through a "# N vertices" comment line and taken from the N lines
        /// directly above it, not by scanning every "v" line.
        /// </summary>
        public static Vector3[] ObjToPos(string path)
        {
            // 读取obj文件,找到顶点,返回单位向量
            string[] lines = ReadFile(path);
            string pattern_num = @"#\s+(?<mark>\d*)\s+vertices";
            string pattern_pos = @"v\s+(?<markX>\-{0,1}\d*\.{0,1}\d*)\s+(?<markY>\-{0,1}\d*\.{0,1}\d*)\s+(?<markZ>\-{0,1}\d*\.{0,1}\d*)";
            int l = 0;// 第一个坐标的行标
            string one_line;

            ArrayList pos_list = new ArrayList();
            foreach (string line in lines)
            {
                Regex pp = new Regex(pattern_num);
                string num = pp.Match(line).Groups["mark"].ToString();
                if (num != "")
                {
                    for (int pl = Convert.ToInt32(num); pl > 0; pl--)
                    {

                        one_line = lines[l - pl];
                        pp = new Regex(pattern_pos);
                        string pX = pp.Match(one_line).Groups["markX"].ToString();
                        string pY = pp.Match(one_line).Groups["markY"].ToString();
                        string pZ = pp.Match(one_line).Groups["markZ"].ToString();
                        pos_list.Add(new Vector3(Convert.ToDouble(pX, CultureInfo.InvariantCulture), Convert.ToDouble(pY, CultureInfo.InvariantCulture), Convert.ToDouble(pZ, CultureInfo.InvariantCulture)));
                    }
                }
                l++;
            }

            var arr_result = ArrToVec(pos_list);
            return arr_result;
        }

        // 包含顶点的数组转换为普通数组
        private static Vector3[] ArrToVec(ArrayList arr)
        {
            // Every element must be a Vector3, because the foreach cast throws an
            // InvalidCastException for anything else.
            int len = arr.Count;
            Vector3[] pos = new Vector3[len];
            int i = 0;
            foreach (Vector3 item in arr)
            {
                pos[i] = item;
                i++;
            }
            return pos;
        }

        // 数组中最大或最小值
        private static double GetMaxOrMin(double[] arr, bool isMax = true)
        {
            // Finds the extreme by sorting a copy of the array, so the input is left unordered and
            // unchanged; an empty array throws when the index is read.
            ArrayList pos_list = new ArrayList(arr);
            pos_list.Sort();
            if (isMax) return Convert.ToDouble(pos_list[pos_list.Count - 1]);
            return Convert.ToDouble(pos_list[0]);
        }

        // 二维数组转一个数组(<int>)
        private static ArrayList TwoArrToArr(ArrayList twoArr)
        {
            // Flattens index pairs into distinct indices in first-seen order; for example (0,2)
            // and (2,5) give 0, 2, 5.
            ArrayList re = new ArrayList();
            foreach (int[] item in twoArr)
            {
                int index = re.IndexOf(item[0]);
                if (index < 0) re.Add(item[0]);
                index = re.IndexOf(item[1]);
                if (index < 0) re.Add(item[1]);
            }
            return re;
        }
        // 上面方法的重载
        private static List<int> TwoArrToArr(List<int[]> twoArr)
        {
            List<int> re = new List<int>();
            foreach (int[] item in twoArr)
            {
                int index = re.IndexOf(item[0]);
                if (index < 0) re.Add(item[0]);
                index = re.IndexOf(item[1]);
                if (index < 0) re.Add(item[1]);
            }
            return re;
        }

        // 向量长度
        private static double GageLength(Vector3 v1, Vector3 v2)
        {
            // Despite its name, this is the Euclidean distance between two points, not the length
            // of one vector.
            return Math.Sqrt(Math.Pow((v1.x - v2.x), 2) + Math.Pow((v1.y - v2.y), 2) + Math.Pow((v1.z - v2.z), 2));
        }
        // 向量点积
        private static double DotPro(Vector3 v1, Vector3 v2)
        {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
        }
        // 向量叉积
        private static Vector3 CrossPro(Vector3 v1, Vector3 v2)
        {
            double new_x = v1.y * v2.z - v1.z * v2.y;
            double new_y = v1.z * v2.x - v1.x * v2.z;
            double new_z = v1.x * v2.y - v1.y * v2.x;
            return new Vector3(new_x, new_y, new_z);
        }
        // 向量和矩阵相乘
        private static Vector3 MatrixMul(Vector3 vec, Vector3[] mat)
        {
            // Treats vec as a row vector and mat[0], mat[1], mat[2] as the matrix rows.
            Vector3 v = new Vector3
            {
                x = vec.x * mat[0].x + vec.y * mat[1].x + vec.z * mat[2].x,
                y = vec.x * mat[0].y + vec.y * mat[1].y + vec.z * mat[2].y,
                z = vec.x * mat[0].z + vec.y * mat[1].z + vec.z * mat[2].z
            };
            return v;
        }
        // 实数大小比较
        private static bool IsEqual(double a, double b)
        {
            // Uses an absolute tolerance, so it is only meaningful for values near the size of the
            // dot products used in RecentlyOfLine.
            if (Math.Abs(a - b) < 1e-07) return true;
            return false;
        }
        // 近旁判定
        private static double[] RecentlyOfLine(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
        {
            // 包含数值：fA,fB,distance
            // fA：线段A上到线段B最近点的百分比位置
            // fB：线段B上到线段A最近点的百分比位置
            // distance：AB两线段的绝对距离

            // 防止输入数据有误，将线a的两个坐标输入为同一个坐标
            if (a1 == a2) a2 += 1;
            if (b1 == b2) b2 += 1;

            // 求射线的参数
            double Ax = a2.x - a1.x;
            double Ay = a2.y - a1.y;
            double Az = a2.z - a1.z;
            double Bx = b2.x - b1.x;
            double By = b2.y - b1.y;
            double Bz = b2.z - b1.z;
            double Cx = a1.x - b1.x;
            double Cy = a1.y - b1.y;
            double Cz = a1.z - b1.z;

            // 最小距离求解过程 http://geomalgorithms.com/a07-_distance.html
            double pA = Ax * Ax + Ay * Ay + Az * Az;// 点积
            double Bap = Ax * Bx + Ay * By + Az * Bz;
            double pB = Bx * Bx + By * By + Bz * Bz;
            double Cda = Cx * Ax + Cy * Ay + Cz * Az;
            double Cdb = Cx * Bx + Cy * By + Cz * Bz;
            // res is |A|²|B|² − (A·B)², zero when the directions are parallel. cRes1/divisor and
            // bRes1/bDivisor keep each fraction as numerator and denominator so clamping can
            // replace either part.
            double res = pA * pB - Bap * Bap;
            double divisor = res;
            double bDivisor = res;
            double cRes1 = 0;
            double bRes1 = 0;


            // With parallel directions any point on A will do, so fA is fixed at 0 and fB comes
            // from projecting a1 onto B, to be clamped below.
            if (IsEqual(res, 0))
            {//共线平行
                cRes1 = 0;
                divisor = 1;
                bRes1 = Cdb;
                bDivisor = pB;
            }
            else
            {
                // if c<0, let c=0.  If c>1, let c=1.
                cRes1 = Bap * Cdb - pB * Cda;
                bRes1 = pA * Cdb - Bap * Cda;
                if (cRes1 < 0)
                {
                    cRes1 = 0;
                    bRes1 = Cdb;
                    bDivisor = pB;
                }
                else if (cRes1 > divisor)
                {
                    cRes1 = divisor;
                    bRes1 = Cdb + Bap;
                    bDivisor = pB;
                }
            }

            // if b<0, let b=0,and replace c.
            // if b>1, let b=1,and replace c.
            if (bRes1 < 0)
            {
                bRes1 = 0;
                if (-Cda < 0)
                    cRes1 = 0;
                else if (-Cda > pA)
                    cRes1 = divisor;
                else
                {
                    cRes1 = -Cda;
                    divisor = pA;
                }
            }
            else if (bRes1 > bDivisor)
            {
                bRes1 = bDivisor;
                if ((-Cda + Bap) < 0)
                    cRes1 = 0;
                else if ((-Cda + Bap) > pA)
                    cRes1 = divisor;
                else
                {
                    cRes1 = -Cda + Bap;
                    divisor = pA;
                }
            }

            // 存储中间结果
            double fA, fB;
            // A near-zero numerator is read as exactly 0, which avoids dividing by the placeholder
            // divisor set in the parallel case.
            if (IsEqual(cRes1, 0))
            {
                fA = 0.0;
            }
            else
            {
                fA = cRes1 / divisor;
            }

            if (IsEqual(bRes1, 0))
            {
                fB = 0.0;
            }
            else
            {
                fB = bRes1 / bDivisor;
            }

            // This is the vector between the two closest points, a1 + fA*A minus b1 + fB*B.
            double x = Cx + fA * Ax - fB * Bx;
            double y = Cy + fA * Ay - fB * By;
            double z = Cz + fA * Az - fB * Bz;

            double[] result_list = new double[3];
            result_list[0] = fA;
            result_list[1] = fB;
            // Example: A from (0,0,0) to (10,0,0) and B from (5,-5,3) to (5,5,3) give fA = 0.5, fB
            // = 0.5 and distance 3; parallel A and B from (2,4,0) to (12,4,0) give fA = 0.2, fB =
            // 0 and distance 4.
            result_list[2] = Math.Sqrt(x*x + y*y + z*z);
            return result_list;
        }

        // 求坐标数组的形心或者中心
        private static Vector3 GetPosCenter(Vector3[] pos, bool isCentroid = true)
        {
            // The default mode returns the mean of all points, while the other mode returns the
            // midpoint of the axis-aligned bounding box.
            int len = pos.Length;
            if (isCentroid)
            {
                // 求出形心坐标
                double sumX = 0, sumY = 0, sumZ = 0;
                foreach (var item in pos)
                {
                    sumX = sumX + item.x;
                    sumY = sumY + item.y;
                    sumZ = sumZ + item.z;
                }
                // An empty array gives 0/0, so every component of the centroid is NaN.
                sumX = sumX / len;
                sumY = sumY / len;
                sumZ = sumZ / len;
                return new Vector3(sumX, sumY, sumZ);
            }
            else
            {
                // 求出中心坐标
                double[] arrX = new double[len];
                double[] arrY = new double[len];
                double[] arrZ = new double[len];
                int j = 0;
                foreach (var item in pos)
                {
                    arrX[j] = item.x;
                    arrY[j] = item.y;
                    arrZ[j] = item.z;
                    j++;
                }
                // For x values of 0, 2 and 10 this gives 5, whereas the centroid mode would give
                // 4.
                double X = (GetMaxOrMin(arrX, true) + GetMaxOrMin(arrX, false)) * 0.5;
                double Y = (GetMaxOrMin(arrY, true) + GetMaxOrMin(arrY, false)) * 0.5;
                double Z = (GetMaxOrMin(arrZ, true) + GetMaxOrMin(arrZ, false)) * 0.5;
                return new Vector3(X, Y, Z);
            }
        }

        // 算法一相似路线计算
        public static List<int[]> AirImitation(Vector3[] startPos, Vector3[] endPos, double lineDistance = TestR, double spaceBetween = TestV, int checkFps = 10)
        {
            // Returns the pairs of aircraft whose straight routes pass within lineDistance and
            // whose simulated positions then come closer than the separation threshold; endPos
            // entries are overwritten during the simulation.
            int len = startPos.Length;
            double[] lengthList = new double[len];
            double[] flyTimeList = new double[len];

            for (int pl = 0; pl < len; pl++)
            {
                //计算路程
                var distance = GageLength(startPos[pl], endPos[pl]);
                lengthList[pl] = distance;
                //飞行器飞行绝对时间，基础飞行速度/飞行路径归一化
                var flyTime = distance / 300;
                flyTimeList[pl] = flyTime;
            }

            // 求路线近旁最大距离(大矩形内包小矩形)
            // 用索引确定两个飞行器
            List<int[]> recentlyInfo = new List<int[]>();
            List<double> recentDistanceInfo = new List<double>();
            for (int ti = 0; ti < len; ti++)
            {
                for (int pi = 0; pi < len; pi++)
                {
                    // 比较临近距离
                    if ((ti + 1 + pi) < len)
                    {
                        // 获取两线距离
                        var distance = RecentlyOfLine(startPos[ti], endPos[ti], startPos[ti + 1 + pi], endPos[ti + 1 + pi])[2];
                        if (distance < lineDistance)
                        {
                            // 存储符合要求，需要作碰撞检测的飞机路径
                            int[] twoInd = new int[] { ti, ti + 1 + pi };
                            recentlyInfo.Add(twoInd);
                            recentDistanceInfo.Add(distance);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // 路线冲突，重新确定最终位置
            List<int[]> scheme = new List<int[]>();
            for (int ti = 0; ti < recentlyInfo.Count; ti++)
            {
                // 计算航线交汇点
                int plane1 = recentlyInfo[ti][0];
                int plane2 = recentlyInfo[ti][1];
                Vector3 endScheme1 = endPos[plane1];
                Vector3 endScheme2 = endPos[plane2];
                // 进行飞行直线化航行计算的帧数
                double numFps;
                // Simulating one step past the longer flight time lets both aircraft reach their
                // end points; times of 5 and 8 give 9 steps, or 90 frames at checkFps 10.
                if (flyTimeList[plane1] >= flyTimeList[plane2])
                {
                    numFps = flyTimeList[plane1] + 1;
                }
                else
                {
                    numFps = flyTimeList[plane2] + 1;
                }
                // 开始进行直线航行计算
                for (int frame = 0; frame < numFps * checkFps; frame++)
                {
                    // 直线航行计算
                    endPos[plane1].setZero(startPos[plane1]);
                    // 300 / checkFps is integer division, so a checkFps of 10 advances 30 units
                    // per frame and a checkFps of 7 advances 42; positions beyond the route length
                    // are clamped to the end point.
                    endPos[plane1].normalize(300 / checkFps * frame);
                    if (endPos[plane1].getMag() >= lengthList[plane1])
                    {
                        endPos[plane1] = endScheme1;
                    }
                    else
                    {
                        endPos[plane1].setFormerly(startPos[plane1]);
                    }
                    endPos[plane2].setZero(startPos[plane2]);
                    endPos[plane2].normalize(300 / checkFps * frame);
                    if (endPos[plane2].getMag() >= lengthList[plane2])
                    {
                        endPos[plane2] = endScheme2;
                    }
                    else
                    {
                        endPos[plane2].setFormerly(startPos[plane2]);
                    }
                    // 检测直线航行后，重新绕行后飞机是否存在碰撞状况
                    if (GageLength(endPos[plane1], endPos[plane2]) < (spaceBetween + 300 * (recentDistanceInfo[ti] / lineDistance)))
                    {
                        // The saved end points are assigned back into endPos before the pair is
                        // recorded, matching the assignment at the end of every frame.
                        endPos[plane1] = endScheme1;
                        endPos[plane2] = endScheme2;
                        int[] pair = new int[] { plane1, plane2 };
                        scheme.Add(pair);
                        break;
                    }
                    endPos[plane1] = endScheme1;
                    endPos[plane2] = endScheme2;
                }
            }
            // 存储冲突飞机，并修正保存结果
            return scheme;
        }

        // 算法一的单机版
        public static Boolean OnlyImitation(int onlyPlaneId, Vector3[] startPos, Vector3[] endPos, double lineDistance = 190, double spaceBetween = 1600, int checkFps = 10)
        {
            //计算路程
            var startpos = startPos[onlyPlaneId]; var endpos = endPos[onlyPlaneId];
            // Same test as AirImitation, but for one aircraft against all others; it returns true
            // at the first conflict found and false only when none is found.
            var distance = GageLength(startpos, endpos);
            var flyTime = distance / 300;
            for (int pi = 0; pi < startPos.Length; pi++)
            {
                if (onlyPlaneId == pi)
                {
                    continue;
                }
                var startpos2 = startPos[pi];
                var endpos2 = endPos[pi];
                var distance2 = RecentlyOfLine(startpos, endpos, startpos2, endpos2)[2];
                if (distance2 < lineDistance)
                {
                    var flyTime2 = GageLength(endpos2, startpos2) / 300;//飞行器飞行绝对时间
                    //开始飞行航线模拟
                    int numFps;
                    // The flight time is truncated before adding one, so a time of 5.9 gives 6
                    // steps.
                    if (flyTime >= flyTime2)
                    {
                        numFps = (int)flyTime + 1;
                    }
                    else
                    {
                        numFps = (int)flyTime2 + 1;
                    }
                    for (int frame = 0; frame < numFps * checkFps; frame++)
                    {
                        // This works on the value returned by setZeroEd, and the endpos and
                        // endpos2 variables are used unchanged in the next frame.
                        var erendpos = endpos.setZeroEd(startpos); erendpos.normalize(300 / checkFps * frame);//飞行下一步位置
                        if (erendpos.getMag() >= GageLength(endpos, startpos))
                        {
                            erendpos = endpos;
                        }
                        else { erendpos.setFormerly(startpos); }
                        var erendpos2 = endpos2.setZeroEd(startpos2); erendpos2.normalize(300 / checkFps * frame);//飞行下一步位置
                        if (erendpos2.getMag() >= GageLength(endpos2, startpos2))
                        {
                            erendpos2 = endpos2;
                        }
                        else { erendpos2.setFormerly(startpos2); }
                        var saveDistance = GageLength(erendpos, erendpos2);
                        // With the defaults and a route distance of 95, the threshold is 1600 +
                        // 300 * 95 / 190 = 1750.
                        if (saveDistance < (spaceBetween + 300 * (distance2 / lineDistance)))
                        {//航线太近，且当符合距离小于标准距离的状态下，需要修正路径
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // 相似避让碰撞方法(按高度避让)
        public static ArrayList CollisionLayer(Vector3[] startPos, Vector3[] endPos, string axes = "y")
        {
            // Changes height in place: it flags every conflicting aircraft, then gives each one a
            // level route at the first trial height with no conflict; the axes parameter is not
            // read.
            List<int> to = new List<int>();
            //第一步检测以所有航线作为判定条件
            int needPlaneId = 0;//需要调整的飞机添加到数组中
            foreach (var item in startPos)
            {
                if (OnlyImitation(needPlaneId, startPos, endPos)) to.Add(needPlaneId);
                needPlaneId++;
            }

            // The base height is taken from aircraft 0 before any start point is changed.
            double tarPosition = startPos[0].y;
            int invokeTimes = 0;
            foreach (var item in to)
            {
                // Flagged aircraft get staggered raised start points, 9400, 9700, 10000 and so on,
                // and keep them until their turn in the next loop, so earlier checks see them
                // there.
                startPos[item].y = startPos[item].y + 9400 + invokeTimes * 300;
                invokeTimes++;
            }
            foreach (var item in to)
            {
                int invokeTime = 0;//高度调整计数器
                while (true)
                {
                    // invokeTime 0, 1, 2, 3, 4 gives offsets 0, +350, -350, +700, -700, using
                    // integer halving; start and end share the height, so the route stays level.
                    if (invokeTime % 2 == 1)//飞机高度增减顺序
                    {
                        startPos[item].y = tarPosition + (invokeTime + 1) / 2 * 350;
                        endPos[item].y = tarPosition + (invokeTime + 1) / 2 * 350;
                    }
                    else
                    {
                        startPos[item].y = tarPosition + invokeTime / 2 * 350 * -1;
                        endPos[item].y = tarPosition + invokeTime / 2 * 350 * -1;
                    }
                    // No retry limit is set; the loop ends only when OnlyImitation reports no
                    // conflict.
                    if (!OnlyImitation(item, startPos, endPos))
                    {
                        break;
                    }
                    invokeTime++;
                }
            }
            ArrayList re = new ArrayList();
            // The list holds the caller's own startPos and endPos arrays, already modified.
            re.Add(startPos);
            re.Add(endPos);
            return re; //输出调整后的数据参数
        }

        // 获取二阶路线坐标表达(中点坐标)
        private static Vector3[] SetMiddleCurvedValue(Vector3[] startPos, Vector3[] endPos, double middlePos = 0.5, double scale = 1)
        {
            // 第三方飞机起点终点
            int len = startPos.Length;
            // Places a point at fraction middlePos along each route, then spreads the set about
            // its centroid by scale, with 0.1 added to each result.
            Vector3[] midPos = new Vector3[len];
            for (int i = 0; i < len; i++)
            {
                // 三维向量加减乘除需要自定义后
                Vector3 s = startPos[i];
                Vector3 e = endPos[i];
                midPos[i] = (e - s) * middlePos + s;
            }

            Vector3 cen = GetPosCenter(midPos);
            for (int i = 0; i < len; i++)
            {
                // With scale 1.2, a midpoint 50 units from the centroid ends up 60 units away,
                // before the 0.1 is added.
                midPos[i] = (midPos[i] - cen) * scale + cen + 0.1;
            }
            return midPos;
        }
        // 获取二阶路线坐标表达(奇函数中点坐标)
        private static Vector3 SetOddMiddleCurvedValue(Vector3 startPos, Vector3 endPos, double middlePos = 0.5)
        {
            // Single-route form with no spreading; a fraction of 0 lies at the start point and 1
            // at the end, each with 0.1 added.
            var tarPos = (endPos - startPos) * middlePos + startPos + 0.1;
            return tarPos;
        }

        // 获取三维数组需要避让检测项目(同上)
        // 返回需要绕行的飞机的索引
        private static List<int> ABNeedCheck(Vector3[] startPos, Vector3[] middlePos, Vector3[] endPos)
        {
            // An aircraft is flagged if either leg, start to middle or middle to end, conflicts
            // with the same leg of the others; indices come back in ascending order.
            List<int> to = new List<int>();
            //第一步检测以所有航线作为判定条件
            int needPlaneId = 0;//需要调整的飞机添加到数组中
            foreach (var item in startPos)
            {
                if (FlyBase.OnlyImitation(needPlaneId, startPos, middlePos) || FlyBase.OnlyImitation(needPlaneId, middlePos, endPos)) to.Add(needPlaneId);
                needPlaneId++;
            }
            return to;
        }
        public delegate void SomeCalculateWay(string str);
        // 单个A避让B，需要进行单个飞机路线检测,对偶数项进行专门处理
        private static Vector3[] ABypassB(Vector3[] startPos, Vector3[] middlePos, Vector3[] endPos, List<int> check, double[] mRate, SomeCalculateWay StrPrint,int loopIndex=800,double offsetDistance=60)
        {
            // StrPrint is called directly, so the caller must pass a non-null delegate.
            StrPrint("需要绕行总共"+check.Count.ToString()+"架。");
            foreach (var item in check)
            {
                StrPrint(Convert.ToString(item));
                var success = false;
                // Aircraft are handled in the order of check, and since middlePos is shared, each
                // new middle point is seen by the checks of the aircraft after it.
                var middleBackup = middlePos[item];//存储基准状态
                for (int pi = 0; pi < mRate.Length; pi++)
                {
                    // Each rate restarts the search from a point at that fraction of the straight
                    // route.
                    middlePos[item] = FlyBase.SetOddMiddleCurvedValue(startPos[item], endPos[item], mRate[pi]);
                    for (int ip = 0; ip < loopIndex; ip++)
                    {
                        if (ip != 0)
                        {
                            var s = startPos[item]; var e = endPos[item]; var m = middlePos[item];
                            // The cross product is normal to the triangle formed by s, m and e and
                            // so perpendicular to e - s, so each step moves m offsetDistance
                            // further from the straight route; even rate indices move one way and
                            // odd indices the other.
                            var cross = FlyBase.CrossPro(s - m, e - m);
                            if (pi % 2 == 0) cross.normalize(offsetDistance);
                            else cross.normalize(offsetDistance * -1);
                            middlePos[item] = cross + m; // 定位下一时刻的中心位置
                        }
                        // The first iteration tests the unshifted point; a point counts as found
                        // only when both legs pass.
                        if (FlyBase.OnlyImitation(item, startPos, middlePos))
                        {//1次检测
                            continue;
                        }
                        if (FlyBase.OnlyImitation(item, middlePos, endPos))
                        {//两次检测
                            continue;
                        }
                        success = true;
                        break;
                    }
                    if (success)
                    { //安排备选的无碰撞航线
                        break;
                    }
                }
                // If no rate and offset clears both legs, the middle point goes back to its state
                // before this method.
                if (!success) middlePos[item] = middleBackup;//约定状态未实现，调整状态恢复至开始时间
            }
            return middlePos;
        }

        // 单个A避让B，需要进行单个飞机路线检测(一次方案)
        public static List<Vector3[]> ExeABypassB(Vector3[] startPos, Vector3[] endPos, out Boolean isSuccess, SomeCalculateWay StrPrint)
        {
            // Returns a list of waypoint arrays: only midPos if the middle phase clears every
            // conflict, otherwise an optional first-segment array, then midPos, then an optional
            // third-segment array.
            isSuccess = false;
            List<Vector3[]> al = new List<Vector3[]>();
            List<int> need1 = new List<int>(), need2 = new List<int>();
            double[] A = new double[] { 0.5, 0.6, 0.4, 0.7, 0.3 };
            // The first middle points lie at the route midpoints, spread 1.2 times about their
            // centroid; rates A try the midpoint first, then alternate outward.
            Vector3[] midPos = FlyBase.SetMiddleCurvedValue(startPos, endPos, 0.5, 1.2);
            bool isInvoke = false;
            StrPrint("中(二)段绕行开始");
            //  第二段

            while (true)
            {
                need1 = FlyBase.ABNeedCheck(startPos, midPos, endPos);
                if (need1.Count != 0)
                {
                    //调整起飞参数midPos
                    midPos = FlyBase.ABypassB(startPos, midPos, endPos, need1, A,StrPrint);
                }
                need2 = FlyBase.ABNeedCheck(startPos, midPos, endPos);
                if (need2.Count == 0)
                {
                    al.Add(midPos);
                    isSuccess = true;
                    return al; // 输出调整后的数据参数
                }
                // The search stops after two rounds in a row in which adjusting left the same set
                // of flagged aircraft, so a stuck set ends the loop.
                if (need1.SequenceEqual(need2))
                {
                    if (isInvoke)
                    {
                        break;
                    }
                    isInvoke = true;
                }
                else isInvoke = false;
            }
            // 第一段
            Vector3[] midPos12 = FlyBase.SetMiddleCurvedValue(startPos, midPos, 0, 1);
            // midPos12 starts at the start points, since fraction 0 and scale 1 are used; rates B
            // keep its retries close to the start, with finer steps of 15 over up to 1500
            // iterations.
            double[] B = new double[] { 0, 0.05, 0.1, 0.15, 0.2 };
            isInvoke = false;
            need1 = FlyBase.ABNeedCheck(startPos, midPos12, midPos);
            if (need1.Count != 0)
            {
                StrPrint("一段绕行开始");
                while (true)
                {
                    need1 = FlyBase.ABNeedCheck(startPos, midPos12, midPos);
                    // Leg one runs from the start to midPos12, and leg two runs from midPos12 to
                    // the fixed middle points.
                    if (need1.Count != 0)
                        midPos12 = FlyBase.ABypassB(startPos, midPos12, midPos, need1, B,StrPrint, 1500, 15);
                    else
                    {
                        isSuccess = true;
                        al.Add(midPos12);
                        break;
                    }
                    need2 = FlyBase.ABNeedCheck(startPos, midPos12, midPos);
                    // A stall sets isSuccess to false but still adds midPos12 so the caller gets
                    // the best attempt.
                    if (need1.SequenceEqual(need2))
                    {
                        if (isInvoke)
                        {

                            isSuccess = false;
                            al.Add(midPos12);
                            break;
                        }
                        isInvoke = true;
                    }
                    else isInvoke = false;
                }
            }
            // midPos is always added after the optional first-segment array, keeping waypoints in
            // flight order.
            al.Add(midPos);
            // 第三段
            // 在不知道到达location 3 是否会发生碰撞时，计算location 3
            Vector3[] midPos23 = FlyBase.SetMiddleCurvedValue(midPos, endPos, 1, 1);
            // Rates C keep the added waypoint near the end points, mirroring rates B; isSuccess
            // ends up as the result of the last segment loop that ran, and stays false if neither
            // ran.
            double[] C = new double[] { 1, 0.95, 0.9, 0.85, 0.8 };
            isInvoke = false;
            need1 = FlyBase.ABNeedCheck(midPos, midPos23, endPos);
            if (need1.Count != 0)
            {
                StrPrint("三段绕行开始");
                while (true)
                {
                    need1 = FlyBase.ABNeedCheck(midPos, midPos23, endPos);
                    if (need1.Count != 0)
                        midPos23 = FlyBase.ABypassB(midPos, midPos23, endPos, need1, C,StrPrint, 1500, 15);
                    else
                    {
                        isSuccess = true;
                        al.Add(midPos23);
                        break;
                    }
                    need2 = FlyBase.ABNeedCheck(midPos, midPos23, endPos);
                    if (need1.SequenceEqual(need2))
                    {
                        if (isInvoke)
                        {
                            isSuccess = false;
                            al.Add(midPos23);
                            break;
                        }
                        isInvoke = true;
                    }
                    else isInvoke = false;
                }
            }
            return al;
        }

        // 追尾冲突避让，保持目标飞机不变
        public static List<int> CollisionTaxis(Vector3[] startPos, Vector3[] middlePos, Vector3[] endPos)
        {
            // 算法一
            List<int> toSave = new List<int>();
            // 第一段绕行(算法一避让)
            List<int[]> pairs = FlyBase.AirImitation(startPos, middlePos);//返回需要检测的飞机
            // 第二段绕行(算法一避让)
            pairs.AddRange(FlyBase.AirImitation(middlePos, endPos));
            // Combines the conflicting pairs from both legs and reduces them to distinct aircraft
            // indices; a pair found on both legs appears only once.
            toSave.AddRange(TwoArrToArr(pairs));
            return toSave;
        }
    }
}
