/*
 * Prints the cutting plan through a PrintDocument in three parts. First comes one picture line per
 * allocated bar, with its pieces drawn to scale and labelled; then a summary of bars needed per
 * stock length and their cost; then a two-column list of the requested cut lengths. Print_Result
 * shows the printer dialog and starts printing. Mk_PrintPage runs once per page, always laying out
 * the whole report from the top. It wipes each already printed page with Graphics.Clear and stops
 * at the first page break where CurrentPage equals Targetpage, so Targetpage is what carries
 * progress from one event to the next. All data comes from the static lists in MainD.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace 棒材カット案内人
{
    class Print_Document
    {
        /// <summary>
        /// Page being laid out in the current pass, counted from 0 and reset at the start of every
        /// PrintPage event.
        /// </summary>
        int CurrentPage;
        /// <summary>
        /// Index of the page the next PrintPage event must output; it rises by one each time a page
        /// is finished and keeps its value between events.
        /// </summary>
        int Targetpage;

        // 印刷する
        public void Print_Result()
        {
            // ＰｒｉｎｔＤｏｃｕｍｅｎｔオブジェクトを作成
            PrintDocument pd = new PrintDocument();

            // PrintPageイベントハンドラを追加
            pd.PrintPage += new PrintPageEventHandler(Mk_PrintPage);

            // プリンタ選択ダイアログを作る
            PrintDialog pdl = new PrintDialog();

            // ダイアログに設定するドキュメントを指定する
            pdl.Document = pd;
            pdl.UseEXDialog = false;

            // ダイアログを表示し、「印刷」ボタンがクリックされた時は印刷を行う。
            if (pdl.ShowDialog() == DialogResult.OK)
            {
                pd.PrinterSettings.PrinterName = pdl.PrinterSettings.PrinterName;

                // Print raises PrintPage again and again, once per page, for as long as the
                // handler sets HasMorePages.
                pd.Print();
            }

            //後始末
            pdl.Dispose();
            pd.Dispose();

        }

        // プリントドキュメントの描画
        private void Mk_PrintPage(object sender, PrintPageEventArgs e)
        {
            float ypos = 90;        // 印刷行の先頭ドット位置
            string str;

            //// フォントを作成
            using Font fnt = new Font("MS UI Gothic", 12);
            using Font fnt2 = new Font("MS UI Gothic", 10);
            using Font fnt3 = new Font("MS UI Gothic", 14);
            using Font fnt5 = new Font("MS P ゴシック", 18);

            //// Penオブジェクト
            using Pen pen1 = new Pen(Color.Black, 1);
            using Pen pen2 = new Pen(Color.Black, 3);

            // 用紙選択長の幅を取得
            int Paper_Height;  // 用紙選択長の幅を取得
            int Paper_Width;  // 用紙選択幅を取得

            Paper_Width = e.PageSettings.PaperSize.Width;  //
            Paper_Height = e.PageSettings.PaperSize.Height;  //

            // PaperSize reports portrait dimensions, so for landscape the two values are swapped
            // to match the drawing area.
            if (e.PageSettings.Landscape)  // 横印刷だったら、２つの設定サイズを入れ替える。
            {
                int temp;
                temp = Paper_Width;
                Paper_Width = Paper_Height;
                Paper_Height = temp;
            }


            // 必要行数を計算しておく

            float Lengj;    // 棒材の長さ
            int[] MaxBoLen;  // 使用する棒材の範囲設定
            int MaxBoLenN; // 使用する棒材のＭａｘ

            // The stock length of the first allocated bar sets the drawing scale: that length maps
            // to 200 units of width, and every bar and piece is drawn relative to it. WariateBous
            // must not be empty.
            Lengj = MainD.BouzaiSort[MainD.WariateBous[0].Bid].Length;

            MaxBoLen = new int[MainD.BouzaiSort.Count];

            // MaxBoLen[b] counts the allocated bars of stock type b; Bids 0, 0, 2 give {2,0,1}.
            // Every Bid must be an index into BouzaiSort, which sizes the array.
            for (int i = 0; i < MainD.WariateBous.Count; i++)
            {
                MaxBoLen[MainD.WariateBous[i].Bid]++;    // 表示用棒材
            }

            // MaxBoLenN counts the stock types used at least once, which is the number of summary
            // rows; {2,0,1} gives 2.
            MaxBoLenN = 0;
            for (int i = 0; i < MaxBoLen.Length; i++)
            {
                if (MaxBoLen[i] > 0)
                {
                    MaxBoLenN++;
                }
            }

            int line;
            // Rows needed when the cut list is split into two columns, rounded up; 5 lengths need
            // 3 rows.
            line = (MainD.SouseDatas.Count + 1) / 2;


            // 高さを見積もって改ページを入れる
            float ypos2;    // 棒材の同じものの集計の表示高さ
            float ypos3;    // カットする長さの表示高さ

            // Estimated height of the summary block: 120, plus 25 per used stock type, plus one
            // more 25 row for the price total. Two types with prices give 195.
            ypos2 = 120 + (MaxBoLenN * 25);
            if (MainD.Kakaku)
            {
                ypos2 = ypos2 + 25;
            }
            // Estimated height of the cut list: 25 per row plus 100, so 3 rows give 175.
            ypos3 = (line * 25) + 100;


            // カレントページ
            CurrentPage = 0;
            ypos = 110;
            // Vertical step between bar rows. With model numbers a second text line sits under
            // each length, so the step grows from 26 to 34.
            int ysou = 26;
            if (MainD.Kataban == true)
            {
                ysou = ysou + 8;
            }


            // 棒材を用意する　ここから
            //
            str = "残り　" + Lengj.ToString();
            SizeF size = e.Graphics.MeasureString(str, fnt2);
            float xend;       // 棒材の残りを表示する桁位置
            float xend2;      // 棒材の残りの相棒、棒材棒の割りあてに対して
            // Right column for the remainder text: the text width is measured using the reference
            // length and the column is set 50 units from the paper's right edge, so all remainders
            // line up.
            xend = Paper_Width - size.Width - 50;                    // 残りの文字を表示するX座標設定
            xend2 = xend - 10;                    // 残りの値と数値が潰れないようするため


            // The title is drawn again after every Graphics.Clear, so each page carries it.
            e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);


            for (int i = 0; i < MainD.WariateBous.Count; i++)
            {
                int id;
                float sp;
                float ep;
                float bois;


                // From the second bar on, a run of bars identical to the previous bar is collapsed
                // into a count instead of being drawn again.
                if (i > 0)
                {
                    int n;

                    n = Samelin(i);

                    if (n > 0)
                    {
                        string lin;
                        // The printed count includes the bar already drawn. With bars 0, 1 and 2
                        // identical, Samelin(1) is 2 and the label reads 3本.
                        lin = (n + 1).ToString() + "本";
                        size = e.Graphics.MeasureString(lin, fnt3);
                        // ypos has already moved past the previous bar, so the count is drawn back
                        // up beside that bar's row.
                        e.Graphics.DrawString(lin, fnt3, Brushes.Black, xend2 - size.Width, ypos - ysou - 9);
                        e.Graphics.DrawString("：", fnt3, Brushes.Black, 200, ypos - 18);
                        // A collapsed run advances by less than a full bar row.
                        ypos += ysou - 10;
                        // Together with the loop's own increment, this skips the n repeats: from i
                        // = 1 and n = 2, i becomes 2 and then 3.
                        i = i + n - 1;
                        continue;

                    }
                }

                // Page break once the next row would start below 90% of the paper height.
                if (ypos > Paper_Height * 0.9)
                {
                    // On the target page, the page number is drawn and more pages are requested;
                    // the next event lays out again from the top and gets one page further.
                    if (CurrentPage == Targetpage)
                    {
                        PrintPage();
                        e.HasMorePages = true;
                        Targetpage++;
                        return;
                    }
                    else
                    {
                        // On a page already printed, the drawing is wiped and layout continues as
                        // if on a fresh page, so only the positions move on.
                        e.Graphics.Clear(Color.White);
                        CurrentPage++;
                        ypos = 110;
                        e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);
                    }
                }


                // 1-based bar number, right-aligned so it ends at x = 70.
                str = (i + 1).ToString();
                size = e.Graphics.MeasureString(str, fnt3);
                e.Graphics.DrawString(str, fnt3, Brushes.Black, 70 - size.Width, ypos - 10);


                id = MainD.WariateBous[i].Bid;
                float bou_L = (MainD.BouzaiSort[id].Length);     //　棒材の長さ

                // End of the thin base line for this bar. With a reference length of 5000, a 4000
                // bar ends at 100 + 200·4000/5000 = 260.
                ep = 100 + 200 * bou_L / Lengj;         // 棒材の下を行を全体的に描く
                e.Graphics.DrawLine(pen1, 100, ypos, ep, ypos);


                sp = 100;   // Ｘ軸の計画値
                bois = sp;
                int id2;
                for (int j = 0; j < MainD.WariateBous[i].WIDs.Count; j++)
                {

                    bois = sp;

                    id2 = MainD.WariateBous[i].WIDs[j];   // 要求値を取っている
                    // Each piece spans its cut length plus the saw width; a 1000 piece with
                    // Cut_Width 5 takes 1005·200/5000 = 40.2 units on a 5000 scale.
                    bou_L = (MainD.KataDatas[id2].Length) + MainD.Cut_Width;

                    sp = bois + (bou_L * 200 / Lengj);            // ここの計算のため

                    // When pieces plus saw widths add up to more than the bar, the last thick
                    // segment is cut off at the bar's end.
                    if (sp > ep)     //　ここが棒材の長さに合わせて整形する部分
                    {
                        sp = ep;
                    }

                    e.Graphics.DrawLine(pen2, bois, ypos, sp, ypos);    // ここが棒材を割り当てた情報を表示する
                    // A short vertical tick marks each cut position; the two ticks after the loop
                    // mark both bar ends.
                    e.Graphics.DrawLine(pen1, sp, ypos - 4, sp, ypos + 4);

                }

                e.Graphics.DrawLine(pen1, 100, ypos - 4, 100, ypos + 4);
                e.Graphics.DrawLine(pen1, ep, ypos - 4, ep, ypos + 4);

                string S1;
                string S2;

                S1 = "";
                S2 = "";

                // num holds the previous piece id; -1 never matches an id, so the first piece
                // always starts a new label.
                float num = -1;
                float xpos2 = 330;        // 型番情報
                int kaunt;           // 同じ長さの連続数

                kaunt = 1;

                // Consecutive pieces with the same requirement id merge into one label with a
                // count, so ids 4, 4, 4, 7 give the length of 4 with " (3)" and then the length of
                // 7.
                for (int j = 0; j < MainD.WariateBous[i].WIDs.Count; j++)
                {
                    id = MainD.WariateBous[i].WIDs[j];
                    bou_L = MainD.KataDatas[id].Length;

                    if (id != num)
                    {

                        if (kaunt > 1)
                        {
                            S1 = S1 + " (" + kaunt + ")";
                            kaunt = 1;
                        }

                        if (S1 != "")
                        {
                            // The finished label for the previous id is drawn before a new one
                            // starts; S1 is empty only before the first piece.
                            DrawCutLabel(S1, S2, ref xpos2, ypos);
                        }

                        S1 = bou_L.ToString();
                        S2 = MainD.KataDatas[id].Kataban;
                        num = id;
                    }
                    else
                    {
                        kaunt++;
                    }
                }

                if (kaunt > 1)
                {
                    S1 = S1 + " (" + kaunt + ")";
                }


                // The last group is drawn after the loop, because inside it only a change of id
                // triggers drawing.
                DrawCutLabel(S1, S2, ref xpos2, ypos);


                float nokori;
                nokori = MainD.WariateBous[i].Nokori;
                // A negative remainder is printed as 0.
                if (nokori < 0)
                {
                    nokori = 0;
                }

                str = "残り  " + nokori.ToString();
                e.Graphics.DrawString(str, fnt2, Brushes.Black, xend, ypos - 5);



                ypos += ysou;

            }

            // 棒材の数を合計して印字する。
            str = "合計　　" + MainD.WariateBous.Count.ToString() + "本";
            size = e.Graphics.MeasureString(str, fnt3);
            // The bar total sits right-aligned at the same x as the repeat counts above it.
            e.Graphics.DrawString(str, fnt3, Brushes.Black, xend2 - size.Width, ypos);    // 合計の表示位置調整で追加

            // Page break before the summary if its estimated height no longer fits below the bars.
            if (ypos + ypos2 > Paper_Height)
            {
                if (CurrentPage == Targetpage)
                {
                    PrintPage();
                    e.HasMorePages = true;
                    Targetpage++;
                    return;
                }
                else
                {
                    e.Graphics.Clear(Color.White);
                    CurrentPage++;
                    ypos = 50;
                    e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);
                }
            }


            // 棒材に何があるのか分かるようにする

            ypos += 50;
            str = "棒材の長さ，必要本数";

            // The saw width appears in the heading only when it is positive.
            if (MainD.Cut_Width > 0)
            {
                str = str + "  (切断幅　" + MainD.Cut_Width + ")";
            }

            e.Graphics.DrawString(str, fnt3, Brushes.Black, 40, ypos);

            ypos += 20;


            // 棒材の長さ表記　hidari
            float hi1;

            // 棒材の本数表記　ue
            float ue1;

            // 金額の表記
            float ue2;

            float tnok;

            hi1 = 130.0F;       // 棒材の長さ
            ue1 = 230.0F;       // 棒材の必要本数
            ue2 = 360.0F;       // 金額

            tnok = 0.0f;      // 合計の総額を初期化する

            // One row per stock type with at least one allocated bar, in BouzaiSort order.
            for (int i = 0; i < MaxBoLen.Length; i++)
            {
                if (MaxBoLen[i] > 0)
                {

                    str = MainD.BouzaiSort[i].Length.ToString();
                    size = e.Graphics.MeasureString(str, fnt3);
                    e.Graphics.DrawString(str, fnt3, Brushes.Black, hi1 - size.Width, ypos);

                    str = MaxBoLen[i].ToString() + "本";
                    size = e.Graphics.MeasureString(str, fnt3);
                    e.Graphics.DrawString(str, fnt3, Brushes.Black, ue1 - size.Width, ypos);

                    if (MainD.Kakaku)
                    {

                        // "#,0" prints the price rounded to a whole number with thousands
                        // separators.
                        str = "（" + MainD.BouzaiSort[i].Money.ToString("#,0") + "円/本）";
                        size = e.Graphics.MeasureString(str, fnt3);
                        e.Graphics.DrawString(str, fnt3, Brushes.Black, ue2 - size.Width, ypos);

                        // The price total adds price × bars used; 2 bars at 3,000 and 1 at 5,000
                        // give 11,000.
                        tnok = tnok + (MainD.BouzaiSort[i].Money * MaxBoLen[i]);    // 合計出した棒材の数と金額をかける
                    }

                    ypos += 25;
                }
            }

            if (MainD.Kakaku)       // 棒材ごとにカットし終わったら、総額を提示する。
            {
                e.Graphics.DrawLine(pen1, 50, ypos - 5, ue2 + 20, ypos - 5);

                str = ("合計　　　　　" + MainD.WariateBous.Count + "本");
                size = e.Graphics.MeasureString(str, fnt3);
                e.Graphics.DrawString(str, fnt3, Brushes.Black, ue1 - size.Width, ypos);

                str = tnok.ToString("#,0") + "円";
                size = e.Graphics.MeasureString(str, fnt3);
                e.Graphics.DrawString(str, fnt3, Brushes.Black, ue2 - 30 - size.Width, ypos);
                ypos += 25;
            }


            // カットする長さの一覧が収まるか確認する。
            if (ypos + ypos3 > Paper_Height && (ypos >= (Paper_Height * 2 / 3) || ypos3 <= Paper_Height))
            {
                if (CurrentPage == Targetpage)
                {
                    PrintPage();
                    e.HasMorePages = true;
                    Targetpage++;
                    return;
                }
                else
                {
                    e.Graphics.Clear(Color.White);
                    CurrentPage++;
                    ypos = 50;
                    e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);
                    ypos += 25;
                }
            }


            ypos += 25;
            // 印字の行位置

            int maxLine;
            int maxibn;
            float hi2;      // 右列の長さ位置
            float ue3;      // 右列の本数位置

            // Rows left on this page per column: the remaining height in 25-unit rows, minus 3.
            // The left column takes at most that many entries, and the right column the same
            // number again.
            maxLine = (int)(Paper_Height - ypos) / 25 - 3;
            maxibn = MainD.SouseDatas.Count;
            if (maxibn >= maxLine)
            {
                maxibn = maxLine;
            }

            hi2 = 500.0f;
            ue3 = 600.0f;
            // With model numbers, the length and count columns move right to make room for model
            // text at x 80 and 450.
            if (MainD.Kataban == true)
            {
                hi1 = 230.0f;
                ue1 = 300.0f;
                hi2 = 600.0f;
                ue3 = 670.0f;
            }

            // 棒材カットの印字
            str = "カットする長さ";
            e.Graphics.DrawString(str, fnt3, Brushes.Black, 40, ypos);

            float Oys;
            // Oys remembers the heading position, so the right column starts at the same height as
            // the left.
            Oys = ypos;

            int idd;
            for (idd = 0; idd < maxibn; idd++)
            {
                if (idd == MainD.SouseDatas.Count)
                {
                    break;
                }

                ypos += 25;

                if (MainD.Kataban == true)
                {
                    e.Graphics.DrawString(MainD.SouseDatas[idd].Kataban, fnt3, Brushes.Black, 80, ypos);
                }

                // Only the integer part is measured, so the integer digits end at hi1 and decimal
                // points line up: "12.5" and "3" both end their integer digits at the same x.
                str = MainD.SouseDatas[idd].Length.ToString();

                int c;
                string Oknm;
                c = str.IndexOf('.');
                if (c != -1)
                {
                    Oknm = str.Substring(0, c);
                }
                else
                {
                    Oknm = str;
                }

                size = e.Graphics.MeasureString(Oknm, fnt3);
                e.Graphics.DrawString(str, fnt3, Brushes.Black, hi1 - size.Width, ypos);

                str = MainD.SouseDatas[idd].Cnt.ToString() + "本";
                size = e.Graphics.MeasureString(str, fnt3);
                e.Graphics.DrawString(str, fnt3, Brushes.Black, ue1 - size.Width, ypos);

            }

            // 棒材カットの印刷　右列
            if (idd < MainD.SouseDatas.Count)
            {

                ypos = Oys;
                int idd2;
                idd2 = idd + maxibn;

                //25の間隔で文字を記載する
                for (; idd < idd2; idd++)
                {
                    if (idd == MainD.SouseDatas.Count)
                    {
                        break;
                    }

                    ypos += 25;

                    if (MainD.Kataban == true)
                    {
                        // 右列の型番印字する行
                        e.Graphics.DrawString(MainD.SouseDatas[idd].Kataban, fnt3, Brushes.Black, 450, ypos);
                    }

                    str = MainD.SouseDatas[idd].Length.ToString();

                    int c;
                    string Oknm;
                    c = str.IndexOf('.');
                    if (c != -1)
                    {
                        Oknm = str.Substring(0, c);
                    }
                    else
                    {
                        Oknm = str;
                    }

                    size = e.Graphics.MeasureString(Oknm, fnt3);
                    e.Graphics.DrawString(str, fnt3, Brushes.Black, hi2 - size.Width, ypos);

                    str = MainD.SouseDatas[idd].Cnt.ToString() + "本";
                    size = e.Graphics.MeasureString(str, fnt3);
                    e.Graphics.DrawString(str, fnt3, Brushes.Black, ue3 - size.Width, ypos);
                }
            }

            // On the target page, more pages are requested only if entries remain.
            if (CurrentPage == Targetpage)
            {
                PrintPage();

                if (idd < MainD.SouseDatas.Count)
                {
                    e.HasMorePages = true;
                }

                Targetpage++;
                return;
            }
            else
            {
                e.Graphics.Clear(Color.White);
                CurrentPage++;
                ypos = 50;
                e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);
                ypos += 25;
                while (true)
                {
                    // Each pass lays out one continuation page, with two columns of
                    // Paper_Height/25 - 5 rows each, starting at index idd, until the target page
                    // is reached.
                    maxibn = Paper_Height / 25 - 5;        // 2ページ目以降のテーブル番地指標
                    Oys = ypos;

                    int idd2 = idd + maxibn;

                    for (; idd < idd2; idd++)
                    {
                        if (idd == MainD.SouseDatas.Count)
                        {
                            break;
                        }

                        ypos += 25;

                        if (MainD.Kataban == true)
                        {
                            // 左列の型番印字するとこ
                            e.Graphics.DrawString(MainD.SouseDatas[idd].Kataban, fnt3, Brushes.Black, 80, ypos);
                        }

                        str = MainD.SouseDatas[idd].Length.ToString();

                        // On continuation pages the whole number is right-aligned, without the
                        // decimal-point alignment used on the first list page.
                        size = e.Graphics.MeasureString(str, fnt3);
                        e.Graphics.DrawString(str, fnt3, Brushes.Black, hi1 - size.Width, ypos);

                        str = MainD.SouseDatas[idd].Cnt.ToString() + "本";
                        size = e.Graphics.MeasureString(str, fnt3);
                        e.Graphics.DrawString(str, fnt3, Brushes.Black, ue1 - size.Width, ypos);
                    }

                    if (idd < MainD.SouseDatas.Count)
                    {
                        ypos = Oys;
                        idd2 = idd + maxibn;

                        for (; idd < idd2; idd++)
                        {
                            if (idd == MainD.SouseDatas.Count)
                            {
                                break;
                            }

                            ypos += 25;

                            if (MainD.Kataban == true)
                            {
                                // 右列の型番印字する行
                                e.Graphics.DrawString(MainD.SouseDatas[idd].Kataban, fnt3, Brushes.Black, 450, ypos);
                            }

                            str = MainD.SouseDatas[idd].Length.ToString();

                            size = e.Graphics.MeasureString(str, fnt3);
                            e.Graphics.DrawString(str, fnt3, Brushes.Black, hi2 - size.Width, ypos);

                            str = MainD.SouseDatas[idd].Cnt.ToString() + "本";
                            size = e.Graphics.MeasureString(str, fnt3);
                            e.Graphics.DrawString(str, fnt3, Brushes.Black, ue3 - size.Width, ypos);
                        }
                    }

                    // A page number is drawn only when the pass reaches the target page; earlier
                    // pages are cleared and the loop goes on.
                    if (CurrentPage == Targetpage)
                    {
                        PrintPage();
                        if (idd < MainD.SouseDatas.Count)
                        {
                            e.HasMorePages = true;
                        }

                        Targetpage++;
                        return;
                    }
                    else
                    {
                        e.Graphics.Clear(Color.White);
                        CurrentPage++;
                        ypos = 50;
                        e.Graphics.DrawString(MainD.Title, fnt5, Brushes.Black, 30, 50);
                        ypos += 25;
                    }

                }
            }

            // 切断長さ（型番表示の場合は型番も）を並べて印字する
            void DrawCutLabel(string blen, string bkata, ref float xpos1, float ypos1)
            {
                // With model numbers, the length goes above the row line and the model number
                // below it; the next label starts after the wider of the two plus 10 units.
                if (MainD.Kataban == true)      //　型番表示の場合
                {
                    PointF pt1 = new PointF(xpos1, ypos1 - 14);
                    PointF pt2 = new PointF(xpos1, ypos1 + 1);
                    e.Graphics.DrawString(blen, fnt, Brushes.Black, pt1);
                    e.Graphics.DrawString(bkata, fnt2, Brushes.Black, pt2);

                    float xl1, xl2;
                    xl1 = e.Graphics.MeasureString(blen, fnt).Width;
                    xl2 = e.Graphics.MeasureString(bkata, fnt2).Width;
                    if (xl1 < xl2)
                    {
                        xl1 = xl2;
                    }
                    xpos1 = xpos1 + xl1 + 10;
                }
                else
                {
                    // Without model numbers, only the length is drawn, raised 8 units, and xpos1
                    // moves past its width plus 10.
                    PointF pt1 = new PointF(xpos1, ypos1 - 8);
                    e.Graphics.DrawString(blen, fnt, Brushes.Black, pt1);

                    float xl1;
                    xl1 = e.Graphics.MeasureString(blen, fnt).Width;

                    xpos1 = xpos1 + xl1 + 10;
                }
            }

            // ページ番号を印字する
            void PrintPage()
            {
                // This writes to the shared ypos; every caller returns right after, so later
                // layout is unaffected.
                ypos = Paper_Height - 50;

                // Page numbers are 1-based, so CurrentPage 0 prints "― 1 ―".
                str = "―　" + (CurrentPage + 1) + "　―";

                e.Graphics.DrawString(str, fnt3, Brushes.Black, Paper_Width / 2 - 50, ypos);
            }
        }

        /// <summary>
        /// 直前の棒材と同じ割り当てが続く本数を数える
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int Samelin(int id)
        {
            // Compares each bar from id onward with the bar before it, requiring the same stock id
            // and the same ids in the same order. The count stops at the first difference, so for
            // bars A, A, B and id 1 the result is 1. id must be at least 1 because index j-1 is
            // read.
            int num = 0;           // 切断が連続しているものの数

            for (int j = id; j < MainD.WariateBous.Count; j++)
            {
                if (MainD.WariateBous[j - 1].Bid != MainD.WariateBous[j].Bid)
                {
                    return num;
                }
                if (MainD.WariateBous[j - 1].WIDs.Count != MainD.WariateBous[j].WIDs.Count)
                {
                    return num;
                }
                for (int k = 0; k < MainD.WariateBous[j].WIDs.Count; k++)
                {

                    if (MainD.WariateBous[j - 1].WIDs[k] != MainD.WariateBous[j].WIDs[k])
                    {
                        return num;
                    }
                }
                num++;
            }

            return num;
        }

    }
}
