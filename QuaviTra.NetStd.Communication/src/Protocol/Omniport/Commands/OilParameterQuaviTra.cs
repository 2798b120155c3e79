/*
 * Oil parameter of type 0 ("E plus E") that uses only A and B, scaled by 10 and 100 between device
 * integers and user values.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class OilParameterQuaviTra : OilParameter
{
    #region [Private Consts] 

    private const double FactorA = 10;
    private const double FactorB = 100;
    private const double FactorC = 100;
    private const double FactorD = 10;

    #endregion


    #region [public Modifiers]

    /// <summary>
    /// C and D always read 0 and ignore writes, so the set payload sends 0 for both.
    /// </summary>
    public override double C
    {
        get => 0; set { }
    }
    public override double D
    {
        get => 0; set { }
    }

    /// <summary>
    /// Narrower ranges replace the defaults for A and B; C and D keep the base range.
    /// </summary>
    public override (double min, double max) RangeA => (-1999, 100);
    public override (double min, double max) RangeB => (0, 20);

    #endregion

    #region [Internal Properties]

    internal static string TypeString => "E plus E";
    internal override int Type => 0; // E plus e

    #endregion

    #region [Internal Methods]

    internal static OilParameterQuaviTra Create(string description, double a, double b)
    {
        // A raw A of -125 becomes -12.5, and a raw B of 350 becomes 3.5.
        return new OilParameterQuaviTra { Description = description, A = a / FactorA, B = b / FactorB };
    }

    /// <summary>
    /// A = -12.25 gives -122.5, which rounds away from zero to -123.
    /// </summary>
    internal override SetOilParameterDto GetPayloadForSetCommand()
    {
        return new SetOilParameterDto
        {
            Type = Type,
            Name = StringHelper.Truncate(Description, 16, true),
            A = (int)Math.Round(A * FactorA, MidpointRounding.AwayFromZero),
            B = (int)Math.Round(B * FactorB, MidpointRounding.AwayFromZero),
            C = (int)Math.Round(C * FactorC, MidpointRounding.AwayFromZero),
            D = (int)Math.Round(D * FactorD, MidpointRounding.AwayFromZero),
        };
    }
    #endregion
}
