/*
 * Breaks text into pieces. TextSplitter cuts at every length characters regardless of content.
 * Wrap breaks at spaces, using GetNextLineIndex, so that no line is longer than width, and it cuts
 * hard when no space fits.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Formats
{
    class WordWrapper
    {
        /*
         *  TextSplitte
         *  String.Split za kraje tekstove koji nemamo razmak ili
         *  zelimo stringu odrede duzinu
        */

        public static string[] TextSplitter(string value, int length)
        {
            int remain = value.Length;

            // Ceiling division, e.g. a value of 25 characters with a length of 10 gives 34/10 = 3
            // pieces. Empty input gives zero pieces.
            int pieceCount = (remain + length - 1) / length;
            string[] pieces = new string[pieceCount];

            for (int i = 0; i < pieceCount; i++)
            {
                // remain goes 25, 15, 5, so Math.Min makes the last piece 5 characters long
                // instead of overrunning.
                pieces[i] = value.Substring(i * length, Math.Min(length, remain));
                remain -= length;
            }

            return pieces;
        }

        /*  Wrap
         *  Funkcija koja prima string kakvog zelimo da knjido bude u redici
         *  sa koliko karaktera zelimo da se podela izvrsi
        */
        public static IList<string> Wrap(string input, int width)
        {
            string line = input;
            List<string> list = new List<string>();
            while (line.Length > width)
            {
                int index = GetNextLineIndex(line, width);
                // Zero means no space lies within the first width characters, so the line is cut
                // at width.
                if (index <= 0)
                {
                    list.Add(line.Substring(0, width));
                    line = line.Substring(width);
                    continue;
                }
                // index points just past the chosen space, so index - 1 drops that space. For
                // example, "ab cd ef" with width 6 gives "ab cd" and then "ef".
                list.Add(line.Substring(0, index - 1));
                line = line.Substring(index);
            }
            list.Add(line);
            return list;
        }
        
        private static int GetNextLineIndex(string input, int width)
        {
            int startPosition = 0;            
            // IndexOf returns -1 when no space remains; -1 also satisfies the condition, so the
            // break inside ends the loop.
            while (input.IndexOf(' ', startPosition) <= width - 1)
            {
                int spaceIndex = input.IndexOf(' ', startPosition);
                if (spaceIndex < 0)
                    break;
                startPosition = spaceIndex;
                if (input.Length > startPosition + 1)
                    startPosition++;
            }
            return startPosition;
        }
    }
}
