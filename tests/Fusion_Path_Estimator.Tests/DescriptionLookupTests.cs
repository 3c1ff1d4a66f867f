/*
 * Checks that the display text of device, signal, unit and language settings comes from the string
 * resources, that keys or values without a matching entry are handled as expected, and that every
 * translated culture changes interface text but leaves data strings in English. The constructor
 * pins the UI culture before each test, because the comparisons read `Resources` in whatever
 * culture is current.
 */
using System.Globalization;
using CaldaTia;
using Fusion_Path_Estimator;
using Fusion_Path_Estimator.Properties;
using Xunit;

namespace Fusion_Path_Estimator.Tests
{
    public class DescriptionLookupTests
    {
        public DescriptionLookupTests()
        {
            // xUnit builds a new instance for every test, so this also undoes the culture change
            // that the theory below makes partway through its body.
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-GB");
        }

        [Fact]
        public void DescriptionsComeFromTheResources()
        {
            Assert.Equal(Resources.Device_RLM_Name, new DeviceTypeSetting(DeviceTypeSettings.RLM).Description);
            Assert.Equal(Resources.Device_Combined_Name, new DeviceTypeSetting(DeviceTypeSettings.SounderDetectorBase).Description);
            Assert.Equal(Resources.SignalStrength_Low, new SignalState(SignalSetting.LowSignal).Description);
            Assert.Equal(Resources.Units_Meters, new DistanceUnitsSetting(DistanceUnits.Meters).Description);
        }

        [Fact]
        public void AKeyWithoutResourceFallsBackToItsRawText()
        {
            // The parameterless setting is expected to describe itself with the literal text "No
            // Device", not with a resource string.
            Assert.Equal("No Device", new DeviceTypeSetting().Description);
        }

        [Fact]
        public void AnUndefinedValueThrowsInvalidOption()
        {
            // Casting 99 gives an enum value that is not one of the defined members; each
            // constructor must reject it with ERROR_INVALID_OPTION rather than produce a
            // description.
            Assert.Equal(ResultCode.ERROR_INVALID_OPTION, Assert.Throws<TELLERAException>(() => new DeviceTypeSetting((DeviceTypeSettings)99)).ErrorCode);
            Assert.Equal(ResultCode.ERROR_INVALID_OPTION, Assert.Throws<TELLERAException>(() => new SignalState((SignalSetting)99)).ErrorCode);
            Assert.Equal(ResultCode.ERROR_INVALID_OPTION, Assert.Throws<TELLERAException>(() => new DistanceUnitsSetting((DistanceUnits)99)).ErrorCode);
        }

        [Fact]
        public void LanguageNamesFallBackToLanguageResource()
        {
            // An instance is created before the static `Choices` is read, as the device test below
            // also does.
            new LanguageSetting(Languages.DE);
            // Language names are checked against `LanguageResource`, not `Resources`, for both a
            // plain language and a regional one.
            Assert.Contains(LanguageSetting.Choices, c => c.Value == (int)Languages.DE && c.Description == LanguageResource.Languages_DE);
            Assert.Contains(LanguageSetting.Choices, c => c.Value == (int)Languages.FR_BE && c.Description == LanguageResource.Languages_FR_BE);
        }

        [Fact]
        public void ChoicesListEveryKnownDeviceTypeWithItsText()
        {
            new DeviceTypeSetting();
            var choices = DeviceTypeSetting.Choices;
            // Exactly nine device types are expected, so adding a value to `DeviceTypeSettings`
            // means updating this count.
            Assert.Equal(9, choices.Count);
            Assert.Equal(Resources.Device_Door_Control_Name, DeviceTypeSetting.GetChoice(DeviceTypeSettings.DoorControl).Description);
        }

        [Theory]
        [InlineData("es")]
        [InlineData("sv")]
        [InlineData("nl-NL")]
        [InlineData("de")]
        [InlineData("nn")]
        [InlineData("da")]
        [InlineData("it")]
        [InlineData("pl")]
        [InlineData("pt-PT")]
        [InlineData("fi")]
        [InlineData("fr-BE")]
        public void EachOfferedLanguageHasItsOwnTextButKeepsTheEnglishData(string culture)
        {
            // These keys hold data strings that must match in every culture, while
            // `WantToSaveChanges` is an interface string that must differ; both are captured in
            // English before the culture switch.
            string[] dataKeys = { "PathMaterial_0", "PathMaterial_1", "PathMaterial_8", "PathLossLinkBudget", "PageLabel_NewProject" };
            string english = Resources.WantToSaveChanges;
            string[] englishData = System.Array.ConvertAll(dataKeys, Resources.ResourceManager.GetString);

            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);

            Assert.NotEqual(english, Resources.WantToSaveChanges);
            // Array equality compares element by element, so a single data key that is translated
            // in any listed culture fails the test.
            Assert.Equal(englishData, System.Array.ConvertAll(dataKeys, Resources.ResourceManager.GetString));
        }
    }
}
