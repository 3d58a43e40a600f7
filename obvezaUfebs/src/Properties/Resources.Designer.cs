namespace obveza.Ufebs.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("obveza.Ufebs.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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

        internal static string errorBase64 {
            get {
                return ResourceManager.GetString("errorBase64", resourceCulture);
            }
        }

        internal static string obvezaUFEBSDocSourceImport {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceImport", resourceCulture);
            }
        }

        internal static string obvezaUFEBSDocSourceImportCOI {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceImportCOI", resourceCulture);
            }
        }

        internal static string obvezaUFEBSDocSourceImportKA {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceImportKA", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSDocSourceInput {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceInput", resourceCulture);
            }
        }

        internal static string obvezaUFEBSDocSourceIsolated {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceIsolated", resourceCulture);
            }
        }

        internal static string obvezaUFEBSDocSourceLogCtrl {
            get {
                return ResourceManager.GetString("obvezaUFEBSDocSourceLogCtrl", resourceCulture);
            }
        }

        internal static string obvezaUfebsED201Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED201Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED501Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED501Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED503Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED503Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED504Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED504Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED505Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED505Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED506Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED506Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED507Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED507Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED508Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED508Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED510Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED510Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED511Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED511Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED512Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED512Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED540Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED540Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED541Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED541Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED542Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED542Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED573Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED573Type", resourceCulture);
            }
        }
        
        internal static string obvezaUfebsED574Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED574Type", resourceCulture);
            }
        }
        
        internal static string obvezaUfebsED599Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED599Type", resourceCulture);
            }
        }

        internal static string obvezaUfebsED819Type {
            get {
                return ResourceManager.GetString("obvezaUfebsED819Type", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSEDDeserializationError {
            get {
                return ResourceManager.GetString("obvezaUFEBSEDDeserializationError", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSFirstPartMissingError {
            get {
                return ResourceManager.GetString("obvezaUFEBSFirstPartMissingError", resourceCulture);
            }
        }

        internal static string obvezaUFEBSIncorrectEDCallException {
            get {
                return ResourceManager.GetString("obvezaUFEBSIncorrectEDCallException", resourceCulture);
            }
        }

        internal static string obvezaUFEBSInfMesType {
            get {
                return ResourceManager.GetString("obvezaUFEBSInfMesType", resourceCulture);
            }
        }

        internal static string obvezaUFEBSInfoPartNotSetException {
            get {
                return ResourceManager.GetString("obvezaUFEBSInfoPartNotSetException", resourceCulture);
            }
        }

        internal static string obvezaUFEBSLeadingBracketNotFoundError {
            get {
                return ResourceManager.GetString("obvezaUFEBSLeadingBracketNotFoundError", resourceCulture);
            }
        }

        internal static string obvezaUFEBSMessBodyNotSetException {
            get {
                return ResourceManager.GetString("obvezaUFEBSMessBodyNotSetException", resourceCulture);
            }
        }

        internal static string obvezaUFEBSOnlyOneCanBeSetException {
            get {
                return ResourceManager.GetString("obvezaUFEBSOnlyOneCanBeSetException", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSSerializerIsNotReadable {
            get {
                return ResourceManager.GetString("obvezaUFEBSSerializerIsNotReadable", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSSerializerIsNotWriteable {
            get {
                return ResourceManager.GetString("obvezaUFEBSSerializerIsNotWriteable", resourceCulture);
            }
        }

        internal static string obvezaUFEBSSerializerThreadIsNotReadable {
            get {
                return ResourceManager.GetString("obvezaUFEBSSerializerThreadIsNotReadable", resourceCulture);
            }
        }

        internal static string obvezaUFEBSSerializerThreadIsNotWriteable {
            get {
                return ResourceManager.GetString("obvezaUFEBSSerializerThreadIsNotWriteable", resourceCulture);
            }
        }
       
        internal static string obvezaUFEBSSoapEnvType {
            get {
                return ResourceManager.GetString("obvezaUFEBSSoapEnvType", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateAccepted {
            get {
                return ResourceManager.GetString("obvezaUfebsStateAccepted", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateAcceptError {
            get {
                return ResourceManager.GetString("obvezaUfebsStateAcceptError", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateAnswer {
            get {
                return ResourceManager.GetString("obvezaUfebsStateAnswer", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateDelivered {
            get {
                return ResourceManager.GetString("obvezaUfebsStateDelivered", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateDeliverError {
            get {
                return ResourceManager.GetString("obvezaUfebsStateDeliverError", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateDisabled {
            get {
                return ResourceManager.GetString("obvezaUfebsStateDisabled", resourceCulture);
            }
        }
        
        internal static string obvezaUfebsStateIndeterminate {
            get {
                return ResourceManager.GetString("obvezaUfebsStateIndeterminate", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateInputError {
            get {
                return ResourceManager.GetString("obvezaUfebsStateInputError", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateInvalid {
            get {
                return ResourceManager.GetString("obvezaUfebsStateInvalid", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateMonFinish {
            get {
                return ResourceManager.GetString("obvezaUfebsStateMonFinish", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateMonStart {
            get {
                return ResourceManager.GetString("obvezaUfebsStateMonStart", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateNegative {
            get {
                return ResourceManager.GetString("obvezaUfebsStateNegative", resourceCulture);
            }
        }

        internal static string obvezaUfebsStatePassed {
            get {
                return ResourceManager.GetString("obvezaUfebsStatePassed", resourceCulture);
            }
        }

        internal static string obvezaUfebsStatePositive {
            get {
                return ResourceManager.GetString("obvezaUfebsStatePositive", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateProcChkOper {
            get {
                return ResourceManager.GetString("obvezaUfebsStateProcChkOper", resourceCulture);
            }
        }
      
        internal static string obvezaUfebsStateProcessPassed {
            get {
                return ResourceManager.GetString("obvezaUfebsStateProcessPassed", resourceCulture);
            }
        }
        
        internal static string obvezaUfebsStateProcessReady {
            get {
                return ResourceManager.GetString("obvezaUfebsStateProcessReady", resourceCulture);
            }
        }
      
        internal static string obvezaUfebsStateProcOk {
            get {
                return ResourceManager.GetString("obvezaUfebsStateProcOk", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateRcvCtrlOk {
            get {
                return ResourceManager.GetString("obvezaUfebsStateRcvCtrlOk", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateRcvProcCtrl {
            get {
                return ResourceManager.GetString("obvezaUfebsStateRcvProcCtrl", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateReceived {
            get {
                return ResourceManager.GetString("obvezaUfebsStateReceived", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateReceiveProcess {
            get {
                return ResourceManager.GetString("obvezaUfebsStateReceiveProcess", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateReply {
            get {
                return ResourceManager.GetString("obvezaUfebsStateReply", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateSended {
            get {
                return ResourceManager.GetString("obvezaUfebsStateSended", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateSendError {
            get {
                return ResourceManager.GetString("obvezaUfebsStateSendError", resourceCulture);
            }
        }

        internal static string obvezaUfebsStateTransmitted {
            get {
                return ResourceManager.GetString("obvezaUfebsStateTransmitted", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSSygEnvType {
            get {
                return ResourceManager.GetString("obvezaUFEBSSygEnvType", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSTckAcpType {
            get {
                return ResourceManager.GetString("obvezaUFEBSTckAcpType", resourceCulture);
            }
        }

        internal static string obvezaUFEBSTckRcvType {
            get {
                return ResourceManager.GetString("obvezaUFEBSTckRcvType", resourceCulture);
            }
        }

        internal static string obvezaUFEBSTckSndType {
            get {
                return ResourceManager.GetString("obvezaUFEBSTckSndType", resourceCulture);
            }
        }

        internal static string obvezaUFEBSTrailingBracketNotFoundError {
            get {
                return ResourceManager.GetString("obvezaUFEBSTrailingBracketNotFoundError", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSUnknownDocType {
            get {
                return ResourceManager.GetString("obvezaUFEBSUnknownDocType", resourceCulture);
            }
        }

        internal static string obvezaUFEBSWrongDocTypeException {
            get {
                return ResourceManager.GetString("obvezaUFEBSWrongDocTypeException", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSWrongDocumentStructureError {
            get {
                return ResourceManager.GetString("obvezaUFEBSWrongDocumentStructureError", resourceCulture);
            }
        }
      
        internal static string obvezaUFEBSWrongPartsOrderError {
            get {
                return ResourceManager.GetString("obvezaUFEBSWrongPartsOrderError", resourceCulture);
            }
        }
        
        internal static string obvezaUFEBSWrongPartsSequenceError {
            get {
                return ResourceManager.GetString("obvezaUFEBSWrongPartsSequenceError", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSDocSourceImportKA {
            get {
                return ResourceManager.GetString("spfsUFEBSDocSourceImportKA", resourceCulture);
            }
        }

        internal static string spfsUFEBSDocSourceInput {
            get {
                return ResourceManager.GetString("spfsUFEBSDocSourceInput", resourceCulture);
            }
        }

        internal static string spfsUFEBSDocSourceIsolated {
            get {
                return ResourceManager.GetString("spfsUFEBSDocSourceIsolated", resourceCulture);
            }
        }

        internal static string spfsUFEBSDocSourceLogCtrl {
            get {
                return ResourceManager.GetString("spfsUFEBSDocSourceLogCtrl", resourceCulture);
            }
        }
        
        internal static string spfsUFEBSED501Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED501Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED503Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED503Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED504Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED504Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED505Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED505Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED506Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED506Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED507Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED507Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED508Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED508Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED509Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED509Type", resourceCulture);
            }
        }
               
        internal static string spfsUFEBSED510Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED510Type", resourceCulture);
            }
        }
              
        internal static string spfsUFEBSED511Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED511Type", resourceCulture);
            }
        }
              
        internal static string spfsUFEBSED512Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED512Type", resourceCulture);
            }
        }
              
        internal static string spfsUFEBSED513Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED513Type", resourceCulture);
            }
        }
              
        internal static string spfsUFEBSED514Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED514Type", resourceCulture);
            }
        }
              
        internal static string spfsUFEBSED515Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED515Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED540Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED540Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED541Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED541Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED542Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED542Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED573Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED573Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED574Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED574Type", resourceCulture);
            }
        }
     
        internal static string spfsUFEBSED598Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED598Type", resourceCulture);
            }
        }
     
        internal static string spfsUFEBSED599Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED599Type", resourceCulture);
            }
        }

        internal static string spfsUFEBSED819Type {
            get {
                return ResourceManager.GetString("spfsUFEBSED819Type", resourceCulture);
            }
        }
        
        internal static string spfsUFEBSEDDeserializationError {
            get {
                return ResourceManager.GetString("spfsUFEBSEDDeserializationError", resourceCulture);
            }
        }
     
        internal static string spfsUFEBSFirstPartMissingError {
            get {
                return ResourceManager.GetString("spfsUFEBSFirstPartMissingError", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSIncorrectEDCallException {
            get {
                return ResourceManager.GetString("spfsUFEBSIncorrectEDCallException", resourceCulture);
            }
        }
      
        internal static string spfsUFEBSInfMesType {
            get {
                return ResourceManager.GetString("spfsUFEBSInfMesType", resourceCulture);
            }
        }
      
        internal static string spfsUFEBSLeadingBracketNotFoundError {
            get {
                return ResourceManager.GetString("spfsUFEBSLeadingBracketNotFoundError", resourceCulture);
            }
        }
        
        internal static string spfsUFEBSSoapEnvType {
            get {
                return ResourceManager.GetString("spfsUFEBSSoapEnvType", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSSygEnvType {
            get {
                return ResourceManager.GetString("spfsUFEBSSygEnvType", resourceCulture);
            }
        }
     
        internal static string spfsUFEBSTckAcpType {
            get {
                return ResourceManager.GetString("spfsUFEBSTckAcpType", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSTckRcvType {
            get {
                return ResourceManager.GetString("spfsUFEBSTckRcvType", resourceCulture);
            }
        }

        internal static string spfsUFEBSTckSndType {
            get {
                return ResourceManager.GetString("spfsUFEBSTckSndType", resourceCulture);
            }
        }
      
        internal static string spfsUFEBSTrailingBracketNotFoundError {
            get {
                return ResourceManager.GetString("spfsUFEBSTrailingBracketNotFoundError", resourceCulture);
            }
        }
      
        internal static string spfsUFEBSUnknownDocType {
            get {
                return ResourceManager.GetString("spfsUFEBSUnknownDocType", resourceCulture);
            }
        }

        internal static string spfsUFEBSWrongDocumentStructureError {
            get {
                return ResourceManager.GetString("spfsUFEBSWrongDocumentStructureError", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSWrongPartsOrderError {
            get {
                return ResourceManager.GetString("spfsUFEBSWrongPartsOrderError", resourceCulture);
            }
        }
       
        internal static string spfsUFEBSWrongPartsSequenceError {
            get {
                return ResourceManager.GetString("spfsUFEBSWrongPartsSequenceError", resourceCulture);
            }
        }
    }
}
