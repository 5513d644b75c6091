/*
 * Limits continuous play time and enforces a rest break, persisting its state across sessions.
 * SetEnable(true) loads the saved Data from PlayerPrefs and hooks quit and option-change events.
 * OnEnterEntertainment and OnLeaveEntertainment bracket a play period, and while it lasts
 * OnDoUpdate subtracts frame time from leftPlaySeconds. When the allowance reaches zero the module
 * enters a five-minute rest and raises OnRestrictionReached. GetIsInRestState ends the rest once
 * time is up and refills the allowance from the EYE_REST_INTERVAL option.
 */
using System;
using Cyvezo.Common;
using UnityEngine;
using Newtonsoft.Json;

namespace Assets.Scripts.Sys
{
    public class TimeRestrictionModule : Singleton<TimeRestrictionModule>
    {
        /**
         * 独立事件，不用遵从MVC。
         */
        public event Action OnRestrictionReached;

        /// <summary>
        /// Serialized as JSON with short property names; renaming them would make earlier saves
        /// load those fields at their defaults.
        /// </summary>
        [Serializable]
        public class Data
        {
            [JsonProperty(PropertyName = "e")]
            public float enterARPlayTime;
            [JsonProperty(PropertyName = "idle")]
            public DateTime lastIdleTime;
            [JsonProperty(PropertyName = "rest")]
            public bool inRestState;
            [JsonProperty(PropertyName = "r")]
            public DateTime restStartTime;
            [JsonProperty(PropertyName = "left")]
            public float leftPlaySeconds;
        }

        /// <summary>
        /// In minutes. It sets both the length of a rest and how long the player must stay away
        /// before the allowance is refilled.
        /// </summary>
        private const int REST_DURATION = 5;             // 休息5分钟

        private Data m_data;
        private bool m_enable;

        /// <summary>
        /// Unhooks events and saves only when enabled, because only then were the handlers
        /// attached.
        /// </summary>
        protected override void OnDestroyInstance()
        {
            if (m_enable)
            {
                MainThread.Instance.OnDoApplicationQuit -= OnDoApplicationQuit;
                MainThread.Instance.OnDoUpdate -= OnDoUpdate;
                Options.Instance.UnregisterChangedListener(Option.EYE_REST_INTERVAL, OptionChangedHandler);

                Save();
            }

            base.OnDestroyInstance();
        }

        /// <summary>
        /// The early return on an unchanged value keeps handlers from being added twice. Enabling
        /// does not start the countdown; only OnEnterEntertainment does that.
        /// </summary>
        public void SetEnable(bool enable)
        {
            if (m_enable == enable)
            {
                return;
            }

            m_enable = enable;
            if (m_enable)
            {
                MainThread.Instance.OnDoApplicationQuit += OnDoApplicationQuit;
                Options.Instance.RegisterChangedListener(Option.EYE_REST_INTERVAL, OptionChangedHandler);

                Load();
                // After a load, an idle gap of more than five minutes refills the allowance; a
                // first run with no save always gets a refill, because lastIdleTime is MinValue.
                CheckResetPlaySeconds();
            }
            else
            {
                MainThread.Instance.OnDoApplicationQuit -= OnDoApplicationQuit;
                Options.Instance.UnregisterChangedListener(Option.EYE_REST_INTERVAL, OptionChangedHandler);

                Save();
            }
        }

        public bool IsEnable { get { return m_enable; } }

        /**
         * 这个函数的功能用来轮询内部状态，根据时间主动切换状态，这样可以避免启动额外的线程来更新。
         */
        public bool GetIsInRestState()
        {
            if (!m_enable)
            {
                return false;
            }

            if (!m_data.inRestState)
            {
                return false;
            }

            // Rest ends when more than five minutes have passed since restStartTime, and the check
            // happens only when this is called.
            if (DateTime.Now > m_data.restStartTime.AddMinutes(REST_DURATION))
            {
                FinishRest();
                return false;
            }

            return true;
        }

        /// <summary>
        /// This does not check whether the module is enabled or resting. For example, a rest begun
        /// 2 minutes ago gives about 180 seconds, and the value is clamped at 0 afterwards.
        /// </summary>
        public float GetLeftRestSeconds()
        {
            DateTime endDateime = m_data.restStartTime.AddMinutes(REST_DURATION);

            float seconds = (float)(endDateime - DateTime.Now).TotalSeconds;
            if (seconds < 0)
            {
                seconds = 0;
            }

            return seconds;
        }

        public float LeftPlaySeconds
        {
            get
            {
                return m_data.leftPlaySeconds;
            }
        }

        public void OnEnterEntertainment()
        {
            if (!m_enable)
            {
                return;
            }

            m_data.enterARPlayTime = Time.time;

            CheckResetPlaySeconds();

            // Each call adds another subscription, so calls must be paired with
            // OnLeaveEntertainment; two calls in a row would count down twice per frame.
            MainThread.Instance.OnDoUpdate += OnDoUpdate;
        }

