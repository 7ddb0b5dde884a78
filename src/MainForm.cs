/*
 * Builds a Windows Forms window that gathers bar-stock rows, a cut width, a part-number option and
 * up to 100 part rows, runs an allocation in the background and reports the result in the status
 * label. Part edits are mirrored into three parallel arrays. NyuryokuSet copies the whole screen
 * into the static MainD fields and hands the arrays to InData_PreProcess.Setdata, and computing,
 * saving and printing call it first. Keisan locks the inputs and starts the worker, whose DoWork
 * runs Wariate_Process; Kekka unlocks them and summarizes MainD.WariateBous. Opening, pasting,
 * inserting and deleting rows rewrite the arrays, then Hyouji redraws the grid and clears the old
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace 棒材カット案内人
{
    /// <summary>
    /// メイン画面　入力、計算、開く、保存、印刷、貼り付け、行挿入、行削除
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Sets both the length of the three part arrays and the part grid's row count, so a grid
        /// row index is the matching array index.
        /// </summary>
        public const int MaxGyou = 100;     // 部品の行数

        // 部品の行　InData_PreProcess.Setdataに渡す配列
        internal string[] Kataban = Enumerable.Repeat("", MaxGyou).ToArray();
        /// <summary>
        /// Row r of the part grid lives in Kataban[r], CutLength[r] and CutCount[r]; an unused row
        /// is "", 0 and 0, which Haritsuke relies on to find the last used row.
        /// </summary>
        internal float[] CutLength = new float[MaxGyou];
        internal int[] CutCount = new int[MaxGyou];

        internal TextBox TitleBox = new TextBox();
        internal DataGridView BouGrid = Hyou("長さ", "金額", "本数");
        internal TextBox CutWidthBox = new TextBox();
        internal CheckBox KatabanBox = new CheckBox();
        internal DataGridView BuhinGrid = Hyou("型番", "長さ", "本数");
        internal Label Joutai = new Label();
        internal FlowLayoutPanel Botan = new FlowLayoutPanel();
        internal Panel Ue = new Panel();
        /// <summary>
        /// Runs the allocation off the UI thread; ChushiBtn only sets the cancellation request, and
        /// Kekka later reads result code 1 as a stop with a partial plan.
        /// </summary>
        internal BackgroundWorker Worker = new BackgroundWorker();
        internal Button KeisanBtn, ChushiBtn;

        public MainForm()
        {
            Text = "棒材カット案内人";
            ClientSize = new Size(560, 640);

            BuhinGrid.Dock = DockStyle.Fill;
            BuhinGrid.RowCount = MaxGyou;
            // Every part-grid edit, typed or written by code, updates the matching array slot and
            // clears the previous result.
            BuhinGrid.CellValueChanged += (s, e) =>
            {
                // 部品の表を書き換えたら配列に戻す
                string str = Convert.ToString(BuhinGrid[e.ColumnIndex, e.RowIndex].Value);
                if (e.ColumnIndex == 0) { Kataban[e.RowIndex] = str; }
                // TryParse writes 0 when the text is empty or not a number, so a bad length or
                // count becomes 0; Hyouji shows 0 as blank, and that blank parses back to 0 when
                // its write raises this event.
                if (e.ColumnIndex == 1) { float.TryParse(str, out CutLength[e.RowIndex]); }
                if (e.ColumnIndex == 2) { int.TryParse(str, out CutCount[e.RowIndex]); }
                KekkaKesu();
            };
            Controls.Add(BuhinGrid);

            Botan.Dock = DockStyle.Top;
            Botan.AutoSize = true;
            // Only these two buttons are kept in fields, because Nyuryoku enables one against all
            // the others and the tests wait on KeisanBtn.
            KeisanBtn = Btn("計算", (s, e) => Keisan());
            ChushiBtn = Btn("中止", (s, e) => Worker.CancelAsync());
            ChushiBtn.Enabled = false;
            Btn("開く", (s, e) => Yomikomi(new SaveFile_Read().Read_File()));
            // Fills MainD from the screen before Write_file, which takes no arguments.
            Btn("保存", (s, e) => { NyuryokuSet(); new SaveFile_Write().Write_file(); });
            Btn("印刷", (s, e) => Insatsu());
            Btn("貼り付け", (s, e) => Haritsuke());
            Btn("行挿入", (s, e) => GyouSounyuu());
            Btn("行削除", (s, e) => GyouSakujo());
            Controls.Add(Botan);

            // 上の入力欄　タイトル、棒材、切断幅、型番表記
            Ue.Dock = DockStyle.Top;
            Ue.Height = 228;
            Ue.Controls.Add(new Label { Text = "タイトル", Location = new Point(8, 11), AutoSize = true });
            TitleBox.SetBounds(90, 8, 450, 24);
            Ue.Controls.Add(TitleBox);
            Ue.Controls.Add(new Label { Text = "棒材（本数 0 は制限なし）", Location = new Point(8, 40), AutoSize = true });
            BouGrid.SetBounds(8, 60, 350, 160);
            // The same MainD.MaxBou bound drives the loops in NyuryokuSet and Yomikomi, so every
            // bar row is read and written.
            BouGrid.RowCount = MainD.MaxBou;
            BouGrid.CellValueChanged += (s, e) => KekkaKesu();
            Ue.Controls.Add(BouGrid);
            Ue.Controls.Add(new Label { Text = "切断幅", Location = new Point(360, 63), AutoSize = true });
            CutWidthBox.SetBounds(430, 60, 80, 24);
            CutWidthBox.TextChanged += (s, e) => KekkaKesu();
            Ue.Controls.Add(CutWidthBox);
            KatabanBox.Text = "型番表記";
            KatabanBox.SetBounds(360, 95, 150, 24);
            Ue.Controls.Add(KatabanBox);
            // Later-added docked controls are placed nearer the form edge, so Ue sits above the
            // Botan row and the Fill grid, added first, takes the remaining space.
            Controls.Add(Ue);

            Joutai.Dock = DockStyle.Bottom;
            Joutai.Height = 24;
            Controls.Add(Joutai);

            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            // Wariate_Process gets the worker and the event args, so it can report progress and
            // set e.Result, which Kekka reads as a code.
            Worker.DoWork += (s, e) => new Wariate_Process(Worker, e).wariate();
            // 進み具合は件数なので文字で表示する
            Worker.ProgressChanged += (s, e) => Joutai.Text = "計算中　" + e.ProgressPercentage;
            // Started from the UI thread, the worker raises this event back on that thread, so
            // Kekka can touch controls directly.
            Worker.RunWorkerCompleted += (s, e) => Kekka(e);
        }

        /// <summary>
        /// With no new-row line the row count stays at what the constructor sets, and unsortable
        /// columns keep grid rows in the same order as the arrays.
        /// </summary>
        static DataGridView Hyou(params string[] midashi)
        {
            DataGridView grid = new DataGridView { AllowUserToAddRows = false, ColumnCount = midashi.Length };
            for (int i = 0; i < midashi.Length; i++)
            {
                grid.Columns[i].HeaderText = midashi[i];
                grid.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            return grid;
        }

        /// <summary>
        /// Each call appends to the flow panel, so call order is the on-screen button order.
        /// </summary>
        Button Btn(string text, EventHandler click)
        {
            Button btn = new Button { Text = text, AutoSize = true };
            btn.Click += click;
            Botan.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// 画面の入力をMainDに入れる（計算、保存、印刷の前）
        /// </summary>
        internal void NyuryokuSet()
        {
            MainD.Title = TitleBox.Text;
            // Cut width is parsed as an integer; empty or decimal text such as 5.5 fails and
            // becomes 0.
            int.TryParse(CutWidthBox.Text, out int cut);
            MainD.Cut_Width = cut;
            MainD.Kataban = KatabanBox.Checked;

            // 長さのある棒材の行だけ使う
            MainD.BouzaiDatas = new List<MainD.Bouzai>();
            for (int r = 0; r < MainD.MaxBou; r++)
            {
                float.TryParse(Convert.ToString(BouGrid[0, r].Value), out float len);
                float.TryParse(Convert.ToString(BouGrid[1, r].Value), out float money);
                int.TryParse(Convert.ToString(BouGrid[2, r].Value), out int limit);
                // Blank rows between filled ones are skipped, so list index can differ from grid
                // row: rows 0 and 2 filled give a two-item list.
                if (len > 0)
                {
                    MainD.BouzaiDatas.Add(new MainD.Bouzai(len, money, limit));
                }
            }
            // 金額0の棒材が一つでもあれば金額ではなく長さで比べる
            MainD.Kakaku = !MainD.BouzaiDatas.Any(b => b.Money == 0);
            // 長い順、BMoneyはBouzaiSortを読むので先に作る
            MainD.BouzaiSort = MainD.BouzaiDatas.OrderByDescending(b => b.Length).ToList();
            // Each BMoney keeps i, the bar's index in BouzaiSort, plus the comparison value and
            // the length, and the list is sorted ascending by that value. Example: 4000 at 800 and
            // 6000 at 1100 sort by length to index 0 = 6000 and 1 = 4000, and by price to 800 then
            // 1100, giving index order 1, 0.
            MainD.BouzaiMsort = MainD.BouzaiSort.Select((b, i) => new MainD.BMoney(i, MainD.Kakaku ? b.Money : b.Length, b.Length))
                .OrderBy(m => m.Money).ToList();

            // The three arrays are passed as references, not copies.
            new InData_PreProcess().Setdata(Kataban, CutLength, CutCount);
        }

        void Keisan()
        {
            // NyuryokuSet must run before RunWorkerAsync so the worker sees current input;
            // disabling KeisanBtn also blocks a second RunWorkerAsync while busy, which would
            // throw.
            NyuryokuSet();
            Nyuryoku(false);
            Joutai.Text = "計算中";
            Worker.RunWorkerAsync();
        }

        // 計算中は入力できないようにする
        void Nyuryoku(bool on)
        {
            Ue.Enabled = on;
            BuhinGrid.Enabled = on;
            foreach (Control c in Botan.Controls)
            {
                // For on false only ChushiBtn is enabled; for on true every button but ChushiBtn
                // is.
                c.Enabled = (c == ChushiBtn) != on;
            }
        }

        void Kekka(RunWorkerCompletedEventArgs e)
        {
            Nyuryoku(true);
            // Reading Result throws when Error is set, so the message is shown and the method
            // returns first.
            if (e.Error != null)
            {
                Joutai.Text = e.Error.Message;
                return;
            }
            // e.Result is an int code: -1 means no bar could take the parts, 1 means stopped with
            // a partial plan, anything else completed.
            if ((int)e.Result == -1)
            {
                Joutai.Text = "割り当てできる棒材がありません。";
                return;
            }
            // 棒材ごとの本数と合計
            string str = string.Join("、", MainD.WariateBous.GroupBy(w => w.Bid).OrderBy(g => g.Key)
                .Select(g => MainD.BouzaiSort[g.Key].Length + "×" + g.Count()));
            // Bid indexes BouzaiSort, so ordering by it lists the longest bars first, e.g. 棒材
            // 3本（6000×2、4000×1）.
            str = "棒材 " + MainD.WariateBous.Count + "本（" + str + "）";
            if (MainD.Kakaku)
            {
                // Price per used bar is summed and shown with thousands separators, e.g. 1100 +
                // 1100 + 800 = 3,000円; with Kakaku false the price is left out.
                str += "　" + MainD.WariateBous.Sum(w => MainD.BouzaiSort[w.Bid].Money).ToString("#,0") + "円";
            }
            Joutai.Text = ((int)e.Result == 1 ? "中止（途中の結果）：" : "計算完了：") + str;
        }

        void Insatsu()
        {
            // 印刷は計算結果を読むので、計算してから
            if (MainD.WariateBous.Count == 0)
            {
                Joutai.Text = "先に計算してください。";
                return;
            }
            // Title and the 型番表記 checkbox do not clear the result, so they can change after
            // computing; refilling MainD here picks them up.
            NyuryokuSet();
            new Print_Document().Print_Result();
        }

        /// <summary>
        /// 開いたファイルの内容を画面に出す
        /// </summary>
        internal void Yomikomi(MainD.ClassMessage Messeji)
        {
            if (Messeji.Error)
            {
                // メッセージが空ならダイアログのキャンセル
                if (Messeji.Message != "")
                {
                    MessageBox.Show(Messeji.Message, Text);
                }
                return;
            }
            TitleBox.Text = MainD.Title;
            for (int r = 0; r < MainD.MaxBou; r++)
            {
                // Bar rows beyond the loaded list are blanked so rows from earlier input do not
                // remain.
                MainD.Bouzai b = r < MainD.BouzaiDatas.Count ? MainD.BouzaiDatas[r] : null;
                BouGrid[0, r].Value = b?.Length.ToString() ?? "";
                BouGrid[1, r].Value = b?.Money.ToString() ?? "";
                BouGrid[2, r].Value = b?.Limit.ToString() ?? "";
            }
            CutWidthBox.Text = MainD.Cut_Width.ToString();
            for (int i = 0; i < MaxGyou; i++)
            {
                // Part arrays are overwritten the same way: unused slots get "", 0 and 0.
                MainD.InData d = i < MainD.SouseDatas.Count ? MainD.SouseDatas[i] : null;
                Kataban[i] = d?.Kataban ?? "";
                CutLength[i] = d?.Length ?? 0;
                CutCount[i] = d?.Cnt ?? 0;
            }
            // Checked when any loaded part has a part number; an empty load leaves it unchecked.
            KatabanBox.Checked = MainD.SouseDatas.Any(d => d.Kataban != "");
            Hyouji();
        }

        /// <summary>
        /// 部品の配列を表に出す。配列が変わったので計算結果は消す
        /// </summary>
        void Hyouji()
        {
            for (int i = 0; i < MaxGyou; i++)
            {
                BuhinGrid[0, i].Value = Kataban[i];
                // Zeros are shown as blank so unused rows look empty; a typed 0 also shows blank
                // after a redraw.
                BuhinGrid[1, i].Value = CutLength[i] != 0 ? CutLength[i].ToString() : "";
                BuhinGrid[2, i].Value = CutCount[i] != 0 ? CutCount[i].ToString() : "";
            }
            KekkaKesu();
        }

        // 計画は計算した入力のもの（WIDsはKataDatasの番号）なので、入力を変えたら消す
        void KekkaKesu()
        {
            MainD.WariateBous.Clear();
            Joutai.Text = "";
        }

        /// <summary>
        /// クリップボードの行を最後の部品の行の後ろに足す　3列は型番、長さ、本数　2列は長さ、本数
        /// </summary>
        internal void Haritsuke()
        {
            List<string> list = new List<string>();
            // Only two or three columns are accepted; any other count returns with no change.
            int retsu = Utility.GetClickBord(list);
            if (retsu != 2 && retsu != 3)
            {
                return;
            }
            // Scans up to the last row holding any value; with all rows empty r ends at -1 and the
            // paste starts at row 0. Blank rows above it stay, e.g. with only row 1 used, pasted
            // lines go to rows 2 and 3.
            int r = MaxGyou - 1;
            while (r >= 0 && Kataban[r] == "" && CutLength[r] == 0 && CutCount[r] == 0)
            {
                r--;
            }
            foreach (string gyou in list)
            {
                // Lines that would go past row MaxGyou - 1 are dropped.
                if (++r == MaxGyou)
                {
                    break;
                }
                string[] k = gyou.Split('\t');
                Kataban[r] = retsu == 3 ? k[0] : "";
                // Length and count are the last two fields: k[0], k[1] for two columns, k[1], k[2]
                // for three; bad numbers become 0.
                float.TryParse(k[retsu - 2], out CutLength[r]);
                int.TryParse(k[retsu - 1], out CutCount[r]);
            }
            Hyouji();
        }

        internal void GyouSounyuu()
        {
            // Y is -1 when there is no current cell, so nothing changes.
            int i = BuhinGrid.CurrentCellAddress.Y;
            if (i < 0) { return; }
            // 最後の行は押し出される
            Utility.InsertArray(Kataban, i, MaxGyou - 2);
            // All three arrays are shifted with the same arguments, keeping each row's fields
            // together; e.g. A, B with row 1 current becomes A, empty, B.
            Utility.InsertArray(CutLength, i, MaxGyou - 2);
            Utility.InsertArray(CutCount, i, MaxGyou - 2);
            Hyouji();
        }

        internal void GyouSakujo()
        {
            int i = BuhinGrid.CurrentCellAddress.Y;
            if (i < 0) { return; }
            // Removing at the current row shifts later rows up; e.g. A, empty, B with row 0
            // current becomes empty, B, empty.
            Utility.RemoveArray(Kataban, i);
            Utility.RemoveArray(CutLength, i);
            Utility.RemoveArray(CutCount, i);
            Hyouji();
        }
    }
}
