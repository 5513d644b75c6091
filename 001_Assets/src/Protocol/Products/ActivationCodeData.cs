/*
 * Activation code record from the server. JsonProperty maps server names such as "maxNum",
 * "currentNum" and "xyProductId" onto the fields. Only productCode uses its own name.
 */
using Newtonsoft.Json;

namespace Protocol.Products
{
    public sealed class ActivationCodeData
    {
        public int id;
        
        [JsonProperty(PropertyName = "code")]
        public string value;
        
        [JsonProperty(PropertyName = "menu")]
        public string memo;
        
        [JsonProperty(PropertyName = "maxNum")]
        public int maxActiveSum; //最大激活次数

        [JsonProperty(PropertyName = "currentNum")]
        public int currentActiveSum; //当前激活次数
        
        [JsonProperty(PropertyName = "createTime")]
        public long createDate;
        
        [JsonProperty(PropertyName = "xyProductId")]
        public int productId;

        //此项数据只对客户端有效
        public string productCode;

        /// <summary>
        /// Derived from the counts and JsonIgnore, so it is not saved. Example: maxActiveSum 3 and
        /// currentActiveSum 2 give 1 left, so Available is true; at 3 of 3 it is false.
        /// </summary>
        [JsonIgnore]
        public int LeftActiveCount
        {
            get
            {
                return maxActiveSum - currentActiveSum;
            }
        }

        /// <summary>
        /// 是否还可以继续使用
        /// </summary>
        [JsonIgnore]
        public bool Available
        {
            get
            {
                return LeftActiveCount > 0;
            }
        }
    }
}
