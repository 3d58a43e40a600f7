#pragma warning disable 1591

namespace uarm.Admin.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("uarm.Admin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string _default {
            get {
                return ResourceManager.GetString("_default", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderComputer {
            get {
                return ResourceManager.GetString("aibRepLogHeaderComputer", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderDate {
            get {
                return ResourceManager.GetString("aibRepLogHeaderDate", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderMessage {
            get {
                return ResourceManager.GetString("aibRepLogHeaderMessage", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderOperation {
            get {
                return ResourceManager.GetString("aibRepLogHeaderOperation", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderTime {
            get {
                return ResourceManager.GetString("aibRepLogHeaderTime", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderType {
            get {
                return ResourceManager.GetString("aibRepLogHeaderType", resourceCulture);
            }
        }
        
        internal static string aibRepLogHeaderUser {
            get {
                return ResourceManager.GetString("aibRepLogHeaderUser", resourceCulture);
            }
        }
        
        internal static string Common_default {
            get {
                return ResourceManager.GetString("Common_default", resourceCulture);
            }
        }
        
        internal static string Common_log {
            get {
                return ResourceManager.GetString("Common_log", resourceCulture);
            }
        }
        
        internal static string Common_log_address {
            get {
                return ResourceManager.GetString("Common_log_address", resourceCulture);
            }
        }
        
        internal static string Common_log_alert {
            get {
                return ResourceManager.GetString("Common_log_alert", resourceCulture);
            }
        }
        
        internal static string Common_log_trace {
            get {
                return ResourceManager.GetString("Common_log_trace", resourceCulture);
            }
        }
        
        internal static string Common_mode {
            get {
                return ResourceManager.GetString("Common_mode", resourceCulture);
            }
        }
        
        internal static string Common_mode_auto {
            get {
                return ResourceManager.GetString("Common_mode_auto", resourceCulture);
            }
        }
        
        internal static string Common_mode_combined {
            get {
                return ResourceManager.GetString("Common_mode_combined", resourceCulture);
            }
        }
        
        internal static string Common_mode_input {
            get {
                return ResourceManager.GetString("Common_mode_input", resourceCulture);
            }
        }
        
        internal static string Common_mode_manual {
            get {
                return ResourceManager.GetString("Common_mode_manual", resourceCulture);
            }
        }
        
        internal static string Common_nsi {
            get {
                return ResourceManager.GetString("Common_nsi", resourceCulture);
            }
        }
        
        internal static string Common_nsi_acc {
            get {
                return ResourceManager.GetString("Common_nsi_acc", resourceCulture);
            }
        }
        
        internal static string Common_nsi_besp {
            get {
                return ResourceManager.GetString("Common_nsi_besp", resourceCulture);
            }
        }
        
        internal static string Common_nsi_bik {
            get {
                return ResourceManager.GetString("Common_nsi_bik", resourceCulture);
            }
        }
        
        internal static string Common_nsi_dup {
            get {
                return ResourceManager.GetString("Common_nsi_dup", resourceCulture);
            }
        }
        
        internal static string Common_nsi_input {
            get {
                return ResourceManager.GetString("Common_nsi_input", resourceCulture);
            }
        }
        
        internal static string Common_nsi_process {
            get {
                return ResourceManager.GetString("Common_nsi_process", resourceCulture);
            }
        }
        
        internal static string Common_ui {
            get {
                return ResourceManager.GetString("Common_ui", resourceCulture);
            }
        }
        
        internal static string Common_ui_btntext {
            get {
                return ResourceManager.GetString("Common_ui_btntext", resourceCulture);
            }
        }
        
        internal static string Common_ui_confirmexit {
            get {
                return ResourceManager.GetString("Common_ui_confirmexit", resourceCulture);
            }
        }
        
        internal static string Common_ui_docmon {
            get {
                return ResourceManager.GetString("Common_ui_docmon", resourceCulture);
            }
        }
        
        internal static string Common_ui_gate {
            get {
                return ResourceManager.GetString("Common_ui_gate", resourceCulture);
            }
        }
        
        internal static string Common_ui_help {
            get {
                return ResourceManager.GetString("Common_ui_help", resourceCulture);
            }
        }
        
        internal static string Common_ui_log {
            get {
                return ResourceManager.GetString("Common_ui_log", resourceCulture);
            }
        }
        
        internal static string Common_ui_msgmon {
            get {
                return ResourceManager.GetString("Common_ui_msgmon", resourceCulture);
            }
        }
        
        internal static string Directory_common {
            get {
                return ResourceManager.GetString("Directory_common", resourceCulture);
            }
        }
        
        internal static string Directory_common_bck {
            get {
                return ResourceManager.GetString("Directory_common_bck", resourceCulture);
            }
        }
        
        internal static string Directory_common_bin {
            get {
                return ResourceManager.GetString("Directory_common_bin", resourceCulture);
            }
        }
        
        internal static string Directory_common_cfg {
            get {
                return ResourceManager.GetString("Directory_common_cfg", resourceCulture);
            }
        }
        
        internal static string Directory_common_hlp {
            get {
                return ResourceManager.GetString("Directory_common_hlp", resourceCulture);
            }
        }
        
        internal static string Directory_common_log {
            get {
                return ResourceManager.GetString("Directory_common_log", resourceCulture);
            }
        }
        
        internal static string Directory_common_spr {
            get {
                return ResourceManager.GetString("Directory_common_spr", resourceCulture);
            }
        }
        
        internal static string Directory_common_tmp {
            get {
                return ResourceManager.GetString("Directory_common_tmp", resourceCulture);
            }
        }
        
        internal static string Directory_common_xsd {
            get {
                return ResourceManager.GetString("Directory_common_xsd", resourceCulture);
            }
        }
        
        internal static string Directory_default {
            get {
                return ResourceManager.GetString("Directory_default", resourceCulture);
            }
        }
        
        internal static string Directory_gate_ctr {
            get {
                return ResourceManager.GetString("Directory_gate_ctr", resourceCulture);
            }
        }
        
        internal static string Directory_gate_ctr2 {
            get {
                return ResourceManager.GetString("Directory_gate_ctr2", resourceCulture);
            }
        }
        
        internal static string Directory_gate_opr {
            get {
                return ResourceManager.GetString("Directory_gate_opr", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap error {
            get {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Gate_auto_apr {
            get {
                return ResourceManager.GetString("Gate_auto_apr", resourceCulture);
            }
        }
        
        internal static string Gate_auto_chk {
            get {
                return ResourceManager.GetString("Gate_auto_chk", resourceCulture);
            }
        }
        
        internal static string Gate_auto_cli {
            get {
                return ResourceManager.GetString("Gate_auto_cli", resourceCulture);
            }
        }
        
        internal static string Gate_auto_ctr {
            get {
                return ResourceManager.GetString("Gate_auto_ctr", resourceCulture);
            }
        }
        
        internal static string Gate_auto_default {
            get {
                return ResourceManager.GetString("Gate_auto_default", resourceCulture);
            }
        }
        
        internal static string Gate_auto_inc {
            get {
                return ResourceManager.GetString("Gate_auto_inc", resourceCulture);
            }
        }
        
        internal static string Gate_auto_inp {
            get {
                return ResourceManager.GetString("Gate_auto_inp", resourceCulture);
            }
        }
        
        internal static string Gate_auto_opr {
            get {
                return ResourceManager.GetString("Gate_auto_opr", resourceCulture);
            }
        }
        
        internal static string Gate_auto_out {
            get {
                return ResourceManager.GetString("Gate_auto_out", resourceCulture);
            }
        }
        
        internal static string Gate_auto_rcv {
            get {
                return ResourceManager.GetString("Gate_auto_rcv", resourceCulture);
            }
        }
        
        internal static string Gate_auto_ret {
            get {
                return ResourceManager.GetString("Gate_auto_ret", resourceCulture);
            }
        }
        
        internal static string Gate_auto_snd {
            get {
                return ResourceManager.GetString("Gate_auto_snd", resourceCulture);
            }
        }
        
        internal static string Gate_cfgmode_auto {
            get {
                return ResourceManager.GetString("Gate_cfgmode_auto", resourceCulture);
            }
        }
        
        internal static string Gate_cfgmode_manual {
            get {
                return ResourceManager.GetString("Gate_cfgmode_manual", resourceCulture);
            }
        }
        
        internal static string Gate_default {
            get {
                return ResourceManager.GetString("Gate_default", resourceCulture);
            }
        }
        
        internal static string Gate_manual_default {
            get {
                return ResourceManager.GetString("Gate_manual_default", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Check {
            get {
                return ResourceManager.GetString("Gate_ZK_Check", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Check_epd {
            get {
                return ResourceManager.GetString("Gate_ZK_Check_epd", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Check_esid {
            get {
                return ResourceManager.GetString("Gate_ZK_Check_esid", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_default {
            get {
                return ResourceManager.GetString("Gate_ZK_default", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Sign {
            get {
                return ResourceManager.GetString("Gate_ZK_Sign", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Sign_epd {
            get {
                return ResourceManager.GetString("Gate_ZK_Sign_epd", resourceCulture);
            }
        }
        
        internal static string Gate_ZK_Sign_esid {
            get {
                return ResourceManager.GetString("Gate_ZK_Sign_esid", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Input_params_default {
            get {
                return ResourceManager.GetString("Input_params_default", resourceCulture);
            }
        }
        
        internal static string Input_params_SystemCode {
            get {
                return ResourceManager.GetString("Input_params_SystemCode", resourceCulture);
            }
        }
        
        internal static string Input_params_UseShortNames {
            get {
                return ResourceManager.GetString("Input_params_UseShortNames", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap minus {
            get {
                object obj = ResourceManager.GetObject("minus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NotifyCfgPage_SVKLost_Text {
            get {
                return ResourceManager.GetString("NotifyCfgPage_SVKLost_Text", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap open1 {
            get {
                object obj = ResourceManager.GetObject("open1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap plus {
            get {
                object obj = ResourceManager.GetObject("plus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap print {
            get {
                object obj = ResourceManager.GetObject("print", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap print1 {
            get {
                object obj = ResourceManager.GetObject("print1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }
        
        internal static string Process_client {
            get {
                return ResourceManager.GetString("Process_client", resourceCulture);
            }
        }
        
        internal static string Process_client_ko {
            get {
                return ResourceManager.GetString("Process_client_ko", resourceCulture);
            }
        }
        
        internal static string Process_client_name {
            get {
                return ResourceManager.GetString("Process_client_name", resourceCulture);
            }
        }
        
        internal static string Process_client_ok {
            get {
                return ResourceManager.GetString("Process_client_ok", resourceCulture);
            }
        }
        
        internal static string Process_default {
            get {
                return ResourceManager.GetString("Process_default", resourceCulture);
            }
        }
        
        internal static string Process_ed {
            get {
                return ResourceManager.GetString("Process_ed", resourceCulture);
            }
        }
        
        internal static string Process_ed_code {
            get {
                return ResourceManager.GetString("Process_ed_code", resourceCulture);
            }
        }
        
        internal static string Process_ed_num {
            get {
                return ResourceManager.GetString("Process_ed_num", resourceCulture);
            }
        }
        
        internal static string Process_ed_procdate {
            get {
                return ResourceManager.GetString("Process_ed_procdate", resourceCulture);
            }
        }
        
        internal static string Process_ed_uis {
            get {
                return ResourceManager.GetString("Process_ed_uis", resourceCulture);
            }
        }
        
        internal static string Process_ko {
            get {
                return ResourceManager.GetString("Process_ko", resourceCulture);
            }
        }
        
        internal static string Process_ko_bik {
            get {
                return ResourceManager.GetString("Process_ko_bik", resourceCulture);
            }
        }
        
        internal static string Process_ko_corracc {
            get {
                return ResourceManager.GetString("Process_ko_corracc", resourceCulture);
            }
        }
        
        internal static string Process_ubr {
            get {
                return ResourceManager.GetString("Process_ubr", resourceCulture);
            }
        }
        
        internal static string Process_ubr_acc {
            get {
                return ResourceManager.GetString("Process_ubr_acc", resourceCulture);
            }
        }
        
        internal static string Process_ubr_bik {
            get {
                return ResourceManager.GetString("Process_ubr_bik", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap run {
            get {
                object obj = ResourceManager.GetObject("run", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap run1 {
            get {
                object obj = ResourceManager.GetObject("run1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap save {
            get {
                object obj = ResourceManager.GetObject("save", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap search {
            get {
                object obj = ResourceManager.GetObject("search", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Sign_CertDay {
            get {
                return ResourceManager.GetString("Sign_CertDay", resourceCulture);
            }
        }
        
        internal static string Sign_check_ka {
            get {
                return ResourceManager.GetString("Sign_check_ka", resourceCulture);
            }
        }
        
        internal static string Sign_check_zk {
            get {
                return ResourceManager.GetString("Sign_check_zk", resourceCulture);
            }
        }
        
        internal static string Sign_chknames {
            get {
                return ResourceManager.GetString("Sign_chknames", resourceCulture);
            }
        }
        
        internal static string Sign_chknames_Contr {
            get {
                return ResourceManager.GetString("Sign_chknames_Contr", resourceCulture);
            }
        }
        
        internal static string Sign_chknames_Oper {
            get {
                return ResourceManager.GetString("Sign_chknames_Oper", resourceCulture);
            }
        }
        
        internal static string Sign_chksign {
            get {
                return ResourceManager.GetString("Sign_chksign", resourceCulture);
            }
        }
        
        internal static string Sign_CntDay {
            get {
                return ResourceManager.GetString("Sign_CntDay", resourceCulture);
            }
        }
        
        internal static string Sign_default {
            get {
                return ResourceManager.GetString("Sign_default", resourceCulture);
            }
        }
        
        internal static string Sign_KeyDay {
            get {
                return ResourceManager.GetString("Sign_KeyDay", resourceCulture);
            }
        }
        
        internal static string Sign_oid {
            get {
                return ResourceManager.GetString("Sign_oid", resourceCulture);
            }
        }
        
        internal static string Sign_sign_ka {
            get {
                return ResourceManager.GetString("Sign_sign_ka", resourceCulture);
            }
        }
        
        internal static string Sign_sign_zk {
            get {
                return ResourceManager.GetString("Sign_sign_zk", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap snd_rcv1 {
            get {
                object obj = ResourceManager.GetObject("snd-rcv1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap sortAsc {
            get {
                object obj = ResourceManager.GetObject("sortAsc", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap sortDesc {
            get {
                object obj = ResourceManager.GetObject("sortDesc", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Storage_default {
            get {
                return ResourceManager.GetString("Storage_default", resourceCulture);
            }
        }
        
        internal static string Storage_dir {
            get {
                return ResourceManager.GetString("Storage_dir", resourceCulture);
            }
        }
        
        internal static string Storage_dir_acp {
            get {
                return ResourceManager.GetString("Storage_dir_acp", resourceCulture);
            }
        }
        
        internal static string Storage_dir_ctr {
            get {
                return ResourceManager.GetString("Storage_dir_ctr", resourceCulture);
            }
        }
        
        internal static string Storage_dir_err {
            get {
                return ResourceManager.GetString("Storage_dir_err", resourceCulture);
            }
        }
        
        internal static string Storage_dir_inp {
            get {
                return ResourceManager.GetString("Storage_dir_inp", resourceCulture);
            }
        }
        
        internal static string Storage_dir_rcv {
            get {
                return ResourceManager.GetString("Storage_dir_rcv", resourceCulture);
            }
        }
        
        internal static string Storage_dir_snd {
            get {
                return ResourceManager.GetString("Storage_dir_snd", resourceCulture);
            }
        }
        
        internal static string Storage_dir_tck {
            get {
                return ResourceManager.GetString("Storage_dir_tck", resourceCulture);
            }
        }
        
        internal static string Storage_file {
            get {
                return ResourceManager.GetString("Storage_file", resourceCulture);
            }
        }
        
        internal static string Storage_file_attrext {
            get {
                return ResourceManager.GetString("Storage_file_attrext", resourceCulture);
            }
        }
        
        internal static string Storage_file_dataext {
            get {
                return ResourceManager.GetString("Storage_file_dataext", resourceCulture);
            }
        }
        
        internal static string Storage_type {
            get {
                return ResourceManager.GetString("Storage_type", resourceCulture);
            }
        }
        
        internal static string Storage_type_db {
            get {
                return ResourceManager.GetString("Storage_type_db", resourceCulture);
            }
        }
        
        internal static string Storage_type_file {
            get {
                return ResourceManager.GetString("Storage_type_file", resourceCulture);
            }
        }
        
        internal static string SvkAnswerManagerNotDefined {
            get {
                return ResourceManager.GetString("SvkAnswerManagerNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkAnswerQueueNotDefined {
            get {
                return ResourceManager.GetString("SvkAnswerQueueNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkCfgPage_InitializeComponent_cbRequestCOATickets_Text {
            get {
                return ResourceManager.GetString("SvkCfgPage_InitializeComponent_cbRequestCOATickets_Text", resourceCulture);
            }
        }
        
        internal static string SvkCfgPage_pageName {
            get {
                return ResourceManager.GetString("SvkCfgPage_pageName", resourceCulture);
            }
        }
        
        internal static string SvkCfgPage_RequestCODTickets_Text {
            get {
                return ResourceManager.GetString("SvkCfgPage_RequestCODTickets_Text", resourceCulture);
            }
        }
        
        internal static string SvkCfgPage_shortPageName {
            get {
                return ResourceManager.GetString("SvkCfgPage_shortPageName", resourceCulture);
            }
        }
        
        internal static string SvkHTTPServerNotDefined {
            get {
                return ResourceManager.GetString("SvkHTTPServerNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkMQChannelNotDefined {
            get {
                return ResourceManager.GetString("SvkMQChannelNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkMQManagerNotDefined {
            get {
                return ResourceManager.GetString("SvkMQManagerNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkMQPortNotCorrect {
            get {
                return ResourceManager.GetString("SvkMQPortNotCorrect", resourceCulture);
            }
        }
        
        internal static string SvkMQPortNotDefined {
            get {
                return ResourceManager.GetString("SvkMQPortNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkPasswordNotDefined {
            get {
                return ResourceManager.GetString("SvkPasswordNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkProxyPortNumberNotCorrect {
            get {
                return ResourceManager.GetString("SvkProxyPortNumberNotCorrect", resourceCulture);
            }
        }
        
        internal static string SvkProxyPortNumberNotDefined {
            get {
                return ResourceManager.GetString("SvkProxyPortNumberNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkProxyUrlNotDefined {
            get {
                return ResourceManager.GetString("SvkProxyUrlNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkReceiveQueueNotDefined {
            get {
                return ResourceManager.GetString("SvkReceiveQueueNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkSendQueueNotDefined {
            get {
                return ResourceManager.GetString("SvkSendQueueNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkServer {
            get {
                return ResourceManager.GetString("SvkServer", resourceCulture);
            }
        }
        
        internal static string SvkServerNotDefined {
            get {
                return ResourceManager.GetString("SvkServerNotDefined", resourceCulture);
            }
        }
        
        internal static string SvkURL {
            get {
                return ResourceManager.GetString("SvkURL", resourceCulture);
            }
        }
        
        internal static string SvkUserNotDefined {
            get {
                return ResourceManager.GetString("SvkUserNotDefined", resourceCulture);
            }
        }
        
        internal static string Transport_ack {
            get {
                return ResourceManager.GetString("Transport_ack", resourceCulture);
            }
        }
        
        internal static string Transport_appid {
            get {
                return ResourceManager.GetString("Transport_appid", resourceCulture);
            }
        }
        
        internal static string Transport_appid_edrefid {
            get {
                return ResourceManager.GetString("Transport_appid_edrefid", resourceCulture);
            }
        }
        
        internal static string Transport_appid_guid {
            get {
                return ResourceManager.GetString("Transport_appid_guid", resourceCulture);
            }
        }
        
        internal static string Transport_attrs {
            get {
                return ResourceManager.GetString("Transport_attrs", resourceCulture);
            }
        }
        
        internal static string Transport_default {
            get {
                return ResourceManager.GetString("Transport_default", resourceCulture);
            }
        }
        
        internal static string Transport_fname {
            get {
                return ResourceManager.GetString("Transport_fname", resourceCulture);
            }
        }
        
        internal static string Transport_from {
            get {
                return ResourceManager.GetString("Transport_from", resourceCulture);
            }
        }
        
        internal static string Transport_id {
            get {
                return ResourceManager.GetString("Transport_id", resourceCulture);
            }
        }
        
        internal static string Transport_msgid_edrefid {
            get {
                return ResourceManager.GetString("Transport_msgid_edrefid", resourceCulture);
            }
        }
        
        internal static string Transport_priority {
            get {
                return ResourceManager.GetString("Transport_priority", resourceCulture);
            }
        }
        
        internal static string Transport_proc {
            get {
                return ResourceManager.GetString("Transport_proc", resourceCulture);
            }
        }
        
        internal static string Transport_proc_body {
            get {
                return ResourceManager.GetString("Transport_proc_body", resourceCulture);
            }
        }
        
        internal static string Transport_proc_crypt {
            get {
                return ResourceManager.GetString("Transport_proc_crypt", resourceCulture);
            }
        }
        
        internal static string Transport_proc_object {
            get {
                return ResourceManager.GetString("Transport_proc_object", resourceCulture);
            }
        }
        
        internal static string Transport_proc_pack {
            get {
                return ResourceManager.GetString("Transport_proc_pack", resourceCulture);
            }
        }
        
        internal static string Transport_seqinfo {
            get {
                return ResourceManager.GetString("Transport_seqinfo", resourceCulture);
            }
        }
        
        internal static string Transport_to {
            get {
                return ResourceManager.GetString("Transport_to", resourceCulture);
            }
        }
        
        internal static string Transport_type {
            get {
                return ResourceManager.GetString("Transport_type", resourceCulture);
            }
        }
        
        internal static string Transport_version {
            get {
                return ResourceManager.GetString("Transport_version", resourceCulture);
            }
        }
        
        internal static string Transport_version_12 {
            get {
                return ResourceManager.GetString("Transport_version_12", resourceCulture);
            }
        }
        
        internal static string User_add {
            get {
                return ResourceManager.GetString("User_add", resourceCulture);
            }
        }
        
        internal static string User_default {
            get {
                return ResourceManager.GetString("User_default", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
