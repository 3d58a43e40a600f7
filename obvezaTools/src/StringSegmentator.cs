/*
 * Splits a string into fixed-width, space-padded segments and hands them out one at a time. The
 * constructor builds every segment up front, GetNext advances a cursor and Reset rewinds it. The
 * Is* properties report the cursor position. After the last segment, and for a null or empty
 * source, callers get a line of segmentLength spaces.
 */
namespace obveza.Tools
{
    public sealed class StringSegmentator
    {
        private int _currentIndex = 0;
        private readonly string[] _segmentCollection;
        private readonly string _spacedLine;

        public bool IsFullyRead
        {
            get { return _currentIndex >= _segmentCollection.Length; }
        }

        public bool IsCurrentFirst
        {
            get { return _currentIndex == 0; }
        }

        /// <summary>
        /// True while the next GetNext will return the final segment, since _currentIndex points at
        /// the segment to hand out next.
        /// </summary>
        public bool IsCurrentLast
        {
            get { return _currentIndex == _segmentCollection.Length - 1; }
        }

        public StringSegmentator(string source, int segmentLength)
        {
            _spacedLine = new string(' ', segmentLength);
            
            if (string.IsNullOrEmpty(source))
            {
                _segmentCollection = new string[] { _spacedLine };
                return;
            }

            // Rounds up to a whole number of segments. Example: "abcdefg" with segmentLength 3
            // gives size 3 and the segments "abc", "def" and "g  ".
            var size = source.Length / segmentLength;
            if (size * segmentLength < source.Length) ++size;

            _segmentCollection = new string[size];
            
            var index = 0;
            var segmentIndex = 0;
            while (index < source.Length )
            {
                var hasNext = (index + segmentLength) < source.Length;
                _segmentCollection[segmentIndex] = 
                    hasNext 
                    ? source.Substring(index, segmentLength)
                    : source.Substring(index).PadRight(segmentLength);

                index += segmentLength;
                ++segmentIndex;
            }
        }

        public string GetNext()
        {
            if (!IsFullyRead)
                return _segmentCollection[_currentIndex++];

            return _spacedLine;
        }

        public void Reset()
        {
            _currentIndex = 0;
        }
    }
}
