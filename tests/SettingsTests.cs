/*
 * Writes a settings file that holds only an unknown field, then checks that Read gives null and
 * the field of view falls back to 60.
 */
using System.IO;
using Newtonsoft.Json;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void SettingsFileWithUnknownFieldFallsBackToDefaults()
    {
        File.WriteAllText(dataPath + "/settings.json", "{\"renamedField\": 1}");
        Assert.Null(SettingsSerialization.Read());
        Assert.Equal(60, SettingsSerialization.GetSettingsData().fieldOfView);
    }
}
