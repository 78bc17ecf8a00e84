using System.IO;
using Xunit;

namespace Solrilor.Tests
{
    public class TranAXAppSettingsTests
    {
        static string Run(string configHome) =>
            TestPaths.RunProgram("Solrilor.TranAX.AppSettings.exe", "-ReadApplicationPaths",
                info => info.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome);

        [Fact]
        public void ReadApplicationPathsPrintsThePathsOfLastSettings()
        {
            string configHome = TestPaths.NewTempDirectory();
            string folder = Path.Combine(configHome, "Solrilor", "TranAX_1.0");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "LastSettings.xml"),
                "<GlobalSettings xmlns=\"http://www.solrilor.ch/schema/transas/transas-global-settings-1.x.xsd\">" +
                "<ExperimentPath>/data/exp</ExperimentPath><SettingsPath>/data/set</SettingsPath>" +
                "<CommonSettingsPath>/data/common</CommonSettingsPath></GlobalSettings>");

            Assert.Equal("/data/exp\n/data/common\n/data/set\n", Run(configHome));
        }

        [Fact]
        public void ReadApplicationPathsPrintsEmptyLinesWithoutSettingsFile()
        {
            Assert.Equal("\n\n\n", Run(TestPaths.NewTempDirectory()));
        }
    }
}
