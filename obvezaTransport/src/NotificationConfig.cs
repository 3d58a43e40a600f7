/*
 * Holds notification settings, made up of boolean flags and address, host, user, sender and
 * day-count values, as a configuration section with the sub-section prefix "ntf-". The password is
 * kept only in encoded form in psw. DecodedPassword is a computed view over psw, and the save and
 * load overrides skip that view, so only the encoded value reaches the configuration data.
 */
using System.Reflection;

namespace obveza.Transport
{
    public class NotificationConfig : obveza.Tools.ConfigSection
    {
        /// <summary>
        /// Reported to the base ConfigSection through getSubSectionPrefix; SvkConfig shows such a
        /// prefix joined to key names, as in "svk-" + "_httpAdrTo".
        /// </summary>
        private const string subSectionPrefix = "ntf-";

        protected override string getSubSectionPrefix()
        {
            return subSectionPrefix;
        }

        public bool bSendOnConnection { get; set; }
        public bool bMsgOnScreen { get; set; }
        public bool bMsgOnMail { get; set; }
        public bool bSendOnError { get; set; }

        public string addrConnectionTo { get; set; }
        public string addrErrorTo { get; set; }
        public string host { get; set; }
        public string user { get; set; }
        public string psw { get; set; }
        public int daysAdmin { get; set; }
        /// <summary>
        /// A read decodes psw and a write encodes into psw, so the plain-text password has no
        /// stored field of its own.
        /// </summary>
        public string DecodedPassword
        {
            get { return DecodePass(psw); }
            set { psw = EncodePass(value); }
        }
        public string from { get; set; }

        #region Save/Load Configuration

        // <summary>
        /// Сохранить данные, специфичные для класса
        /// </summary>
        /// <param name="cfg_data"></param>
        /// <param name="fi"></param>
        /// <param name="section_name"></param>
        protected override void savePropertyValue(obveza.Tools.CfgData cfg_data, PropertyInfo fi, string section_name)
        {
            if (!isDecodedPasswordProperty(fi))
            {
                base.savePropertyValue(cfg_data, fi, section_name);
            }
        }

        /// <summary>
        /// Загрузить данные, специфичные для класса
        /// </summary>
        /// <param name="cfg_data"></param>
        /// <param name="fi"></param>
        /// <param name="section_name"></param>
        protected override void loadPropertyValue(obveza.Tools.CfgData cfg_data, PropertyInfo fi, string section_name)
        {
            if (!isDecodedPasswordProperty(fi))
            {
                base.loadPropertyValue(cfg_data, fi, section_name);
            }
        }

        /// <summary>
        /// Проверяет, что поле - пароль. Для паролей используются особые алгоритмы обработки.
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private bool isDecodedPasswordProperty(System.Reflection.PropertyInfo fi)
        {
            // The match is by name only: renaming DecodedPassword without changing this string
            // would pass it through to the base save and load.
            return fi.Name == "DecodedPassword";
        }

        #endregion Save/Load Configuration
    }
}
