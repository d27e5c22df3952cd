/*
 * Reads the barcode encoding rules saved in the application settings and applies them to the
 * custom properties of the active model document. It processes the document-wide property set and
 * then the property set of each configuration. For every rule whose source property exists in a
 * set, the source value is encoded and written to the rule's target property. Outcomes and errors
 * are shown in message boxes rather than thrown to the caller.
 */
namespace galtaNo.Barcode
{
    #region

    using System;
    using System.Linq;
    using System.Windows.Forms;

    #endregion // Namespaces

    /// <summary>
    ///     Defines the <see cref="BarcodeModel" />.
    /// </summary>
    internal class BarcodeModel
    {
        #region Fields

        /// <summary>
        ///     Defines the UserAddin.
        /// </summary>
        private SwAddin UserAddin;

        #endregion // Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="BarcodeModel" /> class.
        /// </summary>
        /// <param name="userAddin">The userAddin<see cref="SwAddin" />.</param>
        /// <param name="barcodeForm">The barcodeForm<see cref="BarcodeSettingsForm" />.</param>
        public BarcodeModel(SwAddin userAddin, BarcodeSettingsForm barcodeForm)
        {
            // Keeps the add-in so EncodeBarcodes can reach the running application's active
            // document.
            this.UserAddin = userAddin;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        ///     The EncodeBarcodes.
        /// </summary>
        public void EncodeBarcodes()
        {
            try
            {
                BarcodeSettings settings = BarcodeSettings.fromXml(Properties.Settings.Default.BarcodeSettings);
                // Stops before the document is touched when no rules are stored; fromXml returns
                // an empty rule list for an empty settings string.
                if (!settings.Rules.Any())
                {
                    MessageBox.Show("No rules for barcode generation defined! Define the rules in the BarcodeSettings form!");
                    return;
                }

                SW_API.ModelDocument modelDoc = this.UserAddin.SWInstance.GetActiveDocument();

                var configs = modelDoc.GetConfigurationNames().ToList();
                // The empty name goes first so the document-wide custom properties are encoded
                // before those of each named configuration.
                configs.Insert(0, "");
                foreach (string config in configs)
                {
                    SW_API.CustomPropertyManager manager = modelDoc.GetCustomPropertyManager(config);
                    if (manager != null)
                    {
                        string[] properties = manager.GetNames();
                        if (properties != null)
                        {
                            foreach (BarcodeEncoderRuleModel rule in settings.Rules)
                            {
                                // This is an exact, case-sensitive match on the property name, so
                                // a rule whose source property is absent from this set is skipped.
                                string variable = properties.FirstOrDefault(p => p == rule.FromVariable);
                                if (!string.IsNullOrEmpty(variable))
                                {
                                    string sourceText = manager.GetValue(variable);
                                    string targetText = rule.Encode(sourceText);
                                    manager.AddOrUpdate(rule.ToVariable, targetText);
                                }
                            }
                        }
                    }
                }

                MessageBox.Show("Processed OK.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.Exception ex)
            {
                // Any failure ends the run here, such as settings XML that cannot be deserialized.
                // Updates written before the failure are not rolled back by this method.
                MessageBox.Show(ex.Message, "Error");
            }
        }

        #endregion // Methods
    }
}
