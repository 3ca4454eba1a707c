/*
 * Message shapes for placing, activating and collecting toys by index. Place and activate
 * responses return the toy's BuffData, and the collect response reports crystal, type and amount
 * values.
 */
namespace ZalviMex
{
    namespace NetworkData
    {
        public class RequestToyPlace
        {
            public int index;
            public string id = string.Empty;
        }

        public class ResponseToyPlace
        {
            public bool first;
            public BuffData buff;
            public int index;
        }

        public class RequestToyActive
        {
            public int index;
        }

        public class ResponseToyActive
        {
            public BuffData buff;
            public int coin;
            public int index;
        }

        public class RequestToyCollect
        {
            public int index;
            public int flag;
        }

        public class ResponseToyCollect
        {
            public int index;
            public int flag;
            public int crystal;
            public int type;
            public int amount;

            #region 仅限客户端
            /// <summary>
            /// Plain settable client-side values with no link to the crystal or amount fields in
            /// this class.
            /// </summary>
            public int CrystalDiff { get; set; }
            public int AmountDiff { get; set; }
            #endregion
        }
    }
}
