/*
 * Links a Material tab layout to a ViewPager2 through a tab layout mediator, setting each tab's
 * text and optional icon from an array indexed by page position. Both array overloads build a
 * configuration strategy and pass it to the general overload, which attaches the mediator and
 * returns a disposable that detaches it.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using AndroidX.ViewPager2.Widget;

    using Google.Android.Material.Tabs;

    using System;
    using System.Linq;
    using System.Reactive.Disposables;

    public static class TabLayoutExtensions
    {
        public static IDisposable SetupWithViewPager(this TabLayout self, ViewPager2 viewPager, string[] titles, bool autoRefresh = true)
        {
            // Each title becomes a tab item with icon 0, so tabs from this overload show text
            // only.
            return self.SetupWithViewPager(
                viewPager, 
                autoRefresh, 
                new TabConfigurationStrategy(titles.Select(t => new TabItemInfo(t, 0)).ToArray()));
        }

        public static IDisposable SetupWithViewPager(this TabLayout self, ViewPager2 viewPager, TabItemInfo[] tabItemInfos, bool autoRefresh = true)
        {
            return self.SetupWithViewPager(
                viewPager,
                autoRefresh,
                new TabConfigurationStrategy(tabItemInfos));
        }


        public static IDisposable SetupWithViewPager(this TabLayout self, ViewPager2 viewPager, bool autoRefresh, TabLayoutMediator.ITabConfigurationStrategy tabConfigurationStrategy)
        {
            var result = new TabLayoutMediator(self, viewPager, autoRefresh, tabConfigurationStrategy);

            result.Attach();

            // Disposing the result detaches the mediator and unlinks the tabs from the pager.
            return Disposable.Create(
                result,
                t => t.Detach());
        }

        class TabConfigurationStrategy : Java.Lang.Object, TabLayoutMediator.ITabConfigurationStrategy
        {
            private readonly TabItemInfo[] _tabItems;
            public TabConfigurationStrategy(TabItemInfo[] tabItems)
            {
                _tabItems = tabItems;
            }

            public void OnConfigureTab(TabLayout.Tab tab, int position)
            {
                // The position indexes the array directly, so the array needs at least as many
                // entries as the adapter has pages, or this throws.
                TabItemInfo info = _tabItems[position];
                tab.SetText(info.Name);

                if (info.Icon != 0)
                {
                    tab.SetIcon(info.Icon);
                }
                else
                {
                    // Sets the icon to null explicitly when the item has none, rather than leaving
                    // whatever icon the tab held.
                    tab.SetIcon(null);
                }
            }
        }
    }
}
