using System.IO;
using Newtonsoft.Json;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void MissingSettingsFileGivesDefaultsAndASavedFileIsReadBack()
    {
        SettingsData defaults = SettingsSerialization.GetSettingsData();
        Assert.Equal("English", defaults.language);
        Assert.Equal(60, defaults.fieldOfView);

        defaults.fieldOfView = 75;
        defaults.invertY = true;
        SettingsSerialization.SaveSettingsData(defaults);

        SettingsData read = SettingsSerialization.GetSettingsData();
        Assert.Equal(75, read.fieldOfView);
        Assert.True(read.invertY);
    }

    [Fact]
    public void SettingsFileWithUnknownFieldFallsBackToDefaults()
    {
        File.WriteAllText(dataPath + "/settings.json", "{\"renamedField\": 1}");
        Assert.Null(SettingsSerialization.Read());
        Assert.Equal(60, SettingsSerialization.GetSettingsData().fieldOfView);
    }
}
