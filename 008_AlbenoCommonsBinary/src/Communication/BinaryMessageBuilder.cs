/*
 * Splits a byte stream into messages at registered delimiters. AddDelimiter must be called at
 * least once before Append. Each Append adds the bytes to a buffer and scans the whole buffer for
 * every delimiter. It records the offset just past each match. It then raises MessageReceived once
 * per recorded offset, in ascending order. The buffer and the recorded offsets are shared across
 * calls, so bytes after the last delimiter wait for a later Append. MessageReceived handlers run
 * synchronously on the thread that called Append.
 */
namespace Albeno.Commons.Communication
{
    using System.Collections.Generic;
    using Albeno.Commons.Binary;

    public class BinaryMessageBuilder : IBinaryMessageBuilder
    {
        private const int NOT_FOUND_POSITION = -1;

        private readonly List<byte> received;
        private readonly List<byte[]> delimiters;
        /// <summary>
        /// Maps the offset just past a delimiter match to that delimiter. The keys stay sorted, so
        /// messages come out in stream order, and a second match ending at the same offset
        /// overwrites the first instead of adding another message.
        /// </summary>
        private readonly SortedDictionary<int, byte[]> receivedDelimiterPositions;

        public BinaryMessageBuilder()
        {
            Logger.Log.Info("Instantiating BinaryMessageBuilder");
            this.receivedDelimiterPositions = new SortedDictionary<int, byte[]>();
            this.received = new List<byte>();
            this.delimiters = new List<byte[]>();
        }

        #region IBinaryMessageBuilder Members

        public void Append(byte[] bytes)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Appending bytes {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            // Checked before the empty-input test, so even an empty array throws while no
            // delimiter is registered.
            if (this.delimiters.Count == 0)
            {
                throw new System.InvalidOperationException("Cannot append bytes if there is no at least one delimiter.");
            }

            if (bytes.Length == 0)
            {
                return;
            }

            this.received.AddRange(bytes);

            var finder = new ByteArrayFinder();
            int index;
            foreach (var delimiter in this.delimiters)
            {
                index = finder.IndexOf(this.received.ToArray(), delimiter);
                while (index != NOT_FOUND_POSITION)
                {
                    if (delimiter.Length == 0)
                    {
                        // A zero-length delimiter is recorded once, at the match index plus the
                        // buffer length, and then scanning stops, because a step of zero length
                        // would never move the search forward.
                        this.receivedDelimiterPositions[index + this.received.Count] = delimiter;
                        index = NOT_FOUND_POSITION;
                        continue;
                    }

                    // The key is the end of the match, so every emitted message includes its
                    // delimiter. For example, with buffer 41 42 0D 0A 43 and delimiter 0D 0A, the
                    // match at index 2 is stored under key 4.
                    this.receivedDelimiterPositions[index + delimiter.Length] = delimiter;
                    index = finder.IndexOf(this.received.ToArray(), delimiter, index + delimiter.Length);
                }           
            }

            // The variable from carries over between keys, so each message runs from the previous
            // split end up to the current one. For the example above, the message is bytes 0 to 3,
            // and 43 stays buffered.
            int from = 0;
            List<byte> split = null;
            int removeTo = -1;
            foreach (var splitTo in this.receivedDelimiterPositions.Keys)
            {
                split = new List<byte>();
                for (; from < splitTo; from++)
                {
                    split.Add(this.received[from]);
                }

                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("OnMessageReceived: {0} bytes", splitTo);
                }

                OnMessageReceived(split.ToArray());

                removeTo = splitTo;
            }

            // The variable split is non-null only if at least one split happened. In that case the
            // consumed prefix up to the last split end is removed, and the offsets are cleared so
            // the next Append rescans the remaining buffer from its start.
            if (split != null)
            {
                this.received.RemoveRange(0, removeTo);
                this.receivedDelimiterPositions.Clear();
            }
        }

        public event MessageReceivedEventHandler MessageReceived;

        private void OnMessageReceived(byte[] bytes)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Invoking MessageReceived event with bytes {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            var handlers = this.MessageReceived;
            if (handlers != null)
            {
                handlers(bytes);
            }
        }

        public void AddDelimiter(byte[] bytes)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Adding delimiter {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            this.delimiters.Add(bytes);
        }

        #endregion
    }
}
