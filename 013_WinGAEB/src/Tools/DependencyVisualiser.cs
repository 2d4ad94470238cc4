/*
 * Walks a WPF visual tree recursively and records it as a tree of DependencyObjectInfo nodes.
 * While walking, it can collect every descendant whose runtime type equals a given type, or
 * optionally derives from it, into CollectedObjects. The overloads that take a type set the filter
 * and clear the collected list before the walk. The root object passed in is never tested or
 * collected; only its descendants are.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WinGAEB.Tools
{
    public class DependencyObjectInfo
    {
        public DependencyObject MyObject { get; set; }
        public List<DependencyObjectInfo> Children { get; set; } = new List<DependencyObjectInfo>();
    }

    public class DependencyObjectInvestigator
    {
        private List<DependencyObjectInfo> _objects;
        private Type _collectType;
        private bool _findSubClasses;

        private List<DependencyObject> _collectedObjects = new List<DependencyObject>();
        public List<DependencyObject> CollectedObjects => _collectedObjects;

        /// <summary>
        /// Keeps whatever filter and collected list earlier calls left, so after a typed call this
        /// overload adds matches to the existing list with the same filter.
        /// </summary>
        public void Investigate(DependencyObject dependencyObject)
        {
            _objects = _Investigate(dependencyObject);
        }

        public void Investigate(DependencyObject dependencyObject, Type collectType)
        {
            _collectType = collectType;
            _findSubClasses = false;
            _collectedObjects.Clear();
            Investigate(dependencyObject);
        }

        /// <summary>
        /// With findSubClasses true, a child whose type derives from collectType is also collected.
        /// Example: a filter of Control would then also pick up a Button.
        /// </summary>
        public void Investigate(DependencyObject dependencyObject, Type collectType, bool findSubClasses)
        {
            _collectType = collectType;
            _findSubClasses = findSubClasses;
            _collectedObjects.Clear();
            Investigate(dependencyObject);
        }

        /// <summary>
        /// Depth-first: each child is tested against the filter before its own children are
        /// visited, so CollectedObjects lists matches in pre-order.
        /// </summary>
        private List<DependencyObjectInfo> _Investigate(DependencyObject obj)
        {
            var retList = new List<DependencyObjectInfo>();

            var children = VisualTreeHelper.GetChildrenCount(obj);

            for (var i = 0; i < children; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child != null)
                {
                    if (_collectType != null)
                    {
                        if (child.GetType() == _collectType)
                        {
                            _collectedObjects.Add(child);
                        }
                        else
                        {
                            // Exact type matches are handled above, so this branch only adds
                            // strict subclasses.
                            if (_findSubClasses && child.GetType().IsSubclassOf(_collectType))
                            {
                                _collectedObjects.Add(child);
                            }
                        }
                    }
                    var childInfo = new DependencyObjectInfo { MyObject = child, Children = _Investigate(child) };

                    retList.Add(childInfo);
                }
            }

            return retList;
        }

    }
}
