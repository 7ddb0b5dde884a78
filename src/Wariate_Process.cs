/*
 * Searches for a way to cut every required piece from stock bars at the lowest total cost, where
 * cost is a bar's Money when MainD.Kakaku is set and otherwise its truncated length. wariate
 * drives the work: a first depth-first search starting on bar type 0 within the stock limits,
 * then, when there are several bar types, a search from the plan built by First_BouPlan2, and
 * searches from each cheaper bar-count plan produced by MakePlan. New_Search puts the first piece
 * on a fresh bar and Next_Search adds the rest, opening the next bar once nothing more fits. Both
 * change the shared piece counts in CutDatas, the stock in BouPlan, the open bars in WaBous and
 * the Samecnt stack, and undo each change when the recursive call returns. Each complete
 * assignment goes to Save_GoodPattern, which keeps the best in SvWabous; at the end it is sorted,
 * remapped by ChgPointer and copied to MainD.WariateBous.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using static 棒材カット案内人.MainD;

namespace 棒材カット案内人
{
    public class Wariate_Process
    {
        List<MainD.WaBou> WaBous = new List<MainD.WaBou>();     //途中の結果を充填する棒
        /// <summary>
        /// Filled only through WClone deep copies, so later backtracking on WaBous leaves it
        /// intact.
        /// </summary>
        List<MainD.WaBou> SvWabous = new List<MainD.WaBou>();  //ベストな切断結果

        private float BestBouLen;   //使用棒の長さ
        private float BestBouMoney; //　　　〃　　の値段　　
        /// <summary>
        /// Used as a cap on the summed leftover of all open bars: Next_Search drops an unfinished
        /// branch whose total leftover exceeds it, and Save_GoodPattern lowers it to the best
        /// pattern's summed leftover.
        /// </summary>
        private float MaxNokori;    //使用棒の最長余り
        private int BestSamecnt;    //ベストなた結果の同一切断数
        private int TotalSamecnt;    //ベストな結果の総同一切断数
        /// <summary>
        /// Longest single leftover in the saved best; the last tie-breaker in Save_GoodPattern,
        /// where a longer leftover wins.
        /// </summary>
        private float maxNlen = 0;  //使用棒余りの最大値
        BackgroundWorker BgWorker;
        DoWorkEventArgs Ev;


        List<InData> CutDatas;
        /// <summary>
        /// ProcCnt counts ended branches and GoodCnt counts complete assignments; BestGoodCnt
        /// records the GoodCnt value at which the current best was saved.
        /// </summary>
        int ProcCnt;
        int GoodCnt;
        int BestGoodCnt;

        private int LogCnt;

        bool CancelBtn;

        /// <summary>
        /// Stack of repeat counts from SameWariate, pushed for each closed bar that was repeated at
        /// least once and popped on backtrack.
        /// </summary>
        List<int> Samecnt = new List<int>();

        /// <summary>
        /// sw times each search run against TimeoutCnt milliseconds; New_Search sets Timeout once
        /// that is exceeded and the loops then unwind.
        /// </summary>
        Stopwatch sw;
        bool Timeout;
        int TimeoutCnt;
        int Timecounter;

        bool phase;

        /// <summary>
        /// Sum of piece length times count, without kerf, accumulated in wariate.
        /// </summary>
        float Tcutlen;
        /// <summary>
        /// Threshold for Timeouting in MakePlan; it starts at Tcutlen and each call raises it.
        /// </summary>
        float subTcutlen;
        /// <summary>
        /// Remaining stock per bar type index, int.MaxValue for types without a positive Limit in
        /// the first search; opening a bar decrements it and backtracking restores it.
        /// </summary>
        int[] BouPlan;
        int MaxMakePtn;
        /// <summary>
        /// Orders candidate plans by ascending total cost so the cheapest is searched first.
        /// </summary>
        private static int BptnSort(Bptn x, Bptn y)
        {
            return x.Tmoney.CompareTo(y.Tmoney);
        }
        List<Bptn> Bptns;
        /// <summary>
        /// One candidate plan from MakePlan: Ptn holds the number of bars of each type, Tlen their
        /// summed length and Tmoney their summed cost.
        /// </summary>
        class Bptn
        {
            public float Tlen;
            public float Tmoney;
            public int[] Ptn;
        }

        public Wariate_Process(BackgroundWorker bgWorker, DoWorkEventArgs e)
        {
            BgWorker = bgWorker;
            Ev = e;
            // The list is new, but assignments to CutDatas[j].Cnt reach the InData objects it
            // shares with MainD.InputDatas; every search step restores the counts it changed.
            CutDatas = new List<InData>(InputDatas);

            // BestBouLen stays at float.MaxValue until Save_GoodPattern runs, which wariate reads
            // as no assignment found.
            BestBouLen = float.MaxValue;
            BestBouMoney = int.MaxValue;
            maxNlen = 0;
        }

        //****************************************************************
        private bool AssignAll()
        {
            // True when no piece type has a count left; an empty CutDatas also gives true.
            for (int s = 0; s < CutDatas.Count; s++)
            {
                if (CutDatas[s].Cnt > 0) { return false; }
            }
            return true;
        }


        //使用棒のうち最大余り
        private float Get_LongNokori()
        {
            // Largest leftover among the bars in WaBous, or 0 when there are none or none is
            // positive.
            float maxLeft = 0;
            for (int d = 0; d < WaBous.Count; d++)
            {
                if (WaBous[d].Nokori > maxLeft)
                {
                    maxLeft = WaBous[d].Nokori;
                }
            }
            return maxLeft;
        }

        //今回の処理はいい結果か調べる
        private void Save_GoodPattern()
        {
            // Works on a deep copy of WaBous so the search state is untouched: each bar is first
            // moved to a shorter stocked type that still holds its pieces, then cost is totalled
            // and compared with the saved best by cost, largest repeat count, total repeat count
            // and longest leftover in that order.
            ProcCnt++;
            GoodCnt++;

            List<WaBou> changeWabous = new List<WaBou>();
            WClone(WaBous, changeWabous);
            int[] subBouPlan = new int[MainD.BouzaiSort.Count];
            // Returns the Sid of the first BouzaiMsort entry, in list order, that is at least len
            // long and still has stock in subBouPlan, or -1.
            int Search_shortBouzai(float len)
            {
                for (int j = 0; j < MainD.BouzaiMsort.Count; j++)
                {
                    int sid = MainD.BouzaiMsort[j].Sid;
                    if (len <= MainD.BouzaiMsort[j].Length)
                    {
                        if (subBouPlan[sid] > 0)
                        {      // 在庫があれば
                            return sid;
                        }
                    }
                }
                return -1;
            }

            // subBouPlan starts from the live stock so swaps use only bars not yet taken; each
            // swap returns one bar of the old type and takes one of the new.
            Array.Copy(BouPlan, subBouPlan, BouPlan.Length);
            if (MainD.BouzaiSort.Count > 1)
            {       //棒の長さが1種だけの場合は小さな棒へのスライスは順序ともども実行しない
                for (int i = 0; i < changeWabous.Count; i++)
                {
                    int bid = changeWabous[i].Bid;
                    // Nokori is the bar length minus each piece plus Cut_Width, and one kerf is
                    // removed again since the last piece needs none: a 6000 bar holding 2000 and
                    // 1500 with Cut_Width 5 has Nokori 2490, so len is 3510 - 5 = 3505, and moved
                    // to a stocked 4000 bar its Nokori becomes 4000 - 3505 - 5 = 490.
                    float len = MainD.BouzaiSort[bid].Length - changeWabous[i].Nokori;
                    len -= MainD.Cut_Width;
                    // 解析した使用長さが収まる短い棒を探す
                    int chgBid = Search_shortBouzai(len);
                    // chgBid can equal bid when the bar's own type is the first match, in which
                    // case nothing changes.
                    if ((chgBid != -1) && (chgBid != bid))
                    {
                        changeWabous[i].Bid = chgBid;
                        changeWabous[i].Nokori = MainD.BouzaiSort[chgBid].Length - len - MainD.Cut_Width;
                        if (changeWabous[i].Nokori < 0) { changeWabous[i].Nokori = 0; } // スライスでは余りを作らないように
                        subBouPlan[chgBid]--;
                        subBouPlan[bid]++;
                    }
                }
            }
            // Tmoney sums Money or the truncated length depending on MainD.Kakaku, while Tlen sums
            // the real lengths.
            float Tlen = 0;
            float Tmoney = 0;
            foreach (WaBou bou in changeWabous)
            {
                if (MainD.Kakaku)
                {
                    Tmoney += MainD.BouzaiSort[bou.Bid].Money;
                }
                else
                {
                    Tmoney += (int)(MainD.BouzaiSort[bou.Bid].Length);
                }
                Tlen += MainD.BouzaiSort[bou.Bid].Length;
            }

            // Max is the largest and sum the total of the repeat counts on Samecnt, both 0 when no
            // bar was repeated.
            int Max = 0;
            int sum = 0;
            foreach (int kazu in Samecnt)
            {
                if (kazu > Max) { Max = kazu; }
                sum += kazu;
            }

            bool Seikai = false;
            if (BestBouMoney > Tmoney)
            {                 // 棒料の合計長さが短ければ記録する
                Seikai = true;
            }
            if (BestBouMoney == Tmoney)
            {                 //棒料の合計長さが同じなら

                if (Max > BestSamecnt)
                {                // 同一切断数が多ければ記録する
                    Seikai = true;
                }
                if ((Max == BestSamecnt) && (sum > TotalSamecnt))
                {       //   同一切断数が同じで総同一切断数が多ければ記録する
                    Seikai = true;
                }
                // This tie-breaker reads WaBous, not the swapped copy, so it compares leftovers
                // from before bars were moved to shorter types.
                if ((Max == BestSamecnt) && (sum == TotalSamecnt) && (maxNlen < Get_LongNokori()))
                {      //   同一切断数が同じで総同一切断数が同じでより長い余りの棒がある
                    Seikai = true;
                }
            }

            if (Seikai)
            {
                WClone(changeWabous, SvWabous);
                BestBouLen = Tlen;
                BestBouMoney = Tmoney;
                BestSamecnt = Max;
                TotalSamecnt = sum;
                maxNlen = Get_LongNokori();
                BestGoodCnt = GoodCnt;
                //-------------------限界切断棒材数処理用---------------------------
                MaxNokori = 0;
                // The cap becomes the summed leftover of the unswapped bars; with more than three
                // piece types the last bar's leftover is left out.
                int ColculCnt = WaBous.Count;
                if (CutDatas.Count > 3)
                {
                    ColculCnt--;
                }
                for (int s = 0; s < ColculCnt; s++)
                {
                    MaxNokori += WaBous[s].Nokori;
                }
                //-----------------------------------------------------------------
            }
        }

        //おなじ切断パターンが現れたら最大長さまでそのパターンの繰り返しにする。余りは切捨て

        private int SameWariate(WaBou bou, int[] Swid)
        {
            // 切断り数 変数としては　Swid 変数 同じ切断の回数 変数としては　Sbou

            Array.Clear(Swid, 0, Swid.Length);
            // 長さが等しい切断を切断する
            foreach (int i in bou.WIDs)
            {
                // Swid becomes the count of each piece type on this bar, e.g. WIDs {0,0,2} gives
                // Swid[0] = 2 and Swid[2] = 1; the loop then appends copies of the bar while every
                // type still has that many pieces and the bar type has stock, and returns the
                // number of copies.
                Swid[i]++;
            }

            int Sbou = 0;

            bool chk = true;
            while (chk)
            {
                for (int j = 0; j < CutDatas.Count; j++)
                {
                    if (CutDatas[j].Cnt < Swid[j]) { chk = false; }
                }
                if (BouPlan[bou.Bid] == 0) { chk = false; }
                if (chk)
                {

                    for (int j = 0; j < CutDatas.Count; j++)
                    {
                        CutDatas[j].Cnt -= Swid[j];
                    }
                    Sbou++;
                    BouPlan[bou.Bid]--;
                    // 切断した結果をWaBousに登録
                    WaBou wa = bou.DeepCopy();
                    WaBous.Add(wa);
                }
            }
            return Sbou;
        }
        //切断パターンをもとに戻す

        private void RemoveWariate(int[] Swid, int Sbou)
        {
            // Inverse of SameWariate for the same Swid and Sbou; it relies on those copies being
            // the last Sbou entries of WaBous, which holds because deeper calls remove the bars
            // they add before returning.
            for (int j = 0; j < Sbou; j++)
            {
                BouPlan[WaBous[WaBous.Count - 1].Bid]++;
                WaBous.RemoveAt(WaBous.Count - 1);
            }
            for (int j = 0; j < CutDatas.Count; j++)
            {
                CutDatas[j].Cnt += Swid[j] * Sbou;
            }

        }

        private void WClone(List<WaBou> Org, List<WaBou> Des)
        {
            // Des ends with DeepCopy results only, so it shares no WaBou objects with Org.
            Des.Clear();
            foreach (WaBou w in Org)
            {
                Des.Add(w.DeepCopy());
            }
        }


        //この棒なら安く切断できます
        private int NecessaryBid(int Bid)
        {
            // Bounds New_Search's first-piece loop: the remaining pieces are packed from the last
            // index backwards, first-fit and without kerf, into BouPlan[Bid] + 1 bars of this
            // length, counting the bar in use. Returns 0 when all fit, the index of a type only
            // partly placed, or one past a type of which nothing was placed.
            float len = MainD.BouzaiSort[Bid].Length;

            int StockCount = BouPlan[Bid] + 1;
            float[] nokori = new float[StockCount];
            for (int j = 0; j < StockCount; j++)
            {
                nokori[j] = len;
            }

            int j2;
            int cnt3 = 0;
            for (j2 = CutDatas.Count - 1; j2 >= 0; j2--)
            {
                float newLen = CutDatas[j2].Length;
                cnt3 = CutDatas[j2].Cnt;
                if (cnt3 != 0)
                {
                    for (int i = 0; i < StockCount; i++)
                    {
                        if (nokori[i] >= newLen)
                        {
                            nokori[i] -= newLen;
                            cnt3--;
                            // Stepping i back retries the same bar for the next piece of this
                            // type, so a bar is filled before the next one is used.
                            i--;
                            if (cnt3 == 0) { break; }
                        }
                    }
                    if (cnt3 > 0)
                    {                     //棒に切断残りがある場合
                        break;
                    }
                }
            }
            if (j2 == -1)
            {
                return 0;
            }
            if (cnt3 != CutDatas[j2].Cnt)
            {
                return j2;
            }
            return j2 + 1;
        }

        /// <summary>
        /// 棒材１種切断の場合、切断棒材数を限界まで使用して無駄な余りを出さない使用棒数決める
        /// 指定された棒料で全部切断できる場合は最小棒製数にしてしまう
        /// </summary>
        private int SingleBouzai(int Bid)
        {
            // Returns 1 when New_Search should try only the first remaining piece and 2 when it
            // may try several: 1 for the last bar type, when the remaining bars of this type are
            // at least as many as the pieces left, or when a first-fit packing without kerf places
            // every piece; 2 when some would be left over.
            if (Bid == MainD.BouzaiSort.Count - 1)
            {   // 切断や棒料のソートができていれば１Ｓｔｅｐめは最小棒料でOKだし
                return 1;                               //最小棒材の最後に１回呼ばれる限界具合を調べる処理でも最小棒料だから
            }
            float len = MainD.BouzaiSort[Bid].Length;
            int StockCount = BouPlan[Bid] + 1;
            int Scount = 0;
            foreach (InData D in CutDatas)
            {
                Scount += D.Cnt;
            }

            if (StockCount >= Scount) { return 1; }    //必要な棒材数が切断数以上になることはないから調べない
            float[] nokori = new float[StockCount];

            for (int j = 0; j < StockCount; j++)
            {
                nokori[j] = len;
            }

            for (int j = 0; j < CutDatas.Count; j++)
            {
                float newLen = CutDatas[j].Length;
                int cnt3 = CutDatas[j].Cnt;
                if (cnt3 != 0)
                {
                    for (int i = 0; i < StockCount; i++)
                    {
                        if (nokori[i] >= newLen)
                        {
                            nokori[i] -= newLen;
                            cnt3--;
                            i--;
                            if (cnt3 == 0) { break; }
                        }
                    }
                    if (cnt3 > 0)
                    {                     //棒に切断残りがある場合
                        return 2;
                    }
                }
            }
            return 1;                                     //棒材数以上に切断数があるか
        }


        //これより大きい棒材がなければfalse
        private bool ChkNextBouLen(int Bid)
        {
            // True only if a later bar type index still has stock and that bar is at least as long
            // as the first piece type with a count left; at least one piece must remain, since c
            // is used as an index.
            int i;
            for (i = Bid + 1; i < MainD.BouzaiSort.Count; i++)
            {
                if (BouPlan[i] > 0)
                {
                    break;
                }
            }
            if (i == MainD.BouzaiSort.Count)
            {
                return false;
            }

            int c;
            for (c = 0; c < CutDatas.Count; c++)
            {
                if (CutDatas[c].Cnt > 0)
                {
                    break;
                }
            }
            if (MainD.BouzaiSort[i].Length < CutDatas[c].Length)
            {
                return false;
            }
            return true;
        }

        //この切断で棒料に対しての余りが少ない方が使用棒料数等が良くなる
        private bool MoreGood(float Nokori, int LastId, int id)
        {

            // Greedily fills the leftover with remaining pieces starting at LastId and at id,
            // charging Cut_Width per piece, and accepts id only if its leftover is no larger. With
            // Cut_Width 0, Nokori 1000, one 600 and two 400 pieces, 600 then 400 leaves 0 but 400
            // twice leaves 200, so the 400 start is rejected.
            if (LastId == -1)
            {
                return true;
            }


            int[] NokoriCnt;
            float MinNokori;

            void Get_MinNokori(float nokori, int startID)
            {
                NokoriCnt = new int[CutDatas.Count];
                for (int j = startID; j < CutDatas.Count; j++)
                {
                    NokoriCnt[j] = CutDatas[j].Cnt;
                }
                for (int j = startID; j < CutDatas.Count; j++)
                {
                    // A piece is admitted when it fits without kerf but the kerf is subtracted
                    // too, so the result can go slightly negative.
                    while ((NokoriCnt[j] > 0) && (nokori >= CutDatas[j].Length))
                    {

                        nokori -= (CutDatas[j].Length + MainD.Cut_Width);
                        NokoriCnt[j]--;
                    }
                }
                MinNokori = nokori;
            }

            Get_MinNokori(Nokori, LastId);
            float LastNokori = MinNokori;
            Get_MinNokori(Nokori, id);
            if (MinNokori <= LastNokori)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// bou is the bar just opened and the last entry of WaBous. Cancellation and timeout only
        /// set flags here; the loops return after undoing their own step once a flag is set.
        /// </summary>
        void New_Search(WaBou bou, int startID = 0, int uniSearch = 0, int page = 0, bool newBou = true)
        {
            if (BgWorker.CancellationPending)
            {
                CancelBtn = true;
            }
            if (sw.ElapsedMilliseconds > TimeoutCnt)
            {
                Timeout = true;
            }

            if (uniSearch == 0)
            {
                uniSearch = SingleBouzai(bou.Bid);        // 棒材数未使用時の動作条件指定
            }

            // With uniSearch 1 or no later stocked type that can take the first remaining piece,
            // only that piece is tried as the first on this bar.
            if ((uniSearch == 1) || !ChkNextBouLen(bou.Bid))
            {                // 最小棒料または、これより大きい棒材がなければ、これより大きい棒を使用しない切断
                int i = 0;
                for (; CutDatas[i].Cnt == 0; i++) ;
                // bou is still empty here, so a piece too long for it ends the branch for this bar
                // type.
                if (CutDatas[i].Length > bou.Nokori)
                {
                    return;
                }

                bou.WIDs.Add(i);
                bou.Nokori -= (CutDatas[i].Length + MainD.Cut_Width);
                CutDatas[i].Cnt--;

                Next_Search(bou, i, uniSearch, page, newBou);
                CutDatas[i].Cnt++;
                bou.Nokori += (CutDatas[i].Length + MainD.Cut_Width);
                bou.WIDs.RemoveAt(bou.WIDs.Count - 1);
                return;
            }

            int max = NecessaryBid(bou.Bid);                  // 最小以外の棒がある場合余りが少なくなる範囲で切断する
            for (int i = startID; i <= max; i++)
            {
                if (CutDatas[i].Cnt == 0) { continue; }
                // The loop stops at the first type that does not fit instead of skipping it, so
                // later types are not tried as first pieces.
                if (CutDatas[i].Length > bou.Nokori) { return; }

                bou.WIDs.Add(i);
                bou.Nokori -= (CutDatas[i].Length + MainD.Cut_Width);
                CutDatas[i].Cnt--;

                // One piece can complete the assignment, which is then saved without calling
                // Next_Search.
                if (AssignAll())
                {
                    Save_GoodPattern();
                }
                else
                {
                    // When the previous bar has this type, the same first piece and at least two
                    // pieces, the rest of this bar starts at that bar's second piece, which keeps
                    // the search from building the same pair of bars in the other order.
                    int id = i;
                    //  切れ目と要求寸法の組み合わせが少ない時に連続しないためにある処理
                    if ((WaBous.Count > 1) && (WaBous[WaBous.Count - 2].Bid == bou.Bid) && (WaBous[WaBous.Count - 2].WIDs[0] == bou.WIDs[0]) && (WaBous[WaBous.Count - 2].WIDs.Count > 1))
                    {
                        id = WaBous[WaBous.Count - 2].WIDs[1];
                    }

                    Next_Search(bou, id, uniSearch, page, newBou);
                }
                CutDatas[i].Cnt++;
                bou.Nokori += (CutDatas[i].Length + MainD.Cut_Width);
                bou.WIDs.RemoveAt(bou.WIDs.Count - 1);
                if (CancelBtn) return;
                if (Timeout) return;
            }
        }

        /// <summary>
        /// Pieces are added in non-decreasing index order, each call starting at the last index
        /// placed, so one bar's contents are not built in several orders. When this call places
        /// nothing the bar is closed: repeated by SameWariate, then pruned, saved or continued on a
        /// new bar, all undone before returning.
        /// </summary>
        void Next_Search(WaBou bou, int startID, int uniSearch, int page = 0, bool newBou = false)
        {
            bool next = false;
            int LastId = -1;
            for (int i = startID; i < CutDatas.Count; i++)
            {
                // MoreGood compares each candidate with the previous index tried at this depth and
                // skips types whose greedy fill leaves more of the bar unused.
                if ((CutDatas[i].Cnt > 0) && (bou.Nokori >= CutDatas[i].Length) && (MoreGood(bou.Nokori, LastId, i)))
                {
                    next = true;
                    bou.WIDs.Add(i);
                    bou.Nokori -= (CutDatas[i].Length + MainD.Cut_Width);
                    LastId = i;
                    CutDatas[i].Cnt--;
                    Next_Search(bou, i, uniSearch, page, false);
                    CutDatas[i].Cnt++;
                    bou.Nokori += (CutDatas[i].Length + MainD.Cut_Width);
                    bou.WIDs.RemoveAt(bou.WIDs.Count - 1);
                    if (CancelBtn) return;
                    if (Timeout) return;
                }
            }

            if (!next)
            {

                // 切れ目が無くなったら～～。
                // 同一切断を解析し同じならなるべく多く使ったほうがいい
                int[] Swid = new int[CutDatas.Count];
                int Sbou = SameWariate(bou, Swid);
                if (Sbou > 0)
                {
                    Samecnt.Add(Sbou);
                }
                page += Sbou;

                // Total leftover of all open bars, including the repeats just added.
                float Tnokori = 0;
                foreach (WaBou w in WaBous) { Tnokori += w.Nokori; }

                if ((!AssignAll()) && (Tnokori > MaxNokori))
                {       // 使用棒数は多くてもよい場合で余りが多ければパフォーマンスしない
                    ProcCnt++;
                }
                else
                {
                    if (AssignAll())
                    {                 // 切れ目がなくならないとSave_GoodPatternは呼ばれないはず？　途中で切断を行うのは分ける
                        Save_GoodPattern();
                    }
                    else
                    {                 // まだ切れ目がある
                                      //最初のほうに切れ目が残っていて、切断できる場合
                        bool quit = false;
                        // A type below startID that still has pieces and fits the leftover means
                        // the bar has room the index order no longer lets it use, so the branch
                        // ends without opening a new bar.
                        for (int i = 0; i < startID; i++)
                        {
                            if ((CutDatas[i].Cnt > 0) && (bou.Nokori >= CutDatas[i].Length))
                            {
                                ProcCnt++;
                                quit = true;
                                break;
                            }
                        }
                        if (!quit)
                        {
                            //余りがあるのに切る長さがなかった場合　
                            int nowid = bou.Bid;
                            // The next bar is the first type index with stock, which need not be
                            // the current type.
                            int bNo = 0;
                            for (; bNo < BouPlan.Length; bNo++)
                            {
                                if (BouPlan[bNo] > 0) { break; }
                            }
                            if (bNo == BouPlan.Length)
                            {         // もう棒がない
                                ProcCnt++;
                            }
                            else
                            {           // まだ切れ目がある　まだ棒がある。あたらしく棒を設定して切断を行う
                                // This bar is removed and returned to stock after New_Search
                                // returns, by which time deeper calls have removed everything they
                                // added.
                                WaBou wabou = new WaBou();
                                wabou.Bid = bNo;
                                wabou.Nokori = MainD.BouzaiSort[bNo].Length;
                                wabou.WIDs = new List<int>();
                                WaBous.Add(wabou);
                                BouPlan[bNo]--;

                                // 切れ目がある。新しい棒を使いたくなるのでそれを使う
                                if (bNo == nowid)
                                {           //新しく設定した棒が前の棒と同じ場合専用処理
                                    // A same-type bar starts its first piece at the current bar's
                                    // first piece and keeps uniSearch; another type restarts from
                                    // index 0 and New_Search recomputes uniSearch.
                                    New_Search(wabou, bou.WIDs[0], uniSearch, page + 1, false);
                                }
                                else
                                {
                                    New_Search(wabou, startID: 0, page: page + 1);
                                }

                                //-------------------------------------------------
                                BouPlan[WaBous[WaBous.Count - 1].Bid]++;
                                WaBous.RemoveAt(WaBous.Count - 1);
                            }
                        }
                    }
                }
                // The repeats are removed after any new bar, so the copies are back at the end of
                // WaBous.
                RemoveWariate(Swid, Sbou);
                if (Sbou > 0)
                {
                    Samecnt.RemoveAt(Samecnt.Count - 1);
                }
            }
        }


        /// <summary>
        /// Sets Ev.Result to -1 when no assignment was found, 1 when cancellation was requested and
        /// 0 otherwise.
        /// </summary>
        public void wariate()
        {
            CancelBtn = false;

            foreach (var cutData in MainD.InputDatas)
            {
                Tcutlen += cutData.Length * cutData.Cnt;
            }
            // The cap is finite only when every type has a non-zero Limit: 3 bars of 6000 and 2 of
            // 4000 with 20000 to cut give 26000 - 20000 = 6000.
            bool FullOf = true;

            for (int n = 0; n < MainD.BouzaiSort.Count; n++)
            {
                if (MainD.BouzaiSort[n].Limit == 0)
                {
                    FullOf = false;
                }
            }
            if (FullOf)
            {

                MaxNokori = 0;
                for (int n = 0; n < MainD.BouzaiSort.Count; n++)
                {
                    MaxNokori += MainD.BouzaiSort[n].Length * MainD.BouzaiSort[n].Limit;
                }
                MaxNokori -= Tcutlen;
            }
            else
            {
                MaxNokori = float.MaxValue;
            }


            First_BouPlan1();

            WaBou bou0 = new WaBou();
            bou0.Bid = 0;
            bou0.Nokori = MainD.BouzaiSort[0].Length;
            bou0.WIDs = new List<int>();
            WaBous.Clear();
            WaBous.Add(bou0);
            BouPlan[0]--;

            sw = new Stopwatch();
            // One bar type gets 10 seconds for the first search, several get 2 seconds.
            if (MainD.BouzaiSort.Count == 1)
            {
                TimeoutCnt = 10000;
            }
            else
            {
                TimeoutCnt = 2000;
            }
            Timeout = false;
            sw.Restart();
            New_Search(bou0);
            sw.Stop();

            // The first search's duration sizes MakePlan's budget: under 4 ms gives 20000,
            // otherwise 100000 / ms / 4 in integer division, e.g. 50 ms gives 500; the floor also
            // keeps the divisor above zero.
            if (sw.ElapsedMilliseconds < 4)
            {
                MaxMakePtn = 20000;
            }
            else
            {
                MaxMakePtn = 100000 / (int)sw.ElapsedMilliseconds / 4;
            }

            if (BestBouLen == float.MaxValue)
            {
                Ev.Result = -1;
                return;
            }

            //棒の長さが1種だけの場合は小さな棒へのスライス処理からの切断のし直し最適化は実行しない
            if (MainD.BouzaiSort.Count > 1)
            {
                // Unlimited again so the second search is not pruned by the first result's
                // leftover.
                MaxNokori = float.MaxValue;//ベストなパターンが見つかったので、限界まで探索を行うための設定をする
                First_BouPlan2();

                WaBou bou = new WaBou();
                int i = 0;
                // The second search starts on the first type index First_BouPlan2 gave stock.
                for (; BouPlan[i] == 0; i++) ;
                bou.Bid = i;
                bou.Nokori = MainD.BouzaiSort[i].Length;
                bou.WIDs = new List<int>();
                WaBous.Clear();
                WaBous.Add(bou);
                BouPlan[i]--;

                Timeout = false;
                sw.Restart();

                //ここからの処理の実行順は切断が全体的に最小化されるボウザリを事前に計算して、何か所か選ぶ、それよりも大きな棒を使用しないで
                //切断計算する　切断の最適化と棒料も含めた最適化をかけ合わせた処理になっていると思います。 

                GoodCnt = 0;
                BestGoodCnt = 0;
                phase = true;
                New_Search(bou);
                phase = false;

                sw.Stop();
                TimeoutCnt = 1000;

                //使用棒数が多くても少ない方法より安く済む切断アルゴリズムを始める
                MakePlan();

                // Candidates run cheapest first, each with 1 second; the loop stops at the first
                // one beating the cost saved before the loop, or on cancellation, and progress
                // reports the candidates left.
                int BP_Length = Bptns.Count;
                if (Bptns.Count > 0)
                {
                    float BestLen = BestBouLen;
                    float BestMoney = BestBouMoney;
                    for (int n = 0; n < Bptns.Count; n++)
                    {
                        // The candidate's counts become the stock and MaxNokori its total length
                        // minus Tcutlen, measured before the first bar is taken.
                        Array.Copy(Bptns[n].Ptn, BouPlan, BouPlan.Length);

                        WaBous.Clear();
                        int i1 = 0;
                        for (; BouPlan[i1] == 0; i1++) ;
                        WaBou bou1 = new WaBou();
                        bou1.Bid = i1;
                        bou1.Nokori = MainD.BouzaiSort[i1].Length;
                        bou1.WIDs = new List<int>();
                        WaBous.Add(bou1);
                        MaxNokori = 0;
                        for (int k = 0; k < MainD.BouzaiSort.Count; k++)
                        {
                            MaxNokori += MainD.BouzaiSort[k].Length * BouPlan[k];
                        }
                        MaxNokori -= Tcutlen;
                        BouPlan[i1]--;
                        Timeout = false;
                        sw.Restart();
                        New_Search(bou1);
                        sw.Stop();
                        if (BestBouMoney < BestMoney)
                        {//初期値のベストの切断より要求切断棒料最小化しているかの計算で安くなるパターンが出たら処理を終わりにしていいんじゃあないか？
                            break;
                        }

                        BP_Length--;
                        if (MaxMakePtn < 50)
                        {
                            BgWorker.ReportProgress(BP_Length, "Work");
                        }
                        else
                        {

                            if (BP_Length % 20 == 0)
                            {
                                BgWorker.ReportProgress(BP_Length, "Work");
                            }

                        }
                        if (BgWorker.CancellationPending)
                        {
                            CancelBtn = true;
                            break;
                        }
                    }

                }
            }
            // Sorts while WIDs still index CutDatas: by bar type, first piece, then second piece
            // when both have one; with equal first pieces a multi-piece bar comes before a
            // single-piece bar.
            SvWabous.Sort(delegate (WaBou x, WaBou y)
            {
                int test = x.Bid.CompareTo(y.Bid);               //表示を整列できるソート
                if (test != 0) { return test; }
                test = x.WIDs[0].CompareTo(y.WIDs[0]);
                if (test != 0) { return test; }
                if ((x.WIDs.Count > 1) && (y.WIDs.Count > 1))
                {
                    test = x.WIDs[1].CompareTo(y.WIDs[1]);
                    return test;
                }
                if (x.WIDs.Count > 1) { return -1; }
                if (y.WIDs.Count > 1) { return 1; }
                return 0;
            });

            // 切断中では切断棒在庫数と重複を許さない切断数をTable対応リストを使って計算しているためTableという在庫数の管理を対応表で行う変数
            ChgPointer();
            // WIDs now hold KataDatas indices after ChgPointer.
            WClone(SvWabous, MainD.WariateBous);
            Ev.Result = 0;
            if (CancelBtn)

            {
                Ev.Result = 1;
            }
        }

        /// <summary>
        /// Each type gets its Limit, or int.MaxValue when Limit is not positive.
        /// </summary>
        private void First_BouPlan1()
        {
            BouPlan = new int[MainD.BouzaiSort.Count];
            for (int i = 0; i < MainD.BouzaiSort.Count; i++)
            {
                if (MainD.BouzaiSort[i].Limit > 0)
                {
                    BouPlan[i] = MainD.BouzaiSort[i].Limit;
                }
                else
                {
                    BouPlan[i] = int.MaxValue;
                }
            }
        }
        /// <summary>
        /// Allows at most one bar per piece: for each piece type, BouzaiMsort is walked in order
        /// and each long-enough entry with a positive Limit gives as many bars as pieces remain,
        /// indexed by Sid. Five pieces with limits 3 then 10 take 3 and 2. The taken amounts are
        /// subtracted from the entries' own Limit, and types without a positive Limit get no stock.
        /// </summary>
        private void First_BouPlan2()
        {
            BouPlan = new int[MainD.BouzaiMsort.Count];
            int[] inputcnt = new int[MainD.InputDatas.Count];
            for (int i = 0; i < MainD.InputDatas.Count; i++)
            {
                inputcnt[i] = MainD.InputDatas[i].Cnt;
            }
            for (int i = 0; i < MainD.InputDatas.Count; i++)
            {
                for (int j = 0; j < MainD.BouzaiMsort.Count; j++)
                {
                    if ((MainD.BouzaiMsort[j].Limit > 0) && (MainD.BouzaiMsort[j].Length >= MainD.InputDatas[i].Length))
                    {

                        if (MainD.BouzaiMsort[j].Limit >= inputcnt[i])
                        {
                            BouPlan[MainD.BouzaiMsort[j].Sid] += inputcnt[i];
                            MainD.BouzaiMsort[j].Limit -= inputcnt[i];
                            inputcnt[i] = 0;
                        }
                        else
                        {
                            BouPlan[MainD.BouzaiMsort[j].Sid] += MainD.BouzaiMsort[j].Limit;
                            inputcnt[i] -= MainD.BouzaiMsort[j].Limit;
                            MainD.BouzaiMsort[j].Limit = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates bar counts per type, keeping combinations whose total length covers Tcutlen
        /// and whose cost is below the saved best, then sorts them by cost; MinBouCnt gives a lower
        /// count per type and Timeouting thins the list once MakePtnCnt passes MaxMakePtn.
        /// </summary>
        private void MakePlan()
        {

            Bptns = new List<Bptn>();

            float[] BL = new float[MainD.BouzaiSort.Count];
            float[] BM = new float[MainD.BouzaiSort.Count];
            for (int i = 0; i < MainD.BouzaiSort.Count; i++)
            {
                BL[i] = MainD.BouzaiSort[i].Length;
                if (MainD.Kakaku)
                {
                    BM[i] = MainD.BouzaiSort[i].Money;
                }
                else
                {
                    BM[i] = (int)(MainD.BouzaiSort[i].Length);
                }
            }



            int[] startPtn = new int[MainD.BouzaiSort.Count];
            int MakePtnCnt = 0;
            subTcutlen = Tcutlen;
            Make_Ptn(0, 0, 0, startPtn);      //率比較用計算


            Bptns.Sort(BptnSort);


            void Make_Ptn(int level, float money, float Len, int[] pPtn)
            {
                if (MakePtnCnt > MaxMakePtn)
                {
                    Timeouting();
                }
                int[] Ptn = new int[pPtn.Length];
                Array.Copy(pPtn, Ptn, pPtn.Length);// 最後の引数に入れると参照も似ているので上位の処理が変わったりどんどん増えたりする

                float Olen = Len;
                float OMoney = money;

                // One more than fits in the remaining budget, or exactly the count reaching it:
                // budget 1000 and cost 300 give 4, budget 900 gives 3; over-budget totals are
                // dropped at the last type, and a positive Limit caps the count.
                int cnt1 = (int)((BestBouMoney - money) / BM[level]) + 1;
                if ((BestBouMoney - money) % BM[level] == 0)
                {
                    cnt1--;
                }
                if ((MainD.BouzaiSort[level].Limit > 0) && (MainD.BouzaiSort[level].Limit < cnt1))
                {
                    cnt1 = MainD.BouzaiSort[level].Limit;
                }

                if (level < BL.Length - 1)
                {
                    // The lower bound from MinBouCnt is the number of this bar type needed for pieces
                    // too long for the next bar type.
                    for (int j = MinBouCnt(level, Ptn); j <= cnt1; j++)
                    {
                        // Len and money return to their entry values so each j starts from the
                        // same base.
                        Len = Olen;
                        money = OMoney;
                        Len += BL[level] * j;
                        money += BM[level] * j;
                        Ptn[level] = j;
                        Make_Ptn(level + 1, money, Len, Ptn);
                    }
                }
                else
                {
                    // The count starts at the bars needed to cover the remaining length, rounded
                    // up and at least 0: 7000 left with 6000 bars gives 2.
                    int cnt = (int)((Tcutlen - Len) / BL[level]);
                    if ((Tcutlen - Len) > (cnt * BL[level]))
                    {            //  もし最大切断率が小さかったら消してもいいかも
                        cnt++;
                    }
                    if (cnt < 0)
                    {
                        cnt = 0;
                    }
                    // Keeps the total strictly below the best: budget 600 with cost 300 gives 2,
                    // lowered to 1 because it divides exactly.
                    cnt1 = (int)((BestBouMoney - money) / BM[level]);
                    if ((cnt1 > 0) && ((BestBouMoney - money) % BM[level]) == 0)
                    {
                        cnt1--;
                    }
                    if ((MainD.BouzaiSort[level].Limit > 0) && (MainD.BouzaiSort[level].Limit < cnt1))
                    {
                        cnt1 = MainD.BouzaiSort[level].Limit;
                    }

                    for (int j = cnt; j <= cnt1; j++)
                    {
                        Len = Olen + BL[level] * j;
                        money = OMoney + BM[level] * j;
                        Ptn[level] = j;
                        // Ptn is copied into the stored plan so later changes at this level leave
                        // it intact.
                        if ((Tcutlen <= Len) && (money < BestBouMoney))
                        {         //  使用中棒のほうが安いなら処理を複雑にしない(その前で余りの長さが処理を抜きで合っているか調べる)
                            MakePtnCnt++;
                            if ((MakePtnCnt % 20) == 0)
                            {
                                BgWorker.ReportProgress(MakePtnCnt, "Work");
                            }
                            Bptn bpt = new Bptn();
                            bpt.Tmoney = money;
                            bpt.Tlen = Len;
                            bpt.Ptn = new int[Ptn.Length];
                            Array.Copy(Ptn, bpt.Ptn, Ptn.Length);
                            Bptns.Add(bpt);
                        }
                    }
                }
            }

            // Takes the leading piece types longer than the next bar type, fits what it can onto
            // bars already chosen for earlier types, and packs the rest in order into bars of this
            // type without kerf. Two 4000 pieces with 6000 bars: 8000 exceeds 6000, so a second
            // bar starts, giving 2.
            int MinBouCnt(int level, int[] Ptn)
            {
                int cnt = 0;
                while ((cnt < CutDatas.Count) && (MainD.BouzaiSort[level + 1].Length < CutDatas[cnt].Length))
                {
                    cnt++;
                }
                // When the first piece type fits the next bar type, no minimum applies.
                if (cnt == 0)
                {
                    return 0;
                }

                int[] Cut = new int[cnt];

                for (int i2 = 0; i2 < cnt; i2++)
                {
                    Cut[i2] = CutDatas[i2].Cnt;
                }


                for (int i2 = 0; i2 < level; i2++)
                {
                    for (int j2 = 0; j2 < Ptn[i2]; j2++)
                    {
                        float Nokori = MainD.BouzaiSort[i2].Length;
                        int i3 = 0;
                        while (i3 < cnt)
                        {
                            while ((Cut[i3] > 0) && (Nokori >= CutDatas[i3].Length))
                            {

                                Cut[i3]--;
                                Nokori -= CutDatas[i3].Length;
                            }
                            i3++;
                        }
                    }
                }

                int Ccnt = 0;
                float len = 0;
                //切断中の切断棒在庫数の分だけ繰り返す
                for (int i3 = 0; i3 < cnt; i3++)
                {
                    while (Cut[i3] > 0)
                    {
                        len += CutDatas[i3].Length;
                        Cut[i3]--;
                        if (len > MainD.BouzaiSort[level].Length)
                        {
                            Ccnt++;
                            len = CutDatas[i3].Length;
                        }
                    }
                }
                if (len > 0)
                {
                    Ccnt++;
                }

                return Ccnt;
            }

            void Timeouting()
            {
                // Raises subTcutlen by a third of the best plan's relative excess and keeps only
                // longer candidates: BestBouLen 12000, Tcutlen 10000 and subTcutlen 10000 give 1 +
                // 0.2 / 3 ≈ 1.067, so plans up to about 10667 long are dropped.
                float rate = (BestBouLen - Tcutlen) / subTcutlen;
                rate = (rate / 3) + 1;
                subTcutlen *= rate;
                Bptns = Bptns.FindAll(x => x.Tlen > subTcutlen);
                MakePtnCnt = Bptns.Count;
            }
        }
        // 切断中では切断棒在庫数と重複を許さない切断数をTable対応リストを使って計算しているためTableという在庫数の管理を対応表で行う変数
        private class Table
        {
            /// <summary>
            /// Pointer holds the KataDatas indices sharing one InputDatas length, Cnt the pieces
            /// still to hand out to each.
            /// </summary>
            public List<int> Pointer = new List<int>();
            public List<int> Cnt = new List<int>();
        }


        //　切断の最大在庫数と切断切れ目残数、１群１切断の切断ごとの同じ数の比較処理　変更するならここ？↓
        private void ChgPointer()
        {
            // Rewrites saved piece ids from InputDatas indices to KataDatas indices, leaving them
            // as they are when both lists have equal counts. Each length collects the consecutive
            // KataDatas run of that length from the first match, so equal lengths must sit
            // together there; pieces go to the run's entries in order, e.g. counts 2 and 1 get the
            // first two and the third piece.
            if (MainD.InputDatas.Count == MainD.KataDatas.Count)
            {
                return;
            }

            Table[] table = new Table[MainD.InputDatas.Count];
            for (int j = 0; j < MainD.InputDatas.Count; j++)
            {
                table[j] = new Table();
                float len = MainD.InputDatas[j].Length;
                int i = MainD.KataDatas.FindIndex(p => (p.Length == len));
                do
                {
                    table[j].Pointer.Add(i);
                    table[j].Cnt.Add(MainD.KataDatas[i].Cnt);
                    i++;
                } while ((i != MainD.KataDatas.Count) && (MainD.KataDatas[i].Length == len));
            }

            for (int i = 0; i < SvWabous.Count; i++)
            {
                for (int j = 0; j < SvWabous[i].WIDs.Count; j++)
                {
                    int p = SvWabous[i].WIDs[j];
                    int pp = 0;
                    for (; table[p].Cnt[pp] == 0; pp++) ;
                    SvWabous[i].WIDs[j] = table[p].Pointer[pp];
                    table[p].Cnt[pp]--;
                }
            }


        }

        /// <summary>
        /// Calls are compiled only when LogFileB is defined; the first call overwrites the
        /// Shift-JIS log, the next 100 append each bar's leftover and piece lengths plus NO, and
        /// later calls write nothing.
        /// </summary>
        [Conditional("LogFileB")]
        private void DebugPrint(int NO)
        {
            StreamWriter sw;
            const int pp = 1;
            LogCnt++;
            if (LogCnt < pp)
            {
                return;
            }

            if (LogCnt > (pp + 100))
            {
                return;
            }

            string FileName = "ログファイル2.txt";
            if (LogCnt == pp)
            {
                sw = new StreamWriter(FileName, false, Encoding.GetEncoding("SHIFT_JIS"));
            }
            else
            {
                sw = new StreamWriter(FileName, true, Encoding.GetEncoding("SHIFT_JIS"));
            }
            for (int i = 0; i < WaBous.Count; i++)
            {
                string str = WaBous[i].Nokori.ToString() + ", ";
                for (int j = 0; j < WaBous[i].WIDs.Count; j++)
                {
                    int id = WaBous[i].WIDs[j];
                    str += CutDatas[id].Length.ToString() + ",";

                }
                sw.WriteLine(str);
            }
            sw.WriteLine(NO);
            sw.Close();
        }

    }
}
