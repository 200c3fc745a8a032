// Plain stand-in for Media Center's UI image: it holds the address the host would load.
namespace Microsoft.MediaCenter.UI
{
    public class Image
    {
        private readonly string _source;

        public Image(string source)
        {
            _source = source;
        }

        public string Source
        {
            get { return _source; }
        }
    }
}
