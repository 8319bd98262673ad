using System;

namespace De.BradeFen.CommonLib.Objects.Exceptions
{
    /// <summary>
    /// Specific exception to find robotron Apotheken entry for IK
    /// </summary>
    public class ApothekenIKNotFoundException : System.ApplicationException
    {

        public ApothekenIKNotFoundException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public ApothekenIKNotFoundException(string msg, System.Exception ex) : base(msg, ex)
        {
        }

    }//end class

}//end namespace
