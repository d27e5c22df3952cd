/*
 * Lists barcode encodings; Code128 is the only member, with value zero.
 */
namespace galtaNo.Barcode
{
    public enum BarcodeEncoder
    {
        Code128
    }
}
