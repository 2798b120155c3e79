/*
 * Builds the updateLocation command, either for one validated row and its text or as one of two
 * preset instances. The presets carry a fixed negative index and no payload.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
  using System;

  public class UpdateLocation : OmniportCommand<UpdateLocationResult>
  {
    #region "Constructors"

    /// <summary>
    /// Accepts rows 0 to 19 and content of at most 15 characters. Item and item.Content must both
    /// be non-null, since they are dereferenced in the checks.
    /// </summary>
    public UpdateLocation(LocationItemDto item)
    {
      if (item.Row < 0 || item.Row > 19)
      {
        throw new ArgumentOutOfRangeException(nameof(item), $"{nameof(item.Row)} out of allowed range (0-19): {item.Row}");
      }
      if (item.Content.Length > 15)
      {
        throw new ArgumentException("Content too long (max. 16)", nameof(item));
      }
      Index = item.Row;
      SendPayloadRaw = (item.Content.Length == 0) ? " " : item.Content; // Empty payload not allowed according to RESTApi
    }

    private UpdateLocation()
    {
    }

    #endregion "Constructors"

    #region "Properties"

    /// <summary>
    /// Index -1 lies outside the 0 to 19 row range, and no payload is set.
    /// </summary>
    public static UpdateLocation ReadAll
    {
      get
      {
        return new UpdateLocation { Index = -1 };
      }
    }

    public static UpdateLocation ClearSelections
    {
      get
      {
        return new UpdateLocation { Index = -255 };
      }
    }

    internal override string Command
    {
      get { return "updateLocation"; }
    }

    #endregion "Properties"
  }
}
