/*
 * Holds one rule that pairs a source variable and a target variable with an encoder type, and
 * encodes strings with it. Encode returns an empty string when the input is empty or contains any
 * character outside ASCII 32 to 126.
 */
using System;

namespace galtaNo.Barcode
{
    public class BarcodeEncoderRuleModel
    {
        public BarcodeEncoderRuleModel()
        {

        }

        public string FromVariable { get; set; }
        public BarcodeEncoder BarcodeEncoderType { get; set; }
        public string ToVariable { get; set; }

        public override string ToString()
        {
            // For example "A->Code128->B".
            return $"{FromVariable}->{BarcodeEncoderType}->{ToVariable}";
        }

        public string Encode(string source)
        {
            // Only Code128 is handled. Every other encoder type throws NotSupportedException.
            if(BarcodeEncoderType == BarcodeEncoder.Code128)
            {
                return BarcodeConverter128.StringToBarcode(source);
            }

            throw new NotSupportedException("Not supported converter type!");
        }
    }
}
