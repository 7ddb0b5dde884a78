/*
 * Keeps only the rows whose length and count are both positive, and adds their counts into
 * MainD.BuhinSu. The input order goes to MainD.SouseDatas. A copy sorted by length goes to
 * MainD.KataDatas, and one entry per distinct length goes to MainD.InputDatas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace 棒材カット案内人
{
    public class InData_PreProcess
    {

		List<MainD.InData> InDatas = new List<MainD.InData>();

        private static int DataSort(MainD.InData x, MainD.InData y)
        {
            // Arguments are swapped so longer lengths come first. Equal lengths fall back to
            // Kataban in ascending order.
            int ret = y.Length.CompareTo(x.Length);
            if (ret != 0) return ret;
            return x.Kataban.CompareTo(y.Kataban);
        }

        public void Setdata(string[] kataban,float[] cutlength,int[] cutcount)
        {
			InDatas.Clear();
			MainD.BuhinSu = 0;
			// kataban and cutcount are indexed by cutlength's index, so both must be at least as
			// long as cutlength.
			for (int i = 0;i< cutlength.Length; i++)
			{
				if (cutlength[i] > 0 && cutcount[i] > 0)
				{
					MainD.InData TmpInD = new MainD.InData(i, kataban[i], cutlength[i], cutcount[i]);
					InDatas.Add(TmpInD);
					MainD.BuhinSu += cutcount[i];
				}
			}

			MainD.SouseDatas = new List<MainD.InData>(InDatas);

			InDatas.Sort(DataSort);

			MainD.KataDatas = new List<MainD.InData>(InDatas);
			// Rows of length 500 with counts 2 and 3 become one entry: length 500, count 5, index
			// 0 and empty Kataban. Groups follow the sorted order, so the longest comes first.
			MainD.InputDatas = (from p in MainD.KataDatas
								group p by p.Length).Select(g =>
							new MainD.InData(0, "", g.Key, g.Sum(p => p.Cnt))).ToList();
		}
    }
}
