/*
 * Drives MainForm through its internal controls and methods, then checks the status label, the
 * part arrays and static MainD state. Gamen installs a Windows Forms synchronization context and
 * shows the form so worker events posted back to the test thread can run. Keisan clicks the
 * compute button and pumps messages until Kekka re-enables it. Tests write grid cells directly,
 * which raises the same change events as typing, and opening is tested with temporary files
 * holding save-file text.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// MainDは静的なので順番に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace 棒材カット案内人
{
    public class MainFormTests
    {
        static MainForm Gamen()
        {
            // BackgroundWorker posts progress and completion through this context, and they run
            // only when Keisan pumps messages with DoEvents.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MainForm f = new MainForm();
            f.Show();
            return f;
        }

        static void Nyuryoku(DataGridView grid, int row, params string[] values)
        {
            for (int c = 0; c < values.Length; c++)
            {
                grid[c, row].Value = values[c];
            }
        }

        static void Keisan(MainForm f)
        {
            f.KeisanBtn.PerformClick();
            Stopwatch sw = Stopwatch.StartNew();
            // KeisanBtn comes back enabled only through Kekka's Nyuryoku(true), so the loop waits
            // for completion; after 60 seconds it gives up and the asserts fail instead of
            // hanging.
            while (!f.KeisanBtn.Enabled && sw.ElapsedMilliseconds < 60000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void 計算_例の入力で3本()
        {
            MainForm f = Gamen();
            Nyuryoku(f.BouGrid, 0, "4000", "800", "0");
            // Row 1 is left blank to check that NyuryokuSet skips it and still reads row 2.
            Nyuryoku(f.BouGrid, 2, "6000", "1100", "0");     // 空の行は飛ばす
            f.CutWidthBox.Text = "5";
            Nyuryoku(f.BuhinGrid, 0, "A", "1500", "3");
            Nyuryoku(f.BuhinGrid, 1, "B", "2000", "2");
            Nyuryoku(f.BuhinGrid, 3, "C", "1000", "4");
            Nyuryoku(f.BuhinGrid, 4, "D", "1500", "1");

            Keisan(f);

            // Three bars total 1100 + 1100 + 800 = 3,000 with Kakaku true.
            Assert.Equal("計算完了：棒材 3本（6000×2、4000×1）　3,000円", f.Joutai.Text);
            Assert.True(MainD.Kakaku);
            Assert.Equal(new float[] { 6000, 4000 }, MainD.BouzaiSort.Select(b => b.Length));
            // Sid order 1, 0 means the cheaper 4000 bar, index 1 in BouzaiSort, comes first.
            Assert.Equal(new[] { 1, 0 }, MainD.BouzaiMsort.Select(m => m.Sid));
            // 同じ長さはまとめる
            Assert.Equal(new[] { "2000×2", "1500×4", "1000×4" }, MainD.InputDatas.Select(d => d.Length + "×" + d.Cnt));

            // 入力を変えたら計算結果は消える
            Nyuryoku(f.BuhinGrid, 4, "D", "1500", "2");
            // Changing part D's count raises CellValueChanged, which clears the result.
            Assert.Empty(MainD.WariateBous);
            f.Close();

            // 深いコピーはリストを共有しない
            MainD.WaBou a = new MainD.WaBou { WIDs = new System.Collections.Generic.List<int> { 0 } };
            MainD.WaBou b = a.ShalloCopy();
            a.DeepCopy().WIDs.Add(1);
            Assert.Single(b.WIDs);
        }

        [Fact]
        public void 計算_入らない部品と金額0()
        {
            MainForm f = Gamen();
            Nyuryoku(f.BouGrid, 0, "4000", "0", "0");
            Nyuryoku(f.BouGrid, 1, "6000", "1100", "0");
            Nyuryoku(f.BuhinGrid, 0, "A", "7000", "1");

            Keisan(f);

            // A 7000 part is longer than both bars, giving result code -1.
            Assert.Equal("割り当てできる棒材がありません。", f.Joutai.Text);
            // 金額0があれば長さで比べる
            Assert.False(MainD.Kakaku);
            // With Kakaku false the Money field of BMoney holds lengths, so ascending order is
            // 4000, 6000.
            Assert.Equal(new float[] { 4000, 6000 }, MainD.BouzaiMsort.Select(m => m.Money));
            f.Close();
        }

        [Fact]
        public void 開く_保存ファイルを画面に出す()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "現場A\r\n棒材サイズ\r\n4000,800,0\r\n6000,1100,3\r\n切断幅\r\n5\r\nカットサイズ\r\n"
                + "A-1,1500,3\r\n,2000,2\r\n123,1000,4\r\n計算結果\r\n6000,2000,2000,1500,\r\n", Encoding.GetEncoding("shift-jis"));
            MainForm f = Gamen();
            // A result entry is added first so the final assert shows that loading cleared it.
            MainD.WariateBous.Add(new MainD.WaBou());

            f.Yomikomi(new SaveFile_Read().Read_File(path));

            Assert.Equal("現場A", f.TitleBox.Text);
            Assert.Equal(new object[] { "6000", "1100", "3" }, new[] { f.BouGrid[0, 1].Value, f.BouGrid[1, 1].Value, f.BouGrid[2, 1].Value });
            // The file holds only two bar rows, so row 2 is blanked.
            Assert.Equal("", f.BouGrid[0, 2].Value);
            Assert.Equal("5", f.CutWidthBox.Text);
            // Numeric text such as 123 stays a part-number string, and the empty second part
            // number still leaves the checkbox checked because others are filled.
            Assert.Equal(new[] { "A-1", "", "123", "" }, f.Kataban.Take(4));
            Assert.Equal(new float[] { 1500, 2000, 1000, 0 }, f.CutLength.Take(4));
            Assert.Equal(new[] { 3, 2, 4, 0 }, f.CutCount.Take(4));
            Assert.True(f.KatabanBox.Checked);
            Assert.Empty(MainD.WariateBous);
            f.Close();
        }

        [Fact]
        public void 開く_保存ファイルでなければエラー()
        {
            string path = Path.GetTempFileName();
            // Text laid out differently from a save file is rejected with the error message below.
            File.WriteAllText(path, "長さ,本数\r\n1500,3\r\n");

            MainD.ClassMessage m = new SaveFile_Read().Read_File(path);

            Assert.True(m.Error);
            Assert.Equal("棒材カット案内人の保存ファイルではありません。", m.Message);
        }

        [Fact]
        public void 貼り付け_最後の行の後ろに足す()
        {
            MainForm f = Gamen();
            Nyuryoku(f.BuhinGrid, 1, "A", "1500", "3");

            // Only row 1 is used, so these three-column lines go to rows 2 and 3 and row 0 stays
            // blank; the later two-column line goes to row 4 with no part number.
            Clipboard.SetText("B\t2000\t2\r\nC\t1000\t4\r\n");
            f.Haritsuke();
            Clipboard.SetText("800\t5\r\n");
            f.Haritsuke();
            Assert.Equal(new[] { "", "A", "B", "C", "" }, f.Kataban.Take(5));
            Assert.Equal(new float[] { 0, 1500, 2000, 1000, 800 }, f.CutLength.Take(5));
            Assert.Equal(new[] { 0, 3, 2, 4, 5 }, f.CutCount.Take(5));
            Assert.Equal("800", f.BuhinGrid[1, 4].Value);

            // テキストがなければ何もしない
            Clipboard.Clear();
            f.Haritsuke();
            // Row 5 staying 0 shows the empty clipboard added nothing.
            Assert.Equal(0, f.CutLength[5]);
            f.Close();
        }

        [Fact]
        public void 行挿入と行削除()
        {
            MainForm f = Gamen();
            Nyuryoku(f.BuhinGrid, 0, "A", "1500", "3");
            Nyuryoku(f.BuhinGrid, 1, "B", "2000", "2");

            // With the current cell on row 1, an empty row is inserted there and B moves to row 2.
            f.BuhinGrid.CurrentCell = f.BuhinGrid[1, 1];
            f.GyouSounyuu();
            Assert.Equal(new[] { "A", "", "B" }, f.Kataban.Take(3));
            Assert.Equal(new float[] { 1500, 0, 2000 }, f.CutLength.Take(3));
            Assert.Equal("2000", f.BuhinGrid[1, 2].Value);

            // Deleting row 0 removes A and shifts the later rows up.
            f.BuhinGrid.CurrentCell = f.BuhinGrid[1, 0];
            f.GyouSakujo();
            Assert.Equal(new[] { "", "B", "" }, f.Kataban.Take(3));
            Assert.Equal(new[] { 0, 2, 0 }, f.CutCount.Take(3));
            f.Close();
        }
    }
}
