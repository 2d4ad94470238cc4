namespace FenveLin
{
    public class BidirectionalMarkupElement : MarkupElement
    {
    }
    public class ButtonMarkupElement : MarkupElement {}
    public class CheckboxMarkupElement : MarkupElement {}
    public class ListMarkupElement : MarkupElement {}
    public class ContentBlock {}
}
