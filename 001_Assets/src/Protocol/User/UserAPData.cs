/*
 * JSON shapes of a user. UserAuthData holds the token, UserData the profile, and UserProductData
 * one product activated on one device; UserTotal bundles them as the login and saved-prefs form.
 * Newtonsoft rejects JSON that lacks UserTotal's user or auth, which makes User.ReadFromString
 * return null.
 */
namespace Protocol.User
{
    public sealed class UserAuthData
    {
        public string token;
    }

    public sealed class UserData
    {
        public long id;
        public string mobile;
        
        /// <summary>
        /// Read and written under the JSON name "name".
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string nickName;
        
        /// <summary>
        /// Epoch milliseconds; User converts this into CreateDate.
        /// </summary>
        public long registerTime;
        public long lastLoginDate;
        public string deviceId;

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    public sealed class UserProductData
    {
        public int productId;
        public string productCode;
        public string productName;
        public string deviceId;
    }

    public class UserTotal
    {
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public UserData user;
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public UserAuthData auth;

        public System.Collections.Generic.List<Products.ActivationCodeData> ownedActivationCodes;

        public System.Collections.Generic.List<UserProductData> activatedProducts;

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
