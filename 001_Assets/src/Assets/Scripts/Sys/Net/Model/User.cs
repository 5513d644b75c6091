/*
 * Wraps the UserTotal data from a login: profile, auth token, activated products and owned
 * activation codes, plus this machine's device id. The object can be rebuilt from the JSON that
 * GetSerializedString produces, which AuthenticationAPI keeps in PlayerPrefs. Refresh swaps in
 * newer profile and product lists while keeping the token. OnActivateProductSuccess updates the
 * lists locally after an activation.
 */
using Protocol.Products;
using Protocol.User;
using Cyvezo.Common.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Sys.Net.Model
{
    public class User
    {
        private UserData m_data;
        private UserAuthData m_auth;

        private List<UserProductData> m_activatedProducts;
        private List<ActivationCodeData> m_ownedActivationCodes;



        /// <summary>
        /// data.user must be non-null, because RefreshUserData reads its registerTime. DeviceId
        /// comes from the running machine on every construction, including one built from saved
        /// JSON.
        /// </summary>
        public User(UserTotal data)
        {
            RefreshUserData(data.user);
            m_activatedProducts = data.activatedProducts;
            m_ownedActivationCodes = data.ownedActivationCodes;
            m_auth = data.auth;
            DeviceId = SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// Returns null for empty input or JSON that fails to parse. UserTotal marks user and auth
        /// as Required.Always, so JSON missing either also throws and yields null.
        /// </summary>
        public static User ReadFromString(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return null;
            }

            UserTotal ut = null;
            try
            {
                ut = Newtonsoft.Json.JsonConvert.DeserializeObject<UserTotal>(s);
            }
            catch
            {
                return null;
            }

            User user = new User(ut);
            return user;
        }

        public long Id
        {
            get
            {
                return m_data.id;
            }
        }

        public string Mobile
        {
            get
            {
                return m_data.mobile;
            }
        }

        public string NickName
        {
            get
            {
                return m_data.nickName;
            }
            set
            {
                m_data.nickName = value;
            }
        }

        /// <summary>
        /// 获取用户在此机器上的唯一码
        /// </summary>
        public string DeviceId
        {
            get;
            private set;
        }

        /// <summary>
        /// Set from the user's registerTime (epoch milliseconds) each time the user data is
        /// replaced.
        /// </summary>
        public DateTime CreateDate
        {
            get;
            private set;
        }

        /// <summary>
        /// Null without auth data. Refresh leaves m_auth alone, so the token survives refreshes.
        /// </summary>
        public string Token
        {
            get
            {
                if (m_auth == null)
                {
                    return null;
                }

                return m_auth.token;
            }
        }

        /// <summary>
        /// True only for an entry with the same product code and this DeviceId; activations on
        /// other devices do not count.
        /// </summary>
        public bool IsProductActive(string productCode)
        {
            foreach (UserProductData item in m_activatedProducts)
            {
                if (item.productCode == productCode && item.deviceId == DeviceId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first owned code for the product that still has activations left, or null
        /// when there is none.
        /// </summary>
        public ActivationCodeData FindAvailableActiveCodeByProduct(string productCode)
        {
            if (m_ownedActivationCodes == null)
            {
                return null;
            }

            foreach (var item in m_ownedActivationCodes)
            {
                if (item.productCode == productCode && item.Available)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// If the code's id is already owned, only its current count is copied over; otherwise the
        /// code is added. A product entry for this device is then appended, even when one already
        /// exists.
        /// </summary>
        public void OnActivateProductSuccess(ActivationCodeData code)
        {
            if (code == null)
            {
                return;
            }

            bool contains = false;
            foreach (var item in m_ownedActivationCodes)
            {
                if (item.id == code.id)
                {
                    contains = true;
                    item.currentActiveSum = code.currentActiveSum;
                    break;
                }
            }
            if (!contains)
            {
                m_ownedActivationCodes.Add(code);
            }

            UserProductData product = new UserProductData();
            product.deviceId = DeviceId;
            product.productCode = code.productCode;
            product.productId = code.productId;

            
            m_activatedProducts.Add(product);

        }

        /// <summary>
        /// The auth data and DeviceId are kept; only the profile and both lists are replaced.
        /// </summary>
        public void Refresh(UserTotal data)
        {
            RefreshUserData(data.user);
            m_activatedProducts = data.activatedProducts;
            m_ownedActivationCodes = data.ownedActivationCodes;
        }

        /// <summary>
        /// Returns null when Newtonsoft throws, which SavePrefs treats as nothing to save.
        /// </summary>
        public string GetSerializedString()
        {
            UserTotal data = new UserTotal();
            data.user = m_data;
            data.activatedProducts = m_activatedProducts;
            data.ownedActivationCodes = m_ownedActivationCodes;
            data.auth = m_auth;

            String json;
            try
            {
                json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            }
            catch (Exception ex)
            {
                Cyvezo.Common.CyvezoDebug.LogError("GetSerializedString()-失败，ex={0}", ex.ToString());
                return null;
            }

            return json;
        }

        /// <summary>
        /// Same JSON as the saved form, so it can be null.
        /// </summary>
        public override string ToString()
        {
            return GetSerializedString();
        }

        private void RefreshUserData(UserData newData)
        {
            m_data = newData;
            CreateDate = TimeUtils.EpochMillisecondsToDateTime(m_data.registerTime);

        }

    }
}