        public void OnLeaveEntertainment()
        {
            // The handler is removed before the enabled check, so disabling the module during play
            // still detaches it.
            MainThread.Instance.OnDoUpdate -= OnDoUpdate;

            if (!m_enable)
            {
                return;
            }

            // Play that resumes within five minutes of this keeps the remaining allowance, because
            // CheckResetPlaySeconds refills only after a longer gap.
            m_data.lastIdleTime = DateTime.Now;

            Save();
        }

        private void OnDoUpdate()
        {
            // The countdown pauses while the module is disabled and goes on when it is enabled.
            if (!m_enable)
            {
                return;
            }

            // Only frame time counted while subscribed is deducted, so time outside entertainment
            // does not use up the allowance.
            m_data.leftPlaySeconds -= Time.deltaTime;
            if (m_data.leftPlaySeconds <= 0)
            {
                // 到时间了
                StartRest();
                // Unsubscribing stops further countdown and keeps the event from being raised
                // again during the same rest.
                MainThread.Instance.OnDoUpdate -= OnDoUpdate;

                if (null != OnRestrictionReached)
                {
                    OnRestrictionReached();
                }

                return;
            }
        }

        private void OnDoApplicationQuit()
        {
            Save();
        }

        /**
         * 通过计算与上次片段游玩时间的间隔来决定，要不要使片段游玩时间为0。
         */
        private void CheckResetPlaySeconds()
        {
            // For example, with lastIdleTime at 10:00 a check at 10:06 refills the allowance,
            // while a check at 10:04 keeps it.
            if (DateTime.Now > m_data.lastIdleTime.AddMinutes(REST_DURATION))
            {
                ResetPlaySeconds();
            }
        }

        /**
         * 开始休息
         */
        private void StartRest()
        {
            m_data.inRestState = true;
            m_data.restStartTime = DateTime.Now;
            // Setting the idle time to the rest start means a later CheckResetPlaySeconds also
            // measures its five minutes from when the rest began.
            m_data.lastIdleTime = m_data.restStartTime;
        }

        /**
         * 完成休息
         */
        private void FinishRest()
        {
            m_data.inRestState = false;
            // The option is in minutes, so a value of 20 gives 1200 seconds. It is read at this
            // moment, which means an option change takes effect on the next refill.
            m_data.leftPlaySeconds = Options.Instance.GetInt(Option.EYE_REST_INTERVAL) * 60;
        }

        /**
         * 重置游玩时间长度。
         */
        private void ResetPlaySeconds()
        {
            FinishRest();
        }

        /**
         * 存储的总时间不会因为 游玩片段的时长累加，只会因为休息而重置，休息不管一次多长时间只要超过5分钟就好。
         */
        private void Save()
        {
            string dataString = string.Empty;
            try
            {
                // If serialization fails, the earlier saved string is left in place.
                dataString = JsonConvert.SerializeObject(m_data);
            }
            catch(Exception ex)
            {
                LogError("Save()错误,ex={0}", ex.ToString());
                return;
            }

            PlayerPrefs.SetString("_TimeRestriction_", dataString);

            Log("Save()成功");
        }

        private void Load()
        {
            // An empty or missing entry falls back to defaults, as does a string that fails to
            // deserialize.
            string dataString = PlayerPrefs.GetString("_TimeRestriction_", string.Empty);
            if (string.IsNullOrEmpty(dataString))
            {
                DefaultValue();
                return;
            }

            Log("Load():保存的字符串={0}", dataString);

            try
            {
                m_data = JsonConvert.DeserializeObject<Data>(dataString);
            }
            catch (Exception ex)
            {
                LogError("Load()错误:ex={0}", ex.ToString());
                DefaultValue();
            }
        }

        /// <summary>
        /// Reuses the existing Data object when there is one. MinValue idle and rest times make the
        /// next reset check refill the allowance.
        /// </summary>
        private void DefaultValue()
        {
            if (null == m_data)
            {
                m_data = new Data();
            }

            m_data.inRestState = false;
            m_data.restStartTime = DateTime.MinValue;
            m_data.enterARPlayTime = -1;
            m_data.lastIdleTime = DateTime.MinValue;
            m_data.leftPlaySeconds = Options.Instance.GetInt(Option.EYE_REST_INTERVAL) * 60;
        }

        /// <summary>
        /// Only logs the change; the new interval is applied the next time FinishRest runs.
        /// </summary>
        private void OptionChangedHandler(Option option, object prevValue, bool didExist, object userData)
        {
            LogDebug("休息时间的选项发生改变，之前是{0},现在是{1}", prevValue, Options.Instance.GetInt(Option.EYE_REST_INTERVAL));
        }
    }
}
