using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootstrapSetsTextureQuality()
    {
        Runner.Start(Directory.CreateTempSubdirectory().FullName);
        Assert.Contains(Runner.Output, line => line.StartsWith("[QualitySettings.masterTextureLimit]"));
    }
}
