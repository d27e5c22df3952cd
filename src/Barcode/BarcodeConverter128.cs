using System;

namespace galtaNo.Barcode
{
    /// <summary>
    /// Converts a string input to its respective barcode128 equivalent.
    /// </summary>
    public static class BarcodeConverter128
    {
        /// <summary>
        /// Converts the given source string to its barcode 128 equivalent.
        /// </summary>
        /// <param name="value">Source string.</param>
        /// <returns>Barcode 128 equivalent of source.</returns>
        public static string StringToBarcode(string value)
        {
            int i, j, checkSumValue, charValue;
            bool isCodeB = true;
            bool isValidInput = true;
            string output = string.Empty;

            // Empty input returns an empty string. Null input throws here.
            if (value.Length > 0)
            {
                // First, check that the input string
                // can safely be encoded to the barcode
                for (int charIndex = 0; charIndex < value.Length; charIndex++)
                {
                    charValue = Char.Parse(value.Substring(charIndex, 1));

                    // CharValue less than ASCII 32 or greater than 126 return
                    // an empty string to avoid encoding exceptions
                    if (charValue < 32 || charValue > 126)
                    {
                        // Any character outside printable ASCII 32-126 rejects the whole input,
                        // and the method returns an empty string.
                        isValidInput = false;
                        break;
                    }
                }

                if (isValidInput)
                {
                    // i is advanced inside the loop, by 2 for a digit pair and by 1 for a single
                    // character.
                    for (i = 0; i < value.Length; )
                    {
                        if (isCodeB)
                        {
                            // Check for minimum length of 4 digit running number
                            string numberChars = GetNextNumberSubstring(value, i);

                            // Enough numbers available for digit pairs?
                            if (numberChars.Length % 2 == 0 && !string.IsNullOrEmpty(numberChars) && numberChars.Length >= 4)
                            {
                                // At position 0 a start code is written instead of a switch code.
                                if (i == 0)
                                {
                                    // ASCII 205 = Code C start code
                                    output = ((char)205).ToString();
                                }
                                else
                                {
                                    // ASCII 199 = switch to Code C
                                    output += ((char)199).ToString();
                                }
                                isCodeB = false;
                            }
                            else if (i == 0)
                            {
                                // ASCII 204 = Code B start code = Default
                                output = ((char)204).ToString();
                            }
                        }

                        // Encode digit pairs
                        if (!isCodeB)
                        {
                            // Check for two digits at the current position
                            j = 2;
                            // IsNumber returns a negative value only when the characters at i and
                            // i+1 are both digits.
                            j = IsNumber(value, i, j);
                            if (j < 0)
                            {
                                // Parse the 2 digit number which will range it's value between 00 and 99
                                charValue = int.Parse(value.Substring(i, 2));
                                // Pair values 0-94 map to characters 32-126, and 95-99 map to
                                // 195-199. For example "12" gives 44 (',') and "97" gives 197.
                                charValue = (charValue < 95) ? charValue + 32 : charValue + 100;
                                char chrValue = (char)charValue;
                                // A pair value of 0 would give a space, so it is written as 194
                                // instead. The checksum loop maps 194 back to 32.
                                if (chrValue == ' ') chrValue = (char)194;
                                output += chrValue.ToString();
                                // Setup next position
                                i += 2;
                            }
                            else
                            {
                                // No digit pair so switch back
                                // ASCII 200 = switch to Code B
                                output += ((char)200).ToString();
                                // After the switch code, the same iteration falls through to the
                                // single-character step, so i still advances.
                                isCodeB = true;
                            }
                        }
                        // Encode single character
                        if (isCodeB)
                        {
                            output += value.Substring(i, 1);
                            i++;
                        }
                    }

                    // Checksum calculation
                    checkSumValue = 0;
                    // The start code at index 0 is counted once. Every later character is weighted
                    // by its position.
                    for (i = 0; i < output.Length; i++)
                    {
                        charValue = Char.Parse(output.Substring(i, 1));
                        if (charValue == 194) charValue = 32;
                        // Reverses the character mapping: below 127 subtract 32, otherwise
                        // subtract 100. For example start code 204 gives 104 and 205 gives 105.
                        charValue = (charValue < 127) ? charValue - 32 : charValue - 100;

                        if (i == 0)
                        {
                            checkSumValue = charValue;
                        }
                        else
                        {
                            // Taking the modulo at each step keeps the sum in the range 0-102.
                            checkSumValue = (checkSumValue + i * charValue) % 103;
                        }
                    }
                    // Maps the checksum 0-102 to characters 32-126 or 195-202, using the same
                    // offsets as the digit pairs.
                    checkSumValue = (checkSumValue < 95) ? checkSumValue + 32 : checkSumValue + 100;
                    // convert back to char
                    output += ((char)checkSumValue).ToString() + // Checksum value
                        ((char)206).ToString(); // Stop code
                }
            }
            return output;
        }

        /// <summary>
        /// Gets the substring beginning at next position containing all numbers.
        /// </summary>
        /// <value>
        /// The substring.
        /// </value>
        /// <param name="InputValue">The input string value.</param>
        /// <param name="CharPos">The char position.</param>
        private static string GetNextNumberSubstring(string InputValue, int CharPos)
        {
            // Return value
            string _RetVal = string.Empty;

            // Returns the run of ASCII digits starting at CharPos. The result is empty if that
            // character is not a digit or CharPos is at or past the end.
            for (int cPos = CharPos; cPos < InputValue.Length; cPos++)
            {
                int ch = char.Parse(InputValue.Substring(cPos, 1));
                if (ch >= 48 && ch <= 57)
                {
                    _RetVal += ((char)ch).ToString();
                }
                else
                {
                    // (ch < 48 || ch > 57); end of substring so return value
                    break;
                }
            }

            // Return value
            return _RetVal;
        }

        /// <summary>
        /// Determines whether given char position contains at least the the given number of chars between 0 and 9.
        /// </summary>
        /// <param name="InputValue">Input-string to check.</param>
        /// <param name="CharPos">Startpoint of check.</param>
        /// <param name="MinCharPos">Number of chars to check</param>
        /// <returns>&lt; 0 if a number else remaining characters.</returns>
        private static int IsNumber(string InputValue, int CharPos, int MinCharPos)
        {
            // After the decrement, MinCharPos indexes the last character to check. The loop then
            // walks back toward CharPos.
            MinCharPos--;
            // Check if "CharPos + MinCharPos" stays inside the 'InputValue.Length' bounds
            if (CharPos + MinCharPos < InputValue.Length)
            {
                for (; MinCharPos >= 0; MinCharPos--)
                {
                    int number = char.Parse(InputValue.Substring(CharPos + MinCharPos, 1));
                    if (number < 48 || number > 57)
                    {
                        break;
                    }
                } // for (; MinCharPos >= 0; MinCharPos--)
            }
            // Returns -1 when every checked character is a digit, otherwise the offset of the last
            // non-digit. For a pair, "12" gives -1, "1A" gives 1, "A1" gives 0, and a start at the
            // last character gives 1.
            return MinCharPos;
        }
    }
}
