using obveza.Tools;

namespace obveza.Transport
{
    /// <summary>
    /// Settings for signing in to the network; stored under the "svk-" prefix, the same one
    /// SvkConfig uses.
    /// </summary>
    public class NetworkAuthenticationConfig : ConfigSection
    {
        /// <summary>
        /// Получает префикс подсекции конфигурации
        /// </summary>
        /// <returns>Возвращает префикс подсекции конфигурации</returns>
        protected override string getSubSectionPrefix()
        {
            return "svk-";
        }

        #region Properties

        public bool NetAuth { get; set; }
        public AuthProtocol AuthProtocol { get; set; }
        public string NetURL { get; set; }
        public string NetServer { get; set; }
        public string NetPort { get; set; }
        public string NetUser { get; set; }
        public int AuthTimeout { get; set; }
        /// <summary>
        /// Holds the encoded password as saved; the plain one is only reachable through
        /// DecodedNetPsw.
        /// </summary>
        public string netPsw { get; set; }
        public string DecodedNetPsw
        {
            get { return DecodePass(netPsw); }
            set { netPsw = EncodePass(value); }
        }

        #endregion Properties

        #region Save/Load Configuration

        /// <summary>
        /// Сохранить данные, специфичные для класса
        /// </summary>
        /// <param name="cfg_data"></param>
        /// <param name="fi"></param>
        /// <param name="section_name"></param>
        protected override void savePropertyValue(CfgData cfg_data, System.Reflection.PropertyInfo fi, string section_name)
        {
            // The plain password is skipped so only netPsw reaches the stored settings.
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
        protected override void loadPropertyValue(CfgData cfg_data, System.Reflection.PropertyInfo fi, string section_name)
        {
            // Loading netPsw alone is enough, since DecodedNetPsw reads through it.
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
            return fi.Name == "DecodedNetPsw";
        }

        #endregion Save/Load Configuration
    }
}
