/*
 * Holds a tab's title and icon resource id; an icon of 0 means the tab shows no icon.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    public class TabItemInfo
    {
        public TabItemInfo(string name, int icon)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; }

        public int Icon { get; }
    }
}
