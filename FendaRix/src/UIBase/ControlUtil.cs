/*
 * Helpers that walk the WPF visual tree. They search upward for a typed ancestor (optionally by
 * name), upward through templated parents, or downward for the first or all matching descendants.
 * ScrollToCenterOfView uses FindChild to reach the ScrollViewer inside a ListBox template, then
 * sets its offset. Rebind works on a ComboBox alone and only resets its view and selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ACME.UIBase
{
    public static class ControlUtil
    {

        /// <summary>
        /// Climbs one visual parent per call and recurses until a T passes the name test, or
        /// returns null at the root. A T whose Name differs is passed over, and the search goes on
        /// above it.
        /// </summary>
        public static T FindParent<T>( this DependencyObject child, string parentName = null ) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent( child );

            if ( parentObject == null ) return null;

            T parent = parentObject as T;

            if ( parent != null && ( string.IsNullOrEmpty( parentName ) || parentName == ( parent as FrameworkElement ).Name ) ) return parent;
            else
            {
                return FindParent<T>(parentObject, parentName );
            }
        }


        /// <summary>
        /// Takes TemplatedParent first, so from inside a control template it jumps to the templated
        /// control, and otherwise it falls back to the visual parent. It returns null at the root
        /// or at the first parent that is not a FrameworkElement.
        /// </summary>
        public static T FindTemplateParent<T>( FrameworkElement child ) where T : FrameworkElement
        {
            DependencyObject parentObject = child.TemplatedParent;

            if (parentObject == null)
            {
                parentObject = VisualTreeHelper.GetParent(child);
            }

            if ( parentObject == null ) return null;

            FrameworkElement parentFE = parentObject as FrameworkElement;

            if ( parentFE == null ) return null;

            if ( parentFE is T ) return ( T ) parentFE;
            else return FindTemplateParent<T>( parentFE );
        }


        //在parent目标下面，向子对象下遍历寻找符合条件的第一个对象
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            // Searches depth-first in child order: a non-T child's subtree is searched fully
            // before its later siblings. A T child is never descended into, so a named search
            // skips a T with another name together with everything under it.
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount( parent );

            for ( int i = 0 ; i < childrenCount ; i++ )
            {
                DependencyObject child = VisualTreeHelper.GetChild( parent, i );

                T childType = child as T;
                if ( childType == null )
                {
                    //如果没有继续向下寻找，找到了跳出循环

                    foundChild = FindChild<T>( child, childName );

                    if ( foundChild != null )
                    {
                        break;
                    }
                }
                else if ( !string.IsNullOrEmpty( childName ) )
                {
                    //如果有名字，有这个名字并且类型匹配，找到，存储变量，跳出
                    var frameworkElement = child as FrameworkElement;

                    if ( frameworkElement != null && frameworkElement.Name == childName )
                    {
                        foundChild = ( T ) child;
                        break;
                    }
                }
                else
                {
                    //没有名字，类型匹配，找到，存储变量，跳出
                    foundChild = ( T ) child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// find in parent Visual Tree, all children whose type is T, and named current name
        /// </summary>
        /// <typeparam name="T">the type of children</typeparam>
        /// <param name="parent">the parent whose children being found</param>
        /// <param name="childName">the children's name who being found</param>
        /// <returns>a list, object of which are T</returns>
        public static List<T> FindChildren<T>( DependencyObject parent, string childName = null ) where T : DependencyObject
        {
            // IsSubclassOf is false for the type itself, so a T of exactly FrameworkElement also
            // drops the name and returns every FrameworkElement found.
            var tt = typeof( T );
            if ( !tt.IsSubclassOf( typeof( FrameworkElement ) ) ) childName = null;     //framework不考虑名字，否则如果他没被渲染出来，可能就查询不到

            var result = new List<T>();

            if (parent != null)
            {
                // A child of type T is added if its name matches but is not searched further. Any
                // other child is searched recursively, so results come in depth-first order and T
                // elements nested under a matched T are left out.
                for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( parent ); i++ )
                {
                    DependencyObject child = VisualTreeHelper.GetChild( parent, i );

                    T childType = child as T;
                    if ( childType != null )
                    {
                        if ( !string.IsNullOrEmpty( childName ) )
                        {
                            var frameworkElement = child as FrameworkElement;

                            if ( frameworkElement?.Name == childName )
                            {
                                result.Add( childType );
                            }
                        }
                        else result.Add( childType );
                    }
                    else
                    {
                        result.AddRange( FindChildren<T>( child, childName ) );
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// Scrolls the list so that the item sits in the middle of the view. The lists scroll by
        /// item (a ListBox's default), along the axis their panel lays the items out on.
        /// </summary>
        public static void ScrollToCenterOfView(this ListBox lb, object item)
        {
            // ScrollIntoView and UpdateLayout run first so the item is realized and the
            // ScrollViewer's viewport and scrollable sizes are current before they are read.
            lb.ScrollIntoView(item);
            lb.UpdateLayout();
            var sv = FindChild<ScrollViewer>(lb, null);
            // With no ScrollViewer in the template, the item is only scrolled into view.
            if (sv == null) return;
            var idx = lb.Items.IndexOf(item);
            // Offsets count items here, and the horizontal axis is used when it can scroll.
            // Example: item 10 with a 5-item viewport gives offset 10 - (5 - 1) / 2 = 8, showing
            // items 8 to 12 with 10 in the middle.
            if (sv.ScrollableWidth > 0)
                sv.ScrollToHorizontalOffset(idx - (sv.ViewportWidth - 1) / 2);
            else
                sv.ScrollToVerticalOffset(idx - (sv.ViewportHeight - 1) / 2);
        }

        /// <summary>
        /// 当items源的内容较复杂时，SelectedIndex重刷新ComboBox选中会失败，如果需要走个下面的过程
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="items"></param>
        public static void Rebind(this ComboBox cb, IEnumerable items = null)
        {
            // The item view is refreshed, then SelectedIndex is set to -1 and back to force the
            // selection to apply again, e.g. 3, -1, 3. With no selection (-1), only the refresh
            // happens.
            cb.Items.Refresh();

            var idx = cb.SelectedIndex;
            if (idx != -1)
            {
                cb.SelectedIndex = -1;
                cb.SelectedIndex = idx;
            }
        }

    }
}
