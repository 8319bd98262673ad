/*
 * String constants that name the request modes for token and device handling.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.App
{
    public class Modus
    {
        public const String MODE_RECEIVE_NEW_TOKEN = "RECEIVE_NEW_TOKEN";
        public const String MODE_DELETE_TOKEN = "DELETE_TOKEN";
        public const String MODE_CONFIRM_TOKEN = "CONFIRM_TOKEN";
        /// <summary>
        /// The last three values repeat the full constant name including the MODE_ prefix, but the
        /// first three do not, so compare against the constants, not hand-written text.
        /// </summary>
        public const String MODE_GET_LIST_OF_DEVICES_FOR_APOIK = "MODE_GET_LIST_OF_DEVICES_FOR_APOIK";
        public const String MODE_GET_LIST_OF_DEVICES_FOR_LIST_OF_APOIKS = "MODE_GET_LIST_OF_DEVICES_FOR_LIST_OF_APOIKS";
        public const String MODE_RENAME_DEVICE_ID = "MODE_RENAME_DEVICE_ID";
    }
}
