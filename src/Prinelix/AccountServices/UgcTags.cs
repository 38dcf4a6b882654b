/*
 * Holds the tag strings that ModFolderContentProvider attaches to each loaded mod folder.
 */
namespace Prinelix.AccountServices
{
    public static class UgcTags
    {
        public static string LOCALIZATION = "Localization";
        public static string MAPS = "Maps";
    }
}
