namespace galtaNo.Barcode
{
    #region

    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    #endregion // Namespaces

    /// <summary>
    ///     Defines the <see cref="BarcodeSettings" />.
    /// </summary>
    [XmlRoot]
    public class BarcodeSettings
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the Rules.
        /// </summary>
        public List<BarcodeEncoderRuleModel> Rules { get; set; } = new List<BarcodeEncoderRuleModel>();

        #endregion // Properties

        #region Methods

        /// <summary>
        ///     The fromXml.
        /// </summary>
        /// <param name="xml">The xml<see cref="string" />.</param>
        /// <returns>The <see cref="BarcodeSettings" />.</returns>
        public static BarcodeSettings fromXml(string xml)
        {
            // Unset or empty settings yield an empty rule list instead of a parse error.
            if (string.IsNullOrEmpty(xml))
            {
                return new BarcodeSettings();
            }

            // DTD processing is prohibited and no resolver is set, so stored settings cannot pull
            // in external entities.
            using (StringReader textReader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(BarcodeSettings));
                // The cast gives null if the root is not a BarcodeSettings, and callers then fail
                // on Rules.
                return deserializer.Deserialize(xmlReader) as BarcodeSettings;
            }
        }

        /// <summary>
        ///     The ToString.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        ///     The toXml.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        public string toXml()
        {
            // Output is the same XML shape that fromXml reads back, so it round-trips through the
            // application settings.
            using (StringWriter textWriter = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BarcodeSettings));
                serializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        #endregion // Methods
    }
}
