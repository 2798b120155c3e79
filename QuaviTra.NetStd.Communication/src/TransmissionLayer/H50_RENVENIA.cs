/*
 * Emulates the HTS801 model and changes only its reported model text.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class H50_RENVENIA : HTS801
{
    public override string ModelText => "H50_RENVENIA";
}
