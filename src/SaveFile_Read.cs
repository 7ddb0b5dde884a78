/*
 * Loads a saved cutting job from a Shift-JIS CSV file into MainD. The file holds an optional title
 * line, a 棒材サイズ block of stock bars, the 切断幅 saw width, and a カットサイズ block of requested lengths
 * ending at 計算結果 or end of file. Read_File stores each line in the field str and calls Parse_Line,
 * which splits it into the fields atxt, a1, a2 and a3. Read_File then interprets those fields
 * according to the block it is in. Success or failure comes back as a ClassMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace 棒材カット案内人
{
    class SaveFile_Read
    {
        //ファイル読み込みダイアログ
        public MainD.ClassMessage Read_File()
        {
            MainD.ClassMessage Messeji = new MainD.ClassMessage();

            // OpenFileDialogクラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();

            // はじめのファイル名を指定する
            // はじめに「ファイル名」で表示される文字列を指定する
            ofd.FileName = "";
            ofd.InitialDirectory = "";
            //「ファイルの種類」に表示される選択肢を指定する
            //指定しないとすべてのファイルが表示される
            ofd.Filter = "csvファイル(*.csv)|*.csv|すべてのファイル(*.*)|*.*";
            // タイトルを設定する           
            ofd.Title = "開くファイルを選択してください";
            //ダイアログを表示する
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                // A cancelled dialog reports Error with an empty message, while a rejected file
                // carries explanatory text.
                Messeji.Error = true;
                Messeji.Message = "";
                return Messeji;
            }

            return Read_File(ofd.FileName);
        }

        public MainD.ClassMessage Read_File2(string path)
        {
            MainD.ClassMessage Messeji = new MainD.ClassMessage();
            return Messeji;
        }

        public MainD.ClassMessage Read_File(string path)
        {

            MainD.ClassMessage Messeji = new MainD.ClassMessage();

            string Sname = "";

            // 棒材の長さ
            int bmax = 0;
            // Stock rows are buffered here; BouzaiDatas and Title are replaced only after the
            // カットサイズ block has been read.
            float[] bl = new float[MainD.MaxBou];

            // 棒材の金額
            float[] bm = new float[MainD.MaxBou];

            // 棒材の残り本数
            int[] bn = new int[MainD.MaxBou];

            StreamReader srd = new StreamReader(path, Encoding.GetEncoding("shift-jis"));
            if (srd == null)
            {
                Messeji.Error = true;
                Messeji.Message = "ファイルを開けませんでした。";
                return Messeji;
            }

            str = srd.ReadLine(); // 読み込んだ一行をstrに代入
            Parse_Line();

            //
            if (this.atxt != "棒材サイズ")
            {
                Sname = str.Split(',')[0].Trim('"');   // 数字だけのタイトルもParse_Lineで消えないように
                str = srd.ReadLine();
                Parse_Line();
            }

            //　棒材サイズ
            if (this.atxt == "棒材サイズ")
            {
                bool cutFound = false;
                for (; ; )
                {
                    str = srd.ReadLine();
                    Parse_Line();

                    if (atxt == "切断幅")  // カットが見つかったら。
                    {
                        cutFound = true;
                        break;
                    }

                    // More than MaxBou stock rows leave cutFound false, so the file is rejected.
                    if (bmax >= MainD.MaxBou)     // 最大数を超えたら保存ファイルではないとする
                    {
                        break;
                    }

                    // Stock rows hold length, price and count; a numeric first field puts them
                    // into a1, a2 and a3.
                    bl[bmax] = this.a1;
                    bm[bmax] = this.a2;
                    bn[bmax] = (int)this.a3;
                    bmax++;
                }

                // 最終行
                if (cutFound)
                {
                    str = srd.ReadLine();
                    Parse_Line();

                    // The line after 切断幅 holds the saw width; any fraction is dropped by the int
                    // cast.
                    MainD.Cut_Width = (int)this.a1;

                    // カットサイズ
                    str = srd.ReadLine();
                    Parse_Line();

                    // カットサイズ
                    if (this.atxt == "カットサイズ")
                    {
                        MainD.SouseDatas = new List<MainD.InData>();

                        int maxid = 0;

                        for (; ; )
                        {
                            // Peek returns -1 at end of stream, so a file without a 計算結果 line
                            // still ends the list.
                            if (srd.Peek() == -1)
                            {
                                break;
                            }

                            str = srd.ReadLine();
                            Parse_Line();

                            if (atxt == "計算結果")         //　"計算結果"の行が終わり条件になる
                            {    // 最終行
                                break;
                            }

                            // Rows whose first field is blank or numeric arrive with length and
                            // count in a2 and a3; this shift moves them into a1 and a2 and keeps a
                            // numeric model number as text. "100,1200,3" becomes model "100",
                            // length 1200, count 3, while ",1200,3" keeps model "" because a1 is
                            // 0.
                            if (atxt == "" && (int)this.a3 > 0)              // 型番が空白で本数指定があったらデータ棒とづれてしまう。
                            {
                                if (this.a1 != 0)
                                {
                                    this.atxt = this.a1.ToString();
                                }
                                this.a1 = this.a2;
                                this.a2 = this.a3;
                            }

                            // Ids are assigned in file order starting at 0.
                            MainD.InData indata2 = new MainD.InData(maxid, this.atxt, this.a1, (int)this.a2);
                            MainD.SouseDatas.Add(indata2);
                            maxid++;

                        }

                        //閉じる
                        srd.Close();

                        // 棒材に関する情報も取り扱う
                        MainD.Title = Sname;

                        MainD.BouzaiDatas = new List<MainD.Bouzai>();
                        // 値段を入れていく
                        MainD.Kakaku = true;
                        for (int j = 0; j < bmax; j++)
                        {
                            MainD.BouzaiDatas.Add(new MainD.Bouzai(bl[j], bm[j], bn[j]));
                            // A single stock type with price 0 turns off the price columns for the
                            // whole printout.
                            if (bm[j] == 0)
                            {
                                MainD.Kakaku = false;
                            }
                        }

                        Messeji.Error = false;
                        return Messeji;
                    }
                }
            }

            //
            Messeji.Error = true;
            Messeji.Message = "棒材カット案内人の保存ファイルではありません。";

            //閉じる
            srd.Close();

            return Messeji;

        }

        private void Parse_Line()
        {
            // All numbers are reset, so fields missing from a line read as 0.
            this.a1 = 0;
            this.a2 = 0;
            this.a3 = 0;

            // The two extra commas make fields 1 and 2 exist even for a one-field line, or for a
            // null line at end of file.
            str += ",,";
            string tStr = str.Split(',')[0];
            this.atxt = tStr.Trim('"');
            // A numeric first field is a value rather than a label: it goes into a1 and atxt is
            // cleared, so "1200,3" gives atxt "" and a1 1200.
            if (float.TryParse(this.atxt, out this.a1))
            {
                this.atxt = "";
            }
            tStr = str.Split(',')[1];
            string tStr2 = str.Split(',')[2];
            // With no second field, only atxt or a1 is set, as for header lines such as 棒材サイズ.
            if (tStr == "")
            {
                return;
            }

            // For a labelled line, the next two fields become a1 and a2, as in model number,
            // length, count.
            if (this.atxt != "")
            {
                float.TryParse(tStr, out this.a1);
                float.TryParse(tStr2, out this.a2);
                return;
            }
            // For a numeric or blank first field, fields 1 and 2 go into a2 as a float and a3 as
            // an int.
            float.TryParse(tStr, out this.a2);
            int.TryParse(tStr2, out this.a3);

        }

        /// <summary>
        /// Line being parsed; Read_File must set it before each Parse_Line call.
        /// </summary>
        string str;
        string atxt;
        float a1, a2;
        int a3;


    }
}
