/*
 * Asks for a save path and writes the current MainD state as a Shift_JIS CSV. It writes the
 * optional title, then the bar sizes as length, Money and Limit, then the cut width. The cut sizes
 * follow in input order, with a Kataban column only when MainD.Kataban is set, and calculated
 * results come last if any exist. Nothing is written if the dialog is cancelled.
 */
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace 棒材カット案内人
{
    class SaveFile_Write
    {
        public void Write_file()
        {
			SaveFileDialog Dlg01 = new SaveFileDialog();
			
            Dlg01.FileName = "";
			Dlg01.InitialDirectory = "";
			//[ファイルの種類] ボックスに表示される選択肢を指定する
			Dlg01.Filter = "csvファイル|*.csv|すべてのファイル(*.*)|*.*";
			//タイトル
			Dlg01.Title = "保存先のファイルを選択してください";

			//ダイアログを表示する
			if (Dlg01.ShowDialog() == DialogResult.OK)
			{
				StreamWriter wr = new StreamWriter(Dlg01.FileName, false, Encoding.GetEncoding("SHIFT_JIS"));
				if (MainD.Title != "")
				{
					wr.WriteLine(MainD.Title);
				}
				wr.WriteLine("棒材サイズ");
				for (int i = 0; i < MainD.BouzaiDatas.Count; i++) 
				{
					wr.WriteLine(string.Format("{0},{1},{2}",MainD.BouzaiDatas[i].Length, MainD.BouzaiDatas[i].Money,MainD.BouzaiDatas[i].Limit));
				}
                wr.WriteLine("切断幅");
                wr.WriteLine(MainD.Cut_Width.ToString());
				wr.WriteLine("カットサイズ");
				foreach (MainD.InData ind in MainD.SouseDatas)
				{
					if (MainD.Kataban)
					{
						wr.WriteLine(ind.Kataban + "," + ind.Length.ToString() + "," + ind.Cnt.ToString());
					}
					else
					{
						wr.WriteLine(ind.Length.ToString() + "," + ind.Cnt.ToString());
					}
				}
                if (MainD.WariateBous.Count > 0)
                {
                    wr.WriteLine("計算結果");
                    foreach(MainD.WaBou wbou in MainD.WariateBous)
                    {
                        // Each result line starts with the bar length found through Bid in
                        // BouzaiSort. Each WID indexes the sorted KataDatas, not SouseDatas, and
                        // the line ends with a trailing comma. For example, a 6000 bar holding
                        // pieces 2000 and 1500 gives "6000,2000,1500,".
                        string str = MainD.BouzaiSort[wbou.Bid].Length.ToString()+",";
                        for (int i = 0;i< wbou.WIDs.Count;i++)
                        {
                            int WID = wbou.WIDs[i];
                            str = str + MainD.KataDatas[WID].Length.ToString() + ",";
                        }

                        wr.WriteLine(str);
                    }
                }

                wr.Close();
            }
		}
    }
}
