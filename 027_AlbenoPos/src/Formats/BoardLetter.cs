/*
 * Holds the key tables for the letter boards, with 31 entries per board. Board 0 holds Keys A–Z
 * followed by five accented Latin letters, and board 1 holds Cyrillic letters. Initialize swaps
 * the boards array only for language id 11, and in that case also sets Forms.Base.Board to 1. For
 * any other id the default arrays stay and Board is not touched here. Boards hands out the live
 * field, so callers see the swapped array only if they read it after Initialize.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Formats
{
    class BoardLetter
    {
        //Default boardLetter is English
        static int[] lettersENG = { (int)Keys.A, (int)Keys.B, (int)Keys.C, (int)Keys.D, (int)Keys.E, (int)Keys.F
                                    , (int)Keys.G, (int)Keys.H, (int)Keys.I, (int)Keys.J, (int)Keys.K, (int)Keys.L
                                    , (int)Keys.M, (int)Keys.N, (int)Keys.O, (int)Keys.P, (int)Keys.Q, (int)Keys.R
                                    , (int)Keys.S, (int)Keys.T, (int)Keys.U, (int)Keys.V, (int)Keys.W, (int)Keys.X
                                    , (int)Keys.Y, (int)Keys.Z
                                    , 268 // Č
                                    , 262 // Ć
                                    , 272 // Đ
                                    , 352 // Š
                                    , 381 // Ž
                                    };

        /// <summary>
        /// Each entry lines up by index with lettersENG, e.g. index 2 is C there and Ц here, and
        /// index 26 is Č there and Ч here.
        /// </summary>
        static int[] lettersMK = { 
            1040 // А
            , 1041 // Б
            , 1062 // Ц
            , 1044 // Д
            , 1045 // Е
            , 1060 // Ф
            , 1043 // Г
            , 1061 // Х
            , 1048 // И
            , 1032 // Ј
            , 1050 // К
            , 1051 // Л
            , 1052 // М
            , 1053 // Н
            , 1054 // О
            , 1055 // П
            , 1033 // Љ
            , 1056 // Р
            , 1057 // С
            , 1058 // Т
            , 1059 // У
            , 1042 // В
            , 1034 // Њ
            , 1039 // Џ
            , 1047 // З
            , 1029 // Ѕ
            , 1063 // Ч
            , 1036 // Ќ
            , 1027 // Ѓ
            , 1064 // Ш
            , 1046 // Ж
        };

        /// <summary>
        /// The default second board has 0 at index 24, and its entries from index 25 on differ from
        /// lettersMK. It stays in use unless Initialize replaces the whole array.
        /// </summary>
        static int[][] boards = { lettersENG,
                                  new int[]{1040, 1041, 1062, 1044, 1045, 1060
                                    , 1043, 1061, 1048, 1032, 1050, 1051
                                    , 1052, 1053, 1054, 1055, 1033, 1056
                                    , 1057, 1058, 1059, 1042, 1034, 1039
                                    , 0 // prazan placeholder
                                    , 1047, 1063, 1035, 1026, 1064
                                    , 1046} 
                               };

        /// <summary>
        /// Returns the field itself, so any change to its entries changes the boards for every
        /// reader.
        /// </summary>
        public static int[][] Boards
        {
            get { return BoardLetter.boards; }
        }

        public static void Initialize(int languageId)
        {
            if (languageId == 11) // languageId, MK
            {
                boards = new int[][] { lettersENG, lettersMK };
                // Index 1 is lettersMK in the array just built.
                Albeno.Pos.UI.Forms.Base.Board = 1;
            }
        }
    }
}
