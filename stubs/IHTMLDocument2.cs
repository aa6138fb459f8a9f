// Stand-in for mshtml.IHTMLDocument2, from the MSHTML interop assembly, which no package
// registry serves. It holds only the two members that HtmlEditor calls; the browser stand-in
// (HtmlDocument in WebBrowser.cs) implements it.
namespace mshtml
{
    /// <summary>
    /// The command queries of an editable HTML document.
    /// </summary>
    public interface IHTMLDocument2
    {
        /// <summary>
        /// Gets the current value of a command, such as "FontName", "FontSize" or "ForeColor".
        /// </summary>
        object queryCommandValue(string cmdID);

        /// <summary>
        /// Gets whether a command, such as "Bold" or "JustifyLeft", is in force.
        /// </summary>
        bool queryCommandState(string cmdID);
    }
}
