using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    const string BAR = "UpgradeScreen/UpgradeScreen/footer/container/bar/";
    [Fact]
    public void Explore()
    {
        Runner.Start(Directory.CreateTempSubdirectory().FullName);
        Reference.storage.skillPoint = 12; Reference.storage.Save();
        new GameObject("CameraFront", typeof(Camera), typeof(CameraFront));
        UpgradeScreen.Create(Reference.gui.TopActivePage);
        Runner.Step(30);
        for (int i = 0; i < 12; i++) Runner.Execute("click " + BAR + "powerBtn");
        Runner.Execute("click " + BAR + "staminaBtn");
        Runner.Print("TXT " + ((pumpkin.text.TextField)pumpkin.display.MovieClipInput.Find("UpgradeScreen/UpgradeScreen/head/upgrade_point/txt")).text);
        Runner.Execute("click UpgradeScreen/UpgradeScreen/footer/container/resetBtn/resetBtn");
        Runner.Print("TXT " + ((pumpkin.text.TextField)pumpkin.display.MovieClipInput.Find("UpgradeScreen/UpgradeScreen/head/upgrade_point/txt")).text);
        Runner.Execute("click " + BAR + "agilityBtn");
        Runner.Execute("click UpgradeScreen/UpgradeScreen/footer/container/continueBtn");
        Runner.Step(10);
        Runner.Print("TOP " + Reference.gui.TopActivePage + " agi " + Reference.storage.agility + " sp " + Reference.storage.skillPoint);
        File.WriteAllLines("/work/coord/h11/tree.txt", pumpkin.display.MovieClipInput.DescribeTree().Concat(Runner.Output));
    }
}
