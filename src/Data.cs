/*
 * Holds the state shared across the cutting program. Helpers shift array elements in place and
 * append clipboard text lines to a list. The static MainD class carries the requested cut lengths,
 * the stock bar types and the bar assignments between loading, calculation and printing. Every
 * MainD member is static and settable from anywhere, so each reader sees what the last writer
 * stored. BMoney reads BouzaiSort while it is being constructed, so that list must be filled
 * before any BMoney is created.
 */
namespace 棒材カット案内人
{
    static class Utility
    {
        /// <summary>
        /// Deletes the element at index by moving every later element one slot left, then blanks
        /// the last slot, so the array length never changes. {"a","b","c"} with index 1 becomes
        /// {"a","c",""}. index must lie inside the array.
        /// </summary>
        internal static void RemoveArray(string[] array, int index)
        {
            for (int i = index; i < array.Length - 1; i++)
            {
                array[i] = array[i + 1];
            }
            array[array.Length - 1] = "";
        }

        /// <summary>
        /// Same left shift for floats, with 0 written into the freed last slot.
        /// </summary>
        internal static void RemoveArray(float[] array, int index)
        {
            for (int i = index; i < array.Length - 1; i++)
            {
                array[i] = array[i + 1];
            }
            array[array.Length - 1] = 0;
        }

        /// <summary>
        /// Same left shift for ints, with 0 written into the freed last slot.
        /// </summary>
        internal static void RemoveArray(int[] array, int index)
        {
            for (int i = index; i < array.Length - 1; i++)
            {
                array[i] = array[i + 1];
            }
            array[array.Length - 1] = 0;
        }

        /// <summary>
        /// Opens a gap at index by moving elements index..last one slot right, then writes an empty
        /// string into the gap. The loop runs from the end, so no element is overwritten before it
        /// is copied. last+1 must still be inside the array. {"a","b","c",""} with index 1 and last
        /// 2 becomes {"a","","b","c"}.
        /// </summary>
        internal static void InsertArray(string[] array, int index, int last)
        {
            for (int i = last; i >= index; i--)
            {
                array[i + 1] = array[i];
            }
            array[index] = "";
        }
        /// <summary>
        /// Float version of the right shift, leaving 0 in the gap.
        /// </summary>
        internal static void InsertArray(float[] array, int index, int last)
        {
            for (int i = last; i >= index; i--)
            {
                array[i + 1] = array[i];
            }
            array[index] = 0;
        }

        /// <summary>
        /// Int version of the right shift, leaving 0 in the gap.
        /// </summary>
        internal static void InsertArray(int[] array, int index, int last)
        {
            for (int i = last; i >= index; i--)
            {
                array[i + 1] = array[i];
            }
            array[index] = 0;
        }


        //クリップボードからリストにデータをセットする。
        //リストは初期化されない後ろに追記する形となる。
        //戻り値：　最初の行の列数
        //        0 テキストをセットしていない。
        internal static int GetClickBord(System.Collections.Generic.List<string> list)

        {
            // When the clipboard holds no text, the method returns 0 and the list is left
            // untouched.
            if (!System.Windows.Forms.Clipboard.ContainsText())
            {
                return 0;
            }
            string str2 = System.Windows.Forms.Clipboard.GetText();

            string[] seps = { "\r\n" }; //新しい行は「\r\n」（キャリッジリターンと改行）で区切る
            string[] strary = str2.Split(seps, System.StringSplitOptions.None);//文字列ｓｔｒをｓｅｐｓの文字列毎に区切る
            // Text ending in CRLF makes Split produce an empty last entry; dropping it keeps a
            // blank row out of the list.
            if (strary[strary.Length - 1] == "")
            {
                System.Array.Resize(ref strary, strary.Length - 1);//リサイズ機能　文字の配列を縮める
            }
            list.AddRange(strary);   //AddRange機能　Listの後ろにデータを追加する
            // Only the first line is inspected. For "10\t20\t30\r\n5\t6\r\n" the result is 3,
            // whatever the later lines hold.
            return strary[0].Split('\t').Length;  //最初の文字列が何列か考えて、その個数を返す。
        }


    }
    /// <summary>
    /// メインデータ
    /// </summary>
    public static class MainD
    {
        /// <summary>
        /// Sizes the stock arrays in SaveFile_Read; once this many bar types have been read, the
        /// loader stops taking stock rows.
        /// </summary>
        public const int MaxBou = 6;   // 最大の棒材の数
        /// <summary>
        ///カット長さ、本数
        /// </summary>
        public static System.Collections.Generic.List<InData> SouseDatas { get; set; }      //　カットする型番　長さ、本数(リストです)

        public static System.Collections.Generic.List<InData> KataDatas { get; set; }   //　カットする型番　長さ,本数　棒材を用意するに使ったので初期値として取っておく

