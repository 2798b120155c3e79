/*
 * Internal contract for items to be told when the language changes.
 */
namespace QuaviTra.NetStd.Devices
{
    internal interface ILocalizationItem
    {
        void LanguageChanged();
    }
}
