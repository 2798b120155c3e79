/*
 * Exception for an oil slot that is in use. OilDescription and OilIndex are set after
 * construction, because neither constructor fills them.
 */
using System;


namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    public class OilParameterAlreadyInUseException : Exception
    {
        public OilParameterAlreadyInUseException() : base()
        {

        }
        public OilParameterAlreadyInUseException(string error) : base(error)
        {

        }

        public string OilDescription { get; set; }
        public int OilIndex { get; set; }
    }
}
