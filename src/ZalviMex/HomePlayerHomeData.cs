/*
 * Message shapes for home decoration and cosplay requests. Buying sends a decoration id and gets
 * back reward and cost data, and applying sends an id and gets back the full list of applied ids.
 */
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Util;

namespace ZalviMex
{
    namespace NetworkData
    {
        public class RequestDecorationBuy
        {
            public int id;
        }

        public class ResponseDecorationBuy
        {
            public RewardData reward;
            public CostData cost;
        }

        public class RequestDecorationApply
        {
            public int id;
        }

        public class ResponseDecorationApply
        {
            public List<int> applydecorations;		//家当前的装饰物
        }

        public class ResponseCosplayApply
        {
            public List<int> cosplayList;
        }
    }
}
