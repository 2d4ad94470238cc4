namespace GaebXmlX31Data
{
    /// <summary>
    /// Markup item of a DA31 item list. The item list reads items only, so none is merged.
    /// </summary>
    public class tgMarkupItemQD
    {
    }

    /// <summary>
    /// Performance description of a DA31 item list. The item list reads items only, so none is merged.
    /// </summary>
    public class tgPerfDescrQD
    {
    }
}
