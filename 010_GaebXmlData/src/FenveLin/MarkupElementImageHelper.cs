/*
 * Collects image-derived strings from a tree of MarkupElement nodes in pre-order: a node that is
 * an ImageMarkupElement contributes its own value first, then its qualifying children are walked
 * recursively and their lists are appended. All four methods share this shape and differ only in
 * which ImageMarkupElement member produces each string and which arguments are passed down.
 * Children are descended into only when the current node has ContainsImage set, so the caller's
 * root must carry that flag for anything below it to be found. A null return means nothing was
 * collected, but an ImageMarkupElement whose own call returns null still yields an empty, non-null
 * list.
 */
using System.Collections.Generic;


namespace FenveLin
{
    public static class MarkupElementImageHelper
    {
        /// <summary>
        /// The suffix is passed by ref through the whole recursion, so any change GetImage makes to
        /// it is seen by the next image found, in document order: the node itself, then each child
        /// subtree in turn before the next sibling.
        /// </summary>
        public static List<string> GetImages(this MarkupElement myThis, string path, string prefix, ref int suffix)
        {
            List<string> results = null;

            ImageMarkupElement imageMarkupElement = myThis as ImageMarkupElement;
            if (imageMarkupElement != null)
            {
                results = new List<string>();
                string path2 = imageMarkupElement.GetImage(path, prefix, ref suffix);
                if (path2 != null)
                {
                    results.Add(path2);
                }
            }

            // A non-image node without ContainsImage stops here and returns null, whatever its
            // children hold.
            if (myThis.ContainsImage && myThis.Children != null && myThis.Children.Count > 0)
            {
                foreach (MarkupElement element in myThis.Children)
                {
                    // A child that is an image itself is visited even when its ContainsImage is
                    // false, so a leaf image is still found; that child's own children are then
                    // skipped by the check above.
                    if (element is ImageMarkupElement || element.ContainsImage)
                    {
                        List<string> results2 = element.GetImages(path, prefix, ref suffix);
                        if (results2 != null && results2.Count > 0)
                        {
                            // The list is created lazily, so a non-image node whose subtree yields
                            // nothing returns null rather than an empty list, and a nested image
                            // that returned an empty list adds nothing here.
                            if (results == null)
                            {
                                results = new List<string>();
                            }
                            results.AddRange(results2);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Same walk without a prefix or suffix counter; each image's string comes from
        /// GetImage(path) alone.
        /// </summary>
        public static List<string> GetImages(this MarkupElement myThis, string path)
        {
            List<string> results = null;

            ImageMarkupElement imageMarkupElement = myThis as ImageMarkupElement;
            if (imageMarkupElement != null)
            {
                results = new List<string>();
                string path2 = imageMarkupElement.GetImage(path);
                if (path2 != null)
                {
                    results.Add(path2);
                }
            }

            if (myThis.ContainsImage && myThis.Children != null && myThis.Children.Count > 0)
            {
                foreach (MarkupElement element in myThis.Children)
                {
                    if (element is ImageMarkupElement || element.ContainsImage)
                    {
                        List<string> results2 = element.GetImages(path);
                        if (results2 != null && results2.Count > 0)
                        {
                            if (results == null)
                            {
                                results = new List<string>();
                            }
                            results.AddRange(results2);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Same walk, collecting GetImageAsString for each image node; no path is needed.
        /// </summary>
        public static List<string> GetImagesAsString(this MarkupElement myThis)
        {
            List<string> results = null;

            ImageMarkupElement imageMarkupElement = myThis as ImageMarkupElement;
            if (imageMarkupElement != null)
            {
                results = new List<string>();
                string res = imageMarkupElement.GetImageAsString();
                if (res != null)
                {
                    results.Add(res);
                }
            }

            if (myThis.ContainsImage && myThis.Children != null && myThis.Children.Count > 0)
            {
                foreach (MarkupElement element in myThis.Children)
                {
                    if (element is ImageMarkupElement || element.ContainsImage)
                    {
                        List<string> results2 = element.GetImagesAsString();
                        if (results2 != null && results2.Count > 0)
                        {
                            if (results == null)
                            {
                                results = new List<string>();
                            }
                            results.AddRange(results2);
                        }
                    }
                }
            }

            return results;
        }
        
        /// <summary>
        /// Same walk as the first overload but calls GiveImageName, threading the shared ref suffix
        /// through every image in pre-order.
        /// </summary>
        public static List<string> GiveImageNames(this MarkupElement myThis, string prefix, ref int suffix)
        {
            List<string> results = null;

            ImageMarkupElement imageMarkupElement = myThis as ImageMarkupElement;
            if (imageMarkupElement != null)
            {
                results = new List<string>();
                string path2 = imageMarkupElement.GiveImageName(prefix, ref suffix);
                if (path2 != null)
                {
                    results.Add(path2);
                }
            }

            if (myThis.ContainsImage && myThis.Children != null && myThis.Children.Count > 0)
            {
                foreach (MarkupElement element in myThis.Children)
                {
                    if (element is ImageMarkupElement || element.ContainsImage)
                    {
                        List<string> results2 = element.GiveImageNames(prefix, ref suffix);
                        if (results2 != null && results2.Count > 0)
                        {
                            if (results == null)
                            {
                                results = new List<string>();
                            }
                            results.AddRange(results2);
                        }
                    }
                }
            }

            return results;
        }
    }
}
