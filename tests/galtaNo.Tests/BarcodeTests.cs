/*
 * Tests the barcode feature as a whole and in pieces. Rules are stored as XML in the application
 * settings and listed by BarcodeSettingsForm. BarcodeModel.EncodeBarcodes then writes each rule's
 * encoded source property into its target property. The Code 128 and Code 39 converters and the
 * settings XML are also tested on their own. Dialogs captures the message boxes a run shows, so
 * the texts can be asserted without blocking.
 */
using System.Linq;
using galtaNo.Barcode;
using Xunit;

namespace galtaNo.Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void EncodeWritesEachRuleIntoTheDocumentAndEveryConfigurationThatHasItsSource()
        {
            var test = new TestHost("Bracket.SLDPRT");
            // Emptying the Long configuration's properties leaves it without a PartNo source, so
            // the run must skip it rather than create the target there.
            test.Doc.Configurations.Single(c => c.Name == "Long").Properties.Clear();
            var settings = new BarcodeSettings();
            settings.Rules.Add(new BarcodeEncoderRuleModel { FromVariable = "PartNo", BarcodeEncoderType = BarcodeEncoder.Code128, ToVariable = "PartNoBarcode" });
            // The form and the model read their rules from this setting, so it must be stored
            // before either is built.
            Properties.Settings.Default.BarcodeSettings = settings.toXml();

            var form = new BarcodeSettingsForm(test.Addin);
            Assert.Equal(new[] { "PartNo->Code128->PartNoBarcode" }, form.rulesLb.Items.Cast<string>());
            using (var dialogs = new Dialogs())
            {
                new BarcodeModel(test.Addin, form).EncodeBarcodes();
                Assert.Equal(new[] { "Processed OK." }, dialogs.Texts);
            }

            // The document level, named by the empty string, and Default each hold their own
            // PartNo, so they get different encoded values.
            Assert.Equal(BarcodeConverter128.StringToBarcode("BR000"), test.Doc.GetCustomPropertyManager("").GetValue("PartNoBarcode"));
            Assert.Equal(BarcodeConverter128.StringToBarcode("BR100"), test.Doc.GetCustomPropertyManager("Default").GetValue("PartNoBarcode"));
            Assert.Empty(test.Doc.GetCustomPropertyManager("Long").GetNames());
        }

        [Fact]
        public void EncodeWithoutRulesSaysSoAndChangesNothing()
        {
            var test = new TestHost("Bracket.SLDPRT");
            // An empty setting parses to no rules.
            Properties.Settings.Default.BarcodeSettings = "";
            using (var dialogs = new Dialogs())
            {
                new BarcodeModel(test.Addin, new BarcodeSettingsForm(test.Addin)).EncodeBarcodes();
                Assert.StartsWith("No rules for barcode generation defined!", dialogs.Texts.Single());
            }
            // Only the fixture's original properties remain; no barcode property was added.
            Assert.Equal(new[] { "PartNo", "Author" }, test.Doc.GetCustomPropertyManager("").GetNames());
        }

        [Theory]
        [InlineData("AB", "\u00CCAB\u00CA\u00CE")]            // Code B start, checksum 102
        [InlineData("1234A", "\u00CD,B\u00C8A\u00CA\u00CE")]   // Code C start, pairs 12 and 34, back to Code B
        [InlineData("A1234", "\u00CCA\u00C7,B\u00C3\u00CE")]   // switch to Code C in the middle, checksum 95
        [InlineData("12345", "\u00CC1\u00C77MU\u00CE")]        // odd run: one digit in Code B, then pairs
        [InlineData("A\u00E9", "")]                           // outside 32-126
        public void Code128FollowsItsCodeSetRules(string value, string expected)
        {
            // Each case compares the whole encoded text, including the start, check and stop
            // characters. Input outside printable ASCII gives an empty string rather than
            // throwing.
            Assert.Equal(expected, BarcodeConverter128.StringToBarcode(value));
        }

        [Fact]
        public void Code39AddsStartStopAndCheckCharacters()
        {
            // Without the second argument, only the asterisk marks are added. With it, a check
            // character goes before the closing mark. Lowercase input gives an empty string.
            Assert.Equal("*AB1*", BarcodeConverter39.StringToBarcode("AB1"));
            Assert.Equal("*AB1M*", BarcodeConverter39.StringToBarcode("AB1", true));
            Assert.Equal("*A-14*", BarcodeConverter39.StringToBarcode("A-1", true));
            Assert.Equal("", BarcodeConverter39.StringToBarcode("ab"));
        }

        [Fact]
        public void SettingsRoundTripThroughXml()
        {
            var settings = new BarcodeSettings();
            settings.Rules.Add(new BarcodeEncoderRuleModel { FromVariable = "A", BarcodeEncoderType = BarcodeEncoder.Code128, ToVariable = "B" });

            var read = BarcodeSettings.fromXml(settings.toXml());

            Assert.Equal("A->Code128->B", read.Rules.Single().ToString());
            Assert.Empty(BarcodeSettings.fromXml("").Rules);
        }
    }
}
