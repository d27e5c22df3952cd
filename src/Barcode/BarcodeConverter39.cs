using System;
using System.Linq;

namespace galtaNo.Barcode
{
    /// <summary>
    /// Converts a string input to its respective barcode 39 equivalent.
    /// </summary>
    public static class BarcodeConverter39
    {
        /// <summary>
        /// Converts the given source string to its barcode 39 equivalent.
        /// </summary>
        /// <param name="value">Source string.</param>
        /// <returns>Barcode 39 equivalent of source.</returns>
        public static string StringToBarcode(string value)
        {
            // Same as the overload below, without a check character.
            return StringToBarcode(value, false);
        }

        /// <summary>
        /// Converts the given source string to its barcode 39 equivalent.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="addChecksum">if set to <c>true</c> [add checksum].</param>
        /// <returns>
        /// Barcode 39 equivalent of source.
        /// </returns>
        public static string StringToBarcode(string value, bool addChecksum)
        {
            bool isValidInput = true;
            char chrValue;
            string output = string.Empty;
            int checkSumValue = 0;

            // Empty input returns an empty string.
            if (value.Length > 0)
            {
                // Check for valid characters
                for (int charIndex = 0; charIndex < value.Length; charIndex++)
                {
                    chrValue = Char.Parse(value.Substring(charIndex, 1));
                    // Only uppercase letters are accepted. Lowercase or any other character makes
                    // the whole input return an empty string.
                    if ((chrValue < 48 || chrValue > 57) && // numbers from 0 - 9
                        (chrValue < 65 || chrValue > 90) && // letters from A - Z
                        (chrValue != 32) && // Space
                        (chrValue != 45) && // Hyphen
                        (chrValue != 46) && // Period
                        (chrValue != 36) && // Dollar
                        (chrValue != 47) && // Forward Slash
                        (chrValue != 43) && // Plus
                        (chrValue != 37))   // Percent
                    {
                        isValidInput = false;
                        break;
                    }
                }

                if (isValidInput)
                {
                    // The asterisk (*) is a special character used by this barcode type as a 
                    // "start and stop" character. This means that there must be an asterisk both immediately preceeding and immediately following all characters in the barcode.
                    output = "*"; // ASCII 42='*'
                    for (int charIndex = 0; charIndex < value.Length; charIndex++)
                    {
                        chrValue = Char.Parse(value.Substring(charIndex, 1));

                        // Valid characters are copied unchanged. Only the start, stop and check
                        // characters are added.
                        output = output + chrValue.ToString();

                        if (chrValue >= 48 && chrValue <= 57) // Numbers from 0 - 9
                        {
                            // Digits count as 0-9.
                            checkSumValue = checkSumValue + chrValue - 48;
                        }
                        else if (chrValue >= 65 && chrValue <= 90) // Letters from A - Z
                        {
                            // Letters count as 10-35, e.g. 'A' (65) - 55 = 10.
                            checkSumValue = checkSumValue + chrValue - 55;
                        }
                        else
                        {
                            switch (chrValue)
                            {
                                case '-':
                                    // The offsets give '-'=36, '.'=37, ' '=38, '$'=39, '/'=40,
                                    // '+'=41 and '%'=42. These values must match the case labels
                                    // of the check-character switch below.
                                    checkSumValue = checkSumValue + chrValue - 9;
                                    break;
                                case '.':
                                    checkSumValue = checkSumValue + chrValue - 9;
                                    break;
                                case '$':
                                    checkSumValue = checkSumValue + chrValue + 3;
                                    break;
                                case '/':
                                    checkSumValue = checkSumValue + chrValue - 7;
                                    break;
                                case '+':
                                    checkSumValue = checkSumValue + chrValue - 2;
                                    break;
                                case '%':
                                    checkSumValue = checkSumValue + chrValue + 5;
                                    break;
                                case ' ':
                                    checkSumValue = checkSumValue + chrValue + 6;
                                    break;
                            }
                        }
                    } // For charIndex = 0 to strLen -1

                    if (addChecksum)
                    {
                        //The optional check character is generated by taking the value (using non-Extended Code 39 values) of each character in the barcode text, adding them together, dividing by 43 and using the remainder as the value of the check character.
                        checkSumValue = checkSumValue % 43;
                        if (checkSumValue >= 0 && checkSumValue <= 9)
                        {
                            output = output + ((char)(checkSumValue + 48)).ToString();
                        }
                        else if (checkSumValue >= 10 && checkSumValue <= 35)
                        {
                            output = output + ((char)(checkSumValue + 55)).ToString();
                        }
                        else
                        {
                            switch (checkSumValue)
                            {
                                case 36: // '-'
                                    output = output + "-";
                                    break;
                                case 37: // '.'
                                    output = output + ".";
                                    break;
                                case 38: // ' '
                                    output = output + " ";
                                    break;
                                case 39: // '$'
                                    output = output + "$";
                                    break;
                                case 40: // '/'
                                    output = output + "/";
                                    break;
                                case 41: // '+'
                                    output = output + "+";
                                    break;
                                case 42: // '%'
                                    output = output + "%";
                                    break;
                            }
                        }
                    } // if (addChecksum)
                    // The stop asterisk is written after the check character, so the check
                    // character stays inside the start and stop pair.
                    output = output + "*"; // ASCII 42='*'
                } // if (isValidInput)
            } // if (value.Length > 0)
            return output;
        }

    }
}
