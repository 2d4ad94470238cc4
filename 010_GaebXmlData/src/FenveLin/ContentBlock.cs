namespace FenveLin
{
    /// <summary>
    /// A block of the list view: the header (Markup) or footer (FooterMarkup) of one tree node,
    /// which is its DataParent. Only one block of a tree is highlighted at a time; the root keeps
    /// it as CurrentlyHighlighted, so the tree view can bring the node into view.
    /// </summary>
    public class ContentBlock : DataClass
    {
        private bool _highlighted;

        public ContentBlock(DataClass owner)
        {
            DataParent = owner;
        }

        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                if (_highlighted != value)
                {
                    _highlighted = value;
                    DataClass root = GetRoot();
                    if (value)
                    {
                        ContentBlock previous = root.CurrentlyHighlighted;
                        if (previous != null && previous != this)
                        {
                            previous.Highlighted = false;
                        }
                    }
                    NotifyPropertyChanged("Highlighted");
                    if (value)
                    {
                        root.CurrentlyHighlighted = this;
                    }
                }
            }
        }
    }
}
