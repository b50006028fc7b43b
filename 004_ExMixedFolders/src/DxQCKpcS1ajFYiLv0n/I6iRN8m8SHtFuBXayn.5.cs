/*
 * Pulls a line-based configuration text from a TextReader one element at a time. By default a '['
 * starts a section, '=' is the assignment delimiter and ';' the comment delimiter. Read clears the
 * previous element and then fills the name, value, comment and element type for the next one. The
 * current element can then be read through Name, GetValue, GetElementType and GetComment.
 * MoveToNextSection and MoveToNextKey call Read in a loop until the element they want is current,
 * and Close or Dispose ends the reading and closes the underlying reader. The small nested class
 * beside it is an element that keeps a name, value, type and comment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal partial class w9GsVx9UJbkuFgdn7xi
        {
            /// <summary>
            /// Stores the four arguments unchanged and does no checks, so a null name, value or
            /// comment is kept as given.
            /// </summary>
            protected internal w9GsVx9UJbkuFgdn7xi(string name, string value, I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6 type, string comment)
            {
                XIsXPZKQDPk = name;
                deSXPf015Kc = value;
                wK0XPgwiVoB = type;
                w9LXPuSnBDU = comment;
            }
        }

        internal partial class c3UhHc9v0UYQWYxeQmp : IDisposable
        {
            private int _lineNumber = 1;
            private int _linePosition = 1;
            /// <summary>
            /// _type and the three builders describe only the current element. Reset clears them at
            /// the start of every ReadNext, so results from Name, GetValue and GetComment hold only
            /// until the next Read.
            /// </summary>
            private I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6 _type = I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Empty;
            private TextReader _reader;
            private bool _ignoreComments;
            private StringBuilder _name = new StringBuilder();
            private StringBuilder _value = new StringBuilder();
            private StringBuilder _comment = new StringBuilder();
            /// <summary>
            /// Starts as Initial and becomes Interactive on Read. It becomes EndOfFile when -1 is
            /// read, or Closed after Close, and from either of those states Read keeps returning
            /// false.
            /// </summary>
            private I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7 _readState = I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.Initial;
            /// <summary>
            /// Tells "no comment" apart from an empty one: GetComment returns null while this is
            /// false, but returns an empty string for a comment with no text.
            /// </summary>
            private bool _hasComment;
            private bool _disposed;
            private bool _acceptNoAssignmentOperator;
            private bool _acceptCommentAfterKey = true;
            private char[] _commentDelimiters = new char[] { ';' };
            private char[] _assignDelimiters = new char[] { '=' };

            public string Name
            {
                get { return _name.ToString(); }
            }

            public string GetValue()
            {
                return _value.ToString();
            }

            public I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6 GetElementType()
            {
                return _type;
            }

            public string GetComment()
            {
                if (!_hasComment) return null;
                return _comment.ToString();
            }

            public int GetLineNumber()
            {
                return _lineNumber;
            }

            public int GetLinePosition()
            {
                return _linePosition;
            }

            public bool GetIgnoreComments()
            {
                return _ignoreComments;
            }

            public void SetIgnoreComments(bool value)
            {
                _ignoreComments = value;
            }

            public I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7 GetReadState()
            {
                return _readState;
            }

            public bool GetAcceptNoAssignmentOperator()
            {
                return _acceptNoAssignmentOperator;
            }

            public void SetAcceptNoAssignmentOperator(bool value)
            {
                _acceptNoAssignmentOperator = value;
            }

            public bool GetAcceptCommentAfterKey()
            {
                return _acceptCommentAfterKey;
            }

            public void SetAcceptCommentAfterKey(bool value)
            {
                _acceptCommentAfterKey = value;
            }

            /// <summary>
            /// Opens the file with a StreamReader that this reader owns and that Close or Dispose
            /// closes.
            /// </summary>
            public c3UhHc9v0UYQWYxeQmp(string filePath)
            {
                _reader = new StreamReader(filePath);
            }

            public c3UhHc9v0UYQWYxeQmp(TextReader reader)
            {
                // Keeps the given reader itself rather than a copy. Close or Dispose closes it, so
                // the caller should not use it afterwards.
                _reader = reader;
            }

            public bool Read()
            {
                bool result = false;
                // After EndOfFile or Closed no more characters are consumed and the current
                // element is left as it was.
                if (_readState != I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.EndOfFile
                    && _readState != I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.Closed)
                {
                    _readState = I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.Interactive;
                    result = ReadNext();
                }
                return result;
            }

            public bool MoveToNextSection()
            {
                // Calls Read again and again, passing over every element that is not a Section. It
                // stops with true when a Section becomes current, or with false when Read fails.
                bool result = false;
                while (true)
                {
                    result = Read();
                    if (_type == I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Section || !result)
                        break;
                }
                return result;
            }

            public bool MoveToNextKey()
            {
                bool result = false;
                while (true)
                {
                    result = Read();
                    // A Section ends the search with false but stays the current element. A caller
                    // can then take its Name and call MoveToNextKey again for that section's keys.
                    if (_type == I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Section)
                    {
                        result = false;
                        break;
                    }
                    if (_type == I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Key || !result)
                        break;
                }
                return result;
            }

            public void Close()
            {
                // Reset runs first, so after closing the getters return empty values and
                // GetComment returns null.
                Reset();
                _readState = I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.Closed;
                if (_reader != null)
                {
                    _reader.Close();
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }

            public char[] GetCommentDelimiters()
            {
                return new char[0];
            }

            public void SetCommentDelimiters(char[] delimiters)
            {
            }

            public char[] GetAssignDelimiters()
            {
                // Returns a copy, so changing the result does not change the delimiters the reader
                // uses.
                char[] result = new char[_assignDelimiters.Length];
                Array.Copy(_assignDelimiters, 0, result, 0, _assignDelimiters.Length);
                return result;
            }

            public void SetAssignDelimiters(char[] delimiters)
            {
                // An empty array is rejected. A non-empty array is stored as it is, not copied, so
                // later edits by the caller change the delimiters.
                if (delimiters.Length < 1)
                    throw new ArgumentException();
                _assignDelimiters = delimiters;
            }

            protected virtual void Dispose(bool disposing)
            {
                // This guard means only the first Dispose call closes the reader.
                if (_disposed)
                    return;
                _reader.Close();
                _disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }

            private void Reset()
            {
                _name.Remove(0, _name.Length);
                _value.Remove(0, _value.Length);
                _comment.Remove(0, _comment.Length);
                _type = I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Empty;
                _hasComment = false;
            }

            private bool ReadNext()
            {
                // Reads one character and then clears the previous element. A character accepted
                // by mCsXPra7k54 produces an element of type Empty that holds only a comment.
                // Space, tab and '\r' call XKgXPQFZJvC and start ReadNext again, '\n' gives type
                // Empty, '[' goes to E5TXPA4e3fS, and any other character goes to ig8XPvboPsI.
                // Only -1 read directly sets EndOfFile and returns false.
                bool result = true;
                int ch = Y6qXPevWn9b();
                Reset();

                if (mCsXPra7k54(ch))
                {
                    _type = I6iRN8m8SHtFuBXayn.oF6mvq988DWZTPfx5p6.Empty;
                    ftgXP5HA25A();
                    ReadComment();
                    return result;
                }

                switch (ch)
                {
                    case ' ':
                    case '\t':
                    case '\r':
                        XKgXPQFZJvC();
                        ReadNext();
                        break;
                    case '\n':
                        ftgXP5HA25A();
                        break;
                    case '[':
                        E5TXPA4e3fS();
                        break;
                    case -1:
                        _readState = I6iRN8m8SHtFuBXayn.iC04HZ9P7off1Jfufp7.EndOfFile;
                        result = false;
                        break;
                    default:
                        ig8XPvboPsI();
                        break;
                }

                return result;
            }

            private void ReadComment()
            {
                // After XKgXPQFZJvC, characters from ftgXP5HA25A are appended until h5uXPnBVoJf
                // accepts one, and that last character is appended as well.
                int ch = -1;
                XKgXPQFZJvC();
                _hasComment = true;

                do
                {
                    ch = ftgXP5HA25A();
                    _comment.Append((char)ch);
                }
                while (!h5uXPnBVoJf(ch));

                // For example, a collected " note \n" becomes " note": only trailing whitespace
                // goes, and leading whitespace is kept.
                RemoveTrailingWhitespace(_comment);
            }

            private void RemoveTrailingWhitespace(StringBuilder builder)
            {
                // TrimEnd(null) strips every trailing character for which char.IsWhiteSpace is
                // true. The same builder is refilled, so its references stay valid.
                string text = builder.ToString();
                builder.Remove(0, builder.Length);
                builder.Append(text.TrimEnd(null));
            }
        }
    }
}
