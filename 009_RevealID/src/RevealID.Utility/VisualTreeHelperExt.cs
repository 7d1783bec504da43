/*
 * Extension that climbs the WPF visual tree to the nearest ancestor of type T, or returns null at
 * the root.
 */
using System.Windows;
using System.Windows.Media;

namespace RevealID.Utility
{
    public static class VisualTreeHelperExt
    {
        public static T FindAncestor<T>(this DependencyObject dependencyObject)
            where T : class
        {
            DependencyObject target = dependencyObject;
            do
            {
                // The parent is taken before the type test, so the starting object never matches
                // itself.
                target = VisualTreeHelper.GetParent(target);
            }
            while (target != null && !(target is T));
            return target as T;
        }
    }
}