        public static System.Collections.Generic.List<InData> InputDatas { get; set; }   //　カットする長さ


        /// <summary>
        ///棒材の数と金額　1本目、2本目、3本目、…最大6つまで保持しとく
        /// </summary>
        public static System.Collections.Generic.List<Bouzai> BouzaiDatas { get; set; }           // 棒材の種類 長さ　金額　残りの棒材の数

        public static System.Collections.Generic.List<Bouzai> BouzaiSort { get; set; }         // 棒材の種類をソートしてわかりやすく並び替え

        public static System.Collections.Generic.List<BMoney> BouzaiMsort { get; set; }     // 金額でソートバージョン

        public static int Cut_Width { get; set; }                           // 棒材カット幅　棒材の刃の厚さ

        /// <summary>
        /// WariateBous is the only list created here; the other lists stay null until something
        /// assigns them.
        /// </summary>
        public static System.Collections.Generic.List<WaBou> WariateBous { get; set; } = new System.Collections.Generic.List<WaBou>();                 // 棒材の割り当て

        public static bool Kataban { get; set; }                           // 型番表記

        public static string Title { get; set; }                           // プログラムタイトル

        public static bool MultiBou { get; set; }

        public static bool Kakaku { get; set; }                            //印刷中間例　棒材毎の値段表記

        public static int BuhinSu { get; set; }                            // 部品個数のカウント

        /// <summary>
        /// カット長さ
        /// </summary>
        public class InData    //こんな棒材を作ってくれよと、頼まれる箱
        {
            public int Id { get; set; }

            public string Kataban { get; set; }

            public float Length { get; set; }

            public int Cnt { get; set; }

            public InData(int id, string kataban, float length, int cnt)
            {
                Id = id;
                Kataban = kataban;
                Length = length;
                Cnt = cnt;
            }
        }

        /// <summary>
        /// 棒材のデータ
        /// </summary>
        public class Bouzai
        {
            public float Length { get; set; }                               // 棒材の長さ

            public float Money { get; set; }                                // 棒材の金額

            public int Limit { get; set; }                                  // 棒材の残り本数

            public Bouzai(float length, float money, int limit)                 // コンストラクタ
            {
                Length = length;
                Money = money;
                Limit = limit;
            }

        }

        /// <summary>
        /// 金額ソート用の棒材情報
        /// </summary>
        public class BMoney
        {
            public int Sid { get; set; }                                        //　棒材ＩＤ

            public float Money { get; set; }                                    // 棒材金額

            public float Length { get; set; }                                    // 棒材長

            public int Limit { get; set; }                                        // 棒材個数

            public BMoney(int sid, float money, float length)
            {
                Sid = sid;
                Money = money;
                Length = length;
                // Limit is looked up in BouzaiSort by sid, so sid must be a valid index into that
                // list and the list must already be filled.
                Limit = BouzaiSort[sid].Limit;
                // A stored limit of 0 is replaced with int.MaxValue, so that bar type counts as
                // having the largest possible number left.
                if (Limit == 0)
                {
                    Limit = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// わりあて棒と ＷＩＤ
        /// </summary>
        public class WaBou
        {
            /// <summary>
            ///　棒材ＩＤ
            /// </summary>         
            public int Bid { get; set; }

            /// <summary>
            /// 棒材余り
            /// </summary>
            public float Nokori { get; set; }

            /// <summary>
            ///　棒材ＷＩＤｓ
            /// </summary>
            public System.Collections.Generic.List<int> WIDs { get; set; }                             // 棒材が需要情報のどれなのか？

            /// <summary>
            /// 浅いコピー
            /// </summary>
            /// <returns></returns>
            public WaBou ShalloCopy()
            {
                // MemberwiseClone copies Bid and Nokori, but the copy shares the same WIDs list
                // object with the original.
                return (WaBou)this.MemberwiseClone();
            }


            /// <summary>
            /// 深いコピー
            /// </summary>
            /// <returns></returns>
            public WaBou DeepCopy()
            {
                WaBou other = this.ShalloCopy();
                // A fresh list holding the same ids replaces the shared reference, so editing the
                // copy's ids leaves the original's list unchanged. A null list stays null.
                if (other.WIDs != null)
                {
                    other.WIDs = new System.Collections.Generic.List<int>(WIDs);
                }
                return other;
            }
        }

        /// <summary>
        /// メッセージクラス
        /// </summary>
        public class ClassMessage
        {
            /// <summary>
            /// SaveFile_Read sets Error for a cancelled dialog, with an empty Message, and for a
            /// file it rejects, with an explanatory Message.
            /// </summary>
            public bool Error { get; set; }

            public string Message { get; set; }

        }

    }
}
