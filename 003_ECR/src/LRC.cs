/*
 * Computes a one-character XOR check value over a string or character array.
 */
using System;

namespace ECR
{
    class LRC
    {
        public static char calculate(String input) {
            return calculate(input.ToCharArray());
        }

        /**
         *
         * @param input The input data
         *
         * @return The calculated LRC.
         */
        public static char calculate(char[] input) {
            // The seed is input[0], and the loop also starts at index 0, so the first character
            // cancels itself: for {0x02, 'A', 'B'} the result is 'A' ^ 'B' = 0x03. An empty array
            // throws.
            char res = input[0];
            for (int i = 0; i < input.Length; i++) {
                res ^= input[i];
            }
            return res;
        }
    }
}
