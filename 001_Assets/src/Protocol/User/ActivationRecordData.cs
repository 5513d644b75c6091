/*
 * One product activation record. JsonProperty maps the snake_case server names for the code id and
 * the activation time; the other fields use their own names.
 */
using Newtonsoft.Json;

namespace Protocol.User
{
    public sealed class ActivationRecordData
    {
        [JsonProperty(PropertyName = "xy_activation_code_id")]
        public int activeCodeId;
        
        public int productId;
        
        public string productName;
        
        public string productCode;
        
        public string deviceId;
        
        public string deviceName;
        
        public string platform;
        
        [JsonProperty(PropertyName = "activation_time")]
        public long activationTime;
    }
}
