namespace obveza.Logs.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк (Resource.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("obveza.Logs.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string obvezaDailyDescriptorNotFoundException { get { return ResourceManager.GetString("obvezaDailyDescriptorNotFoundException", resourceCulture); } }
        internal static string obvezaDailyPrtclDescrFileNotFoundException { get { return ResourceManager.GetString("obvezaDailyPrtclDescrFileNotFoundException", resourceCulture); } }
        internal static string obvezaDailyPrtclDescrFileUnaviableException { get { return ResourceManager.GetString("obvezaDailyPrtclDescrFileUnaviableException", resourceCulture); } }
        internal static string obvezaFileAlreadyRegisteredException { get { return ResourceManager.GetString("obvezaFileAlreadyRegisteredException", resourceCulture); } }
        internal static string obvezaLogCriticalErrorException { get { return ResourceManager.GetString("obvezaLogCriticalErrorException", resourceCulture); } }
        internal static string obvezaLogDamaged { get { return ResourceManager.GetString("obvezaLogDamaged", resourceCulture); } }
        internal static string obvezaLogDemandName { get { return ResourceManager.GetString("obvezaLogDemandName", resourceCulture); } }
        internal static string obvezaLogDisabled { get { return ResourceManager.GetString("obvezaLogDisabled", resourceCulture); } }
        internal static string obvezaLogErrorCaption { get { return ResourceManager.GetString("obvezaLogErrorCaption", resourceCulture); } }
        internal static string obvezaLogFileDamagedError { get { return ResourceManager.GetString("obvezaLogFileDamagedError", resourceCulture); } }
        internal static string obvezaLogFileDamagedErrorCaption { get { return ResourceManager.GetString("obvezaLogFileDamagedErrorCaption", resourceCulture); } }
        internal static string obvezaLogFindFileByDateCaption { get { return ResourceManager.GetString("obvezaLogFindFileByDateCaption", resourceCulture); } }
        internal static string obvezaLogInitErrorCaption { get { return ResourceManager.GetString("obvezaLogInitErrorCaption", resourceCulture); } }
        internal static string obvezaLogInitErrorMessage { get { return ResourceManager.GetString("obvezaLogInitErrorMessage", resourceCulture); } }
        internal static string obvezaLogInitializationCaption { get { return ResourceManager.GetString("obvezaLogInitializationCaption", resourceCulture); } }
        internal static string obvezaLogInitializationMessage { get { return ResourceManager.GetString("obvezaLogInitializationMessage", resourceCulture); } }
        internal static string obvezaLogJournalCaption { get { return ResourceManager.GetString("obvezaLogJournalCaption", resourceCulture); } }
        internal static string obvezaLogNextProtocolFileIs { get { return ResourceManager.GetString("obvezaLogNextProtocolFileIs", resourceCulture); } }
        internal static string obvezaLogNotDamaged { get { return ResourceManager.GetString("obvezaLogNotDamaged", resourceCulture); } }
        internal static string obvezaLogPrevProtocolFileWas { get { return ResourceManager.GetString("obvezaLogPrevProtocolFileWas", resourceCulture); } }
        internal static string obvezaLogProtFileRemoveCaption { get { return ResourceManager.GetString("obvezaLogProtFileRemoveCaption", resourceCulture); } }
        internal static string obvezaLogProtFileRemoveDetails { get { return ResourceManager.GetString("obvezaLogProtFileRemoveDetails", resourceCulture); } }
        internal static string obvezaLogProtocolAllowed { get { return ResourceManager.GetString("obvezaLogProtocolAllowed", resourceCulture); } }
        internal static string obvezaLogProtocolCaption { get { return ResourceManager.GetString("obvezaLogProtocolCaption", resourceCulture); } }
        internal static string obvezaLogProtocolCheck { get { return ResourceManager.GetString("obvezaLogProtocolCheck", resourceCulture); } }
        internal static string obvezaLogProtocolFileDamagedError { get { return ResourceManager.GetString("obvezaLogProtocolFileDamagedError", resourceCulture); } }
        internal static string obvezaLogProtocolFileDamagedException { get { return ResourceManager.GetString("obvezaLogProtocolFileDamagedException", resourceCulture); } }
        internal static string obvezaLogProtocolFileRenamedError { get { return ResourceManager.GetString("obvezaLogProtocolFileRenamedError", resourceCulture); } }
        internal static string obvezaLogProtocolForbidden { get { return ResourceManager.GetString("obvezaLogProtocolForbidden", resourceCulture); } }
        internal static string obvezaLogProtocolFormatViolationError { get { return ResourceManager.GetString("obvezaLogProtocolFormatViolationError", resourceCulture); } }
        internal static string obvezaLogProtocolInitErrorException { get { return ResourceManager.GetString("obvezaLogProtocolInitErrorException", resourceCulture); } }
        internal static string obvezaLogProtocolInternalNameReadingFailsException { get { return ResourceManager.GetString("obvezaLogProtocolInternalNameReadingFailsException", resourceCulture); } }
        internal static string obvezaLogProtocolMessage { get { return ResourceManager.GetString("obvezaLogProtocolMessage", resourceCulture); } }
        internal static string obvezaLogProtocolNotOpenException { get { return ResourceManager.GetString("obvezaLogProtocolNotOpenException", resourceCulture); } }
        internal static string obvezaLogProtocolWriteError { get { return ResourceManager.GetString("obvezaLogProtocolWriteError", resourceCulture); } }
        internal static string obvezaLogPrtclCheckingDetails { get { return ResourceManager.GetString("obvezaLogPrtclCheckingDetails", resourceCulture); } }
        internal static string obvezaLogPrtclDescrFileDamagedException { get { return ResourceManager.GetString("obvezaLogPrtclDescrFileDamagedException", resourceCulture); } }
        internal static string obvezaLogPrtclDescrIsEmptyException { get { return ResourceManager.GetString("obvezaLogPrtclDescrIsEmptyException", resourceCulture); } }
        internal static string obvezaLogPrtclDescrNotFoundException { get { return ResourceManager.GetString("obvezaLogPrtclDescrNotFoundException", resourceCulture); } }
        internal static string obvezaLogPrtclDescrUnaviableException { get { return ResourceManager.GetString("obvezaLogPrtclDescrUnaviableException", resourceCulture); } }
        internal static string obvezaLogPrtclFileDamagedException { get { return ResourceManager.GetString("obvezaLogPrtclFileDamagedException", resourceCulture); } }
        internal static string obvezaLogPrtclFileIsMissingError { get { return ResourceManager.GetString("obvezaLogPrtclFileIsMissingError", resourceCulture); } }
        internal static string obvezaLogTransportThreadRequiredException { get { return ResourceManager.GetString("obvezaLogTransportThreadRequiredException", resourceCulture); } }
        internal static string obvezaLogWriterThreadName { get { return ResourceManager.GetString("obvezaLogWriterThreadName", resourceCulture); } }
        internal static string obvezaLogWrongHASHLengthException { get { return ResourceManager.GetString("obvezaLogWrongHASHLengthException", resourceCulture); } }
        internal static string obvezaLogWrongProtocolFileFormatException { get { return ResourceManager.GetString("obvezaLogWrongProtocolFileFormatException", resourceCulture); } }
        internal static string obvezaLogWrongProtocolFileNameException { get { return ResourceManager.GetString("obvezaLogWrongProtocolFileNameException", resourceCulture); } }
        internal static string obvezaLogsFolderNotExistsException { get { return ResourceManager.GetString("obvezaLogsFolderNotExistsException", resourceCulture); } }
        internal static string obvezaPrtclDescrFileUnaviableException { get { return ResourceManager.GetString("obvezaPrtclDescrFileUnaviableException", resourceCulture); } }
        internal static string sysLogMessSendCaption { get { return ResourceManager.GetString("sysLogMessSendCaption", resourceCulture); } }
        internal static string sysLogMessSendErrorText { get { return ResourceManager.GetString("sysLogMessSendErrorText", resourceCulture); } }
        internal static string sysLogMessSendErrorTraceText { get { return ResourceManager.GetString("sysLogMessSendErrorTraceText", resourceCulture); } }
        internal static string sysLogMessSendNoConnection { get { return ResourceManager.GetString("sysLogMessSendNoConnection", resourceCulture); } }
        internal static string CantResetPauseEvent { get { return ResourceManager.GetString("CantResetPauseEvent", resourceCulture); } }
        internal static string CantSetPauseEvent { get { return ResourceManager.GetString("CantSetPauseEvent", resourceCulture); } }
        internal static string NotRunningException { get { return ResourceManager.GetString("NotRunningException", resourceCulture); } }
        internal static string StillRunningException { get { return ResourceManager.GetString("StillRunningException", resourceCulture); } }
    }
}
