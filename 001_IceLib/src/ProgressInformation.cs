/*
 * Holds one immutable progress snapshot: a text plus a position out of a maximum. The values are
 * stored exactly as given, with no range checks.
 */
namespace Ice.Lib
{
    public class ProgressInformation
    {
        private readonly int _maximum;
        private readonly int _position;
        private readonly string _text;

        public ProgressInformation(string text, int position, int maximum)
        {
            _text = text;
            _position = position;
            _maximum = maximum;
        }

        public int Maximum
        {
            get { return _maximum; }
        }

        public int Position
        {
            get { return _position; }
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
