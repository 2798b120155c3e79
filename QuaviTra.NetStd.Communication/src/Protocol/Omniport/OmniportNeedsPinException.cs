/*
 * Exception type for the Omniport protocol, created with or without a message, adding no members
 * of its own.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport
{
  using System;

  public class OmniportNeedsPinException : Exception
  {
    #region "Constructors"

    public OmniportNeedsPinException()
    {
    }

    public OmniportNeedsPinException(string error)
      : base(error)
    {
    }

    #endregion "Constructors"
  }
}
