/*
 * Reads every .cs file under src, collects the literal keys passed to GetString or SetText plus
 * "result_fanta_" literals, adds one key per pack, and asserts the localization manager returns
 * something other than the key itself, since a GetString that echoes its key counts as missing.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Data;
using Xunit;

public class StringsTests
{
    [Fact]
    public void EveryKeyTheCodeAsksForIsInTheStringsFile()
    {
        Harness.FreshSave();
        var root = Directory.GetParent(System.AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "src"))) root = root.Parent;
        var code = string.Join("\n", Directory.GetFiles(Path.Combine(root.FullName, "src"), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText));

        // Each alternative fills one group and leaves the other empty, so joining the two gives
        // the key; pack index 0 gives "package_1_b".
        var keys = Regex.Matches(code, @"(?:GetString|SetText)\(""([a-z_0-9]+)""\)|""(result_fanta_[a-z]+[0-9])""").Select(m => m.Groups[1].Value + m.Groups[2].Value)
            .Concat(DataContainer<Root>.Data.packs.Select(p => string.Format("package_{0}_b", p.index + 1))).Distinct().ToList();

        // Guards against the regex matching nothing and the check passing vacuously.
        Assert.True(keys.Count > 30);
        var strings = Singleton<LocalizationManager>.Instance;
        Assert.All(keys, k => Assert.NotEqual(k, strings.GetString(k)));
        // These strings must keep their {0} placeholder for formatting.
        Assert.Contains("{0}", strings.GetString("packclear_coin"));
        Assert.Contains("{0}", strings.GetString("ready_cost_c"));
    }
}
