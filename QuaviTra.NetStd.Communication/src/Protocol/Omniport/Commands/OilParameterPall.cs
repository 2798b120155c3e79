/*
 * Pall-type oil whose A and C are used as sent, and whose B and D are scaled by 1000 between
 * device integers and user values.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class OilParameterPall : OilParameter
{
    #region [Private Consts] 

    private const double FactorA = 1;
    private const double FactorB = 1000;
    private const double FactorC = 1;
    private const double FactorD = 1000;

    #endregion

    #region [Internal Properties]

    internal static string TypeString => "PALL";
    internal override int Type => 1; // Pall

    /// <summary>
    /// Raw values 1, 1000, 1, 1000 decode to 1, 1, 1, 1. That marks the default oil and yields
    /// "Undefined oil" while no name is set.
    /// </summary>
    protected override bool IsDefaultOil => A == 1 && B == 1 && C == 1 && D == 1;

    protected override string DefaultDescription => "Undefined oil";

    #endregion

    #region [Internal Methods]

    internal static OilParameterPall Create(string description, double a, double b, double c, double d)
    {
        return new OilParameterPall
        {
            Description = description,
            A = a / FactorA,
            B = b / FactorB,
            C = c / FactorC,
            D = d / FactorD
        };
    }

    /// <summary>
    /// Scales back and rounds halves away from zero: C = 2.5 sends 3, and C = -2.5 sends -3.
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
