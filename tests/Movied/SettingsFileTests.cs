extern alias Movied;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using AppConfig = Movied::AppConfig;
using AppSettings = Movied::AppSettings;

// Movied.exe.config carries the settings that AppSettings.Init applies, with the values that the code
// gives them. Init reads AppConfig's items, ConfigurationManager.AppSettings of the running
// exe; here they come from a copy of the built Movied.exe.config.
public class SettingsFileTests
{
    [Fact]
    public void InitAppliesTheSettingsOfMoviedExeConfig()
    {
        FieldInfo items = typeof(AppConfig).GetField("items", BindingFlags.NonPublic | BindingFlags.Static);
        object runner = items.GetValue(null);
        string copy = Path.Combine(Path.GetTempPath(), "SettingsFile" + Guid.NewGuid().ToString("N") + ".exe.config");
        File.Copy(typeof(AppSettings).Assembly.Location + ".config", copy);
        try
        {
            // A start without the file's values, then one with them: each key names a setting, and
            // its value is the one that the code gives.
            items.SetValue(null, new NameValueCollection());
            Assert.True(AppSettings.Init());
            NameValueCollection shipped = Read(Open(copy));
            object[] defaults = shipped.AllKeys.Select(AppConfig.GetData).ToArray();
            items.SetValue(null, shipped);
            Assert.True(AppSettings.Init());
            foreach (string key in shipped.AllKeys)
                Assert.True(AppConfig.SetItem(key, shipped[key]), key);
            Assert.Equal(defaults, shipped.AllKeys.Select(AppConfig.GetData).ToArray());

            // A list of video types changed and saved in the file is the one that the next start uses.
            Configuration config = Open(copy);
            config.AppSettings.Settings["VideoTypes"].Value = "avi, webm";
            config.Save();
            items.SetValue(null, Read(Open(copy)));
            Assert.True(AppSettings.Init());
            Assert.Equal(new[] { ".avi", ".webm" }, Movied::Local.Video);
        }
        finally
        {
            items.SetValue(null, runner);
            File.Delete(copy);
        }
    }

    static Configuration Open(string path)
    {
        var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
        return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
    }

    static NameValueCollection Read(Configuration config)
    {
        var values = new NameValueCollection();
        foreach (KeyValueConfigurationElement setting in config.AppSettings.Settings)
            values.Add(setting.Key, setting.Value);
        return values;
    }
}
