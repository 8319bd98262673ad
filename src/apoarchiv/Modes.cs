namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// just help to avoid to much stupid mishaps with the magic strings also known as code-doom :D
    /// 
    /// #######################################################################################
    /// the search qurey for this file: 'the magic strings or (c)ode(d)oom'
    /// #######################################################################################
    /// 
    /// 
    /// the only thing is that those modes are still called by saying a simple string, 
    /// which can lead to characterical problems, while developing 
    /// </summary>
    public static class Modes
    {

        // following are those const-value for the extended mode options, the first one is the 
        // starting part of the defining mode in the soap extension header, the second part is 
        // the end part of the extension header
        
        // e.g. the reg_extadres need to have s string array of modes, first is the start for the 
        // registration, what is appended is the start of the array. the second string of the array is 
        // the information for the registration , so it shall have the option to 
        // distinct between different information modes of saying the <extadress> 
        // to the soap extension request header. whatever is added , needs to be implemented also 
        // at the server side.
        #region REGISTRATION MODES

        /// <summary>
        /// to formulate the mode for this kind of the REGISTRATION operation
        /// Androidcallcontext is checking total quota
        /// </summary>
        public const string MODE_REG_CheckRegQuotas = "CheckRegQuotas";

        /// <summary>
        /// to formulate the mode for this kind of the REGISTRATION operation
        /// Androidcallcontext is checking for extern aktenIds
        /// </summary>
        public const string MODE_REG_AktenIds = "AktenIds";

        /// <summary>
        /// to formulate the mode for this kind of the REGISTRATION operation
        /// Androidcallcontext is checking for externDocIds,externFileIds
        /// </summary>
        public const string MODE_REG_DocIdsFileIds = "DocIdsFileIds";

        #endregion

        #region CHECK MODES


        /// <summary>
        /// to formulate the mode for this kind of the CHECK operation
        /// 
        /// check is akte aktuell , which means for a file should return , if the file is already 
        /// in the corresponding database or not.
        /// </summary>
        public const string MODE_CHECK_CheckIsAkteAktuell = "CheckIsAkteAktuell";


        /// <summary>
        /// to formulate the mode for this kind of the CHECK operation 
        /// 
        ///  check if akte is for key available,
        /// which means given AES-Key is ok for the select file
        /// </summary>
        public const string MODE_CHECK_CheckIsAkteForKeyAvailable = "CheckIsAkteForKeyAvailable";


        /// <summary>
        /// to formulate the mode for this kind of the CHECK operation 
        /// 
        /// check for sync
        /// </summary>
        public const string MODE_CHECK_CheckForSync = "CheckForSync";


        #endregion

        #region SEND AKTE MODE 

        /// <summary>
        /// to formulate the mode for this kind of the SEND operation 
        /// 
        /// param is not giving incoming encrytped tresor send command
        /// </summary>
        public const string MODE_SEND_default = "default";


        /// <summary>
        /// to formulate the mode for this kind of the SEND operation 
        /// 
        /// param is giving the tresor password hash 
        /// </summary>
        public const string MODE_SEND_SendTresorPwHash = "SendTresorPwHash";


        #endregion

        #region RECEIVE AKTE MODE 

        /// <summary>
        /// to formulate the mode for this kind of the RECEIVE Akte operation 
        /// 
        /// param is not giving incoming encrytped tresor send command
        /// 
        /// RESPONSE: only key transmission
        /// </summary>
        public const string MODE_RECEIVE_default = "default";


        /// <summary>
        /// to formulate the mode for this kind of the RECEIVE Akte operation 
        /// 
        /// getting the aes key to the corresponding file GUID from the backend 
        /// </summary>
        public const string MODE_RECEIVE_GetAesKey = "GetAesKey";



        #endregion

    }// class
}// namespace
