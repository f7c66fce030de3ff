/*
 * Lets the user pick a waypoint file, parses it into routes with FlyBase, then either builds
 * detour routes or lists collision pairs, and writes the results as text files. Both handlers run
 * in the same order: dialog, parse, compute, format, save. StrPrint is passed to the detour
 * computation as its log callback, and isSuccess links that call to the final status message.
 */
using System.Windows;
using System.Windows.Controls;
using FlightRoute;
using Microsoft.Win32;
using System.IO;
using System.Collections.Generic;

namespace FlyExe
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set through the out parameter of ExeABypassB; each click starts it at false, so a
        /// cancelled dialog reports 未成功.
        /// </summary>
        public bool isSuccess = false;

        static readonly string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);

        public MainWindow()
        {
            InitializeComponent();
        }


        static void SaveFile(string filePath, string txtCon)
        {
            // Trailing CR/LF characters are stripped so the written file does not end with an
            // empty line.
            txtCon = txtCon.TrimEnd("\n\r".ToCharArray());
            System.Console.WriteLine(txtCon);

            string str = null;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                str = sr.ReadToEnd();
                sr.Close();
            }
            // FileMode.Create truncates any existing file, so each save replaces the earlier
            // contents.
            FileStream fs = new FileStream(filePath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(txtCon);
            sw.Close();
            fs.Close();
        }


        public void StrPrint(string str)
        {
            // Each entry starts with a line break, so the log's first line stays blank.
            this.vLogBox.Text += "\r\n" + str;
        }

        private string OpExplorer(string titName, out bool isSelect)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "航点文件|*.txt;*.svg";
            openFileDialog.Title = titName;
            // Callers must check isSelect, because FileName is returned even after a cancel.
            if (openFileDialog.ShowDialog() == true) isSelect = true;
            else isSelect = false;
            return openFileDialog.FileName;
        }

        private void Button_Click_ABypassB(object sender, RoutedEventArgs e)
        {
            isSuccess = false;
            bool isSelect;
            string path = OpExplorer("导入航点文件", out isSelect);
            StrPrint("开始");
            if (isSelect)
            {
                string[] flightPointNames;
                // The parsed file must hold at least two routes, since indexes 0 and 1 are read.
                List<Vector3[]> v2Pos = FlyBase.TxtToPos(path,out flightPointNames);
                List<Vector3[]> newPos = FlyBase.ExeABypassB(v2Pos[0], v2Pos[1], out isSuccess, StrPrint);


                //写出航点文件
                string pathStr_A = "";
                string pathStr_B = "";
                string pathStr_C = "";
                int lin = 1;
                foreach (var pos in newPos[0])
                {
                    pathStr_A += $"{lin} 0 {pos.x} {pos.y} {pos.z}" + "\r\n";
                    if (newPos.Count > 1) pathStr_B += lin + " 0 " + newPos[1][lin-1].x + " " + newPos[1][lin-1].y + " " + newPos[1][lin-1].z + "\r\n";
                    if (newPos.Count > 2) pathStr_C += lin + " 0 " + newPos[2][lin-1].x + " " + newPos[2][lin-1].y + " " + newPos[2][lin-1].z + "\r\n";
                    lin++;
                }
                SaveFile(Path.Combine(desktopPath, "a.txt"), pathStr_A);
                if (newPos.Count > 1) SaveFile(Path.Combine(desktopPath, "b.txt"), pathStr_B);
                if (newPos.Count > 2) SaveFile(Path.Combine(desktopPath, "c.txt"), pathStr_C);


            }
            if (isSuccess)
            {
                StrPrint("成功");
            }else
            {
                StrPrint("未成功");
            }
            StrPrint("结束");
        }

        private void Button_Click_CollisionSort(object sender, RoutedEventArgs e)
        {
            bool isSelect;
            string path = OpExplorer("导入航点文件", out isSelect);

            if (isSelect)
            {
                string[] flightPointNames; // 航点注释
                List<Vector3[]> v2Pos = FlyBase.TxtToPos(path, out flightPointNames);
                List<int[]> outP = FlyBase.AirImitation(v2Pos[0], v2Pos[1], FlyBase.TestR, FlyBase.TestV, 10);
                string pathStr = "";
                foreach (var oP in outP)
                {
                    // Pairs are joined as "i-j,", so [3,5] and [7,2] give "3-5,7-2,"; the trailing
                    // comma stays because SaveFile trims only line breaks.
                    pathStr += oP[0] + "-" + oP[1] + ",";
                }
                SaveFile(Path.Combine(desktopPath, "a.txt"), pathStr);
            }
        }



    }
}
